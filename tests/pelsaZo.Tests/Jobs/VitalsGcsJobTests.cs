using pelsaZo.Application;
using pelsaZo.Application.Controllers;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework.Dynamic.Models;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Xunit;

namespace pelsaZo.Tests.Jobs
{
    /// <summary>
    /// The vitals window's basic page: the coma score it shows (Tables.PR_VITALS.GCS_SCORE) from the
    /// eye, verbal and motor picks of its lists (Tables.PR_VITALS.GCSEABOVEVALUE, GCSVABOVEVALUE,
    /// GCSMABOVEVALUE), and its pain flag and eye-opening age flags for a 7-year-old (IsPainVisible,
    /// IsGCSEAboveAgeControlsVisible, IsGCSEBelowAgeControlsVisible), through the VitalController the
    /// ControllerRegistrar builds for the chart; the last vitals row after the activity log's delete;
    /// the pain scale dialog's answers; the pediatric trauma dialog cancelled.
    /// </summary>
    [Collection("Jobs")]
    public class VitalsGcsJobTests
    {
        private readonly JobsFixture fixture;
        private readonly decimal prid;

        public VitalsGcsJobTests(JobsFixture fixture)
        {
            this.fixture = fixture;
            fixture.SignIn();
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
        /// The set-up ShowAsMainWindow runs (BaseController.Initialization) before it shows the
        /// window. Mono's WindowsBase has no weak-event manager (PropertyChangedEventManager.AddListener
        /// is not implemented), so here it stops at the first listener, after the lists are made.
        /// </summary>
        private static void SetUp(object controller)
        {
            var error = Record.Exception(() => controller.GetType().BaseType.GetMethod("Initialization", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(controller, null));
            Assert.True(error == null || error.GetBaseException() is NotImplementedException, error?.ToString());
        }

        /// <summary>The PTID of the chart's PR_MAIN.</summary>
        private decimal ChartsPatient()
        {
            return fixture.Resolve<IChartService>().GetTableRow("PR_MAIN", new System.Collections.Generic.Dictionary<string, object> { { "PRID", prid } })["PTID"].GetDecimal();
        }

        /// <summary>
        /// A vitals event of the chart, filled by the caller, saved as the vitals window saves a new
        /// one: stored, then stored again with its own key as its EVENTID.
        /// </summary>
        private TableRow SaveEvent(Action<TableRow> fill)
        {
            var vitals = fixture.Resolve<IVitalService>();
            var row = vitals.GetEditableVitals(null, prid);
            row["PRID"] = prid;
            fill(row);
            vitals.SaveVitals(row, "PR_VITALS", "SQL_PR_VITALS_ID", "SQL_PR_VITALS_ID");
            row["EVENTID"] = row["SQL_PR_VITALS_ID"].GetDecimal();
            vitals.SaveVitals(row, "PR_VITALS", "SQL_PR_VITALS_ID");
            return row;
        }

        /// <summary>
        /// The vitals window opened from the chart window on an event (0: a new one), its view model
        /// without its window and VitalController from the registrar set up as ShowAsMainWindow sets
        /// it up; the chart window is closed afterwards.
        /// </summary>
        private void InVitalsWindow(decimal eventId, Action<VitalController, VitalsViewModel> use)
        {
            var chart = Windowless<ChartViewModel>();
            chart.OnChangeHighlightProperty = (source, args, properties) => { };
            OptiMobileContext.Current.ChartViewModels[chart] = prid;
            var window = Windowless<VitalsViewModel>();
            fixture.Container.Register<VitalsViewModel>(window);
            try
            {
                var controller = fixture.Container.Resolve<VitalController, ChartDetails>(new ChartDetails { PRID = prid, SelectedEventId = eventId });
                SetUp(controller);
                use(controller, window);
            }
            finally
            {
                OptiMobileContext.Current.ChartViewModels.TryRemove(chart, out _);
            }
        }

        /// <summary>
        /// A vitals event whose three coma-scale picks are stored: opening it, the page's lists show
        /// the picks and the page's total is their sum (VitalController.CreateBaseVitalProperties).
        /// </summary>
        [Fact]
        public void OpenedVitals_ShowTheThreePicks_AndTheirSumAsTheGcsScore()
        {
            // The adult coma scale as the configuration download filled it (TB_PRGCS_ADULT).
            var lookups = fixture.Resolve<ILookupService>();
            var eventId = SaveEvent(row =>
            {
                row["DT"] = new DateTime(2024, 5, 1, 10, 40, 0);
                row["GCS_E"] = lookups.GetLookupFor("GCSEABOVE").Single(l => l.Display == "To voice").Value;
                row["GCS_V"] = lookups.GetLookupFor("GCSVABOVE").Single(l => l.Display == "Confused").Value;
                row["GCS_M"] = lookups.GetLookupFor("GCSMABOVE").Single(l => l.Display == "Obeys commands").Value;
            })["EVENTID"].GetDecimal();

            InVitalsWindow(eventId, (controller, window) =>
            {
                var page = window.Tables.GetValue<DynamicModel>("PR_VITALS");
                Assert.Equal("To voice", page.GetValue<LookupValue>("GCSEABOVEVALUE")?.Display);
                Assert.Equal("Confused", page.GetValue<LookupValue>("GCSVABOVEVALUE")?.Display);
                Assert.Equal("Obeys commands", page.GetValue<LookupValue>("GCSMABOVEVALUE")?.Display);
                Assert.Equal(13m, page.GetValue<decimal?>("GCS_SCORE"));
            });
        }

        /// <summary>
        /// A stored vitals event (systolic "120") opened for a service that applies pertinent
        /// negatives, and its Basic Vitals page shown. The systolic's pertinent negative picked
        /// (Tables.PR_NEGATIVE_BPS.BPSPERTINENTVALUE) runs OnNegativeBPSPropertyChanged, as its
        /// listener on CODE calls it, which clears the systolic and disables its box; the room-air
        /// answer (IsRoomAirAdded) runs OnIsRoomAirAddedPropertyChanged, which writes 1 to
        /// VS_SAO2_ROOM. The pain scale dialog's comment then goes where OpenPainScaleWindow puts it
        /// once the dialog closes (Tables.PR_VITALS.PAINSCALE_COMMENTS; the dialog is a WPF window,
        /// so OpenPainScaleWindow stops at ShowAsMainWindow here), and the window's Save stores all
        /// three in the event's PR_VITALS row (its closing names WPF's Window, which Mono does not
        /// load).
        /// </summary>
        [Fact]
        public void BasicVitals_BpPertinentNegativeClearsTheSystolic_RoomAirSavesOne_AndThePainScaleCommentIsKept()
        {
            var eventId = SaveEvent(row =>
            {
                row["DT"] = new DateTime(2024, 5, 1, 10, 50, 0);
                row["VS_BPS"] = "120";
            })["EVENTID"].GetDecimal();
            fixture.Seed("INSERT OR REPLACE INTO TB_NEMSIS3_PERT_NEGATIVE (ID, NAME) VALUES (8801023, 'Unable to Complete')");
            fixture.Seed("UPDATE SERVICES SET PR_PERTNEG = 1");

            try
            {
                InVitalsWindow(eventId, (controller, window) =>
                {
                    window.Commands.GetValue<System.Windows.Input.ICommand>("BasicVitalsCommand").Execute(null);
                    var basic = Assert.IsType<BasicVitalsViewModel>(window.CurrentViewModel);
                    var page = window.Tables.GetValue<DynamicModel>("PR_VITALS");
                    Assert.Equal("120", page["VS_BPS"].ToSafeString());
                    var flags = BindingFlags.NonPublic | BindingFlags.Instance;

                    var negative = window.Tables.GetValue<DynamicModel>("PR_NEGATIVE_BPS");
                    TypeDescriptor.GetProperties(negative)["BPSPERTINENTVALUE"].SetValue(negative, window.Lookups.GetValue<ObservableCollection<object>>("BPSPERTINENT").Cast<LookupValue>().Single(l => l.Value.Compare(8801023)));
                    typeof(VitalController).GetMethod("OnNegativeBPSPropertyChanged", flags).Invoke(controller, new object[] { null, new PropertyChangedEventArgs("CODE") });
                    Assert.Null(page["VS_BPS"]);
                    Assert.False(basic.IsBPSEnable);

                    basic.IsRoomAirAdded = true;
                    typeof(VitalController).GetMethod("OnIsRoomAirAddedPropertyChanged", flags).Invoke(controller, new object[] { basic, new PropertyChangedEventArgs("IsRoomAirAdded") });
                    Assert.Equal(1m, page["VS_SAO2_ROOM"]);

                    page.SetValue<string>("PAINSCALE_COMMENTS", "FLACC; Total: 3");
                    var saving = Record.Exception(() => window.Commands.GetValue<System.Windows.Input.ICommand>("SaveCommand").Execute(window));
                    Assert.True(saving is TypeLoadException, saving?.ToString());
                });
            }
            finally
            {
                fixture.Seed("UPDATE SERVICES SET PR_PERTNEG = NULL");
            }

            var stored = fixture.Resolve<IVitalService>().GetEditableVitals(eventId, prid);
            Assert.Null(stored["VS_BPS"]);
            Assert.Equal(1m, stored["VS_SAO2_ROOM"].GetDecimal());
            Assert.Equal("FLACC; Total: 3", stored["PAINSCALE_COMMENTS"]);
        }

        /// <summary>
        /// The pain scale dialog on a new vitals event, as OpenPainScaleWindow builds it from the
        /// event's blank item rows: the FLACC face list holds the answers of that field and scale
        /// (TB_PAINSCALE as the configuration download filled it). One picked and OK writes the
        /// comment into the PR_PAINSCALE row, which OpenPainScaleWindow copies into PAINSCALE_COMMENTS
        /// once the dialog closes (not here: the dialog's ShowDialog names PresentationFramework,
        /// which Mono lacks, so OpenPainScaleWindow stops there, after the set-up). The window's Save
        /// stores the answered item row and none of the blank ones (GetPainScaleRow accepts them), and
        /// the event reopened finds it again.
        /// </summary>
        [Fact]
        public void PainScaleDialog_OnANewEvent_ListsItsAnswers_AndThePickedItemIsFoundAgain()
        {
            var dialog = Windowless<PainScaleViewModel>();
            fixture.Container.Register<PainScaleViewModel>(dialog);
            decimal eventId = 0;
            LookupValue picked = null;
            InVitalsWindow(0, (controller, window) =>
            {
                window.Commands.GetValue<System.Windows.Input.ICommand>("BasicVitalsCommand").Execute(null);
                var opening = Record.Exception(() => window.Commands.GetValue<System.Windows.Input.ICommand>("PainScaleCommand").Execute(window.CurrentViewModel));
                Assert.True(opening is System.IO.FileNotFoundException, opening?.ToString());

                var face = dialog.Lookups.GetValue<ObservableCollection<object>>("PR_PAINSCALE_FACEFLACC").Cast<LookupValue>().ToList();
                Assert.Equal(3, face.Count);
                var item = dialog.Tables.GetValue<DynamicModel>("PR_PAINSCALE_FACEFLACC");
                picked = face.Single(l => l.Display == "1 - Occasional grimace");
                TypeDescriptor.GetProperties(item)["PAINSCALEVALUE"].SetValue(item, picked);
                var closing = Record.Exception(() => dialog.Commands.GetValue<System.Windows.Input.ICommand>("SaveCommand").Execute(null));
                Assert.True(closing is TypeLoadException, closing?.ToString());
                Assert.Equal("Face: 1 - Occasional grimace; Total: 1", window.Tables.GetValue<DynamicModel>("PR_PAINSCALE")["COMMENTSTRING"]);

                var page = window.Tables.GetValue<DynamicModel>("PR_VITALS");
                page.SetValue<DateTime?>("DT", new DateTime(2024, 5, 1, 11, 0, 0));
                var saving = Record.Exception(() => window.Commands.GetValue<System.Windows.Input.ICommand>("SaveCommand").Execute(window));
                Assert.True(saving is TypeLoadException, saving?.ToString());
                eventId = page["EVENTID"].GetDecimal();
                var stored = fixture.Resolve<IVitalService>().GetDataTable("PR_PAINSCALE", new System.Collections.Generic.Dictionary<string, object> { { "PRID", prid }, { "EVENTID", eventId } });
                Assert.Equal(picked.Value.GetDecimal(), Assert.Single(stored.Rows.Cast<System.Data.DataRow>())["PAINSCALE_ID"].GetDecimal());
            });

            InVitalsWindow(eventId, (controller, window) => Assert.Equal(picked.Value.GetDecimal(), window.Tables.GetValue<DynamicModel>("PR_PAINSCALE_FACEFLACC")["PAINSCALE_ID"].GetDecimal()));
        }

        /// <summary>
        /// The patient's age saved through the patient dialog's service (7 years, AGE_TYPE "y"), then
        /// the vitals page opened for the chart as VitalController sets it up and its Basic Vitals
        /// button shows it: the service's data points (TB_DATAPOINTS as the configuration download
        /// filled it) turn on the pain list and the GCS lists, and the patient's age picks the lists
        /// of patients over 24 months.
        /// </summary>
        [Fact]
        public void PatientsAge_AndTheServicesDataPoints_PickTheVitalsPagesLists()
        {
            fixture.SavePatientsAge(prid, 7);

            InVitalsWindow(0, (controller, window) =>
            {
                window.Commands.GetValue<System.Windows.Input.ICommand>("BasicVitalsCommand").Execute(null);

                var page = Assert.IsType<BasicVitalsViewModel>(window.CurrentViewModel).Properties;
                Assert.True(page.GetValue<bool>("IsPainVisible"));
                Assert.True(page.GetValue<bool>("IsGCSEAboveAgeControlsVisible"));
                Assert.False(page.GetValue<bool>("IsGCSEBelowAgeControlsVisible"));
            });
        }

        /// <summary>
        /// The activity log's Delete on the later of two vitals events (ActivityLogController, resolved
        /// from the registrar with the VitalController it hands the chart to): the log lists the
        /// events, with the eye-opening text of the adult coma scale for a patient of 71 years, and
        /// the chart's last vitals row (PR_VITALS_FIRSTLAST, FIRSTLAST 2) is worked out again, its
        /// rhythm now the earlier event's, as VitalController reads it back. AttachModel stops at its
        /// first weak listener under Mono, after it has set the log's commands.
        /// </summary>
        [Fact]
        public void ActivityLogVitals_ShowTheAdultsGcsText_AndDeletingOneWorksOutTheLastVitalsAgain()
        {
            fixture.SavePatientsAge(prid, 71);
            var vitals = fixture.Resolve<IVitalService>();
            Func<DateTime, int, TableRow> save = (dt, rhythm) => SaveEvent(row =>
            {
                row["DT"] = dt;
                row["VS_RHY"] = rhythm;
                row["GCS_E"] = 3m;
            });
            save(new DateTime(2024, 5, 1, 10, 0, 0), 5);
            var deleted = save(new DateTime(2024, 5, 1, 10, 30, 0), 7);

            var chart = Windowless<ChartViewModel>();
            OptiMobileContext.Current.ChartViewModels[chart] = prid;
            fixture.Container.Register<VitalsViewModel>(Windowless<VitalsViewModel>());
            try
            {
                var log = JobsFixture.WithoutWindow<ActivityLogViewModel>();
                var controller = fixture.Container.Resolve<ActivityLogController, ChartDetails, Framework.IView>(new ChartDetails { PRID = prid, ChartId = (int)prid }, null);
                var error = Record.Exception(() => controller.AttachModel(log));
                Assert.True(error == null || error.GetBaseException() is NotImplementedException, error?.ToString());
                log.SelectedActivity = log.Activities.Single(a => a.EventId.Compare(deleted["EVENTID"]));
                Assert.Equal("To voice", log.SelectedActivity.BasicVital.GCSEDisplay);
                log.DeleteVitalsCommand.Execute(log);
            }
            finally
            {
                OptiMobileContext.Current.ChartViewModels.TryRemove(chart, out _);
            }

            Assert.Equal(5m, vitals.GetVitalsFirstLast(prid, 2)["VS_RHY"].GetDecimal());
        }

        /// <summary>
        /// The pediatric trauma score dialog reopened on a saved vitals event whose score is stored
        /// (9; the vitals page left PTS_SCORE null after the earlier dialog), as VitalController gets
        /// it from the registrar, with its listener on the picks delivered (SetUp stops at it: the
        /// row's own event stands in for the weak-event manager). An airway picked, then Cancel:
        /// PTS_SCORE, which CalculateRTS copies into the stored score, is that score. Close after the
        /// restore names WPF's Window, which Mono does not load.
        /// </summary>
        [Fact]
        public void PediatricTraumaDialog_Cancelled_KeepsTheStoredScore()
        {
            var row = SaveEvent(r => r["VS_PEDTRAUMA_SCORE"] = 9m);
            var patient = fixture.Resolve<IPatientInformationService>().GetEditablePatientDetails(ChartsPatient());

            var dialog = Windowless<PediatricTraumaScoreViewModel>();
            fixture.Container.Register<PediatricTraumaScoreViewModel>(dialog);
            var controller = fixture.Container.Resolve<PediatricTraumaScoreController, TableRow[]>(new[] { row, patient });
            SetUp(controller);
            var listeners = (System.Collections.IEnumerable)typeof(Framework.Controller).GetField("propertyChangedListeners", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(controller);
            row.PropertyChanged += listeners.Cast<Framework.PropertyChangedEventListener>().Single().Handler;
            var page = dialog.Tables.GetValue<DynamicModel>("PR_VITALS");
            TypeDescriptor.GetProperties(page)["AIRWAYVALUE"].SetValue(page, dialog.Lookups.GetValue<ObservableCollection<object>>("AIRWAY")[0]);
            var closing = Record.Exception(() => dialog.Commands.GetValue<System.Windows.Input.ICommand>("CancelCommand").Execute(null));
            Assert.True(closing is TypeLoadException, closing?.ToString());

            Assert.Equal(9m, row["PTS_SCORE"].SafeConvert<decimal?>());
            GC.KeepAlive(controller);
        }
    }
}
