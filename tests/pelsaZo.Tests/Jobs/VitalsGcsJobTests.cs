using pelsaZo.Application;
using pelsaZo.Application.Controllers;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework.Dynamic.Models;
using System;
using System.Linq;
using System.Reflection;
using Xunit;

namespace pelsaZo.Tests.Jobs
{
    /// <summary>
    /// The vitals window's basic page: the coma score it shows (Tables.PR_VITALS.GCS_SCORE) from the
    /// eye, verbal and motor picks of its lists (Tables.PR_VITALS.GCSEABOVEVALUE, GCSVABOVEVALUE,
    /// GCSMABOVEVALUE), through the VitalController the ControllerRegistrar builds for the chart.
    /// </summary>
    [Collection("Jobs")]
    public class VitalsGcsJobTests
    {
        private readonly JobsFixture fixture;
        private readonly decimal prid;

        public VitalsGcsJobTests(JobsFixture fixture)
        {
            this.fixture = fixture;
            DataContext.Current = new DataContext(fixture.Database);
            OptiMobileContext.Current.CurrentUser = new User { UserId = 7, UserName = "medic" };
            OptiMobileContext.Current.CurrentService = new Service { ServiceID = 1 };
            prid = ChartListJobTests.StartChart(fixture.Resolve<IDispatchService>(), new DispatchCallDetails { DispatchId = "G-" + Guid.NewGuid().ToString("N").Substring(0, 6) }, 7);
        }

        /// <summary>
        /// A view model of a WPF window (which does not run here), made without its window: the
        /// view-model base's constructor and the four bags its own constructor gives it.
        /// </summary>
        private static T Windowless<T>() where T : class
        {
            var model = JobsFixture.WithoutWindow<T>();
            foreach (var bag in new[] { "Lookups", "Tables", "Properties", "Commands" })
            {
                typeof(T).GetProperty(bag).SetValue(model, new DynamicModel());
            }
            return model;
        }

        /// <summary>
        /// A vitals event whose three coma-scale picks are stored: opening it, the page's lists show
        /// the picks and the page's total is their sum (VitalController.CreateBaseVitalProperties).
        /// </summary>
        [Fact]
        public void OpenedVitals_ShowTheThreePicks_AndTheirSumAsTheGcsScore()
        {
            // The adult coma scale as the configuration download fills it (TB_PRGCS_ADULT).
            fixture.Seed("INSERT OR REPLACE INTO TB_PRGCS_ADULT (ID, NAME, GCS_TYPE) VALUES (3, 'To voice', 'E'), (4, 'Confused', 'V'), (6, 'Obeys', 'M')");
            var lookups = fixture.Resolve<ILookupService>();
            var vitals = fixture.Resolve<IVitalService>();
            var row = vitals.GetEditableVitals(null, prid);
            row["PRID"] = prid;
            row["DT"] = new DateTime(2024, 5, 1, 10, 40, 0);
            row["GCS_E"] = lookups.GetLookupFor("GCSEABOVE").Single(l => l.Display == "To voice").Value;
            row["GCS_V"] = lookups.GetLookupFor("GCSVABOVE").Single(l => l.Display == "Confused").Value;
            row["GCS_M"] = lookups.GetLookupFor("GCSMABOVE").Single(l => l.Display == "Obeys").Value;
            vitals.SaveVitals(row, "PR_VITALS", "SQL_PR_VITALS_ID", "SQL_PR_VITALS_ID");
            var eventId = row["SQL_PR_VITALS_ID"].GetDecimal();
            row["EVENTID"] = eventId;
            vitals.SaveVitals(row, "PR_VITALS", "SQL_PR_VITALS_ID");

            // The chart window the vitals window opens from, and the vitals window's view model.
            var chart = Windowless<ChartViewModel>();
            chart.OnChangeHighlightProperty = (source, args, properties) => { };
            OptiMobileContext.Current.ChartViewModels[chart] = prid;
            var window = Windowless<VitalsViewModel>();
            fixture.Container.Register<VitalsViewModel>(window);
            try
            {
                var controller = fixture.Container.Resolve<VitalController, ChartDetails>(new ChartDetails { PRID = prid, SelectedEventId = eventId });
                // The set-up ShowAsMainWindow runs before it shows the window. Mono's WindowsBase has
                // no weak-event manager (PropertyChangedEventManager.AddListener is not implemented),
                // so here it stops at the page's first listener, after its lists are made.
                var error = Record.Exception(() => typeof(VitalController).BaseType.GetMethod("Initialization", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(controller, null));
                Assert.True(error == null || error.GetBaseException() is NotImplementedException, error?.ToString());

                var page = window.Tables.GetValue<DynamicModel>("PR_VITALS");
                Assert.Equal("To voice", page.GetValue<LookupValue>("GCSEABOVEVALUE")?.Display);
                Assert.Equal("Confused", page.GetValue<LookupValue>("GCSVABOVEVALUE")?.Display);
                Assert.Equal("Obeys", page.GetValue<LookupValue>("GCSMABOVEVALUE")?.Display);
                Assert.Equal(13m, page.GetValue<decimal?>("GCS_SCORE"));
            }
            finally
            {
                OptiMobileContext.Current.ChartViewModels.TryRemove(chart, out _);
            }
        }
    }
}
