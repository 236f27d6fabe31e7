/*
 * Reads an XML document embedded in this assembly into a DataSet, logging any failure to the file
 * logger and returning the DataSet either way.
 */
using pelsaZo.Common.Logger;
using System;
using System.Data;
using System.Reflection;

namespace obsaNix
{
    public static class ObsaNix
    {
        public static DataSet LoadData(string filename)
        {
            var assembly = Assembly.GetExecutingAssembly();
            var data = new DataSet();
            try
            {
                // A missing resource gives a null stream, which makes the StreamReader constructor
                // throw, so the catch below logs it.
                using (var reader = new System.IO.StreamReader(assembly.GetManifestResourceStream("obsaNix." + filename)))
                {
                    data.ReadXml(reader);
                }
            }
            catch (Exception ex)
            {
                LogManager.GetLogger(LogType.FileLogger).Error("obsaNix." + filename + " was not loaded", ex);
            }


            return data;
        }
    }
}
