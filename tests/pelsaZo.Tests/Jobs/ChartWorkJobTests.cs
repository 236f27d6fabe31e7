using pelsaZo.Application;
using pelsaZo.Application.Controllers;
using pelsaZo.Application.Helpers;
using pelsaZo.Application.Services;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Data.Sqlite;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Xunit;

namespace pelsaZo.Tests.Jobs
{
    /// <summary>
    /// Work on an open chart: sections filled as their controllers save them, the checks before
    /// closing and the lock, the crew's electronic signature and the signature forms.
    /// </summary>
    [Collection("Jobs")]
    public class ChartWorkJobTests
    {
        private readonly JobsFixture fixture;
        private readonly IChartService charts;
        private readonly decimal prid;

        public ChartWorkJobTests(JobsFixture fixture)
        {
            this.fixture = fixture;
            fixture.SignIn();
            charts = fixture.Resolve<IChartService>();
            prid = ChartListJobTests.StartChart(fixture.Resolve<IDispatchService>(), new DispatchCallDetails { DispatchId = "W-" + Guid.NewGuid().ToString("N").Substring(0, 6) }, 7);
        }

        private object Column(string table, string column)
        {
            return fixture.Manager.ExecuteScalar("SELECT " + column + " FROM " + table + " WHERE PRID = @p0", new List<DatabaseHelperParameter> { new DatabaseHelperParameter("@p0", prid) });
        }

        [Fact]
        public void Sections_AreSavedAsTheirControllersSaveThem()
        {
            // Vitals (VitalController.SaveVitals): saved, then its id becomes the event id.
            var vitals = fixture.Resolve<IVitalService>();
            var row = vitals.GetEditableVitals(null, prid);
            row["PRID"] = prid;
            row["DT"] = new DateTime(2024, 5, 1, 10, 20, 0);
            row["VS_HR"] = 88;
            row["RHY_CODED"] = 1;
            row["RHY_ID"] = 5;
            vitals.SaveVitals(row, "PR_VITALS", "SQL_PR_VITALS_ID", "SQL_PR_VITALS_ID");
            var eventId = row["SQL_PR_VITALS_ID"].GetDecimal();
            row["EVENTID"] = eventId;
            vitals.SaveVitals(row, "PR_VITALS", "SQL_PR_VITALS_ID");
            Assert.True(eventId > 0);
            Assert.Equal(88m, vitals.GetEditableVitals(eventId, prid)["VS_HR"].GetDecimal());
            // The first rhythm of the chart, as a medication's rhythm before is filled in.
            Assert.Equal(5m, vitals.GetVitalRhythm(prid, 0).Rows.Cast<System.Data.DataRow>().Single()["RHY_ID"].GetDecimal());

            // Motor vehicle crash (AutomatedCollisionController): the vehicle texts on PR_MVI.
            var collision = fixture.Resolve<IAutomatedCollisionService>();
            var mvi = collision.GetEditableMVIDetails(prid);
            mvi["PRID"] = prid;
            mvi["ACN_VEHICLE_MAKE"] = "Ford";
            Assert.True(collision.SaveMVIDetails(mvi, "SQL_PR_MVI_ID", "PR_MVI", "SQL_PR_MVI_ID"));
            Assert.Equal("Ford", collision.GetEditableMVIDetails(prid)["ACN_VEHICLE_MAKE"].ToSafeString());

            // History of present illness (CCSCHPIController) and the billing payment method.
            fixture.Resolve<ICCSCHPIService>().UpdateHpi(prid, "Fell from ladder");
            Assert.Equal("Fell from ladder", Column("PR_MAIN", "HPI"));
            var billing = fixture.Resolve<IBillingInformationService>();
            billing.InsertPaymentDetails(prid, 2);
            Assert.Equal(2m, billing.GetPrimaryPaymentDetails(prid)["PRIMARY_PAYMETHOD"].GetDecimal());

            // An other complaint's unit (OtherComplaintController) and a follow-up's hospital unit
            // (FollowupCommentController) are picked into the row's column and listed by name.
            fixture.Seed("INSERT OR REPLACE INTO TB_NHTSA_CCDURUNITS (ID, NAME) VALUES (901, 'Hours'); INSERT OR REPLACE INTO TB_HOSPITAL_UNIT (ID, NAME) VALUES (902, 'ICU')");
            var hpi = fixture.Resolve<ICCSCHPIService>();
            var complaint = hpi.GetTableRow("PR_COMPLAINT", new Dictionary<string, object> { { "PRID", prid }, { "SEQ", 1m } });
            complaint["PRID"] = prid;
            complaint["SEQ"] = 1m;
            complaint["COMPLAINT"] = "Nausea";
            complaint["DURUNIT"] = 901m;
            hpi.SaveMainDetails(complaint, "SQL_PR_COMPLAINT_ID", "PR_COMPLAINT", "SQL_PR_COMPLAINT_ID");
            Assert.Equal("Hours", hpi.GetOtherComplaintDataView(prid).Single().DurationUnitName);
            var followups = fixture.Resolve<IFollowupService>();
            var comment = DataContext.Current.Query("PR_PT_FOLLOWUP").SelectAllColumns().EmptyRow();
            comment["PRID"] = prid;
            comment["SEQ"] = 1m;
            comment["HOSPUNIT"] = 902m;
            followups.SaveExtRptDetails(comment, "SQL_PR_PT_FOLLOWUP_ID", "PR_PT_FOLLOWUP", "SQL_PR_PT_FOLLOWUP_ID");
            Assert.Equal("ICU", followups.GetFollowupCommentDataView(prid).Single().HospitalUnit);

            // The chart audit (AuditController) keeps who changed what.
            Assert.True(fixture.Resolve<IAuditService>().InsertAudit(new AuditModel { UserId = 7, DT = DateTime.Now, Template = "Vitals saved", PRID = (int)prid, DeviceId = "TABLET-01" }));
            Assert.Equal("Vitals saved", Column("AUDIT_ALL_MOBILE", "TEMPLATE"));
        }

        /// <summary>
        /// NFIRS: opening its page makes the chart's record (NFIRSController.InitializePrNfirs); a
        /// changed field is saved over it.
        /// </summary>
        [Fact]
        public void Nfirs_IsMadeWhenItsPageOpens_AndSavedAgain()
        {
            var nfirs = fixture.Resolve<INFIRS_Service>();
            var record = fixture.Resolve<NFIRSController>().InitializePrNfirs((long)prid);
            Assert.Equal(7L, nfirs.Select((long)prid).LoginUserId);
            record.LocationName = "Barn";
            Assert.True(nfirs.Save(record));
            Assert.Equal("Barn", nfirs.Select((long)prid).LocationName);
        }

        /// <summary>
        /// NFIRS refreshed (NFIRSController.RefreshCommand) after the referring place became a
        /// hospital that is not listed: the record keeps nothing of the earlier address.
        /// </summary>
        [Fact]
        public void Nfirs_RefreshedAfterTheReferringPlaceChanged_DropsTheEarlierAddress()
        {
            fixture.Seed("UPDATE PR_ADDRESS SET CROSS_STREET = 'Oak Ave' WHERE PRID = @p0 AND REFREC = 1", prid);
            var page = fixture.Resolve<NFIRSController>();
            Assert.Equal("Oak Ave", page.UpdateAddress((long)prid).Directions);

            fixture.Seed("UPDATE PR_MAIN SET REF_TYPE = 2, REF_ID = 999 WHERE PRID = @p0", prid);
            Assert.Null(page.UpdateAddress((long)prid).Directions);
        }

        /// <summary>
        /// The referring/receiving page (1.5) as ChartController's ReferringReceivingView attaches the
        /// registrar's ReferringReceivingController to the chart's PR_MAIN, with the tables the
        /// program's start reads (ApplicationController.LoadApplicationData) and the chart's lookups
        /// (ChartControllerHelper.LoadLookupsInThread): AttachModel loads the page's two addresses
        /// (PR_ADDRESS, REFREC 1 and 2) and stops under Mono at its first weak listener. A typed referring address and cross street go to OnPR_ADDRESSREFChanged, as the
        /// row's listener hands them on; it saves the row and reads V_LOCATION_REF again. NFIRS
        /// (NFIRSController.UpdateAddress) then reads the cross street.
        /// </summary>
        [Fact]
        public void ReferringAddress_ShowsInTheLocationView_AndNfirsReadsItsCrossStreet()
        {
            var flags = BindingFlags.NonPublic | BindingFlags.Instance;
            var details = new ChartDetails { PRID = prid };
            fixture.LoadStartTables();
            var chart = JobsFixture.WithoutWindow<ChartViewModel>();
            chart.Lookups = new Framework.Dynamic.Models.DynamicModel();
            chart.Properties = new Framework.Dynamic.Models.DynamicModel();
            chart.StateGateManager = new StateGateManager(Common.Logger.LogManager.GetLogger(Common.Logger.LogType.FileLogger));
            chart.OnChangeHighlightProperty = (source, args, properties) => { };
            var lookups = new Dictionary<string, ObservableCollection<object>>();
            fixture.LoadChartLookups(chart, lookups, details);
            var page = fixture.Container.Resolve<ReferringReceivingController, ChartDetails, IView>(details, null);
            var main = charts.GetTableRow("PR_MAIN", new Dictionary<string, object> { { "PRID", prid } });
            var error = Record.Exception(() => page.AttachModel(new ReferringReceivingViewModel(), main, chart, new Dictionary<string, TableRow>(), lookups));
            Assert.True(error == null || error.GetBaseException() is NotImplementedException, error?.ToString());
            var tables = (Dictionary<string, TableRow>)typeof(ReferringReceivingController).GetField("_tables", flags).GetValue(page);
            foreach (var typed in new[] { new[] { "ADDR1", "12 Elm St" }, new[] { "CROSS_STREET", "Oak Ave" } })
            {
                tables["PR_ADDRESSREF"][typed[0]] = typed[1];
                typeof(ReferringReceivingController).GetMethod("OnPR_ADDRESSREFChanged", flags).Invoke(page, new object[] { tables["PR_ADDRESSREF"], new PropertyChangedEventArgs(typed[0]) });
            }

            Assert.Equal("12 Elm St", tables["V_LOCATION_REF"]["ADDR1"]);
            Assert.Equal("Oak Ave", fixture.Resolve<NFIRSController>().UpdateAddress((long)prid).Directions);
        }

        /// <summary>
        /// The PMHx page attached as ChartController attaches it, to the chart's PR_MAIN row
        /// (AttachModel stops under Mono at its first weak listener, the one on the page's view
        /// model): a last oral intake entered goes to OnValueChanged, as that listener hands it on.
        /// Another page's save of the chart's PR_MAIN row (the referring/receiving page's) keeps it.
        /// </summary>
        [Fact]
        public void LastOralIntake_IsKeptAfterAnotherPagesMainSave()
        {
            var flags = BindingFlags.NonPublic | BindingFlags.Instance;
            var page = fixture.Container.Resolve<PmhxMedsAllergyController, ChartDetails, IView>(new ChartDetails { PRID = prid }, null);
            var main = charts.GetTableRow("PR_MAIN", new Dictionary<string, object> { { "PRID", prid } });
            var model = new PmhxMedsAllergyViewModel();
            var error = Record.Exception(() => page.AttachModel(model, main));
            Assert.True(error == null || error.GetBaseException() is NotImplementedException, error?.ToString());
            var taken = new DateTime(2024, 5, 1, 8, 30, 0);
            model.LastOralIntake = taken;
            typeof(PmhxMedsAllergyController).GetMethod("OnValueChanged", flags).Invoke(page, new object[] { model, new PropertyChangedEventArgs("LastOralIntake") });

            Assert.True(fixture.Resolve<IReferringReceivingService>().SaveTableRow(main, "PR_MAIN", "SQL_PR_MAIN_ID", null));
            Assert.Equal(taken, fixture.Resolve<IPMHXMedsAllergyService>().GetEmergencyInfoFromPRMain(prid).LASTORALINTAKE);
        }

        /// <summary>
        /// Burns: SecondarySurveyController.SaveBurnExaminationDetails fills one PR_EXAM_BURNS row
        /// per burnt body part and degree (its parts are the body diagram's WPF adorners, which Mono
        /// cannot load, so the row is filled here as it fills it) and saves it through the survey
        /// service; the area's assessment on the injury list reads its degree back.
        /// </summary>
        [Fact]
        public void Burns_AreSavedAndReadBackWithTheirArea()
        {
            var survey = fixture.Resolve<ISecondarySurveyService>();
            var exam = survey.GetEditableBodyAssessments();
            exam["PRID"] = prid;
            exam["SEQ"] = 1m;
            exam["LOCATION_ID"] = 7;
            Assert.True(survey.SaveAssessment(exam, "PR_EXAM", "SQL_PR_EXAM_ID", string.Empty));
            var burn = survey.GetEditableBurnExaminationDetails();
            burn["PRID"] = prid;
            burn["NEMSIS_EXAM_AREA"] = 7m;
            burn["BURN_TYPE"] = 2;
            burn["TYPE"] = "A";
            burn["BURN_PERCENTAGE"] = 4.5d;
            Assert.True(survey.SaveAssessment(burn, "PR_EXAM_BURNS", "SQL_PR_EXAM_BURNS_ID", string.Empty));

            var stored = survey.GetEditableBurnExaminationDetails(prid);
            Assert.Equal(new object[] { 2m, "A", 4.5m }, new[] { stored["BURN_TYPE"].GetDecimal(), stored["TYPE"], stored["BURN_PERCENTAGE"].GetDecimal() });
            Assert.Equal("2", survey.GetInjuryAssessments(prid, 1).Single().Burns.ToSafeString());
        }

        [Fact]
        public void CloseChart_ReportsMissingUnitBaseAndTimesOutOfOrder_ThenLocksTheChart()
        {
            // The service's billing settings (SERVICES_BILLING, no billing generation) came with the configuration download.
            fixture.Seed("UPDATE PR_MAIN SET UNIT_ID = NULL, BASE_ID = NULL, DT_DISP = '2024-05-01 10:01:00', DT_ENROUTE = '2024-05-01 09:00:00' WHERE PRID = @p0", prid);

            var issues = ChartValidationService.Validate(prid.ToString(), charts).Select(r => r.Message).ToList();
            Assert.Contains("Unit is missing", issues);
            Assert.Contains("Base is missing", issues);
            Assert.Contains(issues, m => m != null && m.Contains("cannot be less than"));

            fixture.Seed("UPDATE PR_MAIN SET UNIT_ID = 10, BASE_ID = 3, DT_ENROUTE = '2024-05-01 10:05:00' WHERE PRID = @p0", prid);
            issues = ChartValidationService.Validate(prid.ToString(), charts).Select(r => r.Message).ToList();
            Assert.DoesNotContain("Unit is missing", issues);
            Assert.DoesNotContain(issues, m => m != null && m.Contains("cannot be less than"));

            // No Received, Notified or Dispatched time: En Route is the first time checked.
            fixture.Seed("UPDATE PR_MAIN SET DT_REC = NULL, DT_NOTIFY = NULL, DT_DISP = NULL WHERE PRID = @p0", prid);
            issues = ChartValidationService.Validate(prid.ToString(), charts).Select(r => r.Message).ToList();
            Assert.DoesNotContain(issues, m => m != null && m.Contains("cannot be less than"));

            charts.LockChart(prid);
            Assert.True(charts.GetCharts.Single(c => c.ChartId == prid).IsLocked);
        }

        [Fact]
        public void Sign_TheCrewMemberSignsWithThePin_AndTheSignatureCanBeWithdrawn()
        {
            var signatures = fixture.Resolve<IElectronicSignatureService>();
            var crew = fixture.Resolve<ICrewService>();
            var medic = new User { UserId = 7, UserName = "medic", Pin = fixture.Server.EncryptPassword("4321") };

            Assert.True(crew.IsCrewMember(prid, 7));
            Assert.False(crew.IsCrewMember(prid, 8));
            Assert.False(fixture.Resolve<IAuthenticationService>().ValidatePin(medic, "1111"));
            Assert.True(fixture.Resolve<IAuthenticationService>().ValidatePin(medic, "4321"));

            var signed = new DateTime(2024, 5, 1, 11, 0, 0);
            signatures.InsertSignature(new ElectronicSignature(prid, 1, 7, signed, null).ToTableRow());
            Assert.Equal(7m, signatures.GetSignatures(prid).Single().UserId);
            Assert.Equal(signed, signatures.GetLatestSignature(prid));

            signatures.DeleteSignature(prid);
            Assert.Empty(signatures.GetSignatures(prid));
            Assert.Null(signatures.GetLatestSignature(prid));
        }

        /// <summary>
        /// The Signatures button (ChartController.ShowSignatureView): SignatureController gives each
        /// shown form tab its controller from the registrar. The chart's patient is Ann Ray. The
        /// standard form's view model holds WPF types (Visibility) that Mono cannot load, so its
        /// Section I pick is followed by reading: SetPatientSignatureView parses the section's text
        /// and fills it through UpdateDynamicFields, called here on the registrar's controller. The
        /// non-PDF form's pick handlers first check the view model's signature tabs (SignatureTabItem,
        /// WPF types too), so they are followed by reading as far as the service they call: the
        /// picked form's text (GetFormText), and its custom fields' values (GetCustomFormResult).
        /// </summary>
        [Fact]
        public void SignatureForms_TheStandardFormShowsThePatientsName_AndANonPdfFormsTextLoads()
        {
            fixture.Seed("INSERT OR REPLACE INTO TB_PRFORM_STANDARD (ID, NAME, SECTION_I_TEXT) VALUES (1, 'Transport', 'I, |$pt.fname$| |$pt.lname$|, agree (run |$pr_main-dispid$|).')");
            fixture.Seed("INSERT OR REPLACE INTO TB_PRFORMS_CUSTOM (ID, NAME, TEXT) VALUES (6, 'Refusal', 'I refuse care (run |$pr_main-dispid$|).')");
            fixture.Seed("INSERT OR REPLACE INTO TB_PRFORMS_CUSTOM_FIELDS (ID, NAME, TABLE_NAME, COLUMN_NAME) VALUES (1, 'Run', 'pr_main', 'dispid')");
            var details = charts.GetChartDetails(prid);
            details.PTID = charts.GetTableRow("PR_MAIN", new Dictionary<string, object> { { "PRID", prid } })["PTID"].GetDecimal();

            var standard = fixture.Container.Resolve<StandardSignatureController, ChartDetails>(details);
            var text = charts.GetTableRow("TB_PRFORM_STANDARD", new Dictionary<string, object>())["SECTION_I_TEXT"].ToSafeString();
            var tabs = new Dictionary<string, string>();
            var patient = new Dictionary<string, string>();
            var tags = new Dictionary<string, string>();
            var fields = new HashSet<string>();
            SignatureHelpers.ParseToGetTab(text, ref tabs, ref patient, ref fields, ref tags);
            var shown = typeof(StandardSignatureController).GetMethod("UpdateDynamicFields", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(standard, new object[] { text, tabs, patient, fields, tags });
            Assert.Equal("I, Ann Ray, agree (run " + Column("PR_MAIN", "DISPID") + ").", shown);

            var forms = fixture.Resolve<IActivityLogService>();
            var form = fixture.Resolve<ILookupService>().GetLookupFor("FORMS").Single(l => l.Display == "Refusal");
            Assert.Equal("I refuse care (run |$pr_main-dispid$|).", forms.GetFormText(Convert.ToDecimal(form.Value))["TEXT"]);
            Assert.Equal(Column("PR_MAIN", "DISPID"), forms.GetCustomFormResult(prid, new HashSet<string> { "PR_MAIN-DISPID" })["pr_main-dispid"]);
        }
    }
}
