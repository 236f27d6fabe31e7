using Funq;
using pelsaZo.Application;
using pelsaZo.Application.Controllers;
using pelsaZo.Application.Services;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.emsWebApi.gateway;
using pelsaZo.emsWebApi.gateway.Requests;
using pelsaZo.Framework.Data;
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Reflection;
using Xunit;

namespace pelsaZo.Tests.Jobs
{
    /// <summary>
    /// Start of the program: the services it builds, the device set up for a service, the login.
    /// </summary>
    [Collection("Jobs")]
    public class LoginDeviceJobTests
    {
        private readonly JobsFixture fixture;

        public LoginDeviceJobTests(JobsFixture fixture)
        {
            this.fixture = fixture;
            DataContext.Current = new DataContext(fixture.Database);
            fixture.Messages.Shown.Clear();
        }

        /// <summary>
        /// Every service and gateway interface the ServiceRegistrar registers builds with what it
        /// needs (an unregistered dependency would stop the screen that asks for it).
        /// </summary>
        [Fact]
        public void EveryRegisteredServiceBuilds()
        {
            var resolve = typeof(Container).GetMethods().Single(m => m.Name == "Resolve" && m.GetGenericArguments().Length == 1 && m.GetParameters().Length == 0);
            var interfaces = LoadableTypes(typeof(IChartService).Assembly).Concat(typeof(IGatewayController).Assembly.GetTypes())
                .Where(t => t.IsInterface && (t.Namespace == "pelsaZo.Application.Services.Interfaces" || t.Namespace == "pelsaZo.Data.Gateways.Interfaces" || t.Namespace == "pelsaZo.emsWebApi.gateway"));
            int built = 0;
            foreach (var type in interfaces)
            {
                try
                {
                    Assert.NotNull(resolve.MakeGenericMethod(type).Invoke(fixture.Container, null));
                    built++;
                }
                catch (TargetInvocationException e) when (e.InnerException is ResolutionException && e.InnerException.Message.Contains(" " + type.FullName + " "))
                {
                    // not registered: nothing asks the container for it
                }
            }
            Assert.True(built >= 70, built + " services built");
        }

        /// <summary>The types that load here (pelsaZo.dll's WPF types do not under Mono).</summary>
        private static Type[] LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null).ToArray();
            }
        }

        [Fact]
        public void DeviceSetup_ListsTheUsersServices_RegistersTheDevice_AndLoadsTheApplicationData()
        {
            var authentication = fixture.Resolve<IAuthenticationService>();

            // AlternateLoginController: the online login gives the services to choose from.
            var services = authentication.VerifyUserAccount("medic", "medic1");
            Assert.Contains("Demo EMS", services.Rows.Cast<DataRow>().Select(r => r["SERVICE_NAME"].ToString()));
            Assert.Null(authentication.VerifyUserAccount("medic", "wrong"));
            Assert.Contains("The user name or password is not valid", fixture.Messages.Shown);

            // ServiceSettingController: the device is registered under its name (its unit's device name).
            var communication = Wrappers.Communications.GetInstanceOfEmsCommunication(fixture.Manager, fixture.Resolve<IGatewayController>());
            Exception error = null;
            Assert.True(communication.RegisterDevice(fixture.Manager, "TABLET-01", ref error));
            Assert.Null(error);
            Assert.True(communication.IsDataBaseComplete(fixture.Manager));
            string deviceId;
            Assert.True(meldaRel.Communications.TryGetMachineId(fixture.Manager, out deviceId));
            Assert.Equal(deviceId, ApplicationController.DeviceID());

            // LoadApplicationData: the table metadata (views told apart) and the EKG import setting.
            OptiMobileContext.Current.MetadataTables = new Collection<Framework.Data.Metadata.TableMetadata>(fixture.Resolve<IMetadataProvider>().GetAllTables());
            Assert.True(ApplicationController.IsViewExistInMdt("V_PT_RELATIVES"));
            Assert.False(ApplicationController.IsViewExistInMdt("PR_MAIN"));
            Assert.Equal(24, ApplicationController.GetEkgImportHours());
        }

        /// <summary>
        /// SetupDevice asks for the database key of this device by its id (its machine name until
        /// the database keeps another), which the fixture registered under the unit's device name.
        /// (DeviceKeyService then decrypts it with DPAPI, which Mono lacks: the repository is asked.)
        /// </summary>
        [Fact]
        public void DeviceKey_IsGivenForTheRegisteredDevice()
        {
            var repository = fixture.Resolve<IDeviceKeyRepository>();
            Assert.False(string.IsNullOrWhiteSpace(repository.GetDeviceKey(new GetDeviceKeyRequest { DeviceId = Environment.MachineName, ServiceId = "1" })));
        }

        [Fact]
        public void Login_OnlineSetsTheCredentials_RefusesAWrongPassword_AndChecksOfflineByPasswordOrPin()
        {
            var authentication = fixture.Resolve<IAuthenticationService>();

            Assert.True(authentication.ValidateUser(new User { UserName = "medic", Pin = "1" }, "medic1"));
            Assert.Equal(7, AuthenticationService.UserCredentials.UserId);
            Assert.Equal(7, meldaRel.Communications.CurrentUserID);
            Assert.False(AuthenticationService.UserCredentials.IsOktaEnabled);

            Assert.False(authentication.ValidateUser(new User { UserName = "medic", Pin = "1" }, "medic2"));
            Assert.Equal("The user name or password is not valid", fixture.Messages.Shown.Last());

            // Offline the stored (encrypted) password, or the PIN of an Okta user, is compared.
            var stored = new User { UserName = "medic", Password = fixture.Password, Pin = fixture.Server.EncryptPassword("4321") };
            Assert.True(authentication.ValidatePassword(stored, "medic1"));
            Assert.False(authentication.ValidatePassword(stored, "medic2"));
            Assert.False(authentication.ValidatePassword(stored, string.Empty));
            Assert.True(((AuthenticationService)authentication).ValidatePin(stored, "4321"));
            Assert.False(((AuthenticationService)authentication).ValidatePin(new User { UserName = "medic" }, "4321"));
        }
    }
}
