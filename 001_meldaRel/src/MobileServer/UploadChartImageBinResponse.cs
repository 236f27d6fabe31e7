namespace meldaRel.MobileServer
{
    using System.ServiceModel;

    /// <summary>
    /// Empty reply of the SOAP operation UploadChartImageBin.
    /// </summary>
    [MessageContract(WrapperName = "UploadChartImageBinResponse", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
    public class UploadChartImageBinResponse
    {
    }
}
