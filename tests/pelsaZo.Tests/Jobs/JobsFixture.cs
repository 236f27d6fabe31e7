using EmsServer;
using Funq;
using pelsaZo.Application.Services;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Data.Repositories;
using pelsaZo.Database;
using pelsaZo.emsWebApi.gateway;
using pelsaZo.Framework.Data;
using pelsaZo.Framework.Data.Sqlite;

using pelsaZo.Framework.Services.Interfaces;
using pelsaZo.RESTService;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Xunit;

namespace pelsaZo.Tests.Jobs
{
    /// <summary>
    /// What the program has after its first start on a device: the server stand-in (stubs/EmsServer)
    /// on the address App.config names, the medic (user 7, service 1) signed in as the program signs
    /// in (AuthenticationService), this device registered as the unit "Medic 1" (TABLET-01), and the
    /// local database made as SetupDevice makes it (meldaRel's CreateDatabase over 008 from the
    /// served schema 006 src/Data/Schema/pelsaZo.sql). The services and controllers come from 006's
    /// ServiceRegistrar and ControllerRegistrar in the Bootstrapper's container (each resolve builds
    /// anew), as the program builds them; only the message box (a WPF window) is replaced by a recorder.
    /// </summary>
    public sealed class JobsFixture : IDisposable
    {
        public readonly EmsServerHost Server = new EmsServerHost();
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "pz-jobs-" + Guid.NewGuid().ToString("N"));
        public readonly ConnectionManagerSQLite Manager;
        public readonly IDatabase Database;
        public readonly Container Container = new pelsaZo.Framework.Bootstrapper().Container;
        public readonly RecordingMessageBox Messages = new RecordingMessageBox();
        public readonly string Password;

        public JobsFixture()
        {
            // Mono: naming the encoder keeps App.config in force once System.Web builds a query.
            System.Web.Util.HttpEncoder.Current = new System.Web.Util.HttpEncoder();
            var data = Path.Combine(Folder, "server");
            Directory.CreateDirectory(data);
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "pelsaZo.sql"), Path.Combine(data, "pelsaZo.sql"));
            Server.Start(new Uri(ConfigurationManager.AppSettings["BaseSynchronizationUrl"]).Port, data);
            Password = Server.EncryptPassword("medic1");

            // As ApplicationController.Run starts it (the program's Okta check always answers here).
            meldaRel.Communications.OktaOnlineAuthenticationService = new NoOktaCheck();
            WarmUpSoapClient();
            Manager = new ConnectionManagerSQLite(new ConnectionManagerConfiguration(Path.Combine(Folder, "local.db"), string.Empty));
            Database = new SQLiteDatabase(Manager);
            new ServiceRegistrar().RegisterDependencies(Container);
            new ControllerRegistrar().RegisterDependencies(Container);
            Container.Register(Manager);
            Container.Register<IDatabase>(Database);
            Container.Register<IMessageBoxService>(Messages);
            Container.Register<IGatewayConfiguration>(c => new GatewayConfiguration());
            Container.Register<ISendHttpRequest>(c => new SendHttpRequest());

            // SetupDevice: the online sign-in of AlternateLoginController, the service and device
            // name of the service window, then the database and the service's configuration
            // (SERVICES, CMDFAC, code tables) through the program's Communications.
            Assert.NotNull(Resolve<IAuthenticationService>().VerifyUserAccount("medic", "medic1"));
            meldaRel.Communications.CurrentServiceID = 1;
            var communication = Wrappers.Communications.GetInstanceOfEmsCommunication(Manager, Resolve<IGatewayController>());
            Exception error = null;
            Assert.True(communication.RegisterDevice(Manager, "TABLET-01", ref error), error?.Message);
            Assert.True(communication.CreateDatabase(Manager));
            if (communication.StartConfigurationUpdates(Manager))
            {
                while (communication.ContinueConfigDownload(Manager))
                {
                }
            }
            DataContext.Current = new DataContext(Database);
        }

        /// <summary>
        /// Mono's WCF finds the configured contract by scanning every loaded assembly's types;
        /// pelsaZo.dll's WPF types do not load here, so the first scan throws. Mono remembers a
        /// scanned assembly even then, so a repeated lookup skips it and finds meldaRel's contract.
        /// </summary>
        private static void WarmUpSoapClient()
        {
            for (int attempt = 0; attempt < 20; attempt++)
            {
                try
                {
                    new meldaRel.MobileServer.MobileServiceClient("XMLBasedMobileComm").Abort();
                    return;
                }
                catch (System.Reflection.ReflectionTypeLoadException)
                {
                }
            }
        }

        /// <summary>
        /// A window's view model as its base (ViewModel) makes it, without the window: the view
        /// interface names WPF types that Mono cannot load.
        /// </summary>
        public static T WithoutWindow<T>()
        {
            var model = FormatterServices.GetUninitializedObject(typeof(T));
            typeof(Framework.ViewModel).GetConstructor(BindingFlags.NonPublic | BindingFlags.Instance, null, Type.EmptyTypes, null).Invoke(model, null);
            return (T)model;
        }

        /// <summary>The medic (user 7) of service 1 signed in, on this device's local database.</summary>
        public void SignIn()
        {
            DataContext.Current = new DataContext(Database);
            pelsaZo.Application.OptiMobileContext.Current.CurrentUser = new Domain.User { UserId = 7, UserName = "medic" };
            pelsaZo.Application.OptiMobileContext.Current.CurrentService = new Domain.Service { ServiceID = 1 };
        }

        /// <summary>
        /// The chart's lookups as its lookup thread loads them when it opens
        /// (ChartControllerHelper.LoadLookupsInThread over DynamicLookupResource.xml).
        /// </summary>
        public void LoadChartLookups(pelsaZo.Application.ViewModels.ChartViewModel model, Dictionary<string, System.Collections.ObjectModel.ObservableCollection<object>> lookups, Domain.ChartDetails details, string nemsisVersion = null)
        {
            pelsaZo.Application.Controllers.ChartControllerHelper.LoadLookupsInThread(model, lookups, Resolve<IChartService>(),
                File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DynamicLookupResource.xml")), Resolve<ILookupService>(), details, nemsisVersion);
        }

        /// <summary>
        /// The place tables as the program's start reads them (ApplicationController.LoadApplicationData
        /// through ReadPlaceTables).
        /// </summary>
        public void LoadStartTables()
        {
            pelsaZo.Application.Controllers.ApplicationController.ReadPlaceTables(Resolve<pelsaZo.Data.Gateways.Interfaces.ILookupGateway>(), pelsaZo.Application.OptiMobileContext.Current);
        }

        /// <summary>The chart's patient's age in years, saved through the patient dialog's service; gives the PTID.</summary>
        public decimal SavePatientsAge(decimal prid, int years)
        {
            var patients = Resolve<IPatientInformationService>();
            var patient = patients.GetEditablePatientDetails(Resolve<IChartService>().GetTableRow("PR_MAIN", new Dictionary<string, object> { { "PRID", prid } })["PTID"].GetDecimal());
            patient["AGE"] = years;
            patient["AGE_TYPE"] = "y";
            Assert.True(patients.SavePatientDetails(patient, "SQL_PT_MAIN_ID", "PT_MAIN", "PTID"));
            return patient["PTID"].GetDecimal();
        }

        public T Resolve<T>()
        {
            return Container.Resolve<T>();
        }

        /// <summary>Runs SQL on the local database (reference rows as synchronization fills them).</summary>
        public void Seed(string sql, params object[] values)
        {
            Manager.ExecuteNonQuery(sql, values.Select((v, i) => new DatabaseHelperParameter("@p" + i, v)).ToList());
        }

        public void Dispose()
        {
            DataContext.Current = null;
            Server.Dispose();
            Manager.Dispose();
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }

        private class NoOktaCheck : IOktaOnlineAuthenticationService
        {
            public bool CheckOktaAuthorizationEvent(UserCredentials userCredentials) { return true; }
        }
    }

    [CollectionDefinition("Jobs")]
    public class JobsCollection : ICollectionFixture<JobsFixture>
    {
    }

    /// <summary>The message box the controllers use, answering as told and keeping what it showed.</summary>
    public class RecordingMessageBox : IMessageBoxService
    {
        public readonly List<string> Shown = new List<string>();
        public CustomDialogResult Answer = CustomDialogResult.Yes;

        private CustomDialogResult Show(string message)
        {
            Shown.Add(message);
            return Answer;
        }

        public CustomDialogResult ShowMessage(string message) { return Show(message); }
        public CustomDialogResult ShowMessage(string windowTitleMessage, string message) { return Show(message); }
        public CustomDialogResult ShowYesNo(string windowTitle, string message, CustomDialogIcon icon) { return Show(message); }
        public CustomDialogResult ShowYesNo(string windowTitle, string message, CustomDialogIcon icon, string button1Label, string button2Label) { return Show(message); }
        public CustomDialogResult ShowYesNoCancel(string windowTitle, string message, CustomDialogIcon icon) { return Show(message); }
        public CustomDialogResult ShowOkCancel(string windowTitle, string message, CustomDialogIcon icon) { return Show(message); }
        public CustomDialogResult ShowOk(string windowTitle, string message, CustomDialogIcon icon) { return Show(message); }
        public CustomDialogResult ShowOkCancelWithText(string windowTitle, string message, CustomDialogIcon icon, ref string textValue) { return Show(message); }
        public CustomDialogResult ShowOkCancelWithLabel(string windowTitle, string message, CustomDialogIcon icon, string RESPACTION, string RESPACTIONDESC, string msg, string msgs) { return Show(message); }
        public CustomDialogResult ShowOkCancelWithLabel(string windowTitle, string message, CustomDialogIcon icon, string RESPACTION, string RESPACTIONDESC, int countDown, string msg, string msgs) { return Show(message); }
        public CustomDialogResult ShowUpdateQuestion(string windowTitle, string message, CustomDialogIcon icon) { return Show(message); }
    }
}
