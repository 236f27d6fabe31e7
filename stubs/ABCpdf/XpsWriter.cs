// Part of the ABCpdf 10 stand-in: writes the pages as an XPS document through WPF (FixedDocument and XpsDocumentWriter),
// the form the program prints from. Runs on its own STA thread, as WPF elements need one; WPF runs on Windows only.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Xps.Packaging;

namespace WebSupergoo.ABCpdf10
{
    internal static class XpsWriter
    {
        /// <summary>Device-independent units (1/96 inch) per point (1/72 inch).</summary>
        private const double Scale = 96.0 / 72.0;

        public static void Write(IList<DocPage> pages, string path)
        {
            Exception error = null;
            var thread = new Thread(() =>
            {
                try
                {
                    WriteDocument(pages, path);
                }
                catch (Exception ex)
                {
                    error = ex;
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            if (error != null)
            {
                throw new IOException("The XPS document could not be written to " + path + ".", error);
            }
        }

        private static void WriteDocument(IList<DocPage> pages, string path)
        {
            var document = new FixedDocument();
            foreach (var page in pages)
            {
                var fixedPage = new FixedPage { Width = page.Width * Scale, Height = page.Height * Scale };
                foreach (var frame in page.Frames)
                {
                    var rectangle = new Rectangle { Width = frame[2] * Scale, Height = frame[3] * Scale, Stroke = Brushes.Black, StrokeThickness = 1 };
                    FixedPage.SetLeft(rectangle, frame[0] * Scale);
                    FixedPage.SetTop(rectangle, (page.Height - frame[1] - frame[3]) * Scale);
                    fixedPage.Children.Add(rectangle);
                }

                foreach (var line in page.Lines)
                {
                    var text = new TextBlock { Text = line.Text, FontFamily = new FontFamily("Arial"), FontSize = line.Size * Scale };
                    FixedPage.SetLeft(text, line.X * Scale);
                    FixedPage.SetTop(text, (page.Height - line.Baseline - line.Size) * Scale);
                    fixedPage.Children.Add(text);
                }

                var size = new Size(fixedPage.Width, fixedPage.Height);
                fixedPage.Measure(size);
                fixedPage.Arrange(new Rect(size));
                fixedPage.UpdateLayout();
                var content = new PageContent();
                ((IAddChild)content).AddChild(fixedPage);
                document.Pages.Add(content);
            }

            if (File.Exists(path))
            {
                File.Delete(path);
            }

            using (var xps = new XpsDocument(path, FileAccess.ReadWrite))
            {
                XpsDocument.CreateXpsDocumentWriter(xps).Write(document);
            }
        }
    }
}
