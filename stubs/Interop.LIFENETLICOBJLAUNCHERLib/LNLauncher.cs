// Stand-in for the Physio-Control LIFENET licensed-object launcher (COM interop LIFENETLICOBJLAUNCHERLib): creates the object
// named by its ProgID. The vendor's key check is not rebuilt (it is not this product's licence).
using System.Runtime.InteropServices;

namespace LIFENETLICOBJLAUNCHERLib
{
    public class LNLauncher
    {
        public object StartLicObject(string progId, string licenseKey)
        {
            if (progId == "CaseConnector.CaseConnection") return new CASECONNECTORLib.CaseConnection();
            throw new COMException("Class not registered: " + progId);
        }
    }
}
