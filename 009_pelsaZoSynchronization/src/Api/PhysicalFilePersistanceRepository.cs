/*
 * Overrides the row-correction step of PersistDataRepository so that, for the tables mapped in
 * _folderKeyValuePairs, a row's CONTENTS text is written to a file named by its NAME column. The
 * file goes in a subfolder of the application's base directory. Each check that fails logs two
 * error lines and returns without writing. Names whose full path resolves outside the target
 * subfolder are rejected. The row itself is never modified.
 */
using Dapper;
using pelsaZo.Common.Logger;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.XPath;

namespace pelsaZo.Synchronization.Api
{
    public class PhysicalFilePersistanceRepository : PersistDataRepository, IPersistDataRepository
    {
        /// <summary>
        /// Maps a table name to its subfolder under the base directory; any table not listed here
        /// is logged as undefined and skipped.
        /// </summary>
        public Dictionary<string, string> _folderKeyValuePairs = new Dictionary<string, string>()
        {
            { "TB_XSL", "print" },
            { "TB_MDC_TEMPLATES", "Templates" },
        };
        public PhysicalFilePersistanceRepository(System.Data.IDbConnection connection) : base(connection)
        {

        }

        /// <summary>
        /// Checks run in this order: folder mapping, CONTENTS present, CONTENTS non-blank, then
        /// folder creation, then NAME. So the folder can be created even when NAME turns out to be
        /// missing.
        /// </summary>
        public override void CorrectRowFormat(string tableName, JObject row)
        {
            string folder = null;

            if (_folderKeyValuePairs.ContainsKey(tableName))
                folder = _folderKeyValuePairs[tableName];
            else
            {
                LogManager.GetLogger().Error("Folder for " + tableName + " is not defined.");
                LogManager.GetLogger().Error("Document for " + tableName + " cannot be saved.");
                return;
            }

            if (!row.ContainsKey("CONTENTS") || row["CONTENTS"] == null)
            {
                LogManager.GetLogger().Error("Contents column for " + tableName + " is not defined.");
                LogManager.GetLogger().Error("Document for " + tableName + " cannot be saved.");
                return;
            }

            string xml = row["CONTENTS"].ToString();

            if (string.IsNullOrWhiteSpace(xml))
            {
                LogManager.GetLogger().Error("Contents column for " + tableName + " is empty.");
                LogManager.GetLogger().Error("Document for " + tableName + " cannot be saved.");
                return;
            }

            // For example, a base directory of C:\app\ and table TB_XSL give C:\app\print, which
            // is created on first use.
            string printFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, folder);
            if (!Directory.Exists(printFolder))
                Directory.CreateDirectory(printFolder);

            if (!row.ContainsKey("NAME") || row["NAME"] == null)
            {
                LogManager.GetLogger().Error("Name column for " + tableName + " is empty.");
                LogManager.GetLogger().Error("Document for " + tableName + " cannot be saved.");
                return;
            }

            string filename = row["NAME"].ToString();

            // GetFullPath resolves relative segments, so a NAME of "..\x.xsl" becomes C:\app\x.xsl
            // and then fails the IsWithinFolder check.
            string fullPath = Path.GetFullPath(Path.Combine(printFolder, filename));

            if (!IsWithinFolder(printFolder, fullPath))
            {
                LogManager.GetLogger().Error("Name " + filename + " for " + tableName + " is outside of folder " + folder + ".");
                LogManager.GetLogger().Error("Document for " + tableName + " cannot be saved.");
                return;
            }

            // Any existing file with the same name is removed before the new text is written.
            if (File.Exists(fullPath))
                File.Delete(fullPath);

            WriteLocalTextDocument(fullPath, xml);
        }

        /// <summary>
        /// A separator is appended so that a sibling such as C:\app\printer\a.xsl does not match
        /// the prefix C:\app\print. The comparison ignores case.
        /// </summary>
        private static bool IsWithinFolder(string folder, string fullPath)
        {
            string basePath = Path.GetFullPath(folder);
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                basePath += Path.DirectorySeparatorChar;
            return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// A write failure is only logged and is not rethrown, so CorrectRowFormat returns normally
        /// whether or not the file was written.
        /// </summary>
        public static void WriteLocalTextDocument(string fullPath, string document)
        {
            try
            {
                File.WriteAllText(fullPath, document);

            }
            catch (Exception)
            {
                LogManager.GetLogger().Error("Problem writing document to location " + fullPath);
            }
        }

    }
}
