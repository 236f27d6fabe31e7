using System.Linq;

namespace meldaRel
{
    /// <summary>
    /// Optional specific types for additional Communication Exceptions
    /// </summary>
    public enum ComCommunicationExceptionType
    {
        /// <summary>
        /// Default member with value zero, so an exception that sets no specific type reads as
        /// Undefined. Handlers should treat it as carrying no extra recovery instruction.
        /// </summary>
        Undefined,
        /// <summary>
        /// No Device ID was found in the database table DeviceInfo - Need to send up a new device ID.
        /// </summary>
        MissingDeviceId,

        /// <summary>
        /// Information with the key "ConfigLogicChecksum" is missing from the field ConfigurationInformation within the Service table
        /// 
        /// Should try and create it.
        /// If that fails or you suspect it is a format change that has caused the problem then you need log the user off and exit out of the application
        /// </summary>
        MissingCriticalConfigurationInformation,

        /// <summary>
        /// The server holds the service's configuration baseline locked, so no configuration update
        /// can be taken now; the caller treats it as "no update".
        /// </summary>
        BaseLineVersionLocked,
    }
}
