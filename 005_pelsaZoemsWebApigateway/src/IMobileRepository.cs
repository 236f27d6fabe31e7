/*
 * Repository contract that returns the mobile automatic update config and the export data path,
 * both as strings.
 */
using pelsaZo.emsWebApi.gateway.Requests;

namespace pelsaZo.emsWebApi.gateway
{
    public interface IMobileRepository
    {
        string GetMobileAutomaticUpdateConfig(GetMobileAutomaticUpdateConfigRequest request);
        string GetMobileExportDataPath(GetMobileExportDataPathRequest request);
    }
}
