using System;

namespace pelsaZo.Library.Scripts
{
    /// <summary>
    /// Utility class to determine if unit testing is being performed.
    /// </summary>
    public static class UnitTestDetector
    {
        static UnitTestDetector()
        {
            // The check runs once, in the static constructor, so test assemblies loaded later are
            // not detected; the setter allows overriding the result.
            foreach (var assem in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assem.FullName.ToLowerInvariant().StartsWith("pelsazo.library.testing"))
                {
                    IsRunningUnitTest = true;
                    break;
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether it is running being tested with a unit test.
        /// </summary>
        public static bool IsRunningUnitTest { get; set; }       
    }
}
