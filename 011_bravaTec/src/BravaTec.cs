/*
 * Loads an XML data set embedded in the running assembly, logging any failure and returning
 * whatever was read, possibly nothing.
 */
using System;
using System.Data;
using pelsaZo.Common.Logger;
using System.Reflection;
using System.IO;

namespace bravaTec
{
    public static class BravaTec
    {
        public static System.Data.DataSet LoadData(string filename)
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            DataSet data = new DataSet();
            try
            {
                // The resource name is the assembly name plus filename, so "a.xml" in assembly "X"
                // becomes "X.a.xml"; a missing resource gives a null stream and lands in the
                // catch.
                using(StreamReader reader = new StreamReader(assembly.GetManifestResourceStream($"{assembly.GetName().Name}." + filename)))
                {
                    data.ReadXml(reader);
                }
            }
            catch (Exception ex)
            {
                LogManager.GetLogger(LogType.LogFile).Error($"{assembly.GetName().Name}." + filename + " was not loaded", ex);
            }
            return data;
        }
    }
}
