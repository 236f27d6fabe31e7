namespace pelsaZo.RESTService.RequestObjects
{
    /// <summary>
    /// Represents a user authorization request.
    /// </summary>
    public class AuthorizationRequest
    {
        /// <summary>
        /// User name for the request
        /// </summary>
        public string username { get; set; }

        /// <summary>
        /// Encrypted password for the request
        /// </summary>
        public string encryptedPwd { get; set; }
    }
}
