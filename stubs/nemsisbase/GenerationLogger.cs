// Stand-in for nemsisbase.GenerationLogger (the maker's NEMSIS library, absent): the errors and warnings of one export.
using System.Collections.Generic;

namespace nemsisbase
{
    /// <summary>Collects the messages of building and validating one NEMSIS document.</summary>
    public class GenerationLogger
    {
        public GenerationLogger()
        {
            this.Errors = new List<string>();
            this.Warnings = new List<string>();
        }

        public List<string> Errors { get; private set; }

        public List<string> Warnings { get; private set; }

        public bool HasErrors
        {
            get { return this.Errors.Count > 0; }
        }

        public void Error(string message)
        {
            this.Errors.Add(message);
        }

        public void Warn(string message)
        {
            this.Warnings.Add(message);
        }
    }
}
