/*
 * Gives the lorvaNix import tests a machine of their own in a temporary folder. Machine's static
 * constructor sets the registry and all-users profile environment variables and the working
 * folder, so the first use of any of its members prepares the machine before a test reads
 * anything. Its helpers fill the Uninstall registry hives, write the program's appSettings file,
 * build the EKG import options DataSet from short row strings and write JSON case files with
 * synthetic waveforms. Recorder subscribes to MonitorImport's events and keeps their names in
 * order. Because all of this changes process-wide state, the assembly attribute turns off parallel
 * test runs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace lorvaNix.Tests
{
    /// <summary>
    /// The machine the imports run on, in a temporary folder: the Mono registry (MONO_REGISTRY_PATH), the all-users profile
    /// (AllUsersProfile), the working folder, the program's config file and the EKG options 006 hands in.
    /// </summary>
    internal static class Machine
    {
        /// <summary>
        /// A GUID gives each test run its own root. This initializer runs before the static
        /// constructor body, so Root is already set when that body uses it.
        /// </summary>
        internal static readonly string Root = Path.Combine(Path.GetTempPath(), "lorvaNix.Tests." + Guid.NewGuid().ToString("N"));
        internal static string ProgramData => Path.Combine(Root, "ProgramData");
        internal static string ConfigFile => Path.Combine(Root, "pelsaZo.exe.config");

        static Machine()
        {
            Directory.CreateDirectory(Root);
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Root, "registry"));
            Environment.SetEnvironmentVariable("AllUsersProfile", ProgramData);
            // Relative paths used by the code under test now resolve inside Root.
            Environment.CurrentDirectory = Root;
        }

        internal static string Folder(params string[] parts)
        {
            // Root is put in front of the parts, so Folder("a", "b") creates and returns Root/a/b,
            // along with any missing parent folders.
            string path = Path.Combine(new[] { Root }.Concat(parts).ToArray());
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>Fills both Uninstall hives with one program of this name and version (none when name is null).</summary>
        internal static void Installed(string name, string version = "1.0")
        {
            foreach (string hive in new[] { @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall", @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall" })
            {
                // Each hive is cleared first, and false means no error if it does not exist, so
                // each call replaces whatever an earlier test installed.
                Registry.LocalMachine.DeleteSubKeyTree(hive, false);
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(hive + @"\Other"))
                {
                    key.SetValue("DisplayName", "Some Other Program");
                    key.SetValue("DisplayVersion", "2.0");
                }
                // Only the Wow6432Node hive receives the named program; the other hive holds just
                // the unrelated entry.
                if (name != null && hive.Contains("Wow6432Node"))
                {
                    using (RegistryKey key = Registry.LocalMachine.CreateSubKey(hive + @"\Vendor"))
                    {
                        key.SetValue("DisplayName", name);
                        key.SetValue("DisplayVersion", version);
                    }
                }
            }
        }

        internal static void Config(params string[] keyValues)
        {
            var settings = new XElement("appSettings");
            // Arguments are read in pairs, so Config("A", "1", "B", "2") writes two add elements,
            // A=1 and B=2.
            for (int i = 0; i < keyValues.Length; i += 2)
                settings.Add(new XElement("add", new XAttribute("key", keyValues[i]), new XAttribute("value", keyValues[i + 1])));
            // Save overwrites ConfigFile, so each call replaces every setting written by earlier
            // calls.
            new XDocument(new XElement("configuration", settings)).Save(ConfigFile);
        }

        /// <summary>The EKG import options with the given rows, each "TABLE:COL=value,COL=value".</summary>
        internal static DataSet Options(params string[] rows)
        {
            var ds = new DataSet();
            Table(ds, "SERVICE_EKG_CONFIG_OPTIONS", "CONFIG_TABLE", "CONFIG_ID", "OPTION_ID", "CONFIG_COL");
            Table(ds, "SERVICE_MDT_EKGIMPORT_EVENTS", "EVENT_TYPE", "IMPORT_OPTION");
            Table(ds, "SERVICE_MDT_EKGIMPORT_REPORTS", "REPORT_TYPE", "IMPORT_OPTION");
            Table(ds, "SERVICE_MDT_ZOLL_EVENTS", "EVENT_ID", "EVENT_VALUE", "VS_IMPORT_INTERVAL");
            Table(ds, "SERVICE_MDT_ZOLL_REPORTS", "EVENT_ID", "EVENT_VALUE");
            foreach (string row in rows)
            {
                // For "SERVICE_MDT_EKGIMPORT_EVENTS:EVENT_TYPE=2,IMPORT_OPTION=1", the part before
                // ':' names the table. Each cell then puts the text after '=' into the named
                // column, and the DataRow converts that text to the column's type.
                string[] parts = row.Split(':');
                DataRow r = ds.Tables[parts[0]].NewRow();
                foreach (string cell in parts[1].Split(','))
                    r[cell.Split('=')[0]] = cell.Split('=')[1];
                ds.Tables[parts[0]].Rows.Add(r);
            }
            return ds;
        }

        private static void Table(DataSet ds, string name, params string[] columns)
        {
            var table = ds.Tables.Add(name);
            foreach (string c in columns)
                table.Columns.Add(c, c == "CONFIG_TABLE" || c == "CONFIG_COL" ? typeof(string) : typeof(int));
        }

        internal static void Write(string file, JObject content)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            // The JSON is written on one line with no indentation, creating the file's folder
            // first.
            File.WriteAllText(file, content.ToString(Newtonsoft.Json.Formatting.None));
        }

        internal static JArray Wave(int count)
        {
            // The samples are sine values scaled to ±100 and cut to int. With i/3.0, one period
            // takes about 18.85 samples, so Wave(40) holds a little over two periods.
            return new JArray(Enumerable.Range(0, count).Select(i => (int)(100 * Math.Sin(i / 3.0))));
        }

        internal static JObject Leads()
        {
            // Each of the twelve standard lead names gets its own 40-sample wave.
            return new JObject(new[] { "I", "II", "III", "aVR", "aVL", "aVF", "V1", "V2", "V3", "V4", "V5", "V6" }.Select(l => new JProperty(l, Wave(40))));
        }
    }

    /// <summary>Records the events MonitorImport raises, in order.</summary>
    internal class Recorder
    {
        internal readonly List<string> Seen = new List<string>();
        /// <summary>
        /// This is set when needToSelectCase fires, so a test can wait on it rather than polling
        /// Seen.
        /// </summary>
        internal readonly ManualResetEventSlim NeedToSelect = new ManualResetEventSlim();

        /// <summary>
        /// Every download progress value is recorded, but processing progress is recorded only when
        /// it reaches 100, so the expected sequences stay fixed.
        /// </summary>
        internal Recorder(MonitorImport import)
        {
            import.importDetected += () => Add("importDetected");
            import.downloadingCase += () => Add("downloadingCase");
            import.downloadingCaseProgress += pct => Add("downloadingCaseProgress " + pct);
            import.downloadingCaseComplete += () => Add("downloadingCaseComplete");
            import.processingCase += () => Add("processingCase");
            import.processingCaseProgress += pct => { if (pct == 100) Add("processingCaseProgress 100"); };
            import.processingCaseComplete += () => Add("processingCaseComplete");
            import.needToSelectCase += () => { Add("needToSelectCase"); NeedToSelect.Set(); };
        }

        private void Add(string name)
        {
            // The lock keeps adds from handlers raised on different threads from running into each
            // other.
            lock (Seen) Seen.Add(name);
        }
    }
}
