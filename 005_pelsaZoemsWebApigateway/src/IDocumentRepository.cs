/*
 * Repository contract for document lookups: a list, a list under a parent, and one document's
 * data.
 */
using pelsaZo.emsWebApi.gateway.DTO;
using pelsaZo.emsWebApi.gateway.Requests;

namespace pelsaZo.emsWebApi.gateway
{
    public interface IDocumentRepository
    {
        GenericReturnType GetDocumentList(GetDocumentListRequest request);
        GenericReturnType GetDocumentListByParent(GetDocumentListByParentRequest request);
        GenericReturnType GetDocumentData(GetDocumentDataRequest request);
    }
}
