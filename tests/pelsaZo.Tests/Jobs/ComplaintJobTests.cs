using pelsaZo.Application;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework.Dynamic.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Xunit;

namespace pelsaZo.Tests.Jobs
{
    /// <summary>
    /// The chief complaint page (CCSCHPIViewControl, page 3.1). CCSCHPIController holds WPF types,
    /// so its steps are taken here in its order: the chart's PR_MAIN row as ChartController opens it,
    /// the row on the view model's Tables as AttachModel puts it, and SaveMainRecordTableRowThread's
    /// save on a change.
    /// </summary>
    [Collection("Jobs")]
    public class ComplaintJobTests
    {
        private readonly JobsFixture fixture;

        public ComplaintJobTests(JobsFixture fixture)
        {
            this.fixture = fixture;
            DataContext.Current = new DataContext(fixture.Database);
            OptiMobileContext.Current.CurrentUser = new User { UserId = 7, UserName = "medic" };
            OptiMobileContext.Current.CurrentService = new Service { ServiceID = 1 };
        }

        [Fact]
        public void SecondaryComplaint_TypedOnThePage_IsSavedToPrMain()
        {
            var prid = ChartListJobTests.StartChart(fixture.Resolve<IDispatchService>(), new DispatchCallDetails { DispatchId = "S-" + Guid.NewGuid().ToString("N").Substring(0, 6) }, 7);
            var charts = fixture.Resolve<IChartService>();
            var byPrid = new Dictionary<string, object> { { "PRID", prid } };
            var main = charts.GetTableRow("PR_MAIN", byPrid);
            var model = new CCSCHPIViewModel();
            model.Tables.AddTableProperty("PR_MAIN", main);

            // The text box's binding Tables.PR_MAIN.SECC, through the property the binding finds.
            var page = model.Tables.GetValue<DynamicModel>("PR_MAIN");
            var secc = TypeDescriptor.GetProperties(page)["SECC"];
            Assert.NotNull(secc);
            secc.SetValue(page, "Nausea");

            Assert.True(fixture.Resolve<ICCSCHPIService>().SaveMainDetails(main, "SQL_PR_MAIN_ID", "PR_MAIN", "SQL_PR_MAIN_ID"));
            Assert.Equal("Nausea", charts.GetTableRow("PR_MAIN", byPrid)["SECC"]);
        }
    }
}
