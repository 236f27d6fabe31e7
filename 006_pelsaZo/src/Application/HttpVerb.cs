namespace pelsaZo.Application
{
    /// <summary>
    /// The http methods used by the rest client.
    /// </summary>
    public enum HttpVerb
    {
        /// <summary>
        /// GET is the zero value, so a request whose Method was never set is sent as GET.
        /// </summary>
        GET = 0,
        POST = 1,
        PUT = 2,
        PATCH = 3,
        DELETE = 4
    }
}
