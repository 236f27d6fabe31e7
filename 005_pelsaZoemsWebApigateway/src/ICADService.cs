/*
 * Disposable service contract with the same four CAD lookups as the repository, so it should be
 * disposed after use.
 */
using System;
using pelsaZo.emsWebApi.gateway.DTO;
using pelsaZo.emsWebApi.gateway.Requests;

namespace pelsaZo.emsWebApi.gateway
{
    public interface ICADService : IDisposable
    {
        GenericReturnType GetCADMobile(GetCADMobileRequest request);
        GenericReturnType GetCADTsModified(GetCADTsModified_Request request);
        GenericReturnType GetCADSummary(GetCADSummaryRequest request);
        GenericReturnType GetCADRow(GetCADRowRequest request);
    }
}
