namespace pelsaZo.Application
{
    /// <summary>
    /// This client handles the calls to the rest api.
    /// </summary>
    public interface IRestClient
    {
        /// <summary>
        /// To acknowledge a chart.
        /// </summary>
        string Acknowledge(long PRID, string RestAPIURL, string EncodedBasicKey);

        /// <summary>
        /// To get the mobile message of a chart.
        /// </summary>
        string GetMobileMessage(string PRID, string RestAPIURL, string EncodedBasicKey);

        /// <summary>
        /// To send the request.
        /// </summary>
        string MakeRequest();

        /// <summary>
        /// To send the request with the given parameters.
        /// </summary>
        string MakeRequest(string parameters);

        /// <summary>
        /// To post a mobile message for a chart.
        /// </summary>
        string PostMobileMessage(string PRID, string EnterMobileMsgtoER, string RecId, string RestAPIURL, string EncodedBasicKey);

        /// <summary>
        /// To mark a chart as received.
        /// </summary>
        string Received(long PRID, string RestAPIURL, string EncodedBasicKey);

        /// <summary>
        /// To search the summary of a chart.
        /// </summary>
        string SummarySearchByPRID(long? PRID, string RestAPIURL, string EncodedBasicKey);

        /// <summary>
        /// To search the summaries of a list of charts.
        /// </summary>
        string SummarySearchByPRIDLIST(string PRIDs, string RestAPIURL, string EncodedBasicKey);
    }
}
