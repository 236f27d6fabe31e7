/*
 * Builds the dependency container, lets each added registrar register its services into it, then
 * publishes a DataContext over the resolved IDatabase and resolves and runs the
 * ApplicationController. Registrars must be added before Run, because Run walks the list only
 * once.
 */
using Funq;
using System.Collections.Generic;
using pelsaZo.Application.Controllers;
using pelsaZo.Data.Repositories;
using pelsaZo.Framework.Data;



namespace pelsaZo.Framework
{
    public class Bootstrapper
    {
        Container container;
        public Container Container
        {
            get { return container; }
        }

        List<IRegistrar> registrars = new List<IRegistrar>();

        // Constructor
        public Bootstrapper()
        {
            container = new Container();
            // With ReuseScope.None as the default, each Resolve builds a new instance unless a
            // registration chooses another scope.
            container.DefaultReuse = ReuseScope.None;
        }

        // AddRegistrar

        public void AddRegistrar(IRegistrar registrar)
        {
            registrars.Add(registrar);
        }

        // Run

        public void Run()
        {
            registrars.ForEach(r => r.RegisterDependencies(container));
            // The services and gateways reach the local database through DataContext.Current.
            DataContext.Current = new DataContext(container.Resolve<IDatabase>());
            ApplicationController controller = container.Resolve<ApplicationController>();
            controller.Run();
        }
    }
}
