// Stand-in for ZOLL.CodeData.Rendering (ZOLL CodeData SDK): draws strips, 12-lead pages and snapshots of a stand-in case file as JPEG images.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using ZOLL.CodeData.Parser;

namespace ZOLL.CodeData.Rendering
{
    public enum Waveform { Ecg, Ecg2, Ecg3, Ecg4, Etco2, Spo2 }

    public enum ReportType { Hybrid, Single }

    public class ReportGenerator
    {
        private const int PreSeconds = 4;
        private const int PostSeconds = 8;

        public List<Waveform> VisibleWaveforms { get; } = new List<Waveform>();

        /// <summary>
        /// Hybrid: one strip around each event whose type is listed. Single: one strip from start to end (seconds from power-on).
        /// Files are named EVT_&lt;label&gt;_&lt;HH-mm-ss&gt;.jpg, with "(n)" added when the name is taken.
        /// </summary>
        public IEnumerable<string> GenerateImagesEcgStrips(ReportType type, string fileName, string destFolder, int start = 0, int end = 0, List<EventType> eventTypes = null)
        {
            JObject c = CaseFile.First(fileName);
            var cfg = CaseFile.Config(c);
            var windows = new List<Tuple<string, int, int, int>>();
            if (type == ReportType.Single)
            {
                windows.Add(Tuple.Create("Strip", start, start, end));
            }
            else if (eventTypes != null)
            {
                foreach (IEvent e in CaseFile.Events(c).Where(e => eventTypes.Contains(e.Type)))
                {
                    windows.Add(Tuple.Create(e.Type.ToString(), e.Second, e.Second - PreSeconds, e.Second + PostSeconds));
                }
            }

            var files = new List<string>();
            foreach (var w in windows)
            {
                int from = Math.Max(0, w.Item3) * cfg.SampleRate;
                int to = Math.Max(w.Item3 + 1, w.Item4) * cfg.SampleRate;
                var traces = VisibleWaveforms.Select(wf => Tuple.Create(wf.ToString(), Slice(c, wf.ToString(), from, to))).ToList();
                string title = cfg.Model + " " + cfg.SerialNumber + "  " + w.Item1 + "  " + cfg.Start.AddSeconds(w.Item2).ToString("yyyy-MM-dd HH:mm:ss");
                string name = "EVT_" + w.Item1 + "_" + cfg.Start.AddSeconds(w.Item2).ToString("HH-mm-ss");
                files.Add(Plotter.Save(Plotter.Draw(title, traces, 1), destFolder, name));
            }
            return files;
        }

        /// <summary>One image per 12-lead record: the twelve leads in a 3 x 4 grid.</summary>
        public IEnumerable<string> GenerateImagesTwelveLead(string fileName, string destFolder)
        {
            JObject c = CaseFile.First(fileName);
            var cfg = CaseFile.Config(c);
            var files = new List<string>();
            foreach (JObject t in CaseFile.List(c, "TwelveLeads"))
            {
                var leads = ((t["Leads"] as JObject) ?? new JObject()).Properties()
                    .Select(p => Tuple.Create(p.Name, p.Value.ToObject<List<int>>())).ToList();
                string title = "12-Lead " + cfg.Model + " " + cfg.SerialNumber + "  " + cfg.Start.AddSeconds((int)t["Second"]).ToString("yyyy-MM-dd HH:mm:ss");
                files.Add(Plotter.Save(Plotter.Draw(title, leads, 3), destFolder, "12LEAD_" + cfg.Start.AddSeconds((int)t["Second"]).ToString("HH-mm-ss")));
            }
            return files;
        }

        private static List<int> Slice(JObject c, string waveform, int from, int to)
        {
            List<int> all = CaseFile.Samples(c, waveform).Select(s => s.Value).ToList();
            return all.Skip(from).Take(Math.Max(0, to - from)).ToList();
        }
    }

    public class SnapshotWaveformGraph
    {
        public Image SnapShot { get; private set; }

        public void Plot(IDefibConfig config, ISnapshot snapshot)
        {
            var samples = (snapshot as Snapshot)?.Samples ?? new List<int>();
            string title = config.Model + " " + config.SerialNumber + "  " + snapshot.SnapshotType + "  " + snapshot.Recorded.ToString("yyyy-MM-dd HH:mm:ss");
            SnapShot = Plotter.Draw(title, new List<Tuple<string, List<int>>> { Tuple.Create("Ecg", samples) }, 1);
        }
    }

    /// <summary>Draws labelled traces on paper-like grid rows.</summary>
    internal static class Plotter
    {
        private const int RowHeight = 90;
        private const int Width = 1000;

        internal static Bitmap Draw(string title, IList<Tuple<string, List<int>>> traces, int columns)
        {
            int rows = Math.Max(1, (traces.Count + columns - 1) / columns);
            var bmp = new Bitmap(Width, 30 + rows * RowHeight);
            using (Graphics g = Graphics.FromImage(bmp))
            using (var font = new Font(FontFamily.GenericSansSerif, 9f))
            using (var grid = new Pen(Color.MistyRose))
            {
                g.Clear(Color.White);
                for (int x = 0; x < Width; x += 20) g.DrawLine(grid, x, 30, x, bmp.Height);
                for (int y = 30; y < bmp.Height; y += 20) g.DrawLine(grid, 0, y, Width, y);
                g.DrawString(title, font, Brushes.Black, 4, 6);
                int cellWidth = Width / columns;
                for (int i = 0; i < traces.Count; i++)
                {
                    int left = (i % columns) * cellWidth;
                    int top = 30 + (i / columns) * RowHeight;
                    g.DrawString(traces[i].Item1, font, Brushes.Black, left + 2, top + 2);
                    List<int> s = traces[i].Item2;
                    if (s.Count < 2) continue;
                    int min = s.Min(), max = Math.Max(s.Max(), min + 1);
                    var points = s.Select((v, k) => new PointF(left + k * (cellWidth - 4f) / (s.Count - 1),
                        top + RowHeight - 8 - (v - min) * (RowHeight - 24f) / (max - min))).ToArray();
                    g.DrawLines(Pens.Black, points);
                }
            }
            return bmp;
        }

        internal static string Save(Bitmap bmp, string folder, string name)
        {
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, name + ".jpg");
            for (int n = 2; File.Exists(path); n++) path = Path.Combine(folder, name + "(" + n + ").jpg");
            using (bmp) bmp.Save(path, ImageFormat.Jpeg);
            return path;
        }
    }
}
