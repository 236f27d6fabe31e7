// Stand-in for WebSupergoo.ABCpdf10.XSettings (ABCpdf 10): the library-wide licence setting. No key is valid here: every
// key is refused, and Doc refuses to render or save without an accepted licence (LicenseException).
using System;
using System.ComponentModel;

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

        /// <summary>Called as Doc renders or saves; no key has been accepted, so it always refuses.</summary>
        internal static void Demand(Type type, string work)
        {
            throw new LicenseException(type, null, "No valid ABCpdf licence is installed: " + type.Name + " cannot " + work + ".");
        }
    }
}
