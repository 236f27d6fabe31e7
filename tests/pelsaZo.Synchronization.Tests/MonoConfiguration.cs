using System.Web.Util;

namespace pelsaZo.Synchronization.Tests
{
    /// <summary>
    /// Under Mono, System.Web's first look-up of its encoder (any HttpUtility call) swaps
    /// ConfigurationManager over to the web configuration, which inside the test host's AppDomain
    /// has none of App.config. Setting the encoder first avoids that look-up. Programs run in their
    /// default domain and are not affected.
    /// </summary>
    internal static class MonoConfiguration
    {
        static MonoConfiguration()
        {
            HttpEncoder.Current = new HttpEncoder();
        }

        public static void Keep()
        {
        }
    }
}
