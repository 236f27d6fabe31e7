/*
 * Repository contract for four CAD lookups, each taking its own request type and returning a
 * GenericReturnType.
 */
using pelsaZo.emsWebApi.gateway.DTO;
using pelsaZo.emsWebApi.gateway.Requests;

namespace pelsaZo.emsWebApi.gateway
{
    public interface ICADRepository
    {
        GenericReturnType GetCADMobile(GetCADMobileRequest request);
        GenericReturnType GetCADTsModified(GetCADTsModified_Request request);
        GenericReturnType GetCADSummary(GetCADSummaryRequest request);
        GenericReturnType GetCADRow(GetCADRowRequest request);
    }
}
