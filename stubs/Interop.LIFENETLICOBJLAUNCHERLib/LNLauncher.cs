// Stand-in for the Physio-Control LIFENET licensed-object launcher (COM interop LIFENETLICOBJLAUNCHERLib). No licence key is valid
// here: every start is refused the way COM refuses an unlicensed class, a COMException with CLASS_E_NOTLICENSED.
using System.Runtime.InteropServices;

namespace LIFENETLICOBJLAUNCHERLib
{
    public class LNLauncher
    {
        private const int CLASS_E_NOTLICENSED = unchecked((int)0x80040112);

        public object StartLicObject(string progId, string licenseKey)
        {
            throw new COMException("Class is not licensed for use: " + progId, CLASS_E_NOTLICENSED);
        }
    }
}
