/*
 * Writes the CONTENTS of each row to a file under the application's base directory, then writes a
 * marker file once all rows are done. Rows are first copied into a DataTable whose columns come
 * from the first row's keys. Each document is encoded with the platform default encoding and
 * written through WriteToDisk. The first failure is logged and rethrown as LocalTableException,
 * which stops the remaining rows and the marker.
 */
using Newtonsoft.Json.Linq;
using log4net;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using pelsaZo.Synchronization.Api.Sqlite;
using pelsaZo.Synchronization.Exceptions;

namespace pelsaZo.Synchronization.Api
{
    public class WriteFilesRepository : IWriteFilesRepository
    {
        public static readonly ILog _log = LogManager.GetLogger("ApplicationLogger");

        public WriteFilesRepository()
        {

        }

        /// <summary>
        /// An empty allRows list fails in ConvertToDataTable, which reads jsonObjects[0]. Likewise,
        /// a first row without NAME or CONTENTS makes the column lookup throw.
        /// </summary>
        public void WritePrintDocuments(List<JObject> allRows, string tableName)
        {
            DataTable dt = ConvertToDataTable(allRows);

            foreach (DataRow row in dt.Rows)
            {
                string filename = row["NAME"].ToString();
                WriteLocalTextDocument(row["CONTENTS"].ToString(), "print", filename);
            }

            // The marker is reached only if every row was written without an exception.
            WriteLocalTextDocument("<XML>DO NOT DELETE</XML>", "print", "complete.xsl");

        }

        public void WriteTemplates(List<JObject> allRows, string tableName)
        {
            DataTable dt = ConvertToDataTable(allRows);

            foreach (DataRow row in dt.Rows)
            {
                // ".xml" is appended to NAME, and the files go to the "Template" subfolder.
                string filename = row["NAME"].ToString()+".xml";
                WriteLocalTextDocument(row["CONTENTS"].ToString(), "Template", filename);
            }

            // An empty folder argument puts this marker directly in the base directory.
            WriteLocalTextDocument("<XML>DO NOT DELETE</XML>", "", "templatecomplete.xsl");

        }

        /// <summary>
        /// Blank xml is skipped silently. path is reassigned to the full file path, so the catch
        /// message shows whichever path was reached. That message also includes the whole xml text.
        /// </summary>
        private void WriteLocalTextDocument(string xml, string folder, string filename)
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, folder);

            try
            {
                if (!string.IsNullOrWhiteSpace(xml))
                {
                    byte[] bytes = System.Text.Encoding.Default.GetBytes(xml);
                    string folderPath = path;
                    path = Path.GetFullPath(Path.Combine(path, filename));
                    // A name such as "..\x.xml" resolves above folderPath and is turned into an
                    // IOException. The catch below then rewraps it.
                    if (!IsWithinFolder(folderPath, path))
                        throw new IOException("File name " + filename + " is outside of folder " + folderPath + ".");
                    WriteToDisk(path, bytes);
                }
            }
            catch (Exception ex)
            {
                string message = "Problem writing " + filename + " to: " + path + "." + xml;
                _log.Error(message, ex);
                throw new LocalTableException(message, ex);
            }
        }

        /// <summary>
        /// The trailing separator stops a sibling folder that shares the prefix from matching. The
        /// comparison ignores case.
        /// </summary>
        private static bool IsWithinFolder(string folder, string fullPath)
        {
            string basePath = Path.GetFullPath(folder);
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                basePath += Path.DirectorySeparatorChar;
            return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The parent folder is not created here. If it is missing, File.Create throws, and
        /// WriteLocalTextDocument turns that into LocalTableException.
        /// </summary>
        public void WriteToDisk(string path, byte[] bytes)
        {
            if (File.Exists(path))
                File.Delete(path);

            using (var fs = File.Create(path))
            {
                using (var writer = new BinaryWriter(fs))
                {
                    writer.Write(bytes);
                }
            }
        }  
        
        /// <summary>
        /// Columns come only from the first object. A later object with an extra property makes the
        /// row assignment throw, and properties absent from an object stay DBNull.
        /// </summary>
        private static DataTable ConvertToDataTable(List<JObject> jsonObjects)
        {
            DataTable dt = new DataTable();

            // Add columns to the DataTable based on JSON keys
            foreach (var property in jsonObjects[0].Properties())
            {
                dt.Columns.Add(property.Name);
            }

            // Add rows to the DataTable from JSON values
            foreach (var jsonObject in jsonObjects)
            {
                DataRow row = dt.NewRow();

                foreach (var property in jsonObject.Properties())
                {
                    row[property.Name] = property.Value;
                }

                dt.Rows.Add(row);
            }

            return dt;
        }
    }
}
