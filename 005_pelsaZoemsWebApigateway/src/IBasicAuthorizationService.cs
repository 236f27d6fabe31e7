/*
 * Returns a basic authorization string, exposes two settable hooks of the shared delegate types,
 * and can be closed.
 */
using System;

namespace pelsaZo.emsWebApi.gateway
{
    public interface IBasicAuthorizationService 
    {
        CreateBasicAuthorizationEvent OnCreateAuthorization { get; set; }
        CheckOktaAuthorizationEvent OnBasicAuthorizationRequired { get; set; }

        String GetBasicAuthorization();
        void Close();
    }
}
