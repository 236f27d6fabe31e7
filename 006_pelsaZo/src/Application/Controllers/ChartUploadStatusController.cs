/*
 * Shows a modal progress dialog while a chart is uploaded on a worker thread, and hands any
 * failure back to the caller. UploadChart stores the chart id, starts the worker and blocks in
 * ShowDialog. The worker calls the communication object's upload, retrying on IOException, and
 * then sets DialogResult through the window's dispatcher, which ends ShowDialog. Progress events
 * and SplashMessage broadcasts both write StatusMessage and ProgressValue and queue a
 * background-priority layout pass. The worker's exception is kept in a field and copied to the
 * caller's ref parameter only after the dialog returns.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using pelsaZo.Application.ViewModels;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Data.Sqlite;
using pelsaZo.Framework.Messaging;
using pelsaZo.Framework.Services.Interfaces;
using pelsaZo.emsWebApi.gateway;
using System.Threading;
using pelsaZo.Wrappers;
using ObjectExtensions = System.ObjectExtensions;

namespace pelsaZo.Application.Controllers
{
    public class ChartUploadStatusController : Controller
    {
        private IMessenger messenger;
        private ChartUploadStatusViewModel model;
        private Communications communication;
        /// <summary>
        /// Set on the worker thread and read by UploadChart after ShowDialog returns; null means no
        /// failure was recorded.
        /// </summary>
        private Exception uploadChartException;
        private IConnectionManager _connectionManager;
        private string databaseName = string.Empty;
        private IGatewayController _gatewayController;
        private int chartId;
        /// <summary>
        /// Number of IOException retries made so far; compared with UploadWaitAttempts to tell
        /// whether retries ran out.
        /// </summary>
        private int index;

        public ChartUploadStatusController(ChartUploadStatusViewModel model, IMessenger messenger, IMessageBoxService messageBoxService, IConnectionManager connectionManager, IGatewayController gatewayController)
        {
            _connectionManager = connectionManager;
            this.messenger = messenger;

            this.model = model;
            
            this.messenger.Register<SplashMessage>(this, OnSplashMessage);
            _gatewayController = gatewayController;
            communication = Communications.GetInstanceOfEmsCommunication(_connectionManager, _gatewayController);
            // Subscribed here and removed in Dispose, so the communication object stops calling
            // this controller once the model is released.
            communication.ChartUploadProgressEvent += communication_ChartUploadProgressEvent;
        }

        private void communication_NewEmsChartIdEvent(int id)
        {
            if (model != null)
            {
                model.StatusMessage = "Upload complete. New PRID is  " + id;
                (model.View as Window).Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                {
                    model.View.UpdateLayout();
                }));
                // Pauses the worker for 50 ms before it returns, which delays the finally block
                // that closes the dialog.
                Thread.Sleep(50);
            }
        }

        private void communication_ChartUploadProgressEvent(int status, string message)
        {
            // For status 40 and message "Sending", the text becomes "40% Sending"; status also
            // drives the progress bar.
            model.StatusMessage = ObjectExtensions.ToSafeString(status) + "% " + message;
            model.ProgressValue = status;
            (model.View as Window).Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                model.View.UpdateLayout();
            }));

        }

        private void OnSplashMessage(SplashMessage message)
        {
           ExecuteAction.OnUIThread(() =>
           {
               model.StatusMessage = message.StatusMessage;
               model.ProgressValue = message.ProgressValue;

            if (model != null)
            {
                (model.View as Window).Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                {
                    model.View.UpdateLayout();
                }));
            }
           }, false);
        }

        public void UploadChart(int chartId, string databaseName, ref Exception ex, IView parentWindow, string chartTitle)
        {
            this.chartId = chartId;
            this.databaseName = databaseName;
            var thread = new Thread(() =>
                {
                    UploadChartDetails();
                });
            thread.Start();
            // Blocks until the worker sets DialogResult, so the check below sees the worker's
            // final result.
            model.ShowDialog(parentWindow);
            if (uploadChartException != null)
            {
                ex = uploadChartException;
            }
        }

        private void UploadChartDetails()
        {
            try
            {
                CallUpload();

                // When retries run out, CallUpload returns without throwing and index equals
                // UploadWaitAttempts; with 3 attempts, three failed retries leave index at 3 and
                // this branch records a failure.
                if (index > 0 && index == OptiMobileContext.Current.UploadWaitAttempts)
                {
                    uploadChartException = new Exception(MessageDeclarations.UploadPrintAvoidMessage);
                }
            }
            catch (Exception e)
            {
                uploadChartException = e;
            }
            finally
            {
                (model.View as Window).Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                {
                    // Posted to the UI thread because the worker cannot touch the window; setting
                    // DialogResult closes the dialog whether the upload succeeded or threw.
                    model.View.DialogResult = true;
                }));
            }
        }

        private void CallUpload()
        {
            try
            {
                communication.UploadChart(chartId, _connectionManager);
                communication_NewEmsChartIdEvent(communication.NewPrid);
            }
            catch (System.IO.IOException)
            {
                // Each IOException waits UploadWaitTime, increments index and calls itself again;
                // once index reaches UploadWaitAttempts the exception is swallowed and the method
                // returns normally. Other exception types propagate to UploadChartDetails.
                if (index < OptiMobileContext.Current.UploadWaitAttempts)
                {
                    Thread.Sleep(OptiMobileContext.Current.UploadWaitTime);
                    index++;
                    CallUpload();
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                base.Dispose(disposing);
                messenger.Unregister<SplashMessage>(this);

                model.Close();
                messenger = null;

                communication.ChartUploadProgressEvent -= communication_ChartUploadProgressEvent;
                model = null;
            }
        }
    }
}
