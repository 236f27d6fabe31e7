/*
 * Chart upload request that carries the chart as XML text, along with a string service id, a
 * device id and a source version.
 */
namespace pelsaZo.emsWebApi.gateway.Requests
{
    public class UploadChartRequest : GatewayRequestBase
    {
        public string ServiceId { get; set; }
        public string ChartXml { get; set; }
        public string DeviceId { get; set; }
        public string SourceVersion { get; set; }
    }
}
