// Part of the ABCpdf 10 stand-in: writes the pages as a small PDF 1.4 file (one Helvetica font, text lines and frames).
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace WebSupergoo.ABCpdf10
{
    /// <summary>
    /// Writes a Doc's pages as a PDF file, building each object as text. Objects 1 to 3 are the
    /// catalog, the page tree and the Helvetica font; each page then adds a page object and its
    /// content stream of frames and text lines, and a non-empty info adds an Info dictionary. The
    /// offsets, xref table and trailer are written last, with each character as one byte.
    /// </summary>
    internal static class PdfWriter
    {
        public static void Write(IList<DocPage> pages, IDictionary<string, string> info, string path)
        {
            // Objects 1-3: catalog, page tree, font; then a page and its content stream for each page; then Info.
            var objects = new List<string> { "<< /Type /Catalog /Pages 2 0 R >>", null, "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>" };
            var kids = new StringBuilder();
            foreach (var page in pages)
            {
                int pageObject = objects.Count + 1;
                kids.Append(pageObject).Append(" 0 R ");
                objects.Add(string.Format(
                    "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 {0} {1}] /Resources << /Font << /F1 3 0 R >> >> /Contents {2} 0 R >>",
                    Number(page.Width), Number(page.Height), pageObject + 1));
                var content = Content(page);
                objects.Add("<< /Length " + content.Length + " >>\nstream\n" + content + "\nendstream");
            }

            objects[1] = "<< /Type /Pages /Kids [" + kids.ToString().Trim() + "] /Count " + pages.Count + " >>";
            var trailer = "<< /Size " + (objects.Count + 1) + " /Root 1 0 R";
            if (info.Count > 0)
            {
                var entries = new StringBuilder("<<");
                foreach (var pair in info)
                {
                    entries.Append(" /").Append(Name(pair.Key)).Append(" (").Append(Escape(pair.Value)).Append(")");
                }

                objects.Add(entries.Append(" >>").ToString());
                trailer = "<< /Size " + (objects.Count + 1) + " /Root 1 0 R /Info " + objects.Count + " 0 R";
            }

            // Only single-byte characters are written, so a character offset is a byte offset.
            var file = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (int i = 0; i < objects.Count; i++)
            {
                offsets.Add(file.Length);
                file.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
            }

            int xref = file.Length;
            file.Append("xref\n0 ").Append(objects.Count + 1).Append("\n0000000000 65535 f \n");
            foreach (var offset in offsets)
            {
                file.Append(offset.ToString("D10")).Append(" 00000 n \n");
            }

            file.Append("trailer\n").Append(trailer).Append(" >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            var bytes = new byte[file.Length];
            for (int i = 0; i < file.Length; i++)
            {
                bytes[i] = (byte)file[i];
            }

            File.WriteAllBytes(path, bytes);
        }

        private static string Content(DocPage page)
        {
            var content = new StringBuilder();
            foreach (var frame in page.Frames)
            {
                content.AppendFormat("{0} {1} {2} {3} re S\n", Number(frame[0]), Number(frame[1]), Number(frame[2]), Number(frame[3]));
            }

            foreach (var line in page.Lines)
            {
                content.AppendFormat("BT /F1 {0} Tf {1} {2} Td ({3}) Tj ET\n", Number(line.Size), Number(line.X), Number(line.Baseline), Escape(line.Text));
            }

            return content.ToString().TrimEnd('\n');
        }

        private static string Number(double value)
        {
            return value.ToString("0.##", CultureInfo.InvariantCulture);
        }

        /// <summary>A PDF literal string: Latin-1 characters, others as '?', with \ ( ) and control characters escaped.</summary>
        private static string Escape(string text)
        {
            var escaped = new StringBuilder();
            foreach (var c in text ?? string.Empty)
            {
                if (c == '\\' || c == '(' || c == ')')
                {
                    escaped.Append('\\').Append(c);
                }
                else if (c < ' ' || c > '\u00FF' || (c >= '\u007F' && c < '\u00A0'))
                {
                    escaped.Append(c < ' ' ? ' ' : '?');
                }
                else
                {
                    escaped.Append(c);
                }
            }

            return escaped.ToString();
        }

        /// <summary>A PDF name: letters and digits only.</summary>
        private static string Name(string name)
        {
            return System.Text.RegularExpressions.Regex.Replace(name ?? string.Empty, "[^A-Za-z0-9]", string.Empty);
        }
    }
}
