/*
 * Chart image upload request: device, service, a UTC offset string, the image column name, new and
 * original Prid values, the rows as a DataTable, and a Data64 string.
 */
using System.Data;

namespace pelsaZo.emsWebApi.gateway.Requests
{
    public class UploadChartImageBin64Request : GatewayRequestBase
    {
        public string DeviceId { get; set; }
        public int ServiceId { get; set; }
        public string UtcOffSet64 { get; set; }
        public string ImageColumnName64 { get; set; }
        public ulong NewPrid64 { get; set; }
        public ulong OrigPrid64 { get; set; }
        public DataTable TableData64 { get; set; }
        public string Data64 { get; set; }
    }
}
