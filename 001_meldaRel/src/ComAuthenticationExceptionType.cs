using Newtonsoft.Json;
using System.Data.SqlClient;
using System.Security.Cryptography;

namespace meldaRel
{
    /// <summary>
    /// Optional specific types for additional Authentication Exceptions
    /// </summary>
    public enum ComAuthenticationExceptionType
    {
        /// <summary>
        /// Default member with value zero, meaning no specific authentication problem was
        /// identified.
        /// </summary>
        Undefined,
        /// <summary>
        /// The device is not registered
        /// </summary>
        DeviceNotRegistered
    }
}
