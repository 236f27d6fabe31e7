using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;
using Xunit;
using static lorvaNix.Tests.Machine;

namespace lorvaNix.Tests
{
    /// <summary>
    /// Each import as 006's EKGMonitorImport drives it: MonitorImport(type, options, config, hours), Add...Support,
    /// listenForImport, then getCases / getEvents / getReports / getBinary / importComplete, on case files written here.
    /// </summary>
    public class ImportTests
    {
        private const string ZollSdk = "RescueNet Code Review SDK API";

        private static JObject ZollCase(string id, JArray events, JArray vitals, bool waveforms = true)
        {
            var c = new JObject
            {
                ["Model"] = "X Series", ["SerialNumber"] = "AR09K001", ["Identifier"] = id, ["Date"] = "2024-05-01", ["Time"] = "10:00:00",
                ["LastName"] = "Doe", ["FirstName"] = "Jane", ["SampleRate"] = 10, ["Events"] = events, ["Vitals"] = vitals
            };
            if (waveforms)
            {
                c["Waveforms"] = new JObject { ["Ecg"] = Wave(2000) };
                c["TwelveLeads"] = new JArray(new JObject { ["Second"] = 100, ["Leads"] = Leads() });
            }
            return new JObject { ["ZOLL"] = new JObject { ["Cases"] = new JArray(c) } };
        }

        private static JObject Vital(int second, string type, double value, string unit = null)
        {
            return new JObject { ["Second"] = second, ["Type"] = type, ["Value"] = value, ["Unit"] = unit };
        }

        private static MonitorImport Zoll(string drive, System.Data.DataSet options)
        {
            Installed(ZollSdk, "6.44.375");
            Config("ZollTransmitMethod", "USB", "ZollDrive", drive);
            var import = new MonitorImport(MonitorImport.MonitorType.ZOLL, options, ConfigFile, 24);
            import.AddZollSupport();
            return import;
        }

        [Fact]
        public void Zoll_usb_import_gives_case_events_vitals_reports_and_binary()
        {
            string drive = Folder("zollDrive");
            Write(Path.Combine(drive, "export.json"), ZollCase("CASE-0001",
                new JArray(
                    new JObject { ["Type"] = "PowerOn", ["Second"] = 0, ["PowerUpType"] = "Normal" },
                    new JObject { ["Type"] = "Lead", ["Second"] = 5, ["Lead"] = "II" },
                    new JObject { ["Type"] = "Shock", ["Second"] = 95, ["Joules"] = 200, ["Count"] = 1 }),
                new JArray(Vital(60, "HeartRate", 88), Vital(60, "Spo2", 97), Vital(90, "HeartRate", 92), Vital(120, "HeartRate", 90),
                    Vital(125, "NibpSystolic", 128), Vital(125, "NibpDiastolic", 82), Vital(125, "NibpMean", 97), Vital(130, "Temperature", 37.2, "C"))));
            // Shock (17) preselected, Lead (3) hidden, BP preselected, trend vitals every 60 s; strips for shocks.
            var import = Zoll(drive, Options("SERVICE_MDT_ZOLL_EVENTS:EVENT_ID=17,EVENT_VALUE=1", "SERVICE_MDT_ZOLL_EVENTS:EVENT_ID=3,EVENT_VALUE=3",
                "SERVICE_MDT_ZOLL_EVENTS:EVENT_ID=-1,EVENT_VALUE=1,VS_IMPORT_INTERVAL=60", "SERVICE_MDT_ZOLL_REPORTS:EVENT_ID=17,EVENT_VALUE=1"));
            var seen = new Recorder(import);
            import.listenForImport(42);

            EKGCase c = import.getCases().Single();
            Assert.Equal(new object[] { "X Series", "CASE-0001", "Doe", "Jane", new DateTime(2024, 5, 1, 10, 0, 0) },
                new object[] { c.DeviceType, c.CaseID, c.LastName, c.FirstName, c.PowerOnTime });
            Assert.Equal(new[] { "processingCase", "downloadingCaseComplete", "processingCaseProgress 100", "processingCaseComplete" }, seen.Seen);

            List<EKGEvent> events = import.getEvents(c);
            Assert.Equal(new[] { "0:Power On - Start-up Type: Normal - Power On:False", "60:Vital Signs:False", "95:Shock Delivered - Count: 1, Energy Setting: 200 - Shock:True",
                "120:Vital Signs:False", "125:Blood Pressure:True" },
                events.Select(e => (e.dt - c.PowerOnTime).TotalSeconds + ":" + e.comment + ":" + e.selected));
            EKGEvent first = events[1], bp = events[4];
            Assert.Equal(new[] { "88", "97", null }, new[] { first.hr, first.sao2, first.bps });
            Assert.Equal(new[] { "128", "82", "97", "3155" }, new[] { bp.bps, bp.bpd, bp.bpm, bp.vs_bp_source });

            List<EKGReport> reports = import.getReports(c);
            Assert.Equal(new[] { "Event Strip Shock 10-01-35 1", "12 Lead EKG Strip 1" }, reports.Select(r => r.DisplayName));
            Assert.All(reports, r => Assert.True(r.Image.Width > 0 && r.Selected));

            EKGBinary binary = import.getBinary(c);
            Assert.Equal("CASE-0001.zol.zip", binary.FileName);
            Assert.Equal("PK", Encoding.ASCII.GetString(binary.Contents, 0, 2));

            import.importComplete(c);
            Assert.False(File.Exists(c.FileName));
        }

        [Fact]
        public void Zoll_empty_case_gives_no_events_or_reports_and_an_unreadable_file_fails_the_scan()
        {
            string drive = Folder("zollEmpty");
            Write(Path.Combine(drive, "export.json"), ZollCase("CASE-EMPTY", new JArray(), new JArray(), false));
            var import = Zoll(drive, Options());
            EKGCase c = import.getCases().Single();
            Assert.Empty(import.getEvents(c));
            Assert.Empty(import.getReports(c));

            File.WriteAllText(Path.Combine(drive, "export.json"), "{\"ZOLL\": {\"Cases\": []}}");
            Assert.ThrowsAny<Exception>(() => Zoll(drive, Options()).getCases());
        }

        private static JObject PhysioCase(string prid, DateTime powerOn)
        {
            Func<int, string, JArray, JObject> evt = (type, text, vitals) => new JObject
            {
                ["EventType"] = type, ["Time"] = powerOn.AddMinutes(type), ["Description"] = text, ["Vitals"] = vitals
            };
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

        [Fact]
        public void Physio_case_arriving_in_the_import_queue_is_announced_and_imported()
        {
            Installed("CODE-STAT 9.0 Data Management System");
            Config();
            Folder("ProgramData", "Physio-Control", "Databases", "Demo");
            // Event type 3 is not imported, type 2 comes unselected; summary reports (12) come unselected.
            var import = new MonitorImport(MonitorImport.MonitorType.QONTROLPHYSIO, Options("SERVICE_MDT_EKGIMPORT_EVENTS:EVENT_TYPE=3,IMPORT_OPTION=0",
                "SERVICE_MDT_EKGIMPORT_EVENTS:EVENT_TYPE=2,IMPORT_OPTION=2", "SERVICE_MDT_EKGIMPORT_REPORTS:REPORT_TYPE=12,IMPORT_OPTION=2"), ConfigFile, 24);
            import.AddPhysioMonitorSupport();
            var seen = new Recorder(import);
            import.listenForImport(42);

            DateTime powerOn = DateTime.Today.AddHours(-3);
            string received = Path.Combine(Folder("received"), "PR-100.json");
            Write(received, PhysioCase("PR-100", powerOn));
            File.Move(received, Path.Combine(Folder("ProgramData", "Physio-Control", "DevComm Rcv", "Import"), "PR-100.json"));
            Assert.True(seen.NeedToSelect.Wait(TimeSpan.FromSeconds(20)));
            Assert.Equal(new[] { "downloadingCaseProgress 100", "downloadingCaseComplete", "processingCase", "processingCaseProgress 100", "processingCaseComplete", "needToSelectCase" },
                seen.Seen.Take(6));

            EKGCase c = import.getCases().Single();
            Assert.Equal(new object[] { "LIFEPAK 15", "PR-100", "Roe", "John", powerOn }, new object[] { c.DeviceType, c.PatientRecordID, c.LastName, c.FirstName, c.PowerOnTime });

            List<EKGEvent> events = import.getEvents(c);
            Assert.Equal(new[] { "Vital signs:True", "Shock 1 200J:False" }, events.Select(e => e.comment + ":" + e.selected));
            Assert.Equal(new[] { "80", "130", "85", "3155", "2.5" }, new[] { events[0].hr, events[0].bps, events[0].bpd, events[0].vs_bp_source, events[0].spmet });

            List<EKGReport> reports = import.getReports(c);
            Assert.Equal(new[] { "12-Lead 1:True", "CODE SUMMARY:False" }, reports.Select(r => r.DisplayName + ":" + r.Selected));
            Assert.All(reports, r => Assert.True(r.Image.Height > 0));

            EKGBinary binary = import.getBinary(c);
            Assert.Equal("PhysioControlCaseView.pco.zip", binary.FileName);
            Assert.Equal("PK", Encoding.ASCII.GetString(binary.Contents, 0, 2));

            import.importComplete(c);
            import.stopListeningForImport();
            Assert.Empty(import.getCases());
        }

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
            Assert.True(Environment.Is64BitProcess);
            string card = Folder("philipsCard");
            Config("PhilipsImportDirectory", card);
            var import = new MonitorImport(MonitorImport.MonitorType.PHILLIPS, Options(), ConfigFile, 24);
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
            Iekg philips = new PhilipsEKG(ConfigFile, Options("SERVICE_EKG_CONFIG_OPTIONS:CONFIG_TABLE=TB_EKG_EVENTS,CONFIG_ID=35,OPTION_ID=1",
                "SERVICE_EKG_CONFIG_OPTIONS:CONFIG_TABLE=TB_EKG_EVENTS,CONFIG_ID=9,OPTION_ID=0", "SERVICE_EKG_CONFIG_OPTIONS:CONFIG_TABLE=TB_EKG_REPORTS,CONFIG_ID=35,OPTION_ID=1"), card);
            philips.init();

            List<EKGCase> cases = philips.getCases();
            Assert.Equal(new[] { "MRX-0001 Poe Ann HeartStart MRx", "MRX-0002 Poe Ann HeartStart MRx" }, cases.Select(c => c.CaseID + " " + c.LastName + " " + c.FirstName + " " + c.DeviceType));

            List<EKGEvent> events = philips.getEvents(cases[0]);
            Assert.Equal(new[] { "11:00:10 81 118/76/90 3155 :True", "11:00:30  //  Shock ‘n’ delivered:True", "11:00:40  //  Mark:False" },
                events.Select(e => e.dt.ToString("HH:mm:ss") + " " + e.hr + " " + e.bps + "/" + e.bpd + "/" + e.bpm + " " + e.vs_bp_source + " " + e.comment + ":" + e.selected));
            Assert.Equal(new[] { "11:00:00 90 95 ?  C", "11:01:00 87  37.1 C" },
                philips.getEvents(cases[1]).Select(e => e.dt.ToString("HH:mm:ss") + " " + e.hr + " " + e.sao2 + " " + e.temp + " " + e.tempDegree));

            List<EKGReport> reports = philips.getReports(cases[0]);
            Assert.Equal(new[] { "Shock ‘n’ delivered 11:00:30", "12 Lead EKG 1" }, reports.Select(r => r.DisplayName));
            Assert.All(reports, r => Assert.True(r.Image.Width > 0));

            EKGBinary binary = philips.getBinary(cases[0]);
            Assert.Equal("Philips Import File.hic", binary.FileName);
            Assert.StartsWith("{\"HeartStart\"", Encoding.UTF8.GetString(binary.Contents));
            philips.importComplete(cases[0]);
        }

        [Fact]
        public void Cloud_cases_of_the_monitor_serial_come_from_the_server()
        {
            using (var server = new EmsServer.EmsServerHost())
            {
                string baseUrl = server.Start(EmsServer.EmsServerHost.GetFreePort(), Folder("server"));
                DateTime powerOn = DateTime.Today.AddHours(-2);
                string png;
                using (var bmp = new System.Drawing.Bitmap(4, 4))
                using (var ms = new MemoryStream())
                {
                    bmp.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                    png = Convert.ToBase64String(ms.ToArray());
                }
                server.Store.Execute("INSERT INTO ekg_cases (id, service_id, serial, vendor, power_on, data, events, reports) VALUES (@p0, 1, @p1, 'ZOLL', @p2, @p3, @p4, @p5)",
                    90, "AR09K001", powerOn.ToString("yyyy-MM-ddTHH:mm:ss"),
                    new JObject { ["ID"] = 90, ["PT_NAME"] = "Smith,Ann", ["DEVICE_TYPE"] = "X Series", ["PCPRID"] = "PC-90", ["POWER_ON"] = powerOn, ["MONITOR_SERIAL"] = "AR09K001" }.ToString(),
                    new JArray(new JObject { ["ID"] = 1, ["DT_DEVICE"] = powerOn.AddMinutes(1), ["SELECTED"] = 1, ["EVENT_TYPE"] = "2", ["HR"] = "88", ["BP_S"] = "142", ["BP_D"] = "90", ["ETCO2"] = "36" }).ToString(),
                    new JArray(new JObject { ["DESCRIPTION"] = "12-Lead", ["REPORT_TYPE"] = "6", ["Image"] = new JArray(new JObject { ["FILE_NAME"] = "90.png", ["REF_COL1_VALUE"] = "5", ["BLOB_DATA"] = png }) }).ToString());

                Installed(ZollSdk, "6.44.375");
                Config("ZollTransmitMethod", "USB", "BaseSynchronizationUrl", baseUrl, "SerialNumber", "AR09K001", "ServiceID", "1");
                var import = new MonitorImport(MonitorImport.MonitorType.ZOLL, Options(), ConfigFile, 24);
                import.AddZollSupport();
                import.CloudMonitorSerialNumber = "AR09K001";
                import.EncodedString = Convert.ToBase64String(Encoding.UTF8.GetBytes("medic:wrong"));
                Assert.Empty(import.getCases());
                import.EncodedString = Convert.ToBase64String(Encoding.UTF8.GetBytes("medic:medic1"));

                EKGCase c = import.getCases().Single();
                Assert.Equal(new object[] { "90", "X Series", "Smith", "Ann", powerOn, "AR09K001", "" }, new object[] { c.CaseID, c.DeviceType, c.LastName, c.FirstName, c.PowerOnTime, c.MonitorId, c.PRID });
                EKGEvent e = import.getEvents(c).Single();
                Assert.Equal(new object[] { powerOn.AddMinutes(1), "88", "142", "90", "36", true, 2 }, new object[] { e.dt, e.hr, e.bps, e.bpd, e.etco2, e.selected, e.isEKGImport });
                EKGReport r = import.getReports(c).Single();
                Assert.Equal(new object[] { "12-Lead", "90.png", 5L, 4 }, new object[] { r.DisplayName, r.FileName, r.Id, r.Image.Width });
                Assert.Null(import.getBinary(c));
            }
        }

        [Fact]
        public void Missing_vendor_software_or_device_is_reported()
        {
            Config("ZollTransmitMethod", "USB");
            Installed(null);
            var zoll = Assert.Throws<MonitorMissingSoftwareException>(() => new MonitorImport(MonitorImport.MonitorType.ZOLL, Options(), ConfigFile, 24).AddZollSupport());
            Assert.Contains("ZOLL.CodeData.SDK", (string)zoll.ErrorMessage);
            Installed(ZollSdk, "6.40.100");
            Assert.Throws<MonitorMissingSoftwareException>(() => new MonitorImport(MonitorImport.MonitorType.ZOLL, Options(), ConfigFile, 24).AddZollSupport());
            var physio = Assert.Throws<MonitorMissingSoftwareException>(() => new MonitorImport(MonitorImport.MonitorType.QONTROLPHYSIO, Options(), ConfigFile, 24).AddPhysioMonitorSupport());
            Assert.Equal("http://downloads.example/windows/PCO_Viewer_Installer.exe", physio.URL);

            // Installed, but not configured for a transfer method; or configured with no CODE-STAT database on this machine.
            Installed(ZollSdk, "6.44.375");
            Config();
            Assert.Throws<MonitorConfgiurationException>(() => new MonitorImport(MonitorImport.MonitorType.ZOLL, Options(), ConfigFile, 24).AddZollSupport());
            Installed("CODE-STAT 9.0 Data Management System");
            var noDatabase = new MonitorImport(MonitorImport.MonitorType.QONTROLPHYSIO, Options(), ConfigFile, 24);
            Environment.SetEnvironmentVariable("AllUsersProfile", Folder("emptyProfile"));
            try
            {
                noDatabase.AddPhysioMonitorSupport();
                Assert.Empty(noDatabase.getCases());
            }
            finally
            {
                noDatabase.stopListeningForImport();
                Environment.SetEnvironmentVariable("AllUsersProfile", ProgramData);
            }
        }
    }
}
