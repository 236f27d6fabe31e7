/*
 * Supplies chart-screen behaviour for ChartController: it builds lookup-backed properties for
 * selection controls, tears the controller down on disposal, and keeps the chart's CAD data
 * current. A nested checker runs a thread-pool timer that polls for a newer CAD record and imports
 * it when one arrives. After each poll it sets ViewModel.UpdateAvailable. UpdateCADCommand acts
 * only while that flag is set and clears it whenever it runs, so the timer and the manual command
 * share the flag and take turns. Each path uses its own lock object with a non-blocking TryEnter,
 * so a call that overlaps a running one is skipped rather than queued.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using System.Windows;
using meldaRel;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Application.Views.Interfaces;
using pelsaZo.Common.Logger;

using pelsaZo.Data;
using pelsaZo.Data.Repositories;
using pelsaZo.Database;
using pelsaZo.Domain;
using pelsaZo.emsWebApi.gateway;
using pelsaZo.Framework;
using pelsaZo.Framework.Data;
using pelsaZo.Framework.Dynamic.Models;
using pelsaZo.Framework.Dynamic.Views;
using pelsaZo.Framework.Messaging;
using pelsaZo.Framework.Services;
using pelsaZo.Framework.Services.Interfaces;
using pelsaZo.RESTService;

using pelsaZo.Sqlitedb.Creation;
using pelsaZo.Wrappers;
using Communications = pelsaZo.Wrappers.Communications;
using Logger = pelsaZo.Common.Logger;

namespace pelsaZo.Application.Controllers
{
    public partial class ChartController : DynamicChartController<ChartViewModel, IChartView>
    {
        /// <summary>
        /// Static, so one value is shared by every ChartController instance rather than kept per
        /// chart.
        /// </summary>
        private static string strPagedisplayname = string.Empty;
        private static readonly string _hasChartLocked = "0";

        /// <summary>
        /// Walks every page of every page group and gathers section controls from both the page's
        /// own Sections and any extra section sets held in its LayoutData. It then registers one
        /// lookup-backed property per selection-type control on ViewModel.Tables.
        /// </summary>
        private void AddComboboxPropertyInThread()
        {
           
            // Collected up front so controls from both section sources are handled in a single
            // filtering pass below.
            var controlCollection = new List<SectionControl>();
            ViewModel.PageGroups.Select(p => p.Pages).ForEach(pages => pages.ForEach(page =>
            {
                page.Sections.ForEach(section => controlCollection.Add(section.Value as SectionControl));
                // Layout section data is optional; pages without any contribute only their direct
                // sections.
                if (page.LayoutData.SectionsData.Count > 0)
                    page.LayoutData.SectionsData.ForEach(
                        sectionsData => sectionsData.Sections.ForEach(section => controlCollection.Add(section.Value as SectionControl)));
            }));
            // Only controls whose values come from a lookup are kept; plain text or date controls
            // get no extra property.
            controlCollection.SelectMany(s => s.Controls).Where(
                d => d.DynamicControlDataType == ControlType.ComboBox ||
                     d.DynamicControlDataType == ControlType.AutoCompleteComboBox ||
                     d.DynamicControlDataType == ControlType.ListBox ||
                     d.DynamicControlDataType == ControlType.RadioButton ||
                     d.DynamicControlDataType == ControlType.MultipleSelectionTextBox ||
                     d.DynamicControlDataType == ControlType.PertinentSingleSelect ||
                     d.DynamicControlDataType == ControlType.PertinentGridButton
                ).ForEach(d =>
                {
                    // List-style controls hold several chosen values and go through the
                    // multiple-selection helper, while single-choice controls use the combobox
                    // helper. For a column named GENDER, either helper receives the property name
                    // GENDERVALUE together with the control's lookup and the original column name.
                    if (d.DynamicControlDataType == ControlType.ListBox ||
                        d.DynamicControlDataType == ControlType.MultipleSelectionTextBox ||
                        d.DynamicControlDataType == ControlType.PertinentGridButton)
                        AddPropertyForMultipleSelection(ViewModel.Tables, d.TableName, d.ColumnName + "VALUE",
                            d.Lookup, d.ColumnName);
                    else
                        AddPropertyForComboBox(ViewModel.Tables, d.TableName, d.ColumnName + "VALUE", d.Lookup,
                            d.ColumnName);
                });
        }



        /// <summary>
        /// Hands the view model the controller's current ChartDetails before asking it to rebuild
        /// display text for multi-select fields. It passes the table dictionary, tables, lookups
        /// and stored multi-selected values as they stand at call time.
        /// </summary>
        private void FillSelectedTextForMultiSelected()
        {
            // Set first so the view model's fill step sees the same chart details as the
            // controller.
            ViewModel.ChartDetails = ChartDetails;
            ViewModel.FillSelectedTextForMultiSelected(TableDictionary, Tables, Lookups, multiSelectedValues);
        }


        /// <summary>
        /// Cleanup runs only on explicit disposal (disposing == true); a finalizer-style call with
        /// false does nothing here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The base class is disposed before the controller-specific teardown below.
                base.Dispose(disposing);
                // After unregistering, messenger broadcasts no longer reach this controller.
                _messenger.Unregister<object>(this);
                // Nulls each callback and command on the view model so it drops its references to
                // them and the view can no longer trigger them after disposal.
                ViewModel.OnClosed = null;
                ViewModel.OnClosingModel = null;
                ViewModel.OnChangeHighlightProperty = null;
                ViewModel.UpdateDispatchTableColumnsData = null;
                ViewModel.OnPageGroupSelection = null;
                ViewModel.NewChartCommand = null;
                ViewModel.NoPatientCommand = null;
                ViewModel.NoMessageCommand = null;
                ViewModel.PrintChartCommand = null;
                ViewModel.SelectFullChartCommand = null;
                ViewModel.SelectTemplateCommand = null;
                ViewModel.ShowDocumentsCommand = null;
                ViewModel.ShowToolboxCommand = null;
                ViewModel.UploadPartialChartCommand = null;
                ViewModel.UploadChartCommand = null;
                ViewModel.ShowProtocol = null;
                ViewModel.ShowCBDefault = null;
                ViewModel.TabClickCommand = null;
                ViewModel.ValidateAndLockCommand = null;
                ViewModel.ChangeSectionCommand = null;
                ViewModel.ShowActivityLogViewCommand = null;
                ViewModel.ShowSignatureViewCommand = null;
                ViewModel.ExpandCollapseCommand = null;
                ViewModel.ShowTimesViewCommand = null;
                ViewModel.ShowVitalsActivityCommand = null;
                ViewModel.ShowQuickActionsCommand = null;
                ViewModel.ShowKeyboardCommand = null;
                ViewModel.ShowNotepadCommand = null;
                ViewModel.ShowAttachmentsCommand = null;
                ViewModel.ShowPreviousPageCommand = null;
                ViewModel.ShowNextPageCommand = null;

                // Each timer is disposed only if it exists, then cleared so a repeated Dispose
                // call finds null and skips it.
                if (_timer != null)
                {
                    _timer.Dispose();
                }
                _timer = null;
                if (_dispatchValuesUpdateTimer != null)
                {
                    _dispatchValuesUpdateTimer.Dispose();
                }
                _dispatchValuesUpdateTimer = null;

                //Dispose of CAD status checker
                if (_automaticCADUpdater != null)
                {
                    _automaticCADUpdater.Dispose();
                }
                _automaticCADUpdater = null;
                // Unsubscribes from the network and communication events so those services stop
                // calling handlers on a disposed controller.
                _networkStatusService.InternetConnectionStatusEvent -= networkStatusService_InternetConnectionStatusEvent;
                _communication.EmsConnectionOpened -= communicationEmsConnectionOpened;
                _communication.EmsConnectionLost -= communicationEmsConnectionLost;
                _communication.ChartUploadStatusEvent -= communicationChartUploadStatusEvent;

                // For each table key, both weak change listeners are removed, covering row-level
                // and table-level save handlers.
                Tables.ForEach(t =>
                {
                    RemoveWeakEventListener(Tables[t.Key], OnChanged_SaveTableRow);
                    RemoveWeakEventListener(Tables[t.Key], OnChanged_SaveDataTable);
                });

                // Disposes every child controller. Entries that were never created are null and
                // are skipped.
                new Controller[] { _vitalController, _timesController, _ekgImportAttachmentController, _notepadController, _activityLogController, _signatureController, _patientInformationController, _otherPatientInfoController, _pmhxMedsAllergyController, _billingInformationController, _neuroController, _complaintHistoryController, _injuryAssessmentController, _drainsTubesController, _obstetricsController, _skinController, _patientChartLabsController, _dispatchChartController, _associatedPatientController, _refrecController, crewController, _fluidsController, _patientChartMedsIVController, _toolboxController, _quickActionController, _protocolController, _defaultCBEController, _documentViewController, _narrativeController, _nfirsController }.ForEach(c =>
                {
                    if (c != null) c.Dispose();
                });
            }
        }


        /// <summary>
        /// Manually updates the CAD information during a chart.
        /// </summary>
        public void UpdateCADCommand()
        {
            // TryEnter with no timeout returns at once; if another update holds the lock, this
            // call does nothing instead of waiting.
            bool gotLock = false;
            Monitor.TryEnter(updateCADLock, ref gotLock);
            // Proceeds only when the background checker has flagged newer stored CAD data than the
            // chart's last applied update.
            if (gotLock && ViewModel.UpdateAvailable)
            {
                try
                {
                    string dispId = Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.DISPID].ToSafeString();
                    TableRow cadRow = Tables[TableStringDeclarations.CAD_STOR_MAIN];
                    
                    // Returning here still runs the finally block, so the flag is cleared and the
                    // lock is released.
                    if (cadRow == null)
                    {
                        return;
                    }
                    // Nothing changes unless the user confirms; Cancel falls through to the
                    // finally block, which still clears UpdateAvailable.
                    var result = _messageBoxService.ShowOkCancel(StringDeclarations.Information,
                        "This will update the CAD chart.", CustomDialogIcon.Information);
                    if (result == CustomDialogResult.Ok)
                    {
                        // Builds the call details from the locally stored CAD row, scoped by the
                        // chart's SERVICE_ID, and applies them; UpdateCADChart reports success as
                        // any value of zero or more.
                        DispatchCallDetails dispatchCallDetails = _dispatchService.GetDispatchCallDetails(cadRow.ToDataRow(), Tables[TableStringDeclarations.PR_MAIN]["SERVICE_ID"].ToSafeString());
                        int success = UpdateCADChart(dispatchCallDetails);
                        if (success >= 0)
                        {
                            // After a successful apply, the stored CAD rows for this PRID are
                            // deleted. The in-memory CAD_STOR_MAIN entry is then reloaded from the
                            // database filtered by PRID, so the controller's copy matches what is
                            // stored.
                            ChartService.DeleteRow(TableStringDeclarations.CAD_STOR_MAIN, "PRID=" + ChartDetails.PRID);
                            Tables[TableStringDeclarations.CAD_STOR_MAIN] = ChartService.GetTableRow(TableStringDeclarations.CAD_STOR_MAIN, new Dictionary<string, object>
                            {
                                { ColumnStringDeclarations.PRID, ChartDetails.PRID }
                            });
                        }
                        else
                        {
                            // A negative result from UpdateCADChart is treated as failure and
                            // shown to the user; nothing is deleted.
                            _messageBoxService.ShowOk("Error with updating CAD",
                                "There was an error with the CAD update, please contact your local admin", CustomDialogIcon.Stop);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception is logged to file only, and the user sees a generic message.
                    Logger.LogManager.GetLogger(LogType.FileOnly).Error("An error occurred during the update", ex);
                    _messageBoxService.ShowOk("Update Error",
                        "An error occurred during the update.  Please check the error logs and contact your local administrator.", CustomDialogIcon.Stop);
                }
                finally
                {
                    // Cleared on every path (success, cancel, error or early return), so the
                    // command stays inactive until the next poll sets the flag again.
                    ViewModel.UpdateAvailable = false;
                    Monitor.Exit(updateCADLock);
                }
            }
        }

        /// <summary>
        /// Returns false rather than throwing when the view model has not been created yet.
        /// </summary>
        public bool GetChartLoadedStatus()
        {
            if (ViewModel == null)
            {
                return false;
            }
            return ViewModel.ChartLoaded;
        }

        /// <summary>
        /// Polls for CAD changes on a System.Threading.Timer and imports newer data into the owning
        /// ChartController. After each poll it updates the controller's UpdateAvailable flag.
        /// Nothing runs until StartTimer is called.
        /// </summary>
        private class AutomaticCADStatusChecker : IDisposable
        {
            private Timer _cadUpdateTimer;
            private readonly INetworkStatusService _networkStatusService;
            private readonly ChartController _chartController;
            private readonly Communications _communication;
            /// <summary>
            /// Guards CheckCADUpdate so timer ticks never overlap; a tick that fires while the
            /// previous one is still running is dropped.
            /// </summary>
            private readonly object timerLock = new object();
            private IMessageBoxService _messageBoxService;
            private readonly IGatewayController _gatewayController;

            /// <summary>
            /// Only stores its collaborators; it does not start polling.
            /// </summary>
            public AutomaticCADStatusChecker(ChartController chartController, INetworkStatusService networkStatusService, IMessageBoxService messageBoxService, Communications communication, IGatewayController gatewayController)
            {
                _networkStatusService = networkStatusService;
                _messageBoxService = messageBoxService;
                _chartController = chartController;
                _communication = communication;
                _gatewayController = gatewayController;
            }

            /// <summary>
            /// dueTime and period are in milliseconds, as System.Threading.Timer expects; the
            /// callback runs on a thread-pool thread.
            /// </summary>
            public void StartTimer(int dueTime, int period)
            {
                // A repeated call replaces the previous timer instead of adding a second one.
                if (_cadUpdateTimer != null)
                {
                    _cadUpdateTimer.Dispose();
                }

                _cadUpdateTimer = new Timer(CheckCADUpdate, null, dueTime, period);
            }

            /// <summary>
            /// Fetches the CAD status for the chart's dispatch id. It imports only when the
            /// received TS_MODIFIED is later than both the chart's LAST_CAD_UPDATE and the stored
            /// CAD row's TS_MODIFIED, then refreshes UpdateAvailable.
            /// </summary>
            private void CheckCADUpdate(object stateInfo)
            {
                bool gotLock = false;
                // A non-blocking attempt; if the lock is held the whole tick is skipped, including
                // the flag update.
                Monitor.TryEnter(timerLock, ref gotLock);
                if (gotLock)
                {
                    // These start at DateTime.MinValue and stay there when a value is missing or
                    // fails to parse, so an unknown date compares as earlier than any real one.
                    DateTime existingDate = DateTime.MinValue;
                    DateTime existingCADDate = DateTime.MinValue;
                    DateTime receivedUpDateTime = DateTime.MinValue;
                    try
                    {
                        // When there is no network, no request is made; the finally block still
                        // recomputes the flag from the MinValue dates, which yields false.
                        if (_networkStatusService.IsNetConnectionAvailable)
                        {
                            // The status query is keyed by the chart's DISPID. A null or empty
                            // result, or one without a TS_MODIFIED column, leads to no import.
                            DataTable table = _communication.GetCADUpdateStatus(_chartController.Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.DISPID].ToSafeString(), _chartController._connectionManager, _gatewayController);
                            if(table != null)
                            {
                                if (table.Rows.Count > 0)
                                {
                                    if (table.Columns.Contains("TS_MODIFIED"))
                                    {
                                        //We have a new CAD Update
                                        if (table.Rows[0]["TS_MODIFIED"] != null)
                                        {
                                            if (_chartController.Tables[TableStringDeclarations.PR_MAIN] != null)
                                            {
                                                // A missing or unparseable LAST_CAD_UPDATE leaves
                                                // existingDate at MinValue.
                                                DateTime.TryParse(_chartController.Tables["PR_MAIN"]["LAST_CAD_UPDATE"].ToSafeString(), out existingDate);


                                                // When the controller has no CAD_STOR_MAIN row, the
                                                // null-conditional chain passes null to TryParse,
                                                // leaving existingCADDate at MinValue.
                                                DateTime.TryParse(_chartController.GetTableRow(TableStringDeclarations.CAD_STOR_MAIN)?["TS_MODIFIED"].ToSafeString(), out existingCADDate);
                                                DateTime.TryParse(table.Rows[0]["TS_MODIFIED"].ToSafeString(), out receivedUpDateTime);



                                                // Example: LAST_CAD_UPDATE 10:00, stored CAD 10:05,
                                                // received 10:10 → import. If the stored CAD row
                                                // were already 10:10, the condition fails and
                                                // nothing is re-imported.
                                                if (existingDate < receivedUpDateTime && existingCADDate < receivedUpDateTime)
                                                {
                                                    ImportCADData(_chartController.Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.DISPID].ToSafeString());
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors are logged to file and never reach the timer thread, so polling
                        // continues on the next tick.
                        Logger.LogManager.GetLogger(LogType.FileOnly).Error("Checking for CAD Update failed", ex);
                    }
                    finally
                    {
                        // Skipped when the controller or its view model is null. Otherwise the
                        // flag is set even when the poll failed.
                        if (_chartController?.ViewModel?.UpdateAvailable != null)
                        {
                            // Uses the dates read before any import in this tick. For example,
                            // stored CAD 10:05 against LAST_CAD_UPDATE 10:00 sets the flag, which
                            // enables UpdateCADCommand.
                            _chartController.ViewModel.UpdateAvailable = existingCADDate > existingDate;
                        }
                        Monitor.Exit(timerLock);
                    }
                }
            }

            /// <summary>
            /// Fetches the latest CAD row for the chart's DISPID, converts it using the chart's
            /// SERVICE_ID, and inserts the details. Exceptions from the fetch or conversion
            /// propagate to the caller, while insert failures are logged here.
            /// </summary>
            public void ImportCADData(string dispID)
            {
                DataRow row = _communication.GetLatestCADRow(_chartController.Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.DISPID].ToSafeString(), _chartController._connectionManager, _gatewayController);
                DispatchCallDetails dispatchCallDetails = _chartController._dispatchService.GetDispatchCallDetails(row, _chartController.Tables[TableStringDeclarations.PR_MAIN]["SERVICE_ID"].ToSafeString());
                // When no call details can be built, nothing is inserted.
                if (dispatchCallDetails != null)
                {
                    try
                    {
                        _chartController.InsertCADDetails(dispatchCallDetails);
                    }
                    catch (Exception ex)
                    {
                        Logger.LogManager.GetLogger(LogType.FileOnly).Error("Pulling CAD Update failed", ex);
                    }
                }
            }
            /// <summary>
            /// Stops future ticks and clears the timer; a callback already running when this is
            /// called is not waited for.
            /// </summary>
            public void Dispose()
            {
                if (_cadUpdateTimer != null)
                {
                    _cadUpdateTimer.Dispose();
                }

                _cadUpdateTimer = null;

            }
        }

        /// <summary>
        /// Re-runs the close-chart command only while the close-chart view is the one shown; on any
        /// other view this does nothing.
        /// </summary>
        private void RefreshCloseChart(object sender)
        {
            if (ViewModel.CurrentView == ViewModel.CloseChartView)
            {
                ShowCloseChartViewCommandExecute(sender);
            }
        }
        public StateGateController SynchronizableAction { get; set; }

        /// <summary>
        /// A static HashSet of table names, shared by all instances, giving fast membership checks
        /// by table name.
        /// </summary>
        private static readonly HashSet<string> SaveDataTableSet = new HashSet<string> {
            TableStringDeclarations.PR_CMS_CODING,
            TableStringDeclarations.PR_CMS_TRANSPORT_REASON,
            TableStringDeclarations.PR_CMS_AMB_CONDITION_IND,
            TableStringDeclarations.PR_DRUGALC_INDICATORS,
            TableStringDeclarations.PR_DRUGALC_INDICATORS_NEGATIVE,
            TableStringDeclarations.PR_PT_ACTIVITY,
            TableStringDeclarations.PR_CARDIAC_WHO_WITNESSED,
            TableStringDeclarations.PR_CARDIAC_CPR_BY,
            TableStringDeclarations.PR_CARDIAC_CPRTYPE,
            TableStringDeclarations.PR_RESUSCITATION,
            TableStringDeclarations.PR_CARDIAC_AEDUSE_WHO,
            TableStringDeclarations.PR_CARDIAC_CIRC_RETURN,
            TableStringDeclarations.PR_CARDIAC_RHYTHM,
            TableStringDeclarations.PR_MVI_VEHIMPACT,
            TableStringDeclarations.PR_MVI_AIRBAG ,
            TableStringDeclarations.PR_INJURY_MECH,
            TableStringDeclarations.PR_MVI_SAFETY,
            TableStringDeclarations.PR_INJURY_TRAUMA_CRITERIA,
            TableStringDeclarations.PR_MVI_IMPACT,
            TableStringDeclarations.PR_MVI_IMPACT_NEGATIVE,
            TableStringDeclarations.PR_OTHER_EMS,
            TableStringDeclarations.PR_OTHER_AGENCIES,
            TableStringDeclarations.PR_DISASTER,
            TableStringDeclarations.PR_FACTORS,
            TableStringDeclarations.PR_PTMOVED_VIA,
            TableStringDeclarations.PR_PTMOVED_FROM,
            TableStringDeclarations.PR_PT_POSITION,
            TableStringDeclarations.PR_TRANSPORT_ASSESS,
            TableStringDeclarations.PR_PAPERWORK,
            TableStringDeclarations.PR_EXPOSURE_EQUIPMENT,
            TableStringDeclarations.PR_EXPOSURE_FLUIDTYPE,
            TableStringDeclarations.PR_EXPOSURE_CREW,
            TableStringDeclarations.PR_ASSESS_SELECT_NEGATIVE,
            TableStringDeclarations.PR_ASSESSNEURO_SELECT_NEGATIVE,
            TableStringDeclarations.PR_GCS_QUALIFIER,
            TableStringDeclarations.PR_IMPRESSION,
            TableStringDeclarations.PR_INJURY_SYSTEM,
            TableStringDeclarations.PR_INJURY_SYMPTOMS,
            TableStringDeclarations.PR_AIRWAY_ASSESS,
            TableStringDeclarations.PR_RESP_ASSESS,
            TableStringDeclarations.PR_CV_ASSESS,
            TableStringDeclarations.PR_PAYMENT};
    }
}
