using System;
using System.Data;
using System.Reflection;
using System.IO;

namespace bravaTec
{
    public class bravaTec
    {
        public static DataSet LoadData(String filename)
        {
            Assembly asm = Assembly.GetExecutingAssembly();
            DataSet ds = new DataSet();

            try
            {
                // Resource name is the assembly-wide prefix "bravaTec." plus filename; a missing
                // resource makes the constructor throw, caught below.
                StreamReader sr = new StreamReader(asm.GetManifestResourceStream("bravaTec." + filename));
                ds.ReadXml(sr);
                sr.Dispose();
            }
            catch
            {
            }

            // Any failure yields an empty or partial DataSet, never an exception.
            return ds;
        }
    }
}
