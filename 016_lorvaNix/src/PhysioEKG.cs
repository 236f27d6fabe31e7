/*
 * Connects to a LIFENET device link and case database through COM objects, and turns the cases
 * found there into the program's own case, event, report, image and binary objects. A shared,
 * lazily logged-in case connection serves every lookup, while a communication object, an import
 * queue and an optional sync control raise callbacks that this class turns into download and
 * processing events for its subscribers. Event and report import options are read from tables in
 * the options DataSet passed to the constructor. After an import, the temporary report folder and
 * the imported cases in the database are deleted.
 */
using System;
using System.Collections.Generic;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using CASECONNECTORLib;
using System.Runtime.InteropServices;
using System.Data;
using System.IO;
using System.Threading;
using log4net;
using System.Reflection;
using Extensions = evteZa.Windows.Common.Extensions;
using pelsaZo.Common.Compression;
using evteZa.Windows.Common;
using System.Timers;
using System.Drawing;


namespace lorvaNix
{
    /// <summary>
    /// Implements Iekg for LIFENET-sourced cases. comBegin (run by the constructor or init) must
    /// run before any download or processing event can fire. Case, event and report reads go
    /// through the static CaseView connection.
    /// </summary>
    public class PhysioEKG : Iekg
    {

        /// <summary>
        /// Each interface event is implemented explicitly and forwards add and remove to an
        /// internal event of the same name, so the handlers are invoked only from inside this
        /// class.
        /// </summary>
        internal event Iekg.importFoundEventHandler importFound;
        event Iekg.importFoundEventHandler Iekg.importFound
        {
            add { importFound += value; }
            remove { importFound -= value; }
        }

        internal event Iekg.caseDownloadEventHandler caseDownload;
        event Iekg.caseDownloadEventHandler Iekg.caseDownload
        {
            add { caseDownload += value; }
            remove { caseDownload -= value; }
        }
        internal event Iekg.caseDownloadCompleteEventHandler caseDownloadComplete;
        event Iekg.caseDownloadCompleteEventHandler Iekg.caseDownloadComplete
        {
            add { caseDownloadComplete += value; }
            remove { caseDownloadComplete -= value; }
        }
        internal event Iekg.caseDownloadProgressEventHandler caseDownloadProgress;
        event Iekg.caseDownloadProgressEventHandler Iekg.caseDownloadProgress
        {
            add { caseDownloadProgress += value; }
            remove { caseDownloadProgress -= value; }
        }

        internal event Iekg.caseProcessingEventHandler caseProcessing;
        event Iekg.caseProcessingEventHandler Iekg.caseProcessing
        {
            add { caseProcessing += value; }
            remove { caseProcessing -= value; }
        }
        internal event Iekg.caseProcessingCompleteEventHandler caseProcessingComplete;
        event Iekg.caseProcessingCompleteEventHandler Iekg.caseProcessingComplete
        {
            add { caseProcessingComplete += value; }
            remove { caseProcessingComplete -= value; }
        }
        internal event Iekg.caseProcessingProgressEventHandler caseProcessingProgress;
        event Iekg.caseProcessingProgressEventHandler Iekg.caseProcessingProgress
        {
            add { caseProcessingProgress += value; }
            remove { caseProcessingProgress -= value; }
        }

        internal event Iekg.needToSelectEventHandler needToSelect;
        event Iekg.needToSelectEventHandler Iekg.needToSelect
        {
            add { needToSelect += value; }
            remove { needToSelect -= value; }
        }

        /// <summary>
        /// Database name passed to Login whenever CaseView creates a new connection; change it
        /// before the first connection is made, or call getNewCase afterwards.
        /// </summary>
        public static string PhysioDbName = "Demo";

        public enum LifeNetEnum_TwelveLeadType
        {
            twelveLeadType_Standard = 0,
            twelveLeadType_Cabrera = 1
        }

        public enum LifeNetEnum_TwelveLeadFormat
        {
            twelveLead_3Channel = 0,
            twelveLead_4Channel = 1,
            twelveLead_12Channel = 2,
            twelveLead_MeasMatrix = 3
        }

        public enum LifeNetEnum_TwelveLeadSpeed
        {
            twelveLeadSpeed_25mm = 0,
            twelveLeadSpeed_50mm = 1
        }

        /// <summary>
        /// getReportImage casts the device report type straight to this enum, so these numbers have
        /// to line up with the device library's report type values (Continuous 11, Summary 12,
        /// TrendData 16).
        /// </summary>
        public enum LifeNetEnum_ReportType
        {

            None = 0,
            Defib = 1,
            Pacer = 2,
            SAS = 3,
            CPSS = 4,
            Alarm = 5,
            TwelveLead = 6,
            PrinterEvent = 7,
            OperatorEvent = 8,
            FirstWaveform = 9,
            AbstractLog = 10,
            Continuous = 11,
            Summary = 12,
            TestLog = 13,
            SpecialContin = 14,
            AnalysisStopped = 15,
            TrendData = 16

        }//catches all physio Control Reports.

        public enum LifeNetEnum_GridShade
        {

            NoGrid = 0,
            Light = 1,
            Medium = 2,
            Dark = 3

        }//LifeNetEnum_GridShade

        /// <summary>
        /// getReportImage casts these values by number to the device library's PrintMode; it uses
        /// FirstPageSummary for the first page and NextPageSummary for each page after it.
        /// </summary>
        public enum LifeNetEnum_PrintMode
        {

            CurrentPage = 0,
            FirstPageContinuous = 1,
            NextPageContinuous = 2,
            FirstPageSummary = 3,
            NextPageSummary = 4

        }//LifeNetEnum_PrintMode

        /// <summary>
        /// Boxed bool shared by every instance; the CaseView getter tests it together with
        /// _caseView, so either being false or null forces a new login.
        /// </summary>
        static object _caseViewInitialized = false;
        static CaseConnection _caseView = null;
        /// <summary>
        /// Lazily launches the licensed case connector, logs in to PhysioDbName and caches the
        /// connection in static fields, so all instances share one connection and whichever case it
        /// last found.
        /// </summary>
        public static CaseConnection CaseView
        {
            get
            {
                if (_caseViewInitialized is false || _caseView is null)
                {
                    LIFENETLICOBJLAUNCHERLib.LNLauncher launcher = new LIFENETLICOBJLAUNCHERLib.LNLauncher();
                    _caseView = (CaseConnection)launcher.StartLicObject("CaseConnector.CaseConnection",
                        "LICENSE_KEY_PLACEHOLDER");
                    _caseView.Login(PhysioDbName, "physio", "PASSWORD_PLACEHOLDER");
                    _caseViewInitialized = true;
                }
                return _caseView;
            }
            // Assigning null also clears the initialized flag, so the next get performs a fresh
            // launch and login.
            internal set
            {
                _caseView = value;
                if (value is null) { _caseViewInitialized = false; }
            }
        }

        /// <summary>
        /// Link to the device communication layer; created in comBegin, and released and set back
        /// to null by stopListening and commEnd.
        /// </summary>
        private LifeNetDevComm.Communication _lifeNetCom;
        private LifeNetDevComm.Communication lifeNetCom
        {
            get { return _lifeNetCom; }
        }

        /// <summary>
        /// Import queue whose SizeChanged callback drives the download and processing events.
        /// </summary>
        private LifeNetDevComm.Queue _lifeNetQueue;
        private LifeNetDevComm.Queue lifeNetQueue
        {
            get { return _lifeNetQueue; }
        }

        /// <summary>
        /// Last known queue size; comBegin seeds it from the Waiting_For_Import queue and
        /// lifeNetQueue_SizeChanged compares each new size against it before storing that size.
        /// </summary>
        private long lifeNetQueueSize;
        /// <summary>
        /// Created only when the instance manages communication (_mngComm); it stays disabled, and
        /// its new-record callback ends processing.
        /// </summary>
        private RRSYNCCTRLLib.RRSyncCtrl _rrSyncControl;
        private RRSYNCCTRLLib.RRSyncCtrl rrSyncControl
        {
            get { return _rrSyncControl; }
        }

        /// <summary>
        /// Created on first use; GetCurrentMethod inside this getter resolves to PhysioEKG, so the
        /// logger is named after this class.
        /// </summary>
        static private ILog _log = null;
        static public ILog Log
        {
            get
            {
                if(_log is null)
                    _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
                return _log;
            }
        }

        bool audioDownloadComplete = false;
        private string pcrID = "";
        private string retPRID = "";
        private bool downloadNotified = false;
        /// <summary>
        /// Timer that fires processingComplete 200 ms after the queue grows; it is replaced each
        /// time the queue grows again.
        /// </summary>
        private System.Timers.Timer _tmrImport;
        
        private System.Timers.Timer tmrImport
        {
            get { return _tmrImport; }
            set { _tmrImport = value; }
        }

        /// <summary>
        /// Per-patient temporary folder, overwritten by each getReports, getReportFiles or
        /// getBinary call and deleted by getBinary's finally block and by CleanUp.
        /// </summary>
        internal string _dest = null;
        /// <summary>
        /// Options DataSet from the constructor; the two config-table getters read from it and may
        /// add tables to it.
        /// </summary>
        private DataSet _options;
        /// <summary>
        /// True when the constructor was asked to start communication; comBegin then also creates
        /// the sync control.
        /// </summary>
        private bool _mngComm = false;
        private DataTable _eventConfigOptions = null;
        private DataTable _reportConfigOptions = null;

        /// <summary>
        /// Returns the event import option table from the options DataSet. If no such table exists,
        /// an empty one with EVENT_TYPE and IMPORT_OPTION int columns is added to the DataSet, so
        /// with no rows every event gets the default option 1 in getEvents.
        /// </summary>
        internal DataTable EventConfigOptions
        {
            get
            {
                if (_eventConfigOptions is null)
                {
                    try
                    {
                        _eventConfigOptions = _options.Tables["SERVICE_MDT_EKGIMPORT_EVENTS"];
                    }
                    catch (Exception e)
                     {
                         //e tables not found
                     }
                }
                // Reached when the lookup gave null or threw; the new table is added to _options
                // so later calls and the DataSet itself hold the same instance.
                if (_eventConfigOptions is null)
                {
                    _eventConfigOptions = new DataTable("SERVICE_MDT_EKGIMPORT_EVENTS");
                    _eventConfigOptions.Columns.Add(new DataColumn("EVENT_TYPE", typeof(int)));
                    _eventConfigOptions.Columns.Add(new DataColumn("IMPORT_OPTION", typeof(int)));
                    _options.Tables.Add(_eventConfigOptions);
                }
                return _eventConfigOptions;
            }
        }

        /// <summary>
        /// Same lazy lookup and fallback as EventConfigOptions, keyed by report type; with no rows
        /// every report is imported and selected.
        /// </summary>
        internal DataTable ReportConfigOptions
        {
            get
            {
                if (_reportConfigOptions is null)
                {
                    try
                    {
                        _reportConfigOptions = _options.Tables["SERVICE_MDT_EKGIMPORT_REPORTS"];
                    }
                    catch (Exception e)
                     {
                         //e tables not found
                     }
                }
                if (_reportConfigOptions is null)
                {
                    _reportConfigOptions = new DataTable("SERVICE_MDT_EKGIMPORT_REPORTS");
                    _reportConfigOptions.Columns.Add(new DataColumn("REPORT_TYPE", typeof(int)));
                    _reportConfigOptions.Columns.Add(new DataColumn("IMPORT_OPTION", typeof(int)));
                    _options.Tables.Add(_reportConfigOptions);
                }
                return _reportConfigOptions;
            }
        }

        /// <summary>
        /// Drops the shared connection and returns a freshly launched, logged-in one, which also
        /// replaces the static connection used by every other method.
        /// </summary>
        public CaseConnection getNewCase()
        {
            _caseViewInitialized = false;
            _caseView = null;
            return CaseView;
        }

        /// <summary>
        /// With initCom false, no link, queue or sync control is made here and none of the events
        /// fire until init is called; a failure inside comBegin is logged and the object is still
        /// constructed.
        /// </summary>
        public PhysioEKG(DataSet options, bool initCom = true)
        {
            _options = options;
            _mngComm = initCom;
            downloadNotified = false;
            if (initCom)
            {
                try
                {
                    comBegin();
                }
                catch (Exception e)
                {
                    Log.Error(e);
                }
            }
        }

        /// <summary>
        /// Starts or restarts communication; because comBegin only creates objects whose fields are
        /// null, calling it again reuses the existing link and queue.
        /// </summary>
        internal void init()
        {
            comBegin();
        }
        void Iekg.init()
        {
            this.init();
        }

        /// <summary>
        /// Sets up the link, the optional sync control and the import queue in that order, then
        /// records the waiting queue size as the baseline for SizeChanged. Every exception is
        /// logged and swallowed, so a failure part way leaves the later objects uncreated.
        /// </summary>
        public void comBegin()
        {

            try
            {
                // pcrID gets a timestamp-formatted string and retPRID is cleared at every start.
                this.pcrID = Strings.Format(DateAndTime.Now, "yyyymmddhhss");
                this.retPRID = "";

                if (lifeNetCom is null)
                {
                   _lifeNetCom = new LifeNetDevComm.Communication() { };
                   _lifeNetCom.StatusChanged += lifeNetCom_StatusChanged;
                    // A newly created link is aborted before Start, which is called on every
                    // comBegin, new link or not.
                    lifeNetCom.Abort();
                }

                // The COMException is rethrown unchanged; the outer catch then logs it, and the
                // sync control and queue setup after this point are skipped.
                try 
                {
                    lifeNetCom.Start();
                }
                catch (COMException e)
                {
                    throw;
                }
                
                // The non-short-circuit & still evaluates rrSyncControl, but only a managing
                // instance that has no control yet creates one.
                if (this._mngComm & rrSyncControl is null)
                {
                    _rrSyncControl = new RRSYNCCTRLLib.RRSyncCtrl() { };
                    _rrSyncControl.NewPatientRecordId += rrSyncControl_NewPatientRecordId;
                    rrSyncControl.Enabled = false;
                }

                if (lifeNetQueue is null)
                {
                    _lifeNetQueue = new LifeNetDevComm.Queue() { };
                    _lifeNetQueue.SizeChanged += lifeNetQueue_SizeChanged;
                }
                // Auto import is switched on at every start, even for an existing queue.
                lifeNetQueue.AutoImportOn = true;
                // The 200 ms pause comes before reading the queue size; that size becomes the
                // baseline that later SizeChanged calls compare against, so only growth past it
                // counts as a new download.
                Thread.Sleep(200);
                this.lifeNetQueueSize = this.lifeNetQueue.Size(LifeNetDevComm.eQueueName.Waiting_For_Import);

            }
            catch (Exception e)
            {
                Log.Error("PhysioEKG.comBegin()", e);
            }

        }//comBegin

        /// <summary>
        /// Lists every case in the database from 36,500 days ago up to one day ahead, through a
        /// brand new connection from getNewCase. Cases from the four excluded device types are left
        /// out, and the result is sorted with EKGCase.CompareCasesByDate. On any error the failure
        /// is logged and whatever was collected so far is returned.
        /// </summary>
        internal List<EKGCase> getCases()
        {
            List<EKGCase> list = new List<EKGCase>();

            try
            {
                CaseSummaries allCases = this.getNewCase().FindCaseSummaries(
                    DateAndTime.DateAdd(DateInterval.Day, -365 * 100, DateAndTime.Now),
                     DateAndTime.DateAdd(DateInterval.Day, 1, DateAndTime.Now));

                // Only summaries whose DeviceType matches none of the four listed names become
                // cases; the match is exact and case-sensitive, so any other spelling is included.
                foreach (CaseSummary c in allCases)
                {
                    // skip cases that are not real "cases"
                    if (!(
                        c.DeviceType == "LIFEPAK CRP" |
                        c.DeviceType == "LIFEPAK 20" |
                        c.DeviceType == "LIFEPAK 1000" |
                        c.DeviceType == "MULTI"
                        ))
                    {
                        PhysioEKGCase e = new PhysioEKGCase();
                        e.setCaseID(c.CaseId);
                        e.setDeviceType(c.DeviceType);
                        e.setFirstName(c.PatientFirstName);
                        e.setLastName(c.PatientLastName);
                        e.setPatientRecordID(c.PatientRecordID);
                        // Keeping the summary on the case lets getEvents and getReports read its
                        // Events and Reports without searching the database again.
                        e.PhysioCaseSummary = c;
                        e.setPowerOnTime(c.DevicePowerOnDateTime);

                        list.Add(e);
                    }
                }
                // Sorting runs only when the loop finishes; if an exception interrupts it, the
                // partial list is returned unsorted.
                list.Sort(EKGCase.CompareCasesByDate);
            }
            catch (Exception e)
            {
                Log.Error(e);
            }

            return list;

        }//getCases
        List<EKGCase> Iekg.getCases()
        {
            return this.getCases();
        }

        /// <summary>
        /// Builds one EKGEvent per case event, filtered and preselected by the event import
        /// options, and fills each event's vitals from the device vital records. Events come from
        /// the cached case summary when there is one, otherwise from the shared connection after
        /// FindCase.
        /// </summary>
        public List<EKGEvent> getEvents(EKGCase ekg)
        {

            List<EKGEvent> list = new List<EKGEvent>();

            CaseEvents events = null;

            if (ekg is PhysioEKGCase)
            {
                events = ((PhysioEKGCase)ekg).Events;
            }

            // Also covers a non-PhysioEKGCase and a summary with no events; if FindCase fails, an
            // empty list is returned.
            if (events is null)
            {
                if (!CaseView.FindCase(ekg.PatientRecordID)) { return list; }
                events = CaseView.Events;
            }

            foreach (CaseEvent e in events)
            {

                EKGEvent evt = new EKGEvent();

                // Import option rule: no config row gives 1; a first matching row's IMPORT_OPTION
                // of 0 drops the event, 2 keeps it unselected, and any other value keeps it
                // selected.
                int eventOption = 1;

                DataRow[] r = this.EventConfigOptions.Select("Event_Type = " + (int)e.EventType);
                if (r.Length > 0)
                    eventOption = Extensions.intValue(r[0], "IMPORT_OPTION");

                if (eventOption != 0)
                {
                    if (eventOption == 2)
                        evt.setSelected(false);
                    else
                        evt.setSelected(true);


                    evt.setDT(e.AdjustedTime);
                    evt.setComment(e.Description);

                    // The event id is the numeric event type as a string, e.g. type 6 gives "6".
                    evt.setEventID(StringType.FromInteger((int)e.EventType));

                    foreach (Vital v in e.Vitals)
                    {

                        // Vitals are applied in the device's order, so when two vitals write the
                        // same field the later one wins unless the case below guards the write.
                        switch (v.VitalType)
                        {
                            // Heart rate always overwrites hr, while each pulse-rate source only
                            // fills hr when it is still null or empty. So a heart rate of 80 after
                            // a pulse rate of 78 gives 80, and a pulse rate arriving after the
                            // heart rate leaves 80.
                            case VitalsType.Value_Vitals_HeartRate:
                                evt.setHR(StringType.FromObject(v.Value));
                                break;

                            case VitalsType.Value_Vitals_SPO2_Saturation:
                                evt.setSAO2(StringType.FromObject(v.Value));
                                break;

                            case VitalsType.Value_Vitals_SPO2_PulseRate:
                                if (string.CompareOrdinal(evt.hr, "") == 0 | evt.hr is null)
                                {
                                    evt.setHR(StringType.FromObject(v.Value));
                                }
                                break;

                            case VitalsType.Value_Vitals_CO2:
                                evt.setETCO2(StringType.FromObject(v.Value));
                                break;

                            case VitalsType.Value_Vitals_RespRate:
                                evt.setResp(StringType.FromObject(v.Value));
                                break;

                            // Each NIBP value always overwrites its pressure field and sets the
                            // method to the AutoCuff code. If an NIBP systolic of 120 follows an
                            // arterial systolic of 118, the event ends with 120 and AutoCuff.
                            case VitalsType.Value_Vitals_NIBP_Systolic:
                                evt.setBPS(StringType.FromObject(v.Value));
                                evt.setBPMethod(((int)SystemCodes.BP_Method.AutoCuff).ToString()); //NIBP
                                break;

                            case VitalsType.Value_Vitals_NIBP_Mean:
                                evt.setBPM(StringType.FromObject(v.Value));
                                evt.setBPMethod(((int)SystemCodes.BP_Method.AutoCuff).ToString()); //NIBP
                                break;

                            case VitalsType.Value_Vitals_NIBP_Diastolic:
                                evt.setBPD(StringType.FromObject(v.Value));
                                evt.setBPMethod(((int)SystemCodes.BP_Method.AutoCuff).ToString()); //NIBP
                                break;

                            case VitalsType.Value_Vitals_NIBP_PulseRate:
                                if (string.CompareOrdinal(evt.hr, "") == 0 | evt.hr is null)
                                {
                                    evt.setHR(StringType.FromObject(v.Value));
                                }
                                break;

                            // An arterial-channel reading always overwrites the pressure and sets
                            // the ArtLine method code. A plain IP1 or IP2 channel reading only
                            // fills an empty pressure field and then clears the method, so it
                            // never replaces an earlier NIBP or arterial value.
                            case VitalsType.Value_Vitals_IP1_Mean:
                                if (v.IP_Channel == IPChannelType.IPChannel_ART)
                                {
                                    evt.setBPM(StringType.FromObject(v.Value));
                                    evt.setBPMethod(((int)SystemCodes.BP_Method.ArtLine).ToString());
                                }
                                else if (v.IP_Channel == IPChannelType.IPChannel_IP1 && string.IsNullOrWhiteSpace(evt.bpm))
                                {
                                    evt.setBPM(StringType.FromObject(v.Value));
                                    evt.setBPMethod("");
                                }
                                break;

                            case VitalsType.Value_Vitals_IP1_Diastolic:
                                if (v.IP_Channel == IPChannelType.IPChannel_ART)
                                {
                                    evt.setBPD(StringType.FromObject(v.Value));
                                    evt.setBPMethod(((int)SystemCodes.BP_Method.ArtLine).ToString());
                                }
                                else if (v.IP_Channel == IPChannelType.IPChannel_IP1 && string.IsNullOrWhiteSpace(evt.bpd))
                                {
                                    evt.setBPD(StringType.FromObject(v.Value));
                                    evt.setBPMethod("");
                                }
                                break;

                            case VitalsType.Value_Vitals_IP1_Systolic:
                                if (v.IP_Channel == IPChannelType.IPChannel_ART)
                                {
                                    evt.setBPS(StringType.FromObject(v.Value));
                                    evt.setBPMethod(((int)SystemCodes.BP_Method.ArtLine).ToString());
                                }
                                else if (v.IP_Channel == IPChannelType.IPChannel_IP1 && string.IsNullOrWhiteSpace(evt.bps))
                                {
                                    evt.setBPS(StringType.FromObject(v.Value));
                                    evt.setBPMethod("");
                                }
                                break;

                            case VitalsType.Value_Vitals_IP1_PulseRate:
                                if (string.CompareOrdinal(evt.hr, "") == 0 | evt.hr is null)
                                {
                                    evt.setHR(StringType.FromObject(v.Value));
                                }
                                break;

                            case VitalsType.Value_Vitals_IP2_Mean:
                                if (v.IP_Channel == IPChannelType.IPChannel_ART)
                                {
                                    evt.setBPM(StringType.FromObject(v.Value));
                                    evt.setBPMethod(((int)SystemCodes.BP_Method.ArtLine).ToString());
                                }
                                else if (v.IP_Channel == IPChannelType.IPChannel_IP2 && string.IsNullOrWhiteSpace(evt.bpm))
                                {
                                    evt.setBPM(StringType.FromObject(v.Value));
                                    evt.setBPMethod("");
                                }
                                break;

                            case VitalsType.Value_Vitals_IP2_Diastolic:
                                if (v.IP_Channel == IPChannelType.IPChannel_ART)
                                {
                                    evt.setBPD(StringType.FromObject(v.Value));
                                    evt.setBPMethod(((int)SystemCodes.BP_Method.ArtLine).ToString());
                                }
                                else if (v.IP_Channel == IPChannelType.IPChannel_IP2 && string.IsNullOrWhiteSpace(evt.bpd))
                                {
                                    evt.setBPD(StringType.FromObject(v.Value));
                                    evt.setBPMethod("");
                                }
                                break;

                            case VitalsType.Value_Vitals_IP2_Systolic:
                                if (v.IP_Channel == IPChannelType.IPChannel_ART)
                                {
                                    evt.setBPS(StringType.FromObject(v.Value));
                                    evt.setBPMethod(((int)SystemCodes.BP_Method.ArtLine).ToString());
                                }
                                else if (v.IP_Channel == IPChannelType.IPChannel_IP2 && string.IsNullOrWhiteSpace(evt.bps))
                                {
                                    evt.setBPS(StringType.FromObject(v.Value));
                                    evt.setBPMethod("");
                                }
                                break;

                            case VitalsType.Value_Vitals_IP2_PulseRate:
                                if (string.CompareOrdinal(evt.hr, "") == 0 | evt.hr is null)
                                {
                                    evt.setHR(StringType.FromObject(v.Value));
                                }
                                break;

                            case VitalsType.Value_Vitals_SPCO:
                                evt.setSPCO(StringType.FromObject(v.Value));
                                break;

                            // This value is divided by 10 through VB division, which gives a
                            // fractional result: 15 becomes 1.5.
                            case VitalsType.Value_Vitals_SPMET_BaseValue:
                                evt.setSPMET(StringType.FromObject(Operators.DivideObject(v.Value, 10)));
                                break;

                            // Both temperature channels write the same field with the same unit
                            // arguments, so when both exist the one listed later is kept.
                            case VitalsType.Value_Vitals_Temperature1:
                                evt.setTemp(StringType.FromObject(v.Value), "C", "3242");
                                break;

                            case VitalsType.Value_Vitals_Temperature2:
                                evt.setTemp(StringType.FromObject(v.Value), "C", "3242");
                                break;

                            // Lead and status vitals, the x10 SpMet value and any type not named
                            // in this switch are left out of the event.
                            case VitalsType.Value_Vitals_IP1_Lead:
                                break;

                            case VitalsType.Value_Vitals_IP1_SubsystemStatus:
                                break;

                            case VitalsType.Value_Vitals_IP1_SystolicStatus:
                                break;

                            case VitalsType.Value_Vitals_IP1_DiastolicStatus:
                                break;

                            case VitalsType.Value_Vitals_IP1_MeanStatus:
                                break;

                            case VitalsType.Value_Vitals_IP1_PulseRateStatus:
                                break;

                            case VitalsType.Value_Vitals_IP2_Lead:
                                break;

                            case VitalsType.Value_Vitals_IP2_SubsystemStatus:
                                break;

                            case VitalsType.Value_Vitals_IP2_SystolicStatus:
                                break;

                            case VitalsType.Value_Vitals_IP2_DiastolicStatus:
                                break;

                            case VitalsType.Value_Vitals_IP2_MeanStatus:
                                break;

                            case VitalsType.Value_Vitals_SPMET_BaseValue_x10:
                                break;

                            case VitalsType.Value_Vitals_Temperature1_Lead:
                                break;

                            case VitalsType.Value_Vitals_Temperature1_SubsystemStatus:
                                break;
                        }

                    }

                    list.Add(evt);

                }


            }

            {
                return list;
            }

        }

        /// <summary>
        /// Renders each imported report of a case to a PNG in the per-patient temp folder and loads
        /// it into memory as the report image. The file is deleted afterwards, so only the
        /// in-memory bitmaps remain. A report that fails is logged and skipped, and the others
        /// still go into the list.
        /// </summary>
        public List<EKGReport> getReports(EKGCase ekg)
        {


            int pageNumber = 0;
            int lastPageNumber = 0;
            List<EKGReport> list = new List<EKGReport>();

            // Resets _dest to this patient's folder; CleanUp later deletes whichever folder was
            // set last.
            _dest = Util.CreatePath(Globals.PhysioEkgTempFolder, ekg.PatientRecordID, "", true);

            DeviceReports reports = null;

            if (ekg is PhysioEKGCase)
            {
                reports = ((PhysioEKGCase)ekg).Reports;
            }
            if (reports is null)
            {
                if (!CaseView.FindCase(ekg.PatientRecordID)) { return list; }
                reports = CaseView.DeviceReports;
            }

            int reportCount = reports.Count;
            // Device reports are indexed from 1 through Count inclusive.
            for (int i = 1; i <= reportCount; i++)
            {


                EKGReport eReport = new EKGReport();
                // Same 0, 2 and default 1 import option rule as events, matched on the numeric
                // report type.
                int reportOption = 1;
                DataRow[] r = ReportConfigOptions.Select("Report_Type = " + (int)reports[i].ReportType);
                if (r.Length > 0) reportOption = Extensions.intValue(r[0], "IMPORT_OPTION");

                if (reportOption != 0)
                {
                    if (reportOption == 2) { eReport.setSelected(false); } else { eReport.setSelected(true); }


                    var fName = ".\\tmpFileName.png";
                    var fn = "tmpFileName.png";
                    try
                    {
                        ReportType_ rt = reports[i].ReportType;

                        // Builds a file-system-safe name from the description plus the 1-based
                        // index, so reports with the same description don't collide: a report 3
                        // described as "Vital Signs 1/2" becomes "Vital_Signs_1-2_3.png".
                        fn = reports[i].Description.ToString().Replace(" ", "_").Replace(">", "gt").Replace("<", "lt").
                            Replace(@"\", "-").Replace("/", "-").Replace(":", "-").Replace("*", "-").Replace("?", "-").Replace("|", "-") + "_" +
                                       i.ToString() + ".png";

                        fName = Util.ClearFile(_dest, fn);

                        // Continuous and Summary reports go through PrintSummaryToFile and all
                        // other types through PrintToFile. In all three branches the first out
                        // value from SelectReport ends up in pageNumber and the second in
                        // lastPageNumber, though the temporaries are named differently.
                        if (rt == ReportType_.Type_reportType_Continuous)
                        {
                            short tempEnd = 0, tempStart = 0;
                            reports.SelectReport((short)i, out tempEnd, out tempStart);
                            lastPageNumber = tempStart;
                            pageNumber = tempEnd;

                            reports.PrintSummaryToFile(fName, ImageFileFormat.Png);
                        }
                        else if (rt == ReportType_.Type_reportType_Summary)
                        {
                            short tempEnd = 0, tempStart = 0;
                            reports.SelectReport((short)i, out tempStart, out tempEnd);
                            lastPageNumber = tempEnd;
                            pageNumber = tempStart;

                            reports.PrintSummaryToFile(fName, ImageFileFormat.Png);
                        }
                        else
                        {
                            short tempEnd = 0, tempStart = 0;
                            reports.SelectReport((short)i, out tempEnd, out tempStart);
                            lastPageNumber = tempStart;
                            pageNumber = tempEnd;

                            reports.PrintToFile(fName, ImageFileFormat.Png);
                        }

                        eReport.setDisplayName(reports[i].Description);
                        eReport.setEventType((int)reports[i].ReportType);
                        eReport.setFileName(fn);

                        // The loaded image is copied into a new Bitmap and the file-backed one is
                        // disposed, because GDI+ keeps a file loaded into a Bitmap locked and the
                        // finally block must be able to delete it.
                        Bitmap tmpBmp = new Bitmap(fName);
                        eReport.setImage(new Bitmap(tmpBmp));
                        tmpBmp.Dispose();
                        tmpBmp = null;

                        list.Add(eReport);

                    }
                    catch (Exception e)
                    {
                        Log.Error("ErrorEventArgs PhysioEKG.getReports(" + i + "): " + (reports[i] != null ? reports[i].Description.ToString() : "") +
                            " - " + fName, e);
                    }
                    finally
                    {
                        // Runs for successful and failed reports alike, so no rendered PNG is left
                        // behind.
                        if (File.Exists(fName)) File.Delete(fName);
                    }
                }
            }

            return list;

        }

        /// <summary>
        /// Same filtering, naming and rendering as getReports, but the PNG files are kept on disk.
        /// Each report carries the full path as its file name and the sanitized name as its display
        /// name, with no image loaded. The files stay until CleanUp deletes the folder or another
        /// call reuses it.
        /// </summary>
        public List<EKGReport> getReportFiles(EKGCase ekg)
        {


            int pageNumber = 0;
            int lastPageNumber = 0;
            List<EKGReport> list = new List<EKGReport>();

            _dest = Util.CreatePath(Globals.PhysioEkgTempFolder, ekg.PatientRecordID, "", true);

            DeviceReports reports = null;

            if (ekg is PhysioEKGCase)
            {
                reports = ((PhysioEKGCase)ekg).Reports;
            }
            if (reports is null)
            {
                if (!CaseView.FindCase(ekg.PatientRecordID)) { return list; }
                reports = CaseView.DeviceReports;
            }

            int reportCount = reports.Count;
            for (int i = 1; i <= reportCount; i++)
            {


                EKGReport eReport = new EKGReport();
                int reportOption = 1;
                DataRow[] r = ReportConfigOptions.Select("Report_Type = " + (int)reports[i].ReportType);
                if (r.Length > 0) reportOption = Extensions.intValue(r[0], "IMPORT_OPTION");

                if (reportOption != 0)
                {
                    if (reportOption == 2) { eReport.setSelected(false); } else { eReport.setSelected(true); }


                    var fName = ".\\tmpFileName.png";
                    var fn = "tmpFileName.png";
                    try
                    {
                        lastPageNumber = 0;
                        pageNumber = 0;

                        ReportType_ rt = reports[i].ReportType;

                        fn = reports[i].Description.ToString().Replace(" ", "_").Replace(">", "gt").Replace("<", "lt").
                            Replace(@"\", "-").Replace("/", "-").Replace(":", "-").Replace("*", "-").Replace("?", "-").Replace("|", "-") + "_" +
                                       i.ToString() + ".png";

                        fName = Util.ClearFile(_dest, fn);

                        if (rt == ReportType_.Type_reportType_Continuous)
                        {
                            short tempEnd = 0, tempStart = 0;
                            reports.SelectReport((short)i, out tempEnd, out tempStart);
                            lastPageNumber = tempStart;
                            pageNumber = tempEnd;

                            reports.PrintSummaryToFile(fName, ImageFileFormat.Png);
                        }
                        else if (rt == ReportType_.Type_reportType_Summary)
                        {
                            short tempEnd = 0, tempStart = 0;
                            reports.SelectReport((short)i, out tempStart, out tempEnd);
                            lastPageNumber = tempEnd;
                            pageNumber = tempStart;

                            reports.PrintSummaryToFile(fName, ImageFileFormat.Png);
                        }
                        else
                        {
                            short tempEnd = 0, tempStart = 0;
                            reports.SelectReport((short)i, out tempEnd, out tempStart);
                            lastPageNumber = tempStart;
                            pageNumber = tempEnd;

                            reports.PrintToFile(fName, ImageFileFormat.Png);
                        }

                        eReport.setDisplayName(fn);
                        eReport.setEventType((int)reports[i].ReportType);
                        eReport.setFileName(fName);

                        list.Add(eReport);

                    }
                    catch (Exception e)
                    {
                        Log.Error("ErrorEventArgs PhysioEKG.getReports(" + i + "): " + (reports[i] != null ? reports[i].Description.ToString() : "") +
                            " - " + fName, e);
                    }
                }
            }

            return list;

        }

        /// <summary>
        /// Draws one report onto a 3000-pixel-tall white canvas through the device library's GDI
        /// print calls, trims the blank rows, and stacks each rendered page below the previous ones
        /// in a single bitmap. Continuous and Summary reports print page by page and TrendData in
        /// repeated calls until the library returns 1 or less; every other type prints once.
        /// </summary>
        public Bitmap getReportImage(DeviceReports reports, int reportSeq)
        {

            IntPtr hdc = new IntPtr();

            Bitmap imgResult = null;
            Bitmap newImage = null;
            Pen whitePen = new Pen(Color.White);
            Graphics gpagePixels = null;
            Graphics grWrite = null;
            int gridCol;

            // Despite its name, this value is used as the bitmap width: 1060 pixels for 12-lead,
            // continuous and trend reports, 815 for the rest.
            int approximateHeight = 0;
            int pageHeight = 3000;
            DeviceReport rpt = reports[reportSeq];

            if (rpt.ReportType == ReportType_.Type_reportType_12Lead)
                approximateHeight = 1060; // 11 * 96  11" x 96 dpi
            else if (rpt.ReportType == ReportType_.Type_reportType_Continuous)
                approximateHeight = 1060; // 11 * 96  11" x 96 dpi
            else if (rpt.ReportType == ReportType_.Type_reportType_TrendData)
                approximateHeight = 1060; // 11 * 96  11" x 96 dpi
            else
                approximateHeight = 815;  // 8.5 * 96 8.5" x 96 dpi

            Bitmap pageImg = null;
            try
            {
                // Starts as a 1-pixel-tall placeholder; a height of 1 marks that no page has been
                // added yet. If the premultiplied format can't be created, a 16-bit format is
                // tried and pageImg may stay null.
                pageImg = new Bitmap(approximateHeight, 1, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
            }
            catch (Exception e)
            {
                try
                {
                    pageImg = new Bitmap(approximateHeight, 1, System.Drawing.Imaging.PixelFormat.Format16bppArgb1555);
                }
                catch (Exception o) { }
            }

            short pageNumber = 0, lastPageNumber = 0;
            reports.SelectReport((short)reportSeq, out lastPageNumber, out pageNumber);

            // The grid shade and the print calls below act on the report chosen by this
            // SelectReport.
            reports.GridShade = GridShade.Light;

            // Column sampled when trimming blank rows; TrendData switches it to 34 on its first
            // pass.
            gridCol = (int)(7);

            // Two more sample columns near the left edge; a row counts as printed when any of the
            // three sampled pixels is pure black.
            int horzFormatMargin = 9;
            int vertFormatMargin = 10;
            bool isFirst = true;
            int printLastPageNumber = 0;

            bool goAgain = false;

            // Each pass renders one page; goAgain turns true when the library reports the last
            // page or the type prints only once.
            while (goAgain == false)
            {
                try
                {
                    imgResult = new Bitmap(approximateHeight, pageHeight, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
                    gpagePixels = Graphics.FromImage(imgResult);
                    gpagePixels.FillRectangle(whitePen.Brush, 0, 0, imgResult.Width, imgResult.Height);

                    // The device library draws into the canvas through this GDI handle, passed as
                    // a 32-bit int; it is released in the finally block before any pixel reads,
                    // since GDI+ pixel access isn't usable while the handle is held.
                    hdc = gpagePixels.GetHdc();
                    LifeNetEnum_ReportType reportType = (LifeNetEnum_ReportType)(rpt.ReportType);
                    switch (reportType)
                    {
                        case LifeNetEnum_ReportType.Continuous:
                        case LifeNetEnum_ReportType.Summary:

                            LifeNetEnum_PrintMode printType;
                            // printLastPageNumber is 0 only before the first pass, so the first
                            // call asks for the first summary page and later calls for the next
                            // one.
                            if (printLastPageNumber == 0)
                                printType = LifeNetEnum_PrintMode.FirstPageSummary;
                            else
                                printType = LifeNetEnum_PrintMode.NextPageSummary;

                            // A return of 1 or less ends the loop after this page is trimmed and
                            // appended; a larger return means more pages follow.
                            printLastPageNumber = reports.PrintMultiPage(hdc.ToInt32(), (PrintMode)printType, 0, 0, 2000, 5500, 1);
                            if (printLastPageNumber <= 1) goAgain = true;

                            break;
                        case LifeNetEnum_ReportType.TrendData:
                            gridCol = 34;

                            // isFirst is true only for the first TrendData call, which the library
                            // receives as its last argument.
                            printLastPageNumber = reports.PrintReportEx(hdc.ToInt32(), 0, 0, 2000, 5500, isFirst);
                            if (printLastPageNumber <= 1) goAgain = true;
                            isFirst = false;

                            break;
                        default:
                            // Other report types are drawn once with no page loop.
                            reports.PrintReport(hdc.ToInt32(), 0, 0);
                            goAgain = true;
                            break;
                    }
                }
                catch (Exception e)
                {
                    Log.Error("Error looping BMP pages", e);

                }
                finally
                {
                    if (gpagePixels != null) gpagePixels.ReleaseHdc(hdc);
                    hdc = new IntPtr();
                }

                // first non-white row from the top
                int minX;
                // Brightness 0 means a pure black pixel; if none is found, minX ends at the canvas
                // height.
                for (minX = 0; minX <= imgResult.Height - 1; minX++)
                {
                    float brightness = imgResult.GetPixel(gridCol, minX).GetBrightness();
                    if (brightness == 0.0f || imgResult.GetPixel(horzFormatMargin, minX).GetBrightness() == 0.0f || imgResult.GetPixel(vertFormatMargin, minX).GetBrightness() == 0.0f)
                    {
                        break;
                    }
                }
                // Backs off two rows above the first printed row so its top edge is kept, clamped
                // at 0.
                minX -= 2;
                if (minX < 0) minX = 0;

                // first non-white row from the bottom
                int maxX;
                for (maxX = imgResult.Height - 1; maxX >= 0; maxX--)
                {
                    float brightness = imgResult.GetPixel(gridCol, maxX).GetBrightness();
                    if (brightness == 0.0f || imgResult.GetPixel(horzFormatMargin, maxX).GetBrightness() == 0.0f || imgResult.GetPixel(vertFormatMargin, maxX).GetBrightness() == 0.0f)
                    {
                        break;
                    }
                }

                // Both scans meeting or crossing, as on a blank canvas, fall back to keeping rows
                // 5 through Height minus 6.
                if (minX >= maxX)
                {
                    minX = 5;
                    maxX = imgResult.Height - 6;
                }

                // For types other than TrendData and 12-lead, the kept height is the bottom row
                // index plus 5, not the span from minX: a top at row 40 and a bottom at row 900
                // give minX 38, and the height becomes 905 rows copied from row 37.
                maxX += 5;
                int newHeight;
                // TrendData pages are always cut to 2000 rows and 12-lead pages to 445, whatever
                // the scan found.
                if (rpt.ReportType == ReportType_.Type_reportType_TrendData)
                    newHeight = 2000;
                else if (rpt.ReportType == ReportType_.Type_reportType_12Lead)
                    newHeight = 445;
                else
                    newHeight = maxX;

                int offsetClip = 0;
                // After the first page, pageImg holds all earlier pages; their full height becomes
                // the offset where the new page is drawn.
                if (pageImg.Height > 1) offsetClip = pageImg.Height;

                try
                {
                    newImage = new Bitmap(imgResult.Width, (int)(offsetClip + newHeight), imgResult.PixelFormat);

                    grWrite = Graphics.FromImage(newImage);
                    // Earlier pages are copied unchanged to the top, and the new page goes right
                    // below them: an earlier 905-row image plus a 700-row page gives 1605 rows.
                    if (offsetClip > 0) grWrite.DrawImage(pageImg, new Rectangle(0, 0, pageImg.Width, offsetClip), new Rectangle(0, 0, pageImg.Width, offsetClip), GraphicsUnit.Pixel);
                    grWrite.DrawImage(imgResult, new Rectangle(0, offsetClip, newImage.Width, (int)newHeight), new Rectangle(imgResult.Width - newImage.Width, minX - 1, newImage.Width, (int)newHeight), GraphicsUnit.Pixel);
                }
                catch (Exception e)
                {
                    Log.Error("anotherBMP", e);
                }


                // A clone is kept because newImage is disposed just below; the previous pageImg is
                // replaced without being disposed.
                pageImg = (Bitmap)newImage.Clone();

                gpagePixels.Dispose();
                imgResult.Dispose();
                grWrite.Dispose();
                newImage.Dispose();

            }



            return pageImg;
        }


        /// <summary>
        /// Writes the current case to a case object file in the patient's temp folder, zips it when
        /// the zip comes out larger than 4 bytes, and returns the chosen file's bytes and name.
        /// Errors are logged and rethrown. The temp folder is deleted afterwards in every case,
        /// even when FindCase fails.
        /// </summary>
        public EKGBinary getBinary(EKGCase ekg)
        {
            _dest = Util.CreatePath(Globals.PhysioEkgTempFolder, ekg.PatientRecordID, "", true);

            // If FindCase does not find the case, nothing is written and null is returned.
            try
            {
                    //open case
                    if (!CaseView.FindCase(ekg.PatientRecordID)) { return null; }

                    //create file
                    string filePath = Util.ClearFile(_dest, "PhysioControlCaseView.pco");
                    // The case object is written from the case FindCase just opened on the shared
                    // connection, so no other call may switch cases in between.
                    CaseView.CreateCaseObject(filePath);

                    //validate file exists
                    if (File.Exists(filePath))
                    {
                        //(compress file)
                        string filePathzip = Util.ClearFile(filePath + ".zip");

                        // A zip of 4 bytes or less is treated as failed: the unzipped file is kept
                        // and returned, with its .pco name.
                        var ca = new CompressionArchive();
                        ca.UpdateArchive(filePath, filePathzip);
                        if (File.Exists(filePathzip) && new FileInfo(filePathzip).Length > 4)
                        {
                            File.Delete(filePath);
                            filePath = filePathzip;
                        }

                        //load file
                        byte[] contents = File.ReadAllBytes(filePath);

                        // The bytes are already in memory, so the finally block can delete the
                        // folder that holds the file.
                        EKGBinary binary = new EKGBinary();
                        binary.setContents(contents);
                        binary.setDisplayName("Physio Control CaseView File");
                        binary.setFileName(Path.GetFileName(filePath));
                        return binary;
                    }
                        return null;

            }
            catch (Exception e)
            {
                Log.Error("ERROR PhysioEKG.getBinaries(): " + ekg.PatientRecordID + " " + _dest + @"\PhysioControlCaseView.pco", e);
                throw;
            }
            finally //clean up temp files
            {
                // Runs after the return value is built as well as after an exception.
                var destFolder = new DirectoryInfo(_dest);
                if(destFolder.Exists) destFolder.Delete(true);
            }
            
        }

        /// <summary>
        /// Link status callback: finds the link whose handle matches h and reads its status text.
        /// That text's first space-separated token is the state and its sixth token, minus its
        /// first and last characters, is the percentage. Any failure, such as fewer than six tokens
        /// or a non-numeric percentage, is swallowed and no event is raised.
        /// </summary>
        private void lifeNetCom_StatusChanged(int h)
        {
            // The count is read outside the try, so an exception here reaches the caller of the
            // callback.
            int linkCount = lifeNetCom.Count;

            try
            {
                for (int i = 1; i <= linkCount; i++)
                {
                    string cc = "", info1 = "", info2 = "", info3 = "";
                    int status = 0;
                    if (lifeNetCom.GetHandle(i) == h)
                    {
                        lifeNetCom.GetStatus(h, out cc, out info1, out info2, out status, out info3);
                        string[] statuses = info2.Split(' ');
                        string stat = statuses[0];
                        // Strips one character from each end of the sixth token: "(37)" gives
                        // "37".
                        string percComplete = statuses[5].Substring(1, statuses[5].Length - 2);

                        // A transfer at 0% marks the start of a download: caseDownload fires
                        // first, then progress 0. Every other status only reports progress.
                        if (string.CompareOrdinal(stat, "Status:Transferring") == 0 &
                            Conversions.ToInteger(percComplete) == 0)
                        {
                            if (caseDownload != null)
                            {
                                caseDownload();
                            }
                            if (caseDownloadProgress != null)
                            {
                                caseDownloadProgress(Conversions.ToInteger(percComplete));
                            }
                        }
                        else
                        {
                            if (caseDownloadProgress != null)
                            {
                                caseDownloadProgress(Conversions.ToInteger(percComplete));
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
            }


        }

        /// <summary>
        /// Queue callback. Growth of the waiting-for-import queue marks a finished download and
        /// starts processing, which a 200 ms timer (or the sync control) then completes. When both
        /// the stored and the new size are 0, it polls for cases and then reports processing
        /// complete. The new size is stored afterwards whichever queue it came from.
        /// </summary>
        private void lifeNetQueue_SizeChanged(LifeNetDevComm.eQueueName pQueue, int CurrentSize)
        {

            // Growth is measured against the size stored by the previous callback or by comBegin,
            // so a shrinking or unchanged queue raises nothing here.
            if (pQueue == LifeNetDevComm.eQueueName.Waiting_For_Import && CurrentSize > this.lifeNetQueueSize)
            {
                if (caseDownloadProgress != null)
                {
                    caseDownloadProgress(100);
                }
                if (caseDownloadComplete != null)
                {
                    caseDownloadComplete();
                }
                Log.Debug("processing raised");
                if (caseProcessing != null)
                {
                    caseProcessing();
                }

                // The timer of an earlier rise is stopped: processingComplete stops only the newest one.
                tmrImport?.Stop();
                // System.Timers.Timer fires on a thread-pool thread and repeats every 200 ms by
                // default, so processingComplete must stop it or completion would be raised again
                // and again.
                tmrImport = new System.Timers.Timer(200);
                tmrImport.Elapsed += (sender, e) => processingComplete();
                tmrImport.Enabled = true;
                tmrImport.Start();
            }

            // The queue name isn't checked here; the non-short-circuit & needs both sizes to be
            // zero.
            if (this.lifeNetQueueSize == 0 & CurrentSize == 0)
            {
                try
                {
                    Thread.Sleep(2000);

                    int attempt = 1;
                    // Waits 2 s, then checks for cases up to 7 times with 2 s between checks,
                    // about 16 s at most, blocking the callback thread.
                    // caseProcessingComplete(true) is raised whether or not a case appeared.
                    for (attempt = 1; attempt <= 7; attempt++)
                    {
                        if (this.getCases().Count > 0)
                        {
                            break;
                        }
                        Thread.Sleep(2000);
                    }
                    if (caseProcessingComplete != null)
                    {
                        caseProcessingComplete(true);
                    }
                }
                catch (Exception e)
                {
                    Log.Error("Error - ", e);
                }
            }

            // Stored for every queue that reports, so the next waiting-queue comparison may be
            // against another queue's size.
            this.lifeNetQueueSize = CurrentSize;


        }

        /// <summary>
        /// Ends a processing round: stops the current import timer, reports 100% progress and
        /// raises caseProcessingComplete(true). It is reached from the timer thread and from the
        /// sync control, so the same round can complete more than once.
        /// </summary>
        private void processingComplete()
        {

            Log.Debug("Processing complete called");

            if (tmrImport != null)
            {
                tmrImport.Stop();
                tmrImport.Enabled = false;
            }
            if (caseProcessingProgress != null)
            {
                caseProcessingProgress(100);
            }
            if (caseProcessingComplete != null)
            {
                caseProcessingComplete(true);
            }

        }

        /// <summary>
        /// A new patient record from the sync control ends processing straight away, without
        /// waiting for the timer.
        /// </summary>
        private void rrSyncControl_NewPatientRecordId(string PatientRecordId)
        {
            Log.Info("RRSync reports new Patient Record ID: " + PatientRecordId);
            processingComplete();
        }
    

        /// <summary>
        /// Deletes the last temp folder set in _dest, logging rather than throwing on failure, and
        /// then deletes the case from the database.
        /// </summary>
        internal void CleanUp(EKGCase c)
        {
            Log.Debug("Import Complete - Physio, starting to delete");
            try
            {
                if (!String.IsNullOrWhiteSpace(_dest))
                {
                    var destFolder = new DirectoryInfo(_dest);
                    if (destFolder.Exists) destFolder.Delete(true);
                }
            }
            catch (Exception e)
            {
                Log.Error("Unable to delete folder: " + _dest, e);
            }

            //clear out db, too
            DeleteCase(c.PatientRecordID);

            Log.Debug("Import Complete - Physio, delete finished");
        }

        /// <summary>
        /// Makes sure the shared connection is on the given case, using the open case when its id
        /// already matches, and deletes it. Auto import is paused around the delete. Errors are
        /// logged and not rethrown.
        /// </summary>
        internal void DeleteCase(string patRecId)
        {
            try
            {
                bool caseOpen = false;
                // Ordinal comparison, so ids that differ only in case are treated as different and
                // looked up again.
                if (string.CompareOrdinal(CaseView.PatientRecordID, patRecId) != 0)
                {
                    if (CaseView.FindCase(patRecId))
                    {
                        caseOpen = true;
                    }

                }
                else
                { caseOpen = true; }

                if (caseOpen)
                {
                    // Auto import is switched off and given 50 ms before the delete.
                    if (lifeNetQueue != null)
                    {
                        lifeNetQueue.AutoImportOn = false;
                        Thread.Sleep(50);
                    }
                    CaseView.Delete();
                }
            }
            catch (Exception e)
            {
                Log.Error("PhysioEKG.DeleteCurrentCase()", e);
            }
            finally
            {
                // Runs on every path, including when no case was open, so auto import ends up on
                // with a 200 ms pause after every call.
                if (lifeNetQueue != null)
                {
                    lifeNetQueue.AutoImportOn = true;
                    Thread.Sleep(200);
                }
            }
        }

        /// <summary>
        /// After an import, cleans up the given case and then deletes every case getCases still
        /// lists. Cases from the device types getCases excludes are not listed, so they are not
        /// deleted here. A failure on one case is logged and the loop goes on; other errors are
        /// logged and rethrown.
        /// </summary>
        internal void importComplete(EKGCase c)
        {
            try
            {
                CleanUp(c);

                // getCases opens a new shared connection, so DeleteCase below looks each case up
                // again on that connection.
                List<EKGCase> ekgCases = this.getCases();

                foreach (EKGCase ekgCase in ekgCases)
                {
                    try
                    {
                        this.DeleteCase(ekgCase.PatientRecordID);
                    }
                    catch (Exception e)
                    {
                        Log.Error("Unable to delet case: " + ekgCase.PatientRecordID, e);
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error("Import complete clean up process - Physio Control - Error ", e);
                throw e;
            }
        }
        void Iekg.importComplete(EKGCase c)
        {
            this.importComplete(c);
        }

        /// <summary>
        /// Stops the link and shuts down the app side of it, disables and drops the sync control
        /// and the queue, and releases the COM link. The next comBegin builds them all again
        /// because every field is null.
        /// </summary>
        internal void stopListening()
        {
            try
            {
                if (lifeNetCom != null)
                {
                    lifeNetCom.Stop();
                    lifeNetCom.AppExit();

                    if (rrSyncControl != null)
                    {
                        rrSyncControl.Enabled = false;
                        _rrSyncControl = null;
                    }

                    _lifeNetQueue = null;

                    // The field is cleared before the COM object is released, so later calls see
                    // null instead of reaching a released object.
                    LifeNetDevComm.Communication com = lifeNetCom;

                    _lifeNetCom = null;

                    Marshal.ReleaseComObject(com);

                }
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
        }
        void Iekg.stopListening()
        {
            this.stopListening();
        }
        /// <summary>
        /// Same teardown as stopListening, but the link is aborted before it is stopped.
        /// </summary>
        internal void commEnd()
        {

            try
            {
                if (lifeNetCom != null)
                {
                    lifeNetCom.Abort();
                    lifeNetCom.Stop();
                    lifeNetCom.AppExit();

                    if (rrSyncControl != null)
                    {
                        rrSyncControl.Enabled = false;
                        _rrSyncControl = null;
                    }

                    _lifeNetQueue = null;

                    LifeNetDevComm.Communication con = lifeNetCom;

                    _lifeNetCom = null;

                    Marshal.ReleaseComObject(con);

                }
            }
            catch (Exception e)
            {
                Log.Error("commEnd()", e);
            }

        }//commEnd


    }//PhysioEKG        
}//lorvaNix
