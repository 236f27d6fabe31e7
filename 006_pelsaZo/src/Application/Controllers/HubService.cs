/*
 * Holds the request and result fields of one hub call as a plain property bag with no behaviour of
 * its own: method name, user, device, service and connection identifiers, a status flag with
 * message text, and chart identifiers and lists. Callers fill and read it directly, and nothing
 * here checks or links the fields.
 */
namespace pelsaZo.Application.Controllers
{
    public class HubService
    {
        public string MethodName { get; set; }
        public string GUID { get; set; }
        public string UserName { get; set; }
        public string DeviceId { get; set; }
        public string ServiceId { get; set; }
        public string Response { get; set; }
        public string InputParam { get; set; }
        /// <summary>
        /// Defaults to false until set, as FromMobAdm does.
        /// </summary>
        public bool Status { get; set; }
        public string ReqAction { get; set; }
        public string ReqActionDesc { get; set; }
        public string Message { get; set; }
        public string MessageParam { get; set; }
        public string PatientName { get; set; }
        public string ChartId { get; set; }
        public string AdminResponse { get; set; }
        public string OpenChartId { get; set; }
        public string CurrChartId { get; set; }
        public string CurrOpenProcessedChartId { get; set; }
        public string CurrTotalProcessedChartId { get; set; }
        public string[] OpenChartList { get; set; }
        public string[] ProcessedChartList { get; set; }
        public string ChartUploadId { get; set; }
        public string FailedChartId { get; set; }
        public string ConnectionID { get; set; }
        public bool FromMobAdm { get; set; }
    }
}
