/*
 * Holds one validation result as plain settable properties: a message, its location as path,
 * field, page group and page identifiers, a message type and an error source.
 */
using pelsaZo.Framework;

namespace pelsaZo.Application.ViewModels
{
    public class NemsisValidationResult : Model
    {
        public string Message { get; set; }

        public string Path { get; set; }

        public string Field { get; set; }

        public string Field_id { get; set; }

        public string Pagegroup_id { get; set; }

        public string Page_id { get; set; }
        public GenerationLoggerMessageType ResultType { get; set; }
        public ErrorSourceType ErrorSource { get; set; }
    }
}
