namespace meldaRel.MobileServer
{
    using System.ServiceModel;

    /// <summary>
    /// Request of the SOAP operation UploadChartImageBin: one image column of a chart row, with the
    /// chart's old and new ids.
    /// </summary>
    [MessageContract(WrapperName = "FileTransferRequest", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
    public class FileTransferRequest
    {
        [MessageBodyMember(Namespace = "http://tempuri.org/", Order = 0)]
        public string UTCOffSet;

        [MessageBodyMember(Namespace = "http://tempuri.org/", Order = 1)]
        public string deviceID;

        [MessageBodyMember(Namespace = "http://tempuri.org/", Order = 2)]
        public string imageColumnName;

        [MessageBodyMember(Namespace = "http://tempuri.org/", Order = 3)]
        public int newPRID;

        [MessageBodyMember(Namespace = "http://tempuri.org/", Order = 4)]
        public int origPRID;

        [MessageBodyMember(Namespace = "http://tempuri.org/", Order = 5)]
        public System.Data.DataTable tableData;

        [MessageBodyMember(Namespace = "http://tempuri.org/", Order = 6)]
        public byte[] Data;
    }
}
