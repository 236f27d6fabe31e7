// Stand-in for WebSupergoo.ABCpdf10.XSettings (ABCpdf 10): the library-wide licence setting.
namespace WebSupergoo.ABCpdf10
{
    /// <summary>Library-wide settings.</summary>
    public static class XSettings
    {
        /// <summary>
        /// The stand-in holds no licence and accepts no key: every key is refused (false) and nothing is unlocked.
        /// </summary>
        public static bool InstallLicense(string license)
        {
            return false;
        }
    }
}
