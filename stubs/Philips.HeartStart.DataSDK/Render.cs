// Stand-in for the Philips HeartStart DataSDK renderers: draws a case's 12-lead records and ECG strips from the stand-in case file as JPEG images.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Philips.HeartStart.DataSDK.TwelveLead
{
    public interface ITwelveLeadECG { DateTime Timestamp { get; } }

    internal class TwelveLeadECG : ITwelveLeadECG
    {
        internal TwelveLeadECG(JObject t, IncidentCase c)
        {
            Timestamp = c.Epoch.AddSeconds((double)t["Second"]);
            Leads = ((t["Leads"] as JObject) ?? new JObject()).Properties().Select(p => Tuple.Create(p.Name, p.Value.ToObject<List<int>>())).ToList();
            Title = "12-Lead " + c.Model + "  " + Timestamp.ToString("yyyy-MM-dd HH:mm:ss");
        }

        public DateTime Timestamp { get; }
        internal List<Tuple<string, List<int>>> Leads { get; }
        internal string Title { get; }
    }

    public static class TwelveLeadECGRenderer
    {
        /// <summary>Writes the record's leads in a 3 x 4 grid to fileName; false when the record holds no lead.</summary>
        public static bool CreateImage(string fileName, ITwelveLeadECG ecg)
        {
            var t = (TwelveLeadECG)ecg;
            if (t.Leads.Count == 0) return false;
            Plotter.Save(Plotter.Draw(t.Title, t.Leads, 3), fileName);
            return true;
        }
    }
}

namespace Philips.HeartStart.DataSDK
{
    public static class EcgStripRenderer
    {
        /// <summary>Writes the case's ECG from start to end to fileName; false when the case holds no ECG in that span.</summary>
        public static bool CreateImage(string fileName, IIncidentCase incidentCase, DateTime start, DateTime end, string caption)
        {
            var c = (IncidentCase)incidentCase;
            int from = (int)Math.Max(0, (start - c.Epoch).TotalSeconds * c.SampleRate);
            int to = (int)Math.Max(0, (end - c.Epoch).TotalSeconds * c.SampleRate);
            List<int> samples = c.Ecg.Skip(from).Take(to - from).ToList();
            if (samples.Count < 2) return false;
            string title = c.Model + "  " + caption + "  " + start.ToString("yyyy-MM-dd HH:mm:ss");
            Plotter.Save(Plotter.Draw(title, new List<Tuple<string, List<int>>> { Tuple.Create("II", samples) }, 1), fileName);
            return true;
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
            {
                g.Clear(Color.White);
                g.DrawString(title, font, Brushes.Black, 4, 6);
                int cellWidth = Width / columns;
                for (int i = 0; i < traces.Count; i++)
                {
                    int left = (i % columns) * cellWidth;
                    int top = 30 + (i / columns) * RowHeight;
                    g.DrawRectangle(Pens.MistyRose, left, top, cellWidth - 1, RowHeight - 1);
                    g.DrawString(traces[i].Item1, font, Brushes.Black, left + 2, top + 2);
                    List<int> s = traces[i].Item2;
                    if (s.Count < 2) continue;
                    int min = s.Min(), max = Math.Max(s.Max(), min + 1);
                    g.DrawLines(Pens.Black, s.Select((v, k) => new PointF(left + k * (cellWidth - 4f) / (s.Count - 1),
                        top + RowHeight - 8 - (v - min) * (RowHeight - 24f) / (max - min))).ToArray());
                }
            }
            return bmp;
        }

        internal static void Save(Bitmap bmp, string fileName)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(fileName)));
            using (bmp) bmp.Save(fileName, ImageFormat.Jpeg);
        }
    }
}
