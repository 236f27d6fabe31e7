/*
 * Disposable service contract with the same three document lookups as the repository, each
 * returning a GenericReturnType.
 */
using System;
using pelsaZo.emsWebApi.gateway.DTO;
using pelsaZo.emsWebApi.gateway.Requests;

namespace pelsaZo.emsWebApi.gateway
{
    public interface IDocumentService : IDisposable
    {
        GenericReturnType GetDocumentList(GetDocumentListRequest request);
        GenericReturnType GetDocumentListByParent(GetDocumentListByParentRequest request);
        GenericReturnType GetDocumentData(GetDocumentDataRequest request);
    }
}
