/*
 * Repository contract for three patient lookups that return GenericReturnType, plus IsSubscriber,
 * which returns an int instead.
 */
using pelsaZo.emsWebApi.gateway.DTO;
using pelsaZo.emsWebApi.gateway.Requests;

namespace pelsaZo.emsWebApi.gateway
{
    public interface IPatientRepository
    {
        GenericReturnType GetPatientDetails2(GetPatientDetails2Request request);
        GenericReturnType GetPatientInfo2(GetPatientInfo2Request request);
        GenericReturnType GetPatientDataSet2(GetPatientDataSet2Request request);
        int IsSubscriber(IsSubscriberRequest request);
    }
}
