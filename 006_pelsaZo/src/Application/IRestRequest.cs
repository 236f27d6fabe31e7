namespace pelsaZo.Application
{
    /// <summary>
    /// The details of a rest request.
    /// </summary>
    public interface IRestRequest
    {
        /// <summary>
        /// Members of a rest request; Method defaults to GET when left unset.
        /// </summary>
        string ContentType { get; set; }

        string EndPoint { get; set; }

        string HeaderType { get; set; }

        string HeaderValue { get; set; }

        HttpVerb Method { get; set; }

        string PostData { get; set; }
    }
}
