/*
 * Internal holder for a splash status message and progress value, without change notification.
 */
using pelsaZo.Framework;

namespace pelsaZo.Domain
{
    internal class SplashMessage : Model
    {
        public string StatusMessage { get; set; }

        public int ProgressValue { get; set; }
    }
}
