using pelsaZo.Application;
using pelsaZo.Application.Controllers;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework.Services.Interfaces;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using Xunit;

namespace pelsaZo.Tests.Jobs
{
    /// <summary>
    /// The home screen's log out and the chart list's reopening of an open chart, through
    /// HomeController and PatientRecordController as ControllerRegistrar builds them. A window
    /// (IView) names WPF's WindowState and IApplicationService WPF's ShutdownMode, which Mono
    /// cannot load; so the home view model stands without its window, and there is no WPF
    /// application.
    /// </summary>
    [Collection("Jobs")]
    public class HomeChartStatusJobTests
    {
        private readonly JobsFixture fixture;
        private readonly HomeViewModel homeModel = JobsFixture.WithoutWindow<HomeViewModel>();

        public HomeChartStatusJobTests(JobsFixture fixture)
        {
            this.fixture = fixture;
            fixture.SignIn();
            fixture.Messages.Shown.Clear();
            fixture.Messages.Answer = CustomDialogResult.Yes;
            homeModel.CurrentUser = OptiMobileContext.Current.CurrentUser;
            // In place of ViewModelRegistrar's HomeViewModel (with its window) and the WPF
            // program's ApplicationService.
            fixture.Container.Register(homeModel);
            fixture.Container.Register<IApplicationService>((IApplicationService)null);
        }

        /// <summary>
        /// Log out: confirmed, then the Closed handler does what ApplicationController.OnHomeClosed
        /// does past its WPF steps (shutdown mode, closing the window): detach, dispose the home
        /// controller, show the login.
        /// </summary>
        [Fact]
        public void Logout_DisposesTheHomeScreen_AndReturnsToTheLogin()
        {
            var home = fixture.Resolve<HomeController>();
            bool loginShown = false;
            EventHandler<EventArgs<HomeController>> onHomeClosed = null;
            onHomeClosed = (sender, e) =>
            {
                e.Value.Closed -= onHomeClosed;
                e.Value.Dispose();
                loginShown = true;
            };
            home.Closed += onHomeClosed;

            homeModel.LogoutCommand.Execute(homeModel);

            Assert.Equal(new[] { MessageDeclarations.LogoutDetailsMessage }, fixture.Messages.Shown);
            Assert.True(loginShown);
            Assert.Null(homeModel.UpdateDeviceStatus);
        }

        /// <summary>
        /// A chart opened from the chart list (PatientRecordController marks it Opening, its chart
        /// controller keeps the chart's view model, its window's ContentRendered marks it Opened),
        /// then Open pressed on it again: the list offers its window, not "still loading".
        /// AttachModel's first list refresh goes through the home window's Dispatcher, so the list
        /// model is attached here and the Open command's handler called.
        /// </summary>
        [Fact]
        public void ReopeningAnOpenChart_OffersItsWindow_NotStillLoading()
        {
            var charts = fixture.Resolve<IChartService>();
            var prid = ChartListJobTests.StartChart(fixture.Resolve<IDispatchService>(), new DispatchCallDetails { DispatchId = "R-" + Guid.NewGuid().ToString("N").Substring(0, 6) }, 7);
            var chartModel = JobsFixture.WithoutWindow<ChartViewModel>();
            chartModel.ChartDetails = new ChartDetails { PRID = prid, ChartId = (int)prid };
            OptiMobileContext.Current.InProgressChartList.TryAdd(prid, ChartStatusType.Opening);
            OptiMobileContext.Current.ChartViewModels[chartModel] = prid;
            try
            {
                chartModel.UpdateChartStatus(ChartStatusType.Opened);

                var controller = fixture.Resolve<PatientRecordController>();
                var records = new PatientRecordsViewModel { BaseModel = homeModel, Charts = new ObservableCollection<Chart>(charts.GetCharts.Where(c => c.ChartId == prid)) };
                records.Charts.Single().IsChecked = true;
                typeof(PatientRecordController).GetField("_patientRecordModel", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(controller, records);
                typeof(PatientRecordController).GetMethod("Open", BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(PatientRecordsViewModel) }, null).Invoke(controller, new object[] { records });

                Assert.Equal(new[] { MessageDeclarations.ChartReopen }, fixture.Messages.Shown);
            }
            finally
            {
                OptiMobileContext.Current.InProgressChartList.TryRemove(prid, out _);
                OptiMobileContext.Current.ChartViewModels.TryRemove(chartModel, out _);
            }
        }
    }
}
