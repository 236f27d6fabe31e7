using pelsaZo.Application;
using pelsaZo.Application.Controllers;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Xunit;

namespace pelsaZo.Tests.Jobs
{
    /// <summary>
    /// The follow-up page's region check, and the disposition rows a chart's open saves.
    /// </summary>
    [Collection("Jobs")]
    public class FollowupJobTests
    {
        private readonly JobsFixture fixture;
        private readonly IChartService charts;

        public FollowupJobTests(JobsFixture fixture)
        {
            this.fixture = fixture;
            DataContext.Current = new DataContext(fixture.Database);
            charts = fixture.Resolve<IChartService>();
            OptiMobileContext.Current.CurrentUser = new User { UserId = 7, UserName = "medic" };
            OptiMobileContext.Current.CurrentService = new Service { ServiceID = 1 };
        }

        /// <summary>
        /// FollowupController as ChartController's FollowupView gets it (no view here), running
        /// the check AttachModel makes: the receiving hospital's state (IL) and the referring
        /// address's state (OH) show their sections. The rest of AttachModel adds WPF's weak
        /// listeners, which Mono lacks, so the check is called with the model and chart it sets.
        /// </summary>
        [Fact]
        public void FollowupPage_ShowsTheSectionsOfTheReferringAndReceivingStates()
        {
            var prid = ChartListJobTests.StartChart(fixture.Resolve<IDispatchService>(), new DispatchCallDetails { DispatchId = "F-" + Guid.NewGuid().ToString("N").Substring(0, 6) }, 7);
            fixture.Seed("INSERT OR REPLACE INTO HOSPITAL (HOSP_ID, NAME, STATE, RECEIVING) VALUES (950, 'Mercy', 'IL', 1)");
            var main = charts.GetTableRow("PR_MAIN", new Dictionary<string, object> { { "PRID", prid } });
            main["REC_TYPE"] = 2;
            main["REC_ID"] = 950;
            Assert.True(charts.SavePatientDetails(main, "SQL_PR_MAIN_ID", "PR_MAIN", "PRID"));
            var referring = charts.GetTableRow("PR_ADDRESSREF", new Dictionary<string, object> { { "PRID", prid } });
            referring["PRID"] = prid;
            referring["STATE"] = "OH";
            Assert.True(charts.SavePatientDetails(referring, "SQL_PR_ADDRESSREF_ID", "PR_ADDRESSREF", "SQL_PR_ADDRESSREF_ID"));

            var controller = fixture.Container.Resolve<FollowupController, IView>(null);
            var model = new FollowupViewModel();
            var flags = BindingFlags.NonPublic | BindingFlags.Instance;
            typeof(FollowupController).GetField("_model", flags).SetValue(controller, model);
            typeof(FollowupController).GetField("_patientRecordId", flags).SetValue(controller, (decimal?)prid);
            typeof(FollowupController).GetMethod("CheckRegionStateVisibility", flags).Invoke(controller, null);

            Assert.True(model.IsILResVisible);
            Assert.True(model.IsTraigeVisible);
            Assert.True(model.IsRetiredInfoVisible);
        }

        /// <summary>
        /// A chart's open (ChartController.LoadAllTableData) loads the tables the pages of
        /// PageMetadata.xml name, then ForceSaveDefaultTables saves the injury and disposition
        /// rows out of them.
        /// </summary>
        [Fact]
        public void ChartOpen_LoadsTheRowsItsForcedSaveWrites()
        {
            var doc = XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PageMetadata.xml"));
            var loaded = doc.Root.Elements("PageGroup").Elements("Page").Elements("Tables").Elements("Table")
                .Select(t => (string)t.Attribute("AliasName") ?? (string)t.Attribute("Name"));
            Assert.Subset(new HashSet<string>(loaded), new HashSet<string> { "PR_INJURY", "PR_DISPO", "PR_DISPO_RELEASE_REASON" });
        }
    }
}
