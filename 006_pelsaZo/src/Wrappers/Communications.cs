/*
 * Forwards connection, configuration download, chart upload, print and close, patient lookup and
 * CAD calls to the static meldaRel.Communications API. It also re-raises that API's static events
 * to subscribers of one shared instance. The constructor hands the connection manager to the
 * static API and attaches a handler for each event; callers normally get the instance from
 * GetInstanceOfEmsCommunication. Connection state is a flag set by OpenConnection and by the
 * opened and lost events. Chart upload and print toggle a busy flag and raise
 * ChartUploadStatusEvent around the work. Where a method catches a failure, it logs it and then
 * rethrows or returns false or null; CloseChartResults turns the XML reply of a chart close into
 * status, messages and errors.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;
using System.Xml.XPath;
using meldaRel;
using lorvaNix;
using pelsaZo.Application;
using pelsaZo.Common.Logger;
using pelsaZo.Domain;
using pelsaZo.Framework.Data.Sqlite;
using pelsaZo.UserControlModel;
using pelsaZo.emsWebApi.gateway;
using pelsaZo.emsWebApi.gateway.DTO;
using pelsaZo.emsWebApi.gateway.Requests;

namespace pelsaZo.Wrappers
{
    /// <summary>
    /// Thin wrapper over the static meldaRel.Communications API that re-raises its events as
    /// instance events and logs failures; obtain it through GetInstanceOfEmsCommunication so only
    /// one instance subscribes to the static events.
    /// </summary>
    public class Communications
    {
        #region Delegates

        internal delegate void ConfigDownloadProgressEventHandler(int status, string message);
        internal delegate void ChartUploadProgressEventHandler(int pct, string message);
        internal delegate void CADLostEventHandler(EventArgs e);
        internal delegate void UpdatedCADDataEventHandler(DataTable CADData);
        internal delegate void UploadStatusEventHandler(bool isUploadStarted);

        #endregion

        #region Events

        internal event ConfigDownloadProgressEventHandler ConfigDownloadProgressEvent;
        internal event ChartUploadProgressEventHandler ChartUploadProgressEvent;
        internal event CADLostEventHandler CommunicationCADLost;
        public event EventHandler CommunicationCADOpen;
        public event EventHandler UpdateFinished;
        public event EventHandler UpdateStarted;
        public event meldaRel.Communications.newEMSChartIDHandler NewEmsChartIdEvent;
        public event EventHandler EmsConnectionOpened;
        public event EventHandler EmsConnectionLost;
        internal event UploadStatusEventHandler ChartUploadStatusEvent;
        internal event UpdatedCADDataEventHandler UpdatedCadData;

        #endregion

        #region Properties

        /// <summary>
        /// This is the last known state: true after a successful OpenConnection or an opened event,
        /// false after a lost event. It is not rechecked when read.
        /// </summary>
        public bool IsEmsConnectionAlive
        {
            get
            {
                return _isEmsConnectionAvailable;
            }
        }
        /// <summary>
        /// Like CurrentUserId below, this reads and writes the static API's value. The value is
        /// therefore shared with every other user of that API, not held by this instance.
        /// </summary>
        public int? CurrentServiceId
        {
            get
            {
                return meldaRel.Communications.CurrentServiceID;
            }
            set
            {
                meldaRel.Communications.CurrentServiceID = value.SafeConvert<int>();
            }
        }
        public int CurrentUserId
        {
            get
            {
                return meldaRel.Communications.CurrentUserID;
            }
            set
            {
                meldaRel.Communications.CurrentUserID = value;
            }
        }

        /// <summary>
        /// Identifies whether uploading is in progress or not.
        /// </summary>
        public bool IsChartUploading
        {
            get
            {
                return _isChartUploading;
            }
            set
            {
                _isChartUploading = value;
            }
        }
        /// <summary>
        /// New PRID associated with EVTEZA is stored here.
        /// </summary>
        public int NewPrid
        {
            get
            {
                return _newPrid;
            }
            set
            {
                _newPrid = value;
            }
        }
        /// <summary>
        /// Holds the exception from the most recent failed OpenConnection attempt. A later
        /// successful attempt does not clear it.
        /// </summary>
        public Exception ConnectionException
        {
            get
            {
                return _connectionException;
            }
            set
            {
                _connectionException = value;
            }
        }

        #endregion

        #region Variables

        bool _isEmsConnectionAvailable;
        /// <summary>
        /// The single shared instance handed out by GetInstanceOfEmsCommunication.
        /// </summary>
        private static Communications communication;
        /// <summary>
        /// Static, so each constructed instance overwrites it. The two-argument RegisterDevice uses
        /// whichever manager was stored last.
        /// </summary>
        private static IConnectionManager _connectionManager;
        /// <summary>
        /// Passed to the static call in UploadChart. The CAD methods take a gateway controller as a
        /// parameter instead.
        /// </summary>
        private IGatewayController _gatewayController;
        private Exception _connectionException;
        private bool _isChartUploading;
        private int _newPrid;

        #endregion

        #region Constructor
        /// <summary>
        /// Every new instance adds another set of handlers to the static meldaRel events, so a
        /// second instance would raise each event twice; this is why construction goes through the
        /// singleton accessor.
        /// </summary>
        public Communications(IConnectionManager connectionManager, IGatewayController gatewayController)
        {
            _gatewayController = gatewayController;
            meldaRel.Communications.ConnectionManager = connectionManager;
            _connectionManager = connectionManager;
            // Each subscription below routes one static event to a private handler that re-raises
            // it on this instance. This class never unsubscribes them, so the static events keep
            // this instance referenced.
            meldaRel.Communications.ConfigDownloadProgress += Communications_ConfigDownloadProgress;
            meldaRel.Communications.ChartUploadProgress += Communications_ChartUploadProgress;
            meldaRel.Communications.updateStarted += Communications_updateStarted;
            meldaRel.Communications.updateFinished += Communications_updateFinished;
            meldaRel.Communications.updatedCADData += Communications_UpdatedCADData;
            meldaRel.Communications.commCADLost += Communications_commCADLost;
            meldaRel.Communications.commCADOpen += Communications_commCADOpen;
            meldaRel.Communications.newEMSChartPRID += NewEMSChartPRID;
            meldaRel.Communications.commOpened += Communications_commOpened;
            meldaRel.Communications.commLost += Communications_commLost;
        }


        /// <summary>
        /// Forwards upload progress unchanged. The null check skips raising the event when nobody
        /// has subscribed, a pattern every forwarding handler here follows.
        /// </summary>
        private void Communications_ChartUploadProgress(int status, string message)
        {
            if (ChartUploadProgressEvent != null)
            {
                ChartUploadProgressEvent(status, message);
            }
        }

        /// <summary>
        /// The CAD event arguments reach subscribers through the EventArgs-typed delegate, so a
        /// subscriber must cast them to read CAD-specific details.
        /// </summary>
        private void Communications_commCADLost(CadEventArgs e)
        {
            if (CommunicationCADLost != null)
            {
                CommunicationCADLost(e);
            }
        }

        private void Communications_commCADOpen(object sender, EventArgs e)
        {
            if (CommunicationCADOpen != null)
            {
                CommunicationCADOpen(sender, e);
            }
        }

        private void Communications_UpdatedCADData(DataTable CADData)
        {
            if (UpdatedCadData != null)
            {
                UpdatedCadData(CADData);
            }
        }

        private void Communications_updateFinished(object sender, EventArgs e)
        {
            if (UpdateFinished != null)
            {
                UpdateFinished(sender, e);
            }
        }

        private void Communications_updateStarted(object sender, EventArgs e)
        {
            if (UpdateStarted != null)
            {
                UpdateStarted(sender, e);
            }
        }
        #endregion

        /// <summary>
        /// Method to provide instance of emsChartCommunication
        /// </summary>
        public static Communications GetInstanceOfEmsCommunication(IConnectionManager connectionManager, IGatewayController gatewayController)
        {
            // Only the first call constructs the instance. Later calls return that instance and
            // ignore their arguments, so a different connection manager or gateway controller
            // passed later has no effect.
            if (communication == null)
            {
                communication = new Communications(connectionManager, gatewayController);
            }
            return communication;
        }

        /// <summary>
        /// Method to access CAD from main
        /// </summary>
        public bool CADAccessAllowed(IConnectionManager connectionManager, int userId)
        {
            return meldaRel.Communications.CADAccessAllowed(connectionManager, userId);
        }


        private void Communications_ConfigDownloadProgress(int status, string message)
        {
            if (ConfigDownloadProgressEvent != null)
            {
                ConfigDownloadProgressEvent(status, message);
            }
        }

        /// <summary>
        /// Starts the configuration data download.
        /// </summary>
        public bool StartConfigurationUpdates(IConnectionManager connectionManager)
        {
            try
            {
                return meldaRel.Communications.StartConfigurationUpdates(connectionManager);

            }
            catch (ComCommunicationsException ex)
            {
                LogManager.GetLogger(LogType.FileLog).Error("Failed to update configuration.", ex);
                // A locked baseline version is reported as false instead of being thrown.
                if (ex.ErrorType == ComCommunicationExceptionType.BaseLineVersionLocked)
                {
                    return false;
                }
                // Other communication errors are rethrown as a plain Exception that carries only
                // the message, losing the caught exception's type and stack trace. The generic
                // catch below does not handle this exception, because a catch clause does not
                // handle exceptions thrown from a sibling catch.
                throw new Exception(ex.Message);
            }
            catch (Exception exGeneric)
            {
                // Any exception other than the communication exception is logged and reported as
                // false.
                LogManager.GetLogger(LogType.FileLog).Error("Failed to update configuration.", exGeneric);
                return false;
            }
        }

        /// <summary>
        /// Identifies if more records need to be downloaded for configuration.
        /// </summary>
        /// <returns>true if more data is available to download (works like a static/shared function); otherwise false.</returns>
        public bool ContinueConfigDownload(IConnectionManager connectionManager)
        {
            return meldaRel.Communications.ContinueConfigDownload(connectionManager);
        }

        /// <summary>
        /// Opens a connection to the Optimobile services.
        /// </summary>
        /// <returns>true is the connection is opened or false if it could not establish a connection.</returns>
        public bool OpenConnection()
        {
            // The attempt is skipped when the flag is already true, so calls made while connected
            // return true without touching the static API.
            if (!_isEmsConnectionAvailable)
            {
                try
                {
                    _isEmsConnectionAvailable = meldaRel.Communications.Open();
                }
                catch (Exception ex)
                {
                    // On failure the flag keeps its false value, so the method returns false and
                    // the caller can read the cause from ConnectionException.
                    _connectionException = ex;
                    LogManager.GetLogger(LogType.FileLog).Error("Could not open a connection to evteza.", ex);
                }
            }
            return _isEmsConnectionAvailable;
        }

        private void Communications_commLost(object sender, EventArgs e)
        {
            // The flag is updated before subscribers run, so they read the new state from
            // IsEmsConnectionAlive; the opened handler below does the same.
            _isEmsConnectionAvailable = false;
            if (EmsConnectionLost != null)
            {
                EmsConnectionLost(sender, e);
            }
        }

        private void Communications_commOpened(object sender, EventArgs e)
        {
            _isEmsConnectionAvailable = true;
            if (EmsConnectionOpened != null)
            {
                EmsConnectionOpened(sender, e);
            }
        }

        /// <summary>
        /// Function to determine whether data base exists or not
        /// </summary>
        public bool DatabaseExists()
        {
            // Only checks that a file exists at the context's database path; its contents are not
            // examined.
            return System.IO.File.Exists(OptiMobileContext.Current.CurrentDatabaseName);
        }

        /// <summary>
        /// Function to create data base.
        /// </summary>
        public bool CreateDatabase(IConnectionManager connectionManager)
        {
            return meldaRel.Communications.CreateDatabase(connectionManager);
        }

        /// <summary>
        /// Function to create data base and update using sync.
        /// </summary>
        public bool CreateDatabase_Sync(IConnectionManager connectionManager)
        {
            return meldaRel.Communications.CreateDatabase_Sync(connectionManager);
        }

        public bool TryUpdateLocalDbMachineId()
        {
            return meldaRel.Communications.TryUpdateLocalDbMachineId();
        }


        /// <summary>
        /// Method to verify user account.
        /// </summary>
        public DataTable VerifyUserAccount(string userName, string password)
        {
            return meldaRel.Communications.VerifyUserAccount(userName, password);
        }

        public static string GetCensusTract(string address1, string address2, string city, string state, string zip)
        {
            return meldaRel.Communications.GetCensusTract(address1, address2, city, state, zip);
        }


        /// <summary>
        /// Method to upload the chart.
        /// </summary>
        public void UploadChart(int prid, IConnectionManager connectionManager)
        {
            try
            {
                // The flag is set before the start notification, so handlers of the true event
                // already see IsChartUploading as true.
                _isChartUploading = true;
                if (ChartUploadStatusEvent != null)
                {
                    ChartUploadStatusEvent(true);
                }
                meldaRel.Communications.UploadChart(prid, connectionManager, _gatewayController);
                // The busy state is cleared here on success and in the catch on failure, before
                // logging, so it is reset on both outcomes.
                SetUploadStatusToFalse();
                LogManager.GetLogger(LogType.FileLog).Info(string.Format("Chart # {0} has been uploaded.", prid));
            }
            catch (Exception ex)
            {
                SetUploadStatusToFalse();
                LogManager.GetLogger(LogType.FileLog).Error(string.Format("Failed to upload Chart # {0}.", prid), ex);
                // Rethrows the same exception after logging, keeping its stack trace.
                throw;
            }
        }

        /// <summary>
        /// The false notification is raised before the flag is cleared, so its handlers still read
        /// IsChartUploading as true.
        /// </summary>
        private void SetUploadStatusToFalse()
        {
            if (ChartUploadStatusEvent != null)
            {
                ChartUploadStatusEvent(false);
            }
            _isChartUploading = false;
        }

        /// <summary>
        /// Method to close the chart.
        /// </summary>
        public CloseChartResults CloseChart(string username, string encryptedPass, long prid, long serviceId, string deviceId)
        {
            var result = meldaRel.Communications.CloseChart(username, encryptedPass, prid, serviceId, deviceId);
            // The raw reply is parsed by ImportResults, which reports a reply it cannot read
            // through ParseError rather than by throwing.
            return CloseChartResults.ImportResults(result);
        }

        /// <summary>
        /// Set Partial Chart status.
        /// </summary>
        public void SetPartialChartStatus(int serviceId, long webPrid, bool isPartialChart)
        {
            try
            {
                meldaRel.Communications.SetPartialChartStatus(serviceId, webPrid, isPartialChart);

            }
            catch (Exception ex)
            {
                // Failures go to the server log and are swallowed, so the caller gets no signal
                // that the status was left unchanged.
                LogManager.GetLogger(LogType.ServerLog).Error(string.Format("The partial chart status for chart# {0} could not be changed to {1}.", webPrid, isPartialChart), ex);

            }
        }

        /// <summary>
        /// New EMSChart PRID.
        /// </summary>
        private void NewEMSChartPRID(int prid)
        {
            // The value is stored before the event is raised, so handlers can read the same value
            // back from NewPrid.
            NewPrid = prid;
            if (NewEmsChartIdEvent != null)
            {
                NewEmsChartIdEvent(NewPrid);
            }
        }

        public int SubmitSupportTicket(SubmitSupportTicketRequest submitSupportTicketRequest, AttachFileToSupportTicketRequest attachSupportTicketDocumentRequest)
        {
            return meldaRel.Communications.SubmitSupportTicket(submitSupportTicketRequest, attachSupportTicketDocumentRequest);
        }

        /// <summary>
        /// Method to register device.
        /// </summary>
        public bool RegisterDevice(IConnectionManager connectionManager, string deviceName, ref Exception exception)
        {
            // Cleared first so that a successful call leaves the caller's variable null. On
            // failure it receives the caught exception and the method returns false.
            exception = null;
            try
            {
                return meldaRel.Communications.RegisterDevice(deviceName, connectionManager);
            }
            catch (Exception ex)
            {
                LogManager.GetLogger(LogType.FileLog).Error("Could not register device " + deviceName + ".", ex);
                exception = ex;
                return false;
            }
        }

        public bool RegisterDevice(string deviceName, string deviceId)
        {
            // Uses the connection manager stored by the constructor instead of taking one as a
            // parameter.
            return meldaRel.Communications.RegisterDevice(deviceName, deviceId, _connectionManager);
        }

        public DataTable LookupPatientName(string lname, string fname, DateTime dob)
        {
            return meldaRel.Communications.LookupPatientName(lname, fname, dob);
        }

        public DataTable LookupPatientName(string lname, string fname)
        {
            return meldaRel.Communications.LookupPatientName(lname, fname);
        }

        public DataTable LookupPatientName(string lname)
        {
            return meldaRel.Communications.LookupPatientName(lname);
        }

        public DataTable LookupPatientSSN(string ssn, string lname, string fname, DateTime dob)
        {
            return meldaRel.Communications.LookupPatientSSN(ssn, lname, fname, dob);
        }

        public DataTable LookupPatientSSN(string ssn, string lname, string fname)
        {
            return meldaRel.Communications.LookupPatientSSN(ssn, lname, fname);
        }

        public DataTable LookupPatientSSN(string ssn)
        {
            return meldaRel.Communications.LookupPatientSSN(ssn);
        }

        public bool ImportPatient(int ptid, int prid, IConnectionManager connectionManager)
        {
            return meldaRel.Communications.ImportPatient(ptid, prid, connectionManager);
        }


        public System.Data.DataSet GetPatientInfo(int ptid, IConnectionManager connectionManager)
        {
            return meldaRel.Communications.GetPatientInfo(ptid, connectionManager);
        }

        /// <summary>
        /// Method to refresh cad.
        /// </summary>
        public void RefreshCAD(IConnectionManager connectionManager, IGatewayController gatewayController)
        {
            meldaRel.Communications.RefreshCAD(connectionManager, gatewayController);
        }


        public DataTable GetCADUpdateStatus(string dispid, IConnectionManager connectionManager, IGatewayController gatewayController)
        {
            // Stays null if the lookup throws, in which case the error is logged and null is
            // returned, so callers must handle null.
            DataTable CADUpdateStatus = null;


            try
            {
                CADUpdateStatus = meldaRel.Communications.GetCADUpdateStatus(dispid, connectionManager, gatewayController);
            }
            catch (Exception ex)
            {
                LogManager.GetLogger(LogType.FileLog).Error("Could not get CAD update status for " + dispid + ".", ex);
            }

            return CADUpdateStatus;
        }

        public DataRow GetLatestCADRow(string dispid, IConnectionManager connectionManager,IGatewayController gatewayController)
        {
            try
            {
                // The CAD rows are sorted by TS_MODIFIED descending, so row 0 is the newest. For
                // rows modified at t1 and at a later t2, the t2 row is returned; an empty table or
                // any exception gives null.
                var dataView = meldaRel.Communications.GetCADRow(dispid, connectionManager, gatewayController).DefaultView;
                dataView.Sort = "TS_MODIFIED DESC";
                var sortedDt = dataView.ToTable();

                return sortedDt.Rows.Count > 0 ? sortedDt.Rows[0]: null;
            }
            catch (Exception ex)
            {
                LogManager.GetLogger(LogType.FileLog).Error("Could not get the latest CAD row associated with " + dispid + " and service.", ex);
            }
            return null;
        }

        public string PrintChart(int prid, int serviceId, IConnectionManager connectionManager)
        {
            string htmlTabularData = string.Empty;
            try
            {
                // Reuses the upload busy flag and event to mark printing as in progress. Here the
                // true event is raised before the flag is set, the reverse of UploadChart.
                if (ChartUploadStatusEvent != null)
                {
                    ChartUploadStatusEvent(true);
                }
                _isChartUploading = true;
                // Convert.ToUInt64 throws an OverflowException for a negative prid, which is
                // caught, logged and rethrown like any other failure.
                htmlTabularData = meldaRel.Communications.PrintChart(Convert.ToUInt64(prid), connectionManager);
            }
            catch (Exception ex)
            {
                LogManager.GetLogger(LogType.FileLog).Error(string.Format("Could not print the chart for PRID {0}", prid), ex);
                throw;
            }
            finally
            {
                // The finally block runs on success and on failure. It blocks the calling thread
                // for one second, then raises the false notification and clears the flag.
                Thread.Sleep(1000);
                if (ChartUploadStatusEvent != null)
                {
                    ChartUploadStatusEvent(false);
                }
                _isChartUploading = false;
            }
            return htmlTabularData;
        }

        public System.Xml.XmlDocument GetXmlDocument(int prid, IConnectionManager connectionManager)
        {
            try
            {
                // Follows the same conversion rule as PrintChart, so a negative prid throws, is
                // logged and is rethrown.
                return meldaRel.Communications.GetXMLDocument(Convert.ToUInt64(prid), connectionManager);
            }
            catch (Exception ex)
            {
                LogManager.GetLogger(LogType.FileLog).Error(string.Format("Could not get the XML document for {0}", prid), ex);
                throw;
            }
            finally
            {
                // Like PrintChart, this waits one second and then signals not uploading and clears
                // the flag. This method never sets the flag itself; it only clears it.
                Thread.Sleep(1000);
                if (ChartUploadStatusEvent != null)
                {
                    ChartUploadStatusEvent(false);
                }
                _isChartUploading = false;
            }
        }

        public bool IsDataBaseComplete(IConnectionManager connectionManager)
        {
            try
            {
                // Errors are logged and rethrown unchanged; IsPartialUploadAllowed below does the
                // same.
                return meldaRel.Communications.DatabaseComplete(connectionManager);
            }
            catch (Exception ex)
            {
                LogManager.GetLogger(LogType.FileLog).Error(string.Format("Database is not complete."), ex);
                throw;
            }
        }

        public bool IsPartialUploadAllowed(IConnectionManager connectionManager, int userID)
        {
            try
            {
                return meldaRel.Communications.PartialUploadAllowed(connectionManager, userID);
            }
            catch (Exception ex)
            {
                LogManager.GetLogger(LogType.FileLog).Error(string.Format("Partial upload is not allowed for user ID {0}", userID), ex);
                throw;
            }
        }
    }

    /// <summary>
    /// Holds a parsed chart-close reply. When ParseError is true, StatusMessage holds the raw
    /// ReturnData text instead of the reply's status message.
    /// </summary>
    public class CloseChartResults
    {
        public string Status { get; set; }
        public int StatusCode { get; set; }
        public IEnumerable<string> Messages { get; set; }
        public IEnumerable<string> Errors { get; set; }

        public string StatusMessage { get; set; }

        public bool ParseError = false;

        public static CloseChartResults ImportResults(GenericReturnType genericReturnType)
        {
            var closeChartResults = new CloseChartResults();
            try
            {
                closeChartResults.StatusCode = genericReturnType.StatusCode;
                closeChartResults.StatusMessage = genericReturnType.StatusMessage;

                // Each XPath path starts with "./", so it is evaluated relative to ReturnDataXML.
                // For example, a reply with status "OK" and messages "a" and "b" gives Status
                // "OK", Messages ["a","b"] and empty Errors. Status is null when no status node
                // exists. Messages and Errors are deferred Select sequences, so their node texts
                // are converted each time they are enumerated.
                return new CloseChartResults()
                {
                    StatusCode = closeChartResults.StatusCode,
                    StatusMessage = closeChartResults.StatusMessage,
                    Status = ((IEnumerable<object>)genericReturnType.ReturnDataXML.XPathEvaluate("./status/text()")).Select(r => r.ToString()).FirstOrDefault(),
                    Messages = ((IEnumerable<object>)genericReturnType.ReturnDataXML.XPathEvaluate("./messages/message/text()")).Select(r => r.ToString()),
                    Errors = ((IEnumerable<object>)genericReturnType.ReturnDataXML.XPathEvaluate("./errors/error/text()")).Select(r => r.ToString()),
                };

            }
            catch (Exception)
            {
                // Any exception thrown while reading the status fields or evaluating the paths
                // ends up here, including a failed cast of an XPath result to a sequence.
                genericReturnType.StatusCode = 1;
                closeChartResults.StatusMessage = genericReturnType.ReturnData;
                closeChartResults.ParseError = true;
                return closeChartResults;
            }
        }


    }

}
