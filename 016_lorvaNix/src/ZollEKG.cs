/*
 * Imports defibrillator case data through the ZOLL.CodeData library and serves it to the host
 * program through the Iekg interface as cases, events, report images and upload binaries. getCases
 * moves raw data off the monitor by the configured transfer method (serial, Bluetooth, infrared,
 * flash card, USB folder or Wi-Fi web service) into a work folder. It then splits the data into
 * per-incident files with getIncidentFiles and reads each header with ParseZollIncident.
 * getEvents, getReports, getReportFiles and getBinary then work on one chosen case, parsing it
 * fully on demand and fetching it first through CheckWifi when Wi-Fi is used. Tables in the
 * options DataSet decide which event types are hidden, preselected or drawn as strips, through
 * lanroRia IDs that GetEventImportTypes and getReportImportTypes map to library EventType values.
 * Progress reaches the caller as events, and importComplete deletes the work folder that getCases
 * recreated.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Xml.Linq;
using ZOLL.CodeData.License;
using ZOLL.CodeData.Parser;
using ZOLL.CodeData.Rendering;
using ZOLL.CodeData.SDK;
using ZOLL.CodeData.Transfer;
using evteZa.Windows.Common;

namespace lorvaNix
{
    public partial class ZollEKG : Iekg
    {
        /// <summary>
        /// Numeric IDs stored in the EVENT_ID and Event_Id columns of the event and report
        /// configuration tables. GetEventImportTypes and getReportImportTypes turn each ID into one
        /// or more library EventType values, and PreselectBP looks up the -1 row. The tables hold
        /// the numbers, not the names, so changing a value here breaks the match with existing
        /// configuration rows.
        /// </summary>
        public enum lanroRia
        {
            /// <summary>
            /// -1 lies outside the 1 to 74 event range because it marks a settings row rather than
            /// an event type. Neither mapping switch has a case for it, so such a row never adds an
            /// EventType.
            /// </summary>
            PreselectBPVitalsforImport = -1,
            PowerOn = 1,
            Card = 2,
            Lead = 3,
            Gain = 4,
            RhythmAnalysisStarted = 5,
            RhythmAnalysisPadsOff = 6,
            RhythmAnalysisHalted = 7,
            RhythmAnalysisNoisyECG = 8,
            RhythmAnalysisShockAdvised = 9,
            RhythmAnalysisNoShockAdvised = 10,
            RhythmAnalysisCheckPatient = 11,
            RhythmAnalysisPadsShort = 12,
            RhythmAnalysisECGTooLarge = 13,
            RhythmAnalysisECGTooSmall = 14,
            Codemarker = 15,
            DefibState = 16,
            Shock = 17,
            ImpedanceFault = 18,
            SyncMode = 19,
            Paddle = 20,
            SystemMode = 21,
            PacerRateChange = 22,
            PacerCurrent = 23,
            AlarmEnabled = 24,
            ETCO2Compensation = 25,
            NonInvasiveBPMode = 26,
            Recorder = 27,
            Transmit = 28,
            SAInterval = 29,
            SANoise = 30,
            PacerState = 31,
            ShockDelivered = 32,
            PatientImpedance = 33,
            PatientCurrent = 34,
            TwelveLeadAnalysis = 35,
            TwelveLeadAquisition = 36,
            InvasiveBPAlarmEnabled = 37,
            InvasiveBPPulsatileAlarm = 38,
            InvasiveBPZero = 39,
            AsyncPaced = 40,
            Electrode = 41,

            HeartRateAlarm = 42,
            SPO2Alarms = 43,
            RespirationAlarms = 44,
            ETCO2Alarm = 45,
            TemperatureAlarm = 46,

            InvasiveBPAlarm = 47,
            NonInvasiveBPAlarm = 48,

            AudioPrompt = 49,
            AdaptiveFilterState = 50,
            AlarmButtonStatus = 51,
            FiCO2Alarm = 52,
            PulseRateAlarm = 53,
            SpCOAlarm = 54,
            SpMetAlarm = 55,

            AnalysisAttachPads = 56,
            AnalysisCheckPads = 57,
            AnalysisIfNoPulsePerformCPR = 58,
            AnalysisPerformCPR = 59,
            AnalysisStopCPR = 60,
            AnalysisUsePads = 61,
            AnalysisStatus = 62,

            AutoPulse = 63,

            CaseEnd = 64,
            CodeLog = 65,
            ComponentStatus = 66,
            ECGAnalysisSegment = 67,
            ECGCableID = 68,

            /// <summary>
            /// ID 69 has a case only in getReportImportTypes. In GetEventImportTypes a row with
            /// this ID falls through to default and adds nothing.
            /// </summary>
            IBPAlarmEnabled = 69,

            NIBPMeasure = 70,
            PatientMode = 71,
            PowerStatus = 72,

            spO2Settings = 73,

            TwelveLeadData = 74
        }

        /// <summary>
        /// The current transfer target, rewritten as getCases runs. It starts as the work folder.
        /// It then becomes the import.crd image path for serial, Bluetooth, infrared and flash, the
        /// JSON path of the last catalog item for Wi-Fi, or the USB file being split. The last
        /// fallback in both ParseZollIncident overloads builds its parser from this path when it
        /// ends in a file name.
        /// </summary>
        internal string _destination;   
        /// <summary>
        /// Fixed work folder chosen by the constructor. getCases deletes and recreates it, incident
        /// files and report images are written into it, and importComplete deletes it. Anything
        /// left there is lost on the next import.
        /// </summary>
        private string _dest2;
        /// <summary>
        /// Configuration file passed to Util.GetAppSetting for the transfer method, baud rate,
        /// port, drive and memory window. Each of those reads goes back to this file rather than to
        /// a cached value.
        /// </summary>
        internal string _configFile;
        /// <summary>
        /// Set true by TransferProgress when a first low progress report arrives. Set back to false
        /// by each transfer branch's catch block before it rethrows.
        /// </summary>
        private bool _importInProgress;
        private bool _firstTime;
        private System.Timers.Timer _processTimer;
        /// <summary>
        /// Percentage that processTimer_Elapsed raises by one per tick, from 0 up to 100.
        /// </summary>
        private int processingProgress;
        /// <summary>
        /// Paths of per-incident files waiting to be parsed at the end of getCases. Each file-based
        /// branch replaces the list. The Wi-Fi branch builds its cases from the catalog instead and
        /// never reads it.
        /// </summary>
        private List<string> potentialCases;

        /// <summary>
        /// Contains the instance of the Web client to use to communicate with the monitor.
        /// </summary>
        private IWebServiceClient _client;
        /// <summary>
        /// Object to hold Open File Dialog box object
        /// </summary>
        private OpenFileDialog _openFile;
        private BluetoothTransfer __transferBT;
        private SerialTransfer __transferSerial;
        private IrdaTransferAed __transferIRDA;
        private FlashTransfer __transferCard;        
        /// <summary>
        /// Options DataSet from the caller. Its SERVICE_MDT_ZOLL_EVENTS and
        /// SERVICE_MDT_ZOLL_REPORTS tables feed EventConfigOptions and ReportConfigOptions on first
        /// use.
        /// </summary>
        private DataSet _options;
        private DataTable _eventConfigOptions;
        /// <summary>
        /// Null means not yet read. PreselectBP fills it on first access, and EventConfigOptions
        /// clears it whenever it loads or clears the table.
        /// </summary>
        private bool? _preselectBP;
        private DataTable _reportConfigOptions;
        /// <summary>
        /// -1 is the "not yet read" marker tested by VitalsInterval, which replaces it with the
        /// configured value or 0.
        /// </summary>
        internal int _vitalsInterval;
        /// <summary>
        /// Lazy caches for the EventType lists behind IgnoreEventTypes, SelectEventTypes and
        /// HideEventTypes, built for configuration values 0, 1 and 3.
        /// </summary>
        private List<EventType> _ignoreEventTypes;
        private List<EventType> _selectEventTypes;
        private List<EventType> _hideEventTypes;
        /// <summary>
        /// Cached ReportGenerator. getReports and getReportFiles set it to null before and after
        /// each run, so the Reporter getter builds a new one. VisibleWaveforms changes made for one
        /// case therefore do not carry into the next.
        /// </summary>
        private ReportGenerator _reporter;

        /// <summary>
        /// Backing delegates for the Iekg events below. The explicit add and remove accessors
        /// combine handlers into these fields, and every raise site copies the field into a local
        /// first.
        /// </summary>
        private Iekg.caseDownloadEventHandler caseDownloadEvent;
        private Iekg.caseDownloadCompleteEventHandler caseDownloadCompleteEvent;
        private Iekg.caseDownloadProgressEventHandler caseDownloadProgressEvent;
        private Iekg.caseProcessingEventHandler caseProcessingEvent;
        private Iekg.caseProcessingCompleteEventHandler caseProcessingCompleteEvent;
        private Iekg.caseProcessingProgressEventHandler caseProcessingProgressEvent;
        private Iekg.importFoundEventHandler importFoundEvent;
        private Iekg.needToSelectEventHandler needToSelectEvent;

        public event Iekg.caseDownloadEventHandler caseDownload
        {
            add { caseDownloadEvent += value; }
            remove { caseDownloadEvent -= value; }
        }

        /// <summary>
        /// Raised after a serial, Bluetooth, infrared, flash or USB read finishes. The Wi-Fi branch
        /// of getCases never raises it.
        /// </summary>
        public event Iekg.caseDownloadCompleteEventHandler caseDownloadComplete
        {
            add { caseDownloadCompleteEvent += value; }
            remove { caseDownloadCompleteEvent -= value; }
        }

        /// <summary>
        /// Carries each percent that TransferProgress forwards from the active transfer object.
        /// </summary>
        public event Iekg.caseDownloadProgressEventHandler caseDownloadProgress
        {
            add { caseDownloadProgressEvent += value; }
            remove { caseDownloadProgressEvent -= value; }
        }

        /// <summary>
        /// Raised as splitting or parsing starts, just before the processing timer begins ticking.
        /// </summary>
        public event Iekg.caseProcessingEventHandler caseProcessing
        {
            add { caseProcessingEvent += value; }
            remove { caseProcessingEvent -= value; }
        }

        /// <summary>
        /// Each transfer branch raises it with false when its work is done. The default branch
        /// never raises it.
        /// </summary>
        public event Iekg.caseProcessingCompleteEventHandler caseProcessingComplete
        {
            add { caseProcessingCompleteEvent += value; }
            remove { caseProcessingCompleteEvent -= value; }
        }

        /// <summary>
        /// Values come from processTimer_Elapsed ticks, plus a final 100 raised at the end of each
        /// transfer branch.
        /// </summary>
        public event Iekg.caseProcessingProgressEventHandler caseProcessingProgress
        {
            add { caseProcessingProgressEvent += value; }
            remove { caseProcessingProgressEvent -= value; }
        }

        public event Iekg.importFoundEventHandler importFound
        {
            add { importFoundEvent += value; }
            remove { importFoundEvent -= value; }
        }

        public event Iekg.needToSelectEventHandler needToSelect
        {
            add { needToSelectEvent += value; }
            remove { needToSelectEvent -= value; }
        }

        /// <summary>
        /// Static caches shared by every instance. The logger, the license object and the parser
        /// factory are each created on first access through Log, ZollLicense and ZollFactory.
        /// </summary>
        private static log4net.ILog _log = null;
        private static ZOLL.CodeData.License.License _zollLicense = null;
        private static ParserFactory _zollFactory = null;

        #region Construct ==============================================
        /// <summary>
        /// Sets up an importer for one configuration. A non-blank workFolder becomes the work
        /// folder; otherwise Util.ClearPath builds a tmpEKG path under C:\ProgramData\MedicRecords.
        /// The transfer method setting is checked here, so a bad configuration fails at
        /// construction with MonitorConfgiurationException instead of partway through an import.
        /// </summary>
        public ZollEKG(string configFile, DataSet dsOptions, string workFolder = "")
        {
            // Every field is reset explicitly, including the -1 marker for _vitalsInterval that
            // VitalsInterval tests for.
            _destination = null;
            _dest2 = null;
            _importInProgress = false;
            _firstTime = true;
            _processTimer = null;
            processingProgress = 0;
            _client = null;
            _openFile = null;
            __transferBT = null;
            __transferSerial = null;
            __transferIRDA = null;
            __transferCard = null;
            _eventConfigOptions = null;
            _preselectBP = default(bool?);
            _reportConfigOptions = null;
            _vitalsInterval = -1;
            _ignoreEventTypes = null;
            _selectEventTypes = null;
            _hideEventTypes = null;
            _reporter = null;
            
            if (string.IsNullOrWhiteSpace(workFolder))
            {
                // Both fields are built from the same arguments. _destination later drifts as
                // getCases appends file names, while _dest2 stays fixed for the object's life.
                _dest2 = Util.ClearPath("C:\\ProgramData\\MedicRecords", "tmpEKG");
                _destination = Util.ClearPath("C:\\ProgramData\\MedicRecords", "tmpEKG");
            }
            else
            {
                _dest2 = workFolder;
                _destination = workFolder;
            }
            _configFile = configFile;
            _options = dsOptions;
            _importInProgress = false;

            // TransferMethod reads the ZollTransmitMethod setting from the configuration file. A
            // blank or whitespace value means the feature is enabled but has no method yet.
            string transferMethod = TransferMethod;
            if (string.IsNullOrWhiteSpace(transferMethod))
            {
                throw new MonitorConfgiurationException("ZOLL EKG support is enabled but not yet configured. Please contact an administrator to define the 'Transmission Method' on the Admin Page.");
            }

            // "Web" passes this check, but getCases has no branch for it. With "Web",
            // potentialCases is left empty, so getCases returns an empty list.
            switch (transferMethod)
            {
                case "Serial":
                case "Bluetooth":
                case "USB":
                case "Infrared":
                case "Flash":
                case "WIFI":
                case "Web":
                    break;
                default:
                    // String switch cases compare exactly, case included, so any value other than
                    // the seven listed, such as "wifi", is rejected with the method name in the
                    // message.
                    throw new MonitorConfgiurationException("Unknown transfer method: " + transferMethod);
            }
        }
        #endregion

        #region Code Preferred for Use ==============================================
        /// <summary>
        /// Gets the list of cases that are present in the monitor.
        /// </summary>
        /// <returns>List of EKGCase entries representing the list of cases.</returns>
        public List<EKGCase> getCases()
        {
            // Runs one full import. It clears the work folder, moves data off the monitor by the
            // configured method, then turns each incident file into a ZollEKGCase carrying header
            // data only. User prompts (message boxes, the monitor finder, a file dialog) block
            // inside the branches, so the call does not return until the user responds.
            List<EKGCase> returnCases = new List<EKGCase>();

            // Establish a clean destination folder for all of the ZOL files to be transferred to...
            _destination = _dest2;
            // The recursive delete wipes files left by a previous import, so each call starts from
            // an empty _dest2. _destination is reset just above because earlier runs appended
            // import.crd or a file name to it, and reusing that value would nest paths.
            DirectoryInfo dInfo = new DirectoryInfo(_dest2);
            if (dInfo.Exists)
            {
                dInfo.Delete(true);
            }
            dInfo.Create();

            // Filled only by the Wi-Fi branch, with the monitor's catalog of available cases.
            List<WebServiceCatalogItem> catalogItems = null;

            // Get the specified monitor file.
            string transferMethod = TransferMethod;
            switch (transferMethod)
            {
                case "WIFI":
                    {
                        try
                        {
                            // frmFindMonitors is shown modally. An empty or whitespace ipAddress
                            // after it closes is treated as a cancel: no cases are returned and no
                            // processing events are raised, though the finally block still runs.
                            frmFindMonitors f = new frmFindMonitors();
                            f.ShowDialog();
                            string ipAddress = f.ipAddress;

                            if (string.IsNullOrWhiteSpace(ipAddress))
                            {
                                return returnCases;
                            }

                            // All later WebClient calls go to this HTTPS base address, including
                            // the case downloads that CheckWifi makes for getEvents and the report
                            // methods.
                            WebClient.BaseURL = "https://" + ipAddress;

                            // Copying the delegate to a local before the null-conditional call
                            // means a handler removed on another thread between the check and the
                            // call cannot cause a NullReferenceException. The same pattern is used
                            // at every raise site in this class.
                            var caseProcessingInvoke = caseProcessingEvent;
                            caseProcessingInvoke?.Invoke();
                            // A new 200 ms timer drives processTimer_Elapsed. The property setter
                            // moves the Elapsed handler off any earlier timer, so only this one
                            // reports. At one percent per tick, the counter reaches 100 after 100
                            // ticks, about 20 seconds, unless the timer is stopped first.
                            processTimer = new System.Timers.Timer(200);
                            processTimer.Start();
                            catalogItems = WebClient.GetAvailableItems();

                            // Declaring the loop variable's type makes foreach cast each catalog
                            // item to WebServiceCatalogCaseItem. An item of another type throws
                            // InvalidCastException, which the catch below logs with the base URL
                            // and rethrows.
                            foreach (WebServiceCatalogCaseItem item in catalogItems)
                            {
                                string itemName = item.ID.ToString();
                                // Only the local target path is computed here. The JSON file is
                                // not downloaded until CheckWifi runs for the chosen case.
                                // _destination ends up naming the last item's path.
                                _destination = System.IO.Path.Combine(_dest2, itemName + ".json");

                                // item.CaseStart.Value throws InvalidOperationException when an
                                // item has no start time. The ID string fills all three identifier
                                // slots; CheckWifi later parses it back into a Guid. Model is
                                // fixed text, and the last three arguments (names and serial) stay
                                // null because nothing is parsed yet.
                                ZollEKGCase newCase = new ZollEKGCase(item.CaseStart.Value, _destination, "X Series", 
                                    item.ID.ToString(), item.ID.ToString(), item.ID.ToString(), null, null, null);
                                returnCases.Add(newCase);
                            }
                        }
                        catch (Exception ex)
                        {
                            // The base URL is logged with the error, so the address picked in the
                            // dialog can be seen in the log. The exception then goes to the
                            // caller.
                            Log.Error("ZollEKG.getCases(): WiFi - " + WebClient.BaseURL, ex);
                            throw;
                        }
                        finally
                        {
                            processTimer?.Stop();
                        }

                        // These run only when the try completes. An exception skips them because
                        // the catch rethrows.
                        var caseProcessingProgressInvoke = caseProcessingProgressEvent;
                        caseProcessingProgressInvoke?.Invoke(100);
                        var caseProcessingCompleteInvoke = caseProcessingCompleteEvent;
                        caseProcessingCompleteInvoke?.Invoke(false);
                    }
                    break;
                case "Bluetooth":
                    try
                    {
                        // TransferBT is used through its SerialTransfer view, so the baud rate and
                        // port set here reach the object that performs the read.
                        var serialTransfer = TransferBT as SerialTransfer;
                        // Baud defaults to 38400 when the ZollBaudRate setting is absent. A
                        // non-numeric value makes int.Parse throw FormatException; the catch logs
                        // it, cancels the read and rethrows.
                        serialTransfer.Baud = int.Parse(Util.GetAppSetting(_configFile, "ZollBaudRate", "Baud Rate", "38400", false));
                        // Remove(0,3) drops the first three characters of the port name, so the
                        // default "COM11" becomes "11" and then 11. A value shorter than three
                        // characters throws ArgumentOutOfRangeException instead.
                        serialTransfer.Port = int.Parse(Util.GetAppSetting(_configFile, "ZollComPort", "Comm Port", "COM11", false).Remove(0,3));
                        // The read starts only after the user dismisses this prompt, so the
                        // monitor must already be in upload mode and connected when OK is clicked.
                        MessageBox.Show("Place the monitor in upload mode, make the connection, then click OK", "Prepare Monitor", MessageBoxButtons.OK);
                        // The raw image is written as import.crd inside the work folder.
                        // getIncidentFiles then splits it into incident files in the same folder.
                        _destination = System.IO.Path.Combine(_destination, "import.crd");
                        // Progress reports from this object reach TransferProgress through the
                        // handler attached in the _transferBT setter, and from there the
                        // caseDownload events.
                        serialTransfer.Read(_destination);

                        var caseDownloadCompleteInvoke = caseDownloadCompleteEvent;
                        caseDownloadCompleteInvoke?.Invoke();

                        var caseProcessingInvoke = caseProcessingEvent;
                        caseProcessingInvoke?.Invoke();
                        processTimer = new System.Timers.Timer(200);
                        processTimer.Start();

                        // The image path and work folder go to getIncidentFiles. Its result
                        // becomes the list parsed after the switch.
                        potentialCases = getIncidentFiles(_destination, _dest2).ToList();
                        processTimer.Stop();

                        var caseProcessingProgressInvoke = caseProcessingProgressEvent;
                        caseProcessingProgressInvoke?.Invoke(100);

                        var caseProcessingCompleteInvoke = caseProcessingCompleteEvent;
                        caseProcessingCompleteInvoke?.Invoke(false);
                    }
                    catch (Exception ex)
                    {
                        Log.Error("Error during transfer process - Bluetooth ", ex);
                        ((SerialTransfer)TransferBT).CancelRead();
                        // The read is cancelled on the same transfer object and the in-progress
                        // flag cleared before the error goes to the caller.
                        _importInProgress = false;
                        throw;
                    }
                    break;
                case "Serial":
                    try
                    {
                        // Same settings as the Bluetooth branch, except the port default is
                        // "COM1", which the Remove(0,3) step turns into 1.
                        TransferSerial.Baud = int.Parse(Util.GetAppSetting(_configFile, "ZollBaudRate", "Baud Rate", "38400", false));
                        TransferSerial.Port = int.Parse(Util.GetAppSetting(_configFile, "ZollComPort", "Comm Port", "COM1", false).Remove(0,3));
                        MessageBox.Show("Place the monitor in upload mode, make the connection, then click OK", "Prepare Monitor", MessageBoxButtons.OK);
                        _destination = System.IO.Path.Combine(_destination, "import.crd");
                        TransferSerial.Read(_destination);
                        
                        var caseDownloadCompleteInvoke = caseDownloadCompleteEvent;
                        caseDownloadCompleteInvoke?.Invoke();

                        var caseProcessingInvoke = caseProcessingEvent;
                        caseProcessingInvoke?.Invoke();
                        processTimer = new System.Timers.Timer(200);
                        processTimer.Start();
                        
                        potentialCases = getIncidentFiles(_destination, _dest2).ToList();
                        processTimer.Stop();

                        var caseProcessingProgressInvoke = caseProcessingProgressEvent;
                        caseProcessingProgressInvoke?.Invoke(100);
                        var caseProcessingCompleteInvoke = caseProcessingCompleteEvent;
                        caseProcessingCompleteInvoke?.Invoke(false);
                    }
                    catch (Exception ex)
                    {
                        Log.Error("Error during transfer process - Serial ", ex);
                        TransferSerial.CancelRead();
                        _importInProgress = false;
                        throw;
                    }
                    break;
                case "USB":
                    // Set before the try so both catch blocks' messages can name a drive even if
                    // reading the setting fails.
                    string drive = "C:";
                    try
                    {
                        // Get the drive letter.
                        drive = Util.GetAppSetting(_configFile, "ZollDrive", "A drive name", "C:", false);

                        // If the specified drive doesn't exist, prompt the user for what we should do.
                        if (!System.IO.Directory.Exists(drive))
                        {
                            // Shown only when the configured path is missing, giving the user one
                            // chance to insert the drive before the existence check repeats.
                            MessageBox.Show("Insert USB Drive " + drive + ", then click OK", "USB Drive", MessageBoxButtons.OK);
                        }

                        // Check that the drive exists before we proceed..
                        if (!System.IO.Directory.Exists(drive))
                        {
                            // If the drive is still missing, the user picks any file and its
                            // folder becomes the source. Cancelling the dialog leaves drive
                            // pointing at the missing path. ReadUSB then returns an empty array
                            // and the "No files found" message appears.
                            OpenFile.Title = "Please choose a *FOLDER* by selecting any file in the desired folder.";
                            if (OpenFile.ShowDialog() == DialogResult.OK)
                            {
                                drive = System.IO.Path.GetDirectoryName(OpenFile.FileName);
                            }
                        }

                        // Trigger the processing event..
                        var caseProcessingInvoke = caseProcessingEvent;
                        caseProcessingInvoke?.Invoke();
                        processTimer = new System.Timers.Timer(200);
                        processTimer.Start();

                        // Read the PCC file(s)...
                        string[] files = null;
                        try
                        {
                            // Files are copied into _destination, which still equals the work
                            // folder at this point. The returned paths name the local copies, not
                            // the files on the drive.
                            files = ReadUSB(drive, _destination);
                        }
                        catch (System.IO.DirectoryNotFoundException ex)
                        {
                            // For some mysterious reason, a directory not found exeception is thrown when trying to read the drive, even if the drive is valid.
                            if (ex.Message != drive)
                            {
                                throw;
                            }
                        }
                        // An empty array covers a folder with no matching files and the swallowed
                        // DirectoryNotFoundException alike. Returning from inside the try still
                        // runs the finally, so the completion events fire even though no cases
                        // come back.
                        if (files == null || files.Length < 1)
                        {
                            MessageBox.Show("ERROR: No files found on " + drive, "USB Drive", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                            return returnCases;
                        }

                        // Create a list of our cases...
                        DateTime sixMontsAgo = DateTime.Now.AddMonths(-6);
                        potentialCases = new List<string>();
                        foreach (string file in files)
                        {
                            FileInfo info = new FileInfo(file);
                            if (sixMontsAgo.CompareTo(info.CreationTime) < 0)
                            {
                                // _destination is left naming the last recent file. The last
                                // fallback in ParseZollIncident creates its parser from that path.
                                _destination = file;
                                try
                                {
                                    // A file that fails to split is logged and skipped, so one bad
                                    // file does not stop the rest of the drive's files from being
                                    // read.
                                    string[] caseFiles = getIncidentFiles(file, _dest2);
                                    potentialCases.AddRange(caseFiles.ToList());
                                }
                                catch (Exception ex)
                                {
                                    Log.Error("Error during USB transfer process for " + file, ex);
                                }
                            }
                            else
                            {
                                // info refers to a local copy in the work folder, so this deletes
                                // only that stale copy. The source on the drive is not touched.
                                info.Delete();
                            }
                        }
                    }
                    catch (System.IO.FileNotFoundException ex)
                    {
                        MessageBox.Show("ERROR: No files found on " + drive, "Read USB Drive", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        return returnCases;
                    }
                    catch (Exception ex)
                    {
                        Log.Error("Error during transfer process - USB ", ex);
                        _importInProgress = false;
                        throw;
                    }
                    finally
                    {
                        // The finally raises download-complete, stops the timer and reports 100
                        // percent and completion on every exit from the USB branch: normal end,
                        // early returns and the rethrown error.
                        var caseDownloadCompleteInvoke = caseDownloadCompleteEvent;
                        caseDownloadCompleteInvoke?.Invoke();

                        processTimer?.Stop();

                        var caseProcessingProgressInvoke = caseProcessingProgressEvent;
                        caseProcessingProgressInvoke?.Invoke(100);
                        var caseProcessingCompleteInvoke = caseProcessingCompleteEvent;
                        caseProcessingCompleteInvoke?.Invoke(false);
                    }
                    break;
                case "Infrared":
                    try
                    {
                        // Infrared has no port or baud settings; only the prompt comes before the
                        // read into import.crd.
                        MessageBox.Show("Place the monitor in upload mode, make the connection, then click OK", "Prepare Monitor", MessageBoxButtons.OK);
                        _destination = System.IO.Path.Combine(_destination, "import.crd");
                        TransferIRDA.Read(_destination);

                        var caseDownloadCompleteInvoke = caseDownloadCompleteEvent;
                        caseDownloadCompleteInvoke?.Invoke();

                        var caseProcessingInvoke = caseProcessingEvent;
                        caseProcessingInvoke?.Invoke();
                        processTimer = new System.Timers.Timer(200);
                        processTimer.Start();

                        potentialCases = getIncidentFiles(_destination, _dest2).ToList();

                        processTimer.Stop();

                        var caseProcessingProgressInvoke = caseProcessingProgressEvent;
                        caseProcessingProgressInvoke?.Invoke(100);
                        var caseProcessingCompleteInvoke = caseProcessingCompleteEvent;
                        caseProcessingCompleteInvoke?.Invoke(false);
                    }
                    catch (Exception ex)
                    {
                        Log.Error("Error during transfer process - Infrared ", ex);
                        TransferIRDA.CancelRead();
                        _importInProgress = false;
                        throw;
                    }
                    break;
                case "Flash":
                    try
                    {
                        // ZollMemoryWindow defaults to "0" and is parsed before the card prompt. A
                        // non-numeric value throws into the catch, which cancels the card read and
                        // rethrows.
                        TransferCard.MemoryWindow = int.Parse(Util.GetAppSetting(_configFile, "ZollMemoryWindow", "Data Card Memory Window", "0", false));
                        MessageBox.Show("Insert Flash Card into the card reader, then click OK", "Insert Flash Card", MessageBoxButtons.OK);
                        _destination = System.IO.Path.Combine(_destination, "import.crd");
                        TransferCard.Read(_destination);

                        var caseProcessingInvoke = caseProcessingEvent;
                        caseProcessingInvoke?.Invoke();
                        processTimer = new System.Timers.Timer(200);
                        processTimer.Start();

                        potentialCases = getIncidentFiles(_destination, _dest2).ToList();
                        // Unlike the serial, Bluetooth and infrared branches, download-complete is
                        // raised here after the image has been split, not before processing
                        // starts.
                        var caseDownloadCompleteInvoke = caseDownloadCompleteEvent;
                        caseDownloadCompleteInvoke?.Invoke();

                        processTimer.Stop();

                        var caseProcessingProgressInvoke = caseProcessingProgressEvent;
                        caseProcessingProgressInvoke?.Invoke(100);
                        var caseProcessingCompleteInvoke = caseProcessingCompleteEvent;
                        caseProcessingCompleteInvoke?.Invoke(false);
                    }
                    catch (Exception ex)
                    {
                        Log.Error("Error during transfer process - Flash ", ex);
                        TransferCard.CancelRead();
                        _importInProgress = false;
                        throw;
                    }
                    break;
                default:
                    potentialCases = new List<string>();
                    break;
            }

            System.Threading.Thread.Sleep(250); // Give the system a moment to catch up.

            try
            {
                // Wi-Fi cases were built straight from the catalog, so only file-based methods
                // reach the parser. TransferMethod is read from the configuration file again here.
                if (TransferMethod != "WIFI")
                {
                    foreach (string fileName in potentialCases)
                    {
                        try
                        {
                            // ParseZollIncident without getResults keeps only header data on the
                            // case: date, model, identifier, names and serial. getEvents and the
                            // report methods parse the file fully later.
                            ZollEKGCase zollCase = ParseZollIncident(fileName);
                            returnCases.Add(zollCase);
                        }
                        catch (Exception ex)
                        {
                            Log.Error("Unable to process case.\tFile Name: " + fileName, ex);
                            // A failure is fatal only while no case has been added. If the first
                            // file fails, the whole call throws; once one case has parsed, later
                            // failures are logged and skipped. With files A, B and C where B
                            // fails, the caller gets A and C.
                            if (returnCases.Count < 1)
                            {
                                throw;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // stopListening does nothing, so this path only logs the error and rethrows it.
                stopListening();
                Log.Error("Display case process ", ex);
                throw;
            }

            return returnCases;
        }

        public static string[] getIncidentFiles(string fileName, string destFolder)
        {
            // Make sure we are using full path names.
            fileName = System.IO.Path.GetFullPath(fileName);
            destFolder = System.IO.Path.GetFullPath(destFolder);

            string[] files = null;
            try
            {
                // The extension is lower-cased before the compare, so ".ZOL" and ".zol" both take
                // the parser route. Every other extension, including .crd, .json and .tdp, goes
                // through Defib.ImageToZolFiles.
                if (System.IO.Path.GetExtension(fileName).ToLower() != ".zol")
                {
                    Defib defib = new Defib();
                    files = defib.ImageToZolFiles(fileName, destFolder, 20);
                }
                else
                {
                    // The factory picks a parser for this .zol file, and ImageToFiles writes its
                    // incidents into destFolder and returns their paths.
                    files = ZollFactory.CreateParser(fileName).ImageToFiles(fileName, destFolder);
                }
            }
            catch (System.IO.FileLoadException ex)
            {
                // Sadly, the only adequate way of testing for the target of the exception...
                if (ex.Message.StartsWith("Could not load file or assembly 'Newtonsoft.Json"))
                {
                    throw;
                }
            }
            catch (Exception ex)
            {
                // If the exception is less serious, just add the unparsed file.
                files = new string[] { fileName };
            }

            return files;
        }

        public static Tuple<int, int> GetDefibData(string zolFile)
        {
            // The license check comes before the file check, so an unlicensed state fails first.
            CheckZollLicense();
            int eventIndex = 0;
            int eventCount = 0;
            string fileName = System.IO.Path.GetFullPath(zolFile);

            // A missing file throws here before ZolParser is built. ParseZollIncident's first
            // stage catches that and moves on to its next attempt.
            if (!System.IO.File.Exists(fileName))
            {
                throw new System.Exception("ERROR ZollEKG.GetDefibData(): FIle not found - " + fileName);
            }

            ZolParser zolParser = new ZolParser(zolFile);
            // index and count both start at 0 and are filled by reference. They are returned as
            // Item1 and Item2, which ParseZollIncident uses to pick a parser and to bound Parse.
            zolParser.GetDefibData(ref eventIndex, ref eventCount);
            return new Tuple<int, int>(eventIndex, eventCount);
        }
        #endregion

        /// <summary>
        /// Reads files from a USB drive or a specified location.
        /// </summary>
        /// <param name="srcFolder">The folder on the drive to read files from.</param>
        /// <param name="dstFolder">The destination folder to save the files to.</param>
        /// <returns>List of local files read from the USB drive.</returns>
        internal string[] ReadUSB(string srcFolder, string dstFolder)
        {
            List<string> filesRead = new List<string>();

            DirectoryInfo dInfo = new DirectoryInfo(srcFolder);
            if (dInfo.Exists)
            {
                FileInfo[] jsonFiles = dInfo.GetFiles("*.json", System.IO.SearchOption.TopDirectoryOnly);
                for (int i = 0; i < jsonFiles.Length; i++)
                {
                    FileInfo cFile = jsonFiles[i];

                    bool isZOLLFile = false;
                    using (System.IO.TextReader sr = new System.IO.StreamReader(cFile.FullName))
                    {
                        char[] buffer = new char[15];
                        if (sr.ReadBlock(buffer, 0, 14) > 12 && new string(buffer).ToUpper().Contains("{\"ZOLL\":"))
                        {
                            isZOLLFile = true;
                        }
                    }

                    if (isZOLLFile)
                    {
                        try
                        {
                            string dstf = Util.ClearFile(dstFolder, cFile.Name);
                            cFile.CopyTo(dstf);
                            filesRead.Add(dstf);

                            FileInfo copiedFile = new FileInfo(dstf);
                            copiedFile.IsReadOnly = false;
                        }
                        catch (Exception ex)
                        {
                        }
                    }
                }
                {
                    FileInfo[] zolFiles = dInfo.GetFiles("*.zol", System.IO.SearchOption.TopDirectoryOnly);
                    for (int i = 0; i < zolFiles.Length; i++)
                    {
                        FileInfo cFile = zolFiles[i];

                        try
                        {
                            string dstf = Util.ClearFile(dstFolder, cFile.Name);
                            cFile.CopyTo(dstf);
                            filesRead.Add(dstf);

                            FileInfo copiedFile = new FileInfo(dstf);
                            copiedFile.IsReadOnly = false;
                        }
                        catch (Exception ex)
                        {
                        }
                    }

                    {
                        FileInfo[] tdpFiles = dInfo.GetFiles("*.tdp", System.IO.SearchOption.TopDirectoryOnly);
                        for (int i = 0; i < tdpFiles.Length; i++)
                        {
                            FileInfo cFile = tdpFiles[i];

                            try
                            {
                                string dstf = Util.ClearFile(dstFolder, cFile.Name);
                                cFile.CopyTo(dstf);
                                filesRead.Add(dstf);

                                FileInfo copiedFile = new FileInfo(dstf);
                                copiedFile.IsReadOnly = false;
                            }
                            catch (Exception ex)
                            {
                            }
                        }
                    }
                }
            }
            return filesRead.ToArray();
        }

        /// <summary>
        /// Gets the list of events for the specified case.
        /// </summary>
        /// <param name="selectedCase">Case to obtain event list from.</param>
        /// <returns>List of events found in the specified case.</returns>
        public List<EKGEvent> getEvents(EKGCase selectedCase)
        {
            List<EKGEvent> returnEvents = new List<EKGEvent>();
            List<EKGEvent> vitals = new List<EKGEvent>();

            CheckWifi(selectedCase);

            ZollEKGCase zcase;
            if (selectedCase is ZollEKGCase) zcase = (ZollEKGCase)selectedCase;
            else zcase = new ZollEKGCase(selectedCase);

            if (zcase.results == null)
            {
                try
                {
                    ZollEKG.Log.Debug("ZollEKG.getEvents(): ParseZollCase()");
                    ParseZollCase(ref zcase);
                }
                catch (Exception ex)
                {
                    Log.Error("ZollEKG.getEvents(): ParseZollCase()", ex);
                    return null;
                }
            }

            try
            {
                List<IVital> vZollVitals = zcase.results.Vitals;
                dsZollVitals dsVitals = (dsZollVitals)processVitals(ref vZollVitals);
                zcase.results.Vitals = vZollVitals;
                foreach (DataRow timerow in dsVitals.SecondBySecondTrend)
                {
                    try
                    {
                        EKGEvent vital = new EKGEvent(2, selectedCase.PowerOnTime.AddSeconds(timerow.intValue("Time", int.MinValue)), timerow.strValue("Event", ""), timerow.strValue("HR", ""), timerow.strValue("BP_S", ""), timerow.strValue("BP_D", ""), timerow.strValue("BP_M", ""), timerow.strValue("BP_Method", ""), timerow.strValue("Resp", ""), timerow.strValue("ET_CO2", ""), timerow.strValue("SP_O2", ""), timerow.strValue("SP_CO", ""), timerow.strValue("SP_MET", ""), timerow.strValue("TEMP", ""), timerow.strValue("TEMPU", ""));
                        vital.setSelected(Conversions.ToBoolean(timerow["Selected"]));
                        vitals.Add(vital);
                    }
                    catch (Exception ex)
                    {
                        Log.Error("ZollEKG.getEvents(): [Vitals] New EKGEvent()", ex);
                    }
                }

                foreach (IEvent z in zcase.results.Events)
                {
                    try
                    {
                        if (!HideEventTypes.Contains(z.Type))
                        {
                            EKGEvent ev = CreateEKGEvent(z, selectedCase.PowerOnTime);
                            ev.setSelected(SelectEventTypes.Contains(z.Type));
                            returnEvents.Add(ev);
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Error("ZollEKG.getEvents(): [Events] New CreateEKGEvent()", ex);
                    }
                }

                returnEvents.AddRange(vitals);

                // Sort events by datetime
                returnEvents.Sort(EKGEvent.CompareEventsByDate);
            }
            catch (Exception ex)
            {
                Log.Error("ZollEKG.getEvents(): processVitals()", ex);
                return null;
            }

            return returnEvents;
        }

        internal static ParseResults Parse(IDefibParserExtended extendedParser, string zolFile, Tuple<int, int> data)
        {
            CheckZollLicense();
            // Runs an extended parser over the index and count from a GetDefibData tuple, into a
            // fresh ParseResults on which Init is called. A null extendedParser, as when a factory
            // parser is not the extended kind, throws NullReferenceException to the caller.
            ParseResults results = new ParseResults().Init();
            int index = data.Item1;
            int count = data.Item2;
            extendedParser.Parse(zolFile, index, count, ref results);
            return results;
        }

        public ZollEKGCase ParseZollIncident(IDefibParserExtended extDefibParser, string fileName, bool getResults = false)
        {
            DateTime caseDate;
            // Builds a case header from a caller-supplied extended parser, with one fallback to
            // the basic ParseCase call. Events and vitals are attached to the returned case only
            // when getResults is true.
            var ret = default(ZollEKGCase);
            ParseResults results = new ParseResults().Init();
            bool fail = false;

            try
            {
                extDefibParser.Parse(fileName, ref results);
            }
            catch (Exception ex)
            {
                // The first failure is logged and the flag cleared, so the fallback alone decides
                // whether the method succeeds.
                fail = true;
                Log.Error(ex);
                Log.Info("Retrying ZollEKG.ParseZollIncident(): " + fileName);
            }
            if (fail)
            {
                fail = false;
                try
                {
                    IDefibParser defParser = null;
                    // Besides the transfer-method test, the choice rests on whether _destination
                    // ends in a file name, such as the import image or the current USB file. If it
                    // does, the parser is made from that file; otherwise from fileName. ParseCase
                    // itself always reads fileName.
                    if (TransferMethod == "WiFi" || string.IsNullOrWhiteSpace(System.IO.Path.GetFileName(_destination)))
                    {
                        Log.Debug("Using: " + fileName);
                        defParser = ZollFactory.CreateParser(fileName);
                    }
                    else
                    {
                        Log.Debug("Using: " + _destination);
                        defParser = ZollFactory.CreateParser(_destination);
                    }

                    IDefibConfig defConfig = null;
                    string date = string.Empty;
                    string last = string.Empty;
                    string first = string.Empty;
                    IEvent[] events = null;
                    IVital[] vitals = null;
                    // ParseCase returns header, events and vitals through out parameters. The date
                    // string it returns is not used; the case date below comes from DefibConfig
                    // instead.
                    defParser.ParseCase(fileName, out defConfig, out date, out last, out first, out events, out vitals);
                    results.DefibConfig = defConfig;
                    results.LastName = last;
                    results.FirstName = first;
                    if (getResults)
                    {
                        results.Events = events.ToList();
                        results.Vitals = vitals.ToList();
                    }
                }                    
                catch (Exception ex)
                {
                    fail = true;
                    // A failure here ends the method with the exception; there is no further
                    // fallback.
                    throw;
                }
            }

            if (!fail)
            {
                // Date and Time are joined with a space and parsed with the current culture. Text
                // that DateTime.Parse cannot read throws FormatException to the caller, since this
                // step is outside any try.
                caseDate = DateTime.Parse(results.DefibConfig.Date + " " + results.DefibConfig.Time);
                // Identifier fills all three id slots, the same way the Wi-Fi branch of getCases
                // uses the catalog ID.
                ret = new ZollEKGCase(caseDate, fileName, results.DefibConfig.Model.ToString(), results.DefibConfig.Identifier, results.DefibConfig.Identifier, results.DefibConfig.Identifier, results.LastName, results.FirstName, results.DefibConfig.SerialNumber);
                if (getResults)
                {
                    ret.results = results;
                }
            }

            return ret;
        }

        public ZollEKGCase ParseZollIncident(string fileName, bool getResults = false)
        {
            DateTime caseDate;
            // Up to three parse attempts, each tried only if the one before threw. First, a parser
            // chosen by the GetDefibData index parses just that index and count. Second, a default
            // factory parser does a full Parse. Third, the basic ParseCase call runs. Only the
            // third rethrows, so the method either returns a case or throws. getResults decides
            // whether the full ParseResults stays on the case.
            var ret = default(ZollEKGCase);
            ParseResults results = null;
            bool fail = false;
            // Starts at (0, 0) so the variable holds a value even when GetDefibData throws.
            var points = new Tuple<int, int>(0, 0);

            try
            {
                points = GetDefibData(fileName);
                // The as cast yields null when the chosen parser is not the extended kind. Parse
                // then throws NullReferenceException, which sends control to the second attempt.
                results = Parse(ZollFactory.CreateParser(fileName, points.Item1) as IDefibParserExtended, fileName, points);
            }
            catch (Exception ex)
            {
                fail = true;
                Log.Error(ex);
                Log.Info("Retrying ZollEKG.ParseZollIncident(): " + fileName);
            }
            if (fail)
            {
                fail = false;
                try
                {
                    // A fresh result object replaces any partial output from the first attempt.
                    // The third attempt also writes its header fields into this same object.
                    results = new ParseResults().Init();
                    (ZollFactory.CreateParser(fileName) as IDefibParserExtended).Parse(fileName, ref results);
                }
                catch (Exception ex)
                {
                    fail = true;
                    Log.Error(ex);
                    Log.Info("Retrying ZollEKG.ParseZollIncident(): " + fileName);
                }
            }
            if (fail)
            {
                fail = false;
                try
                {
                    IDefibParser defParser = null;
                    // Same parser-source choice as in the other overload: _destination when it
                    // ends in a file name, otherwise fileName.
                    if (TransferMethod == "WiFi" || string.IsNullOrWhiteSpace(System.IO.Path.GetFileName(_destination)))
                    {
                        Log.Debug("Using: " + fileName);
                        defParser = ZollFactory.CreateParser(fileName);
                    }
                    else
                    {
                        Log.Debug("Using: " + _destination);
                        defParser = ZollFactory.CreateParser(_destination);
                    }

                    IDefibConfig defConfig = null;
                    string date = string.Empty;
                    string last = string.Empty;
                    string first = string.Empty;
                    IEvent[] events = null;
                    IVital[] vitals = null;
                    defParser.ParseCase(fileName, out defConfig, out date, out last, out first, out events, out vitals);
                    results.DefibConfig = defConfig;
                    results.LastName = last;
                    results.FirstName = first;
                    // Only header fields are copied unless getResults is set; events and vitals
                    // are dropped otherwise.
                    if (getResults)
                    {
                        results.Events = events.ToList();
                        results.Vitals = vitals.ToList();
                    }
                }
                catch (Exception ex)
                {
                    fail = true;
                    throw;
                }
            }

            if (!fail)
            {
                // Same culture-dependent date parse as the other overload; an unreadable date
                // throws to the caller.
                caseDate = DateTime.Parse(results.DefibConfig.Date + " " + results.DefibConfig.Time);
                ret = new ZollEKGCase(caseDate, fileName, results.DefibConfig.Model.ToString(), results.DefibConfig.Identifier, results.DefibConfig.Identifier, results.DefibConfig.Identifier, results.LastName, results.FirstName, results.DefibConfig.SerialNumber);
                if (getResults)
                {
                    ret.results = results;
                }
            }

            return ret;
        }

        public void ParseZollCase(ref ZollEKGCase zollCase)
        {
            // getResults true keeps the full ParseResults on the returned case so they can be
            // moved onto zollCase. Any parse failure propagates to getEvents or the report
            // methods, which log it and return null.
            ZollEKGCase ecase = ParseZollIncident(zollCase.FileName, true);
            zollCase.results = ecase.results;
            // Names come from the fresh parse, replacing whatever the case carried from getCases.
            zollCase.setLastName(zollCase.results.LastName);
            zollCase.setFirstName(zollCase.results.FirstName);
            // MonitorId takes the serial number from the parsed DefibConfig.
            zollCase.MonitorId = zollCase.results.DefibConfig.SerialNumber;
        }

        public EKGBinary getBinary(EKGCase zollCase)
        {
            // Packs the case file for upload. A zip is used when compression succeeds and produces
            // more than 4 bytes; otherwise the raw file is sent. For case.zol the result is named
            // case.zol.zip with display name case.zol. Returns null when the file is missing or an
            // error occurs.
            string fileName = zollCase.FileName;
            string zipFileName = fileName + ".zip";
            try
            {
                if (System.IO.File.Exists(fileName))
                {
                    // Make sure the upload is only a single compressed file.
                    if (System.IO.File.Exists(zipFileName))
                    {
                        System.IO.File.Delete(zipFileName);
                    }
                    try
                    {
                        pelsaZo.Common.Compression.CompressionArchive compressor = new pelsaZo.Common.Compression.CompressionArchive();
                        compressor.UpdateArchive(fileName, zipFileName);
                        // An archive of 4 bytes or less is not used, and the raw file is sent
                        // instead.
                        if (System.IO.File.Exists(zipFileName) && new FileInfo(zipFileName).Length > 4)
                        {
                            fileName = zipFileName;
                        }
                    }
                    catch (Exception ex)
                    {
                        // A compression failure is only logged; the raw file is still read and
                        // returned below.
                        Log.Error("ERROR ZollEKG.getBinary(): Unable to zip file " + fileName, ex);
                    }

                    EKGBinary ret = new EKGBinary();
                    // All bytes are read into memory before the finally deletes the zip, so the
                    // returned binary does not depend on the file still existing.
                    ret.setContents(System.IO.File.ReadAllBytes(fileName));

                    ret.setDisplayName(System.IO.Path.GetFileNameWithoutExtension(fileName));
                    ret.setFileName(System.IO.Path.GetFileName(fileName));

                    return ret;
                }
            }
            catch (Exception ex)
            {
                // The error is shown to the user in a message box, and the method falls through to
                // return null.
                stopListening();
                MessageBox.Show(ex.ToString());
            }
            finally
            {
                // Make sure to clean up the intermediate (zip) file.
                if (System.IO.File.Exists(zipFileName))
                {
                    System.IO.File.Delete(zipFileName);
                }
            }

            // Reached when the case file does not exist or after an error.
            return null;
        }

        /// <summary>
        /// Stops the IOC if active import.
        /// </summary>
        public void stopListening()
        {
            // No-op - stub to allow API's to remain the same.
        }

        /// <summary>
        /// Downloads the case from the monitor if it is not yet present locally (Wi-Fi transfers only).
        /// </summary>
        /// <param name="selectedCase">Case to make available locally.</param>
        internal void CheckWifi(EKGCase selectedCase)
        {
            // Only Wi-Fi cases need fetching, and only once. After the first download the file
            // exists and later calls skip the request.
            if (TransferMethod == "WIFI" && !System.IO.File.Exists(selectedCase.FileName))
            {
                try
                {
                    // CaseID holds the catalog ID string stored by getCases. A value not in Guid
                    // form throws FormatException, which is logged and swallowed. The caller's
                    // later parse then finds no file.
                    Guid caseId = new Guid(selectedCase.CaseID);
                    WebClient.Read(selectedCase.FileName, caseId, true);
                }
                catch (Exception ex)
                {
                    Log.Error("ZollEKG.CheckWifi(): WebClient.Read()", ex);
                }
            }
        }

        // Helper function
        internal static string GetAlarmText(IEvent zollEvent)
        {
            // Turns an alarm-enable event into text; events of any other kind use the camel-case
            // split of their ToString. A HeartRate alarm with Enabled true gives "Heart Rate Alarm
            // Enabled". An AlarmType with no case here gets its split enum name followed by "
            // Alarm" and the suffix.
            string result;

            IEventAlarmEnable eventAlarm = null;
            if (zollEvent is IEventAlarmEnable)
            {
                eventAlarm = (IEventAlarmEnable)zollEvent;
            }
            else
            {
                result = zollEvent.ToString().SplitCamelCase();
                return result;
            }

            // The suffix carries its own leading space, so each branch appends it directly.
            string enableType = eventAlarm.Enabled ? " Enabled" : " Disabled";
            switch (eventAlarm.Alarm)
            {
                case AlarmType.Etco2:
                    result = "ETCO2 Alarm" + enableType;
                    break;
                case AlarmType.HeartRate:
                    result = "Heart Rate Alarm" + enableType;
                    break;
                case AlarmType.InvasiveBloodPressure:
                    result = "Invasive Blood Pressure Alarm" + enableType;
                    break;
                case AlarmType.PulseRate:
                    result = "Pulse Rate Alarm" + enableType;
                    break;
                case AlarmType.NonInvasiveBloodPressure:
                    result = "Non Invasive Blood Pressure Alarm" + enableType;
                    break;
                case AlarmType.RespirationRate:
                    result = "Respiratory Rate Alarm" + enableType;
                    break;
                case AlarmType.Spo2:
                    result = "SPO2 Alarm" + enableType;
                    break;
                case AlarmType.Temperature:
                    result = "Temperature Alarm" + enableType;
                    break;
                case AlarmType.Unknown:
                    result = "Unknown Alarm" + enableType;
                    break;
                default:
                    result = eventAlarm.Alarm.ToString().SplitCamelCase() + " Alarm" + enableType;
                    break;
            }

            return result;
        }

        // Helper function
        internal static string GetAudioText(IEvent zollEvent)
        {
            // Maps audio prompt events to display wording; other event kinds use their split
            // ToString. Several prompts share one text, such as AttachPads and AEDAttachPads, or
            // AdultShockDeliveredCharge and ShockDelivered. Unlisted prompts use their split enum
            // name. CreateEKGEvent puts "Audio Prompt Announcement: " before the result.
            string result;

            IEventAudioPrompt eventAudio = null;
            if (zollEvent is IEventAudioPrompt)
            {
                eventAudio = (IEventAudioPrompt)zollEvent;
            }
            else
            {
                result = zollEvent.ToString().SplitCamelCase();
                return result;
            }

            switch (eventAudio.Prompt)
            {
                case AudioPrompt.AnalysisAttachMiniPadz3Pediatric:
                    result = "Attach Correct Electrodes";
                    break;
                case AudioPrompt.AttachPads:
                    result = "Attach Pads to Patient's Bare Chest";
                    break;
                case AudioPrompt.AEDAttachPads:
                    result = "Attach Pads to Patient's Bare Chest";
                    break;
                case AudioPrompt.AttachMonitoringCable:
                    result = "Attach ECG Electrodes";
                    break;
                case AudioPrompt.ChangeBattery:
                    result = "Change Battery";
                    break;
                case AudioPrompt.ChargingNoTouch:
                    result = "Charging";
                    break;
                case AudioPrompt.CheckElectrode:
                    result = "Check ECG Electrodes";
                    break;
                case AudioPrompt.ContinueCPR:
                    result = "Continue CPR";
                    break;
                case AudioPrompt.CPRTone:
                    result = "CPR Tone";
                    break;
                case AudioPrompt.DeviceMaintenanceReqd:
                    result = "Maintenance Required";
                    break;
                case AudioPrompt.Disarmed:
                    result = "Disarmed";
                    break;
                case AudioPrompt.DoNotTouchPatientNoTouch:
                    result = "Analyzing, Do Not Touch Patient";
                    break;
                case AudioPrompt.DoNotTouchWhileCharging:
                    result = "Charging, Do No Touch Patient";
                    break;
                case AudioPrompt.DoNoTouchPatient:
                    result = "Do Not Touch Patient";
                    break;
                case AudioPrompt.DownloadingData:
                    result = "Downloading Data";
                    break;
                case AudioPrompt.EcgCable:
                    result = "ECG Cable";
                    break;
                case AudioPrompt.EcgMonitoringCable:
                    result = "ECG Monitoring Cable";
                    break;
                case AudioPrompt.IfNewBatteries:
                    result = "If New Batteries";
                    break;
                case AudioPrompt.IfNoCirculation:
                    result = "If no circulation";
                    break;
                case AudioPrompt.IfNoCirculationContinueCPR:
                    result = "If no circulation, continue CPR";
                    break;
                case AudioPrompt.IfNoPulse:
                    result = "If no pulse";
                    break;
                case AudioPrompt.IfNoPulseContinueCPR:
                    result = "If no pulse, continue cpr";
                    break;
                case AudioPrompt.IfNoPulsePerformCPR:
                    result = "If no pulse, start cpr";
                    break;

                case AudioPrompt.AdultShockDeliveredCharge:
                    result = "Shock Delivered";
                    break;
                case AudioPrompt.AnalysisPressShockButton:
                    result = "Press Shock Button";
                    break;
                case AudioPrompt.AnalysisPressTreatmentButton:
                    result = "Press Treatment Button";
                    break;
                case AudioPrompt.AnalysisReplaceBattery:
                    result = "Replace Battery";
                    break;
                case AudioPrompt.AnalysisUsePads:
                    result = "Plug in defib cable";
                    break;
                case AudioPrompt.AnalysisStopCPR:
                    result = "If no circulation, start cpr.";
                    break;
                case AudioPrompt.AnalysisIfNoPulsePerformCPR:
                    result = "If no pulse, start cpr";
                    break;
                case AudioPrompt.AnalyzingMaybeProceedSync:
                    result = "Analyzing";
                    break;
                case AudioPrompt.MoveClear:
                    result = "Keep patient still";
                    break;
                case AudioPrompt.NoData:
                    result = "No Data available.";
                    break;
                case AudioPrompt.None:
                    result = "Unknown Audio";
                    break;
                case AudioPrompt.PlaceRecoveryPosition:
                    result = "Place patient in the recovery position";
                    break;
                case AudioPrompt.PressFlashingShockButton:
                    result = "Press flashing shock Button";
                    break;
                case AudioPrompt.PressFlashTreatmentButton:
                    result = "Press flashing treatment button";
                    break;
                case AudioPrompt.PushFaster:
                    result = "Push faster";
                    break;
                case AudioPrompt.PushHarder:
                    result = "Push harder";
                    break;
                case AudioPrompt.ReleaseShockButton:
                    result = "Release Shock Button";
                    break;
                case AudioPrompt.ReleaseTreatmentButton:
                    result = "Release Treatment Button";
                    break;
                case AudioPrompt.ReplaceElectrode:
                    result = "Replace electrodes";
                    break;
                case AudioPrompt.SemiAutomaticMode:
                    result = "Semi Automatic Mode";
                    break;
                case AudioPrompt.SendFailed:
                    result = "Send Failed";
                    break;
                case AudioPrompt.SendingData:
                    result = "Sending Data";
                    break;
                case AudioPrompt.ShockDelivered:
                    result = "Shock Delivered";
                    break;
                case AudioPrompt.Sprintf:
                    result = "Sprint F";
                    break;
                case AudioPrompt.StartCPR:
                    result = "Start CPR";
                    break;
                case AudioPrompt.StopCPR:
                    result = "Stop CPR";
                    break;
                case AudioPrompt.UnitOK:
                    result = "Unit OK";
                    break;
                case AudioPrompt.UsbConnected:
                    result = "USB Device Connected";
                    break;
                case AudioPrompt.UsbNotRecognized:
                    result = "USB Device Not Recognized";
                    break;
                default:
                     result = eventAudio.Prompt.ToString().SplitCamelCase();
                    break;
            }

            return result;
        }

        // Helper function
        internal static string GetDefibText(IEvent zollEvent)
        {
            // Same pattern for defib state events. Listed states get fixed wording and others
            // their split enum name. CreateEKGEvent uses the result as the whole comment before
            // the type suffix.
            string result;
            IEventDefibState eventDefib = null;
            if (zollEvent is IEventDefibState)
            {
                eventDefib = (IEventDefibState)zollEvent;
            }
            else
            {
                result = zollEvent.ToString().SplitCamelCase();
                return result;
            }

            switch (eventDefib.State)
            {
                case DefibState.AedPaused:
                    result = "AED Paused";
                    break;
                case DefibState.Charging:
                    result = "Defib Charging";
                    break;
                case DefibState.Charged:
                    result = "Defib Charged";
                    break;
                case DefibState.ChargeLeadFailure:
                    result = "Charge Lead Failure";
                    break;
                case DefibState.CpSelfTestFailure:
                    result = "CP Self-Test Failure";
                    break;
                case DefibState.DisarmDueToENChange:
                    result = "Disarm Due to New Energy Selection";
                    break;
                case DefibState.EcgSelfTestFailed:
                    result = "ECG Self-Test Failed";
                    break;
                case DefibState.FirePress:
                    result = "FP Fire Press";
                    break;
                case DefibState.Hold:
                    result = "Defib Hold";
                    break;
                case DefibState.Idle:
                    result = "Defib Idle";
                    break;
                case DefibState.IncompatibleCpVersion:
                    result = "Incompatible CP Version";
                    break;
                case DefibState.IncompatiblePdVersion:
                    result = "Incompatible PD Version";
                    break;
                case DefibState.KeypadSelfTestFailed:
                    result = "Keypad Self-Test Failed";
                    break;
                case DefibState.KeypadSelfTestFailure:
                    result = "Keypad Self-Test Failure";
                    break;
                case DefibState.MonitorLeadII:
                    result = "Monitoring Lead II";
                    break;
                case DefibState.PacerSelfTestFailed:
                    result = "Pacer Self-Test Failed";
                    break;
                case DefibState.PacerUsingDefCalibration:
                    result = "Pacer using Default Calibration";
                    break;
                case DefibState.PdReset:
                    result = "PD Reset";
                    break;
                case DefibState.PrinterOffline:
                    result = "Printer Offline";
                    break;
                case DefibState.PrinterSelfTestFailed:
                    result = "Printer Self-Test Failed";
                    break;
                case DefibState.PrinterSelfTestFailure:
                    result = "Printer Self-Test Failure";
                    break;
                case DefibState.RtcSetFailure:
                    result = "RTC Set Failure";
                    break;
                case DefibState.ShutDownWarning:
                    result = "Shut Down Warning";
                    break;
                default:
                    result = eventDefib.State.ToString().SplitCamelCase();
                    break;
            }

            return result;
        }

        // Helper function
        internal static string GetEcgCableText(IEvent zollEvent)
        {
            // Cable events read "ECG Cable ID: " followed by a description. Unsupported is the
            // exception: it uses its own "Defib Cable ID:" text without that prefix.
            string result;
            IEventEcgCableId eventEcg = null;
            if (zollEvent is IEventEcgCableId)
            {
                eventEcg = (IEventEcgCableId)zollEvent;
            }
            else
            {
                result = zollEvent.ToString().SplitCamelCase();
                return result;
            }

            string eventText = "ECG Cable ID: ";
            switch (eventEcg.EcgCableId)
            {
                case EcgCableId.CprRAdapted:
                    result = eventText + "CPR STAT/CPR D Padz Using R Series Adapter";
                    break;
                case EcgCableId.CprStatDPadz:
                    result = eventText + "CPR Stat Padz or CPR D Padz";
                    break;
                case EcgCableId.DualPuckCpr:
                    result = eventText + "Dual Puck CPR";
                    break;
                case EcgCableId.FiveWireAami:
                    result = eventText + "Five Wire AAMI";
                    break;
                case EcgCableId.FiveWireZoll:
                    result = eventText + "Five Wire ZOLL";
                    break;
                case EcgCableId.FourWireZoll:
                    result = eventText + "Four Wire ZOLL";
                    break;
                case EcgCableId.FullFeaturedExternalPaddles:
                    result = eventText + "Full Featured External Paddles with Buttons";
                    break;
                case EcgCableId.InternalPaddles:
                    result = eventText + "Internal Paddles";
                    break;
                case EcgCableId.InternalPaddlesWithFireButton:
                    result = eventText + "Internal Paddles with Fire Button";
                    break;
                case EcgCableId.MultiLeadECGPreamp:
                    result = eventText + "Multi-Lead ECG Pre-amp No Cable Connected";
                    break;
                case EcgCableId.Mwp:
                    result = eventText + "MWP";
                    break;
                case EcgCableId.OneStepCpr:
                    result = eventText + "One Step with CPR";
                    break;
                case EcgCableId.OneStepEverything:
                    result = eventText + "One Step with Everything";
                    break;
                case EcgCableId.OneStepPace:
                    result = eventText + "One Step with Pacing";
                    break;
                case EcgCableId.OspSingleLead:
                    result = eventText + "Single Lead Cables Using OSP Cable";
                    break;
                case EcgCableId.SingleLeadECGPreamp:
                    result = eventText + "Single Lead ECG Pre-amp.";
                    break;
                case EcgCableId.StatIIOrPediIIPadz:
                    result = eventText + "STAT Padz II or Pedi Padz II";
                    break;
                case EcgCableId.StatIIRAdapted:
                    result = eventText + "STAT Padz II Using R Series Adapter";
                    break;
                case EcgCableId.ThreeWireAami:
                    result = eventText + "Three Wire AAMI";
                    break;
                case EcgCableId.Unsupported:
                    result = "Defib Cable ID: Unsupported Cable or Electrode";
                    break;
                default:
                    result = eventText + eventEcg.EcgCableId.ToString().SplitCamelCase();
                    break;
            }

            return result;
        }

        // Helper function
        internal static string GetElectrodeText(IEvent zollEvent)
        {
            // Electrode events get a type description followed by the fault and impedance values.
            // That detail is appended in every branch, including the default.
            string result;
            IEventElectrode eventElectrode = null;
            if (zollEvent is IEventElectrode)
            {
                eventElectrode = (IEventElectrode)zollEvent;
            }
            else
            {
                result = zollEvent.ToString().SplitCamelCase();
                return result;
            }

            string detail = " - Fault: " + eventElectrode.Fault.ToString() + ", Impedance: " + eventElectrode.Impedance.ToString();
            switch (eventElectrode.Electrode)
            {
                case ElectrodeType.ExternalPadsNoDischarge:
                    result = "External Pads w/o Discharge Buttons" + detail;
                    break;
                case ElectrodeType.InternalPaddle:
                    result = "Three Lead Cable" + detail;
                    break;
                case ElectrodeType.InternalPaddlesAttached:
                    result = "Internal Paddles" + detail;
                    break;
                case ElectrodeType.InternalPaddles:
                    result = "Internal Paddles" + detail;
                    break;
                default:
                    result = eventElectrode.Electrode.ToString().SplitCamelCase() + detail;
                    break;
            }

            return result;
        }

        #region Transfer Methods
        /// <summary>
        /// Gets the transfer method currently being used to download defib data.
        /// </summary>
        private string TransferMethod
        {
            // Read from the configuration file on every access rather than cached, so each
            // comparison in this class sees the setting as it is at that moment.
            get { return Util.GetAppSetting(_configFile, "ZollTransmitMethod", null, false); }
        }

        /// <summary>
        /// Gets or sets the timer that reports processing progress.
        /// </summary>
        private System.Timers.Timer processTimer
        {
            get
            {
                return _processTimer;
            }

            // The synchronized setter moves the Elapsed handler from the old timer to the new one.
            // A timer replaced by a later branch then stops driving progress even if it is still
            // running.
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                if (_processTimer != null)
                {
                    _processTimer.Elapsed -= processTimer_Elapsed;
                }
                _processTimer = value;
                if (_processTimer != null)
                {
                    _processTimer.Elapsed += processTimer_Elapsed;
                }
            }
        }

        /// <summary>
        /// Gets the Web client currently selected for communicating with defibs over wifi.
        /// </summary>
        internal IWebServiceClient WebClient
        {
            get
            {
                // Create if first time used.
                if (_client == null)
                {
                    // Created on first use with WebServiceType.Aiden and kept for catalog listing
                    // and downloads. getCases sets its BaseURL before use.
                    _client = WebServiceClient.Create(WebServiceType.Aiden);
                }
                return _client;
            }
        }

        /// <summary>
        /// Gets the open file object instance.
        /// </summary>
        public OpenFileDialog OpenFile
        {
            get
            {
                if (_openFile == null)
                {
                    // Single-selection dialog used only by the USB branch, where picking any file
                    // selects its folder as the source. It is created once and reused.
                    _openFile = new OpenFileDialog();
                    _openFile.Multiselect = false;
                    _openFile.InitialDirectory = "C:\\\\";
                    _openFile.CheckPathExists = true;
                    _openFile.DereferenceLinks = false;
                    _openFile.ShowHelp = true;
                }

                return _openFile;
            }
        }

        /// <summary>
        /// Gets the Bluetooth instance to transfer from defib over Bluetooth.
        /// </summary>
        private BluetoothTransfer _transferBT
        {
            get
            {
                return __transferBT;
            }

            // Each transfer wrapper follows this pattern. The synchronized setter detaches
            // TransferProgress from the old object and attaches it to the new one, so only the
            // current object reports progress. The Bluetooth object is subscribed through its
            // SerialTransfer view.
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                if (__transferBT != null)
                    ((SerialTransfer) __transferBT).Progress -= TransferProgress;
                __transferBT = value;
                if (__transferBT != null)
                    ((SerialTransfer) __transferBT).Progress += TransferProgress;
            }
        }

        public BluetoothTransfer TransferBT
        {
            get
            {
                if (_transferBT == null)
                {
                    // The license check runs before the first transfer object is created. Later
                    // calls reuse the same object and its progress subscription.
                    CheckZollLicense();
                    _transferBT = new BluetoothTransfer();
                }

                return _transferBT;
            }
        }

        /// <summary>
        /// Gets the SerialTransfer instance to transfer from defib over serial cable.
        /// </summary>
        private SerialTransfer _transferSerial
        {
            get
            {
                return __transferSerial;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                if (__transferSerial != null)
                {
                    __transferSerial.Progress -= TransferProgress;
                }
                __transferSerial = value;
                if (__transferSerial != null)
                {
                    __transferSerial.Progress += TransferProgress;
                }
            }
        }

        public SerialTransfer TransferSerial
        {
            get
            {
                if (_transferSerial == null)
                {
                    // Same lazy creation as TransferBT, with the license check before the object
                    // is made.
                    CheckZollLicense();
                    _transferSerial = new SerialTransfer();
                }

                return _transferSerial;
            }
        }

        /// <summary>
        /// Gets the IrdaTransfer instance to transfer from defib over infrared.
        /// </summary>
        private IrdaTransferAed _transferIRDA
        {
            get
            {
                return __transferIRDA;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                if (__transferIRDA != null)
                    __transferIRDA.Progress -= TransferProgress;
                __transferIRDA = value;
                if (__transferIRDA != null)
                    __transferIRDA.Progress += TransferProgress;
            }
        }

        public IrdaTransferAed TransferIRDA
        {
            get
            {
                if (_transferIRDA == null)
                {
                    CheckZollLicense();
                    _transferIRDA = new IrdaTransferAed();
                }

                return _transferIRDA;
            }
        }

        /// <summary>
        /// Gets the FlashTransfer instance to transfer from defib over a data card.
        /// </summary>
        private FlashTransfer _transferCard
        {
            get
            {
                return __transferCard;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                if (__transferCard != null)
                {
                    __transferCard.Progress -= TransferProgress;
                }
                __transferCard = value;
                if (__transferCard != null)
                {
                    __transferCard.Progress += TransferProgress;
                }
            }
        }

        public FlashTransfer TransferCard
        {
            get
            {
                if (_transferCard == null)
                {
                    CheckZollLicense();
                    _transferCard = new FlashTransfer();
                    // The reader type is set to Unknown before first use and is not taken from
                    // configuration. MemoryWindow is set per import in getCases.
                    _transferCard.ReaderType = FlashReaderType.Unknown;
                }

                return _transferCard;
            }
        }

        /// <summary>
        /// Reports download progress from the active transfer.
        /// </summary>
        /// <param name="percent">Percentage of the download completed.</param>
        internal void TransferProgress(int percent)
        {
            // A report below 1 percent while _firstTime is set marks the import as running and
            // raises caseDownload. Every report, including that one, is then forwarded to
            // caseDownloadProgress.
            if (percent < 1 && _firstTime)
            {
                _importInProgress = true;
                var caseDownloadInvoke = caseDownloadEvent;
                caseDownloadInvoke?.Invoke();
            }
            var caseDownloadProgressInvoke = caseDownloadProgressEvent;
            caseDownloadProgressInvoke?.Invoke(percent);
        }

        private void processTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // System.Timers.Timer raises Elapsed on a thread-pool thread here, since no
            // synchronizing object is set, so caseProcessingProgress handlers run off the UI
            // thread. Each tick adds 1 up to 100. The tick after 100 stops the timer and resets
            // the counter to 0 for the next run.
            if (processingProgress < 100)
            {
                processingProgress++;
                var caseProcessingProgressInvoke = caseProcessingProgressEvent;
                caseProcessingProgressInvoke?.Invoke(processingProgress);
            }
            else
            {
                processTimer.Stop();
                processingProgress = 0;
            }
        }
        #endregion // End of transfer methods.

        #region Time Processing
        /// <summary>
        /// Gets the options DataTable containing the event configuration options.
        /// </summary>
        internal DataTable EventConfigOptions
        {
            get
            {
                // First access loads SERVICE_MDT_ZOLL_EVENTS from the options DataSet and clears
                // every value derived from it. VitalsInterval, PreselectBP and the three
                // event-type lists are then rebuilt from this table.
                if (_eventConfigOptions == null)
                {
                    _eventConfigOptions = _options.Tables["SERVICE_MDT_ZOLL_EVENTS"];
                    _vitalsInterval = -1;
                    _ignoreEventTypes = null;
                    _hideEventTypes = null;
                    _selectEventTypes = null;
                    _preselectBP = default(bool?);
                }
                return _eventConfigOptions;
            }

            set
            {
                // Assigning null clears the derived caches as well, and the next get reloads the
                // table from _options.
                if (_eventConfigOptions == null || !_eventConfigOptions.Equals(value))
                {
                    _eventConfigOptions = value;
                    if (value == null)
                    {
                        _vitalsInterval = -1;
                        _ignoreEventTypes = null;
                        _hideEventTypes = null;
                        _selectEventTypes = null;
                        _preselectBP = default(bool?);
                    }
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether we should automatically select BP vitals on import.
        /// </summary>
        internal bool PreselectBP
        {
            get
            {
                if (! _preselectBP.HasValue)
                {
                    // Defaults to true when no row with Event_Id -1 exists. With such a row,
                    // Event_Value 0 gives false and any other value gives true, including the
                    // int.MinValue default passed to intValue.
                    _preselectBP = true;
                    DataRow[] eventOptions = this.EventConfigOptions.Select("Event_Id = " + ((int)lanroRia.PreselectBPVitalsforImport).ToString());
                    if (eventOptions.Length > 0)
                    {
                        int eventValue = eventOptions[0].intValue("Event_Value", int.MinValue);
                        _preselectBP = (bool?)(eventValue == 0 ? false : true);
                    }
                }
                return _preselectBP.Value;
            }
        }

        /// <summary>
        /// Gets the options DataTable containing the report configuration options.
        /// </summary>
        internal DataTable ReportConfigOptions
        {
            get
            {
                if (_reportConfigOptions == null)
                {
                    // Loaded once from SERVICE_MDT_ZOLL_REPORTS. Unlike EventConfigOptions,
                    // nothing in this class clears it.
                    _reportConfigOptions = _options.Tables["SERVICE_MDT_ZOLL_REPORTS"];
                }
                return _reportConfigOptions;
            }
        }

        #region Static Log and License

        public static log4net.ILog Log
        {
            get
            {
                if (_log == null)
                {
                    // Logger named after this getter's declaring type, ZollEKG, and shared by all
                    // instances.
                    _log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
                }

                return _log;
            }
        }
        #endregion

        /// <summary>
        /// The number of seconds that should elapse between retrieving vitals.
        /// </summary>
        public int VitalsInterval
        {
            get
            {
                if (_vitalsInterval == -1)
                {
                    // Uses the first row whose VS_IMPORT_INTERVAL is not null; with no such row
                    // the interval is 0. The value stays cached until EventConfigOptions resets it
                    // to -1.
                    DataRow[] vitalsrow = EventConfigOptions.Select("Not VS_IMPORT_INTERVAL is Null");
                    if (vitalsrow.Length > 0)
                    {
                        DataRow vitalsRow = vitalsrow[0];
                        _vitalsInterval = Conversions.ToInteger(vitalsRow["VS_IMPORT_INTERVAL"]);
                    }
                    else
                    {
                        _vitalsInterval = 0;
                    }
                }

                return _vitalsInterval;
            }
        }

        public List<EventType> IgnoreEventTypes
        {
            get
            {
                if (_ignoreEventTypes == null)
                {
                    // Configuration value 0 marks ignored types. A null result from a failed
                    // lookup is tried again on the next access, since the null test repeats.
                    _ignoreEventTypes = GetEventImportTypes(0);
                }
                return _ignoreEventTypes;
            }
        }

        public List<EventType> SelectEventTypes
        {
            get
            {
                if (_selectEventTypes == null)
                {
                    // Configuration value 1 marks types that getEvents preselects.
                    _selectEventTypes = GetEventImportTypes(1);
                }
                return _selectEventTypes;
            }
        }

        public List<EventType> HideEventTypes
        {
            get
            {
                if (_hideEventTypes == null)
                {
                    // Configuration value 3 marks types that getEvents leaves out of its list
                    // entirely.
                    _hideEventTypes = GetEventImportTypes(3);
                }
                return _hideEventTypes;
            }
        }
        #endregion

        #region Zoll License and Parsing

        public static ZOLL.CodeData.License.License ZollLicense
        {
            get
            {
                if (_zollLicense == null)
                {
                    // Created once per process and shared. CheckZollLicense reads this property
                    // before the parser factory and each transfer object are made.
                    _zollLicense = new ZOLL.CodeData.License.License();
                    _zollLicense.Key = "YOUR-ZOLL-LICENSE-KEY";
                }

                return _zollLicense;
            }
        }

        public static ParserFactory ZollFactory
        {
            get
            {
                if (_zollFactory == null)
                {
                    // The license check runs before the first factory is created. All later
                    // callers reuse the same ParserFactory.
                    CheckZollLicense();
                    _zollFactory = new ParserFactory();
                }

                return _zollFactory;
            }
        }

        /// <summary>
        /// Creates an EKGEvent instance from the specified event.
        /// </summary>
        /// <param name="zollEvent">ZollEvent instance to create a EKGEvent instance from.</param>
        /// <param name="startTime">Start time for the event.</param>
        /// <returns></returns>
        internal EKGEvent CreateEKGEvent(IEvent zollEvent, DateTime startTime)
        {
            // Builds a display event. Its time is startTime plus the event's Second offset, its ID
            // is the numeric EventType value as text, and its comment is a type-specific phrase.
            // Details are added when the event object implements the matching interface. A Shock
            // event at Second 90 with Count 2 and Joules 200 gets startTime plus 90 s and "Shock
            // Delivered - Count: 2, Energy Setting: 200 - Shock".
            EKGEvent returnEvent = new EKGEvent();
            returnEvent.setDT(startTime.AddSeconds(zollEvent.Second));
            // This ID is the library's EventType number, not a lanroRia configuration ID.
            returnEvent.setEventID(((int)zollEvent.Type).ToString());
            
            switch (zollEvent.Type)
            {
                case EventType.AlarmButtonStatus:
                    returnEvent.setComment("Alarm Button Status");
                    break;
                case EventType.AlarmEnabled:
                    returnEvent.setComment(GetAlarmText(zollEvent));
                    break;
                case EventType.Etco2Alarm:
                    returnEvent.setComment("ETCO2 Alarm");
                    break;
                case EventType.HeartRateAlarm:
                    returnEvent.setComment("Heart Rate Alarm");
                    break;
                case EventType.InvasiveBPAlarm:
                    returnEvent.setComment("Invasive B/P Alarm");
                    break;
                case EventType.NonInvasiveBPAlarm:
                    returnEvent.setComment("Non-invasive B/P Alarm");
                    break;
                case EventType.RespirationAlarms:
                    returnEvent.setComment("Respiratory Rate Alarm");
                    break;
                case EventType.AlarmSettingChanged:
                    returnEvent.setComment("Alarm Setting Changed");
                    // Each detailed case sets a base phrase first and extends it only after a type
                    // test. An event object lacking the interface still gets the base text.
                    if (zollEvent is IEventAlarmSettings)
                    {
                        var alarmSettings = (IEventAlarmSettings)zollEvent;
                        returnEvent.setComment(returnEvent.comment + " - Setting: " + alarmSettings.Alarm.ToString().SplitCamelCase() + ", Enabled: " + alarmSettings.Enable.ToString() + ", Threshold-Low: " + alarmSettings.Low.ToString() + ", Threshold-High: " + alarmSettings.High.ToString());
                    }
                    break;
                case EventType.SPO2Alarms:
                    returnEvent.setComment("SPO2 Alarm");
                    break;
                case EventType.TemperatureAlarm:
                    returnEvent.setComment("Temperature Alarm");
                    break;
                case EventType.AnalysisCheckPatient:
                    returnEvent.setComment("Check Patient");
                    break;
                case EventType.AnalysisECGTooLarge:
                    returnEvent.setComment("Unable to Anaylize ECG Too Large");
                    break;
                case EventType.AnalysisECGTooSmall:
                    returnEvent.setComment("Unable to Anaylize ECG Too Narrow");
                    break;
                case EventType.AnalysisHalted:
                    returnEvent.setComment("ECG Analysis Halted");
                    break;
                case EventType.AnalysisNoisyECG:
                    returnEvent.setComment("Unable to Anaylize ECG Too Noisy");
                    break;
                case EventType.AnalysisNoShockAdvised:
                    returnEvent.setComment("No Shock Advised");
                    break;
                case EventType.AnalysisPadsOff:
                    returnEvent.setComment("Pads Off Patient");
                    break;
                case EventType.AnalysisPadsShort:
                    returnEvent.setComment("Pads Short");
                    break;
                case EventType.AnalysisStarted:
                    returnEvent.setComment("ECG Analysis Started");
                    break;
                case EventType.AnalysisShockAdvised:
                    returnEvent.setComment("Shock Advised");
                    break;
                case EventType.AsyncPaced:
                    returnEvent.setComment("Asynchronous Pacing");
                    if (zollEvent is IEventAsyncPace)
                    {
                        // Enabled state is appended as the word "Enabled" or "Disabled".
                        returnEvent.setComment(returnEvent.comment + ": " + (((IEventAsyncPace)zollEvent).Enabled ? "Enabled" : "Disabled"));
                    }
                    break;
                case EventType.AudioPrompt:
                    returnEvent.setComment("Audio Prompt Announcement");
                    if (zollEvent is IEventAudioPrompt)
                    {
                        returnEvent.setComment(returnEvent.comment + ": " + GetAudioText(zollEvent));
                    }
                    break;
                case EventType.Card:
                    returnEvent.setComment("Memory Card Insertion has been detected.");
                    if (zollEvent is IEventCard)
                    {
                        returnEvent.setComment(returnEvent.comment + " Card Number: " + ((IEventCard)zollEvent).CardNumber.ToString());
                    }
                    break;
                case EventType.CaseEnd:
                    returnEvent.setComment("End of case");
                    break;
                case EventType.Codemarker:
                    returnEvent.setComment("Code Marker");
                    if (zollEvent is IEventCodemarker)
                    {
                        returnEvent.setComment(returnEvent.comment + ": " + ((IEventCodemarker)zollEvent).Description);
                    }
                    break;
                case EventType.DefibState:
                    returnEvent.setComment(GetDefibText(zollEvent));
                    break;
                case EventType.EcgCableId:
                    returnEvent.setComment(GetEcgCableText(zollEvent));
                    break;
                case EventType.Electrode:
                    returnEvent.setComment(GetElectrodeText(zollEvent));
                    break;
                case EventType.Etco2Compensation:
                    returnEvent.setComment("ETCO2 Compensation");
                    if (zollEvent is IEventEtco2Compensation)
                    {
                        returnEvent.setComment(returnEvent.comment + " - Type: " + ((IEventEtco2Compensation)zollEvent).Compensation.ToString());
                    }
                    break;
                case EventType.Gain:
                    returnEvent.setComment("Gain Changed");
                    if (zollEvent is IEventGain)
                    {
                        returnEvent.setComment(returnEvent.comment + " - Setting: " + ((IEventGain)zollEvent).Gain.ToString());
                    }
                    break;
                case EventType.InvasiveBPAlarmEnabled:
                    returnEvent.setComment("Invasive B/P Alarm Change");
                    if (zollEvent is IEventIbpAlarmEnable)
                    {
                        returnEvent.setComment(returnEvent.comment + " - Channel: " + ((IEventIbpAlarmEnable)zollEvent).Channel.ToString() + ", Enabled: " + ((IEventIbpAlarmEnable)zollEvent).Enabled.ToString());
                    }
                    break;
                case EventType.InvasiveBPPulsatileAlarm:
                    returnEvent.setComment("Invasive B/P Pulsatile Alarm");
                    if (zollEvent is IEventIbpPulseAlarm)
                    {
                        returnEvent.setComment(returnEvent.comment + " - Channel: " + ((IEventIbpPulseAlarm)zollEvent).Channel.ToString() + ", Alarm: " + ((IEventIbpPulseAlarm)zollEvent).Status.ToString());
                    }
                    break;
                case EventType.InvasiveBPZero:
                    returnEvent.setComment("Invasive B/P Transducer Zeroed");
                    if (zollEvent is IEventIbpZero)
                    {
                        returnEvent.setComment(returnEvent.comment + " - Channel: " + ((IEventIbpZero)zollEvent).Channel.ToString() + ", Status: " + ((IEventIbpZero)zollEvent).Status.ToString());
                    }
                    break;
                case EventType.ImpedanceFault:
                    returnEvent.setComment("Impedance Fault");
                    break;
                case EventType.Lead:
                    returnEvent.setComment("Current Lead");
                    if (zollEvent is IEventLead)
                    {
                        returnEvent.setComment(returnEvent.comment + ": " + ((IEventLead)zollEvent).Lead.ToString());
                    }
                    break;
                case EventType.NonInvasiveBPMode:
                    returnEvent.setComment("NIBP Current Mode");
                    if (zollEvent is IEventNibpMode)
                    {
                        returnEvent.setComment(returnEvent.comment + ": " + ((IEventNibpMode)zollEvent).Mode.ToString());
                    }
                    break;
                case EventType.PacerCurrent:
                    returnEvent.setComment("Pacing Current");
                    if (zollEvent is IEventPaceCurrent)
                    {
                        returnEvent.setComment(returnEvent.comment + " - Setting: " + ((IEventPaceCurrent)zollEvent).Current.ToString());
                    }
                    break;
                case EventType.PacerRateChange:
                    returnEvent.setComment("Pacing Rate");
                    if (zollEvent is IEventPaceRate)
                    {
                        returnEvent.setComment(returnEvent.comment + ": " + ((IEventPaceRate)zollEvent).Rate.ToString());
                    }
                    break;
                case EventType.PacerState:
                    returnEvent.setComment("Pacer ");
                    if (zollEvent is IEventPace)
                    {
                        returnEvent.setComment(returnEvent.comment + ((IEventPace)zollEvent).State.ToString().SplitCamelCase());
                    }
                    break;
                case EventType.Paddle:
                    returnEvent.setComment("Paddle ");
                    if (zollEvent is IEventPaddle)
                    {
                        returnEvent.setComment(returnEvent.comment + ((IEventPaddle)zollEvent).Paddle.ToString());
                    }
                    break;
                case EventType.PatientCurrent:
                    returnEvent.setComment("Patient Current ");
                    if (zollEvent is IEventPatientCurrent)
                    {
                        returnEvent.setComment(returnEvent.comment + ((IEventPatientCurrent)zollEvent).Amps.ToString() + " Amps");
                    }
                    break;
                case EventType.PatientImpedance:
                    returnEvent.setComment("Patient Impedance ");
                    if (zollEvent is IEventPatientImpedance)
                    {
                        returnEvent.setComment(returnEvent.comment + ((IEventPatientImpedance)zollEvent).Ohms.ToString() + " Ohms");
                    }
                    break;
                case EventType.PowerOn:
                    returnEvent.setComment("Power On");
                    if (zollEvent is IEventPowerOn)
                    {
                        returnEvent.setComment(returnEvent.comment + " - Start-up Type: " + ((IEventPowerOn)zollEvent).PowerUpType.ToString().SplitCamelCase());
                    }
                    break;
                case EventType.PowerStatus:
                    returnEvent.setComment("Power Status");
                    if (zollEvent is IEventPowerStatus)
                    {
                        returnEvent.setComment(returnEvent.comment + " - AC: " + ((IEventPowerStatus)zollEvent).AcStatus.ToString().SplitCamelCase() + ", Battery: " + ((IEventPowerStatus)zollEvent).BatteryStatus.ToString().SplitCamelCase());
                    }
                    break;
                case EventType.Recorder:
                    returnEvent.setComment("Recorder");
                    if (zollEvent is IEventRecorderMode)
                    {
                        // Any recorder mode other than Printing reads as "Not Printing".
                        returnEvent.setComment(returnEvent.comment + (((IEventRecorderMode)zollEvent).Mode == RecorderMode.Printing ? " Printing" : " Not Printing"));
                    }
                    break;
                case EventType.ECGAnalysisSegment:
                    returnEvent.setComment("Rhythm Segment Analysis");
                    if (zollEvent is IEventSaInterval)
                    {
                        var eventInt = (IEventSaInterval)zollEvent;
                        // Three segment flags become one line. True, false, true gives "Segment 1:
                        // Shockable, Segment 2: Not Shockable, Segment 3: Shockable".
                        returnEvent.setComment(returnEvent.comment + " - Segment 1: " + (eventInt.Segment1 ? "Shockable, " : "Not Shockable, ") + "Segment 2: " + (eventInt.Segment2 ? "Shockable, " : "Not Shockable, ") + "Segment 3: " + (eventInt.Segment3 ? "Shockable" : "Not Shockable"));
                    }
                    break;
                case EventType.SANoise:
                    returnEvent.setComment("Noisy Segments");
                    if (zollEvent is IEventSaNoise)
                    {
                        returnEvent.setComment(returnEvent.comment + " - # during analysis: " + ((IEventSaNoise)zollEvent).NoisySegments.ToString());
                    }
                    break;
                case EventType.spO2Settings:
                    returnEvent.setComment("SpO2");
                    if (zollEvent is IEventSettingsSpo2)
                    {
                        returnEvent.setComment(returnEvent.comment + " - Sensitivity: " + ((IEventSettingsSpo2)zollEvent).Sensitivity.ToString() + ", Average Time: " + ((IEventSettingsSpo2)zollEvent).AverageTimeInSeconds.ToString() + " sec.");
                    }
                    break;
                case EventType.Shock:
                    returnEvent.setComment("Shock Delivered");
                    if (zollEvent is IEventShock)
                    {
                        returnEvent.setComment(returnEvent.comment + " - Count: " + ((IEventShock)zollEvent).Count.ToString() + ", Energy Setting: " + ((IEventShock)zollEvent).Joules.ToString());
                    }
                    break;
                case EventType.ShockDelivered:
                    returnEvent.setComment("Shock Delivered");
                    if (zollEvent is IEventShockDelivered)
                    {
                        returnEvent.setComment(returnEvent.comment + " - Energy Delivered: " + ((IEventShockDelivered)zollEvent).Joules.ToString() + " Joules");
                    }
                    break;
                case EventType.SyncMode:
                    returnEvent.setComment("Sync Mode");
                    if (zollEvent is IEventSyncMode)
                    {
                        returnEvent.setComment(returnEvent.comment + " - Status: " + ((IEventSyncMode)zollEvent).SyncState.ToString() + ", Enabled: " + ((IEventSyncMode)zollEvent).Enabled.ToString());
                    }
                    break;
                case EventType.SystemMode:
                    returnEvent.setComment("Defibrillator Mode");
                    if (zollEvent is IEventSystemMode)
                    {
                        returnEvent.setComment(returnEvent.comment + ": " + ((IEventSystemMode)zollEvent).Mode.ToString());
                    }
                    break;
                case EventType.TwelveLeadAcquisition:
                    returnEvent.setComment("12-Lead Acquisition");
                    if (zollEvent is IEventTwelveLeadAcquisition)
                    {
                        returnEvent.setComment(returnEvent.comment + " - Status: " + ((IEventTwelveLeadAcquisition)zollEvent).Action.ToString());
                    }
                    break;
                case EventType.TwelveLeadAnalysis:
                    returnEvent.setComment("12-Lead Analysis");
                    if (zollEvent is IEventTwelveLeadAnalysis)
                    {
                        returnEvent.setComment(returnEvent.comment + " - Status: " + ((IEventTwelveLeadAnalysis)zollEvent).Action.ToString());
                    }
                    break;
                case EventType.Transmit:
                    returnEvent.setComment("Data Transmission");
                    if (zollEvent is IEventXmit)
                    {
                        returnEvent.setComment(returnEvent.comment + " - Method: " + ((IEventXmit)zollEvent).Method.ToString() + ", Phone Number: " + ((IEventXmit)zollEvent).Number);
                    }
                    break;
                case EventType.PatientMode:
                    returnEvent.setComment("Patient Mode");
                    if (zollEvent is IEventPatientMode)
                    {
                        returnEvent.setComment(returnEvent.comment + ": " + ((IEventPatientMode)zollEvent).PatientMode.ToString());
                    }
                    break;
                case EventType.ComponentStatus:
                    returnEvent.setComment("Component ");
                    if (zollEvent is IEventComponentStatus)
                    {
                        returnEvent.setComment(returnEvent.comment + ((IEventComponentStatus)zollEvent).Component.ToString() + ": " + ((IEventComponentStatus)zollEvent).ComponentStatus.ToString());
                    }
                    break;
                // Types with no case keep whatever comment a new EKGEvent starts with, and the
                // suffix below is still added.
                default:
                    break;
            }

            // Every event ends with " - " and its split EventType name, so detailed comments also
            // name their type.
            returnEvent.setComment(returnEvent.comment + " - " + zollEvent.Type.ToString().SplitCamelCase());

            return returnEvent;
        }

        /// <summary>
        /// Returns the library event types whose configuration row has EVENT_VALUE equal to
        /// importType (0 ignore, 1 select, 3 hide, as used by the properties above). Rows are
        /// translated through lanroRia IDs, and some IDs expand to two types: ID 5 adds
        /// AnalysisStarted and RhythmAnalysisStarted. Unknown IDs add nothing and duplicates are
        /// kept. Any failure is logged and returns null.
        /// </summary>
        internal List<EventType> GetEventImportTypes(int importType)
        {
            try
            {
                List<EventType> types = new List<EventType>();

                // importType is joined into the DataTable filter text. EVENT_ID is read with
                // intValue and an int.MinValue default, which matches no case.
                DataRow[] rows = EventConfigOptions.Select("Not EVENT_VALUE is Null And EVENT_VALUE = " + importType);
                for (int i = 0; i <= rows.Length - 1; i++)
                {
                    switch (rows[i].intValue("EVENT_ID", int.MinValue))
                    {
                        case (int)lanroRia.PowerOn:
                            types.Add(EventType.PowerOn);
                            break;
                        case (int)lanroRia.Card:
                            types.Add(EventType.Card);
                            break;
                        case (int)lanroRia.Lead:
                            types.Add(EventType.Lead);
                            break;
                        case (int)lanroRia.Gain:
                            types.Add(EventType.Gain);
                            break;
                        case (int)lanroRia.RhythmAnalysisStarted:
                            types.Add(EventType.AnalysisStarted);
                            types.Add(EventType.RhythmAnalysisStarted);
                            break;
                        case (int)lanroRia.RhythmAnalysisPadsOff:
                            types.Add(EventType.AnalysisPadsOff);
                            break;
                        case (int)lanroRia.RhythmAnalysisHalted:
                            types.Add(EventType.RhythmAnalysisHalted);
                            types.Add(EventType.AnalysisHalted);
                            break;
                        case (int)lanroRia.RhythmAnalysisNoisyECG:
                            types.Add(EventType.RhythmAnalysisNoisyECG);
                            types.Add(EventType.AnalysisNoisyECG);
                            break;
                        case (int)lanroRia.RhythmAnalysisShockAdvised:
                            types.Add(EventType.AnalysisShockAdvised);
                            types.Add(EventType.RhythmAnalysisShockAdvised);
                            break;
                        case (int)lanroRia.RhythmAnalysisNoShockAdvised:
                            types.Add(EventType.AnalysisNoShockAdvised);
                            types.Add(EventType.RhythmAnalysisNoShockAdvised);
                            break;
                        case (int)lanroRia.RhythmAnalysisCheckPatient:
                            types.Add(EventType.AnalysisCheckPatient);
                            break;
                        case (int)lanroRia.RhythmAnalysisPadsShort:
                            types.Add(EventType.AnalysisPadsShort);
                            break;
                        case (int)lanroRia.RhythmAnalysisECGTooLarge:
                            types.Add(EventType.AnalysisECGTooLarge);
                            break;
                        case (int)lanroRia.RhythmAnalysisECGTooSmall:
                            types.Add(EventType.AnalysisECGTooSmall);
                            break;
                        case (int)lanroRia.Codemarker:
                            types.Add(EventType.Codemarker);
                            // Codemarker rows also add CodeLog, so code-log events follow the code
                            // marker setting.
                            types.Add(EventType.CodeLog);
                            break;
                        case (int)lanroRia.DefibState:
                            types.Add(EventType.DefibState);
                            break;
                        case (int)lanroRia.Shock:
                            types.Add(EventType.Shock);
                            break;
                        case (int)lanroRia.ImpedanceFault:
                            types.Add(EventType.ImpedanceFault);
                            break;
                        case (int)lanroRia.SyncMode:
                            types.Add(EventType.SyncMode);
                            break;
                        case (int)lanroRia.Paddle:
                            types.Add(EventType.Paddle);
                            break;
                        case (int)lanroRia.SystemMode:
                            types.Add(EventType.SystemMode);
                            break;
                        case (int)lanroRia.PacerRateChange:
                            types.Add(EventType.PacerRateChange);
                            break;
                        case (int)lanroRia.PacerCurrent:
                            types.Add(EventType.PacerCurrent);
                            break;
                        case (int)lanroRia.AlarmEnabled:
                            types.Add(EventType.AlarmEnabled);
                            // An alarm-enabled row also covers alarm setting changes.
                            types.Add(EventType.AlarmSettingChanged);
                            break;
                        case (int)lanroRia.ETCO2Compensation:
                            types.Add(EventType.Etco2Compensation);
                            break;
                        case (int)lanroRia.NonInvasiveBPMode:
                            types.Add(EventType.NonInvasiveBPMode);
                            break;
                        case (int)lanroRia.Recorder:
                            types.Add(EventType.Recorder);
                            // A recorder row covers both Recorder and RecorderStatus events.
                            types.Add(EventType.RecorderStatus);
                            break;
                        case (int)lanroRia.Transmit:
                            types.Add(EventType.Transmit);
                            break;
                        case (int)lanroRia.SAInterval:
                            types.Add(EventType.ECGAnalysisSegment);
                            break;
                        case (int)lanroRia.SANoise:
                            types.Add(EventType.SANoise);
                            break;
                        case (int)lanroRia.PacerState:
                            types.Add(EventType.PacerState);
                            break;
                        case (int)lanroRia.ShockDelivered:
                            types.Add(EventType.ShockDelivered);
                            break;
                        case (int)lanroRia.PatientImpedance:
                            types.Add(EventType.PatientImpedance);
                            break;
                        case (int)lanroRia.PatientCurrent:
                            types.Add(EventType.PatientCurrent);
                            break;
                        case (int)lanroRia.TwelveLeadAnalysis:
                            types.Add(EventType.TwelveLeadAnalysis);
                            break;
                        case (int)lanroRia.TwelveLeadAquisition:
                            types.Add(EventType.TwelveLeadAcquisition);
                            break;
                        case (int)lanroRia.InvasiveBPAlarmEnabled:
                            // ID 37 maps to InvasiveBPAlarm, the same type as ID 47, so either row
                            // yields it.
                            types.Add(EventType.InvasiveBPAlarm);
                            break;
                        case (int)lanroRia.InvasiveBPPulsatileAlarm:
                            types.Add(EventType.InvasiveBPPulsatileAlarm);
                            break;
                        case (int)lanroRia.InvasiveBPZero:
                            types.Add(EventType.InvasiveBPZero);
                            break;
                        case (int)lanroRia.AsyncPaced:
                            types.Add(EventType.AsyncPaced);
                            break;
                        case (int)lanroRia.Electrode:
                            types.Add(EventType.Electrode);
                            break;
                        case (int)lanroRia.HeartRateAlarm:
                            types.Add(EventType.HeartRateAlarm);
                            break;
                        case (int)lanroRia.SPO2Alarms:
                            types.Add(EventType.SPO2Alarms);
                            break;
                        case (int)lanroRia.RespirationAlarms:
                            types.Add(EventType.RespirationAlarms);
                            break;
                        case (int)lanroRia.ETCO2Alarm:
                            types.Add(EventType.Etco2Alarm);
                            break;
                        case (int)lanroRia.TemperatureAlarm:
                            types.Add(EventType.TemperatureAlarm);
                            break;
                        case (int)lanroRia.InvasiveBPAlarm:
                            types.Add(EventType.InvasiveBPAlarm);
                            break;
                        case (int)lanroRia.NonInvasiveBPAlarm:
                            types.Add(EventType.NonInvasiveBPAlarm);
                            break;
                        case (int)lanroRia.AudioPrompt:
                            types.Add(EventType.AudioPrompt);
                            break;
                        case (int)lanroRia.AdaptiveFilterState:
                            types.Add(EventType.AdaptiveFilterState);
                            break;
                        case (int)lanroRia.AlarmButtonStatus:
                            types.Add(EventType.AlarmButtonStatus);
                            break;
                        case (int)lanroRia.FiCO2Alarm:
                            types.Add(EventType.FiCO2Alarm);
                            break;
                        case (int)lanroRia.PulseRateAlarm:
                            types.Add(EventType.PulseRateAlarm);
                            break;
                        case (int)lanroRia.SpCOAlarm:
                            types.Add(EventType.SpCOAlarm);
                            break;
                        case (int)lanroRia.SpMetAlarm:
                            types.Add(EventType.SpMetAlarm);
                            break;
                        case (int)lanroRia.AnalysisAttachPads:
                            types.Add(EventType.AnalysisAttachPads);
                            break;
                        case (int)lanroRia.AnalysisCheckPads:
                            types.Add(EventType.AnalysisCheckPads);
                            break;
                        case (int)lanroRia.AnalysisIfNoPulsePerformCPR:
                            types.Add(EventType.AnalysisIfNoPulsePerformCPR);
                            break;
                        case (int)lanroRia.AnalysisPerformCPR:
                            types.Add(EventType.AnalysisPerformCPR);
                            break;
                        case (int)lanroRia.AnalysisStopCPR:
                            types.Add(EventType.AnalysisStopCPR);
                            break;
                        case (int)lanroRia.AnalysisUsePads:
                            types.Add(EventType.AnalysisUsePads);
                            break;
                        case (int)lanroRia.AnalysisStatus:
                            types.Add(EventType.AnalysisStatus);
                            break;
                        case (int)lanroRia.AutoPulse:
                            types.Add(EventType.AutoPulse);
                            break;
                        case (int)lanroRia.CaseEnd:
                            types.Add(EventType.CaseEnd);
                            break;
                        case (int)lanroRia.CodeLog:
                            // ID 65 maps to CodeLogEntry, a different type from the CodeLog that
                            // ID 15 adds.
                            types.Add(EventType.CodeLogEntry);
                            break;
                        case (int)lanroRia.ComponentStatus:
                            types.Add(EventType.ComponentStatus);
                            break;
                        case (int)lanroRia.ECGAnalysisSegment:
                            types.Add(EventType.AnalysisSegment);
                            break;
                        case (int)lanroRia.ECGCableID:
                            types.Add(EventType.EcgCableId);
                            break;
                        case (int)lanroRia.NIBPMeasure:
                            types.Add(EventType.NonInvasiveBPMeasure);
                            break;
                        case (int)lanroRia.PatientMode:
                            types.Add(EventType.PatientMode);
                            break;
                        case (int)lanroRia.PowerStatus:
                            types.Add(EventType.PowerStatus);
                            break;
                        case (int)lanroRia.spO2Settings:
                            types.Add(EventType.spO2Settings);
                            break;
                        case (int)lanroRia.TwelveLeadData:
                            types.Add(EventType.Twelvelead);
                            break;
                        default:
                            break;
                    }
                }

                return types;
            }
            catch (Exception ex)
            {
                Log.Error("ZollEKG.GetEventImportTypes()", ex);
                return null;
            }
        }
        #endregion

        #region Code Used to Create Zoll Reports
        public ReportGenerator Reporter
        {
            get
            {
                if (_reporter == null)
                {
                    // Created lazily. getReports and getReportFiles clear the field, so each run
                    // gets a new generator.
                    _reporter = new ReportGenerator();
                }

                return _reporter;
            }
        }

        /// <summary>
        /// Gets the reports for the specified case.
        /// </summary>
        /// <param name="selectedCase">Case to get reports for.</param>
        /// <returns>List of EKGReport objects for the specified case.</returns>
        public List<EKGReport> getReports(EKGCase selectedCase)
        {
            _reporter = null; // Reset each time to clear settings from the last task..

            // Returns image-backed reports for a case: three-lead event strips first, then
            // twelve-lead strips. A parse failure returns null. Any other error is shown with
            // Interaction.MsgBox, and the list gathered so far, possibly empty, is returned.
            var rets = new List<EKGReport>();
            try
            {
                // For Wi-Fi the case file is downloaded first, so both the parse and the report
                // generator find it on disk.
                CheckWifi(selectedCase);

                ZollEKGCase zcase;
                if (selectedCase is ZollEKGCase) zcase = (ZollEKGCase)selectedCase;
                else zcase = new ZollEKGCase(selectedCase);

                if (zcase.results == null)
                {
                    try
                    {
                        ZollEKG.Log.Debug("ZollEKG.getEvents(): ParseZollCase()");
                        ParseZollCase(ref zcase);
                    }
                    catch (Exception ex)
                    {
                        Log.Error("ZollEKG.getReports(): ParseZollCase()", ex);
                        return null;
                    }
                }

                rets.AddRange(GetThreeLeadReports(zcase));
                rets.AddRange(GetTwelveLeadReports(zcase));
            }
            catch (Exception ex)
            {
                stopListening();
                Interaction.MsgBox(ex.ToString());
            }

            _reporter = null; // Reset to clear settings from the last task..

            return rets;
        }
        
        /// <summary>
        /// Gets the three lead reports for the case.
        /// </summary>
        /// <param name="zollCase">Case to get reports from.</param>
        /// <returns>List of three-lead reports for the case.</returns>
        internal List<EKGReport> GetThreeLeadReports(ZollEKGCase zollCase)
        {
            // Generates event strip images for the report-selected event types. It adds NIBP
            // failure strips when NIBP measurement is selected, loads each image into an EKGReport
            // and deletes the image file. Errors outside the per-image loop are logged and thrown
            // on to getReports.
            var rets = new List<EKGReport>();
            try
            {
                var eventTypes = new List<EventType>();
                var temp = new List<string>();
                // Add waveforms for ecg, etco2, and spo2 if there is data in the case.
                Reporter.VisibleWaveforms.Remove(Waveform.Ecg);
                // Each waveform is removed first and re-added only when the case has enough
                // samples: any ECG, more than 20 for ECG 2 to 4, more than 10 for ETCO2 and SpO2.
                // The removal keeps a channel from being listed twice or staying on for a case
                // without that data.
                if (zollCase.results.Ecg.Count > 0) Reporter.VisibleWaveforms.Add(Waveform.Ecg);
                Reporter.VisibleWaveforms.Remove(Waveform.Ecg2);
                if (zollCase.results.Ecg2.Count > 20) Reporter.VisibleWaveforms.Add(Waveform.Ecg2);
                Reporter.VisibleWaveforms.Remove(Waveform.Ecg3);
                if (zollCase.results.Ecg3.Count > 20) Reporter.VisibleWaveforms.Add(Waveform.Ecg3);
                Reporter.VisibleWaveforms.Remove(Waveform.Ecg4);
                if (zollCase.results.Ecg4.Count > 20) Reporter.VisibleWaveforms.Add(Waveform.Ecg4);
                Reporter.VisibleWaveforms.Remove(Waveform.Etco2);
                if (zollCase.results.Etco2.Count > 10) Reporter.VisibleWaveforms.Add(Waveform.Etco2);
                Reporter.VisibleWaveforms.Remove(Waveform.Spo2);
                if (zollCase.results.Spo2.Count > 10) Reporter.VisibleWaveforms.Add(Waveform.Spo2);


                // Report configuration value 1 selects the event types drawn as hybrid strips.
                eventTypes = getReportImportTypes(1);
                temp = new List<string>();
                temp.AddRange(Reporter.GenerateImagesEcgStrips(ReportType.Hybrid, zollCase.FileName, _dest2, eventTypes: eventTypes).ToList());
                if (eventTypes.Contains(EventType.NonInvasiveBPMeasure))
                {
                    // The && stops the IEventNibpMode cast from running on events of other types.
                    // NIBP strips are tied to NonInvasiveBPMode events whose mode is Fail, not to
                    // measurement events.
                    var nibps = zollCase.results.Events.Select(nibp => nibp).Where(nibp => nibp.Type == EventType.NonInvasiveBPMode && ((IEventNibpMode)nibp).Mode == NibpMode.Fail).ToList();
                    if (nibps.Count > 0)
                    {
                        var reports = new List<string>();
                        foreach (IEvent nibp in nibps)
                        {
                            // Each failed measurement gets a Single strip spanning one second,
                            // from its Second to Second + 1.
                            reports.AddRange(Reporter.GenerateImagesEcgStrips(ReportType.Single, zollCase.FileName, _dest2, nibp.Second, nibp.Second + 1).ToList());
                        }
                        for (int i = reports.Count - 1; i >= 0; i += -1)
                        {
                            string fileName = reports[i];
                            string destPath = fileName;
                            // Util.ClearFile supplies a path in the same folder with the NIBP_
                            // prefix, and File.Move renames the image to it. The naming loop below
                            // uses that prefix to label these strips.
                            reports[i] = Util.ClearFile(Path.GetDirectoryName(destPath), "NIBP_" + Path.GetFileName(fileName));
                            File.Move(fileName, reports[i]);
                        }

                        if (reports.Count > 0)
                        {
                            temp.AddRange(reports);
                        }
                    }
                }

                System.Threading.Thread.Sleep(500);
                int count = 1;
                foreach (string tempFile in temp)
                {
                    string fileName = tempFile;
                    try
                    {
                        var ret = new EKGReport();
                        // Upload names are numbered in list order, Event_Strip_1.jpg onward,
                        // whatever the generated file was called.
                        ret.setFileName("Event_Strip_" + count + ".jpg");
                        ret.setEventType(-6);
                        try
                        {
                            // The cut runs from the first '(' to the last ')' anywhere in the full
                            // path. A name ending NIBP_X_Y_Z(2).jpg becomes NIBP_X_Y_Z.jpg.
                            // Splitting on '_' and '.' then gives ..., X, Y, Z, jpg, so a3 is Y,
                            // a2 is Z, and the display name is "NIBP Y Z" plus the count.
                            if (fileName.Contains("("))
                            {
                                string start = fileName.IndexOf("(").ToString();
                                string end = fileName.LastIndexOf(")").ToString();
                                fileName = fileName.Remove(Conversions.ToInteger(start), (int)Math.Round(Conversions.ToDouble(end) - Conversions.ToDouble(start) + 1d));
                            }
                            var sa = fileName.Split(new[] { '_', '.' });
                            var unused = sa[sa.Count() - 1];
                            // A name with fewer than three tokens throws IndexOutOfRangeException
                            // here. The empty catch keeps the report with no display name set.
                            string a2 = sa[sa.Count() - 2];
                            string a3 = sa[sa.Count() - 3];
                            if (fileName.Contains("NIBP_"))
                            {
                                ret.setDisplayName("NIBP " + a3 + " " + a2 + " " + count);
                            }
                            else if (fileName.Contains("SNAP_"))
                            {
                                ret.setDisplayName("Snap " + a3 + " " + a2 + " " + count);
                            }
                            else
                            {
                                ret.setDisplayName("Event Strip " + a3 + " " + a2 + " " + count);
                            }
                        }
                        catch (Exception ex)
                        {
                        }
                        ret.dt = DateAndTime.Now;
                        // The Bitmap read from disk is copied and then disposed. GDI+ keeps a file
                        // open while a Bitmap loaded from it lives, so releasing it lets the
                        // finally delete the image.
                        using (var bmpCords = new Bitmap(tempFile))
                        {
                            ret.setImage(new Bitmap(bmpCords));
                        }
                        // Every generated strip is preselected for import.
                        ret.setSelected(true);
                        rets.Add(ret);
                        count++;
                    }
                    catch (Exception ex)
                    {
                        Log.Error("ZollEKG.getThreeLeadReports(): New EKGReport()", ex);
                    }
                    finally
                    {
                        // Deleted whether or not the image loaded. The original path in tempFile
                        // is deleted, not the stripped display copy in fileName.
                        File.Delete(tempFile);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error("ZollEKG.getThreeLeadReports()", ex);
                throw ex;
            }
            return rets;
        }

        /// <summary>
        /// Gets the 12-lead report(s) for the specified case.
        /// </summary>
        /// <param name="zollCase">Case to get 12-lead reports from.</param>
        /// <returns>List of 12-lead reports for the specified case.</returns>
        internal List<EKGReport> GetTwelveLeadReports(ZollEKGCase zollCase)
        {
            // Same load-and-delete loop for twelve-lead images, but errors are only logged. A
            // generator failure yields an empty list rather than an exception, so getReports still
            // returns the three-lead strips.
            var rets = new List<EKGReport>();
            try
            {
                var temp = Reporter.GenerateImagesTwelveLead(zollCase.FileName, _dest2);
                int count = 1;
                foreach (string fileName in temp)
                {
                    try
                    {
                        var ret = new EKGReport();
                        ret.setEventType(-6);
                        ret.setDisplayName("12 Lead EKG Strip " + count);
                        ret.setFileName("12_Lead_EKG_Strip_" + count + ".jpg");
                        ret.dt = DateAndTime.Now;
                        using (var bmpCords = new Bitmap(fileName))
                        {
                            ret.setImage(new Bitmap(bmpCords));
                        }
                        ret.setSelected(true);
                        rets.Add(ret);
                        count++;
                    }
                    catch (Exception ex)
                    {
                        Log.Error("ZollEKG.GetTwelveLeadReports(): New EKGReport()", ex);
                    }
                    finally
                    {
                        // Each image file is removed after its load attempt, whether or not the
                        // bitmap loaded.
                        File.Delete(fileName);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error("ZollEKG.GetTwelveLeadReports()", ex);
            }

            return rets;
        }
        #endregion

        #region Code Used to Create Zoll Report Files
        /// <summary>
        /// Gets reports for the specified case.
        /// </summary>
        /// <param name="selectedCase">Case to get reports from.</param>
        /// <returns>List of EKGReport objects referring to the generated report files.</returns>
        public List<EKGReport> getReportFiles(EKGCase selectedCase)
        {
            _reporter = null; // Reset each time to clear settings from the last task..

            // File-based twin of getReports. Reports point at image files left in the work folder
            // instead of holding loaded bitmaps, so those files stay until importComplete deletes
            // _dest2. Error handling and the null return on a parse failure match getReports.
            var results = new List<EKGReport>();
            try
            {
                CheckWifi(selectedCase);

                ZollEKGCase zcase;
                if (selectedCase is ZollEKGCase) zcase = (ZollEKGCase)selectedCase;
                else zcase = new ZollEKGCase(selectedCase);

                if (zcase.results == null)
                {
                    try
                    {
                        ZollEKG.Log.Debug("ZollEKG.getEvents(): ParseZollCase()");
                        ParseZollCase(ref zcase);
                    }
                    catch (Exception ex)
                    {
                        Log.Error("ZollEKG.getReportFiles(): ParseZollCase()", ex);
                        return null;
                    }
                }

                results.AddRange(GetThreeLeadReportFiles(zcase));
                results.AddRange(GetTwelveLeadReportFiles(zcase));
            }
            catch (Exception ex)
            {
                stopListening();
                Interaction.MsgBox(ex.ToString());
            }

            _reporter = null; // Reset to clear settings from the last task..

            return results;
        }

        /// <summary>
        /// Gets the three lead reports for the case.
        /// </summary>
        /// <param name="zollCase">Case to get reports from.</param>
        /// <returns>List of three-lead reports for the case.</returns>
        internal List<EKGReport> GetThreeLeadReportFiles(ZollEKGCase zollCase)
        {
            // Like GetThreeLeadReports, with three differences. A failed combined strip request is
            // retried per type, recorder snapshots are drawn when Recorder is selected, and the
            // report entries keep the full image paths. No image is opened or deleted here.
            var results = new List<EKGReport>();
            try
            {
                var eventTypes = new List<EventType>();
                var temp = new List<string>();
                // Add waveforms for ecg, etco2, and spo2 if there is data in the case.
                Reporter.VisibleWaveforms.Remove(Waveform.Ecg);
                if (zollCase.results.Ecg.Count > 0) Reporter.VisibleWaveforms.Add(Waveform.Ecg);
                Reporter.VisibleWaveforms.Remove(Waveform.Ecg2);
                if (zollCase.results.Ecg2.Count > 20) Reporter.VisibleWaveforms.Add(Waveform.Ecg2);
                Reporter.VisibleWaveforms.Remove(Waveform.Ecg3);
                if (zollCase.results.Ecg3.Count > 20) Reporter.VisibleWaveforms.Add(Waveform.Ecg3);
                Reporter.VisibleWaveforms.Remove(Waveform.Ecg4);
                if (zollCase.results.Ecg4.Count > 20) Reporter.VisibleWaveforms.Add(Waveform.Ecg4);
                Reporter.VisibleWaveforms.Remove(Waveform.Etco2);
                if (zollCase.results.Etco2.Count > 10) Reporter.VisibleWaveforms.Add(Waveform.Etco2);
                Reporter.VisibleWaveforms.Remove(Waveform.Spo2);
                if (zollCase.results.Spo2.Count > 10) Reporter.VisibleWaveforms.Add(Waveform.Spo2);

                eventTypes = getReportImportTypes(1);
                temp = new List<string>();

                // If the combined request fails, generate the strips one event type at a time.
                bool noEvents = true;
                // noEvents stays true when the combined call succeeds. The catch sets it to false,
                // which sends control into the per-type retry below.
                try
                {
                    var output = Reporter.GenerateImagesEcgStrips(ReportType.Hybrid, zollCase.FileName, _dest2, eventTypes: eventTypes);
                    temp.AddRange(output.ToList());
                }
                catch (Exception ex)
                {
                    Log.Error("Reporter.GenerateImagesEcgStrips()", ex);
                    noEvents = false;
                }
                // The retry asks for one event type at a time and stops at the first type that
                // throws, keeping strips from the types before it. With types A, B and C where B
                // fails, only A's strips are added.
                if (!noEvents)
                {
                    foreach (EventType type in eventTypes)
                    {
                        try
                        {
                            var ets = new List<EventType>();
                            ets.Add(type);
                            var output = Reporter.GenerateImagesEcgStrips(ReportType.Hybrid, zollCase.FileName, _dest2, eventTypes: ets);
                            temp.AddRange(output.ToList());
                        }
                        catch (Exception ex)
                        {
                            Log.Error("Reporter.GenerateImagesEcgStrips(" + type.ToString() + ")", ex);
                            break;
                        }
                    }
                }

                if (eventTypes.Contains(EventType.NonInvasiveBPMeasure))
                {
                    // Same Fail-mode NIBP selection as in GetThreeLeadReports.
                    var nibps = zollCase.results.Events.Select(nibp => nibp).Where(nibp => nibp.Type == EventType.NonInvasiveBPMode && ((IEventNibpMode)nibp).Mode == NibpMode.Fail).ToList();
                    if (nibps.Count > 0)
                    {
                        var reports = new List<string>();
                        foreach (IEvent nibp in nibps)
                        {
                            int nibpStart = nibp.Second;
                            int nibpEnd = nibpStart + 1;
                            // Each strip covers one second, from nibpStart to nibpEnd.
                            var output = Reporter.GenerateImagesEcgStrips(ReportType.Single, zollCase.FileName, _dest2, nibpStart, nibpEnd);
                            reports.AddRange(output.ToList());
                        }
                        // Rename NIBP strips.
                        for (int i = reports.Count - 1; i >= 0; i += -1)
                        {
                            string fileName = reports[i];
                            string destPath = fileName;
                            // Adds the NIBP_ prefix through Util.ClearFile and a move, so the
                            // naming loop below labels these strips as NIBP.
                            reports[i] = Util.ClearFile(Path.GetDirectoryName(destPath), "NIBP_" + Path.GetFileName(fileName));
                            File.Move(fileName, reports[i]);
                        }

                        if (reports.Count > 0)
                        {
                            temp.AddRange(reports);
                        }
                    }
                }

                // Snapshots are drawn only when Recorder is selected in the report configuration.
                // Each is plotted against the case's DefibConfig and saved as a JPEG in the work
                // folder.
                if (eventTypes.Contains(EventType.Recorder))
                {
                    int count = 1;
                    
                    foreach (ISnapshot snapshot in zollCase.results.Snapshots)
                    {
                        try
                        {
                            var spSnap = new SnapshotWaveformGraph();
                            spSnap.Plot(zollCase.results.DefibConfig, snapshot);
                            // Name pattern is SNAP_<yyyyMMdd>_<HHmmss>_<type>(n).jpg. The naming
                            // loop strips the parenthesised part, so a3 becomes the time and a2
                            // the snapshot type.
                            string fileName = Path.Combine(_dest2, "SNAP_" + snapshot.Recorded.ToString("yyyyMMdd_HHmmss") + "_" + snapshot.SnapshotType.ToString() + "(" + count + ").jpg");
                            spSnap.SnapShot.Save(fileName, System.Drawing.Imaging.ImageFormat.Jpeg);
                            temp.Add(fileName);
                        }
                        catch (Exception ex)
                        {
                            // A snapshot that fails to plot or save is logged and skipped; the
                            // others continue.
                            Log.Error("ZollEKG.GetThreeLeadReportFiles(): New SnapshotWaveformGraph()", ex);
                        }
                    }
                }

                // Give the printer a moment to finish up.
                System.Threading.Thread.Sleep(500);

                // Display numbering starts at 1 and advances only for entries actually added to
                // the list.
                int count2 = 1;
                foreach (string tempFile in temp)
                {
                    string fileName = tempFile;
                    try
                    {
                        EKGReport ret = new EKGReport();
                        // The full image path is stored here, unlike GetThreeLeadReports, which
                        // renames entries to Event_Strip_n.jpg. The file stays in the work folder.
                        ret.setFileName(fileName);
                        ret.setEventType(-6);
                        try
                        {
                            if (fileName.Contains("("))
                            {
                                // Same parenthesis cut and token choice as in GetThreeLeadReports,
                                // applied to the full path.
                                string start = Conversions.ToString(fileName.IndexOf("("));
                                string end = Conversions.ToString(fileName.LastIndexOf(")"));
                                fileName = fileName.Remove(Conversions.ToInteger(start), (int)Math.Round(Conversions.ToDouble(end) - Conversions.ToDouble(start) + 1d));
                            }
                            string[] sa = fileName.Split(new[] { '_', '.' });
                            var unused = sa[sa.Count() - 1];
                            string a2 = sa[sa.Count() - 2];
                            string a3 = sa[sa.Count() - 3];
                            if (fileName.Contains("NIBP_"))
                            {
                                ret.setDisplayName("NIBP " + a3 + " " + a2 + " " + count2);
                            }
                            else if (fileName.Contains("SNAP_"))
                            {
                                ret.setDisplayName("Snap " + a3 + " " + a2 + " " + count2);
                            }
                            else
                            {
                                ret.setDisplayName("Event Strip " + a3 + " " + a2 + " " + count2);
                            }
                        }
                        catch (Exception ex)
                        {
                        }
                        ret.dt = DateAndTime.Now;
                        ret.setSelected(true);
                        results.Add(ret);
                        count2++;
                    }
                    catch (Exception ex)
                    {
                        Log.Error("ZollEKG.GetThreeLeadReportFiles(): New EKGReport()", ex);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error("ZollEKG.GetThreeLeadReportFiles()", ex);
                throw ex;
            }
            return results;
        }

        /// <summary>
        /// Gets the 12-lead report(s) for the specified case.
        /// </summary>
        /// <param name="zollCase">Case to get 12-lead reports from.</param>
        /// <returns>List of 12-lead reports for the specified case.</returns>
        internal List<EKGReport> GetTwelveLeadReportFiles(ZollEKGCase zollCase)
        {
            // Wraps each twelve-lead image path in a preselected EKGReport numbered from 1,
            // without loading or deleting the image. Errors are logged, and an empty or partial
            // list is returned.
            var results = new List<EKGReport>();
            try
            {
                var ret = new List<string>();
                ret.AddRange(Reporter.GenerateImagesTwelveLead(zollCase.FileName, _dest2));
                int count = 1;
                foreach (string fileName in ret)
                {
                    try
                    {
                        EKGReport er = new EKGReport();
                        er.setEventType(-6);
                        er.setDisplayName("12 Lead EKG Strip " + count);
                        er.setFileName(fileName);
                        er.dt = DateAndTime.Now;
                        er.setSelected(true);
                        results.Add(er);
                        count++;
                    }
                    catch (Exception ex)
                    {
                        Log.Error("ZollEKG.GetTwelveLeadReportFiles(): New EKGReport()", ex);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error("ZollEKG.GetTwelveLeadReportFiles()", ex);
            }
            return results;
        }
        #endregion

        #region Code Used to Create Zoll h12 Report Files
        /// <summary>
        /// Gets the list of event types to include in any generated reports.
        /// </summary>
        /// <param name="importType"></param>
        /// <returns></returns>
        internal List<EventType> getReportImportTypes(int importType)
        {
            try
            {
                // Same ID-to-type translation as GetEventImportTypes, but against the report
                // configuration table. EVENT_ID is read with Conversions.ToInteger, with no
                // default for a missing value. The callers in this class pass 1, and any failure
                // is logged and returns null.
                var retTypes = new List<EventType>();

                DataRow[] rows = ReportConfigOptions.Select("Not EVENT_VALUE is Null And EVENT_VALUE = " + importType);
                for (int i = 0; i <= rows.Length - 1; i++)
                {
                    switch (Conversions.ToInteger(rows[i]["EVENT_ID"]))
                    {
                        case (int)lanroRia.PowerOn:
                            retTypes.Add(EventType.PowerOn);
                            break;
                        case (int)lanroRia.Card:
                            retTypes.Add(EventType.Card);
                            break;
                        case (int)lanroRia.Lead:
                            retTypes.Add(EventType.Lead);
                            break;
                        case (int)lanroRia.Gain:
                            retTypes.Add(EventType.Gain);
                            break;
                        case (int)lanroRia.RhythmAnalysisStarted:
                            retTypes.Add(EventType.AnalysisStarted);
                            retTypes.Add(EventType.RhythmAnalysisStarted);
                            break;
                        case (int)lanroRia.RhythmAnalysisPadsOff:
                            retTypes.Add(EventType.AnalysisPadsOff);
                            break;
                        case (int)lanroRia.RhythmAnalysisHalted:
                            retTypes.Add(EventType.RhythmAnalysisHalted);
                            retTypes.Add(EventType.AnalysisHalted);
                            break;
                        case (int)lanroRia.RhythmAnalysisNoisyECG:
                            retTypes.Add(EventType.RhythmAnalysisNoisyECG);
                            retTypes.Add(EventType.AnalysisNoisyECG);
                            break;
                        case (int)lanroRia.RhythmAnalysisShockAdvised:
                            retTypes.Add(EventType.AnalysisShockAdvised);
                            retTypes.Add(EventType.RhythmAnalysisShockAdvised);
                            break;
                        case (int)lanroRia.RhythmAnalysisNoShockAdvised:
                            retTypes.Add(EventType.AnalysisNoShockAdvised);
                            retTypes.Add(EventType.RhythmAnalysisNoShockAdvised);
                            break;
                        case (int)lanroRia.RhythmAnalysisCheckPatient:
                            retTypes.Add(EventType.AnalysisCheckPatient);
                            break;
                        case (int)lanroRia.RhythmAnalysisPadsShort:
                            retTypes.Add(EventType.AnalysisPadsShort);
                            break;
                        case (int)lanroRia.RhythmAnalysisECGTooLarge:
                            retTypes.Add(EventType.AnalysisECGTooLarge);
                            break;
                        case (int)lanroRia.RhythmAnalysisECGTooSmall:
                            retTypes.Add(EventType.AnalysisECGTooSmall);
                            break;
                        case (int)lanroRia.Codemarker:
                            retTypes.Add(EventType.Codemarker);
                            retTypes.Add(EventType.CodeLog);
                            break;
                        case (int)lanroRia.DefibState:
                            retTypes.Add(EventType.DefibState);
                            break;
                        case (int)lanroRia.Shock:
                            retTypes.Add(EventType.Shock);
                            break;
                        case (int)lanroRia.ImpedanceFault:
                            retTypes.Add(EventType.ImpedanceFault);
                            break;
                        case (int)lanroRia.SyncMode:
                            retTypes.Add(EventType.SyncMode);
                            break;
                        case (int)lanroRia.Paddle:
                            retTypes.Add(EventType.Paddle);
                            break;
                        case (int)lanroRia.SystemMode:
                            retTypes.Add(EventType.SystemMode);
                            break;
                        case (int)lanroRia.PacerRateChange:
                            retTypes.Add(EventType.PacerRateChange);
                            break;
                        case (int)lanroRia.PacerCurrent:
                            retTypes.Add(EventType.PacerCurrent);
                            break;
                        case (int)lanroRia.AlarmEnabled:
                            retTypes.Add(EventType.AlarmEnabled);
                            retTypes.Add(EventType.AlarmSettingChanged);
                            break;
                        case (int)lanroRia.ETCO2Compensation:
                            retTypes.Add(EventType.Etco2Compensation);
                            break;
                        case (int)lanroRia.NonInvasiveBPMode:
                            retTypes.Add(EventType.NonInvasiveBPMode);
                            break;
                        case (int)lanroRia.Recorder:
                            retTypes.Add(EventType.Recorder);
                            retTypes.Add(EventType.RecorderStatus);
                            break;
                        case (int)lanroRia.Transmit:
                            retTypes.Add(EventType.Transmit);
                            break;
                        case (int)lanroRia.SAInterval:
                            retTypes.Add(EventType.ECGAnalysisSegment);
                            break;
                        case (int)lanroRia.SANoise:
                            retTypes.Add(EventType.SANoise);
                            break;
                        case (int)lanroRia.PacerState:
                            retTypes.Add(EventType.PacerState);
                            break;
                        case (int)lanroRia.ShockDelivered:
                            retTypes.Add(EventType.ShockDelivered);
                            break;
                        case (int)lanroRia.PatientImpedance:
                            retTypes.Add(EventType.PatientImpedance);
                            break;
                        case (int)lanroRia.PatientCurrent:
                            retTypes.Add(EventType.PatientCurrent);
                            break;
                        case (int)lanroRia.TwelveLeadAnalysis:
                            retTypes.Add(EventType.TwelveLeadAnalysis);
                            break;
                        case (int)lanroRia.TwelveLeadAquisition:
                            retTypes.Add(EventType.TwelveLeadAcquisition);
                            break;
                        case (int)lanroRia.InvasiveBPAlarmEnabled:
                            retTypes.Add(EventType.InvasiveBPAlarm);
                            break;
                        case (int)lanroRia.InvasiveBPPulsatileAlarm:
                            retTypes.Add(EventType.InvasiveBPPulsatileAlarm);
                            break;
                        case (int)lanroRia.InvasiveBPZero:
                            retTypes.Add(EventType.InvasiveBPZero);
                            break;
                        case (int)lanroRia.AsyncPaced:
                            retTypes.Add(EventType.AsyncPaced);
                            break;
                        case (int)lanroRia.Electrode:
                            retTypes.Add(EventType.Electrode);
                            break;
                        case (int)lanroRia.HeartRateAlarm:
                            retTypes.Add(EventType.HeartRateAlarm);
                            break;
                        case (int)lanroRia.SPO2Alarms:
                            retTypes.Add(EventType.SPO2Alarms);
                            break;
                        case (int)lanroRia.RespirationAlarms:
                            retTypes.Add(EventType.RespirationAlarms);
                            break;
                        case (int)lanroRia.ETCO2Alarm:
                            retTypes.Add(EventType.Etco2Alarm);
                            break;
                        case (int)lanroRia.TemperatureAlarm:
                            retTypes.Add(EventType.TemperatureAlarm);
                            break;
                        case (int)lanroRia.InvasiveBPAlarm:
                            retTypes.Add(EventType.InvasiveBPAlarm);
                            break;
                        case (int)lanroRia.NonInvasiveBPAlarm:
                            retTypes.Add(EventType.NonInvasiveBPAlarm);
                            break;
                        case (int)lanroRia.AudioPrompt:
                            retTypes.Add(EventType.AudioPrompt);
                            break;
                        case (int)lanroRia.AdaptiveFilterState:
                            retTypes.Add(EventType.AdaptiveFilterState);
                            break;
                        case (int)lanroRia.AlarmButtonStatus:
                            retTypes.Add(EventType.AlarmButtonStatus);
                            break;
                        case (int)lanroRia.FiCO2Alarm:
                            retTypes.Add(EventType.FiCO2Alarm);
                            break;
                        case (int)lanroRia.PulseRateAlarm:
                            retTypes.Add(EventType.PulseRateAlarm);
                            break;
                        case (int)lanroRia.SpCOAlarm:
                            retTypes.Add(EventType.SpCOAlarm);
                            break;
                        case (int)lanroRia.SpMetAlarm:
                            retTypes.Add(EventType.SpMetAlarm);
                            break;
                        case (int)lanroRia.AnalysisAttachPads:
                            retTypes.Add(EventType.AnalysisAttachPads);
                            break;
                        case (int)lanroRia.AnalysisCheckPads:
                            retTypes.Add(EventType.AnalysisCheckPads);
                            break;
                        case (int)lanroRia.AnalysisIfNoPulsePerformCPR:
                            retTypes.Add(EventType.AnalysisIfNoPulsePerformCPR);
                            break;
                        case (int)lanroRia.AnalysisPerformCPR:
                            retTypes.Add(EventType.AnalysisPerformCPR);
                            break;
                        case (int)lanroRia.AnalysisStopCPR:
                            retTypes.Add(EventType.AnalysisStopCPR);
                            break;
                        case (int)lanroRia.AnalysisUsePads:
                            retTypes.Add(EventType.AnalysisUsePads);
                            break;
                        case (int)lanroRia.AnalysisStatus:
                            retTypes.Add(EventType.AnalysisStatus);
                            break;
                        case (int)lanroRia.AutoPulse:
                            retTypes.Add(EventType.AutoPulse);
                            break;
                        case (int)lanroRia.CaseEnd:
                            retTypes.Add(EventType.CaseEnd);
                            break;
                        case (int)lanroRia.CodeLog:
                            retTypes.Add(EventType.CodeLogEntry);
                            break;
                        case (int)lanroRia.ComponentStatus:
                            retTypes.Add(EventType.ComponentStatus);
                            break;
                        case (int)lanroRia.ECGAnalysisSegment:
                            retTypes.Add(EventType.AnalysisSegment);
                            break;
                        case (int)lanroRia.ECGCableID:
                            retTypes.Add(EventType.EcgCableId);
                            break;
                        case (int)lanroRia.IBPAlarmEnabled:
                            // ID 69 appears only in this mapping, not in GetEventImportTypes.
                            retTypes.Add(EventType.InvasiveBPAlarmEnabled);
                            break;
                        case (int)lanroRia.NIBPMeasure:
                            retTypes.Add(EventType.NonInvasiveBPMeasure);
                            break;
                        case (int)lanroRia.PatientMode:
                            retTypes.Add(EventType.PatientMode);
                            break;
                        case (int)lanroRia.PowerStatus:
                            retTypes.Add(EventType.PowerStatus);
                            break;
                        case (int)lanroRia.spO2Settings:
                            retTypes.Add(EventType.spO2Settings);
                            break;
                        case (int)lanroRia.TwelveLeadData:
                            retTypes.Add(EventType.Twelvelead);
                            break;
                        default:
                            break;
                    }
                }

                return retTypes;
            }
            catch (Exception ex)
            {
                Log.Error("ZollEKG.getReportImportTypes", ex);
                return null;
            }
        }
        #endregion

        #region Implementation

        /// <summary>
        /// Notifies the transfer method that the import has been completed successfully.
        /// Just deletes files for this transfer.
        /// </summary>
        /// <param name="c"></param>
        public void importComplete(EKGCase c)
        {
            // Removes the whole work folder, whatever case is passed. That includes incident
            // files, the transfer image and any report images getReportFiles left there. The next
            // getCases recreates the folder.
            DirectoryInfo dInfo = new DirectoryInfo(_dest2);
            if (dInfo.Exists)
            {
                dInfo.Delete(true);
            }
        }

        /// <summary>
        /// Initializes the object - not implemented.
        /// </summary>
        public void init()
        {
        }
        #endregion

        public static void CheckZollLicense()
        {
            // Reading ZollLicense creates the shared license object on first use. GetDefibData,
            // Parse, ZollFactory and each transfer getter call this before doing any library work.
            var ZL = ZollLicense;
            if (ZL == null)
            {
                throw new System.Exception("ERROR: Unable to initialize Zoll License.");
            }
        }
    }
}
