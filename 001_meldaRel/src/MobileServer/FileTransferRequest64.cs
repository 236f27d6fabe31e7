/*
 * A wrapped WCF message contract for a chart image upload with 64-bit chart ids. Its seven public
 * fields are serialized as body members inside a FileTransferRequest64 element in the tempuri
 * namespace.
 */
namespace meldaRel.MobileServer
{
    using System.ServiceModel;

    /// <summary>
    /// Request of the SOAP operation UploadChartImageBin64: as FileTransferRequest, with 64-bit
    /// chart ids.
    /// </summary>
    [MessageContract(WrapperName = "FileTransferRequest64", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
    public class FileTransferRequest64
    {
        /// <summary>
        /// Each Order value fixes the member's position inside the wrapper, so renumbering any of
        /// them changes the message layout that both ends must share.
        /// </summary>
        [MessageBodyMember(Namespace = "http://tempuri.org/", Order = 0)]
        public string UTCOffSet64;

        [MessageBodyMember(Namespace = "http://tempuri.org/", Order = 1)]
        public string deviceID64;

        [MessageBodyMember(Namespace = "http://tempuri.org/", Order = 2)]
        public string imageColumnName64;

        [MessageBodyMember(Namespace = "http://tempuri.org/", Order = 3)]
        public ulong newPRID64;

        [MessageBodyMember(Namespace = "http://tempuri.org/", Order = 4)]
        public ulong origPRID64;

        [MessageBodyMember(Namespace = "http://tempuri.org/", Order = 5)]
        public System.Data.DataTable tableData64;

        [MessageBodyMember(Namespace = "http://tempuri.org/", Order = 6)]
        public byte[] Data64;
    }
}
