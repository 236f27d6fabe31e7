using System;

namespace pelsaZo.RESTService
{
    /// <summary>
    /// Http Rest client functionality.
    /// </summary>
    public interface ISendHttpRequest
    {
        /// <summary>
        /// Send Get request through Http client
        /// </summary>
        /// <param name="path">uri path</param>
        /// <typeparam name="T">Content object</typeparam>
        /// <returns>Response content</returns>
        T SendGetRequest<T>(Uri path);

        /// <summary>
        /// Send Post request through Http client
        /// </summary>
        /// <param name="path">uri path</param>
        /// <param name="httpContent">http content</param>
        /// <typeparam name="T">Content object</typeparam>
        /// <returns>Response content</returns>
        T SendPostRequest<T>(Uri path, object httpContent);

        /// <summary>
        /// Send put request through Http client
        /// </summary>
        /// <param name="path">uri path</param>
        /// <param name="httpContent">http content</param>
        /// <typeparam name="T">Content object</typeparam>
        /// <returns>Response content</returns>
        T SendPutRequest<T>(Uri path, object httpContent);

        /// <summary>
        /// Sends a GET request message
        /// </summary>
        /// <param name="uri">The URI that the request is being sent to and the method that will create the request. The URI should contain all the query string variables.</param>
        /// <param name="basicAuthentication">HTTP header used to provide authentication information (optional)</param>
        /// <param name="requestTimeoutInSeconds">The amount of time to wait for a response before throwing an exception</param>
        /// <returns></returns>
        T SendGet<T>(Uri uri, string basicAuthentication, int requestTimeoutInSeconds = 60);

        /// <summary>
        /// Sends a POST request message
        /// </summary>
        /// <param name="uri">The URI that the request is being sent to and the method that will create the request. The URI should contain all the query string variables.</param>
        /// <param name="basicAuthentication">HTTP header used to provide authentication information (optional)</param>
        /// <param name="requestBody">The HTTP request body</param>
        /// <param name="requestTimeoutInSeconds">The amount of time to wait for a response before timing out</param>
        /// <returns></returns>
        T SendPost<T>(Uri uri, string basicAuthentication, object requestBody, int requestTimeoutInSeconds = 60);

        /// <summary>
        /// Sends a PUT request message
        /// </summary>
        /// <param name="uri">The URI that the request is being sent to and the method that will create the request. The URI should contain all the query string variables.</param>
        /// <param name="basicAuthentication">HTTP header used to provide authentication information (optional)</param>
        /// <param name="requestBody">The HTTP request body</param>
        /// <param name="requestTimeoutInSeconds">The amount of time to wait for a response before throwing an exception</param>
        /// <returns></returns>
        T SendPut<T>(Uri uri, string basicAuthentication, object requestBody, int requestTimeoutInSeconds = 60);
    }
}
