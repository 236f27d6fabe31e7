// Stand-in for ZOLL.CodeData.License (ZOLL CodeData SDK licence). No key is valid here: a key that is set is refused, and the SDK
// objects that need the licence (parser factory, ZolParser, device transfers) refuse to be built. Both throw LicenseException.
using System;
using System.ComponentModel;

namespace ZOLL.CodeData.License
{
    public class License
    {
        public string Key
        {
            set { throw new LicenseException(typeof(License), this, "The ZOLL CodeData licence key is not valid."); }
        }

        /// <summary>Called as each licensed SDK object is built; no key has been accepted, so it always refuses.</summary>
        internal static void Demand(Type type)
        {
            throw new LicenseException(type, null, "No valid ZOLL CodeData licence key is set: " + type.Name + " cannot be used.");
        }
    }
}
