/*
 * Wraps one MonitorImport importer, chosen by EKG import type, and re-raises its detection,
 * download and processing events as events of this class. Current lazily builds the shared
 * instance from the context's import type and copies its readiness into the context once. Callers
 * start watching a chart with ListenForImport, which first stops any earlier listening. They then
 * read cases, events, reports and binary data for a selected case and finish with ImportComplete.
 * The importer lives in a static field, so all instances share it.
 */
using System;
using System.Collections.Generic;
using lorvaNix;
using pelsaZo.Application;
using pelsaZo.Application.Controllers;

namespace pelsaZo.Wrappers
{
    public class EKGMonitorImport
    {
        public delegate void NeedToSelectCaseEventHandler();
        public delegate void DownloadingCaseEventHandler();
        public delegate void DownloadingCaseProgressEventHandler(int percent);
        public delegate void DownloadingCaseCompleteEventHandler();
        public delegate void ProcessingCaseEventHandler();
        public delegate void ProcessingCaseProgressEventHandler(int percent);
        public delegate void ProcessingCaseCompleteEventHandler();
        public delegate void ImportingCaseEventHandler();
        public delegate void ImportingCaseProgressEventHandler(int percent);
        public delegate void ImportingCaseCompleteEventHandler();
        public delegate void ImportDetectedEventHandler();
        public delegate void NeedToConfirmImportEventHandler();

        public event ImportDetectedEventHandler ImportDetected;
        public event NeedToSelectCaseEventHandler NeedToSelectCase;
        public event DownloadingCaseEventHandler DownloadingCase;
        public event DownloadingCaseProgressEventHandler DownloadingCaseProgress;
        public event DownloadingCaseCompleteEventHandler DownloadingCaseComplete;
        public event ProcessingCaseEventHandler ProcessingCase;
        public event ProcessingCaseProgressEventHandler ProcessingCaseProgress;
        public event ProcessingCaseCompleteEventHandler ProcessingCaseComplete;

        /// <summary>
        /// Static, so every instance shares one importer and each construction that matches a type
        /// replaces it. A type that matches no branch leaves whatever importer an earlier instance
        /// created, or null if there was none.
        /// </summary>
        private static MonitorImport _ekgMonitorImport;

        public EKGMonitorImport(int ekgImportType)
        {
             // The application's config file path is handed to the importer, together with the
             // context's import data set and the import-hours setting.
             string  _configfile = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;

            // Phsio
            if (ekgImportType == (int) EKGImportType.PhysioControlLifePak)
            {
                _ekgMonitorImport =
                    new MonitorImport(MonitorImport.MonitorType.QONTROLPHYSIO,
                                      OptiMobileContext.Current.EkgImportDataSet, _configfile,ApplicationController.GetEkgImportHours());
                _ekgMonitorImport.AddPhysioMonitorSupport();
            }
            else if (ekgImportType == (int) EKGImportType.ZollECGPackage)
            {
                _ekgMonitorImport = new MonitorImport(MonitorImport.MonitorType.ZOLL,
                                                      OptiMobileContext.Current.EkgImportDataSet, _configfile, ApplicationController.GetEkgImportHours());
                _ekgMonitorImport.AddZollSupport();
            }
            else if (OptiMobileContext.Current.EkgImportType == (int) EKGImportType.Phillips)
            {
                // This branch is chosen from the context's import type rather than the parameter.
                // When the instance is built through Current, the two values are the same.
                _ekgMonitorImport = new MonitorImport(MonitorImport.MonitorType.PHILLIPS,
                                                      OptiMobileContext.Current.EkgImportDataSet, _configfile, ApplicationController.GetEkgImportHours());
                _ekgMonitorImport.AddPhillipsSupport();
            }

            if (_ekgMonitorImport != null)
            {
                // The service ID and event handlers are set only when an importer exists. Without
                // an importer, none of this class's events is ever raised.
                _ekgMonitorImport.ServiceId = ApplicationController.GetCurrentServiceID();

                // Eight importer events are routed to handlers that re-raise them unchanged, with
                // progress percentages passed through as given.
                _ekgMonitorImport.importDetected += ekgMonitorImport_importDetected;
                _ekgMonitorImport.needToSelectCase += ekgMonitorImport_needToSelectCase;
                _ekgMonitorImport.downloadingCase += ekgMonitorImport_downloadingCase;
                _ekgMonitorImport.downloadingCaseProgress += ekgMonitorImport_downloadingCaseProgress;
                _ekgMonitorImport.downloadingCaseComplete += ekgMonitorImport_downloadingCaseComplete;
                _ekgMonitorImport.processingCase += ekgMonitorImport_processingCase;
                _ekgMonitorImport.processingCaseProgress += ekgMonitorImport_processingCaseProgress;
                _ekgMonitorImport.processingCaseComplete += ekgMonitorImport_processingCaseComplete;
            }
        }

        /// <summary>
        /// Reads and writes the importer's serial number directly, so an importer must exist;
        /// IsEKGMonitorReadyToUse tells whether one does.
        /// </summary>
        public string MonitorSerialNumber
        {
            get
            {
                return _ekgMonitorImport.CloudMonitorSerialNumber;
            }
            set
            {
                _ekgMonitorImport.CloudMonitorSerialNumber = value;
            }
        }

        /// <summary>
        /// Each handler below re-raises its importer event only when something has subscribed.
        /// </summary>
        void ekgMonitorImport_processingCaseComplete()
        {
            if (ProcessingCaseComplete != null)
            {
                ProcessingCaseComplete();
            }
        }

        void ekgMonitorImport_processingCaseProgress(int pct)
        {
            if (ProcessingCaseProgress != null)
            {
                ProcessingCaseProgress(pct);
            }
        }

        void ekgMonitorImport_processingCase()
        {
            if (ProcessingCase != null)
            {
                ProcessingCase();
            }
        }

        void ekgMonitorImport_downloadingCaseComplete()
        {
            if (DownloadingCaseComplete != null)
            {
                DownloadingCaseComplete();
            }
        }

        void ekgMonitorImport_downloadingCaseProgress(int pct)
        {
            if (DownloadingCaseProgress != null)
            {
                DownloadingCaseProgress(pct);
            }
        }

        void ekgMonitorImport_downloadingCase()
        {
            if (DownloadingCase != null)
            {
                DownloadingCase();
            }
        }

        void ekgMonitorImport_needToSelectCase()
        {
            if (NeedToSelectCase != null)
            {
                NeedToSelectCase();
            }
        }

        void ekgMonitorImport_importDetected()
        {
            if (ImportDetected != null)
            {
                ImportDetected();
            }
        }

        static EKGMonitorImport _current = null;

        public static EKGMonitorImport Current
        {
            get
            {
                // Built once, on first access. Later changes to the context's import type do not
                // rebuild the instance, and the context's readiness flag is written only at this
                // point.
                if (_current == null)
                {
                    _current = new EKGMonitorImport(OptiMobileContext.Current.EkgImportType);
                    // Taken from IsEKGMonitorReadyToUse on the instance, which reflects whether an
                    // importer exists.
                    OptiMobileContext.Current.IsEKGMonitorReadyToUse = _current.IsEKGMonitorReadyToUse;
                }

                return _current;
            }
        }

        public bool IsEKGMonitorReadyToUse
        {
            get
            {
                // True when any importer is held in the shared static field, which may have been
                // created by an earlier instance.
                return _ekgMonitorImport != null;
            }
        }

        /// <summary>
        /// Set by ListenForImport and reset to 0 by StopListeningForImport.
        /// </summary>
        public decimal CurrentPrid { get; set; }

        /// <summary>
        /// Static, so like the importer this value is shared by all instances.
        /// </summary>
        static string _currentEncodedString = string.Empty;
        internal string CurrentEncodedString
        {
            get { return _currentEncodedString; }
            set
            {
                // The value is pushed to the importer first and then kept here so it can be read
                // back.
                _ekgMonitorImport.EncodedString = value;
                _currentEncodedString = value;
            }
        }

        internal void InvokeEKGMonitorImport()
        {
        }

        internal void ListenForImport(int prid)
        {
            if (_ekgMonitorImport != null)
            {
                // Stops any earlier listening first, so only one prid is watched at a time.
                // Without an importer the call does nothing and CurrentPrid keeps its value.
                StopListeningForImport();
                _ekgMonitorImport.listenForImport(prid);
                CurrentPrid = prid;
            }
        }

        internal void StopListeningForImport()
        {
            if (_ekgMonitorImport != null)
            {
                _ekgMonitorImport.stopListeningForImport();
                // A value of 0 marks that no chart is being watched.
                CurrentPrid = 0;
            }
        }

        /// <summary>
        /// Unlike ListenForImport, these pass-through calls assume an importer exists and call it
        /// directly.
        /// </summary>
        internal List<EKGCase> GetCases()
        {
            return _ekgMonitorImport.getCases();
        }

        internal List<EKGEvent> GetEvents(EKGCase selectedCase)
        {
            return _ekgMonitorImport.getEvents(selectedCase);
        }

        internal List<EKGReport> GetReports(EKGCase selectedCase)
        {
            return _ekgMonitorImport.getReports(selectedCase);
        }

        internal EKGBinary GetEKGBinary(EKGCase selectedCase)
        {
            return _ekgMonitorImport.getBinary(selectedCase);
        }

        internal void ImportComplete(EKGCase selectedCase)
        {
            _ekgMonitorImport.importComplete(selectedCase);
        }
    }
}
