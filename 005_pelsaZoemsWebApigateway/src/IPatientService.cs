/*
 * Disposable service contract with the same four patient members as the repository: three return
 * GenericReturnType, and IsSubscriber returns an int.
 */
using System;
using pelsaZo.emsWebApi.gateway.DTO;
using pelsaZo.emsWebApi.gateway.Requests;

namespace pelsaZo.emsWebApi.gateway
{
    public interface IPatientService : IDisposable
    {
        GenericReturnType GetPatientDetails2(GetPatientDetails2Request request);
        GenericReturnType GetPatientInfo2(GetPatientInfo2Request request);
        GenericReturnType GetPatientDataSet2(GetPatientDataSet2Request request);
        int IsSubscriber(IsSubscriberRequest request);
    }
}
