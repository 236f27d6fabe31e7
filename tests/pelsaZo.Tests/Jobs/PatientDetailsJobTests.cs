using pelsaZo.Application;
using pelsaZo.Application.Controllers;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Dynamic.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading;
using Xunit;

namespace pelsaZo.Tests.Jobs
{
    /// <summary>
    /// The patient window (Patient Information - Add/Edit) as the chart's patient page opens it, and
    /// the chart's other patient info page (2.2).
    /// </summary>
    [Collection("Jobs")]
    public class PatientDetailsJobTests
    {
        private const BindingFlags Flags = BindingFlags.NonPublic | BindingFlags.Instance;
        private readonly JobsFixture fixture;

        public PatientDetailsJobTests(JobsFixture fixture)
        {
            this.fixture = fixture;
            fixture.SignIn();
        }

        /// <summary>
        /// A chart without a patient: ChartController's PatientInformationView attaches the
        /// PatientInformationController the registrar builds to the chart's rows, and its Add/Edit
        /// command builds the registrar's PatientDetailsController for a new patient. Under Mono
        /// both stop at their first weak listener (PropertyChangedEventManager.AddListener is not
        /// implemented), the window's after its rows, lookups and commands. Its listeners are then
        /// delivered by ColumnListener: AttachModel's last step gives the new patient the
        /// service's country, whose listener clears the address fields through the country list
        /// the service downloaded (TB_COUNTRY); a typed date of birth gives AGE and AGE_TYPE, the
        /// census-tract command the tract the server knows for the typed state and zip (text), the
        /// gender picked from the served list (TB_GENDER) its ID, and Save saves them.
        /// </summary>
        [Fact]
        public void NewPatient_TypedDateOfBirth_GivesTheAgeThatIsSaved()
        {
            var charts = fixture.Resolve<IChartService>();
            var main = charts.GetTableRow("PR_MAIN", new Dictionary<string, object> { { "PRID", 0m } });
            main["SERVICE_ID"] = 1;
            Assert.True(charts.SavePatientDetails(main, "SQL_PR_MAIN_ID", "PR_MAIN", "PRID"));
            var details = new ChartDetails { PRID = main["PRID"].GetDecimal() };
            var tables = new Dictionary<string, TableRow> { { "PR_MAIN", main } };
            tables["SERVICES"] = charts.GetTableRow("SERVICES", new Dictionary<string, object>());
            tables["TB_DATAPOINTS"] = charts.GetTableRow("TB_DATAPOINTS", new Dictionary<string, object>());

            var page = new PatientInformationViewModel();
            var information = fixture.Container.Resolve<PatientInformationController, ChartDetails, IView>(details, null);
            StopsAtItsFirstWeakListener(() => information.AttachModel(page, details.PRID, tables));
            var window = JobsFixture.WithoutWindow<PatientDetailsViewModel>();
            typeof(PatientDetailsViewModel).GetField("<Lookups>k__BackingField", Flags).SetValue(window, new LookupDynamicList());
            typeof(PatientDetailsViewModel).GetField("<Tables>k__BackingField", Flags).SetValue(window, new TableDynamicList());
            fixture.Container.Register<PatientDetailsViewModel>(window);
            StopsAtItsFirstWeakListener(() => page.AddEditPatientCommand.Execute(page));

            // The window's controller (its constructor did not return): its Save command's target.
            var save = (Delegate)typeof(RelayCommand<PatientDetailsViewModel>).GetField("execute", Flags).GetValue(window.SaveCommand);
            var patient = ((Dictionary<string, TableRow>)typeof(PatientDetailsController).GetField("Tables", Flags).GetValue(save.Target))["PT_MAIN"];
            var listeners = new[] { new ColumnListener(patient, "COUNTRY", save.Target, "OnInternationalAddressChanged"), new ColumnListener(patient, "DOB", save.Target, "OnDOBChanged") };
            // AttachModel's last step for a new patient: the service's country (the served one names none: 1).
            patient["COUNTRY"] = 1;
            var dob = DateTime.Today.AddYears(-30).AddDays(-40);
            TypeDescriptor.GetProperties(window.Tables["PT_MAIN"])["DOB"].SetValue(window.Tables["PT_MAIN"], dob);
            patient["STATE"] = "IL";
            patient["ZIP"] = "62701";
            window.CensusTractCommand.Execute(window);
            var female = window.Lookups["GENDER"].Cast<LookupValue>().Single(g => g.Display == "Female");
            TypeDescriptor.GetProperties(window.Tables["PT_MAIN"])["SEXVALUE"].SetValue(window.Tables["PT_MAIN"], female);
            // Save, then the window's dialog result, which needs the window this view model lacks.
            Assert.IsType<NullReferenceException>(Record.Exception(() => window.SaveCommand.Execute(window)));
            GC.KeepAlive(listeners);

            var ptid = charts.GetTableRow("PR_MAIN", new Dictionary<string, object> { { "PRID", details.PRID } })["PTID"].GetDecimal();
            var saved = fixture.Resolve<IPatientInformationService>().GetEditablePatientDetails(ptid);
            Assert.Equal(dob, Convert.ToDateTime(saved["DOB"]));
            Assert.Equal(30m, saved["AGE"].GetDecimal());
            Assert.Equal("y", saved["AGE_TYPE"]);
            Assert.Equal("0015.00", saved["CENSUS_TRACT"]);
            Assert.Equal("F", saved["SEX"]);
        }

        /// <summary>
        /// The patient bar attached without the chart's tables (the one-argument AttachModel) gets as
        /// far as with them: under Mono to its first weak listener, with its commands made.
        /// </summary>
        [Fact]
        public void PatientBar_AttachedWithoutTheChartsTables_GetsItsCommands()
        {
            var page = new PatientInformationViewModel();
            var information = fixture.Container.Resolve<PatientInformationController, ChartDetails, IView>(new ChartDetails(), null);
            StopsAtItsFirstWeakListener(() => information.AttachModel(page));
            Assert.NotNull(page.AddEditPatientCommand);
        }

        /// <summary>
        /// Page 2.2 as ChartController's OtherPatientInfoView opens it on a chart with a patient and
        /// no employer row: the registrar's OtherPatientInfoController attached to the chart's PT_MAIN
        /// and SERVICES rows. Under Mono AttachModel stops at its first weak listener; ColumnListener
        /// delivers its handler, and its last step for a new employer row (the service's country,
        /// 1 when the service names none) is done here: the handler blanks the employer's zip and
        /// saves the row. An immunization status other than -2, picked, clears the incomplete
        /// reason and is saved. The chart's view model is made without its window, with the save
        /// gate its constructor makes; the page's saves are awaited as closing the chart awaits
        /// them (StateGateManager.CompleteForClose).
        /// </summary>
        [Fact]
        public void OtherPatientInfo_OpensWithoutAnEmployerRow_AndSavesTheImmunizationStatus()
        {
            fixture.Seed("INSERT OR IGNORE INTO TB_IMMUNIZATIONSTATUS (ID, NAME) VALUES (-2, 'Incomplete'), (1, 'Complete')");
            var charts = fixture.Resolve<IChartService>();
            var patient = charts.GetTableRow("PT_MAIN", new Dictionary<string, object> { { "PTID", 0m } });
            Assert.True(charts.SavePatientDetails(patient, "SQL_PT_MAIN_ID", "PT_MAIN", "PTID"));
            var details = new ChartDetails { PTID = patient["PTID"].GetDecimal() };
            var main = charts.GetTableRow("PR_MAIN", new Dictionary<string, object> { { "PRID", 0m } });
            main["PTID"] = details.PTID;
            Assert.True(charts.SavePatientDetails(main, "SQL_PR_MAIN_ID", "PR_MAIN", "PRID"));
            details.PRID = main["PRID"].GetDecimal();
            var tables = new Dictionary<string, TableRow> { { "SERVICES", charts.GetTableRow("SERVICES", new Dictionary<string, object>()) } };
            var chart = JobsFixture.WithoutWindow<ChartViewModel>();
            chart.OnChangeHighlightProperty = (source, args, properties) => { };
            chart.StateGateManager = new StateGateManager(pelsaZo.Common.Logger.LogManager.GetLogger(pelsaZo.Common.Logger.LogType.FileLogger));

            var page = new OtherPatientInfoViewModel();
            var controller = fixture.Container.Resolve<OtherPatientInfoController, ChartDetails, IView>(details, null);
            StopsAtItsFirstWeakListener(() => controller.AttachModel(page, details.PTID, patient, chart, tables));
            var employer = tables["PR_PT_EMPLOYER"];
            var listeners = new[] { new ColumnListener(employer, "COUNTRY", controller, "OnChangedPR_PT_EMPLOYER"), new ColumnListener(patient, "IMMUNE_STATUS", controller, "OnChangedPR_PT_EMPLOYER") };
            employer["COUNTRY"] = 1;
            Assert.True(page.IsEnabled);
            var byPrid = new Dictionary<string, object> { { "PRID", details.PRID } };
            AwaitSave(chart, () => charts.GetTableRow("PR_PT_EMPLOYER", byPrid)["COUNTRY"].GetDecimal() == 1m);

            var statuses = page.Lookups.GetValue<ObservableCollection<object>>("IMMUNIZATIONSTATUS").Cast<LookupValue>();
            page.Tables.GetValue<DynamicModel>("PT_MAIN")["IMMUNIZATIONSTATUSVALUE"] = statuses.Single(s => s.Display == "Complete");
            var byPtid = new Dictionary<string, object> { { "PTID", details.PTID } };
            AwaitSave(chart, () => charts.GetTableRow("PT_MAIN", byPtid)["IMMUNE_STATUS"].GetDecimal() == 1m);
            GC.KeepAlive(listeners);
        }

        private static void AwaitSave(ChartViewModel chart, Func<bool> saved)
        {
            Assert.True(SpinWait.SpinUntil(saved, TimeSpan.FromSeconds(10)), "nothing saved");
            chart.StateGateManager.CompleteForClose();
        }

        private static void StopsAtItsFirstWeakListener(Action step)
        {
            var error = Record.Exception(step);
            Assert.True(error == null || error.GetBaseException() is NotImplementedException, error?.ToString());
        }

        /// <summary>
        /// Stands in for WPF's weak-event manager, which Mono lacks: hands a row's change of one
        /// column to the controller's handler, as Controller.AddWeakEventListener(row, handler,
        /// column) has it delivered. The row holds its subscribers weakly: keep the listener alive.
        /// </summary>
        internal sealed class ColumnListener
        {
            private readonly string column;
            private readonly PropertyChangedEventHandler handler;

            public ColumnListener(TableRow row, string column, object controller, string handlerName)
            {
                this.column = column;
                handler = (PropertyChangedEventHandler)Delegate.CreateDelegate(typeof(PropertyChangedEventHandler), controller, controller.GetType().GetMethod(handlerName, Flags));
                row.PropertyChanged += OnChanged;
            }

            private void OnChanged(object sender, PropertyChangedEventArgs args)
            {
                if (args.PropertyName == column)
                {
                    handler(sender, args);
                }
            }
        }
    }
}
