namespace meldaRel.MobileServer
{
    using System.ServiceModel;

    /// <summary>
    /// Empty reply of the SOAP operation UploadChartImageBin64.
    /// </summary>
    [MessageContract(WrapperName = "UploadChartImageBin64Response", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
    public class UploadChartImageBin64Response
    {
    }
}
