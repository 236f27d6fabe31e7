/*
 * Disposable service contract that exposes the same two mobile lookups as the repository, each
 * returning a string.
 */
using System;
using pelsaZo.emsWebApi.gateway.Requests;

namespace pelsaZo.emsWebApi.gateway
{
    public interface IMobileService : IDisposable
    {
        string GetMobileAutomaticUpdateConfig(GetMobileAutomaticUpdateConfigRequest request);
        string GetMobileExportDataPath(GetMobileExportDataPathRequest request);
    }
}
