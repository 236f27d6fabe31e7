/*
 * Registers database, connection, communications and HTTP services in a Funq container, built from
 * the current context's database name, DPArray and configuration settings. Strings are registered
 * under the names "Database", "Password" and "KeyboardBehavior". Most services are lambdas
 * resolved later, but the keyboard setting is read immediately.
 */
using pelsaZo.Application;
using pelsaZo.Database;
using pelsaZo.emsWebApi.gateway;
using pelsaZo.Framework.Data;
using pelsaZo.Framework.Data.Sqlite;
using pelsaZo.Framework.Services.Interfaces;
using pelsaZo.RESTService;
using Funq;

namespace pelsaZo.Framework
{
    public class SettingsRegistrar : IRegistrar
    {

        public void RegisterDependencies(Container container)
        {
            container.Register<string>("Database", OptiMobileContext.Current.CurrentDatabaseName);
            container.Register<string>("Password", OptiMobileContext.Current.DPArray);

            container.Register(new ConnectionManagerConfiguration(OptiMobileContext.Current.CurrentDatabaseName, OptiMobileContext.Current.DPArray));
            // Lambda registrations run only when the type is first resolved, so the configuration
            // registered above is in place by then.
            container.Register(c => new ConnectionManagerSQLite(c.Resolve<ConnectionManagerConfiguration>()));
            container.Register<IDatabase>(c => new SQLiteDatabase(c.Resolve<ConnectionManagerSQLite>()));

            // GatewayController is not registered here, so it must be resolvable from the
            // container by the time Communications is resolved.
            container.Register(c => new pelsaZo.Wrappers.Communications(c.Resolve<ConnectionManagerSQLite>(), c.Resolve<GatewayController>()));

            // Resolves IConfigurationService during registration, so it must already be registered
            // before this method runs; the setting's value is fixed at that moment.
            container.Register<string>("KeyboardBehavior", container.Resolve<IConfigurationService>().GetSetting("KeyboardBehavior"));
            container.Register<IGatewayConfiguration>(c => new GatewayConfiguration());
            container.Register<ISendHttpRequest>(c => new SendHttpRequest());
        }
    }
}
