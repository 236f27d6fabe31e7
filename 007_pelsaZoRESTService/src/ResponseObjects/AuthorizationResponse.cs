namespace pelsaZo.RESTService.ResponseObjects
{
    /// <summary>
    /// Represents a user authorization response for a login attempt.
    /// </summary>
    public class AuthorizationResponse
    {
        /// <summary>
        /// A Okta token is needed
        /// </summary>
        public bool HasOktaToken { get; set; }

        /// <summary>
        /// Login token
        /// </summary>
        public string Token { get; set; }

        /// <summary>
        /// User id from the database
        /// </summary>
        public int UserId { get; set; }

        private string _message;
        /// <summary>
        /// Error or neutral message
        /// </summary>
        public string Message
        {
            get
            {
                // Callers never see null, because an unset or null message reads as an empty
                // string.
                return _message ?? string.Empty;
            }
            set
            {
                // The value is assigned only when it differs from the current one, and assigning
                // null still reads back as empty.
                if (_message != value)
                {
                    _message = value;
                }
            }
        }
    }
}
