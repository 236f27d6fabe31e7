using Funq;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Framework;
using pelsaZo.Framework.Services.Interfaces;

namespace pelsaZo.Presentation.Services
{
    /// <summary>
    /// Registers the services that only the WPF program can give: the running application and the
    /// dialog view behind 006's message box service.
    /// </summary>
    public class ServiceRegistrar : IRegistrar
    {
        public void RegisterDependencies(Container container)
        {
            container.Register<IApplicationService>(c => new ApplicationService());
            container.Register<IMessageBoxServiceView>(c => new MessageBoxServiceView());
        }
    }
}
