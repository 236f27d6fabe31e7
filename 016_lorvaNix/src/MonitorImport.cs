/*
 * Wraps a list of monitor interface objects (Iekg) and picks one as the current interface. Case
 * queries and listen/stop calls go to that interface, and its eight download and processing events
 * are relayed to this class's own subscribers. The Add*Support methods first check registry or
 * process conditions, then append interface instances and select one. The CloudMonitorSerialNumber
 * setter can later switch between a cloud instance and a local instance already in the list. One
 * Add*Support call must come before getCases, listenForImport and the other forwarding calls,
 * because they all dereference the current interface.
 */
using System;
using System.Collections.Generic;
using System.Data;
using log4net;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using Microsoft.Win32;using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace lorvaNix
{
    /// <summary>Monitor Import interface class.</summary>
    public class MonitorImport
    {
        /// <summary>
        /// The three upper-case members are aliases with the same numeric values as Philips, Physio
        /// and Zoll. A switch or equality test on _importType therefore treats an alias exactly
        /// like its original. NEMSIS3MedDevice and ZollCloudEKG have no alias.
        /// </summary>
        public enum MonitorType
        {
            Philips = 0,
            Physio = 1,
            Zoll = 2,
            NEMSIS3MedDevice = 3,
            ZollCloudEKG = 4,
            // The names 006 uses for the three monitor imports.
            PHILLIPS = Philips,
            QONTROLPHYSIO = Physio,
            ZOLL = Zoll
        }

        /// <summary>
        /// Each delegate type below pairs with a private backing field and a public event of the
        /// same name. The fields are invoked by the _monitorInterface_* relay methods near the end
        /// of the class.
        /// </summary>
        public delegate void importDetectedEventHandler();
        private importDetectedEventHandler importDetectedEvent;

        public delegate void needToSelectCaseEventHandler();
        private needToSelectCaseEventHandler needToSelectCaseEvent;

        public delegate void downloadingCaseEventHandler();
        private downloadingCaseEventHandler downloadingCaseEvent;

        /// <summary>
        /// pct is passed through unchanged from the current interface's progress event; this class
        /// applies no range check or scaling.
        /// </summary>
        public delegate void downloadingCaseProgressEventHandler(int pct);
        private downloadingCaseProgressEventHandler downloadingCaseProgressEvent;

        public delegate void downloadingCaseCompleteEventHandler();
        private downloadingCaseCompleteEventHandler downloadingCaseCompleteEvent;

        public delegate void processingCaseEventHandler();
        private processingCaseEventHandler processingCaseEvent;

        public delegate void processingCaseProgressEventHandler(int pct);
        private processingCaseProgressEventHandler processingCaseProgressEvent;

        public delegate void processingCaseCompleteEventHandler();
        private processingCaseCompleteEventHandler processingCaseCompleteEvent;


        /// <summary>
        /// Every public event here uses the same lock-free add/remove pattern, so handlers attached
        /// from several threads at once are not lost.
        /// </summary>
        public event importDetectedEventHandler importDetected
        {
            add
            {
                // Read a snapshot of the current invocation list; the loop below retries until the
                // swap happens against an unchanged field.
                importDetectedEventHandler importDetectedEventHandler = importDetectedEvent;
                importDetectedEventHandler importDetectedEventHandler2;
                do
                {
                    importDetectedEventHandler2 = importDetectedEventHandler;
                    // CompareExchange stores the combined delegate only if the field still holds
                    // the snapshot, and returns what the field held. If another thread changed it
                    // in between, the returned value differs from the snapshot and the loop
                    // repeats with the newer list.
                    importDetectedEventHandler = System.Threading.Interlocked.CompareExchange<importDetectedEventHandler>(ref importDetectedEvent, (importDetectedEventHandler)System.Delegate.Combine(importDetectedEventHandler2, value), importDetectedEventHandler);
                }
                while (importDetectedEventHandler != importDetectedEventHandler2);
            }
            remove
            {
                // Removal mirrors the add loop: Delegate.Remove builds the shortened list, and the
                // swap is retried until no concurrent change intervenes. Removing a handler that
                // was never added leaves the list as it was.
                importDetectedEventHandler importDetectedEventHandler = importDetectedEvent;
                importDetectedEventHandler importDetectedEventHandler2;
                do
                {
                    importDetectedEventHandler2 = importDetectedEventHandler;
                    importDetectedEventHandler = System.Threading.Interlocked.CompareExchange<importDetectedEventHandler>(ref importDetectedEvent, (importDetectedEventHandler)System.Delegate.Remove(importDetectedEventHandler2, value), importDetectedEventHandler);
                }
                while (importDetectedEventHandler != importDetectedEventHandler2);
            }
        }
        /// <summary>
        /// Configuration passed to the constructor and handed unchanged to the PhysioEKG, ZollEKG
        /// and PhilipsEKG constructors.
        /// </summary>
        private DataSet _importOptions;
        public event needToSelectCaseEventHandler needToSelectCase
        {
            add
            {
                needToSelectCaseEventHandler needToSelectCaseEventHandler = needToSelectCaseEvent;
                needToSelectCaseEventHandler needToSelectCaseEventHandler2;
                do
                {
                    needToSelectCaseEventHandler2 = needToSelectCaseEventHandler;
                    needToSelectCaseEventHandler = System.Threading.Interlocked.CompareExchange<needToSelectCaseEventHandler>(ref needToSelectCaseEvent, (needToSelectCaseEventHandler)System.Delegate.Combine(needToSelectCaseEventHandler2, value), needToSelectCaseEventHandler);
                }
                while (needToSelectCaseEventHandler != needToSelectCaseEventHandler2);
            }
            remove
            {
                needToSelectCaseEventHandler needToSelectCaseEventHandler = needToSelectCaseEvent;
                needToSelectCaseEventHandler needToSelectCaseEventHandler2;
                do
                {
                    needToSelectCaseEventHandler2 = needToSelectCaseEventHandler;
                    needToSelectCaseEventHandler = System.Threading.Interlocked.CompareExchange<needToSelectCaseEventHandler>(ref needToSelectCaseEvent, (needToSelectCaseEventHandler)System.Delegate.Remove(needToSelectCaseEventHandler2, value), needToSelectCaseEventHandler);
                }
                while (needToSelectCaseEventHandler != needToSelectCaseEventHandler2);
            }
        }
        public event downloadingCaseEventHandler downloadingCase
        {
            add
            {
                downloadingCaseEventHandler downloadingCaseEventHandler = downloadingCaseEvent;
                downloadingCaseEventHandler downloadingCaseEventHandler2;
                do
                {
                    downloadingCaseEventHandler2 = downloadingCaseEventHandler;
                    downloadingCaseEventHandler = System.Threading.Interlocked.CompareExchange<downloadingCaseEventHandler>(ref downloadingCaseEvent, (downloadingCaseEventHandler)System.Delegate.Combine(downloadingCaseEventHandler2, value), downloadingCaseEventHandler);
                }
                while (downloadingCaseEventHandler != downloadingCaseEventHandler2);
            }
            remove
            {
                downloadingCaseEventHandler downloadingCaseEventHandler = downloadingCaseEvent;
                downloadingCaseEventHandler downloadingCaseEventHandler2;
                do
                {
                    downloadingCaseEventHandler2 = downloadingCaseEventHandler;
                    downloadingCaseEventHandler = System.Threading.Interlocked.CompareExchange<downloadingCaseEventHandler>(ref downloadingCaseEvent, (downloadingCaseEventHandler)System.Delegate.Remove(downloadingCaseEventHandler2, value), downloadingCaseEventHandler);
                }
                while (downloadingCaseEventHandler != downloadingCaseEventHandler2);
            }
        }
        public event downloadingCaseProgressEventHandler downloadingCaseProgress
        {
            add
            {
                downloadingCaseProgressEventHandler downloadingCaseProgressEventHandler = downloadingCaseProgressEvent;
                downloadingCaseProgressEventHandler downloadingCaseProgressEventHandler2;
                do
                {
                    downloadingCaseProgressEventHandler2 = downloadingCaseProgressEventHandler;
                    downloadingCaseProgressEventHandler = System.Threading.Interlocked.CompareExchange<downloadingCaseProgressEventHandler>(ref downloadingCaseProgressEvent, (downloadingCaseProgressEventHandler)System.Delegate.Combine(downloadingCaseProgressEventHandler2, value), downloadingCaseProgressEventHandler);
                }
                while (downloadingCaseProgressEventHandler != downloadingCaseProgressEventHandler2);
            }
            remove
            {
                downloadingCaseProgressEventHandler downloadingCaseProgressEventHandler = downloadingCaseProgressEvent;
                downloadingCaseProgressEventHandler downloadingCaseProgressEventHandler2;
                do
                {
                    downloadingCaseProgressEventHandler2 = downloadingCaseProgressEventHandler;
                    downloadingCaseProgressEventHandler = System.Threading.Interlocked.CompareExchange<downloadingCaseProgressEventHandler>(ref downloadingCaseProgressEvent, (downloadingCaseProgressEventHandler)System.Delegate.Remove(downloadingCaseProgressEventHandler2, value), downloadingCaseProgressEventHandler);
                }
                while (downloadingCaseProgressEventHandler != downloadingCaseProgressEventHandler2);
            }
        }
        public event downloadingCaseCompleteEventHandler downloadingCaseComplete
        {
            add
            {
                downloadingCaseCompleteEventHandler downloadingCaseCompleteEventHandler = downloadingCaseCompleteEvent;
                downloadingCaseCompleteEventHandler downloadingCaseCompleteEventHandler2;
                do
                {
                    downloadingCaseCompleteEventHandler2 = downloadingCaseCompleteEventHandler;
                    downloadingCaseCompleteEventHandler = System.Threading.Interlocked.CompareExchange<downloadingCaseCompleteEventHandler>(ref downloadingCaseCompleteEvent, (downloadingCaseCompleteEventHandler)System.Delegate.Combine(downloadingCaseCompleteEventHandler2, value), downloadingCaseCompleteEventHandler);
                }
                while (downloadingCaseCompleteEventHandler != downloadingCaseCompleteEventHandler2);
            }
            remove
            {
                downloadingCaseCompleteEventHandler downloadingCaseCompleteEventHandler = downloadingCaseCompleteEvent;
                downloadingCaseCompleteEventHandler downloadingCaseCompleteEventHandler2;
                do
                {
                    downloadingCaseCompleteEventHandler2 = downloadingCaseCompleteEventHandler;
                    downloadingCaseCompleteEventHandler = System.Threading.Interlocked.CompareExchange<downloadingCaseCompleteEventHandler>(ref downloadingCaseCompleteEvent, (downloadingCaseCompleteEventHandler)System.Delegate.Remove(downloadingCaseCompleteEventHandler2, value), downloadingCaseCompleteEventHandler);
                }
                while (downloadingCaseCompleteEventHandler != downloadingCaseCompleteEventHandler2);
            }
        }
        public event processingCaseEventHandler processingCase
        {
            add
            {
                processingCaseEventHandler processingCaseEventHandler = processingCaseEvent;
                processingCaseEventHandler processingCaseEventHandler2;
                do
                {
                    processingCaseEventHandler2 = processingCaseEventHandler;
                    processingCaseEventHandler = System.Threading.Interlocked.CompareExchange<processingCaseEventHandler>(ref processingCaseEvent, (processingCaseEventHandler)System.Delegate.Combine(processingCaseEventHandler2, value), processingCaseEventHandler);
                }
                while (processingCaseEventHandler != processingCaseEventHandler2);
            }
            remove
            {
                processingCaseEventHandler processingCaseEventHandler = processingCaseEvent;
                processingCaseEventHandler processingCaseEventHandler2;
                do
                {
                    processingCaseEventHandler2 = processingCaseEventHandler;
                    processingCaseEventHandler = System.Threading.Interlocked.CompareExchange<processingCaseEventHandler>(ref processingCaseEvent, (processingCaseEventHandler)System.Delegate.Remove(processingCaseEventHandler2, value), processingCaseEventHandler);
                }
                while (processingCaseEventHandler != processingCaseEventHandler2);
            }
        }
        public event processingCaseProgressEventHandler processingCaseProgress
        {
            add
            {
                processingCaseProgressEventHandler processingCaseProgressEventHandler = processingCaseProgressEvent;
                processingCaseProgressEventHandler processingCaseProgressEventHandler2;
                do
                {
                    processingCaseProgressEventHandler2 = processingCaseProgressEventHandler;
                    processingCaseProgressEventHandler = System.Threading.Interlocked.CompareExchange<processingCaseProgressEventHandler>(ref processingCaseProgressEvent, (processingCaseProgressEventHandler)System.Delegate.Combine(processingCaseProgressEventHandler2, value), processingCaseProgressEventHandler);
                }
                while (processingCaseProgressEventHandler != processingCaseProgressEventHandler2);
            }
            remove
            {
                processingCaseProgressEventHandler processingCaseProgressEventHandler = processingCaseProgressEvent;
                processingCaseProgressEventHandler processingCaseProgressEventHandler2;
                do
                {
                    processingCaseProgressEventHandler2 = processingCaseProgressEventHandler;
                    processingCaseProgressEventHandler = System.Threading.Interlocked.CompareExchange<processingCaseProgressEventHandler>(ref processingCaseProgressEvent, (processingCaseProgressEventHandler)System.Delegate.Remove(processingCaseProgressEventHandler2, value), processingCaseProgressEventHandler);
                }
                while (processingCaseProgressEventHandler != processingCaseProgressEventHandler2);
            }
        }
        public event processingCaseCompleteEventHandler processingCaseComplete
        {
            add
            {
                processingCaseCompleteEventHandler processingCaseCompleteEventHandler = processingCaseCompleteEvent;
                processingCaseCompleteEventHandler processingCaseCompleteEventHandler2;
                do
                {
                    processingCaseCompleteEventHandler2 = processingCaseCompleteEventHandler;
                    processingCaseCompleteEventHandler = System.Threading.Interlocked.CompareExchange<processingCaseCompleteEventHandler>(ref processingCaseCompleteEvent, (processingCaseCompleteEventHandler)System.Delegate.Combine(processingCaseCompleteEventHandler2, value), processingCaseCompleteEventHandler);
                }
                while (processingCaseCompleteEventHandler != processingCaseCompleteEventHandler2);
            }
            remove
            {
                processingCaseCompleteEventHandler processingCaseCompleteEventHandler = processingCaseCompleteEvent;
                processingCaseCompleteEventHandler processingCaseCompleteEventHandler2;
                do
                {
                    processingCaseCompleteEventHandler2 = processingCaseCompleteEventHandler;
                    processingCaseCompleteEventHandler = System.Threading.Interlocked.CompareExchange<processingCaseCompleteEventHandler>(ref processingCaseCompleteEvent, (processingCaseCompleteEventHandler)System.Delegate.Remove(processingCaseCompleteEventHandler2, value), processingCaseCompleteEventHandler);
                }
                while (processingCaseCompleteEventHandler != processingCaseCompleteEventHandler2);
            }
        }

        /// <summary>
        /// Fixed at construction. It decides which branch listenForImport takes and which interface
        /// type the CloudMonitorSerialNumber setter selects.
        /// </summary>
        private MonitorType _importType;
        /// <summary>
        /// Path passed to the ZollEKG, CloudEKG and PhilipsEKG constructors.
        /// </summary>
        private string _configFile;

        /// <summary>
        /// Backing field for the current interface. It is null until an Add*Support method selects
        /// an instance, and it should only be assigned through the _monitorInterface property so
        /// event wiring follows it.
        /// </summary>
        private Iekg __monitorInterface;
        /// <summary>
        /// Assigning this property moves the eight event subscriptions from the old current
        /// interface to the new one. As a result, only the selected interface's events reach this
        /// class's subscribers.
        /// </summary>
        private Iekg _monitorInterface
        {
            get
            {
                return __monitorInterface;
            }
            // Synchronized locks on this instance, so two concurrent switches cannot interleave
            // their unhook and hook steps and leave handlers attached to the wrong interface.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                // New delegate instances are built on each call. Delegate removal matches on
                // target and method, so these fresh instances still detach the handlers that an
                // earlier call attached.
                Iekg.caseDownloadEventHandler caseDownloadHandler = new Iekg.caseDownloadEventHandler(_monitorInterface_caseDownload);
                Iekg.caseDownloadCompleteEventHandler caseDownloadCompleteHandler = new Iekg.caseDownloadCompleteEventHandler(_monitorInterface_caseDownloadComplete);
                Iekg.caseDownloadProgressEventHandler caseDownloadProgressHandler = new Iekg.caseDownloadProgressEventHandler(_monitorInterface_caseDownloadProgress);
                Iekg.caseProcessingEventHandler caseProcessingHandler = new Iekg.caseProcessingEventHandler(_monitorInterface_caseProcessing);
                Iekg.caseProcessingCompleteEventHandler caseProcessingCompleteHandler = new Iekg.caseProcessingCompleteEventHandler(_monitorInterface_caseProcessingComplete);
                Iekg.caseProcessingProgressEventHandler caseProcessingProgressHandler = new Iekg.caseProcessingProgressEventHandler(_monitorInterface_caseProcessingProgress);
                Iekg.importFoundEventHandler importFoundHandler = new Iekg.importFoundEventHandler(_monitorInterface_importFound);
                Iekg.needToSelectEventHandler needToSelectHandler = new Iekg.needToSelectEventHandler(_monitorInterface_needToSelect);
                // Detach from the outgoing interface first. If the same instance is assigned
                // again, it is unhooked and re-hooked, so it never ends up with duplicate
                // subscriptions.
                Iekg monitorInterface = __monitorInterface;
                if (monitorInterface != null)
                {
                    monitorInterface.caseDownload -= caseDownloadHandler;
                    monitorInterface.caseDownloadComplete -= caseDownloadCompleteHandler;
                    monitorInterface.caseDownloadProgress -= caseDownloadProgressHandler;
                    monitorInterface.caseProcessing -= caseProcessingHandler;
                    monitorInterface.caseProcessingComplete -= caseProcessingCompleteHandler;
                    monitorInterface.caseProcessingProgress -= caseProcessingProgressHandler;
                    monitorInterface.importFound -= importFoundHandler;
                    monitorInterface.needToSelect -= needToSelectHandler;
                }
                // Assigning null only detaches. Later forwarding calls such as getCases would then
                // throw NullReferenceException.
                __monitorInterface = value;
                monitorInterface = __monitorInterface;
                if (monitorInterface != null)
                {
                    monitorInterface.caseDownload += caseDownloadHandler;
                    monitorInterface.caseDownloadComplete += caseDownloadCompleteHandler;
                    monitorInterface.caseDownloadProgress += caseDownloadProgressHandler;
                    monitorInterface.caseProcessing += caseProcessingHandler;
                    monitorInterface.caseProcessingComplete += caseProcessingCompleteHandler;
                    monitorInterface.caseProcessingProgress += caseProcessingProgressHandler;
                    monitorInterface.importFound += importFoundHandler;
                    monitorInterface.needToSelect += needToSelectHandler;
                }
            }
        }

        /// <summary>
        /// Holds every interface added by the Add*Support methods, in insertion order.
        /// SetCurrentMonitor takes the first entry whose exact runtime type matches, so repeated
        /// Add*Support calls append duplicates that are never selected.
        /// </summary>
        private List<Iekg> _monitorInterfaces = new List<Iekg>();

        // listener id
        private int _prid;
        // service id
        private string _serviceid;
        /// <summary>
        /// Passed to each CloudEKG constructor at the moment an Add*Support method runs. Changing
        /// EkgImportHour afterwards does not reach instances already created.
        /// </summary>
        private int _ekgImportHour;
        private string _cloudEkgUrl;
        /// <summary>
        /// MonitorId, ServiceId, CloudEkgUrl and Vendor are only stored and returned by the code in
        /// this class.
        /// </summary>
        private string _monitorid;
        private string _vendor;
        private string _encodedString;
        private string _cloudMonitorSerialNumber;

        /// <summary>
        /// File name handed to cErrorData when the logging property first creates it.
        /// </summary>
        private string _logFile = "MonitorLog.txt";
        private cErrorData _logObject = null;

        /// <summary>
        /// Creates the log object lazily on first access and reuses it afterwards. listenForImport
        /// is the only caller in this class.
        /// </summary>
        public cErrorData logging
        {
            get
            {
                if (_logObject == null)
                {
                    _logObject = new cErrorData(_logFile, "", 4);
                }
                return _logObject;
            }
        }


        /// <summary>
        /// Besides storing the value, the setter picks the current interface. For the Zoll or
        /// Physio import type, a non-blank serial selects the CloudEKG instance and a null or blank
        /// serial selects the local ZollEKG or PhysioEKG. For example, type Zoll with serial "A1"
        /// selects CloudEKG, and setting it back to "" selects ZollEKG. For Philips,
        /// NEMSIS3MedDevice and ZollCloudEKG the current interface is left as it was.
        /// </summary>
        public string CloudMonitorSerialNumber
        {
            get
            {
                return _cloudMonitorSerialNumber;
            }
            set
            {
                // Stored before the branch so the getter reflects the value even when no interface
                // switch happens.
                this._cloudMonitorSerialNumber = value;

                // dynamically change if we have cloud support
                if (this._importType == MonitorType.Zoll && !string.IsNullOrWhiteSpace(this._cloudMonitorSerialNumber))
                {
                    // Takes effect only if AddZollSupport or AddPhysioMonitorSupport already put a
                    // CloudEKG in the list; otherwise SetCurrentMonitor changes nothing.
                    SetCurrentMonitor(typeof(CloudEKG));
                }
                else if (this._importType == MonitorType.Physio && !string.IsNullOrWhiteSpace(this._cloudMonitorSerialNumber))
                {
                    SetCurrentMonitor(typeof(CloudEKG));
                }
                else if (this._importType == MonitorType.Zoll)
                {
                    SetCurrentMonitor(typeof(ZollEKG));
                }
                else if (this._importType == MonitorType.Physio)
                {
                    // The branch order matters: the serial-number checks come first, so these
                    // local-interface branches are reached only when the serial is null or
                    // whitespace.
                    SetCurrentMonitor(typeof(PhysioEKG));
                }
            }
        }

        public string ServiceId
        {
            get { return _serviceid; }
            set { _serviceid = value; }
        }

        /// <summary>
        /// The value is read when CloudEKG instances are constructed. Set it before calling an
        /// Add*Support method if it should apply to them.
        /// </summary>
        public int EkgImportHour
        {
            get
            {
                return _ekgImportHour;
            }
            set
            {
                _ekgImportHour = value;
            }
        }

        public string MonitorId
        {
            get { return _monitorid; }
            set { _monitorid = value; }
        }


        /// <summary>
        /// The setter forwards the value only when the current interface is exactly CloudEKG. To
        /// reach the cloud interface, set CloudMonitorSerialNumber first so CloudEKG is already
        /// selected.
        /// </summary>
        public string EncodedString
        {
            get { return _encodedString; }
            set
            {
                // Calls GetType on the current interface, so at least one Add*Support call must
                // precede this setter. A value set while a local interface is current is kept here
                // but is not pushed to CloudEKG on a later switch.
                if (this._monitorInterface.GetType() == typeof(CloudEKG))
                {
                    ((CloudEKG)_monitorInterface).EncodedString = value;
                }
                _encodedString = value;
            }
        }

        public string CloudEkgUrl
        {
            get { return _cloudEkgUrl; }
            set
            {
                _cloudEkgUrl = value;
            }
        }


        public string Vendor
        {
            get { return _vendor; }
            set
            {
                _vendor = value;
            }
        }

        /// <summary>Monitor Import Class</summary>
        /// <param name="importUsed">The monitorType enumerator</param>
        /// <param name="importOptions">Configuration settings for the monitor interface</param>
        /// <remarks>
        /// Create the import, using the import type and incoming parameters from the configuration file.
        /// </remarks>
        public MonitorImport(MonitorType importUsed, DataSet importOptions, string configFilePath, int ekgImportHours)
        {
            // save off the import options and the monitor type
            _importOptions = importOptions;
            // Only stores settings; no monitor interface is created here. _prid starts at 0, which
            // listenForImport reads as "not yet listening".
            _importType = importUsed;
            _configFile = configFilePath;
            this._prid = 0;
            _ekgImportHour = ekgImportHours;
        }

        /// <summary>
        /// Scans the list in insertion order and makes the first instance whose runtime type is
        /// exactly monitorType current. Subclasses do not match. If nothing matches, the current
        /// interface stays unchanged. The return value is always null.
        /// </summary>
        public object SetCurrentMonitor(Type monitorType)
        {
            foreach (Iekg monitorInterface in _monitorInterfaces)
            {
                if (monitorInterface.GetType() == monitorType)
                {
                    // Goes through the property setter, so event subscriptions move to the chosen
                    // instance.
                    _monitorInterface = monitorInterface;
                    break;
                }
            }
            return null;
        }

        /// <summary>Set the given import instance to added similar tools in case they need Physio capabilities</summary>
        public object AddPhysioMonitorSupport()
        {
            // via a background thread this is called a little too fast, cause an exception for one, second the registry is not written yet for the CODE-STAT installer
            // sleep a little bit to allow the registry to be writen, this only happens if the user installs the software.
            System.Threading.Thread.Sleep(500);

            // Sleeps 500 ms, then looks for a matching uninstall entry, first under the plain
            // Uninstall key and then, if none was found, under the Wow6432Node key. If either
            // search succeeds, it appends a PhysioEKG and a CloudEKG and selects PhysioEKG. Every
            // failure inside this block, including the not-found case, reaches the outer catch.
            // The caller therefore always sees MonitorMissingSoftwareException, with the same
            // message and address.
            try
            {
                // check to see if the monitor application is installed on this computer - first check the 32-bit
                const string registryKeyString32bit = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
                // 1 means a match was found under the first key. Only then is the second search
                // skipped.
                int mustExist = 0;
                try
                {
                    // If the key is missing, OpenSubKey returns null and GetSubKeyNames throws.
                    // The inner catch swallows that, leaving mustExist at 0 so the second search
                    // still runs.
                    RegistryKey subKeyUninstallPhysio32bit = Registry.LocalMachine.OpenSubKey(registryKeyString32bit);
                    string[] subKeysUninstallPhysio32bit = subKeyUninstallPhysio32bit.GetSubKeyNames();
                    for (int a = 0; a < subKeysUninstallPhysio32bit.Length; a = checked(a + 1))
                    {
                        string subKeyName = subKeysUninstallPhysio32bit[a];
                        // Entries without a DisplayName give a null or empty string here, which
                        // the whitespace test on the next line rejects.
                        string displayName = Conversions.ToString(subKeyUninstallPhysio32bit.OpenSubKey(subKeyName).GetValue("DisplayName"));
                        // Matches on the first 13 characters only, so any DisplayName beginning
                        // with that prefix counts regardless of what follows. The length check
                        // prevents Substring from throwing on shorter names.
                        if (!string.IsNullOrWhiteSpace(displayName) && displayName.Length >= 13 && string.Compare(displayName.Substring(0, 13), "CODE-STAT 9.0") == 0)
                        {
                            mustExist = 1;
                            break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Swallows the exception after recording and clearing the project error state,
                    // so a failure in the first search never stops the second.
                    ProjectData.SetProjectError(ex);
                    ProjectData.ClearProjectError();
                }

                // Separate flag for the second key's search. It stays 0 when the first search
                // already matched.
                int _mustExist = 0;
                // only look if we don't know it is installed yet
                if (mustExist == 0)
                {
                    // now check the 64-bit version since it didn't appear to be installed
                    const string registryKeyString64bit = @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall";
                    // Not wrapped in its own try, so a missing key or a failing entry here goes
                    // straight to the outer catch and becomes MonitorMissingSoftwareException.
                    RegistryKey subKeyUninstallPhysio64bit = Registry.LocalMachine.OpenSubKey(registryKeyString64bit);
                    string[] subKeysUninstallPhysio64bit = subKeyUninstallPhysio64bit.GetSubKeyNames();
                    for (int a = 0; a < subKeysUninstallPhysio64bit.Length; a = checked(a + 1))
                    {
                        string subKeyName = subKeysUninstallPhysio64bit[a];
                        string displayName = Conversions.ToString(subKeyUninstallPhysio64bit.OpenSubKey(subKeyName).GetValue("DisplayName"));
                        if (!string.IsNullOrWhiteSpace(displayName) && displayName.Length >= 13 && string.Compare(displayName.Substring(0, 13), "CODE-STAT 9.0") == 0)
                        {
                            _mustExist = 1;
                            break;
                        }
                    }
                }

                // Non-short-circuit & on two int comparisons; true only when neither search set
                // its flag.
                if (mustExist == 0 & _mustExist == 0)
                {
                    // not installed or not the correct version of Zoll physio monitor application
                    throw new MonitorMissingSoftwareException("LIFENET Software Missing, please download and install.", @"http://downloads.example/windows/PCO_Viewer_Installer.exe");
                }
                else
                {
                    // save these new objects to the import list.
                    _monitorInterfaces.Add(new PhysioEKG(_importOptions, true));
                    // The cloud instance is appended second and tagged "PHYSIO". It is only
                    // reachable later through the CloudMonitorSerialNumber setter, since PhysioEKG
                    // is selected on the next line.
                    _monitorInterfaces.Add(new CloudEKG(this._configFile, this._ekgImportHour, "PHYSIO"));
                    SetCurrentMonitor(typeof(PhysioEKG));
                }
            }
            catch (Exception physioException)
            {
                // Also catches the MonitorMissingSoftwareException thrown above and exceptions
                // from the PhysioEKG or CloudEKG constructors, and replaces each with a new
                // MonitorMissingSoftwareException.
                ProjectData.SetProjectError(physioException);
                Exception ex = physioException;
                throw new MonitorMissingSoftwareException("LIFENET Software Missing, please download and install.", @"http://downloads.example/windows/PCO_Viewer_Installer.exe");
            }
            // Returns null on success; every failure path has already thrown.
            return null;

        }

        /// <summary>Set the given import instance to added similar tools in case they need Zoll capabilities</summary>
        public object AddZollSupport()
        {
            // Looks for an uninstall entry whose DisplayName equals the SDK name exactly,
            // case-sensitive, and whose DisplayVersion starts with four characters that sort at or
            // above "6.41". For example, "6.44.375" gives "6.44", which compares greater, so it is
            // accepted. "6.40.2" gives "6.40", which compares lower, so it is rejected. On success
            // it appends a ZollEKG and a CloudEKG tagged "ZOLL" and selects ZollEKG.
            bool location32 = false;
            string registryKeyString32bit = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
            // Opened outside the try; a null result surfaces as an exception from GetSubKeyNames
            // inside the try and is swallowed there.
            RegistryKey registryKeyUninstall32bit = Registry.LocalMachine.OpenSubKey(registryKeyString32bit);
            try
            {
                string[] subKeysUninstall32bit = registryKeyUninstall32bit.GetSubKeyNames();
                for (int a = 0; a < subKeysUninstall32bit.Length; a = checked(a + 1))
                {
                    string subKeyName = subKeysUninstall32bit[a];
                    string displayName;
                    {
                        var withBlock = registryKeyUninstall32bit.OpenSubKey(subKeyName);
                        displayName = Conversions.ToString(withBlock.GetValue("DisplayName"));
                        // The final false argument selects binary comparison, so the DisplayName
                        // must match exactly, including case.
                        if (Operators.ConditionalCompareObjectEqual(displayName, "RescueNet Code Review SDK API", false))
                        {
                            var SDKVersion32bit = Conversions.ToString(withBlock.GetValue("DisplayVersion"));
                            // string.Compare is culture-sensitive here, not numeric. A version
                            // shorter than four characters makes Substring throw, and in this
                            // first search that exception is swallowed and ends the search.
                            if (string.Compare(SDKVersion32bit.Substring(0, 4), "6.41") >= 0)
                            {
                                location32 = true;
                                break;
                            }
                        }
                    }
                }
            }

            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                // Any failure in the first search leaves location32 false, so the Wow6432Node
                // search below runs.
                Exception e32bit = ex;
                ProjectData.ClearProjectError();
            }

            // check 64 bit if not found
            bool location64 = false;
            // The variable names reuse the 32-bit wording, but this branch reads the Wow6432Node
            // uninstall key.
            if (!location32)
            {
                registryKeyString32bit = @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall";
                registryKeyUninstall32bit = Registry.LocalMachine.OpenSubKey(registryKeyString32bit);

                // This search has no try, so a missing key, a missing subkey, or a version shorter
                // than four characters propagates to the caller as its original exception, not as
                // MonitorMissingSoftwareException.
                string[] subKeysUninstall32bit = registryKeyUninstall32bit.GetSubKeyNames();
                checked
                {
                    for (int a = 0; a < subKeysUninstall32bit.Length; a++)
                    {
                        string subKeyName = subKeysUninstall32bit[a];
                        RegistryKey subKeyUninstall = registryKeyUninstall32bit.OpenSubKey(subKeyName);
                        var displayName = Conversions.ToString(subKeyUninstall.GetValue("DisplayName"));
                        if (Operators.ConditionalCompareObjectEqual(displayName, "RescueNet Code Review SDK API", false))
                        {
                            var SDKVersion32bit = Conversions.ToString(subKeyUninstall.GetValue("DisplayVersion"));
                            if (string.Compare(SDKVersion32bit.Substring(0, 4), "6.41") >= 0)
                            {
                                // This loop has no break, so it keeps scanning after a match. A
                                // later non-matching entry does not reset the flag.
                                location64 = true;
                            }
                        }
                    }
                }
            }
            // Nothing is added to the list unless one of the two searches succeeded.
            if (!location32 & !location64)
            {
                // not installed or not the correct version of Zoll SDK
                throw new MonitorMissingSoftwareException("ZOLL.CodeData.SDK Software Missing, please uninstall any existing version, download and install the 6.44.375 version.", @"http://downloads.example/windows/ZOLL.CodeData.SDK_6.44.375.msi");
            }
            else
            {
                // save these new objects to the import list.
                _monitorInterfaces.Add(new ZollEKG(this._configFile, this._importOptions, ""));
                // The cloud instance sits after ZollEKG in the list and is only selected later, by
                // the CloudMonitorSerialNumber setter.
                _monitorInterfaces.Add(new CloudEKG(this._configFile, this._ekgImportHour, "ZOLL"));
                SetCurrentMonitor(typeof(ZollEKG));
            }
            return null;
        }

        /// <summary>Set the given import instance to added similar tools in case they need Philips capabilities</summary>
        public object AddPhillipsSupport()
        {
            // Checked before anything is added, so a 64-bit process leaves the interface list and
            // current interface unchanged.
            if (Environment.Is64BitProcess)
            {
                // operating in 64bit and this does not work yet.
                throw new MonitorConfgiurationException("Philips EKG is not compatible in 64-bit, please install the 32-bit version of Mobile");
            }

            // save these new objects to the import list.
            _monitorInterfaces.Add(new PhilipsEKG(_configFile, "PhilipsEKGInterface.log", _importOptions));
            // Only a PhilipsEKG is added, with no CloudEKG, which matches the
            // CloudMonitorSerialNumber setter having no Philips branch.
            SetCurrentMonitor(typeof(PhilipsEKG));

            return null;
        }

        /// <summary>Return the list of EKGCases for the EKG import.</summary>
        /// <remarks>This is used to build the list of cases that are found on the system.</remarks>
        public List<EKGCase> getCases()
        {
            // getCases, getEvents, getReports, importComplete and getBinary all forward straight
            // to the current interface. They throw NullReferenceException until an Add*Support
            // method has selected one.
            return _monitorInterface.getCases();
        }

        /// <summary>Return the list of events for the given EKG import.</summary>
        /// <remarks>This is used to build the list of events that are found on the system for the given case.</remarks>
        public List<EKGEvent> getEvents(EKGCase selectedCase)
        {
            return _monitorInterface.getEvents(selectedCase);
        }

        /// <summary>Return the list of reports for the given EKG import.</summary>
        /// <remarks>This is used to build the list of reports that are found on the system for the given case.</remarks>
        public List<EKGReport> getReports(EKGCase selectedCase)
        {
            return _monitorInterface.getReports(selectedCase);
        }

        /// <summary>Mark the import of a case as complete on the monitor interface.</summary>
        public void importComplete(EKGCase selectedCase)
        {
            _monitorInterface.importComplete(selectedCase);
        }

        /// <summary>Start the process of listening for EKG data.</summary>
        /// <remarks>This will use the monitorImportType to start listening for the EKG data.</remarks>
        public void listenForImport(int prid)
        {
            // _prid acts as the "already listening" guard: a positive value makes repeat calls do
            // nothing until stopListeningForImport resets it to 0. A caller passing 0 or a
            // negative prid leaves the guard open, so the next call initialises again.
            if (this._prid <= 0)
            {
                this.logging.logMsg("Starting to listen");

                // save off prid
                _prid = prid;

                // Every type except NEMSIS3MedDevice calls init on the current interface. Aliased
                // enum values land in the same cases as their originals.
                switch (_importType)
                {
                    case MonitorType.Philips:
                        {
                            _monitorInterface.init();
                            break;
                        }

                    case MonitorType.Zoll:
                        {
                            _monitorInterface.init();
                            break;
                        }

                    case MonitorType.Physio:
                        {
                            _monitorInterface.init();
                            break;
                        }

                    case MonitorType.ZollCloudEKG:
                        {
                            _monitorInterface.init();
                            break;
                        }

                    // No interface is initialised for this type, yet _prid has already been stored
                    // above, so later calls are blocked until stopListeningForImport runs.
                    case MonitorType.NEMSIS3MedDevice:
                        {
                            break;
                        }
                }
            }
        }

        /// <summary>Stop listening for new cases to import.</summary>
        /// <remarks>Used to stop the background sync.</remarks>
        public void stopListeningForImport()
        {
            // With no current interface this does nothing, and _prid is also left unchanged.
            if (_monitorInterface != null)
            {
                // Reset before calling stopListening, so the guard in listenForImport is already
                // open again when the interface stops.
                this._prid = 0;
                _monitorInterface.stopListening();
            }
        }

        /// <summary>Return the binary data for the given case.</summary>
        public EKGBinary getBinary(EKGCase selectedCase)
        {
            return _monitorInterface.getBinary(selectedCase);
        }

        // delegate the caseDownload events to the form that is using the monitorImport class.
        private void _monitorInterface_caseDownload()
        {
            // Each relay method below raises this class's matching event only when it has
            // subscribers. The handlers run on whatever thread the current interface raised its
            // event from.
            if (downloadingCaseEvent != null)
            {
                downloadingCaseEvent();
            }
        }

        // delegate the caseDownloadComplete events to the form that is using the monitorImport class.
        private void _monitorInterface_caseDownloadComplete()
        {
            if (downloadingCaseCompleteEvent != null)
            {
                downloadingCaseCompleteEvent();
            }
        }

        // delegate the caseDownloadProgress events to the form that is using the monitorImport class.
        private void _monitorInterface_caseDownloadProgress(int pct)
        {
            if (downloadingCaseProgressEvent != null)
            {
                downloadingCaseProgressEvent(pct);
            }
        }

        // delegate the caseProcessing events to the form that is using the monitorImport class.
        private void _monitorInterface_caseProcessing()
        {
            if (processingCaseEvent != null)
            {
                processingCaseEvent();
            }
        }


        // delegate the caseProcessingComplete events to the form that is using the monitorImport class.
        private void _monitorInterface_caseProcessingComplete(bool nTSelect)
        {
            // Subscribers see processingCaseComplete first and, when nTSelect is true,
            // needToSelectCase afterwards. An interface that never raises needToSelect can still
            // prompt for case selection this way.
            if (processingCaseCompleteEvent != null)
            {
                processingCaseCompleteEvent();
            }

            // hack to allow case to be selected after the scan is complete for vendor that do not support needToSelect event - the Physio needs this functionality
            if (nTSelect && needToSelectCaseEvent != null)
            {
                needToSelectCaseEvent();
            }
        }

        // delegate the caseProcessingProgress events to the form that is using the monitorImport class.
        private void _monitorInterface_caseProcessingProgress(int pct)
        {
            if (processingCaseProgressEvent != null)
            {
                processingCaseProgressEvent(pct);
            }
        }

        // delegate the importFound events to the form that is using the monitorImport class.
        private void _monitorInterface_importFound()
        {
            // Relays the interface's importFound event under the public name importDetected.
            if (importDetectedEvent != null)
            {
                importDetectedEvent();
            }
        }

        // delegate the needToSelect events to the form that is using the monitorImport class.
        private void _monitorInterface_needToSelect()
        {
            // This is the direct route for needToSelectCase; the other route is the nTSelect flag
            // in _monitorInterface_caseProcessingComplete.
            if (needToSelectCaseEvent != null)
            {
                needToSelectCaseEvent();
            }
        }
    }

    /// <summary>Exception to return when the monitor import software is missing.</summary>
    /// <remarks>For example the Zoll or Philips Code Review software is missing.</remarks>
    public class MonitorMissingSoftwareException : Exception
    {
        /// <summary>
        /// The base Exception constructor is not given the message, so Exception.Message keeps its
        /// default text. Catchers should read ErrorMessage and URL instead.
        /// </summary>
        private string _url;
        private string _msg;

        /// <summary>
        /// Typed as object although it always holds the string passed to the constructor.
        /// </summary>
        public object URL
        {
            get
            {
                return _url;
            }
        }

        /// <summary>
        /// Returns the text given to the constructor; both properties are read-only after
        /// construction.
        /// </summary>
        public object ErrorMessage
        {
            get
            {
                return _msg;
            }
        }


        /// <summary>
        /// Stores both strings without validation; null is kept as null.
        /// </summary>
        public MonitorMissingSoftwareException(string errorMessage, string url)
        {
            _msg = errorMessage;
            _url = url;
        }
    }
    /// <summary>Exception to return when the import cannot listen i.e. the internet is down.</summary>
    /// <remarks>Class which contains MonitorListen exception details</remarks>
    public class MonitorListenException : Exception
    {
        /// <summary>
        /// As with the missing-software exception, the message is kept only in this field and is
        /// not passed to the base Exception.
        /// </summary>
        private string _msg;

        public object ErrorMessage
        {
            get
            {
                return _msg;
            }
        }

        /// <summary>
        /// Stores the message for the ErrorMessage property; the class has no other state.
        /// </summary>
        public MonitorListenException(string errorMessage)
        {
            _msg = errorMessage;
        }
    }
}
