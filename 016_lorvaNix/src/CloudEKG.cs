/*
 * Pulls EKG case listings from a cloud service and converts them into the EKGCase, EKGEvent and
 * EKGReport objects that Iekg exposes. getCases has to run first. It calls getCloudEKGCases, which
 * builds the service client from CloudURL and EncodedString, fills in the service id, serial
 * number, vendor and date window from the config file, and then pages through results into
 * _ekgPotentialList. getEvents, getReports and getReportFiles find a case by ID in that list and
 * reuse the same client, so they depend on the last getCases call.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using emc.windows.chart.ekg.v1.common.dto;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace lorvaNix
{
    public class CloudEKG : Iekg
    {
        private string _cloudURL;
        private CloudEKGService _cloudEKGService;
        /// <summary>
        /// Stays empty until the first fetch reads ServiceID from the config file; after that the
        /// value is kept.
        /// </summary>
        private string _serviceId = string.Empty;
        private int _ekgImportHour = 0;
        private string _vendor = string.Empty;
        private string _serialNumber = string.Empty;
        private DateTime _startDate;
        private DateTime _endDate;

        /// <summary>
        /// Sent as the page size on every GetEkg request, so it sets how many requests paging
        /// takes.
        /// </summary>
        private int _pageSize = 20;
        /// <summary>
        /// Rows from the most recent fetch; the event and report lookups search this list by case
        /// ID.
        /// </summary>
        private List<EkgResponseRow> _ekgPotentialList;
        private string _configFile;
        /// <summary>
        /// Passed to the CloudEKGService constructor on every fetch, so it must be set before
        /// getCases.
        /// </summary>
        private string _encodedString;

        /// <summary>
        /// Stores the import hours unchecked; a value of zero or less is replaced with 24 only when
        /// fetching.
        /// </summary>
        public CloudEKG(string configFile, int ekgImportHour, string vendor)
        {
            _configFile = configFile;
            _ekgImportHour = ekgImportHour;
            _cloudURL = Util.GetAppSetting(_configFile, "BaseSynchronizationUrl");
            _serialNumber = Util.GetAppSetting(_configFile, "SerialNumber");
            _vendor = vendor;
        }

        public int PageSize
        {
            get { return _pageSize; }
            set { _pageSize = value; }
        }

        public string CloudURL
        {
            get { return _cloudURL; }
            set { _cloudURL = value; }
        }

        public string EncodedString
        {
            get { return _encodedString; }
            set { _encodedString = value; }
        }

        #region "Events"

        /// <summary>
        /// These exist to satisfy Iekg; no method in this class raises any of them.
        /// </summary>
        public event Iekg.importFoundEventHandler importFound;

        public event Iekg.caseDownloadEventHandler caseDownload;

        public event Iekg.caseDownloadCompleteEventHandler caseDownloadComplete;

        public event Iekg.caseDownloadProgressEventHandler caseDownloadProgress;

        public event Iekg.caseProcessingEventHandler caseProcessing;

        public event Iekg.caseProcessingCompleteEventHandler caseProcessingComplete;

        public event Iekg.caseProcessingProgressEventHandler caseProcessingProgress;

        public event Iekg.needToSelectEventHandler needToSelect;

        #endregion

        /// <summary>
        /// Nothing is prepared here; all fetching starts in getCases.
        /// </summary>
        public void init()
        {
        }

        /// <summary>
        ///     The new Cloud API
        /// </summary>
        private void getCloudEKGCases()
        {
            // A new client is created on each fetch and kept for the later event and report calls.
            _cloudEKGService = new CloudEKGService(CloudURL, _encodedString);
            int totalItems = 0;
            int pageIndex = 1;
            if (string.IsNullOrEmpty(_serviceId))
            {
                _serviceId = Util.GetAppSetting(_configFile, "ServiceID");
            }
            // Re-read on every fetch, replacing the value loaded in the constructor.
            _serialNumber = Util.GetAppSetting(_configFile, "SerialNumber");
            // Vendor falls back in order: the constructor argument, then the config "Vendor"
            // setting, then "ZOLL".
            if (string.IsNullOrEmpty(_vendor))
            {
                _vendor = Util.GetAppSetting(_configFile, "Vendor");
                if (string.IsNullOrEmpty(_vendor))
                {
                    _vendor = "ZOLL";
                }
            }
            if (_ekgImportHour <= 0)
            {
                _ekgImportHour = 24;
            }

            // DateAndTime.Today is midnight, so with 24 hours the window runs from yesterday 00:00
            // to tomorrow 00:00, which spans 48 hours.
            _endDate = DateAndTime.Today.AddDays(1);
            _startDate = DateAndTime.Today.AddHours(_ekgImportHour * -1);
            // Conversions.ToInteger throws if the configured ServiceID is not numeric.
            var result = _cloudEKGService.GetEkg(Conversions.ToInteger(_serviceId), _serialNumber, pageIndex,
                PageSize, _vendor, _startDate, _endDate);

            // totalItems counts rows received so far and is compared with the server's TotalCount.
            if (!Information.IsNothing(result.Result.RowCount))
            {
                totalItems = result.Result.RowCount.Value;
            }

            _ekgPotentialList = result.Result.Rows;
            if (!Information.IsNothing(result.Result.TotalCount))
            {
                int totalCount = result.Result.TotalCount.Value;
                // With TotalCount 45 and PageSize 20, pages 2 and 3 are fetched: 20, then 40, then
                // 45, and the loop stops. A page with no RowCount or zero rows ends the loop
                // early.
                while (totalCount > totalItems)
                {
                    pageIndex++;
                    var nextPage = _cloudEKGService.GetEkg(Conversions.ToInteger(_serviceId), _serialNumber, pageIndex,
                        PageSize, _vendor, _startDate, _endDate);
                    if (Information.IsNothing(nextPage.Result.RowCount) || nextPage.Result.RowCount.Value == 0)
                    {
                        break;
                    }
                    totalItems += nextPage.Result.RowCount.Value;
                    // Appends to the Rows list object returned with the first page.
                    _ekgPotentialList.AddRange(nextPage.Result.Rows);
                }
            }

        }

        /// <summary>
        /// Nothing to stop, because fetching only happens on demand.
        /// </summary>
        public void stopListening()
        {
        }

        /// <summary>
        /// Only writes a console message; no state changes.
        /// </summary>
        public void importComplete(EKGCase c)
        {
            Console.WriteLine("Import Completed");
        }

        public List<EKGCase> getCases()
        {
            // Every call fetches again and replaces the cached list.
            getCloudEKGCases();

            if (Information.IsNothing(_ekgPotentialList))
            {
                return new List<EKGCase>();
            }

            List<EKGCase> cases = new List<EKGCase>();
            foreach (var emcCase in _ekgPotentialList)
            {
                var ekgCase = new CloudEKGCase();
                var lastName = string.Empty;
                var firstName = string.Empty;
                if (!(string.IsNullOrEmpty(emcCase.PT_NAME)))
                {
                    // "Smith,John" gives last "Smith" and first "John". A space after the comma
                    // stays in the first name, and text after a second comma is dropped. A name
                    // with no comma leaves both parts empty.
                    if (emcCase.PT_NAME.Contains(","))
                    {
                        string[] strNames = emcCase.PT_NAME.Split(',');
                        lastName = strNames[0];
                        firstName = strNames[1];
                    }
                }
                // The case ID is the row ID as a string; the lookups in the other methods compare
                // against this same form.
                ekgCase.setCaseID(Conversions.ToString(emcCase.ID));
                ekgCase.setDeviceType(emcCase.DEVICE_TYPE);
                ekgCase.setPatientRecordID(emcCase.PCPRID);
                // POWER_ON is read with .Value, so a row without a power-on time throws.
                ekgCase.setPowerOnTime(emcCase.POWER_ON.Value);
                ekgCase.setLastName(lastName);
                ekgCase.setFirstName(firstName);
                ekgCase.MonitorId = emcCase.MONITOR_SERIAL;
                // PRID becomes an empty string when it has no value, otherwise its string form.
                ekgCase.PRID = Conversions.ToString(Interaction.IIf(!emcCase.PRID.HasValue, string.Empty,
                    emcCase.PRID));
                cases.Add(ekgCase);
            }

            return cases;
        }


        public List<EKGEvent> getEvents(EKGCase c)
        {
            // Matches on the row ID's string form against CaseID, as set in getCases.
            var emcCase = _ekgPotentialList.FirstOrDefault(n => n.ID.ToString() == c.CaseID);
            var eventList = new List<EventRow>();
            var emcEvents = new List<EKGEvent>();
            foreach (string eventUrl in emcCase.EventUrls)
            {
                // Event URLs are appended to the base URL before the request.
                var result = _cloudEKGService.GetEkgEvent(new Uri($"{_cloudURL}{eventUrl}"));
                // Only non-null, non-empty row lists are added.
                if ((!(Information.IsNothing(result.Result.Rows)) && (result.Result.Rows.Count > 0)))
                {
                    eventList.AddRange(result.Result.Rows);
                }
            }

            foreach (var evt in eventList)
            {
                EKGEvent emcEvent = new EKGEvent();
                emcEvent.setEventID(Conversions.ToString(evt.ID));
                emcEvent.setComment(evt.COMMENTS);
                emcEvent.setBP(evt.BP_S, evt.BP_D, evt.BP_M, evt.BP_S);
                emcEvent.setDT(evt.DT_DEVICE.Value);
                emcEvent.setEKGImport(evt.EVENT_TYPE);
                emcEvent.setHR(evt.HR);
                emcEvent.setProcedure(evt.PROCEDURE);
                emcEvent.setResp(evt.RESP);
                emcEvent.setETCO2(evt.ETCO2);
                emcEvent.setSPCO(evt.SPCO);
                emcEvent.setSPMET(evt.SPMET);
                emcEvent.setTemp(evt.TEMP, evt.TEMPDEGREE, evt.TEMPMETHOD);
                emcEvent.setField1(evt.FIELD1);
                emcEvent.setField2(evt.FIELD2);
                emcEvent.setField3(evt.FIELD3);
                emcEvent.setField4(evt.FIELD4);
                emcEvent.setField5(evt.FIELD5);
                emcEvent.setField6(evt.FIELD6);
                emcEvent.setField7(evt.FIELD7);
                emcEvent.setField8(evt.FIELD8);
                // Any nonzero SELECTED value marks the event as selected.
                emcEvent.setSelected(evt.SELECTED.Value != 0);
                emcEvents.Add(emcEvent);
            }

            return emcEvents;
        }


        public List<EKGReport> getReports(EKGCase c)
        {
            var emcCase = _ekgPotentialList.FirstOrDefault(n => n.ID.ToString() == c.CaseID);
            var reportList = new List<EKGReport>();
            var reports = new List<ReportRow>();
            foreach (string reportUrl in emcCase.ReportUrls)
            {
                // The report URL is passed as-is, while getReportFiles prefixes it with the base
                // URL.
                var result = _cloudEKGService.GetEkgReport(reportUrl);
                if (!(Information.IsNothing(result.Result.Rows)))
                {
                    reports.AddRange(result.Result.Rows);
                }
            }

            foreach (var report in reports)
            {
                // Each image in a report row becomes its own EKGReport, sharing the row's
                // description and report type.
                foreach (var item in report.Image)
                {
                    EKGReport emcReport = new EKGReport();
                    // The bitmap is decoded from the image's BLOB_DATA bytes.
                    Bitmap bitmap = new Bitmap(new MemoryStream(item.BLOB_DATA));
                    emcReport.setDisplayName(report.DESCRIPTION);
                    emcReport.setImage(bitmap);
                    emcReport.setFileName(item.FILE_NAME);
                    emcReport.setEventType(Conversions.ToInteger(report.REPORT_TYPE));
                    // The id value comes from REF_COL1_VALUE; every report is preselected.
                    emcReport.setIdValue(Conversions.ToLong(item.REF_COL1_VALUE));
                    emcReport.setSelected(true);
                    reportList.Add(emcReport);
                }
            }

            return reportList;
        }

        /// <summary>
        /// This source has no binary data and always returns null.
        /// </summary>
        public EKGBinary getBinary(EKGCase c)
        {
            return null;
        }

        /// <summary>
        /// Does the same as getReports, except it prefixes each URL with the base URL and sets
        /// neither the id value nor the selected flag.
        /// </summary>
        public List<EKGReport> getReportFiles(EKGCase c)
        {
            var emcCase = _ekgPotentialList.FirstOrDefault(n => n.ID.ToString() == c.CaseID);
            var reportList = new List<EKGReport>();
            var reports = new List<ReportRow>();
            foreach (string reportUrl in emcCase.ReportUrls)
            {
                var result = _cloudEKGService.GetEkgReport($"{_cloudURL}{reportUrl}");
                if (!(Information.IsNothing(result.Result.Rows)))
                {
                    reports.AddRange(result.Result.Rows);
                }
            }

            foreach (var report in reports)
            {
                foreach (var item in report.Image)
                {
                    EKGReport emcReport = new EKGReport();
                    Bitmap bitmap = new Bitmap(new MemoryStream(item.BLOB_DATA));
                    emcReport.setDisplayName(report.DESCRIPTION);
                    emcReport.setImage(bitmap);
                    emcReport.setFileName(item.FILE_NAME);
                    emcReport.setEventType(Conversions.ToInteger(report.REPORT_TYPE));
                    reportList.Add(emcReport);
                }
            }

            return reportList;
        }
    }
}
