/*
 * Deletes a fixed set of files and folders from the directory the program runs from. Files go
 * first, then folders, and any item that fails to delete is skipped without stopping the rest.
 */
namespace pelsaZo.RemoveFiles
{
    using System;
    using System.IO;
    using System.Linq;

    public static class Program
    {
        private static string[] directoriesToDelete = new string[]
        {
            "refdocs",
            "pdftemp",
            "template",
            "print"
        };

        private static string[] filesToDelete = new string[]
        {
            "commerrorlog.txt",
            "applicationerrorlog.txt",
            "pelsazo.db",
            "templatecomplete.xsl",
            "monitorlog.txt",
            "generalerrorlog.txt"
        };

        private static void Main(string[] args)
        {
            var folder = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);

            foreach (var file in folder.GetFiles())
            {
                // Lowercasing the name makes matching case-insensitive, so entries in both lists
                // must stay lowercase or they never match.
                if (filesToDelete.Contains(file.Name.ToLower()))
                {
                    try
                    {
                        file.Delete();
                    }
                    catch { }
                }
            }

            foreach (var dir in folder.GetDirectories())
            {
                if (directoriesToDelete.Contains(dir.Name.ToLower()) && Directory.Exists(dir.FullName))
                {
                    try
                    {
                        // Passing true removes the folder's contents too; without it a non-empty
                        // folder would throw and be skipped by the empty catch.
                        Directory.Delete(dir.FullName, true);
                    }
                    catch { }
                }
            }
        }
    }
}
