// Stand-in for nemsis3Transfer.LocalReportDocument (the maker's NEMSIS library, absent): the local validation report.
namespace nemsis3Transfer
{
    /// <summary>
    /// ValidationXML is a root element holding one LocalValidation (XSD) or LocalSchematron node per finding, each with a
    /// TYPE attribute (ERROR, WARNING), a RULEID attribute where a rule named it, and the message as its text.
    /// </summary>
    public class LocalReportDocument
    {
        public LocalReportDocument()
        {
            this.ValidationXML = "<ValidationReport />";
        }

        /// <summary>True when the XSD check found no error.</summary>
        public bool ValidationPassed { get; set; }

        public string ValidationXML { get; set; }
    }
}
