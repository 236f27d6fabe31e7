/*
 * Drives each monitor import end to end as xUnit facts. Each test sets the vendor install state
 * and settings through the Machine helpers, writes JSON case files where the import or its
 * connector looks for them, builds a MonitorImport (or a PhilipsEKG directly), and asserts on the
 * events, reports and binary that come back. The ZOLL and Physio tests either check that the
 * licence refusal surfaces (LicenseException, or COMException with ClassNotLicensed), or fill the
 * case data themselves so the later import steps still run. The static helpers build each vendor's
 * case JSON. The nested Zoll classes carry parsed values into ParseResults.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;
using Xunit;
using ZOLL.CodeData.Parser;
using static lorvaNix.Tests.Machine;

namespace lorvaNix.Tests
{
    /// <summary>
    /// Each import as 006's EKGMonitorImport drives it: MonitorImport(type, options, config, hours), Add...Support,
    /// listenForImport, then getCases / getEvents / getReports / getBinary / importComplete, on case files written here.
    /// The ZOLL and Physio-Control vendor licences are refused: those tests check the refusal, then begin behind it with
    /// the parsed case data handed to the import.
    /// </summary>
    public class ImportTests
    {
        /// <summary>
        /// The name the ZOLL SDK is registered under, passed to Installed with a version. With
        /// 6.44.375 AddZollSupport goes on; with 6.40.100, in the missing-software test, it throws
        /// MonitorMissingSoftwareException.
        /// </summary>
        private const string ZollSdk = "RescueNet Code Review SDK API";
        /// <summary>
        /// The error code expected from Physio case reads. The constant is above int.MaxValue, so
        /// unchecked is needed to store it in an int, the type of COMException.ErrorCode it is
        /// compared with.
        /// </summary>
        private const int ClassNotLicensed = unchecked((int)0x80040112);

        /// <summary>A parsed ZOLL event, vital and sample, as the SDK parser would hand them on.</summary>
        private class ZollEvent : IEventShock, IEventPowerOn, IEventLead
        {
            /// <summary>
            /// Type decides which of the other properties matter: PowerUpType for PowerOn, Lead for
            /// Lead, and Count and Joules for Shock. The expected comments show them as "Start-up
            /// Type: Normal" and "Count: 1, Energy Setting: 200".
            /// </summary>
            public EventType Type { get; set; }
            public int Second { get; set; }
            public int Count { get; set; }
            public int Joules { get; set; }
            public string PowerUpType { get; set; }
            public string Lead { get; set; }
        }

        private class ZollVital : IVital
        {
            /// <summary>
            /// Seconds after power-on. Vitals that share one Second are read together; the 125 s
            /// NIBP values give one Blood Pressure row.
            /// </summary>
            public int Second { get; set; }
            public VitalType Type { get; set; }
            public double Value { get; set; }
            public string Unit { get; set; }
        }

        private class ZollSample : IDataSample
        {
            /// <summary>
            /// One ECG sample. The case test fills results.Ecg with these, made from Wave(2000).
            /// </summary>
            public int Value { get; set; }
        }

        /// <summary>
        /// Builds an export with a ZOLL root holding a Cases array of one case. With waveforms
        /// false the ECG wave and the 12-lead list are left out. That gives the empty case, which
        /// yields no events and no reports.
        /// </summary>
        private static JObject ZollCase(string id, JArray events, bool waveforms = true)
        {
            var c = new JObject
            {
                ["Model"] = "X Series", ["SerialNumber"] = "AR09K001", ["Identifier"] = id, ["Date"] = "2024-05-01", ["Time"] = "10:00:00",
                ["LastName"] = "Doe", ["FirstName"] = "Jane", ["SampleRate"] = 10, ["Events"] = events
            };
            if (waveforms)
            {
                c["Waveforms"] = new JObject { ["Ecg"] = Wave(2000) };
                c["TwelveLeads"] = new JArray(new JObject { ["Second"] = 100, ["Leads"] = Leads() });
            }
            return new JObject { ["ZOLL"] = new JObject { ["Cases"] = new JArray(c) } };
        }

        /// <summary>
        /// Order matters. The SDK must look installed, and the settings must name USB and the
        /// drive, before AddZollSupport runs. The missing-software test shows that either gap makes
        /// it throw.
        /// </summary>
        private static MonitorImport Zoll(string drive, System.Data.DataSet options)
        {
            Installed(ZollSdk, "6.44.375");
            Config("ZollTransmitMethod", "USB", "ZollDrive", drive);
            // Every import in this file is built with 24 as its hours argument.
            var import = new MonitorImport(MonitorImport.MonitorType.ZOLL, options, ConfigFile, 24);
            import.AddZollSupport();
            return import;
        }

        [Fact]
        public void Zoll_usb_scan_stops_at_the_refused_licence()
        {
            string drive = Folder("zollDrive");
            Write(Path.Combine(drive, "export.json"), ZollCase("CASE-0001", new JArray(new JObject { ["Type"] = "PowerOn", ["Second"] = 0 })));
            var import = Zoll(drive, Options());
            var seen = new Recorder(import);
            import.listenForImport(42);

            // The scan reads the export and raises its progress events before it reaches the
            // licensed parser. So exactly these four events, in this order, are recorded before
            // the throw.
            Assert.Throws<LicenseException>(() => import.getCases());
            Assert.Equal(new[] { "processingCase", "downloadingCaseComplete", "processingCaseProgress 100", "processingCaseComplete" }, seen.Seen);
        }

        [Fact]
        public void Zoll_case_behind_the_licence_gives_events_vitals_reports_and_binary()
        {
            // Shock (17) preselected, Lead (3) hidden, BP preselected, trend vitals every 60 s; strips for shocks.
            var import = Zoll(Folder("zollDrive"), Options("SERVICE_MDT_ZOLL_EVENTS:EVENT_ID=17,EVENT_VALUE=1", "SERVICE_MDT_ZOLL_EVENTS:EVENT_ID=3,EVENT_VALUE=3",
                "SERVICE_MDT_ZOLL_EVENTS:EVENT_ID=-1,EVENT_VALUE=1,VS_IMPORT_INTERVAL=60", "SERVICE_MDT_ZOLL_REPORTS:EVENT_ID=17,EVENT_VALUE=1"));
            // The case file goes under ProgramData's tmpEKG. importComplete is expected to delete
            // it, as the assertion below checks.
            string file = Path.Combine(Folder("C:", "ProgramData", "MedicRecords", "tmpEKG"), "CASE-0001.zol");
            Write(file, ZollCase("CASE-0001", new JArray(new JObject { ["Type"] = "Shock", ["Second"] = 95 })));
            DateTime powerOn = new DateTime(2024, 5, 1, 10, 0, 0);
            // results is set by hand to a new ParseResults, and Init gives it the lists the next
            // lines fill. This is how getEvents, getReports and getBinary run even though the
            // licensed parser refuses to be built.
            var c = new ZollEKGCase(powerOn, file, "X Series", "CASE-0001", "CASE-0001", "CASE-0001", "Doe", "Jane", "AR09K001") { results = new ParseResults().Init() };
            c.results.Ecg.AddRange(Wave(2000).Select(v => (IDataSample)new ZollSample { Value = (int)v }));
            c.results.Events.AddRange(new IEvent[] { new ZollEvent { Type = EventType.PowerOn, PowerUpType = "Normal" },
                new ZollEvent { Type = EventType.Lead, Second = 5, Lead = "II" }, new ZollEvent { Type = EventType.Shock, Second = 95, Joules = 200, Count = 1 } });
            // With 60 s trend vitals, the 60 s pair gives one row (HR 88, SpO2 97). HR 90 at 90 s
            // falls between marks and is dropped, and 120 s gives the next row. The three NIBP
            // values at 125 s form their own row, and the temperature at 130 s gives none.
            c.results.Vitals.AddRange(new[] { V(60, VitalType.HeartRate, 88), V(60, VitalType.Spo2, 97), V(90, VitalType.HeartRate, 92), V(120, VitalType.HeartRate, 90),
                V(125, VitalType.NibpSystolic, 128), V(125, VitalType.NibpDiastolic, 82), V(125, VitalType.NibpMean, 97), V(130, VitalType.Temperature, 37.2, "C") });

            List<EKGEvent> events = import.getEvents(c);
            // Each entry is seconds after power-on, comment and selected. Lead is missing because
            // its option 3 hides it. Shock and Blood Pressure are selected by their option 1, and
            // the power-on and trend rows are not.
            Assert.Equal(new[] { "0:Power On - Start-up Type: Normal - Power On:False", "60:Vital Signs:False", "95:Shock Delivered - Count: 1, Energy Setting: 200 - Shock:True",
                "120:Vital Signs:False", "125:Blood Pressure:True" },
                events.Select(e => (e.dt - c.PowerOnTime).TotalSeconds + ":" + e.comment + ":" + e.selected));
            EKGEvent first = events[1], bp = events[4];
            // first is the 60 s trend row. No blood pressure was read then, so bps stays null.
            Assert.Equal(new[] { "88", "97", null }, new[] { first.hr, first.sao2, first.bps });
            // vs_bp_source is 3155 for a cuff reading, here and in the Physio and Philips tests
            // alike.
            Assert.Equal(new[] { "128", "82", "97", "3155" }, new[] { bp.bps, bp.bpd, bp.bpm, bp.vs_bp_source });

            List<EKGReport> reports = import.getReports(c);
            // The shock strip is named from its wall time: 10:00:00 plus 95 s gives 10-01-35,
            // followed by its number 1. The 12-lead strip comes from the case's TwelveLeads entry
            // at second 100.
            Assert.Equal(new[] { "Event Strip Shock 10-01-35 1", "12 Lead EKG Strip 1" }, reports.Select(r => r.DisplayName));
            Assert.All(reports, r => Assert.True(r.Image.Width > 0 && r.Selected));

            EKGBinary binary = import.getBinary(c);
            Assert.Equal("CASE-0001.zol.zip", binary.FileName);
            // "PK" is the zip signature, so the binary is the case file zipped under the .zol.zip
            // name.
            Assert.Equal("PK", Encoding.ASCII.GetString(binary.Contents, 0, 2));
            // The zip ends with its 22-byte end record: nothing follows it.
            Assert.Equal("PK\u0005\u0006", Encoding.ASCII.GetString(binary.Contents, binary.Contents.Length - 22, 4));

            import.importComplete(c);
            Assert.False(File.Exists(c.FileName));

            // An empty case gives no rows.
            Write(file, ZollCase("CASE-EMPTY", new JArray(), false));
            var empty = new ZollEKGCase(powerOn, file, "X Series", "CASE-EMPTY", "CASE-EMPTY", "CASE-EMPTY", "Doe", "Jane", "AR09K001") { results = new ParseResults().Init() };
            Assert.Empty(import.getEvents(empty));
            Assert.Empty(import.getReports(empty));
        }

        private static IVital V(int second, VitalType type, double value, string unit = null)
        {
            return new ZollVital { Second = second, Type = type, Value = value, Unit = unit };
        }

        /// <summary>
        /// Each event sits type minutes after power-on, so event 1 is at +1 min. Its vitals mix the
        /// cuff values with an invasive IP1 systolic and an SpMet value, and the behind-the-licence
        /// test checks which of them are kept.
        /// </summary>
        private static JObject PhysioCase(string prid, DateTime powerOn)
        {
            Func<int, string, JArray, JObject> evt = (type, text, vitals) => new JObject
            {
                ["EventType"] = type, ["Time"] = powerOn.AddMinutes(type), ["Description"] = text, ["Vitals"] = vitals
            };
            // JToken.FromObject lets the same lambda take the int values used here or any other
            // JSON-able value.
            Func<string, object, string, JObject> vital = (type, value, channel) => new JObject { ["Type"] = type, ["Value"] = JToken.FromObject(value), ["Channel"] = channel };
            return new JObject
            {
                ["CaseId"] = "LP15-0001", ["DeviceType"] = "LIFEPAK 15", ["PatientFirstName"] = "John", ["PatientLastName"] = "Roe",
                ["PatientRecordID"] = prid, ["DevicePowerOnDateTime"] = powerOn,
                ["Events"] = new JArray(
                    evt(1, "Vital signs", new JArray(vital("Value_Vitals_HeartRate", 80, null), vital("Value_Vitals_NIBP_Systolic", 130, null),
                        vital("Value_Vitals_NIBP_Diastolic", 85, null), vital("Value_Vitals_IP1_Systolic", 140, "IPChannel_IP1"),
                        vital("Value_Vitals_SPO2_PulseRate", 79, null), vital("Value_Vitals_SPMET_BaseValue", 25, null))),
                    evt(2, "Shock 1 200J", new JArray()),
                    evt(3, "Pacing started", new JArray())),
                ["Reports"] = new JArray(
                    new JObject { ["ReportType"] = 6, ["Description"] = "12-Lead 1", ["Lines"] = new JArray("HR 80"), ["Waveform"] = Wave(300) },
                    new JObject { ["ReportType"] = 12, ["Description"] = "CODE SUMMARY", ["Lines"] = new JArray("Shocks 1") })
            };
        }

        /// <summary>
        /// The Demo database folder under ProgramData is made before the import is built. The later
        /// Physio tests put case files there and read them back through a CaseConnection.
        /// </summary>
        private static MonitorImport Physio(params string[] options)
        {
            Installed("CODE-STAT 9.0 Data Management System");
            Config();
            Folder("ProgramData", "Physio-Control", "Databases", "Demo");
            var import = new MonitorImport(MonitorImport.MonitorType.QONTROLPHYSIO, Options(options), ConfigFile, 24);
            import.AddPhysioMonitorSupport();
            return import;
        }

        [Fact]
        public void Physio_case_arriving_in_the_import_queue_is_announced_and_reading_it_stops_at_the_refused_licence()
        {
            var import = Physio();
            var seen = new Recorder(import);
            import.listenForImport(42);

            DateTime powerOn = DateTime.Today.AddHours(-3);
            string received = Path.Combine(Folder("received"), "PR-100.json");
            Write(received, PhysioCase("PR-100", powerOn));
            // The case is written in another folder and then moved in, so the import queue sees a
            // complete file at once rather than one being written.
            File.Move(received, Path.Combine(Folder("ProgramData", "Physio-Control", "DevComm Rcv", "Import"), "PR-100.json"));
            // The import raises needToSelectCase from its own thread, so the test waits up to 20 s
            // for it.
            Assert.True(seen.NeedToSelect.Wait(TimeSpan.FromSeconds(20)));
            Assert.Equal(new[] { "downloadingCaseProgress 100", "downloadingCaseComplete", "processingCase", "processingCaseProgress 100", "processingCaseComplete", "needToSelectCase" },
                seen.Seen.Take(6));

            // The case connector is a licensed object: the listing logs the refusal and lists nothing, a case read fails with it,
            // and the clean-up leaves the case in the database.
            Assert.Empty(import.getCases());
            var c = new PhysioEKGCase(powerOn, null, "LIFEPAK 15", "LP15-0001", "PR-100", null, "Roe", "John", null);
            // The licence refusal comes back as a COM error whose code is compared, not only as
            // the exception type.
            Assert.Equal(ClassNotLicensed, Assert.Throws<COMException>(() => import.getEvents(c)).ErrorCode);
            Assert.Equal(ClassNotLicensed, Assert.Throws<COMException>(() => import.getBinary(c)).ErrorCode);
            import.importComplete(c);

            // Two more cases within the 200 ms import timer, then twenty pairs of cases dropped together. The barrier holds each case at
            // its "processing" event, before PhysioEKG replaces the import timer, up to 100 ms for its pair's other case: two imports raised
            // at once would replace the timer together and leave one running; raised one at a time, as the queue raises them, each waits
            // alone. Processing completes, and no timer goes on after the listening stops.
            string importFolder = Folder("ProgramData", "Physio-Control", "DevComm Rcv", "Import");
            foreach (string prid in new[] { "PR-101", "PR-102" })
            {
                Write(received = Path.Combine(Folder("received"), prid + ".json"), PhysioCase(prid, powerOn));
                File.Move(received, Path.Combine(importFolder, prid + ".json"));
                // Waiting until the file has left the queue folder makes the import take these two
                // cases one at a time.
                Assert.True(SpinWait.SpinUntil(() => !File.Exists(Path.Combine(importFolder, prid + ".json")), 5000));
            }
            var together = new Barrier(2);
            import.processingCase += () => together.SignalAndWait(100);
            foreach (string[] pair in Enumerable.Range(0, 20).Select(i => new[] { "PR-2" + i + "A", "PR-2" + i + "B" }))
            {
                foreach (string prid in pair)
                    Write(Path.Combine(Folder("received"), prid + ".json"), PhysioCase(prid, powerOn));
                foreach (string prid in pair)
                    File.Move(Path.Combine(Folder("received"), prid + ".json"), Path.Combine(importFolder, prid + ".json"));
                Assert.True(SpinWait.SpinUntil(() => pair.All(prid => !File.Exists(Path.Combine(importFolder, prid + ".json"))), 5000));
            }
            import.stopListeningForImport();
            // seen.Seen is read under its lock because events may still be recorded from the
            // import's threads while it is counted.
            Func<int> completed = () => { lock (seen.Seen) return seen.Seen.Count(s => s == "processingCaseComplete"); };
            // Two counts taken 500 ms apart must match. A timer still running after
            // stopListeningForImport would add processingCaseComplete events between them.
            Thread.Sleep(500);
            int count = completed();
            Thread.Sleep(500);
            Assert.Equal(count, completed());
            Assert.True(File.Exists(Path.Combine(ProgramData, "Physio-Control", "Databases", "Demo", "PR-100.json")));
        }

        [Fact]
        public void Physio_case_behind_the_licence_gives_events_and_reports()
        {
            // Event type 3 is not imported, type 2 comes unselected; summary reports (12) come unselected.
            var import = Physio("SERVICE_MDT_EKGIMPORT_EVENTS:EVENT_TYPE=3,IMPORT_OPTION=0", "SERVICE_MDT_EKGIMPORT_EVENTS:EVENT_TYPE=2,IMPORT_OPTION=2",
                "SERVICE_MDT_EKGIMPORT_REPORTS:REPORT_TYPE=12,IMPORT_OPTION=2");
            DateTime powerOn = DateTime.Today.AddHours(-3);
            Write(Path.Combine(ProgramData, "Physio-Control", "Databases", "Demo", "PR-200.json"), PhysioCase("PR-200", powerOn));
            // The test logs in to the case database itself and hands the case its Events and
            // DeviceReports. That is the read the refused licence blocks inside the import.
            var connection = new CASECONNECTORLib.CaseConnection();
            connection.Login(PhysioEKG.PhysioDbName, "physio", null);
            Assert.True(connection.FindCase("PR-200"));
            var c = new PhysioEKGCase(powerOn, null, "LIFEPAK 15", "LP15-0001", "PR-200", null, "Roe", "John", null) { Events = connection.Events, Reports = connection.DeviceReports };

            List<EKGEvent> events = import.getEvents(c);
            // Event type 3 (option 0) is dropped and type 2 (option 2) is listed unselected. Type
            // 1 has no option and comes selected.
            Assert.Equal(new[] { "Vital signs:True", "Shock 1 200J:False" }, events.Select(e => e.comment + ":" + e.selected));
            // spmet 2.5 is the SPMET value 25 divided by ten. The IP1 systolic of 140 does not
            // replace the cuff's 130.
            Assert.Equal(new[] { "80", "130", "85", "3155", "2.5" }, new[] { events[0].hr, events[0].bps, events[0].bpd, events[0].vs_bp_source, events[0].spmet });

            List<EKGReport> reports = import.getReports(c);
            // The 12-lead report (type 6) has no option and comes selected. CODE SUMMARY (type 12)
            // is unselected by its option 2.
            Assert.Equal(new[] { "12-Lead 1:True", "CODE SUMMARY:False" }, reports.Select(r => r.DisplayName + ":" + r.Selected));
            Assert.All(reports, r => Assert.True(r.Image.Height > 0));
            import.stopListeningForImport();
        }

        /// <summary>
        /// Epoch 11:00 is the base that each event's and trend row's Second is added to, as the
        /// expected wall times show.
        /// </summary>
        private static JObject PhilipsCase(string id, JArray events, JArray trend)
        {
            return new JObject
            {
                ["HeartStart"] = new JObject
                {
                    ["IncidentCaseId"] = id, ["InternalId"] = "17", ["Model"] = "HeartStart MRx", ["Epoch"] = new DateTime(2024, 5, 1, 11, 0, 0),
                    ["LastName"] = "Poe", ["FirstName"] = "Ann", ["SampleRate"] = 10, ["Ecg"] = Wave(900), ["Events"] = events, ["Trend"] = trend,
                    ["TempUnit"] = "TempCelsius", ["TwelveLeads"] = new JArray(new JObject { ["Second"] = 45, ["Leads"] = Leads() })
                }
            };
        }

        [Fact]
        public void Philips_is_refused_in_a_64_bit_process_and_its_card_import_gives_events_vitals_and_reports()
        {
            // The refusal checked next is the 64-bit one, so the test only means something in a
            // 64-bit process.
            Assert.True(Environment.Is64BitProcess);
            string card = Folder("philipsCard");
            Config("PhilipsImportDirectory", card);
            var import = new MonitorImport(MonitorImport.MonitorType.PHILLIPS, Options(), ConfigFile, 24);
            // AddPhillipsSupport refuses the 64-bit process. The rest of the test builds
            // PhilipsEKG directly, on the card folder.
            Assert.Contains("64-bit", Assert.Throws<MonitorConfgiurationException>(() => import.AddPhillipsSupport()).Message);

            // The interface the import would use, with the card folder as its work folder.
            Write(Path.Combine(card, "a.json"), PhilipsCase("MRX-0001", new JArray(
                new JObject { ["Kind"] = "Vital", ["Second"] = 10, ["Type"] = "EcgNumericEvent", ["Value"] = 81 },
                new JObject { ["Kind"] = "BP", ["Second"] = 20, ["Source"] = "None", ["Systolic"] = 118, ["Diastolic"] = 76, ["Mean"] = 90 },
                new JObject { ["Kind"] = "Shock", ["Second"] = 30, ["Label"] = 35 },
                new JObject { ["Kind"] = "Mark", ["Second"] = 40, ["Label"] = 33 },
                new JObject { ["Kind"] = "Alarm", ["Second"] = 50, ["Label"] = 9 }), new JArray()));
            Write(Path.Combine(card, "b.json"), PhilipsCase("MRX-0002", new JArray(), new JArray(
                new JObject { ["Second"] = 0, ["Hr"] = 90, ["Pulse"] = 88, ["SpO2"] = 95, ["Status"] = new JObject { ["SpO2"] = "Doubtful" } },
                new JObject { ["Second"] = 60, ["Pulse"] = 87, ["Temp"] = 37.1 })));
            // Label 35 (the shock) is selected both as an event and as a report, and label 9 (the
            // alarm) is not imported. Label 33 (the mark) has no option and comes unselected.
            Iekg philips = new PhilipsEKG(ConfigFile, Options("SERVICE_EKG_CONFIG_OPTIONS:CONFIG_TABLE=TB_EKG_EVENTS,CONFIG_ID=35,OPTION_ID=1",
                "SERVICE_EKG_CONFIG_OPTIONS:CONFIG_TABLE=TB_EKG_EVENTS,CONFIG_ID=9,OPTION_ID=0", "SERVICE_EKG_CONFIG_OPTIONS:CONFIG_TABLE=TB_EKG_REPORTS,CONFIG_ID=35,OPTION_ID=1"), card);
            philips.init();

            List<EKGCase> cases = philips.getCases();
            Assert.Equal(new[] { "MRX-0001 Poe Ann HeartStart MRx", "MRX-0002 Poe Ann HeartStart MRx" }, cases.Select(c => c.CaseID + " " + c.LastName + " " + c.FirstName + " " + c.DeviceType));

            List<EKGEvent> events = philips.getEvents(cases[0]);
            // The heart rate at 10 s and the blood pressure at 20 s come out as one row at
            // 11:00:10. The shock at 30 s and the mark at 40 s each give a row of their own with
            // no vitals.
            Assert.Equal(new[] { "11:00:10 81 118/76/90 3155 :True", "11:00:30  //  Shock ‘n’ delivered:True", "11:00:40  //  Mark:False" },
                events.Select(e => e.dt.ToString("HH:mm:ss") + " " + e.hr + " " + e.bps + "/" + e.bpd + "/" + e.bpm + " " + e.vs_bp_source + " " + e.comment + ":" + e.selected));
            // The first trend row takes Hr 90 over Pulse 88, and its doubtful SpO2 shows as "95
            // ?". The second row has no Hr, so Pulse 87 becomes its heart rate. TempCelsius gives
            // C on both rows.
            Assert.Equal(new[] { "11:00:00 90 95 ?  C", "11:01:00 87  37.1 C" },
                philips.getEvents(cases[1]).Select(e => e.dt.ToString("HH:mm:ss") + " " + e.hr + " " + e.sao2 + " " + e.temp + " " + e.tempDegree));

            List<EKGReport> reports = philips.getReports(cases[0]);
            // The shock report is named for its label text and its wall time, 11:00:30. The alarm
            // gives no report, and the 12-lead is numbered 1.
            Assert.Equal(new[] { "Shock ‘n’ delivered 11:00:30", "12 Lead EKG 1" }, reports.Select(r => r.DisplayName));
            Assert.All(reports, r => Assert.True(r.Image.Width > 0));

            EKGBinary binary = philips.getBinary(cases[0]);
            Assert.Equal("Philips Import File.hic", binary.FileName);
            Assert.StartsWith("{\"HeartStart\"", Encoding.UTF8.GetString(binary.Contents));
            // The binary is the card file's bytes unchanged, under a fixed file name.
            Assert.Equal(File.ReadAllBytes(Path.Combine(card, "a.json")), binary.Contents);
            philips.importComplete(cases[0]);
        }

        [Fact]
        public void Philips_multi_vital_reading_keeps_each_of_its_measurements()
        {
            string card = Folder("philipsMultiVital");
            Write(Path.Combine(card, "c.json"), PhilipsCase("MRX-0003", new JArray(
                new JObject { ["Kind"] = "MultiVital", ["Second"] = 10, ["Measurements"] = new JArray(
                    new JObject { ["Type"] = "Hr", ["Value"] = 84 }, new JObject { ["Type"] = "Rr", ["Value"] = 16 }, new JObject { ["Type"] = "Spo2", ["Value"] = 97 }) }),
                new JArray()));
            Iekg philips = new PhilipsEKG(ConfigFile, Options(), card);
            philips.init();

            EKGCase c = philips.getCases().Single();
            // The three measurements of one reading fill hr, resp and sao2 of a single row.
            Assert.Equal(new[] { "11:00:10 84 16 97" }, philips.getEvents(c).Select(e => e.dt.ToString("HH:mm:ss") + " " + e.hr + " " + e.resp + " " + e.sao2));
            philips.importComplete(c);
        }

        [Fact]
        public void Philips_12_leads_that_rendered_are_reported_when_the_last_one_does_not()
        {
            string card = Folder("philipsTwelveLeads");
            JObject file = PhilipsCase("MRX-0004", new JArray(), new JArray());
            // The second 12-lead holds no lead, so it cannot be drawn.
            file["HeartStart"]["TwelveLeads"] = new JArray(new JObject { ["Second"] = 45, ["Leads"] = Leads() }, new JObject { ["Second"] = 90 });
            Write(Path.Combine(card, "d.json"), file);
            Iekg philips = new PhilipsEKG(ConfigFile, Options(), card);
            philips.init();

            EKGCase c = philips.getCases().Single();
            List<EKGReport> reports = philips.getReports(c);
            // Only the first 12-lead is reported. The one that cannot be drawn is dropped, and the
            // whole list does not fail because of it.
            Assert.Equal(new[] { "12 Lead EKG 1" }, reports.Select(r => r.DisplayName));
            Assert.True(reports[0].Image.Width > 0);
            philips.importComplete(c);
        }

        [Fact]
        public void Cloud_cases_of_the_monitor_serial_come_from_the_server()
        {
            using (var server = new EmsServer.EmsServerHost())
            {
                // The server's seeded case 70 of monitor AR12345, powered on today at 10:05.
                string baseUrl = server.Start(EmsServer.EmsServerHost.GetFreePort(), Folder("server"));
                Installed(ZollSdk, "6.44.375");
                Config("ZollTransmitMethod", "USB", "BaseSynchronizationUrl", baseUrl, "SerialNumber", "AR12345", "ServiceID", "1");
                var import = new MonitorImport(MonitorImport.MonitorType.ZOLL, Options(), ConfigFile, 24);
                import.AddZollSupport();
                import.CloudMonitorSerialNumber = "AR12345";
                import.EncodedString = Convert.ToBase64String(Encoding.UTF8.GetBytes("medic:wrong"));
                // A wrong password gives an empty case list, not an exception.
                Assert.Empty(import.getCases());
                import.EncodedString = Convert.ToBase64String(Encoding.UTF8.GetBytes("medic:" + server.EncryptPassword("medic1")));

                EKGCase c = import.getCases().Single();
                DateTime powerOn = DateTime.Today.AddHours(10).AddMinutes(5);
                // The cloud case comes with the server's case number as CaseID, ZOLL as device
                // type and an empty PRID.
                Assert.Equal(new object[] { "70", "ZOLL", "Smith", "Ann", powerOn, "AR12345", "" }, new object[] { c.CaseID, c.DeviceType, c.LastName, c.FirstName, c.PowerOnTime, c.MonitorId, c.PRID });
                // The vital row is selected and marked 2. The 12-lead row has HR only, is
                // unselected and is marked 0; it also gives the one report below.
                Assert.Equal(new[] { "10:06 Vital Signs 88 142/90 36 True 2", "10:11 12-Lead 92 /  False 0" },
                    import.getEvents(c).Select(e => e.dt.ToString("HH:mm") + " " + e.comment + " " + e.hr + " " + e.bps + "/" + e.bpd + " " + e.etco2 + " " + e.selected + " " + e.isEKGImport));
                EKGReport r = import.getReports(c).Single();
                Assert.Equal(new object[] { "12-Lead 10:11", "70-12lead.png", 2L, 1 }, new object[] { r.DisplayName, r.FileName, r.Id, r.Image.Width });
                // A cloud case has no binary.
                Assert.Null(import.getBinary(c));
            }
        }

        [Fact]
        public void Missing_vendor_software_or_device_is_reported()
        {
            Config("ZollTransmitMethod", "USB");
            Installed(null);
            var zoll = Assert.Throws<MonitorMissingSoftwareException>(() => new MonitorImport(MonitorImport.MonitorType.ZOLL, Options(), ConfigFile, 24).AddZollSupport());
            // With no SDK installed, the error names the missing ZOLL.CodeData.SDK.
            Assert.Contains("ZOLL.CodeData.SDK", (string)zoll.ErrorMessage);
            // An older SDK version is refused like a missing one.
            Installed(ZollSdk, "6.40.100");
            Assert.Throws<MonitorMissingSoftwareException>(() => new MonitorImport(MonitorImport.MonitorType.ZOLL, Options(), ConfigFile, 24).AddZollSupport());
            var physio = Assert.Throws<MonitorMissingSoftwareException>(() => new MonitorImport(MonitorImport.MonitorType.QONTROLPHYSIO, Options(), ConfigFile, 24).AddPhysioMonitorSupport());
            // The Physio error carries the viewer installer's URL for the user to fetch.
            Assert.Equal("http://downloads.example/windows/PCO_Viewer_Installer.exe", physio.URL);

            // Installed, but not configured for a transfer method.
            Installed(ZollSdk, "6.44.375");
            Config();
            // With the SDK installed but no ZollTransmitMethod set, the failure is a configuration
            // error, not a missing-software one.
            Assert.Throws<MonitorConfgiurationException>(() => new MonitorImport(MonitorImport.MonitorType.ZOLL, Options(), ConfigFile, 24).AddZollSupport());

            // Configured for Web, a method the ZOLL import takes but has no transfer for: no cases.
            Config("ZollTransmitMethod", "Web");
            var web = new MonitorImport(MonitorImport.MonitorType.ZOLL, Options(), ConfigFile, 24);
            web.AddZollSupport();
            Assert.Empty(web.getCases());
        }
    }
}
