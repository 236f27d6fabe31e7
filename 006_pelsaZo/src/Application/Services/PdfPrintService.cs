/*
 * Prints an ABCpdf document by saving it as a temporary XPS file in a given folder and sending
 * that file through the WPF print dialog. PrintPdf writes the file and passes its path to
 * PrintXPS. PrintXPS shows the dialog and prints if the user confirms. It then closes the XPS
 * package and deletes the file.
 */
using System;
using System.Security;
using WebSupergoo.ABCpdf10;
using System.Windows.Documents;
using System.Windows.Xps.Packaging;
using System.IO;
using System.Printing;
using System.Windows.Controls;
using System.Windows;

namespace pelsaZo.Application.Services
{
    public static class PdfPrintService
    {
        /// <summary>
        /// Appended to the folder path, so "C:\temp" becomes "C:\temp/tempXPS.xps". Every call
        /// reuses this same file name.
        /// </summary>
        static string tempXPSName = "/tempXPS.xps";

        public static void PrintPdf(Doc doc, string path)
        {
            try
            {
                // Setting the extension to .xps makes Save write XPS output rather than PDF.
                doc.SaveOptions.FileExtension = ".xps";
                doc.Save(path + tempXPSName);
                PrintXPS(path + tempXPSName);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static void PrintXPS(string path)
        {
            try
            {
                PrintDialog printDialog = new PrintDialog();
                printDialog.PageRangeSelection = PageRangeSelection.AllPages;
                // Lets the user pick a page range in the dialog, while all pages stay selected by
                // default.
                printDialog.UserPageRangeEnabled = true;

                FileInfo selectedXPSFile = new FileInfo(path);

                XpsDocument xpsDocument = new XpsDocument(path, FileAccess.Read);
                FixedDocumentSequence fixedDocSeq = xpsDocument.GetFixedDocumentSequence();

                if (printDialog.ShowDialog() == true)
                {
                    printDialog.PrintDocument(fixedDocSeq.DocumentPaginator, selectedXPSFile.Name);
                }
                // The package is closed before the file is deleted. The file is removed whether
                // the dialog was confirmed or cancelled.
                xpsDocument.Close();
                selectedXPSFile.Delete();
            }
            catch (IOException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
