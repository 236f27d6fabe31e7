using System.Windows;
using pelsaZo.Framework;
using pelsaZo.Framework.Services.Interfaces;

namespace pelsaZo.Presentation.Services
{
    /// <summary>
    /// Gives the controllers the running WPF application: its shutdown rule, its main window and
    /// its shutdown, without handing them the Application object itself.
    /// </summary>
    public class ApplicationService : IApplicationService
    {
        public void SetApplicationShutdownMode(ShutdownMode mode)
        {
            System.Windows.Application.Current.ShutdownMode = mode;
        }

        /// <summary>
        /// Only a window can be the main window; a view that is no window leaves it unchanged.
        /// </summary>
        public void SetApplicationMainWindow(IView view)
        {
            var window = view as Window;
            if (window != null)
            {
                System.Windows.Application.Current.MainWindow = window;
            }
        }

        public void Shutdown()
        {
            System.Windows.Application.Current.Shutdown();
        }
    }
}
