// Stand-in for WebSupergoo.ABCpdf10.Doc (ABCpdf 10), a renderer that is not rebuilt: it keeps pages of plain text
// lines and frames. HTML is reduced to its text (no script, no layout engine), text is wrapped to the current Rect
// with an average character width, and Save writes a small PDF (Helvetica) or an XPS. Rendering and saving need the
// ABCpdf licence, which is refused here (XSettings.cs): AddText, AddImageHtml and Save throw LicenseException.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;

namespace WebSupergoo.ABCpdf10
{
    /// <summary>A document of pages; drawing calls go to the current page, inside the current Rect.</summary>
    public class Doc
    {
        /// <summary>Average Helvetica character width as a share of the font size, used for wrapping.</summary>
        private const double CharWidth = 0.5;

        private const double LineSpacing = 1.2;

        private readonly List<DocPage> pages = new List<DocPage>();
        private readonly Dictionary<int, List<string>> chains = new Dictionary<int, List<string>>();
        private readonly Dictionary<string, string> info = new Dictionary<string, string>();
        private DocPage current;
        private int lastId;

        /// <summary>A new document has one Letter page (612 by 792 points); Rect covers it.</summary>
        public Doc()
        {
            this.MediaBox = new XRect { String = "0 0 612 792" };
            this.Rect = new XRect { String = this.MediaBox.String };
            this.FontSize = 10;
            this.HtmlOptions = new XHtmlOptions();
            this.SaveOptions = new XSaveOptions();
            this.AddPage();
        }

        /// <summary>The size of the pages that AddPage adds.</summary>
        public XRect MediaBox { get; private set; }

        /// <summary>The area that AddText, AddImageHtml, AddImageToChain and FrameRect draw into.</summary>
        public XRect Rect { get; private set; }

        public double FontSize { get; set; }

        public XHtmlOptions HtmlOptions { get; private set; }

        public XSaveOptions SaveOptions { get; private set; }

        public int PageCount
        {
            get { return this.pages.Count; }
        }

        /// <summary>The 1-based number of the current page.</summary>
        public int PageNumber
        {
            get { return this.pages.IndexOf(this.current) + 1; }
            set { this.current = this.pages[value - 1]; }
        }

        /// <summary>The id of the current page.</summary>
        public int Page
        {
            get { return this.current.Id; }
            set { this.current = this.pages.First(p => p.Id == value); }
        }

        /// <summary>Adds a page of MediaBox's size after the last one, makes it current and returns its id.</summary>
        public int AddPage()
        {
            this.current = new DocPage(++this.lastId, this.MediaBox.Width, this.MediaBox.Height);
            this.pages.Add(this.current);
            return this.current.Id;
        }

        /// <summary>Writes text from the top of Rect down; lines that do not fit are dropped. Returns 0 when none fit.</summary>
        public int AddText(string text)
        {
            XSettings.Demand(typeof(Doc), "render text");
            var lines = this.Wrap(text);
            return this.Place(lines, false) > 0 ? ++this.lastId : 0;
        }

        /// <summary>Writes the text of the HTML into Rect; what does not fit stays in the chain that Chainable and AddImageToChain continue.</summary>
        public int AddImageHtml(string html)
        {
            XSettings.Demand(typeof(Doc), "render HTML");
            return this.Chain(this.Wrap(HtmlToText(html)));
        }

        /// <summary>True while the chain still holds text that has not been placed.</summary>
        public bool Chainable(int id)
        {
            List<string> rest;
            return this.chains.TryGetValue(id, out rest) && rest.Count > 0;
        }

        /// <summary>Continues the chain into Rect on the current page and returns the id of the continuation.</summary>
        public int AddImageToChain(int id)
        {
            List<string> rest;
            if (!this.chains.TryGetValue(id, out rest))
            {
                throw new ArgumentException("No chain with id " + id + ".", "id");
            }

            this.chains.Remove(id);
            return this.Chain(rest);
        }

        /// <summary>Draws the outline of Rect on the current page.</summary>
        public int FrameRect()
        {
            this.current.Frames.Add(new[] { this.Rect.Left, this.Rect.Bottom, this.Rect.Width, this.Rect.Height });
            return ++this.lastId;
        }

        /// <summary>The stand-in draws each page as one layer already, so there is nothing to merge.</summary>
        public void Flatten()
        {
        }

        /// <summary>
        /// Keeps a document property (id 0 is the document), written to the PDF's Info dictionary. A "License"
        /// value is refused like every key given to XSettings.InstallLicense: it is not kept.
        /// </summary>
        public void SetInfo(int id, string type, string value)
        {
            if (id == 0 && !string.Equals(type, "License", StringComparison.OrdinalIgnoreCase))
            {
                this.info[type] = value;
            }
        }

        /// <summary>Writes the document to path: XPS when SaveOptions.FileExtension (or else the path's extension) is ".xps", else PDF.</summary>
        public void Save(string path)
        {
            XSettings.Demand(typeof(Doc), "save");
            var extension = string.IsNullOrEmpty(this.SaveOptions.FileExtension) ? Path.GetExtension(path) : this.SaveOptions.FileExtension;
            if (string.Equals(extension, ".xps", StringComparison.OrdinalIgnoreCase))
            {
                XpsWriter.Write(this.pages, path);
            }
            else
            {
                PdfWriter.Write(this.pages, this.info, path);
            }
        }

        /// <summary>Reduces HTML to the text a reader sees: block ends become line breaks, tags and scripts go.</summary>
        internal static string HtmlToText(string html)
        {
            const RegexOptions Options = RegexOptions.IgnoreCase | RegexOptions.Singleline;
            var text = Regex.Replace(html ?? string.Empty, @"<!--.*?-->|<(script|style|head)\b.*?</\1\s*>", string.Empty, Options);
            text = Regex.Replace(text, @"\s+", " ");
            text = Regex.Replace(text, @"<br\s*/?>|<hr\b[^>]*>|</(p|div|tr|li|h[1-6]|table|ul|ol)\s*>", "\n", Options);
            text = Regex.Replace(text, @"</t[dh]\s*>", "  ", Options);
            text = WebUtility.HtmlDecode(Regex.Replace(text, @"<[^>]*>", string.Empty));
            var lines = text.Replace('\u00A0', ' ').Split('\n').Select(l => Regex.Replace(l, " {3,}", "  ").Trim());
            return Regex.Replace(string.Join("\n", lines), @"\n{3,}", "\n\n").Trim('\n');
        }

        /// <summary>Breaks text into lines that fit Rect's width at the current font size.</summary>
        private List<string> Wrap(string text)
        {
            int max = Math.Max(1, (int)(this.Rect.Width / (this.FontSize * CharWidth)));
            var lines = new List<string>();
            foreach (var paragraph in (text ?? string.Empty).Replace("\r\n", "\n").Split('\n'))
            {
                var line = string.Empty;
                foreach (var word in paragraph.Split(' '))
                {
                    var rest = word;
                    while (rest.Length > max)
                    {
                        if (line.Length > 0)
                        {
                            lines.Add(line);
                            line = string.Empty;
                        }

                        lines.Add(rest.Substring(0, max));
                        rest = rest.Substring(max);
                    }

                    if (line.Length > 0 && line.Length + 1 + rest.Length > max)
                    {
                        lines.Add(line);
                        line = rest;
                    }
                    else
                    {
                        line = line.Length > 0 ? line + " " + rest : rest;
                    }
                }

                lines.Add(line);
            }

            return lines;
        }

        /// <summary>Places lines and keeps what did not fit under a new chain id.</summary>
        private int Chain(List<string> lines)
        {
            int placed = this.Place(lines, true);
            int id = ++this.lastId;
            this.chains[id] = lines.Skip(placed).ToList();
            return id;
        }

        /// <summary>
        /// Places lines from the top of Rect down and returns how many fit. A chain places at least one line per
        /// call so that it always moves on.
        /// </summary>
        private int Place(List<string> lines, bool atLeastOne)
        {
            int placed = 0;
            double baseline = this.Rect.Top - this.FontSize;
            while (placed < lines.Count && (baseline >= this.Rect.Bottom || (atLeastOne && placed == 0)))
            {
                this.current.Lines.Add(new TextLine(this.Rect.Left, baseline, this.FontSize, lines[placed]));
                placed++;
                baseline -= this.FontSize * LineSpacing;
            }

            return placed;
        }
    }

    /// <summary>One page: its size, its text lines and its frames (left, bottom, width, height), in points.</summary>
    internal class DocPage
    {
        public DocPage(int id, double width, double height)
        {
            this.Id = id;
            this.Width = width;
            this.Height = height;
            this.Lines = new List<TextLine>();
            this.Frames = new List<double[]>();
        }

        public int Id { get; private set; }

        public double Width { get; private set; }

        public double Height { get; private set; }

        public List<TextLine> Lines { get; private set; }

        public List<double[]> Frames { get; private set; }
    }

    /// <summary>A line of text with its left edge and baseline in points.</summary>
    internal class TextLine
    {
        public TextLine(double x, double baseline, double size, string text)
        {
            this.X = x;
            this.Baseline = baseline;
            this.Size = size;
            this.Text = text;
        }

        public double X { get; private set; }

        public double Baseline { get; private set; }

        public double Size { get; private set; }

        public string Text { get; private set; }
    }
}
