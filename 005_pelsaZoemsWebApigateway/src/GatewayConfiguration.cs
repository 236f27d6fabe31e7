/*
 * Supplies the synchronization server's base address, reading it from app settings on first use
 * and caching it afterwards.
 */
using System;
using System.Configuration;

namespace pelsaZo.emsWebApi.gateway
{
    public class GatewayConfiguration : IGatewayConfiguration
    {
        #region properties
        public Uri BaseSynchronizationUrl { get; set; }

        public Uri GetSynchronizationUrl()
        {
            // If BaseSynchronizationUrl is assigned beforehand, the settings lookup is skipped. A
            // missing BaseSynchronizationUrl key yields null, and the Uri constructor then throws.
            if (this.BaseSynchronizationUrl == null)    //From app.config
            {
                this.BaseSynchronizationUrl = new Uri(System.Configuration.ConfigurationManager.AppSettings.Get("BaseSynchronizationUrl"));
            }
            return this.BaseSynchronizationUrl;
        }
        #endregion
    }
}
