namespace pelsaZo.emsWebApi.gateway
{
    /// <summary>
    /// Per-user login data: an Okta flag, a token, a password and the numeric user id.
    /// </summary>
    public class UserCredentials
    {
        public bool IsOktaEnabled { get; set; }
        public string Token { get; set; }
        public string Password { get; set; }
        public int UserId { get; set; }
    }
}
