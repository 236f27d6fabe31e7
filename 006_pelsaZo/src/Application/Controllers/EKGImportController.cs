/*
 * Runs a three-step EKG import for one chart: choose a case, choose its events, then choose its
 * reports. The constructor binds each dialog's commands, and ShowAsMainWindow must run before any
 * of them, because every step reads the cases, events, reports and selected case kept on
 * _chartViewModel. ShowAsMainWindow sets the encoded credential string on EKGMonitorImport.Current
 * before asking it for cases. Each Import command closes its dialog, fetches the next layer for
 * the selected case and opens the next dialog. Selected events become PR_VITALS rows, and
 * PR_PROCEDURES rows when they carry procedure data. Selected reports and the case's EKG binary
 * become PR_BLOB rows, after which ImportComplete is signalled.
 */
using System;
using System.Collections.Generic;
using System.IO;

using pelsaZo.Data;
using pelsaZo.Domain;
using pelsaZo.Application.ViewModels;
using pelsaZo.Framework;
using pelsaZo.Framework.Services.Interfaces;
using pelsaZo.Data.Repositories;
using System.Windows.Media;
using pelsaZo.Application.Services.Interfaces;
using System.Linq;

namespace pelsaZo.Application.Controllers
{
    public class EKGImportController : Controller
    {
        private pelsaZo.Application.ViewModels.EkgCasesViewModel _ekgCaseViewModel;
        private pelsaZo.Application.ViewModels.EkgEventViewModel _ekgEventViewModel;
        private pelsaZo.Application.ViewModels.EkgReportsViewModel _ekgReportViewModel;
        private IMessageBoxService _messageBoxService;
        private IActivityLogService _activityLogService;
        /// <summary>
        /// Supplies the PRID shown in every window title and stamped on every saved vitals,
        /// procedure and blob row.
        /// </summary>
        private pelsaZo.Domain.ChartDetails _chartDetails;
        private AuditController _audit;
        /// <summary>
        /// Assigned only in ShowAsMainWindow. It holds the wrapper's own case, event and report
        /// objects and the selected case, so later steps can hand the wrapper the exact case object
        /// it returned.
        /// </summary>
        private ChartViewModel _chartViewModel;
        /// <summary>
        /// SaveProcedureVitals checks these procedure columns; the procedure row is saved only when
        /// at least one of them has a non-empty value.
        /// </summary>
        private string[] columns = new string[] { "PROCEDURE", "FIELD1", "FIELD2", "FIELD3", "FIELD4", "FIELD5", "FIELD6", "FIELD7", "FIELD8" };
        /// <summary>
        /// Rebuilt from a fresh table row for each event or blob saved, so each field holds only
        /// the last row built.
        /// </summary>
        TableRow _procedure;
        TableRow _prvital;
        TableRow _prBlob;
        /// <summary>
        /// Loaded only when at least one report is selected; its EKG_ATTACH_CAT value becomes
        /// CAT_ID on the blob rows.
        /// </summary>
        TableRow _serviceMDTConfig;


        /// <summary>
        /// Stores the view models and services, then binds the dialog commands. Those commands
        /// depend on _chartViewModel, which is still null until ShowAsMainWindow is called.
        /// </summary>
        public EKGImportController(EkgCasesViewModel ekgCaseViewModel, EkgEventViewModel ekgEventViewModel, EkgReportsViewModel ekgReportViewModel, IMessageBoxService messageBoxService, IActivityLogService activityLogService, ChartDetails chartDetails, AuditController audit)
        {
            _ekgCaseViewModel = ekgCaseViewModel;
            _ekgEventViewModel = ekgEventViewModel;
            _ekgReportViewModel = ekgReportViewModel;
            _messageBoxService = messageBoxService;
            _activityLogService = activityLogService;
            _chartDetails = chartDetails;
            _audit = audit;
            // Giving the audit controller this chart lets the later AddChartAuditLog calls record
            // entries against it.
            _audit.ChartDetails = chartDetails;
            AttachModel();
        }

        private void AttachModel()
        {
            _ekgCaseViewModel.DisplayTitle = "EKG Cases";
            _ekgCaseViewModel.WindowHeaderTitle = string.Format("Select Case - PRID #{0}", _chartDetails.PRID);
            // The case Import button is enabled only while the filtered case list holds at least
            // one case.
            _ekgCaseViewModel.Import = new RelayCommand<object>((o) =>
            {
                 EkgCaseImportCommand();
            }, (o) =>
            {
                return CanEkgCaseImportCommand();
            });
            _ekgCaseViewModel.Cancel = new RelayCommand<object>((o) =>
            {
                EkgCaseCloseCommand();
            });

            _ekgEventViewModel.DisplayTitle = "EKG Events";
            _ekgEventViewModel.WindowHeaderTitle = string.Format("Events to Import - PRID #{0}", _chartDetails.PRID);
            _ekgEventViewModel.Import = new RelayCommand<object>((o) =>
            {
                EkgEventImportCommand();
            }, (o) =>
            {
                return CanEkgEventImportCommand();
            });
            _ekgEventViewModel.Cancel = new RelayCommand<object>((o) =>
            {
                EkgEventCloseCommand();
            });
            _ekgEventViewModel.OnSelectAll = new RelayCommand<object>((o) =>
            {
                EkgEventImport_OnSelectAll();
            });

            // The filter toggle rebuilds the visible list from _chartViewModel.EkgCases, so it
            // only works after ShowAsMainWindow has filled that list.
            _ekgCaseViewModel.OnFilterImportedEKG = new RelayCommand<object>((o) =>
            {
                EkgCaseOnFilterImportedEKGCommand();
            });

            _ekgEventViewModel.IsSelectedAll = false;

            _ekgReportViewModel.DisplayTitle = "EKG Reports";
            _ekgReportViewModel.WindowHeaderTitle = string.Format("Reports to Import - PRID #{0}", _chartDetails.PRID);
            _ekgReportViewModel.Import = new RelayCommand<object>((o) =>
            {
                EkgReportImportCommand();
            }, (o) =>
            {
                return CanEkgReportImportCommand();
            });
            _ekgReportViewModel.Cancel = new RelayCommand<object>((o) =>
            {
                EkgReportCloseCommand();
            });

            // The copy control and the imported-case filter are shown only when EkgImportType is 1
            // or 2.
            _ekgCaseViewModel.IsZollCopyVisible = OptiMobileContext.Current.EkgImportType == 2 ||
           OptiMobileContext.Current.EkgImportType == 1;
            _ekgCaseViewModel.ImportEKGFilterVisibility= OptiMobileContext.Current.EkgImportType == 2 || OptiMobileContext.Current.EkgImportType == 1;
 
            // Already-imported cases are hidden by default, and the first filter pass in
            // ShowAsMainWindow uses this setting.
            _ekgCaseViewModel.HideAlreadyImportedEKG = true;
        }
        /// <summary>
        /// Joins UserId with Token when IsOktaEnabled is set, otherwise with Password, using a
        /// colon, and Base64-encodes the UTF-8 bytes. For example, "ab:cd" becomes "YWI6Y2Q=".
        /// Returns an empty string when there are no user credentials.
        /// </summary>
        private string GetEncodedString()
        {
            string basicEncodedString = string.Empty;
            var userCredentials = meldaRel.Communications.UserCredentials;
            if (userCredentials != null)
            {
                string userNamePasswordString = "";
                if (userCredentials.IsOktaEnabled)
                {
                    userNamePasswordString = $"{userCredentials.UserId}:{userCredentials.Token}";
                }
                else
                {
                    userNamePasswordString = $"{userCredentials.UserId}:{userCredentials.Password}";
                }
                
                basicEncodedString = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(userNamePasswordString));
            }
            return basicEncodedString;
        }
        /// <summary>
        /// Converts each case from the wrapper into an EkgCaseModel on chartModel.EkgCases, which
        /// is the unfiltered master list. The raw cases stay in EKGInterfaceCases so they can be
        /// looked up later. It then fills the visible list through the filter and opens the case
        /// dialog over the chart view.
        /// </summary>
        internal void ShowAsMainWindow(ChartViewModel chartModel)
        {
            this._chartViewModel = chartModel;
            // A fresh list each time, so reopening the import does not stack cases from an earlier
            // call.
            chartModel.EkgCases = new List<pelsaZo.Domain.EkgCaseModel>();
            // The encoded credential string is set on the wrapper before any wrapper call is made.
            pelsaZo.Wrappers.EKGMonitorImport.Current.CurrentEncodedString = this.GetEncodedString();
            //get all cases
            this._chartViewModel.EKGInterfaceCases = pelsaZo.Wrappers.EKGMonitorImport.Current.GetCases();

            if (this._chartViewModel.EKGInterfaceCases != null)
            {
                this._chartViewModel.EKGInterfaceCases.ForEach(c =>
                {
                    chartModel.EkgCases.Add(new EkgCaseModel()
                    {
                        PowerOnTime = c.PowerOnTime,
                        DeviceType = c.DeviceType,
                        CaseId = c.CaseID,
                        PatientRecordId = c.PatientRecordID,
                        IncidentId = c.IncidentID,
                        LastName = c.LastName,
                        FirstName = c.FirstName,
                        PRID = c.PRID,
                    });
                });
            }

            // The collection has to exist before the filter runs, because the filter begins by
            // clearing it.
            _ekgCaseViewModel.EkgCases = new System.Collections.ObjectModel.ObservableCollection<EkgCaseModel>();
            EkgCaseOnFilterImportedEKGCommand();

            _ekgCaseViewModel.ShowDialog(_chartViewModel.View);
        }


        private bool CanEkgCaseImportCommand()
        {
            return _ekgCaseViewModel.EkgCases != null && _ekgCaseViewModel.EkgCases.Count > 0;
        }

        /// <summary>
        /// Maps the selected case model back to the wrapper's case by CaseID, taking the first
        /// match, and fetches that case's events. Each event becomes an EkgEventModel. The case
        /// dialog is then closed and the event dialog opened. With nothing selected, only a message
        /// is shown and the case dialog stays open.
        /// </summary>
        private void EkgCaseImportCommand()
        {
            if (_ekgCaseViewModel.SelectedCase != null)
            {
                _chartViewModel.SelectedEKGInterfaceCase = this._chartViewModel.EKGInterfaceCases.FirstOrDefault(c => c.CaseID == _ekgCaseViewModel.SelectedCase.CaseId);
                _chartViewModel.EKGInterfaceEvents = pelsaZo.Wrappers.EKGMonitorImport.Current.GetEvents(_chartViewModel.SelectedEKGInterfaceCase);
                _ekgEventViewModel.EkgEvents = new System.Collections.ObjectModel.ObservableCollection<EkgEventModel>();
                if (_chartViewModel.EKGInterfaceEvents != null)
                {
                    _chartViewModel.EKGInterfaceEvents.ForEach(e =>
                    {
                        // BP is "bps/bpd" unless both parts are empty. For example, bps "120" with
                        // an empty bpd gives "120/". The preselection comes from e.selected, and
                        // every event is marked ISEKGIMPORT 1.
                        _ekgEventViewModel.EkgEvents.Add(new EkgEventModel()
                        {
                            Attempts = e.attempts,
                            BPD = e.bpd,
                            BPM=e.bpm,
                            BPS = e.bps,
                            BP = (string.IsNullOrEmpty(e.bps) && string.IsNullOrEmpty(e.bpd)) ? string.Empty : e.bps + "/" + e.bpd,
                            Comments = e.comment,
                            DT = e.dt,
                            ETCO2 = e.etco2,
                            Field1 = e.field1,
                            Field2 = e.field2,
                            Field3 = e.field3,
                            Field4 = e.field4,
                            Field5 = e.field5,
                            Field6 = e.field6,
                            Field7 = e.field7,
                            Field8 = e.field8,
                            HR = e.hr,
                            ISEKGIMPORT = 1,
                            Procedure = e.procedure,
                            Resp = e.resp,
                            Sao2 = e.sao2,
                            IsImportSelected = e.selected,
                            SPCO = e.spco,
                            SPMET = e.spmet,
                            Success = e.success,
                            Temp = e.temp,
                            TempDegree = e.tempDegree,
                            TempMethod = e.tempMethod,
                            VsBpSource = e.vs_bp_source
                        });
                    });
                }
                // With no events the grid is hidden, but the dialog still opens so the user can go
                // on to reports.
                _ekgEventViewModel.IsEkgEventGridVisible = _ekgEventViewModel.EkgEvents.Count > 0;
                _ekgCaseViewModel.Close();
                _ekgEventViewModel.ShowDialog(_chartViewModel.View);
            }
            else
            {
                _messageBoxService.ShowOk(StringDeclarations.Information, "Please select one case to proceed.", CustomDialogIcon.Information);
                return;
            }
        }

        private void EkgCaseCloseCommand()
        {
            _ekgCaseViewModel.Close();
        }
        /// <summary>
        /// When HideAlreadyImportedEKG is set, only cases with an empty PRID are kept. For example,
        /// cases with PRID "" and "55" leave just the first. When it is cleared, every case is
        /// shown.
        /// </summary>
        private void EkgCaseOnFilterImportedEKGCommand()
        {
            _ekgCaseViewModel.EkgCases.Clear();
            if (_ekgCaseViewModel.HideAlreadyImportedEKG)
            {
                _ekgCaseViewModel.EkgCases.AddRange(_chartViewModel.EkgCases.Where(ekg => string.IsNullOrEmpty(ekg.PRID)));
            }
            else
            {
                _ekgCaseViewModel.EkgCases.AddRange(_chartViewModel.EkgCases);
            }
        }
        /// <summary>
        /// Only needs the collection to exist. Import therefore also works with nothing selected:
        /// it then saves no events and moves on to the reports.
        /// </summary>
        private bool CanEkgEventImportCommand()
        {
            return _ekgEventViewModel.EkgEvents != null;
        }

        /// <summary>
        /// Saves each selected event through SaveProcedureVitals, one after another. It then
        /// fetches the reports for the same selected case, converting each image to JPEG bytes.
        /// Finally it closes the event dialog and opens the report dialog.
        /// </summary>
        private void EkgEventImportCommand()
        {
            if (_ekgEventViewModel != null)
            {
                if (_ekgEventViewModel.EkgEvents.Where(e => e.IsImportSelected).Count() > 0)
                {
                    _ekgEventViewModel.EkgEvents.Where(e => e.IsImportSelected).ForEach(e =>
                    {
                        SaveProcedureVitals(e);
                    });
                }
            }
            _chartViewModel.EKGInterfaceReports = pelsaZo.Wrappers.EKGMonitorImport.Current.GetReports(_chartViewModel.SelectedEKGInterfaceCase);
            _ekgReportViewModel.EkgReports = new System.Collections.ObjectModel.ObservableCollection<EkgReportModel>();
            if (_chartViewModel.EKGInterfaceReports != null)
            {
                _chartViewModel.EKGInterfaceReports.ForEach(r =>
                {
                    // ImageBitMap keeps the original image for display, and Image holds the JPEG
                    // bytes that later become the blob CONTENTS.
                    _ekgReportViewModel.EkgReports.Add(new EkgReportModel()
                    {
                        FileName = r.FileName,
                        ImageBitMap = r.Image,
                        Image = ConvertBitmapToJpegArray(r.Image),
                        IsSelected = r.Selected,
                        DisplayName = r.DisplayName,
                        ReportId = r.Id
                    });
                });
            }
            // The grid is hidden when there are no reports, but the dialog still opens, so the
            // binary import and ImportComplete still happen through its Import command.
            _ekgReportViewModel.IsEkgReportGridVisible = _ekgReportViewModel.EkgReports.Count > 0;
            _ekgEventViewModel.Close();
            _ekgReportViewModel.ShowDialog(_chartViewModel.View);
        }
        /// <summary>
        /// Copies the current IsSelectedAll value onto the IsImportSelected flag of every event.
        /// </summary>
        private void EkgEventImport_OnSelectAll()
        {
            if (_ekgEventViewModel != null && _ekgEventViewModel.EkgEvents != null)
            {
                _ekgEventViewModel.EkgEvents.ForEach(c => c.IsImportSelected = _ekgEventViewModel.IsSelectedAll);
            }
        }

        /// <summary>
        /// Draws the image into a new Bitmap of the same width and height, encodes it as JPEG into
        /// a memory stream and returns the stream's bytes.
        /// </summary>
        private byte[] ConvertBitmapToJpegArray(System.Drawing.Image originalBMP)
        {
            System.Drawing.Bitmap originalBMP2 = new System.Drawing.Bitmap(originalBMP, originalBMP.Width, originalBMP.Height);
            MemoryStream ms = new MemoryStream();
            originalBMP2.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);
            return ms.ToArray();
        }

        /// <summary>
        /// Builds new PR_VITALS and PR_PROCEDURES rows from one event and sets the vitals columns
        /// the event does not supply to null. The vitals row is saved first. The id read back from
        /// it is written to EVENTID and saved again, and that same id then links the procedure row
        /// to these vitals.
        /// </summary>
        private void SaveProcedureVitals(EkgEventModel e)
        {
            _procedure = _activityLogService.GetTableRow(TableStringDeclarations.PR_PROCEDURES, true);
            _prvital = _activityLogService.GetTableRow(TableStringDeclarations.PR_VITALS, true);
            _prvital["PRID"] = _chartDetails.PRID;
            _prvital["ISEKGIMPORT"] = 1;
            _prvital["VS_BPD"] = e.BPD;
            _prvital["VS_BPS"] = e.BPS;
            _prvital["VS_COMMENT"] = e.Comments;
            _prvital["VS_ETCO2"] = e.ETCO2;
            _prvital["VS_HR"] = e.HR;
            _prvital["VS_RESP"] = e.Resp;
            _prvital["VS_SAO2"] = e.Sao2;
            _prvital["VS_SPCO"] = e.SPCO;
            _prvital["VS_SPMET"] = e.SPMET;
            _prvital["VS_TEMP"] = e.Temp;
            _prvital["VS_TEMP_DEGREES"] = e.TempDegree;
            _prvital["VS_TEMP_METHOD"] = e.TempMethod;
            _prvital["DT"] = e.DT;
            _prvital["VS_ACTION"] = e.Procedure;
            // Both rows record the logged-in user: ASSESSED_BY here and ID on the procedure row.
            _prvital["ASSESSED_BY"] = OptiMobileContext.Current.CurrentUser.UserId;
            _prvital["APGARTOTAL"] = null;
            _prvital["VS_GLU"] = null;
            _prvital["VS_LEVELCON"] = null;
            _prvital["VS_TRAUMA_SCORE"] = null;
            _prvital["VS_STROKESCALE"] = null;
            _prvital["VS_THROM"] = null;
            _prvital["DEVICE"] = null;
            _prvital["VS_PEDTRAUMA_SCORE"] = null;
            _prvital["APGAR"] = null;
            _prvital["WAVEFORM_ID"] = null;
            _prvital["OTHERPAIN"] = null;
            _prvital["VS_PULSE_RHY"] = null;
            _prvital["GCSQUAL"] = null;
            _prvital["VS_RESP_EFFORT"] = null;
            _prvital["OPT2"] = null;
            _prvital["OPT1"] = null;
            _prvital["PROTOCOL"] = null;
            _prvital["PAIN"] = null;
            _prvital["RHY_ID"] = null;
            _prvital["RHY_CODED"] = null;
            _prvital["GCS_V"] = null;
            _prvital["GCS_M"] = null;
            _prvital["GCS_E"] = null;
            _prvital["VS_RHY"] = null;
            // BP_METHOD and MAP come from the event's blood-pressure source and its BPM value.
            _prvital["BP_METHOD"] = e.VsBpSource;
            _prvital["MAP"] = e.BPM;

            _procedure["COMMENTS"] = null;
            _procedure["CONSULT_EVENTID"] = null;
            _procedure["NON_CHART_AGE_MONTHS"] = null;
            _procedure["RESPONSE"] = null;
            _procedure["DT"] = e.DT;
            _procedure["ID"] = OptiMobileContext.Current.CurrentUser.UserId;
            _procedure["PRID"] = _chartDetails.PRID;
            _procedure["PROCEDURE"] = e.Procedure;
            _procedure["FIELD1"] = e.Field1;
            _procedure["FIELD2"] = e.Field2;
            _procedure["FIELD3"] = e.Field3;
            _procedure["FIELD4"] = e.Field4;
            _procedure["FIELD5"] = e.Field5;
            _procedure["FIELD6"] = e.Field6;
            _procedure["FIELD7"] = e.Field7;
            _procedure["FIELD8"] = e.Field8;
            _procedure["S"] = e.Success;
            // Every imported procedure row gets SEQ 1.
            _procedure["SEQ"] = 1;
            _procedure["U"] = e.Attempts;
            // The id read from the row right after this save becomes the EVENTID that links the
            // vitals row and the procedure row.
            _activityLogService.SaveTable(_prvital, TableStringDeclarations.PR_VITALS, ColumnStringDeclarations.SQL_PR_VITALS_ID, ColumnStringDeclarations.SQL_PR_VITALS_ID);
            decimal evenetId = _prvital[ColumnStringDeclarations.SQL_PR_VITALS_ID].GetDecimal();
            _prvital[ColumnStringDeclarations.EVENTID] = evenetId;
            // A second save of the same row, this time with null as the last argument, stores the
            // EVENTID that was just set.
            _activityLogService.SaveTable(_prvital, TableStringDeclarations.PR_VITALS, ColumnStringDeclarations.SQL_PR_VITALS_ID, null);
            // Counts the PROCEDURE and FIELD1–FIELD8 columns whose string form is non-empty. If
            // only PROCEDURE is set, the count is 1 and the row is saved. If all are empty, only
            // the vitals row exists for this event.
            var columnWithValueCount = columns.Where(c => !string.IsNullOrEmpty((_procedure[c]).ToSafeString())).Count();
            if (columnWithValueCount > 0)
            {
                _procedure[ColumnStringDeclarations.EVENTID] = evenetId;
                _activityLogService.SaveTable(_procedure, TableStringDeclarations.PR_PROCEDURES, ColumnStringDeclarations.SQL_PR_PROCEDURES_ID, ColumnStringDeclarations.SQL_PR_PROCEDURES_ID);
            }
        }
        private void EkgEventCloseCommand()
        {
            _ekgEventViewModel.Close();
        }

        private bool CanEkgReportImportCommand()
        {
            return _ekgReportViewModel.EkgReports != null;
        }

        /// <summary>
        /// Saves each selected report as a PR_BLOB row and writes one audit entry with the count.
        /// It then saves the case's EKG binary as a further blob if the wrapper returns one,
        /// signals ImportComplete for the case and closes the dialog. The binary and completion
        /// steps run even when no report is selected.
        /// </summary>
        private void EkgReportImportCommand()
        {
            // COALESCE turns an empty PR_BLOB table into 0, so the first ID assigned is 1.
            string maxIdQuery = "select COALESCE(max(id),0) from PR_BLOB";
            if (_ekgReportViewModel.EkgReports != null)
            {
                if (_ekgReportViewModel.EkgReports.Where(r => r.IsSelected).Count() > 0)
                {
                    _serviceMDTConfig = _activityLogService.GetTableRow("SERVICE_MDT_CONFIG", false);
                    // Counted before the loop for the audit text. For example, 3 selected reports
                    // log "User imported Total 3 EKG report attachments on chart".
                    int selectedCountInUI = _ekgReportViewModel.EkgReports.Where(r => r.IsSelected).Count();

                    _ekgReportViewModel.EkgReports.Where(r => r.IsSelected).ForEach(r =>
                    {
                        _prBlob = _activityLogService.GetTableRow("PR_BLOB", true);
                        _prBlob["NAME"] = r.FileName;
                        _prBlob["CONTENTS"] = r.Image;
                        // The maximum is queried again for each row, and each row is saved before
                        // the next query. With a current maximum of 41, this row gets 42 and the
                        // next one 43.
                        _prBlob["ID"] = _activityLogService.GetMaxID(maxIdQuery) + 1;
                        _prBlob["PRID"] = _chartDetails.PRID;
                        _prBlob["UPLOADED_BY"] = OptiMobileContext.Current.CurrentUser.UserId;
                        _prBlob["UPLOADED_DT"] = DateTime.Now;
                        _prBlob["FILE_SIZE"] = r.Image.Length;
                        _prBlob["DEFINE_LEVEL"] = "S";
                        _prBlob["CAT_ID"] = _serviceMDTConfig != null ? _serviceMDTConfig["EKG_ATTACH_CAT"] : null;
                        _prBlob["ISEKGIMPORT"] = 1;
                        _prBlob["DELETED"] = 0;

                        // SOURCE_IMAGE_ID links the blob to the wrapper's report id; the EKG
                        // binary row below does not set it.
                        _prBlob["SOURCE_IMAGE_ID"] = r.ReportId;
                        _activityLogService.SaveTable(_prBlob, TableStringDeclarations.PR_BLOB, "SQL_PR_BLOB_ID", null);
                    });
                    _audit.AddChartAuditLog($"User imported Total {selectedCountInUI} EKG report attachments on chart");
                }
            }
            lorvaNix.EKGBinary ekgBinary = pelsaZo.Wrappers.EKGMonitorImport.Current.GetEKGBinary(_chartViewModel.SelectedEKGInterfaceCase);
            if (ekgBinary != null)
            {

                _prBlob = _activityLogService.GetTableRow("PR_BLOB", true);
                _prBlob["NAME"] = ekgBinary.FileName;
                _prBlob["CONTENTS"] = ekgBinary.Contents;
                _prBlob["ID"] = _activityLogService.GetMaxID(maxIdQuery) + 1;
                _prBlob["PRID"] = _chartDetails.PRID;
                _prBlob["UPLOADED_BY"] = OptiMobileContext.Current.CurrentUser.UserId;
                _prBlob["UPLOADED_DT"] = DateTime.Now;
                _prBlob["FILE_SIZE"] = ekgBinary.Contents.Length;
                _prBlob["DEFINE_LEVEL"] = "S";
                // Uses the config row loaded in the report loop, or null when it is not set.
                _prBlob["CAT_ID"] = _serviceMDTConfig != null ? _serviceMDTConfig["EKG_ATTACH_CAT"] : null;
                _prBlob["ISEKGIMPORT"] = 1;
                _prBlob["DELETED"] = 0;
                _activityLogService.SaveTable(_prBlob, TableStringDeclarations.PR_BLOB, "SQL_PR_BLOB_ID", null);
                _audit.AddChartAuditLog("User imported EKGBinary Attachment on chart");
            }
            // The null-conditional means ImportComplete is skipped if no wrapper instance is
            // present at this point.
            pelsaZo.Wrappers.EKGMonitorImport.Current?.ImportComplete(_chartViewModel.SelectedEKGInterfaceCase);
            _ekgReportViewModel.Close();
        }

        private void EkgReportCloseCommand()
        {
            _ekgReportViewModel.Close();
        }
    }
}
