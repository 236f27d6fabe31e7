// Stand-in for the Physio-Control CODE-STAT case connector (COM interop CASECONNECTORLib). A database is the folder
// %AllUsersProfile%\Physio-Control\Databases\<name>; each case in it is a JSON file {"CaseId","DeviceType","PatientFirstName",
// "PatientLastName","PatientRecordID","DevicePowerOnDateTime","Events":[{"EventType","Time","Description","Vitals":[{"Type","Value","Channel"}]}],
// "Reports":[{"ReportType","Description","Lines":[...],"Waveform":[...]}]}.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Newtonsoft.Json.Linq;

namespace CASECONNECTORLib
{
    public enum VitalsType
    {
        Value_Vitals_HeartRate, Value_Vitals_SPO2_Saturation, Value_Vitals_SPO2_PulseRate, Value_Vitals_CO2, Value_Vitals_RespRate,
        Value_Vitals_NIBP_Systolic, Value_Vitals_NIBP_Mean, Value_Vitals_NIBP_Diastolic, Value_Vitals_NIBP_PulseRate,
        Value_Vitals_IP1_Mean, Value_Vitals_IP1_Diastolic, Value_Vitals_IP1_Systolic, Value_Vitals_IP1_PulseRate,
        Value_Vitals_IP2_Mean, Value_Vitals_IP2_Diastolic, Value_Vitals_IP2_Systolic, Value_Vitals_IP2_PulseRate,
        Value_Vitals_SPCO, Value_Vitals_SPMET_BaseValue, Value_Vitals_Temperature1, Value_Vitals_Temperature2,
        Value_Vitals_IP1_Lead, Value_Vitals_IP1_SubsystemStatus, Value_Vitals_IP1_SystolicStatus, Value_Vitals_IP1_DiastolicStatus,
        Value_Vitals_IP1_MeanStatus, Value_Vitals_IP1_PulseRateStatus, Value_Vitals_IP2_Lead, Value_Vitals_IP2_SubsystemStatus,
        Value_Vitals_IP2_SystolicStatus, Value_Vitals_IP2_DiastolicStatus, Value_Vitals_IP2_MeanStatus, Value_Vitals_SPMET_BaseValue_x10,
        Value_Vitals_Temperature1_Lead, Value_Vitals_Temperature1_SubsystemStatus
    }

    public enum IPChannelType { IPChannel_ART, IPChannel_IP1, IPChannel_IP2 }

    public enum ReportType_ { Type_reportType_12Lead = 6, Type_reportType_Continuous = 11, Type_reportType_Summary = 12, Type_reportType_TrendData = 16 }

    public enum ImageFileFormat { Png }

    public enum GridShade { NoGrid, Light, Medium, Dark }

    public enum PrintMode { CurrentPage, FirstPageContinuous, NextPageContinuous, FirstPageSummary, NextPageSummary }

    public class CaseConnection
    {
        private string _database;
        private string _caseFile;
        private JObject _case;

        public static string DatabaseRoot()
        {
            string profile = Environment.GetEnvironmentVariable("AllUsersProfile");
            if (string.IsNullOrWhiteSpace(profile)) profile = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            return Path.Combine(profile, "Physio-Control", "Databases");
        }

        public void Login(string database, string user, string password)
        {
            string folder = Path.Combine(DatabaseRoot(), database);
            if (!Directory.Exists(folder)) throw new COMException("CODE-STAT database '" + database + "' not found");
            _database = folder;
        }

        private IEnumerable<Tuple<string, JObject>> Cases()
        {
            if (_database == null) throw new COMException("Not logged in");
            return Directory.GetFiles(_database, "*.json").OrderBy(f => f).Select(f => Tuple.Create(f, JObject.Parse(File.ReadAllText(f))));
        }

        public CaseSummaries FindCaseSummaries(DateTime from, DateTime to)
        {
            return new CaseSummaries(Cases().Select(c => new CaseSummary(c.Item2))
                .Where(s => s.DevicePowerOnDateTime >= from && s.DevicePowerOnDateTime <= to).ToList());
        }

        /// <summary>Opens the case with that patient record ID; false when the database holds none.</summary>
        public bool FindCase(string patientRecordId)
        {
            var found = Cases().FirstOrDefault(c => (string)c.Item2["PatientRecordID"] == patientRecordId);
            _caseFile = found?.Item1;
            _case = found?.Item2;
            return found != null;
        }

        public string PatientRecordID => (string)_case?["PatientRecordID"];

        public CaseEvents Events => new CaseEvents(Open()["Events"] as JArray ?? new JArray());

        public DeviceReports DeviceReports => new DeviceReports(Open()["Reports"] as JArray ?? new JArray());

        /// <summary>Writes the open case to a case object file.</summary>
        public void CreateCaseObject(string fileName)
        {
            File.WriteAllText(fileName, Open().ToString());
        }

        public void Delete()
        {
            Open();
            File.Delete(_caseFile);
            _case = null;
            _caseFile = null;
        }

        private JObject Open()
        {
            if (_case == null) throw new COMException("No case is open");
            return _case;
        }
    }

    public class CaseSummary
    {
        internal CaseSummary(JObject c)
        {
            CaseId = (string)c["CaseId"];
            DeviceType = (string)c["DeviceType"];
            PatientFirstName = (string)c["PatientFirstName"];
            PatientLastName = (string)c["PatientLastName"];
            PatientRecordID = (string)c["PatientRecordID"];
            DevicePowerOnDateTime = (DateTime)c["DevicePowerOnDateTime"];
        }

        public string CaseId { get; }
        public string DeviceType { get; }
        public string PatientFirstName { get; }
        public string PatientLastName { get; }
        public string PatientRecordID { get; }
        public DateTime DevicePowerOnDateTime { get; }
    }

    public class CaseSummaries : IEnumerable<CaseSummary>
    {
        private readonly List<CaseSummary> _items;
        internal CaseSummaries(List<CaseSummary> items) { _items = items; }
        public IEnumerator<CaseSummary> GetEnumerator() { return _items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class Vital
    {
        public VitalsType VitalType { get; internal set; }
        public object Value { get; internal set; }
        public IPChannelType IP_Channel { get; internal set; }
    }

    public class CaseEvent
    {
        internal CaseEvent(JObject e)
        {
            EventType = (int)e["EventType"];
            AdjustedTime = (DateTime)e["Time"];
            Description = (string)e["Description"];
            Vitals = (e["Vitals"] as JArray ?? new JArray()).Select(v => new Vital
            {
                VitalType = (VitalsType)Enum.Parse(typeof(VitalsType), (string)v["Type"]),
                Value = ((JValue)v["Value"]).Value,
                IP_Channel = (string)v["Channel"] == null ? IPChannelType.IPChannel_ART : (IPChannelType)Enum.Parse(typeof(IPChannelType), (string)v["Channel"])
            }).ToList();
        }

        public int EventType { get; }
        public DateTime AdjustedTime { get; }
        public string Description { get; }
        public IEnumerable<Vital> Vitals { get; }
    }

    public class CaseEvents : IEnumerable<CaseEvent>
    {
        private readonly List<CaseEvent> _items;
        internal CaseEvents(JArray events) { _items = events.Select(e => new CaseEvent((JObject)e)).ToList(); }
        public IEnumerator<CaseEvent> GetEnumerator() { return _items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class DeviceReport
    {
        internal DeviceReport(JObject r)
        {
            Data = r;
            ReportType = (ReportType_)(int)r["ReportType"];
            Description = (string)r["Description"];
        }

        internal JObject Data { get; }
        public ReportType_ ReportType { get; }
        public string Description { get; }
    }

    /// <summary>The open case's printed reports, numbered from 1; the Print calls draw the selected one.</summary>
    public class DeviceReports
    {
        private readonly List<DeviceReport> _items;
        private DeviceReport _selected;

        internal DeviceReports(JArray reports)
        {
            _items = reports.Select(r => new DeviceReport((JObject)r)).ToList();
        }

        public int Count => _items.Count;
        public DeviceReport this[int index] => _items[index - 1];
        public GridShade GridShade { get; set; }

        public void SelectReport(short index, out short lastPage, out short page)
        {
            _selected = this[index];
            lastPage = 1;
            page = 1;
        }

        public void PrintToFile(string fileName, ImageFileFormat format)
        {
            using (Bitmap bmp = Render()) bmp.Save(fileName, ImageFormat.Png);
        }

        public void PrintSummaryToFile(string fileName, ImageFileFormat format)
        {
            PrintToFile(fileName, format);
        }

        public int PrintMultiPage(int hdc, PrintMode mode, int left, int top, int right, int bottom, int scale)
        {
            return PrintReportEx(hdc, left, top, right, bottom, true);
        }

        public int PrintReportEx(int hdc, int left, int top, int right, int bottom, bool first)
        {
            PrintReport(hdc, left, top);
            return 1;
        }

        public void PrintReport(int hdc, int left, int top)
        {
            using (Graphics g = Graphics.FromHdc(new IntPtr(hdc)))
            using (Bitmap bmp = Render()) g.DrawImage(bmp, left, top);
        }

        private Bitmap Render()
        {
            if (_selected == null) throw new COMException("No report is selected");
            var lines = (_selected.Data["Lines"] as JArray ?? new JArray()).Select(l => (string)l).ToList();
            var wave = (_selected.Data["Waveform"] as JArray ?? new JArray()).Select(v => (int)v).ToList();
            var bmp = new Bitmap(815, 60 + lines.Count * 18 + (wave.Count > 1 ? 120 : 0));
            using (Graphics g = Graphics.FromImage(bmp))
            using (var font = new Font(FontFamily.GenericSansSerif, 10f))
            {
                g.Clear(Color.White);
                if (GridShade != GridShade.NoGrid)
                    for (int x = 0; x < bmp.Width; x += 20) g.DrawLine(Pens.MistyRose, x, 0, x, bmp.Height);
                g.DrawString(_selected.Description, font, Brushes.Black, 8, 8);
                for (int i = 0; i < lines.Count; i++) g.DrawString(lines[i], font, Brushes.Black, 8, 36 + i * 18);
                if (wave.Count > 1)
                {
                    int top = 44 + lines.Count * 18, min = wave.Min(), max = Math.Max(wave.Max(), min + 1);
                    g.DrawLines(Pens.Black, wave.Select((v, k) => new PointF(8 + k * 795f / (wave.Count - 1), top + 100 - (v - min) * 100f / (max - min))).ToArray());
                }
            }
            return bmp;
        }
    }
}
