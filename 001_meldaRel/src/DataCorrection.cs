/*
 * Declares a callback that takes upload XML and a chart DataSet and returns a string.
 */
using System.Data;

namespace meldaRel
{
    public delegate string CorrectUploadXmlDelegate(string xml, DataSet chartDataSet);
}
