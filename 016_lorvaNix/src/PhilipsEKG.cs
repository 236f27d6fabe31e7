/*
 * Imports cases from a Philips HeartStart device folder or drive through the DataSDK and turns
 * them into the application's EKGCase, EKGEvent, EKGReport and EKGBinary objects. Settings come
 * from the SERVICE_EKG_CONFIG_OPTIONS table of the supplied DataSet and from the config file, and
 * the values derived from them are cached in fields that are reset together. The internal
 * constructor picks drive or folder monitoring, init starts the SDK and the matching watcher, and
 * a watcher hit raises importFound, caseDownload and caseDownloadComplete in that order. Callers
 * then use getCases, then getEvents, getReports, getReportFiles or getBinary for a chosen case,
 * and finish with importComplete. getCases, getEvents and the two report methods remove the cases
 * they used from the SDK local data store, so the store does not carry cases from one call to the
 * next.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Windows.Forms;
using global::Dolinay;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using Philips.HeartStart.DataSDK;
using Philips.HeartStart.DataSDK.Data;
using Philips.HeartStart.DataSDK.Data.Collections;
using Philips.HeartStart.DataSDK.TwelveLead;
using static lorvaNix.PhilipsStruct;
using Extensions = evteZa.Windows.Common.Extensions;

namespace lorvaNix
{
    public partial class PhilipsEKG : Iekg
    {
        #region eventhandlers

        // Imports
        private Iekg.importFoundEventHandler importFoundEvent = null;

        /// <summary>
        /// Raised when the import drive arrives ready or a .DON file appears in the import folder.
        /// Its accessors update importFoundEvent without taking a lock.
        /// </summary>
        internal new event Iekg.importFoundEventHandler importFound
        {
            // Lock-free add: read the current delegate, build the combined one, and store it with
            // CompareExchange only if the field still holds what was read. If another thread
            // changed the field in between, the loop retries with the newer value, so no
            // subscriber is lost.
            add
            {
                var eventHandler = importFoundEvent;
                Iekg.importFoundEventHandler handler;
                do
                {
                    handler = eventHandler;
                    Iekg.importFoundEventHandler handler2 = (Iekg.importFoundEventHandler)Delegate.Combine(handler, value);
                    // CompareExchange returns the value the field held before the call. When that
                    // equals handler, the swap took place and the loop ends.
                    eventHandler = System.Threading.Interlocked.CompareExchange(ref importFoundEvent, handler2, handler);
                }
                while ((object)eventHandler != handler);
            }
            // Same retry loop as add, using Delegate.Remove. Removing a handler that was never
            // added leaves the list unchanged, and removing the last one leaves the field null.
            remove
            {
                var eventHandler = importFoundEvent;
                Iekg.importFoundEventHandler handler;
                do
                {
                    handler = eventHandler;
                    Iekg.importFoundEventHandler handler2 = (Iekg.importFoundEventHandler)Delegate.Remove(handler, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange(ref importFoundEvent, handler2, handler);
                }
                while ((object)eventHandler != handler);
            }
        }

        // Download Case
        private Iekg.caseDownloadEventHandler caseDownloadEvent = null;

        /// <summary>
        /// Raised second by both watcher handlers, after importFound. It uses the same
        /// compare-and-swap accessors as importFound.
        /// </summary>
        internal new event Iekg.caseDownloadEventHandler caseDownload
        {
            // Combines value into caseDownloadEvent and retries if another thread replaced the
            // field during the attempt.
            add
            {
                var eventHandler = caseDownloadEvent;
                Iekg.caseDownloadEventHandler handler;
                do
                {
                    handler = eventHandler;
                    Iekg.caseDownloadEventHandler handler2 = (Iekg.caseDownloadEventHandler)Delegate.Combine(handler, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange(ref caseDownloadEvent, handler2, handler);
                }
                while ((object)eventHandler != handler);
            }
            // Removes value from caseDownloadEvent with the same retry loop as add.
            remove
            {
                var eventHandler = caseDownloadEvent;
                Iekg.caseDownloadEventHandler handler;
                do
                {
                    handler = eventHandler;
                    Iekg.caseDownloadEventHandler handler2 = (Iekg.caseDownloadEventHandler)Delegate.Remove(handler, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange(ref caseDownloadEvent, handler2, handler);
                }
                while ((object)eventHandler != handler);
            }
        }

        /// <summary>
        /// Backing delegate for caseDownloadComplete. It is null while nothing is subscribed, which
        /// is why the raisers check it before invoking.
        /// </summary>
        private Iekg.caseDownloadCompleteEventHandler caseDownloadCompleteEvent = null;

        /// <summary>
        /// Raised third and last by both watcher handlers. Subscribers run after the importFound
        /// and caseDownload handlers have returned.
        /// </summary>
        internal new event Iekg.caseDownloadCompleteEventHandler caseDownloadComplete
        {
            // Compare-and-swap add on caseDownloadCompleteEvent; a lost race repeats the loop with
            // the current value.
            add
            {
                var eventHandler = caseDownloadCompleteEvent;
                Iekg.caseDownloadCompleteEventHandler handler;
                do
                {
                    handler = eventHandler;
                    Iekg.caseDownloadCompleteEventHandler handler2 = (Iekg.caseDownloadCompleteEventHandler)Delegate.Combine(handler, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange(ref caseDownloadCompleteEvent, handler2, handler);
                }
                while ((object)eventHandler != handler);
            }
            // Compare-and-swap remove on caseDownloadCompleteEvent.
            remove
            {
                var eventHandler = caseDownloadCompleteEvent;
                Iekg.caseDownloadCompleteEventHandler handler;
                do
                {
                    handler = eventHandler;
                    Iekg.caseDownloadCompleteEventHandler handler2 = (Iekg.caseDownloadCompleteEventHandler)Delegate.Remove(handler, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange(ref caseDownloadCompleteEvent, handler2, handler);
                }
                while ((object)eventHandler != handler);
            }
        }

        /// <summary>
        /// Backing delegate for caseDownloadProgress; null until a handler is added.
        /// </summary>
        private Iekg.caseDownloadProgressEventHandler caseDownloadProgressEvent = null;

        /// <summary>
        /// Event accessors that follow the same lock-free pattern as importFound.
        /// </summary>
        internal new event Iekg.caseDownloadProgressEventHandler caseDownloadProgress
        {
            // Adds value to caseDownloadProgressEvent, retrying until the exchange sees the value
            // it read.
            add
            {
                var eventHandler = caseDownloadProgressEvent;
                Iekg.caseDownloadProgressEventHandler handler;
                do
                {
                    handler = eventHandler;
                    Iekg.caseDownloadProgressEventHandler handler2 = (Iekg.caseDownloadProgressEventHandler)Delegate.Combine(handler, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange(ref caseDownloadProgressEvent, handler2, handler);
                }
                while ((object)eventHandler != handler);
            }
            // Removes value from caseDownloadProgressEvent with the same retry.
            remove
            {
                var eventHandler = caseDownloadProgressEvent;
                Iekg.caseDownloadProgressEventHandler handler;
                do
                {
                    handler = eventHandler;
                    Iekg.caseDownloadProgressEventHandler handler2 = (Iekg.caseDownloadProgressEventHandler)Delegate.Remove(handler, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange(ref caseDownloadProgressEvent, handler2, handler);
                }
                while ((object)eventHandler != handler);
            }
        }

        // Process Case
        private Iekg.caseProcessingEventHandler caseProcessingEvent = null;

        /// <summary>
        /// Event accessors over caseProcessingEvent, using the lock-free pattern described at
        /// importFound.
        /// </summary>
        internal new event Iekg.caseProcessingEventHandler caseProcessing
        {
            // Adds the handler with Delegate.Combine; the loop repeats if CompareExchange finds a
            // different delegate than the one read.
            add
            {
                var eventHandler = caseProcessingEvent;
                Iekg.caseProcessingEventHandler handler;
                do
                {
                    handler = eventHandler;
                    Iekg.caseProcessingEventHandler handler2 = (Iekg.caseProcessingEventHandler)Delegate.Combine(handler, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange(ref caseProcessingEvent, handler2, handler);
                }
                while ((object)eventHandler != handler);
            }
            // Removes the handler with Delegate.Remove under the same retry rule.
            remove
            {
                var eventHandler = caseProcessingEvent;
                Iekg.caseProcessingEventHandler handler;
                do
                {
                    handler = eventHandler;
                    Iekg.caseProcessingEventHandler handler2 = (Iekg.caseProcessingEventHandler)Delegate.Remove(handler, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange(ref caseProcessingEvent, handler2, handler);
                }
                while ((object)eventHandler != handler);
            }
        }

        /// <summary>
        /// Backing delegate for caseProcessingComplete; null until a handler is added.
        /// </summary>
        private Iekg.caseProcessingCompleteEventHandler caseProcessingCompleteEvent = null;

        /// <summary>
        /// Event accessors over caseProcessingCompleteEvent, using the same pattern as importFound.
        /// </summary>
        internal new event Iekg.caseProcessingCompleteEventHandler caseProcessingComplete
        {
            // Lock-free add onto caseProcessingCompleteEvent.
            add
            {
                var eventHandler = caseProcessingCompleteEvent;
                Iekg.caseProcessingCompleteEventHandler handler;
                do
                {
                    handler = eventHandler;
                    Iekg.caseProcessingCompleteEventHandler handler2 = (Iekg.caseProcessingCompleteEventHandler)Delegate.Combine(handler, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange(ref caseProcessingCompleteEvent, handler2, handler);
                }
                while ((object)eventHandler != handler);
            }
            // Lock-free remove from caseProcessingCompleteEvent.
            remove
            {
                var eventHandler = caseProcessingCompleteEvent;
                Iekg.caseProcessingCompleteEventHandler handler;
                do
                {
                    handler = eventHandler;
                    Iekg.caseProcessingCompleteEventHandler handler2 = (Iekg.caseProcessingCompleteEventHandler)Delegate.Remove(handler, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange(ref caseProcessingCompleteEvent, handler2, handler);
                }
                while ((object)eventHandler != handler);
            }
        }

        /// <summary>
        /// Backing delegate for caseProcessingProgress; null until a handler is added.
        /// </summary>
        private Iekg.caseProcessingProgressEventHandler caseProcessingProgressEvent = null;

        /// <summary>
        /// Event accessors over caseProcessingProgressEvent, using the same pattern as importFound.
        /// </summary>
        internal new event Iekg.caseProcessingProgressEventHandler caseProcessingProgress
        {
            // Lock-free add onto caseProcessingProgressEvent.
            add
            {
                var eventHandler = caseProcessingProgressEvent;
                Iekg.caseProcessingProgressEventHandler handler;
                do
                {
                    handler = eventHandler;
                    Iekg.caseProcessingProgressEventHandler handler2 = (Iekg.caseProcessingProgressEventHandler)Delegate.Combine(handler, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange(ref caseProcessingProgressEvent, handler2, handler);
                }
                while ((object)eventHandler != handler);
            }
            // Lock-free remove from caseProcessingProgressEvent.
            remove
            {
                var eventHandler = caseProcessingProgressEvent;
                Iekg.caseProcessingProgressEventHandler handler;
                do
                {
                    handler = eventHandler;
                    Iekg.caseProcessingProgressEventHandler handler2 = (Iekg.caseProcessingProgressEventHandler)Delegate.Remove(handler, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange(ref caseProcessingProgressEvent, handler2, handler);
                }
                while ((object)eventHandler != handler);
            }
        }

        /// <summary>
        /// Backing delegate for needToSelect; null until a handler is added.
        /// </summary>
        private Iekg.needToSelectEventHandler needToSelectEvent = null;

        /// <summary>
        /// Event accessors over needToSelectEvent, using the same pattern as importFound.
        /// </summary>
        internal new event Iekg.needToSelectEventHandler needToSelect
        {
            // Lock-free add onto needToSelectEvent.
            add
            {
                var eventHandler = needToSelectEvent;
                Iekg.needToSelectEventHandler handler;
                do
                {
                    handler = eventHandler;
                    Iekg.needToSelectEventHandler handler2 = (Iekg.needToSelectEventHandler)Delegate.Combine(handler, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange(ref needToSelectEvent, handler2, handler);
                }
                while ((object)eventHandler != handler);
            }
            // Lock-free remove from needToSelectEvent.
            remove
            {
                var eventHandler = needToSelectEvent;
                Iekg.needToSelectEventHandler handler;
                do
                {
                    handler = eventHandler;
                    Iekg.needToSelectEventHandler handler2 = (Iekg.needToSelectEventHandler)Delegate.Remove(handler, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange(ref needToSelectEvent, handler2, handler);
                }
                while ((object)eventHandler != handler);
            }
        }

        #endregion
        #region Private Members

        /// <summary>
        /// Settings DataSet given to a constructor. EventConfigOptions and ReportConfigOptions read
        /// its SERVICE_EKG_CONFIG_OPTIONS table, so it must not be null when they first run.
        /// </summary>
        private System.Data.DataSet _options;

        /// <summary>
        /// Cached rows of the events configuration table. Null means the next EventConfigOptions
        /// read rebuilds them from _options.
        /// </summary>
        private DataTable _eventConfigOptions;

        /// <summary>
        /// Null means not yet read. PreselectBP fills it, and resets of EventConfigOptions clear it
        /// again.
        /// </summary>
        private bool? _preselectBP;

        /// <summary>
        /// Cached rows of the reports configuration table. Once built, nothing shown here resets
        /// it.
        /// </summary>
        private DataTable _reportConfigOptions;

        /// <summary>
        /// -1 marks the interval as not yet computed. VitalsInterval fills it, and resets of
        /// EventConfigOptions put -1 back.
        /// </summary>
        internal int _vitalsInterval = -1;

        /// <summary>
        /// Event labels configured with OPTION_ID 2; built on first IgnoreEventTypes read.
        /// </summary>
        List<LanguageNeutralEventLabel> _ignoreEventTypes;

        /// <summary>
        /// Event labels configured with OPTION_ID 1; built on first SelectEventTypes read.
        /// </summary>
        List<LanguageNeutralEventLabel> _selectEventTypes;

        /// <summary>
        /// Event labels configured with OPTION_ID 0; built on first HideEventTypes read.
        /// </summary>
        List<LanguageNeutralEventLabel> _hideEventTypes;

        /// <summary>
        /// Chosen once by determineMonitor. DriveMon waits for the import drive to be attached, and
        /// FileMon watches the import folder on a drive that is already present.
        /// </summary>
        private enum MonitorType
        {

            DriveMon,

            FileMon

        }

        /// <summary>
        /// Set in the internal constructor and read by init to decide which watcher to create.
        /// </summary>
        private MonitorType _monitorType;

        /// <summary>
        /// Backing field for _fileDetector. It is assigned through the property so that the Created
        /// and Changed handlers get moved along with it.
        /// </summary>
        private FileSystemWatcher __fileDetector;

        /// <summary>
        /// Backing field for _driveDetector. It is assigned through the property so that the
        /// DeviceArrived handler gets moved along with it.
        /// </summary>
        private DriveDetector __driveDetector;

        /// <summary>
        /// SDK local data store, taken from Api.LocalDataStore in init. Methods that use it need
        /// init to have run first.
        /// </summary>
        private IDataStore _dataStore;

        /// <summary>
        /// Logger shared by all instances, created on the first Log access.
        /// </summary>
        private static log4net.ILog _log = null;

        /// <summary>
        /// The internal constructor replaces this default with its logFileName argument; the public
        /// constructor keeps it.
        /// </summary>
        private string _logFile = "PhilipsEKGInterface.log";

        /// <summary>
        /// Config file passed to Util lookups for the import directory and the event span.
        /// </summary>
        private string _configFilePath;

        /// <summary>
        /// Import folder. A non-blank value passed in as workFolder takes precedence over the
        /// config setting, and ImportPath stores the setting here after the first read.
        /// </summary>
        internal string _destination = null;

        /// <summary>
        /// Patient name parts returned by getName. getCases copies each part onto the case only
        /// when that part is not empty.
        /// </summary>
        private struct PTName
        {

            public string fname;
            public string lname;
        }


        #endregion
        #region Properties

        /// <summary>
        /// Rows of the options table whose CONFIG_TABLE is TB_EKG_EVENTS, built lazily. Reading it
        /// rebuilds the cached values derived from it when the table itself was rebuilt.
        /// </summary>
        internal DataTable EventConfigOptions
        {
            get
            {
                if (_eventConfigOptions is null)
                {
                    // Filters the options table to event settings. This throws if _options or its
                    // SERVICE_EKG_CONFIG_OPTIONS table is missing.
                    var options = _options.Tables["SERVICE_EKG_CONFIG_OPTIONS"].Select("CONFIG_TABLE='TB_EKG_EVENTS'");
                    // CopyToDataTable throws on an empty row set, so with no matching rows an
                    // empty clone of the table schema is used instead. Select on that clone then
                    // returns nothing rather than failing.
                    if (options.Count() > 0)
                    {
                        _eventConfigOptions = options.CopyToDataTable();
                    }
                    else
                    {
                        _eventConfigOptions = _options.Tables["SERVICE_EKG_CONFIG_OPTIONS"].Clone();
                    }

                    // reset
                    _vitalsInterval = -1;
                    // Clears the derived caches so they are recomputed from the new rows on their
                    // next read.
                    _ignoreEventTypes = null;
                    _hideEventTypes = null;
                    _selectEventTypes = null;
                    _preselectBP = null;
                }

                return _eventConfigOptions;
            }

            // Replaces the cached table only when the new value differs from it by Equals, which
            // is reference equality for DataTable.
            set
            {
                // A null current value always takes the new one, so assigning null clears the
                // derived caches in the branch below.
                if (_eventConfigOptions is null || !_eventConfigOptions.Equals(value))
                {
                    _eventConfigOptions = value;

                    // reset
                    if (value is null)
                    {
                        // Only a null assignment clears the derived values. Assigning a different
                        // non-null table keeps the interval, the label lists and the BP flag
                        // computed from the previous table.
                        _vitalsInterval = -1;
                        _ignoreEventTypes = null;
                        _hideEventTypes = null;
                        _selectEventTypes = null;
                        _preselectBP = null;
                    }
                }
            }
        }

        /// <summary>
        /// Whether blood pressure is preselected. It is read from the event settings row with
        /// CONFIG_ID -1 and defaults to true.
        /// </summary>
        internal bool PreselectBP
        {
            get
            {
                if (!_preselectBP.HasValue)
                {
                    _preselectBP = true;
                    // The filter string is built as "CONFIG_ID = -1".
                    var configRows = EventConfigOptions.Select("CONFIG_ID = " + (-1));
                    if (configRows.Length > 0)
                    {
                        // An OPTION_ID that is missing or null comes back as int.MinValue.
                        var configValue = Extensions.intValue(configRows[0], "OPTION_ID", int.MinValue);
                        // Only OPTION_ID 0 gives false. Any other value, including int.MinValue
                        // from a missing entry, gives true. For example, OPTION_ID 1 yields true.
                        _preselectBP = (bool?)Interaction.IIf(configValue == 0, false, true);
                    }
                }

                // The value is always set by this point, so the cast cannot fail.
                return (bool)_preselectBP;
            }
        }

        /// <summary>
        /// Rows of the options table whose CONFIG_TABLE is TB_EKG_REPORTS, built once and then
        /// reused.
        /// </summary>
        internal DataTable ReportConfigOptions
        {
            get
            {
                if (_reportConfigOptions is null)
                {
                    var options = _options.Tables["SERVICE_EKG_CONFIG_OPTIONS"].Select("CONFIG_TABLE='TB_EKG_REPORTS'");
                    // As with the event settings, an empty match falls back to a schema-only
                    // clone, because CopyToDataTable rejects an empty row set.
                    if (options.Count() > 0)
                    {
                        _reportConfigOptions = options.CopyToDataTable();
                    }
                    else
                    {
                        _reportConfigOptions = _options.Tables["SERVICE_EKG_CONFIG_OPTIONS"].Clone();
                    }
                }

                return _reportConfigOptions;
            }
        }

        /// <summary>
        /// Vitals import interval. It is taken from the CONFIG_ID of the event settings row whose
        /// CONFIG_COL is VS_IMPORT_INTERVAL.
        /// </summary>
        public int VitalsInterval
        {
            get
            {
                if (_vitalsInterval == -1)
                {
                    var configRow = EventConfigOptions.Select("CONFIG_COL='VS_IMPORT_INTERVAL'");
                    if (configRow.Length > 0)
                    {
                        var rowConfigId = configRow[0];
                        // The interval is the row's CONFIG_ID, not its OPTION_ID. Convert.ToInt32
                        // throws if that column is DBNull.
                        _vitalsInterval = Convert.ToInt32(rowConfigId["CONFIG_ID"]);
                    }
                    else
                    {
                        // 0 when the setting is absent. Because 0 is not -1, the table is not
                        // searched again until a reset.
                        _vitalsInterval = 0;
                    }
                }

                return _vitalsInterval;
            }
        }



        /// <summary>
        /// Labels with OPTION_ID 2, loaded once and kept until EventConfigOptions resets the cache.
        /// </summary>
        public List<LanguageNeutralEventLabel> IgnoreEventTypes
        {
            get
            {
                if (_ignoreEventTypes is null)
                {
                    _ignoreEventTypes = GetEventImportTypes(2);
                }

                return _ignoreEventTypes;
            }
        }

        /// <summary>
        /// Labels with OPTION_ID 1, loaded once and kept until EventConfigOptions resets the cache.
        /// </summary>
        public List<LanguageNeutralEventLabel> SelectEventTypes
        {
            get
            {
                if (_selectEventTypes is null)
                {
                    _selectEventTypes = GetEventImportTypes(1);
                }

                return _selectEventTypes;
            }
        }

        /// <summary>
        /// Labels with OPTION_ID 0, loaded once and kept until EventConfigOptions resets the cache.
        /// </summary>
        public List<LanguageNeutralEventLabel> HideEventTypes
        {
            get
            {
                if (_hideEventTypes is null)
                {
                    _hideEventTypes = GetEventImportTypes(0);
                }

                return _hideEventTypes;
            }
        }

        /// <summary>
        /// Folder watcher. Assigning it unhooks the handlers from the old watcher and hooks them
        /// onto the new one.
        /// </summary>
        private FileSystemWatcher _fileDetector
        {
            get
            {
                return __fileDetector;
            }

            // Synchronized locks on this instance, so concurrent assignments cannot interleave
            // their unhook and hook steps.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                FileSystemEventHandler __fileDetector_Created = new FileSystemEventHandler(this._fileDetector_Created);
                // Changed is routed to the same handler as Created, so both a new .DON file and a
                // modified one raise the download events.
                FileSystemEventHandler __fileDetector_Changed = new FileSystemEventHandler(this._fileDetector_Created);
                if (__fileDetector != null)
                {
                    // Removal works with freshly created delegates, because delegates with the
                    // same target and method compare equal.
                    __fileDetector.Created -= __fileDetector_Created;
                    __fileDetector.Changed -= __fileDetector_Changed;
                }

                __fileDetector = value;
                if (__fileDetector != null)
                {
                    __fileDetector.Created += __fileDetector_Created;
                    __fileDetector.Changed += __fileDetector_Changed;
                }
            }
        }

        /// <summary>
        /// Drive watcher. Assigning it moves the DeviceArrived handler from the old detector to the
        /// new one.
        /// </summary>
        private DriveDetector _driveDetector
        {
            get
            {
                return __driveDetector;
            }

            // Synchronized locks on this instance while the handler is swapped.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                DriveDetectorEventHandler __driveDetector_DeviceArrived = new DriveDetectorEventHandler(this._driveDetector_DeviceArrived);
                if (__driveDetector != null)
                {
                    // Unhooks the handler from the detector being replaced, so that detector no
                    // longer calls into this instance.
                    __driveDetector.DeviceArrived -= __driveDetector_DeviceArrived;
                }

                __driveDetector = value;
                if (__driveDetector != null)
                {
                    __driveDetector.DeviceArrived += __driveDetector_DeviceArrived;
                }
            }
        }

        /// <summary>
        /// Static logger named after the declaring type of this getter, which is PhilipsEKG.
        /// </summary>
        public static log4net.ILog Log
        {
            get
            {
                if (_log is null)
                {
                    _log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
                }
                return _log;
            }
        }

        /// <summary>
        /// Import folder. It is _destination if set, otherwise the PhilipsImportDirectory app
        /// setting, which is then cached in _destination.
        /// </summary>
        private string ImportPath
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_destination))
                {
                    string payload = Util.GetAppSetting(_configFilePath, "PhilipsImportDirectory");
                    if (string.IsNullOrWhiteSpace(payload))
                    {
                        // A missing or blank setting stops construction here, because both
                        // constructors reach ImportPath when no workFolder is given.
                        throw new MonitorConfgiurationException("No import path defined. Import path required for Philips devices");
                    }
                    _destination = payload;
                }

                return _destination;
            }
        }
        /// <summary>
        /// Event span in milliseconds, from PhilipsEventSpanSec in the config file. It defaults to
        /// 8 seconds, giving 8000 ms.
        /// </summary>
        private int EventSpanMS
        {
            get
            {
                return Util.GetAppIntSetting(_configFilePath, "PhilipsEventSpanSec", 8) * 1000;
            }
        }
        /// <summary>
        /// One third of the span before an event. With 8000 ms this is Math.Round(2666.67), which
        /// is 2667.
        /// </summary>
        private int PreEventSpanMS
        {
            get
            {
                // Dividing by 3.0 makes this floating-point division, so the result is rounded
                // rather than truncated.
                return (int)Math.Round(EventSpanMS / 3.0);
            }
        }
        /// <summary>
        /// Two thirds of the span after an event. With 8000 ms this is Math.Round(16000 / 3.0),
        /// which is 5333, so pre and post add up to 8000.
        /// </summary>
        private int PostEventSpanMS
        {
            get
            {
                // The doubling happens in int before the division. For a setting so large that
                // seconds times 2000 passes int.MaxValue, the product wraps around.
                return (int)Math.Round(EventSpanMS * 2 / 3.0);
            }
        }
        #endregion


        #region Constructor


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="configFilePath"></param>
        /// <param name="dsOptions"></param>
        /// <param name="workFolder"></param>
        public PhilipsEKG(string configFilePath, DataSet dsOptions, string workFolder = "")
        {
            // Stored before ImportPath is read, because that property looks up the config file
            // through this path.
            _configFilePath = configFilePath;
            _options = dsOptions;
            // With a work folder, the import path is that folder and the config setting is never
            // read.
            if (!string.IsNullOrWhiteSpace(workFolder))
            {
                // Setting _destination here makes ImportPath return this folder from now on.
                _destination = workFolder;
            }
            else
            {
                // if no workfolder specified always clear.
                Util.ClearPath(ImportPath);
            }



        }

        /// <summary>
        /// Constructor used for monitoring. It picks the monitor type from the import path and
        /// prepares the PhilipsDataStore folder under the application directory.
        /// </summary>
        internal PhilipsEKG(string configFilePath, string logFileName = "PhilipsEKGInterface.log", DataSet dsOptions = null)
        {



            _configFilePath = configFilePath;
            // Null by default, in which case the configuration-table properties throw on first
            // use.
            _options = dsOptions;


            _logFile = logFileName;

            // Reads ImportPath, so a missing import path setting throws here, before the data
            // store folder is touched.
            _monitorType = determineMonitor();

            // Create the data store directory:
            try
            {
                // The data store folder lies under the application's directory.
                var di = new DirectoryInfo(lorvaNix.My.MyProject.Application.Info.DirectoryPath + @"\PhilipsDataStore\");
                if (!di.Exists)
                {
                    di.Create();
                    try
                    {
                        // The world SID is the well-known Everyone group. Modify is granted to it
                        // on the folder.
                        SecurityIdentifier sid = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
                        DirectorySecurity security = di.GetAccessControl();
                        security.AddAccessRule(new FileSystemAccessRule(sid, FileSystemRights.Modify, AccessControlType.Allow));

                        // Writes the added rule back to the folder. A failure is logged and
                        // construction carries on.
                        di.SetAccessControl(security);
                    }
                    catch (Exception ex)
                    {
                        Log.Error("Unable to set directory permissions", ex);
                    }
                }
                else
                {
                    // An existing folder gets the same rule added again on every construction.
                    try
                    {
                        SecurityIdentifier sid = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
                        DirectorySecurity security = di.GetAccessControl();
                        security.AddAccessRule(new FileSystemAccessRule(sid, FileSystemRights.Modify, AccessControlType.Allow));

                        di.SetAccessControl(security);
                    }
                    catch (Exception ex)
                    {
                        Log.Error("Unable to set directory permissions", ex);
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure to create the folder is only logged, so the instance is still built.
                Log.Error("Unable to create directory", ex);

            }




        }


        /// <summary>
        /// Starts the SDK, takes its local data store and creates the watcher chosen by
        /// _monitorType. It must run before the case methods, which use _dataStore.
        /// </summary>
        internal void init()
        {
            try
            {
                // Initialize the API
                Philips.HeartStart.DataSDK.Api.Init();

                // Grab the local data store
                _dataStore = Philips.HeartStart.DataSDK.Api.LocalDataStore;

                // Drive Watcher for automatic downloading
                if (_monitorType == MonitorType.DriveMon)
                {
                    // Assigning through the property hooks DeviceArrived to
                    // _driveDetector_DeviceArrived.
                    _driveDetector = new DriveDetector();
                }
                else
                {
                    // In folder mode the watcher starts raising events at once; errors during SDK
                    // init or watcher setup are logged below.
                    _fileDetector = new FileSystemWatcher(ImportPath);
                    // Assigning through the property has already hooked Created and Changed.
                    // Enabling events starts delivery of them.
                    _fileDetector.EnableRaisingEvents = true;
                }
            }
            catch (Exception ex)
            {
                // Records and then clears the exception in the Visual Basic Err state, so the log
                // entry is the only trace left of it.
                Microsoft.VisualBasic.CompilerServices.ProjectData.SetProjectError(ex);
                Log.Error("ERROR PhilipsEKG.init()", ex);
                Microsoft.VisualBasic.CompilerServices.ProjectData.ClearProjectError();
            }
        }

        /// <summary>
        /// Explicit Iekg implementation that forwards to the internal init.
        /// </summary>
        void Iekg.init()
        {
            // Calls the internal init, so interface callers get the same setup.
            this.init();
        }

        /// <summary>
        /// Scans the import path with FerretExternalDataStore and loads every candidate it finds,
        /// ignoring the result of each Load.
        /// </summary>
        private void deepScan()
        {
            // Deep (.4) scan the sd card for any new cases

            var candidateCases = Philips.HeartStart.DataSDK.Api.FerretExternalDataStore(ImportPath, 3);
            foreach (var candidate in candidateCases)
                candidate.Load();




        }

        /// <summary>
        /// Removes every case from the SDK local data store. Any error is recorded and cleared
        /// without logging.
        /// </summary>
        private void deleteAllCases()
        {
            try
            {
                // predicateTRUE matches every case, so DeleteCases empties the store.
                Predicate<Philips.HeartStart.DataSDK.IIncidentCase> t = predicateTRUE;

                Api.LocalDataStore.DeleteCases(t);
            }
            catch (Exception ex)
            {
                Microsoft.VisualBasic.CompilerServices.ProjectData.SetProjectError(ex);
                Microsoft.VisualBasic.CompilerServices.ProjectData.ClearProjectError();
            }
        }

        /// <summary>
        /// Gets the EKG cases from a directory structure
        /// </summary>
        /// <returns>A list of Generic and Philips EKG Cases</returns>
        public List<EKGCase> getCases()
        {
            // One EKGCase per candidate that loads. Candidates that fail are logged and left out.
            List<EKGCase> cases = new List<EKGCase>();

            // Deep (.4) scan the device
            var candidateCases = Api.FerretExternalDataStore(ImportPath, 3);


            foreach (ICaseCandidate candidate in candidateCases)
            {
                // Marks a candidate as having reached the local store, so the finally block
                // deletes it again even on continue or a later exception.
                var passedInValidation = false;
                try

                {
                    // Load the event
                    if (candidate.Load())
                    {
                        // Set as soon as Load succeeds. An exception while filling the case below
                        // still leads to the delete in finally.
                        passedInValidation = true;

                        // Looks up the freshly loaded case in the local store by the candidate's
                        // id.
                        var loadedCase = _dataStore.GetCase(candidate.IncidentCaseId);
                        if (loadedCase is null)
                        {
                            Log.Warn("Skipping " + candidate.IncidentCaseId + ", could not load its cases.");
                            // continue still runs the finally block, so the loaded case is deleted
                            // before the next candidate.
                            continue;
                        }


                        // The case keeps both the full SDK case and the candidate. getEvents uses
                        // the full case and the report methods reload from the candidate.
                        var fullCase = (PhilipsEKGCase)new PhilipsEKGCase();

                        // Load fullCase into PhilipsEKGCase
                        fullCase.setPhilipsFullCase(loadedCase);

                        // Load candidate into PhilipsEKGCase
                        fullCase.setPhilipsCandidateCase(candidate);

                        // Calculated fields that need to be explicitly set
                        if (loadedCase?.Epoch is object)
                        {
                            // Power-on time is set only when the case has an Epoch.
                            fullCase.setPowerOnTime(loadedCase.Epoch);
                        }

                        // Data Values that do not differ from FullCase and CandidateCase
                        fullCase.setDeviceType(loadedCase?.DeviceInfo?.Model);
                        fullCase.setFileName(loadedCase?.Filename);
                        fullCase.setCaseID(loadedCase?.IncidentCaseId);
                        fullCase.setIncidentID(loadedCase?.InternalId);
                        // The patient record id reuses the incident case id, which is also the
                        // case id.
                        fullCase.setPatientRecordID(loadedCase?.IncidentCaseId);

                        // Work on the patient name

                        var name = getName(loadedCase);
                        if (!string.IsNullOrEmpty(name.lname))
                        {
                            fullCase.setLastName(name.lname);
                        }

                        if (!string.IsNullOrEmpty(name.fname))
                        {
                            fullCase.setFirstName(name.fname);
                        }


                        // Add the fullCase to list
                        cases.Add(fullCase);
                    }
                    else
                    {
                        // Load returned false, so nothing was added to the store and the finally
                        // block does not delete.
                        Log.Warn(candidate.IncidentCaseId + " could not be loaded.");
                    }
                }
                catch (AlreadyExistException ex)
                {
                    // A case the store already holds still counts as loaded, so the finally block
                    // removes it and the next scan can load it again.
                    Log.Error("Case " + candidate.IncidentCaseId + " already exists: ", ex);
                    passedInValidation = true;
                }
                catch (Exception ex)
                {
                    // Any other failure leaves passedInValidation as it was. If that failure came
                    // before Load succeeded, nothing is deleted.
                    Log.Error("Invalid Philips case " + candidate.IncidentCaseId + " file in getCases(): ", ex);
                }
                finally
                {
                    if (passedInValidation)
                    {
                        // Keeps the local store free of cases between scans.
                        Api.LocalDataStore.DeleteCase(candidate.IncidentCaseId);
                    }
                }
            }

            return cases;
        }

        /// <summary>
        /// Builds the event list for a case returned by getCases. Any other EKGCase type makes the
        /// cast throw InvalidCastException.
        /// </summary>
        public List<EKGEvent> getEvents(EKGCase selectedEkgCase)
        {
            var ekgCase = (PhilipsEKGCase)selectedEkgCase;

            // clear the directory of persisted cases to avoid duplicate exceptions.
            deleteAllCases();

            List<EKGEvent> events;


            // Uses the full case held by the PhilipsEKGCase; getCases set it there.
            var loadedCase = ekgCase.FullCase;
            var monitorEvents = loadedCase.Events;
            // processEvents turns the case's monitor events into the starting event list.
            events = processEvents(ref monitorEvents);


            // get fill vitals OR vital trends
            if (loadedCase.VitalDataSegments.Count > 0)
            {
                var vtEvents = processTrendVitals(loadedCase);
                foreach (var vtEvent in vtEvents)
                {
                    // Every vitals event, from either source, is marked selected.
                    vtEvent.setSelected(true);
                    events.Add(vtEvent);
                }
            }
            else
            {
                // Re-reads the event collection, because processEvents received it by ref and may
                // have replaced the local reference.
                monitorEvents = loadedCase.Events;
                var vitals = processNonTrendVitals(ref monitorEvents);
                foreach (var singleVital in vitals)
                {
                    singleVital.setSelected(true);
                    events.Add(singleVital);
                }
            }

            // Sorts by date with null events first. List.Sort is not stable, so events with equal
            // times may change their relative order.
            events.Sort(CompareEventsByDate);


            // Removes this case from the local store once its events are built.
            Philips.HeartStart.DataSDK.Api.LocalDataStore.DeleteCase(loadedCase.IncidentCaseId);
            return events;
        }

        /// <summary>
        /// Loads the case again from its candidate and renders its 3-lead and 12-lead reports as
        /// images.
        /// </summary>
        public List<EKGReport> getReports(EKGCase selectedEkgCase)
        {
            var ekgCase = (PhilipsEKGCase)selectedEkgCase;

            var reports = new List<EKGReport>();

            Philips.HeartStart.DataSDK.IIncidentCase loadedCase = null;

            try
            {
                // Load puts the case into the local store, and the next line takes the store's
                // first case. This relies on the store holding no other case, which getCases and
                // getEvents keep true by deleting what they load.
                ekgCase.CandidateCase.Load();
                loadedCase = _dataStore.IncidentCases[0];

                // Each report kind has its own try, so a failure in the 3-lead part still lets the
                // 12-lead reports through, and the reverse.
                try
                {
                    foreach (var threeLeadEKG in get3Leads(loadedCase))
                        reports.Add(threeLeadEKG);
                }
                catch (Exception ex)
                {
                    Microsoft.VisualBasic.CompilerServices.ProjectData.SetProjectError(ex);
                    Log.Error("ERROR PhilipsEKG.getReports(): get3Leads()", ex);
                    Microsoft.VisualBasic.CompilerServices.ProjectData.ClearProjectError();
                }



                try
                {
                    foreach (var twelveLeadEKG in get12Lead(loadedCase))
                        reports.Add(twelveLeadEKG);
                }
                catch (Exception ex)
                {
                    Microsoft.VisualBasic.CompilerServices.ProjectData.SetProjectError(ex);
                    Log.Error("ERROR PhilipsEKG.getReports(): get12Lead()", ex);
                    Microsoft.VisualBasic.CompilerServices.ProjectData.ClearProjectError();
                }

            }
            catch (Exception ex)
            {
                Microsoft.VisualBasic.CompilerServices.ProjectData.SetProjectError(ex);
                Log.Error("ERROR PhilipsEKG.getReports(): CandidateCase.Load()", ex);
                Microsoft.VisualBasic.CompilerServices.ProjectData.ClearProjectError();
            }
            finally
            {
                // loadedCase stays null if Load or the index lookup failed. In that case nothing
                // is deleted.
                if (loadedCase is object)
                {
                    Api.LocalDataStore.DeleteCase(loadedCase.IncidentCaseId);
                }
            }


            return reports;


        }

        /// <summary>
        /// Same flow as getReports. Here the 12-lead reports carry the path of a rendered file
        /// instead of an in-memory image.
        /// </summary>
        public List<EKGReport> getReportFiles(EKGCase selectedEkgCase)
        {
            var ekgCase = (PhilipsEKGCase)selectedEkgCase;

            var reports = new List<EKGReport>();

            Philips.HeartStart.DataSDK.IIncidentCase loadedCase = null;

            try
            {
                ekgCase.CandidateCase.Load();
                // As in getReports, the case is taken as the first entry in the local store.
                loadedCase = _dataStore.IncidentCases[0];
                try
                {
                    foreach (var threeLeadEKG in get3LeadFiles(loadedCase))
                        reports.Add(threeLeadEKG);
                }
                catch (Exception ex)
                {
                    Microsoft.VisualBasic.CompilerServices.ProjectData.SetProjectError(ex);
                    Log.Error("ERROR PhilipsEKG.getReports(): get3Leads()", ex);
                    Microsoft.VisualBasic.CompilerServices.ProjectData.ClearProjectError();
                }


                // The 12-lead file reports point into the tmpEKG folder. Those files stay there
                // until importComplete deletes the folder.
                try
                {
                    foreach (var twelveLeadEKG in get12LeadFile(loadedCase))
                        reports.Add(twelveLeadEKG);
                }
                catch (Exception ex)
                {
                    Microsoft.VisualBasic.CompilerServices.ProjectData.SetProjectError(ex);
                    Log.Error("ERROR PhilipsEKG.getReports(): get12Lead()", ex);
                    Microsoft.VisualBasic.CompilerServices.ProjectData.ClearProjectError();
                }

            }
            catch (Exception ex)
            {
                Microsoft.VisualBasic.CompilerServices.ProjectData.SetProjectError(ex);
                Log.Error("ERROR PhilipsEKG.getReports(): CandidateCase.Load()", ex);
                Microsoft.VisualBasic.CompilerServices.ProjectData.ClearProjectError();
            }
            finally
            {
                // Removes the reloaded case from the local store, whether or not the reports were
                // built.
                if (loadedCase is object)
                {
                    Api.LocalDataStore.DeleteCase(loadedCase.IncidentCaseId);
                }
            }


            return reports;


        }
        /// <summary>
        /// Renders each 12-lead ECG of the case to a numbered JPEG in the tmpEKG folder, then reads
        /// each JPEG back into a report holding the image.
        /// </summary>
        private List<EKGReport> get12Lead(Philips.HeartStart.DataSDK.IIncidentCase selectedCase)
        {
            var twelveLeads = selectedCase.TwelveLeadECGs;
            var reports = new List<EKGReport>();
            // Builds the tmpEKG output folder path with Util.CreatePath.
            var outFileBase = Util.CreatePath(@"C:\ProgramData\FieldCareApp", "tmpEKG", "");


            // Delete all files in the outFileBase
            foreach (string f in Directory.GetFiles(outFileBase))
            {
                try
                {
                    File.Delete(f);
                }
                catch (Exception ex)
                {
                    Microsoft.VisualBasic.CompilerServices.ProjectData.SetProjectError(ex);
                    Microsoft.VisualBasic.CompilerServices.ProjectData.ClearProjectError();
                }
            }


            // Page numbers start at 1 and rise once per 12-lead ECG, whether or not rendering
            // succeeded.
            var page = 0;
            var success = false;
            foreach (var twelveLead in twelveLeads)
            {
                page += 1;
                try
                {
                    // success is true once any page has rendered; a page that failed has no file,
                    // so loading it below fails and only that page is skipped.
                    success = TwelveLeadECGRenderer.CreateImage(outFileBase + @"\page_12lead" + Conversions.ToString(page) + ".jpg", twelveLead) || success;
                }
                catch (Exception ex)
                {
                    Microsoft.VisualBasic.CompilerServices.ProjectData.SetProjectError(ex);
                    Log.Error("ERROR PhilipsEKG.get12Lead(): TwelveLeadECGRenderer.CreateImage()", ex);
                    Microsoft.VisualBasic.CompilerServices.ProjectData.ClearProjectError();
                }

            }


            // When no page rendered, the list comes back empty.
            if (success)
            {
                // Walks the same numbers used when rendering. For three ECGs it opens
                // page_12lead1.jpg through page_12lead3.jpg.
                for (int i = 1, loopTo = page; i <= loopTo; i++)
                {
                    try
                    {
                        // A Bitmap loaded from a file keeps that file open until it is disposed.
                        var imageStream = new Bitmap(outFileBase + @"\page_12lead" + i + ".jpg");
                        var report = new EKGReport();
                        // Display names follow the page number, for example "12 Lead EKG 2".
                        report.setDisplayName("12 Lead EKG " + i);
                        report.setFileName("12LeadEKG" + i + ".jpg");
                        report.setEventType(6);
                        // The copy made with new Bitmap(imageStream) is not tied to the file. The
                        // report keeps the copy, and disposing the original below releases the
                        // JPEG.
                        report.setImage(new Bitmap(imageStream));
                        report.setSelected(true);
                        reports.Add(report);
                        imageStream.Dispose();
                        imageStream = null;
                    }
                    catch (Exception ex)
                    {
                        // A page that fails to load is dropped without a log entry.
                        Microsoft.VisualBasic.CompilerServices.ProjectData.SetProjectError(ex);
                        Microsoft.VisualBasic.CompilerServices.ProjectData.ClearProjectError();
                    }
                }
            }


            return reports;
        }
        /// <summary>
        /// Renders 12-lead pages the same way as get12Lead, but each report stores the full path of
        /// its JPEG and no image.
        /// </summary>
        private List<EKGReport> get12LeadFile(Philips.HeartStart.DataSDK.IIncidentCase selectedCase)
        {
            var twelveLeads = selectedCase.TwelveLeadECGs;
            var reports = new List<EKGReport>();
            // Same tmpEKG folder as get12Lead, so the two methods overwrite each other's pages.
            var outFileBase = Util.CreatePath(@"C:\ProgramData\FieldCareApp", "tmpEKG", "");


            // Delete all files in the outFileBase
            foreach (string f in Directory.GetFiles(outFileBase))
            {
                try
                {
                    File.Delete(f);
                }
                catch (Exception ex)
                {
                    Microsoft.VisualBasic.CompilerServices.ProjectData.SetProjectError(ex);
                    Microsoft.VisualBasic.CompilerServices.ProjectData.ClearProjectError();
                }
            }


            // Counts 12-lead ECGs from 1, so the file names match the loop below.
            var page = 0;
            var success = false;
            foreach (var twelveLead in twelveLeads)
            {
                page += 1;
                try
                {
                    // Once one page renders, success stays true for the rest of the loop.
                    success = TwelveLeadECGRenderer.CreateImage(outFileBase + @"\page_12lead" + Conversions.ToString(page) + ".jpg", twelveLead) || success;
                }
                catch (Exception ex)
                {
                    Microsoft.VisualBasic.CompilerServices.ProjectData.SetProjectError(ex);
                    Log.Error("ERROR PhilipsEKG.get12Lead(): TwelveLeadECGRenderer.CreateImage()", ex);
                    Microsoft.VisualBasic.CompilerServices.ProjectData.ClearProjectError();
                }

            }


            // No rendered page means no reports.
            if (success)
            {
                for (int i = 1, loopTo = page; i <= loopTo; i++)
                {
                    try
                    {
                        var fileName = outFileBase + @"\page_12lead" + i + ".jpg";
                        // Opening the file checks that it is a readable image. A page that failed
                        // to render throws here and gets no report.
                        var imageStream = new Bitmap(fileName);
                        var report = new EKGReport();
                        report.setDisplayName("12 Lead EKG " + i);
                        // The file name is the full path on disk, not just a display name.
                        report.setFileName(fileName);
                        report.setEventType(6);
                        report.setSelected(true);
                        reports.Add(report);
                        // Disposed right away so that the file is not held open for the caller.
                        imageStream.Dispose();
                    }
                    catch (Exception ex)
                    {
                        Microsoft.VisualBasic.CompilerServices.ProjectData.SetProjectError(ex);
                        Microsoft.VisualBasic.CompilerServices.ProjectData.ClearProjectError();
                    }
                }
            }


            return reports;
        }

        /// <summary>
        /// FileMon when the import path's drive is present now, DriveMon when it is not yet
        /// attached.
        /// </summary>
        private MonitorType determineMonitor()
        {
            // The first three characters are the drive root, for example "E:\" from "E:\Import". A
            // path shorter than three characters makes Substring throw.
            string letter = ImportPath.Substring(0, 3);
            foreach (DriveInfo drive in lorvaNix.My.MyProject.Computer.FileSystem.Drives)
            {
                // The comparison is binary and therefore case-sensitive against DriveInfo.Name.
                // "e:\" would not match "E:\".
                if (Operators.CompareString(letter, drive.Name, false) == 0)
                {
                    return MonitorType.FileMon;
                }
            }
            return MonitorType.DriveMon;
        }

        /// <summary>
        /// Handles a drive arriving. Only the drive that matches the import path root counts, and
        /// then only once it is ready.
        /// </summary>
        private void _driveDetector_DeviceArrived(object sender, DriveDetectorEventArgs e)
        {
            // Matches the arrived drive string against the import root with the same
            // case-sensitive comparison used in determineMonitor.
            if (Operators.CompareString(e.Drive, ImportPath.Substring(0, 3), false) == 0)
            {
                // A drive that is not ready yet raises nothing.
                var ready = new DriveInfo(e.Drive).IsReady;


                if (ready)
                {
                    // Copies the delegate field to a local before the null check, so a concurrent
                    // remove cannot null it between the check and the call.
                    var eventImportFound = importFoundEvent;
                    if (eventImportFound != null)
                        eventImportFound();

                    // Raised after importFound returns.
                    var eventCaseDownload = caseDownloadEvent;
                    if (eventCaseDownload != null)
                        eventCaseDownload();

                    // Raised last, after the two events before it.
                    var eventcaseDownloadComplete = caseDownloadCompleteEvent;
                    if (eventcaseDownloadComplete != null)
                        eventcaseDownloadComplete();
                }
            }
        }

        /// <summary>
        /// Handles Created and Changed from the folder watcher. Only names ending in ".DON" raise
        /// the download events.
        /// </summary>
        private void _fileDetector_Created(object sender, FileSystemEventArgs e)
        {
            // A file ending in ".DON" marks a finished download.
            if (e.Name.Length >= 4 && Operators.CompareString(e.Name.Substring(e.Name.Length - 4), ".DON", false) == 0)
            {
                // Same three events, in the same order, as for a drive arrival.
                var eventImportFound = importFoundEvent;
                if (eventImportFound is object)
                    eventImportFound();

                // Raised after importFound.
                var eventCaseDownload = caseDownloadEvent;
                if (eventCaseDownload is object)
                    eventCaseDownload();

                // Raised last.
                var eventcaseDownloadComplete = caseDownloadCompleteEvent;
                if (eventcaseDownloadComplete is object)
                    eventcaseDownloadComplete();
            }
        }

        /// <summary>
        /// Comparison used by getEvents. Null events sort before all others, and the rest sort by
        /// their dt value.
        /// </summary>
        private int CompareEventsByDate(EKGEvent x, EKGEvent y)
        {
            int retVal;

            if (x is null)
            {
                if (y is null)
                {
                    // Two nulls are equal.
                    retVal = 0;
                }
                else
                {
                    // A null x sorts first.
                    retVal = -1;
                }
            }
            else if (y is null)
            {
                retVal = 1;
            }
            else
            {
                // Uses the CompareTo of dt, so equal times return 0.
                int retval = x.dt.CompareTo(y.dt);
                if (retval != 0)
                    retVal = retval;
                else
                    retVal = 0;
            }

            return retVal;
        }

        /// <summary>
        /// Returns the raw case file as bytes for a Philips or Philips web case, or null when the
        /// file to send does not exist.
        /// </summary>
        public EKGBinary getBinary(EKGCase selectedEkgCase)
        {
            // Relative default. For an EKGCase of any other type, this name is looked up in the
            // current working directory.
            string path = "Philips Import File.hic";
            if (selectedEkgCase is PhilipsEKGCase)
            {
                var philipsCase = (PhilipsEKGCase)selectedEkgCase;
                philipsCase.CandidateCase.Load();
                // Refreshes the local store after the candidate's load, before the full case's
                // file name is read.
                _dataStore.Refresh();
                var loadedCase = philipsCase.FullCase;


                // MD-ECG
                path = loadedCase.Filename;

                // The SDK returns an unreadably long string for a filename of "Philips Import File.hic"
                // in order to get authorip to import this EKGCase as a binary the name of the file must
                // be "Philips Import File.hic" so that it recognized.

                if (Operators.CompareString(Path.GetFileName(path.ToUpper()), "PHILIPS IMPORT FILE.HIC", false) != 0)
                {
                    // Util.ClearFile gives the path for the neutral name in the same folder as the
                    // case file.
                    var newPath = Util.ClearFile(Path.GetDirectoryName(path), "Philips Import File.hic");

                    // copy the file and rename it using our neutral filename
                    System.IO.File.Copy(loadedCase.Filename, newPath);
                    path = newPath;
                }
            }
            else if (selectedEkgCase is PhilipsWebEKGCase)
            {
                // A web case already has its file on disk; it is compressed next to the original.
                path = ((PhilipsWebEKGCase)selectedEkgCase).FileName;

                var directory = System.IO.Path.GetDirectoryName(path);
                var file = System.IO.Path.GetFileName(path);
                // The zip goes next to the original, with ".zip" appended to the full file name.
                // For example, case.xml becomes case.xml.zip.
                var zipFilePath = Util.ClearFile(directory, file + ".zip");

                var archive = new pelsaZo.Common.Compression.CompressionArchive();
                try
                {
                    archive.UpdateArchive(path, zipFilePath);

                    // The zip replaces the original only if it exists and is longer than 4 bytes.
                    // Otherwise the original is sent as it is.
                    if (System.IO.File.Exists(zipFilePath) && new System.IO.FileInfo(zipFilePath).Length > 4)
                    {
                        //remove the original file
                        System.IO.File.Delete(path);
                        path = zipFilePath;
                    }

                }
                catch (Exception ex)
                {
                    ProjectData.SetProjectError(ex);

                    // On a zipping error, path still names the original file, which is then sent
                    // uncompressed.
                    Log.Error("PhilipsEKG.getBinary(): Unable to zip " + path, ex);
                    ProjectData.ClearProjectError();
                }

            }


            var output = new EKGBinary();

            if (File.Exists(path))
            {
                // Opens the file with FileMode.Open, so it must still exist when this line runs.
                using (var fs = new FileStream(path, FileMode.Open))
                {
                    // The buffer is as long as the file. The cast to int limits this to files
                    // under 2 GB.
                    var fileContents = new byte[(int)fs.Length];
                    // Reads the whole file into the buffer with a single Read call.
                    fs.Read(fileContents, 0, (int)fs.Length);
                    output.setContents(fileContents);
                    fs.Close();
                }

                // Only the file name goes with the bytes, not its folder.
                output.setFileName(Path.GetFileName(path));
                output.setDisplayName("Philips Import File");

                return output;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Builds one vitals event per row of the SDK's periodic vitals table, including NBP, and
        /// timestamps each row by its elapsed time since the case epoch.
        /// </summary>
        private List<EKGEvent> processTrendVitals(Philips.HeartStart.DataSDK.IIncidentCase c)
        {
            var events = new List<EKGEvent>();

            IIncidentCase fullCase = c;


            // PeriodicVitalWithNbpDataTable.Create builds the trend rows from the case.
            var trendValues = PeriodicVitalWithNbpDataTable.Create(fullCase, true);


            foreach (var trendValue in trendValues)
            {
                var vt = new EKGEvent();
                // Time is the epoch plus ElapsedTime seconds. An epoch of 10:00:00 and an elapsed
                // time of 90 give 10:01:30.
                vt.setDT(fullCase.Epoch.AddSeconds(trendValue.ElapsedTime));
                vt.setETCO2(EncodeValue(trendValue.EtCO2, trendValue.EtCO2Status));
                vt.setHR(EncodeValue(trendValue.Hr, trendValue.HrStatus));
                vt.setResp(EncodeValue(trendValue.AwRR, trendValue.AwRRStatus));

                // The temperature unit comes from the table, not from the row. If it is neither
                // Celsius nor Fahrenheit, no temperature is set.
                var TempUnit = trendValues.DataUnit("Temp");
                if (TempUnit == MeasurementUnit.TempCelsius)
                {
                    // The third argument to setTemp is a fixed code string used for all trend
                    // temperatures.
                    vt.setTemp(EncodeValue(trendValue.Temp, trendValue.TempStatus), "C", "3242");
                }
                else if (TempUnit == MeasurementUnit.TempFahrenheit)
                {
                    vt.setTemp(EncodeValue(trendValue.Temp, trendValue.TempStatus), "F", "3242");

                }
                vt.setSAO2(EncodeValue(trendValue.SpO2, trendValue.SpO2Status));


                // Trend blood pressure is always tagged with the AutoCuff method code.
                vt.setBP(EncodeValue(trendValue.Nbps, trendValue.NbpsStatus),
                    EncodeValue(trendValue.Nbpd, trendValue.NbpdStatus), EncodeValue(trendValue.Nbpm, trendValue.NbpmStatus), ((int)SystemCodes.BP_Method.AutoCuff).ToString());

                // When the ECG heart rate is not available it falls back to the pulse value;
                // setHR keeps an empty reading as null.
                if (string.IsNullOrEmpty(vt.hr))
                {
                    vt.setHR(EncodeValue(trendValue.Pulse, trendValue.PulseStatus));
                }

                events.Add(vt);
            }


            return events;
        }
        /// <summary>
        /// Turns a vital value and its status into text. Valid 98 gives "98", Invalid gives "98 X",
        /// Doubtful gives "98 ?", NotAvailable gives an empty string, and any other status gives
        /// "!!!".
        /// </summary>
        private string EncodeValue(System.Object v, Philips.HeartStart.DataSDK.VitalSampleStatus status)
        {
            var Output = string.Empty;
            switch (status)
            {
                case Philips.HeartStart.DataSDK.VitalSampleStatus.Valid:
                    {
                        // Valid values use the value's ToString only; v must not be null here.
                        Output = v.ToString();
                        break;
                    }

                case Philips.HeartStart.DataSDK.VitalSampleStatus.Invalid:
                    {
                        // Invalid values keep the number and add the X marker.
                        Output = string.Format("{0} X", v);
                        break;
                    }

                case Philips.HeartStart.DataSDK.VitalSampleStatus.Doubtful:
                    {
                        // Doubtful values keep the number and add the ? marker.
                        Output = string.Format("{0} ?", v);
                        break;
                    }

                case Philips.HeartStart.DataSDK.VitalSampleStatus.NotAvailable:
                    {
                        // A missing reading becomes an empty string, whatever v holds.
                        Output = string.Empty;
                        break;
                    }

                default:
                    {
                        // Any status not listed above becomes "!!!".
                        Output = "!!!";
                        break;
                    }
            }
            return Output;
        }
        /// <summary>
        /// Builds vitals from individual monitor events. It first collects one table row per
        /// reading, then merges all rows within 60 seconds of the earliest remaining row into a
        /// single event.
        /// </summary>
        private List<EKGEvent> processNonTrendVitals(ref MonitorEventCollection events)
        {
            // Columns are DT and Type, then Col1 for the value, Col2 for a unit or diastolic, Col3
            // for a code or mean, and Col4 for the BP source code.
            var tbl = new DataTable("Single Vitals");
            tbl.Columns.Add("DT", System.Type.GetType("System.DateTime"));
            tbl.Columns.Add("Type", System.Type.GetType("System.String"));
            tbl.Columns.Add("Col1", System.Type.GetType("System.String"));
            tbl.Columns.Add("Col2", System.Type.GetType("System.String"));
            tbl.Columns.Add("Col3", System.Type.GetType("System.String"));
            tbl.Columns.Add("Col4", System.Type.GetType("System.String"));

            // Get all vitals except for BP
            Predicate<Philips.HeartStart.DataSDK.IMonitorEvent> p = predicateVital;
            // Picks every event that casts to IVitalEvent. Events of other kinds are not used
            // here.
            MonitorEventCollection outliers = events.Select(p);
            foreach (var eventDetail in outliers)
            {
                var dr = tbl.NewRow();
                var eventType = (IVitalEvent)eventDetail;

                // Every row gets its event's timestamp. Rows of a multi-vital event all share it.
                dr[0] = eventType.Timestamp;
                switch (eventType.TypeOfEvent)
                {
                    // SpO2 becomes type "spo2" with its value in Col1.
                    case Philips.HeartStart.DataSDK.MonitorEventType.Spo2NumericEvent:
                        {
                            // sao2  modSAO2
                            dr[1] = "spo2";
                            dr[2] = eventType.Value;
                            break;
                        }

                    // Pulse from SpO2 becomes type "pulse". When rows are merged, this type always
                    // overwrites the heart rate.
                    case Philips.HeartStart.DataSDK.MonitorEventType.Spo2PulseRateNumericEvent:
                        {
                            dr[1] = "pulse";
                            dr[2] = eventType.Value;
                            break;
                        }

                    // Respiration rate becomes type "resp". When rows are merged, this type always
                    // overwrites the respiration value.
                    case Philips.HeartStart.DataSDK.MonitorEventType.RespirationRateNumericEvent:
                        {
                            // resp
                            dr[1] = "resp";
                            dr[2] = eventType.Value;
                            break;
                        }

                    // The ECG heart rate becomes type "hr". When rows are merged, this type fills
                    // the heart rate only while it is empty or zero.
                    case Philips.HeartStart.DataSDK.MonitorEventType.EcgNumericEvent:
                        {
                            dr[1] = "hr";
                            dr[2] = eventType.Value;
                            break;
                        }

                    // Capnography EtCO2 becomes type "etCO2", spelled differently from the "etco2"
                    // type used below. The two are merged with different rules.
                    case Philips.HeartStart.DataSDK.MonitorEventType.CapnoEventEtCO2:
                        {
                            // etco2
                            dr[1] = "etCO2";
                            dr[2] = eventType.Value;
                            break;
                        }

                    // MP1 EtCO2 becomes the lower-case type "etco2", which fills EtCO2 only while
                    // it is empty or zero.
                    case Philips.HeartStart.DataSDK.MonitorEventType.Mp1EtCo2NumericEvent:
                        {
                            dr[1] = "etco2";
                            dr[2] = eventType.Value;
                            break;
                        }

                    // All seven temperature channels share one mapping: value, a unit letter of F
                    // or C, and a code string that setTemp receives later.
                    case Philips.HeartStart.DataSDK.MonitorEventType.TempNumericEvent:
                    case Philips.HeartStart.DataSDK.MonitorEventType.TempNumeric2Event:
                    case Philips.HeartStart.DataSDK.MonitorEventType.TempNumeric3Event:
                    case Philips.HeartStart.DataSDK.MonitorEventType.TempNumeric4Event:
                    case Philips.HeartStart.DataSDK.MonitorEventType.TempNumeric5Event:
                    case Philips.HeartStart.DataSDK.MonitorEventType.TempNumeric6Event:
                    case Philips.HeartStart.DataSDK.MonitorEventType.TempNumeric7Event:
                        {
                            // Any unit other than Fahrenheit is recorded as C.
                            if (eventType.Unit == Philips.HeartStart.DataSDK.MeasurementUnit.TempFahrenheit)
                            {
                                dr[1] = "temp";
                                dr[2] = eventType.Value;
                                dr[3] = "F";
                                dr[4] = "-10";
                            }
                            else
                            {
                                dr[1] = "temp";
                                dr[2] = eventType.Value;
                                dr[3] = "C";
                                dr[4] = "-10";
                            }

                            break;
                        }

                    // Rectal temperature gets its own code string, with the unit mapped the same
                    // way.
                    case Philips.HeartStart.DataSDK.MonitorEventType.RectalTemperatureValue:
                        {
                            if (eventType.Unit == Philips.HeartStart.DataSDK.MeasurementUnit.TempFahrenheit)
                            {
                                dr[1] = "temp";
                                dr[2] = eventType.Value;
                                dr[3] = "F";
                                dr[4] = "3240";
                            }
                            else
                            {
                                dr[1] = "temp";
                                dr[2] = eventType.Value;
                                dr[3] = "C";
                                dr[4] = "3240";
                            }

                            break;
                        }

                    // Skin temperature gets its own code string, with the unit mapped the same
                    // way.
                    case Philips.HeartStart.DataSDK.MonitorEventType.SkinTemperatureValue:
                        {
                            if (eventType.Unit == Philips.HeartStart.DataSDK.MeasurementUnit.TempFahrenheit)
                            {
                                dr[1] = "temp";
                                dr[2] = eventType.Value;
                                dr[3] = "F";
                                dr[4] = "3250";
                            }
                            else
                            {
                                dr[1] = "temp";
                                dr[2] = eventType.Value;
                                dr[3] = "C";
                                dr[4] = "3250";
                            }

                            break;
                        }

                    default:
                        {
                            // This is a multiVital: each measurement gets its own row at the event's time,
                            // so a filled row is added before the next measurement is written.
                            foreach (var vitalDetail in ((IMultiVitalEvent)eventType).Measurements)
                            {
                                // A filled row is added before it is reused. The first measurement
                                // writes into the row created above, and each later one starts a
                                // new row.
                                if (!Information.IsDBNull(dr[1]))
                                {
                                    tbl.Rows.Add(dr);
                                    dr = tbl.NewRow();
                                    dr[0] = eventType.Timestamp;
                                }

                                // Measurement types not listed leave the row untyped. An untyped
                                // row is later ignored when rows are merged, but it is still
                                // removed with its time slice.
                                switch (vitalDetail.TypeOfMeasurement)
                                {
                                    case Philips.HeartStart.DataSDK.MeasurementType.Hr:
                                        {
                                            dr[1] = "hr";
                                            dr[2] = vitalDetail.Value;
                                            break;
                                        }

                                    case Philips.HeartStart.DataSDK.MeasurementType.Rr:
                                        {
                                            // Respiration from a multi-vital becomes type
                                            // "respRate", which fills only an empty or zero
                                            // respiration value.
                                            dr[1] = "respRate";
                                            dr[2] = vitalDetail.Value;
                                            break;
                                        }

                                    case Philips.HeartStart.DataSDK.MeasurementType.Spo2:
                                        {
                                            dr[1] = "spo2";
                                            dr[2] = vitalDetail.Value;
                                            break;
                                        }



                                    case Philips.HeartStart.DataSDK.MeasurementType.Etco2:
                                        {
                                            dr[1] = "etco2";
                                            dr[2] = vitalDetail.Value;
                                            break;
                                        }

                                    case Philips.HeartStart.DataSDK.MeasurementType.PulseRate:
                                        {
                                            // Pulse from a multi-vital becomes type "pulseRate",
                                            // which fills only an empty or zero heart rate, unlike
                                            // "pulse".
                                            dr[1] = "pulseRate";
                                            dr[2] = vitalDetail.Value;
                                            break;
                                        }



                                }
                            }

                            break;
                        }
                }
                // Adds the current row: a single reading, or the last measurement of a
                // multi-vital. A multi-vital with Hr 80 and SpO2 97 ends up as two rows.
                tbl.Rows.Add(dr);
            }


            // Get BP Measurement
            p = predicateBP;
            // Reuses the same collection with the BP predicate, which matches events that cast to
            // IBP3Event or INBP3Event.
            outliers = events.Select(p);
            foreach (var monitorEvent in outliers)
            {
                var dr = tbl.NewRow();
                // An event that matched only as INBP3Event has no IBP3Event readings; it is
                // skipped instead of failing the cast and with it the whole case.
                var bpEvent = monitorEvent as IBP3Event;
                if (bpEvent is null)
                    continue;
                dr[0] = bpEvent.Timestamp;
                // All BP rows store systolic, diastolic and mean, and differ only in the code
                // string put in Col4 according to the BP source.
                switch (bpEvent.Source)
                {
                    // These six sources share one code.
                    case Philips.HeartStart.DataSDK.BPSource.Legacy:
                    case Philips.HeartStart.DataSDK.BPSource.Nibp:
                    case Philips.HeartStart.DataSDK.BPSource.Ibp1:
                    case Philips.HeartStart.DataSDK.BPSource.Ibp2:
                    case Philips.HeartStart.DataSDK.BPSource.Ibp3Or4:
                    case Philips.HeartStart.DataSDK.BPSource.BloodPressureMonitorPpg:
                        {
                            dr[1] = "BP";
                            dr[2] = bpEvent.Systolic.DecimalValue;
                            dr[3] = bpEvent.Diastolic.DecimalValue;
                            dr[4] = bpEvent.Mean.DecimalValue;
                            dr[5] = 3150;
                            break;
                        }

                    // A source of None gets its own code.
                    case Philips.HeartStart.DataSDK.BPSource.None:
                        {
                            dr[1] = "BP";
                            dr[2] = bpEvent.Systolic.DecimalValue;
                            dr[3] = bpEvent.Diastolic.DecimalValue;
                            dr[4] = bpEvent.Mean.DecimalValue;
                            dr[5] = 3155;
                            break;
                        }

                    // This source gets its own code.
                    case Philips.HeartStart.DataSDK.BPSource.ExertusSpO2Or12LeadEcgOrExertus80SpO2:
                        {
                            dr[1] = "BP";
                            dr[2] = bpEvent.Systolic.DecimalValue;
                            dr[3] = bpEvent.Diastolic.DecimalValue;
                            dr[4] = bpEvent.Mean.DecimalValue;
                            dr[5] = 3170;
                            break;
                        }

                    // Any other source gets the fallback code.
                    default:
                        {
                            dr[1] = "BP";
                            dr[2] = bpEvent.Systolic.DecimalValue;
                            dr[3] = bpEvent.Diastolic.DecimalValue;
                            dr[4] = bpEvent.Mean.DecimalValue;
                            dr[5] = -10;
                            break;
                        }
                }
                tbl.Rows.Add(dr);
            }
            // The sorted view is used only to find the earliest remaining time. Rows in a slice
            // are visited in the order they were added.
            tbl.DefaultView.Sort = "[DT]";


            var result = new List<EKGEvent>();
            // Each pass removes at least the earliest row, since it falls inside its own window,
            // so the loop ends when the table is empty.
            while (tbl.Rows.Count > 0)
            {
                var processedRows = new List<DataRow>();
                // The view reflects rows removed in earlier passes, so index 0 is always the
                // earliest remaining reading.
                DateTime timeSlice = Conversions.ToDate(tbl.DefaultView[0][0]);

                // The window covers 60 seconds from the slice start. Readings at 10:00:00,
                // 10:00:40 and 10:01:05 form two events, one at 10:00:00 holding the first two
                // readings and one at 10:01:05.
                DateTime end_timeSlice = timeSlice.AddSeconds(60);

                // No lower bound is needed, because every remaining row is at or after the slice
                // start. The query is lazy and is evaluated by the foreach below.
                var vitalsForSlice = tbl.AsEnumerable().Select(v => v)
                    .Where(v => Operators.ConditionalCompareObjectLessEqual(v[0], end_timeSlice, false));
                var thisVital = new EKGEvent();
                // Each merged event is dated at its slice start, not at the times of its readings.
                thisVital.setDT(timeSlice);

                foreach (var vital in vitalsForSlice)
                {
                    // Untyped rows add nothing but are still removed with the slice.
                    if (!Information.IsDBNull(vital[1]))
                    {
                        var vitalType = vital[1];
                        // Type names are compared with a binary comparison, so "etCO2" and "etco2"
                        // take different branches.
                        if (Operators.ConditionalCompareObjectEqual(vitalType, "spo2", false))
                        {
                            // For overwriting types, the last row of the slice in table order
                            // wins.
                            thisVital.setSAO2(Conversions.ToString(vital[2]));
                        }
                        else if (Operators.ConditionalCompareObjectEqual(vitalType, "pulse", false))
                        {
                            thisVital.setHR(Conversions.ToString(vital[2]));
                        }
                        else if (Operators.ConditionalCompareObjectEqual(vitalType, "resp", false))
                        {
                            thisVital.setResp(Conversions.ToString(vital[2]));
                        }
                        else if (Operators.ConditionalCompareObjectEqual(vitalType, "hr", false))
                        {
                            // ECG heart rate fills only an empty or zero value, so a "pulse" row
                            // in the same slice wins whatever the row order.
                            if (thisVital.hr is null || Conversions.ToDouble(thisVital.hr) == 0)
                                thisVital.setHR(Conversions.ToString(vital[2]));
                        }
                        else if (Operators.ConditionalCompareObjectEqual(vitalType, "etCO2", false))
                        {
                            thisVital.setETCO2(Conversions.ToString(vital[2]));
                        }
                        else if (Operators.ConditionalCompareObjectEqual(vitalType, "temp", false))
                        {
                            // Passes the value, the unit letter and the code string stored for
                            // that temperature row.
                            thisVital.setTemp(Conversions.ToString(vital[2]), Conversions.ToString(vital[3]), Conversions.ToString(vital[4]));
                        }
                        else if (Operators.ConditionalCompareObjectEqual(vitalType, "respRate", false))
                        {
                            // A multi-vital respiration rate does not replace a "resp" value
                            // already set.
                            if (thisVital.resp is null || Conversions.ToDouble(thisVital.resp) == 0)
                                thisVital.setResp(Conversions.ToString(vital[2]));
                        }
                        else if (Operators.ConditionalCompareObjectEqual(vitalType, "etco2", false))
                        {
                            // MP1 or multi-vital EtCO2 does not replace a capnography "etCO2"
                            // value already set.
                            if (thisVital.etco2 is null || Conversions.ToDouble(thisVital.etco2) == 0)
                                thisVital.setETCO2(Conversions.ToString(vital[2]));
                        }
                        else if (Operators.ConditionalCompareObjectEqual(vitalType, "pulseRate", false))
                        {
                            // A multi-vital pulse rate fills only an empty or zero heart rate, so
                            // it never replaces "pulse" or "hr".
                            if (thisVital.hr is null || Conversions.ToDouble(thisVital.hr) == 0)
                                thisVital.setHR(Conversions.ToString(vital[2]));
                        }
                        else if (Operators.ConditionalCompareObjectEqual(vitalType, "BP", false))
                        {
                            // Blood pressure overwrites, so the last BP row of the slice in table
                            // order is the one kept.
                            thisVital.setBP(Conversions.ToString(vital[2]),
                                Conversions.ToString(vital[3]), Conversions.ToString(vital[4]), Conversions.ToString(vital[5]));
                        }
                    }

                    // Every row in the window is collected for removal, including untyped rows.
                    processedRows.Add(vital);
                }

                // Rows are removed only after the enumeration has finished, because changing the
                // row collection while enumerating it throws.
                foreach (var processedRow in processedRows)
                    tbl.Rows.Remove(processedRow);

                result.Add(thisVital);
            }

            tbl.Dispose();

            return result;
        }

        /// <summary>
        /// Has no body, so it stops neither watcher created by init.
        /// </summary>
        internal new void stopListening()
        {
        }

        /// <summary>
        /// Explicit Iekg implementation that forwards to the empty internal method.
        /// </summary>
        void Iekg.stopListening()
        {
            this.stopListening();
        }

        /// <summary>
        /// Empties the local data store and removes the tmpEKG folder recursively, including any
        /// 12-lead files that getReportFiles pointed reports to.
        /// </summary>
        internal new void importComplete(EKGCase c)
        {
            deleteAllCases();
            System.IO.DirectoryInfo deleteTempFile = new System.IO.DirectoryInfo(@"C:\ProgramData\FieldCareApp\tmpEKG");
            // Delete(true) throws if the folder is missing, so it runs only when the folder
            // exists.
            if (deleteTempFile.Exists != false)
            {
                deleteTempFile.Delete(true);
            }

        }

        /// <summary>
        /// Explicit Iekg implementation that forwards to the internal importComplete.
        /// </summary>
        void Iekg.importComplete(EKGCase c)
        {
            this.importComplete(c);
        }

        /// <summary>
        /// Returns the event labels whose OPTION_ID equals importType, taken from their CONFIG_ID.
        /// A failure is logged and returns the labels gathered so far.
        /// </summary>
        internal List<LanguageNeutralEventLabel> GetEventImportTypes(int importType)
        {
            var eventImportTypes = new List<LanguageNeutralEventLabel>();
            try
            {
                // The filter skips null OPTION_ID rows. For importType 1 it reads "Not OPTION_ID
                // is Null And OPTION_ID = 1".
                var eventConfigs = EventConfigOptions.Select("Not OPTION_ID is Null And OPTION_ID = " + importType);
                for (int i = 0, loopTo = eventConfigs.Length - 1; i <= loopTo; i++)
                {
                    var dataRow = eventConfigs[i];
                    // A missing CONFIG_ID comes back as int.MinValue and is cast to the enum like
                    // any other value.
                    var eventCodeId = Extensions.intValue(dataRow, "CONFIG_ID", int.MinValue);
                    eventImportTypes.Add((LanguageNeutralEventLabel)eventCodeId);
                }
            }
            catch (Exception ex)
            {
                Log.Error("PhilipsEKG.GetEventImportTypes()", ex);
            }

            return eventImportTypes;
        }

        #endregion
        #region predicates

        /// <summary>
        /// True when the row's time in column 0 is no later than time plus 10 seconds. For a time
        /// of 10:00:00, rows up to and including 10:00:10 match.
        /// </summary>
        private bool predicateTime(System.Data.DataRow row, DateTime time)
        {
            bool output;

            // Column 0 is converted with Conversions.ToDate, so it must hold a date or a value
            // that converts to one.
            if (DateTime.Compare(Conversions.ToDate(row[0]), time.AddSeconds(10)) <= 0)
            {
                output = true;
            }
            else
            {
                output = false;
            }

            return output;
        }

        /// <summary>
        /// Type test by casting: a failed cast to IShockEvent throws InvalidCastException, which is
        /// caught and turned into false.
        /// </summary>
        private bool predicateShock(IMonitorEvent e)
        {
            bool output;

            try
            {
                // The result of the cast is not used; only whether it threw matters.
                var tmp = (IShockEvent)e;

                output = true;
            }
            catch (Exception ex)
            {
                output = false;
            }

            return output;
        }

        /// <summary>
        /// An event matches when it casts to either IBP3Event or INBP3Event. processNonTrendVitals
        /// reads the matches as IBP3Event and skips an event that is only INBP3Event.
        /// </summary>
        private bool predicateBP(IMonitorEvent e)
        {
            // The first try tests IBP3Event. A failure falls through to the INBP3Event test.
            try
            {
                var tmp = (IBP3Event)e;
                return true;
            }
            catch (Exception ex)
            {
                // noop
            }

            // The second cast decides the result: true if it succeeds, false if it throws.
            try
            {
                var tmp = (INBP3Event)e;
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// True when the event casts to IAlarmEvent, false when the cast throws.
        /// </summary>
        private bool predicateAlarm(IMonitorEvent e)
        {
            bool output;

            try
            {
                var tmp = (IAlarmEvent)e;
                output = true;
            }
            catch (Exception ex)
            {
                output = false;
            }

            return output;
        }

        /// <summary>
        /// True when the event casts to IPacerEvent, false when the cast throws.
        /// </summary>
        private bool predicatePaced(IMonitorEvent e)
        {
            bool output;

            try
            {
                var tmp = (IPacerEvent)e;

                output = true;
            }
            catch (Exception ex)
            {
                output = false;
            }

            return output;
        }

        /// <summary>
        /// True when the event casts to IMarkEvent, false when the cast throws.
        /// </summary>
        private bool predicateMarked(IMonitorEvent e)
        {
            bool output;

            try
            {
                var tmp = (IMarkEvent)e;

                output = true;
            }
            catch (Exception ex)
            {
                output = false;
            }
            return output;
        }

        /// <summary>
        /// Selects the events processNonTrendVitals reads: those that cast to IVitalEvent.
        /// </summary>
        private bool predicateVital(IMonitorEvent e)
        {
            try
            {
                var tmp = (IVitalEvent)e;
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Nothing inside the try can throw, so this returns true for every trend.
        /// </summary>
        private bool predicateHeartRateTrend(IVitalTrending e)
        {
            bool output;

            try
            {
                output = true;
            }
            catch (Exception ex)
            {
                output = false;
            }
            return output;
        }

        /// <summary>
        /// Matches every case. deleteAllCases passes it to DeleteCases to empty the store.
        /// </summary>
        private bool predicateTRUE(IIncidentCase e)
        {
            return true;
        }
        #endregion
    }
}
