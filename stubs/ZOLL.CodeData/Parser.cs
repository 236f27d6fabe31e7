// Stand-in for the ZOLL CodeData SDK parser. It reads the stand-in case format, a JSON file
// {"ZOLL":{"Cases":[{"Model","SerialNumber","Identifier","Date","Time","LastName","FirstName","SampleRate",
//   "Waveforms":{"Ecg":[...],"Spo2":[...]},"Events":[{"Type","Second",...}],"Vitals":[{"Second","Type","Value","Unit"}],
//   "TwelveLeads":[{"Second","Leads":{"I":[...],...}}],"Snapshots":[{"Second","SnapshotType","Samples":[...]}]}]}}
// (.json from a drive, .zol for one case), in place of the device's binary formats. The parser factory and ZolParser need the SDK
// licence, which is refused here (License.cs): building either throws LicenseException.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace ZOLL.CodeData.Parser
{
    public interface IDataSample { int Value { get; } }
    public interface IVital { int Second { get; } VitalType Type { get; } double Value { get; } string Unit { get; } }
    public interface ISnapshot { DateTime Recorded { get; } string SnapshotType { get; } }
    public interface IDefibConfig { string Date { get; } string Time { get; } string Model { get; } string Identifier { get; } string SerialNumber { get; } }

    public class ParseResults
    {
        public List<IDataSample> FilteredEcg { get; set; }
        public List<IDataSample> Ecg { get; set; }
        public List<IDataSample> Ecg2 { get; set; }
        public List<IDataSample> Ecg3 { get; set; }
        public List<IDataSample> Ecg4 { get; set; }
        public List<IDataSample> Etco2 { get; set; }
        public List<IDataSample> Spo2 { get; set; }
        public List<IDataSample> Cpr { get; set; }
        public List<IDataSample> Ibp1 { get; set; }
        public List<IDataSample> Ibp2 { get; set; }
        public List<IDataSample> Ibp3 { get; set; }
        public List<IDataSample> Impedance { get; set; }
        public List<IDataSample> ImpedanceRespiration { get; set; }
        public List<ISnapshot> Snapshots { get; set; }
        public List<IEvent> Events { get; set; }
        public List<IVital> Vitals { get; set; }
        public IDefibConfig DefibConfig { get; set; }
        public string LastName { get; set; }
        public string FirstName { get; set; }
    }

    public interface IDefibParser
    {
        string[] ImageToFiles(string fileName, string destFolder);
        void ParseCase(string fileName, out IDefibConfig config, out string date, out string lastName, out string firstName, out IEvent[] events, out IVital[] vitals);
    }

    public interface IDefibParserExtended
    {
        void Parse(string fileName, int eventIndex, int eventCount, ref ParseResults results);
        void Parse(string fileName, ref ParseResults results);
    }

    public class ParserFactory
    {
        public ParserFactory()
        {
            License.License.Demand(typeof(ParserFactory));
        }

        /// <summary>Throws when the file is missing or is no case file.</summary>
        public IDefibParser CreateParser(string fileName)
        {
            CaseFile.ReadCases(fileName);
            return new CaseFileParser();
        }

        public IDefibParser CreateParser(string fileName, int eventIndex)
        {
            return CreateParser(fileName);
        }
    }

    /// <summary>Reads where the defibrillator data of a one-case file starts and how many events it holds.</summary>
    public class ZolParser
    {
        private readonly string _fileName;

        public ZolParser(string fileName)
        {
            License.License.Demand(typeof(ZolParser));
            _fileName = fileName;
        }

        public void GetDefibData(ref int eventIndex, ref int eventCount)
        {
            JObject c = CaseFile.First(_fileName);
            eventIndex = 0;
            eventCount = CaseFile.List(c, "Events").Count;
        }
    }

    internal class DataSample : IDataSample
    {
        public int Value { get; set; }
    }

    internal class Vital : IVital
    {
        public int Second { get; set; }
        public VitalType Type { get; set; }
        public double Value { get; set; }
        public string Unit { get; set; }
    }

    internal class Snapshot : ISnapshot
    {
        public DateTime Recorded { get; set; }
        public string SnapshotType { get; set; }
        internal List<int> Samples { get; set; }
    }

    internal class DefibConfig : IDefibConfig
    {
        public string Date { get; set; }
        public string Time { get; set; }
        public string Model { get; set; }
        public string Identifier { get; set; }
        public string SerialNumber { get; set; }
        internal int SampleRate { get; set; }

        internal DateTime Start => DateTime.Parse(Date + " " + Time, CultureInfo.InvariantCulture);
    }

    internal class CaseFileParser : IDefibParser, IDefibParserExtended
    {
        public string[] ImageToFiles(string fileName, string destFolder)
        {
            return CaseFile.Split(fileName, destFolder, int.MaxValue);
        }

        public void ParseCase(string fileName, out IDefibConfig config, out string date, out string lastName, out string firstName, out IEvent[] events, out IVital[] vitals)
        {
            JObject c = CaseFile.First(fileName);
            DefibConfig cfg = CaseFile.Config(c);
            config = cfg;
            date = cfg.Date;
            lastName = (string)c["LastName"];
            firstName = (string)c["FirstName"];
            events = CaseFile.Events(c).ToArray();
            vitals = CaseFile.Vitals(c).ToArray();
        }

        public void Parse(string fileName, ref ParseResults results)
        {
            JObject c = CaseFile.First(fileName);
            Parse(c, CaseFile.Events(c), ref results);
        }

        public void Parse(string fileName, int eventIndex, int eventCount, ref ParseResults results)
        {
            JObject c = CaseFile.First(fileName);
            Parse(c, CaseFile.Events(c).Skip(eventIndex).Take(eventCount), ref results);
        }

        private static void Parse(JObject c, IEnumerable<IEvent> events, ref ParseResults results)
        {
            if (results == null) results = new ParseResults();
            DefibConfig cfg = CaseFile.Config(c);
            results.DefibConfig = cfg;
            results.LastName = (string)c["LastName"];
            results.FirstName = (string)c["FirstName"];
            results.Ecg = CaseFile.Samples(c, "Ecg");
            results.FilteredEcg = CaseFile.Samples(c, "Ecg");
            results.Ecg2 = CaseFile.Samples(c, "Ecg2");
            results.Ecg3 = CaseFile.Samples(c, "Ecg3");
            results.Ecg4 = CaseFile.Samples(c, "Ecg4");
            results.Etco2 = CaseFile.Samples(c, "Etco2");
            results.Spo2 = CaseFile.Samples(c, "Spo2");
            results.Cpr = CaseFile.Samples(c, "Cpr");
            results.Ibp1 = CaseFile.Samples(c, "Ibp1");
            results.Ibp2 = CaseFile.Samples(c, "Ibp2");
            results.Ibp3 = CaseFile.Samples(c, "Ibp3");
            results.Impedance = CaseFile.Samples(c, "Impedance");
            results.ImpedanceRespiration = CaseFile.Samples(c, "ImpedanceRespiration");
            results.Events = events.ToList();
            results.Vitals = CaseFile.Vitals(c);
            results.Snapshots = CaseFile.List(c, "Snapshots").Select(s => (ISnapshot)new Snapshot
            {
                Recorded = cfg.Start.AddSeconds((int)s["Second"]),
                SnapshotType = (string)s["SnapshotType"],
                Samples = s["Samples"]?.ToObject<List<int>>() ?? new List<int>()
            }).ToList();
        }
    }

    /// <summary>Reading and writing of the stand-in case format.</summary>
    internal static class CaseFile
    {
        internal static JArray ReadCases(string fileName)
        {
            if (!File.Exists(fileName)) throw new FileNotFoundException("Case file not found", fileName);
            JObject root = JObject.Parse(File.ReadAllText(fileName));
            JArray cases = root["ZOLL"]?["Cases"] as JArray;
            if (cases == null || cases.Count == 0) throw new InvalidDataException("No ZOLL case in " + fileName);
            return cases;
        }

        internal static JObject First(string fileName)
        {
            return (JObject)ReadCases(fileName)[0];
        }

        /// <summary>Writes each case of the file as its own .zol file in destFolder, at most maxFiles of them.</summary>
        internal static string[] Split(string fileName, string destFolder, int maxFiles)
        {
            Directory.CreateDirectory(destFolder);
            var files = new List<string>();
            foreach (JObject c in ReadCases(fileName).Take(maxFiles))
            {
                string name = string.Join("_", ((string)c["Identifier"] ?? "case").Split(Path.GetInvalidFileNameChars()));
                string path = Path.Combine(destFolder, name + ".zol");
                var one = new JObject(new JProperty("ZOLL", new JObject(new JProperty("Cases", new JArray(c)))));
                File.WriteAllText(path, one.ToString());
                files.Add(path);
            }
            return files.ToArray();
        }

        internal static JArray List(JObject c, string name)
        {
            return c[name] as JArray ?? new JArray();
        }

        internal static DefibConfig Config(JObject c)
        {
            return new DefibConfig
            {
                Date = (string)c["Date"],
                Time = (string)c["Time"],
                Model = (string)c["Model"],
                Identifier = (string)c["Identifier"],
                SerialNumber = (string)c["SerialNumber"],
                SampleRate = (int?)c["SampleRate"] ?? 250
            };
        }

        internal static List<IEvent> Events(JObject c)
        {
            return List(c, "Events").Select(e => (IEvent)new DefibEvent((JObject)e)).ToList();
        }

        internal static List<IVital> Vitals(JObject c)
        {
            return List(c, "Vitals").Select(v => (IVital)new Vital
            {
                Second = (int)v["Second"],
                Type = (VitalType)Enum.Parse(typeof(VitalType), (string)v["Type"], true),
                Value = (double)v["Value"],
                Unit = (string)v["Unit"]
            }).ToList();
        }

        internal static List<IDataSample> Samples(JObject c, string waveform)
        {
            JArray a = c["Waveforms"]?[waveform] as JArray ?? new JArray();
            return a.Select(v => (IDataSample)new DataSample { Value = (int)v }).ToList();
        }
    }
}
