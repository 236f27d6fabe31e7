/*
 * Holds a settable base synchronization URL and a method that returns the URL to use.
 */
using System;

namespace pelsaZo.emsWebApi.gateway
{
    public interface IGatewayConfiguration
    {
        Uri BaseSynchronizationUrl { get; set; }
        Uri GetSynchronizationUrl();
    }
}
