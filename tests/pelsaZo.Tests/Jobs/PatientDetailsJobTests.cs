using pelsaZo.Application;
using pelsaZo.Application.Controllers;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using Xunit;

namespace pelsaZo.Tests.Jobs
{
    /// <summary>
    /// The patient window (Patient Information - Add/Edit) as the chart's patient page opens it.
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
        /// the service downloaded (TB_COUNTRY); a typed date of birth gives AGE and AGE_TYPE, and
        /// Save saves them.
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
            // Save, then the window's dialog result, which needs the window this view model lacks.
            Assert.IsType<NullReferenceException>(Record.Exception(() => window.SaveCommand.Execute(window)));
            GC.KeepAlive(listeners);

            var ptid = charts.GetTableRow("PR_MAIN", new Dictionary<string, object> { { "PRID", details.PRID } })["PTID"].GetDecimal();
            var saved = fixture.Resolve<IPatientInformationService>().GetEditablePatientDetails(ptid);
            Assert.Equal(dob, Convert.ToDateTime(saved["DOB"]));
            Assert.Equal(30m, saved["AGE"].GetDecimal());
            Assert.Equal("y", saved["AGE_TYPE"]);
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
