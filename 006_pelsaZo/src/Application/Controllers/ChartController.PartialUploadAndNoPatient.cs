/*
 * Uploads a temporary (partial) copy of the open chart on a background thread and, when the server
 * hands back a new record number, moves every local reference from the old PRID to the new one.
 * The public UploadPartialChart resolves the view model, and the private overload checks the
 * signature, the connection and the user's consent. It then marks the chart partial, hides the
 * other chart windows and calls the int overload. That overload starts a thread running
 * UploadChartDetails, which calls CallUpload (with IOException retries), then
 * communicationNewEmsChartIdEvent to remap ids, and finally resets the progress UI through the
 * window dispatcher. The rest adds or removes the chart's patient, opens the chat window for the
 * chart and shows the activity log, sharing state through OptiMobileContext.Current, the Tables
 * dictionary and controller fields.
 */
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Application.Views;
using pelsaZo.Application.Views.Interfaces;
using pelsaZo.Common;
using pelsaZo.Common.Logger;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Data.Metadata;
using pelsaZo.Framework.Data.Sqlite;
using pelsaZo.Framework.Dynamic.Views;
using pelsaZo.Framework.Messaging;
using pelsaZo.Framework.Services.Interfaces;
using pelsaZo.Wrappers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Forms;

namespace pelsaZo.Application.Controllers
{
    /// <summary>
    ///     The default controller that switches views for a given chart
    /// </summary>
    public partial class ChartController : DynamicChartController<ChartViewModel, IChartView>
    {
        /// <summary>
        /// To Upload the Partial Chart
        /// </summary>
        public void UploadPartialChart()
        {
            // With no view model yet, it is looked up in ChartViewModels, whose keys are view
            // models and whose values are chart ids; the first entry whose value matches
            // ChartDetails.ChartId by Compare is used. If none matches, FirstOrDefault yields a
            // default pair with a null Key, so ViewModel stays null.
            if (ViewModel == null)
            {
                ViewModel =
                    OptiMobileContext.Current.ChartViewModels.Where(c => c.Value.Compare(ChartDetails.ChartId)).FirstOrDefault().Key as ChartViewModel;
            }

            // chartTitle is passed as null. The private overload then takes the chart id from
            // ChartDetails and the database name from the current context rather than from the
            // values passed here.
            this.UploadPartialChart(_messenger, _communication, ChartService, _messageBoxService, ViewModel, ChartDetails, Tables, chartId, dbName, null);
        }

        /// <summary>
        /// Event to be executed on success of upload
        /// </summary>
        /// <param name="id">NewPrId</param>
        private void communication_NewEmsChartIdEvent(int id)
        {
            // Runs on the upload thread, called by CallUpload right after UploadChart returns,
            // with the server's new PRID. Each status message is followed by a queued layout pass
            // on the window dispatcher and a one-second sleep, so each message stays visible
            // before the next replaces it; the sleeps block the upload thread, not the UI thread.
            if (ViewModel != null)
            {
                ViewModel.ProgressValue = 100;
                ViewModel.StatusMessage = "Upload Complete.";
                (ViewModel.View as Window).Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,
                                     new Action(() =>
                                     {
                                         ViewModel.View.UpdateLayout();
                                     }));
                System.Threading.Thread.Sleep(1000);
                ViewModel.StatusMessage = "New PRID is  " + id.ToString();
                (ViewModel.View as Window).Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,
                                     new Action(() =>
                                     {
                                         ViewModel.View.UpdateLayout();
                                     }));
                System.Threading.Thread.Sleep(1000);
            }
        }

        /// <summary>
        /// Uploading the partial chart.
        /// </summary>
        /// <param name="messenger">ConnectedMessenger</param>
        /// <param name="communication">Communications</param>
        /// <param name="iChartService">The Chart service</param>
        /// <param name="iMessageBoxService">The messagebox service</param>
        /// <param name="chartViewModel">View Model</param>
        /// <param name="chartDetails">ChartDetails</param>
        /// <param name="tables">Dictionary of TableRows</param>
        /// <param name="Id">Chart Id</param>
        /// <param name="dbName">dbName</param>
        /// <param name="chartTitle">Chart Title</param>
        private void UploadPartialChart(IMessenger messenger, Communications communication, IChartService iChartService,
            IMessageBoxService iMessageBoxService, ChartViewModel chartViewModel, ChartDetails chartDetails, Dictionary<string, TableRow> tables, int Id, string dbName, string chartTitle)
        {
            // Uploading is refused while a signature is outstanding: the user is alerted and the
            // signature view opens instead. This guard reads the ChartDetails and ViewModel
            // fields, not the parameters.
            if (ChartDetails.isSignaturePending)
            {
                 AlertIncompleteSignature();
                ViewModel.ShowSignatureViewCommand?.Execute(null);
                return;
            }
            // When the connection can't be opened, nothing is changed and only the connection
            // error message is shown, in the else branch.
            if (communication.OpenConnection())
            {
                try
                {
                    // Every later step depends on a Yes here; any other answer leaves the chart
                    // untouched.
                    if (iMessageBoxService.ShowYesNo(StringDeclarations.Information, "This will upload a temporary copy of Chart #" + chartDetails.ChartId.ToString() + " to the web. Do you want to continue?", CustomDialogIcon.Information) == CustomDialogResult.Yes)
                    {
                        // The status stays PartialUpload for the whole upload; the finally block
                        // in UploadChartDetails puts it back to Opened.
                        chartViewModel.UpdateChartStatus(ChartStatusType.PartialUpload);
                        // The PARTIAL_CHART flag is written and saved only when it isn't already
                        // 1, so a repeated upload does no extra save. IsStopRaiseChange is set
                        // around the write, the same pattern used for every programmatic row edit
                        // in this file.
                        if (tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.PARTIAL_CHART].GetDecimal() != 1)
                        {
                            tables[TableStringDeclarations.PR_MAIN].IsStopRaiseChange = true;
                            tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.PARTIAL_CHART] = 1;
                            tables[TableStringDeclarations.PR_MAIN].IsStopRaiseChange = false;
                            iChartService.SaveTableRow(tables[TableStringDeclarations.PR_MAIN], tables[TableStringDeclarations.PR_MAIN].TableName,
                            tables[TableStringDeclarations.PR_MAIN].IdentityColumn, string.Empty);
                        }
                        // This global flag is cleared again both by
                        // communicationNewEmsChartIdEvent and by the finally block of
                        // UploadChartDetails.
                        OptiMobileContext.Current.IsChartUploading = true;
                        // UploadChartDetails reopens this connection after CallUpload returns or
                        // throws, before any id remapping or row save is done.
                        iChartService.CloseConnection();
                        // The wait cursor is reset in the catch below on early failure, or by
                        // UploadChartDetails once the thread ends.
                        System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
                        // Database must not locked while uploading
                        OptiMobileContext
                            .Current
                            .ChartViewModels
                            .Keys
                            .Cast<ChartViewModel>()
                            .ForEach(m =>
                            {
                                // Values in ChartViewModels are chart PRIDs. Every other open
                                // chart is hidden and flagged as uploading, while the chart being
                                // uploaded stays visible.
                                if (OptiMobileContext.Current.ChartViewModels[m].GetDecimal() != chartDetails.PRID)
                                {
                                    m.ShowHide(false);
                                    m.IsChartUploading = true;
                                }
                            });
                        // Both indicators are cleared here; UploadChartDetails later sets green
                        // when a new PRID came back, or red on failure.
                        chartViewModel.IsShowUpRed = false;
                        chartViewModel.IsShowUpGreen = false;
                        Id = ChartDetails.ChartId;
                        dbName = OptiMobileContext.Current.CurrentDatabaseName;
                        this._messenger = messenger;
                        this.ViewModel = ViewModel;
                        // Progress reports from the communication object reach this controller's
                        // handler while the upload runs.
                        this._communication.ChartUploadProgressEvent += this.communication_ChartUploadProgressEvent;
                        Exception ex = null;
                        // The int overload returns as soon as the upload thread starts, so this
                        // method ends while the upload is still running; failures on that thread
                        // are shown by UploadChartDetails itself.
                        this.UploadPartialChart((int)chartDetails.PRID, OptiMobileContext.Current.CurrentDatabaseName, ref ex, null);
                    }
                }
                catch (Exception e)
                {
                    // Reached only for errors before the thread starts, such as saving the flag or
                    // changing the status. The red indicator is shown, the cursor is reset and the
                    // error text is displayed.
                    chartViewModel.IsShowUpRed = true;
                    System.Windows.Forms.Cursor.Current = Cursors.Default;
                    iMessageBoxService.ShowOk(StringDeclarations.Information, e.Message, CustomDialogIcon.Information);
                }
            }
            else
            {
                // No state has been changed at this point; only the connection error is reported.
                iMessageBoxService.ShowOk(StringDeclarations.Information, communication.ConnectionException.Message.ToSafeString(), CustomDialogIcon.Information);
            }
        }

        /// <summary>
        /// Event to be executed on retrieving new PrId
        /// </summary>
        /// <param name="messenger">IMessenger</param>
        /// <param name="iChartService">IChartService</param>
        /// <param name="chartDetails">ChartDetails</param>
        /// <param name="prId">New PrId</param>
        /// <param name="tables">Dictionary of TableRows</param>
        private static void communicationNewEmsChartIdEvent(IMessenger messenger, IChartService iChartService, ChartDetails chartDetails, int prId, Dictionary<string, TableRow> tables)
        {
            // chartDetails.PRID must keep the old id until the very end, because every step below
            // uses it to find the old records. The in-memory PR_MAIN row gets the new id in both
            // PRID and EVTEZA_PRID.
            tables[TableStringDeclarations.PR_MAIN].IsStopRaiseChange = true;
            tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.PRID] = prId;
            // EVTEZA_PRID is filled here, so a later failed upload will find it non-empty and keep
            // the partial flag (see the check in UploadChartDetails).
            tables[TableStringDeclarations.PR_MAIN]["EVTEZA_PRID"] = prId;
            tables[TableStringDeclarations.PR_MAIN].IsStopRaiseChange = false;

            // Stored parent links pointing at the old id are switched to the new one, both passed
            // as ints.
            iChartService.UpdateParentPrId(Convert.ToInt32(chartDetails.PRID), prId);

            object status;
            // An in-progress entry moves to the new key and keeps its status, e.g. 57 →
            // PartialUpload becomes 1234 → PartialUpload. A chart that wasn't listed is added
            // under the new id as Opened.
            if (OptiMobileContext.Current.InProgressChartList.ContainsKey(chartDetails.PRID))
            {
                OptiMobileContext.Current.InProgressChartList.TryRemove(chartDetails.PRID, out status);
                OptiMobileContext.Current.InProgressChartList.TryAdd(prId, status);
            }
            else
            {
                OptiMobileContext.Current.InProgressChartList.GetOrAdd(prId, ChartStatusType.Opened);
            }

            // Every open chart view model replaces the old id with the new one wherever it holds
            // it as a parent PRID.
            OptiMobileContext
                .Current
                .ChartViewModels
                .Keys
                .Cast<ChartViewModel>()
                .ForEach(c =>
                {
                    c.UpdateParentPrid(chartDetails.PRID, prId);
                });

            // Each metadata table with a PRID column (matched without regard to case) is handled.
            // If it is loaded in Tables, which uses upper-case keys, its row gets the new id in
            // memory, and UpdatePrId rewrites the stored rows from old to new whether or not the
            // table is loaded.
            OptiMobileContext.Current.MetadataTables
              .Where(tab => tab.IsTable)
              .ForEach(t =>
              {
                  if (t.Columns.Exists(c => c.ColumnName.Equals(ColumnStringDeclarations.PRID, StringComparison.InvariantCultureIgnoreCase)))
                  {
                      if (tables.ContainsKey(t.TableName.ToUpper()))
                      {
                          tables[t.TableName.ToUpper()].IsStopRaiseChange = true;
                          tables[t.TableName.ToUpper()][ColumnStringDeclarations.PRID] = prId;
                          tables[t.TableName.ToUpper()].IsStopRaiseChange = false;
                      }
                      iChartService.UpdatePrId(t.TableName.ToUpper(), Convert.ToInt32(chartDetails.PRID), prId);
                  }
              });

            // PR_MAIN is saved only after the loop, when its in-memory row already holds the new
            // PRID and EVTEZA_PRID.
            iChartService.SaveTableRow(tables[TableStringDeclarations.PR_MAIN], tables[TableStringDeclarations.PR_MAIN].TableName,
                                        tables[TableStringDeclarations.PR_MAIN].IdentityColumn, string.Empty);

            // The print/upload status entry keyed by the old id is moved to the new key under a
            // lock on the dictionary, keeping its value.
            if (OptiMobileContext.Current.ChartsPrintUploadStatus.Where(c => c.Key == Convert.ToInt32(chartDetails.PRID)).Count() > 0)
            {
                lock (OptiMobileContext.Current.ChartsPrintUploadStatus)
                {
                    var curKvp = OptiMobileContext.Current.ChartsPrintUploadStatus.Where(c => c.Key == Convert.ToInt32(chartDetails.PRID)).
                                   FirstOrDefault();
                    OptiMobileContext.Current.ChartsPrintUploadStatus.Remove(curKvp.Key);
                    OptiMobileContext.Current.ChartsPrintUploadStatus[prId] = curKvp.Value;
                }
            }
            // The ChartViewModels entry whose value is the old id gets the new id as its value
            // while its view model key stays. This lets later lookups by chart id, like the one in
            // the public UploadPartialChart, find it.
            if (OptiMobileContext.Current.ChartViewModels.Where(c => Convert.ToDecimal(c.Value) == chartDetails.PRID).Count() > 0)
            {
                lock (OptiMobileContext.Current.ChartViewModels)
                {
                    var curKvp = OptiMobileContext.Current.ChartViewModels.Where(c => Convert.ToDecimal(c.Value) == chartDetails.PRID).
                                   FirstOrDefault();
                    OptiMobileContext.Current.ChartViewModels[curKvp.Key] = Convert.ToDecimal(prId);
                }
            }
            // Only now are PRID and ChartId moved to the new id, after all lookups by the old id
            // are done.
            chartDetails.PRID = prId;
            chartDetails.ChartId = prId;

            // An empty filter dictionary reloads the whole PR_MAIN table into the shared copy.
            OptiMobileContext.Current.PrMainDataTable = iChartService.GetDataTable(TableStringDeclarations.PR_MAIN, new Dictionary<string, object>());

            // Cleared on this success path; the finally block in UploadChartDetails clears it
            // again either way.
            OptiMobileContext.Current.IsChartUploading = false;

            // The patient record list is told to refresh, and chart controllers are told to
            // rebuild their window collection.
            messenger.Send<object, PatientRecordController>(StringDeclarations.UpdateRecords);
            messenger.Send<object, ChartController>(StringDeclarations.UpdateChartWindowCollection);
        }

        /// <summary>
        /// Upload the partial chart
        /// </summary>
        /// <param name="Id">Chart Id</param>
        /// <param name="dbName">dbName</param>
        /// <param name="ex">ref Exception</param>
        /// <param name="chartTitle">string</param>
        public void UploadPartialChart(int Id, string dbName, ref Exception ex, string chartTitle)
        {
            // CallUpload uploads the Id field, which is taken here from ChartDetails.ChartId.
            this.Id = ChartDetails.ChartId;
            dbName = OptiMobileContext.Current.CurrentDatabaseName;
            // The upload runs on a new Thread, which is a foreground thread by default, so it
            // keeps the process alive until it ends. The lambda reads the controller's fields, not
            // this method's parameters.
            Thread uploadChartThread = new Thread(() => UploadChartDetails(ChartService, ViewModel, ChartDetails, Tables, _messageBoxService, _communication));
            uploadChartThread.Start();
            // The progress panel stays visible until the finally block of UploadChartDetails hides
            // it through the dispatcher.
            ViewModel.IsShowPartialUploadProgess = true;
            // _uploadChartException is written by UploadChartDetails when the retry count reached
            // UploadWaitAttempts; any value found here is handed back through ex.
            if (_uploadChartException != null)
            {
                ex = _uploadChartException;
            }
        }

        /// <summary>
        /// Upload the chart details
        /// </summary>
        /// <param name="iChartService">IChartService</param>
        /// <param name="chartViewModel">Chart View Model</param>
        /// <param name="chartDetails">The ChartDetails</param>
        /// <param name="tables">The Dictionary of TableRows</param>
        /// <param name="iMessageBoxService">The MessageBoxService</param>
        /// <param name="communication">The Communications</param>
        private void UploadChartDetails(IChartService iChartService,
            ChartViewModel chartViewModel, ChartDetails chartDetails, Dictionary<string, TableRow> tables, IMessageBoxService iMessageBoxService, Communications communication)
        {
            bool isRowSave = false;
            try
            {
                // CallUpload sends the chart and shows the status messages, throwing on any non-IO
                // error or once the IOException retries are used up.
                CallUpload();
                // uploadRetryCount counts IOException retries in CallUpload. Once they are used up,
                // CallUpload passes the IOException on to the catch below. uploadRetryCount is never reset,
                // so it can still equal UploadWaitAttempts here from an earlier upload, and the
                // exception is then stored for the caller.
                if (uploadRetryCount > 0 && uploadRetryCount == OptiMobileContext.Current.UploadWaitAttempts)
                {
                    _uploadChartException = new Exception(MessageDeclarations.UploadPrintAvoidMessage);
                }
                // The connection closed before the upload is reopened before any database write.
                iChartService.OpenConnection();
                // A positive NewPrid means the server assigned a number. It is reset to 0 after
                // remapping so a later upload can't reuse it; if it is 0, nothing is remapped and
                // only the finally block runs.
                if (communication.NewPrid > 0)
                {
                    communicationNewEmsChartIdEvent(_messenger, iChartService, chartDetails, communication.NewPrid, tables);
                    communication.NewPrid = default(int);
                    // By now the remap has set chartDetails.PRID to the new id, so the log line
                    // and the audit entry show the new number.
                    chartViewModel.IsShowUpGreen = true;
                    chartViewModel.IsChartUploaded = true;
                    LogManager.GetLogger(LogType.FileLog).Info(string.Format("Chart # {0} has been partial uploaded.", chartDetails.PRID));
                    _audit.AddChartAuditLog("PRID# :" + chartDetails.PRID.ToString() + " partially uploaded.");
                }
                // The finally block still runs after this return.
                return;
            }
            catch (Exception ex)
            {
                // The connection is reopened because it was closed before the upload. If NewPrid
                // was set before the exception, the remap is still done and a title update is
                // requested.
                iChartService.OpenConnection();
                if (communication.NewPrid > 0)
                {
                    communicationNewEmsChartIdEvent(_messenger, iChartService, chartDetails, communication.NewPrid, tables);
                    communication.NewPrid = default(int);
                    _messenger.Send<object, ChartController>(StringDeclarations.UpdateChartTitle);
                }
                else
                {
                    // This runs only when no server number came back. The partial flag is cleared
                    // only if EVTEZA_PRID is still empty, so a chart that was uploaded earlier
                    // keeps its flag.
                    if (tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.PARTIAL_CHART].GetDecimal().Equals(1)
                        && string.IsNullOrEmpty(tables[TableStringDeclarations.PR_MAIN]["EVTEZA_PRID"].ToSafeString()))
                    {
                        // Clearing to null makes the != 1 check in the private UploadPartialChart
                        // set and save the flag again on the next try.
                        tables[TableStringDeclarations.PR_MAIN].IsStopRaiseChange = true;
                        tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.PARTIAL_CHART] = null;
                        tables[TableStringDeclarations.PR_MAIN].IsStopRaiseChange = false;
                        iChartService.SaveTableRow(tables[TableStringDeclarations.PR_MAIN], tables[TableStringDeclarations.PR_MAIN].TableName,
                           tables[TableStringDeclarations.PR_MAIN].IdentityColumn, string.Empty);
                    }
                }
                // This runs on the upload thread, so the message box is marshalled with
                // ExecuteAction.OnUIThread.
                chartViewModel.IsShowUpRed = true;
                System.Windows.Forms.Cursor.Current = Cursors.Default;
                ExecuteAction.OnUIThread(() =>
                {
                    iMessageBoxService.ShowOk(StringDeclarations.Information, ex.Message, CustomDialogIcon.Information);
                }, true);
                return;
            }
            finally
            {
                (ViewModel.View as Window).Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,
                               new Action(() =>
                               {
                                   // Runs after both returns. Because this code is on the upload
                                   // thread, the view model reset is queued on the window
                                   // dispatcher at Background priority, and the status returns to
                                   // Opened from PartialUpload.
                                   ViewModel.IsShowPartialUploadProgess = false;
                                   ViewModel.ProgressValue = 0;
                                   ViewModel.StatusMessage = "";
                                   ViewModel.UpdateChartStatus(ChartStatusType.Opened);
                               }));
                System.Windows.Forms.Cursor.Current = Cursors.Default;
                // Cleared here as well, so the flag is reset even when no new PRID came back.
                OptiMobileContext.Current.IsChartUploading = false;
                if (isRowSave) iChartService.SaveTableRow(tables[TableStringDeclarations.PR_MAIN], tables[TableStringDeclarations.PR_MAIN].TableName,
                       tables[TableStringDeclarations.PR_MAIN].IdentityColumn, string.Empty);
                // The title is refreshed after every attempt, successful or not.
                UpdateChartTitle("UpdateChartTitle");
            }
        }

        /// <summary>
        /// To upload the chart on failure it will try again as defined in the configuration
        /// </summary>
        private void CallUpload()
        {
            try
            {
                // UploadChart sends the chart with the Id field through _connectionManager. The
                // server's id is read from NewPrid straight away, and the same value is used later
                // by UploadChartDetails for the remap.
                _communication.UploadChart(Id, _connectionManager);
                communication_NewEmsChartIdEvent(_communication.NewPrid);

            }
            catch (IOException)
            {
                // Only IOException leads to a retry, after waiting UploadWaitTime. Any other
                // exception reaches UploadChartDetails and is reported as a failure. uploadRetryCount is
                // never reset here, so the attempts are counted across the whole life of the
                // controller.
                if (uploadRetryCount < OptiMobileContext.Current.UploadWaitAttempts)
                {
                    // With UploadWaitAttempts = 3 on a fresh controller, up to four calls run:
                    // three IOExceptions each wait and add one, and the fourth is rethrown with
                    // uploadRetryCount at 3.
                    Thread.Sleep(OptiMobileContext.Current.UploadWaitTime);
                    uploadRetryCount++;
                    // Each retry is a recursive call, so the stack depth is capped by
                    // UploadWaitAttempts. Once the attempts are used up, the IOException is
                    // passed on to the caller.
                    CallUpload();
                }
                else
                {
                    // A bare throw keeps the original stack trace of the IOException.
                    throw;
                }
            }
        }

        /// <summary>
        ///     Adds/Removes a Patient
        /// </summary>
        private void NoPatientCommand()
        {
            // This copies the stored version of a row into the row in memory. REC_ID, the identity
            // and the listed columns are skipped, so the identity and linkage of the row are kept.
            Action<TableRow, string[]> updateRow = (tableRow, avoidColumns) =>
            {
                // The stored row is read by its identity value, so in-memory edits to the copied
                // columns are replaced by the stored values.
                var copyRow = ChartService.GetTableRow(tableRow.TableName,
                            new Dictionary<string, object>
                {
                    {tableRow.IdentityColumn, tableRow[tableRow.IdentityColumn]}
                });

                // For PR_MAIN with the avoid list, PRID, PTID and the other listed columns keep
                // their in-memory values, while every other field takes the stored value.
                foreach (var column in copyRow.PropertyNames
                    .Where(x => !avoidColumns.Contains(x)
                        && !x.Equals("REC_ID", StringComparison.InvariantCultureIgnoreCase)
                        && x != copyRow.IdentityColumn))
                {
                    tableRow[column] = copyRow[column];
                }
            };

            // A PTID above 0 means the chart has a patient, so this branch removes it after
            // confirmation and the button text becomes "Add Patient". Otherwise the else branch
            // adds a patient and the text becomes "Remove Patient".
            if (Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.PTID].GetDecimal() > 0)
            {
                if (_messageBoxService.ShowYesNo(StringDeclarations.NoPatient, MessageDeclarations.NoPatientMessage, CustomDialogIcon.Question) == CustomDialogResult.Yes)
                {
                    System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
                    ViewModel.NoPatientContent = "Add Patient";
                    // The lock on the Tables dictionary keeps the row edits and saves of the
                    // detach together.
                    lock (Tables)
                    {
                        // The patient tables that are detached from the chart along with PR_MAIN.
                        List<string> noPatientRequest = new List<string>
                        {
                            TableStringDeclarations.PT_ALLERGIES,
                            TableStringDeclarations.PT_MEDS,
                            TableStringDeclarations.PT_NPP,
                            TableStringDeclarations.PT_PMHX,
                            TableStringDeclarations.PT_BILLING,
                            TableStringDeclarations.PR_PT_EMAIL,
                            TableStringDeclarations.PT_MAIN
                        };

                        // PR_MAIN notifications stay off until after the views are reset, outside
                        // the lock.
                        Tables[TableStringDeclarations.PR_MAIN].IsStopRaiseChange = true;
                        // The same list is used for PR_MAIN and for each patient table, so ids,
                        // parent links, the partial flag and the creation and location columns are
                        // never overwritten from storage.
                        string[] avoidColumns = new[]                        {
                            ColumnStringDeclarations.SQL_PR_MAIN_ID,
                            ColumnStringDeclarations.PRID,
                            ColumnStringDeclarations.PTID,
                            ColumnStringDeclarations.PARENT_PRID,
                            ColumnStringDeclarations.PARTIAL_CHART,
                            "EVTEZA_PRID",
                            ColumnStringDeclarations.CREATED_WHEN,
                            ColumnStringDeclarations.CREATED_BY,
                            ColumnStringDeclarations.SERVICE_ID,
                            ColumnStringDeclarations.CMDFAC_ID,
                            ColumnStringDeclarations.REGION_ID
                        };
                        updateRow(Tables[TableStringDeclarations.PR_MAIN], avoidColumns);
                        // PTID is cleared after the refresh; otherwise the copy could not restore
                        // it, since PTID is in the avoid list anyway.
                        Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.PTID] = null;
                        ChartService.SaveTableRow(Tables[TableStringDeclarations.PR_MAIN], TableStringDeclarations.PR_MAIN, ColumnStringDeclarations.SQL_PR_MAIN_ID, ColumnStringDeclarations.SQL_PR_MAIN_ID);

                        // Only listed tables that have metadata and are loaded are touched. Each
                        // is refreshed, unlinked, tied to the chart's local PR_MAIN id and saved
                        // with its own identity column.
                        OptiMobileContext
                            .Current
                            .MetadataTables
                            .Where(tab => noPatientRequest.Contains(tab.TableName))
                            .ForEach(t =>
                            {
                                if (Tables.ContainsKey(t.TableName))
                                {
                                    Tables[t.TableName].IsStopRaiseChange = true;
                                    var copyTable = ChartService.GetTableRow(t.TableName,
                                        new Dictionary<string, object>
                                        {
                                        { ColumnStringDeclarations.PRID, ChartDetails.PRID }
                                        });
                                    updateRow(Tables[t.TableName], avoidColumns);
                                    // The check is case-sensitive against "PTID". PT_MAIN, which
                                    // has a PTID column, gets PTID cleared; a listed table without
                                    // one gets PRID cleared instead.
                                    if (t.Columns.Exists(c => c.ColumnName.Equals("PTID")))
                                    {
                                        Tables[t.TableName][ColumnStringDeclarations.PTID] = null;
                                    }
                                    else
                                    {
                                        Tables[t.TableName][ColumnStringDeclarations.PRID] = null;
                                    }
                                    // After unlinking, each row still points at this chart's local
                                    // PR_MAIN id.
                                    Tables[t.TableName][ColumnStringDeclarations.SQL_PR_MAIN_ID] = Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.SQL_PR_MAIN_ID];
                                    Tables[t.TableName].IsStopRaiseChange = false;
                                    ChartService.SaveTableRow(Tables[t.TableName], t.TableName, t.IdentityColumn.ColumnName, string.Empty);
                                }
                            });
                    }
                    // Loaded IABP and VENT rows get fixed values in memory: SEQ 0 and PTA 1 for
                    // IABP, PTA 1 for VENT.
                    if (Tables.ContainsKey(TableStringDeclarations.PR_IABP))
                    {
                        Tables[TableStringDeclarations.PR_IABP][ColumnStringDeclarations.SEQ] = 0;
                        Tables[TableStringDeclarations.PR_IABP][ColumnStringDeclarations.PTA] = 1;
                    }
                    if (Tables.ContainsKey(TableStringDeclarations.PR_VENT))
                    {
                        Tables[TableStringDeclarations.PR_VENT][ColumnStringDeclarations.PTA] = 1;
                    }
                    // ChartDetails drops its patient, and the other controllers are told to
                    // refresh their patient-related data and the chart title.
                    ChartDetails.PTID = 0;
                    _messenger.Send<object, AssociatedPatientsController>(null);
                    _messenger.Send<object, PatientRecordController>(null);
                    _messenger.Send<object, ChartController>(StringDeclarations.UpdateChartTitle);
                    _messenger.Send<object, PatientInformationController>(null);
                    // Cached page views are dropped so they are rebuilt against the unlinked rows.
                    ViewModel.ActivityLogView = null;
                    ViewModel.SignatureView = null;
                    ViewModel.PatientInformationView = null;
                    ViewModel.PMHXMedsAllergyView = null;
                    ViewModel.InjuryAssessmentView = null;
                    ViewModel.BillingInformationView = null;
                    ViewModel.OtherPatientInfoView = null;
                    ViewModel.CrewView = null;
                    ViewModel.FluidsView = null;
                    ViewModel.ReferringReceivingView = null;
                    ViewModel.AssociatedPatientsView = null;
                    ViewModel.DrainsTubesView = null;
                    ViewModel.ObstetricsView = null;
                    ViewModel.SkinView = null;
                    ViewModel.PatientChartLabsEnzymesView = null;
                    ViewModel.PatientChartLabsCoagulationView = null;
                    // The protocol controller is disposed and released, and its model is detached
                    // from the view model.
                    if (_protocolController != null)
                    {
                        _protocolController.Dispose();
                        _protocolController.Model = null;
                        _protocolController = null;
                        ViewModel.ProtocolModel = null;
                    }
                    _currentPage = null;
                    // The current view is set to the last page across all groups, and ShowNextPage
                    // is called from there.
                    ViewModel.CurrentView = ViewModel.PageGroups.SelectMany(x => x.Pages).LastOrDefault();
                    ShowNextPage();

                    Tables[TableStringDeclarations.PT_MAIN].IsStopRaiseChange = false;
                    Tables[TableStringDeclarations.PR_MAIN].IsStopRaiseChange = false;

                    System.Windows.Forms.Cursor.Current = Cursors.Default;
                }
            }
            else
            {
                // The wait cursor and button text change even when CanNoPatientCommandEnable
                // refuses. In that case only the views are reset.
                System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
                ViewModel.NoPatientContent = "Remove Patient";
                if (CanNoPatientCommandEnable())
                {
                    // The empty avoid list means PT_MAIN takes every stored column except REC_ID
                    // and its identity, before citizenship and weight type "k" are set.
                    updateRow(Tables[TableStringDeclarations.PT_MAIN], new string[0]);
                    Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.CITIZENSHIP] = ChartDetails.CitizenOf;
                    Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.WEIGHT_TYPE] = "k";
                    // Order matters: PT_MAIN is saved and then reread by PTID into the in-memory
                    // row, so the PTID read afterwards is the stored one. Only then is it linked
                    // into PR_MAIN and ChartDetails, and PR_MAIN saved.
                    ChartService.SavePatientDetails(Tables[TableStringDeclarations.PT_MAIN], ColumnStringDeclarations.SQL_PT_MAIN_ID, TableStringDeclarations.PT_MAIN, ColumnStringDeclarations.PTID);
                    ChartControllerHelper.UpdateTableRow(ChartService.GetTableRow(TableStringDeclarations.PT_MAIN,
                        new Dictionary<string, object> { { ColumnStringDeclarations.PTID, Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.PTID] } }), Tables[TableStringDeclarations.PT_MAIN]);
                    Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.PTID] = Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.PTID];
                    ChartDetails.PTID = Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.PTID].GetDecimal();
                    ChartService.SavePatientDetails(Tables[TableStringDeclarations.PR_MAIN], ColumnStringDeclarations.SQL_PR_MAIN_ID, TableStringDeclarations.PR_MAIN, ColumnStringDeclarations.PRID);
                }
                ViewModel.ActivityLogView = null;
                ViewModel.SignatureView = null;
                ViewModel.PatientInformationView = null;
                ViewModel.PMHXMedsAllergyView = null;
                ViewModel.InjuryAssessmentView = null;
                ViewModel.BillingInformationView = null;
                ViewModel.OtherPatientInfoView = null;
                ViewModel.CrewView = null;
                ViewModel.FluidsView = null;
                ViewModel.ReferringReceivingView = null;
                ViewModel.AssociatedPatientsView = null;
                ViewModel.DrainsTubesView = null;
                ViewModel.ObstetricsView = null;
                ViewModel.SkinView = null;
                ViewModel.PatientChartLabsEnzymesView = null;
                ViewModel.PatientChartLabsCoagulationView = null;
                _currentPage = null;
                ShowNextPage();
                // The Patient Info page is found by its display name. UpdateCurrentView gets the
                // result even when it is null, but the expander opens only when the page exists.
                var page = ViewModel.PageGroups.SelectMany(pageGroup => pageGroup.Pages).Where(p => p.DisplayName == "Patient Info").FirstOrDefault();
                UpdateCurrentView(page);
                if (page != null)
                {
                    ChartControllerHelper.ExpandExpander(page.PageGroupId, page.DisplayName, ViewModel);
                }
                System.Windows.Forms.Cursor.Current = Cursors.Default;
            }
            // This runs after both branches, and also after a No answer, reloading the whole
            // PR_MAIN table and the scroll button state.
            OptiMobileContext.Current.PrMainDataTable = ChartService.GetDataTable(TableStringDeclarations.PR_MAIN, new Dictionary<string, object>());
            UpdateScrollButtonStatus();

        }

        /// <summary>
        /// To check whether NoPatientCommand can be enabled or not
        /// </summary>
        /// <returns>true or false</returns>
        private bool CanNoPatientCommandEnable()
        {
            // The decision rests on the loaded tables and the communication object, and is
            // delegated to the shared helper.
            return ChartControllerHelper.CanNoPatientCommandEnable(Tables, _communication);
        }

        /// <summary>
        /// To check whether NoMessageCommand can be enabled or not
        /// </summary>
        /// <returns>true or false</returns>
        private bool CanNoMessageCommandEnable()
        {
            // The decision rests on the chart's PRID and the loaded tables, and is delegated to
            // the shared helper.
            return ChartControllerHelper.CanNoMessageCommandEnable(ChartDetails.PRID, Tables);
        }

        /// <summary>
        /// An empty REC_ID becomes "0" before conversion, so "" gives 0 and "42" gives 42. The chat
        /// controller comes from a lazy factory and opens for the chart id.
        /// </summary>
        public void NoMessageCommand()
        {
            var recIdString = Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.REC_ID].ToSafeString() == "" ? "0" : Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.REC_ID].ToSafeString();
            _lazyLoadERMobileChatController().ShowWindow(ChartDetails.ChartId, Convert.ToInt32(recIdString));
        }

        private void ShowActivityLogViewCommandExecute(object sender)
        {
            // The same signature guard as the upload: the signature view opens instead of the log.
            if (ChartDetails.isSignaturePending)
            {
                 AlertIncompleteSignature();
                ViewModel.ShowSignatureViewCommand?.Execute(null);
                return;
            }

            // Page selection is cleared and page navigation disabled, because the activity log is
            // not one of the paged views. The protocol and defaults windows are also hidden.
            ChartControllerHelper.SetSelectedPage(string.Empty, string.Empty, ViewModel);
            ViewModel.IsEnablePreviousPageNavigationButton = false;
            ViewModel.IsEnableNextPageNavigationButton = false;
            this._audit.AddChartAuditLog("User clicked on Activity Log button");
            this.ViewModel.View.OnShowProtocol(false);
            this.ViewModel.View.OnShowCBDefaultsWindow(false);

            // A new controller and a fresh view model are made on each call, so the callbacks
            // below are attached to the new instance.
            _activityLogController = _lazyActivityLogController(ChartDetails, ViewModel.View);
            ViewModel.ActivityLogView = new ActivityLogViewModel();

            // Vital-sign label changes from the activity log are copied into PR_MAIN with change
            // notifications off.
            _activityLogController.UpdatePrMainFromAdvanceVital = prmain =>
              {
                  Tables[TableStringDeclarations.PR_MAIN].IsStopRaiseChange = true;
                  Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.VS_OPT1_LABEL] = prmain[ColumnStringDeclarations.VS_OPT1_LABEL];
                  Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.VS_OPT2_LABEL] = prmain[ColumnStringDeclarations.VS_OPT2_LABEL];
                  Tables[TableStringDeclarations.PR_MAIN].IsStopRaiseChange = false;
              };

            _activityLogController.ToolboxOpen += ShowToolboxWindow;

            _activityLogController.AttachModel(ViewModel.ActivityLogView);
            // Deleting protocols releases the protocol controller with the same teardown as
            // removing a patient.
            _activityLogController.OnDeletionProtocols = () =>
            {
                if (_protocolController != null)
                {
                    _protocolController.Dispose();
                    _protocolController.Model = null;
                    _protocolController = null;
                    ViewModel.ProtocolModel = null;
                }
            };
            // The header and current view switch last, after the model and callbacks are attached.
            ViewModel.PageHeader = "Activity Log";
            ViewModel.CurrentView = ViewModel.ActivityLogView;
        }  
    }
}
