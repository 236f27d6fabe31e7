/*
 * Wraps application-level calls: shutdown mode, main window as an IView, and shutdown.
 */
using System.Windows;

namespace pelsaZo.Framework.Services.Interfaces
{
    public interface IApplicationService
    {
        void SetApplicationShutdownMode(ShutdownMode mode);
        void SetApplicationMainWindow(IView view);
        void Shutdown();
    }
}
