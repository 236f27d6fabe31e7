/*
 * Holds one injury assessment for a patient record and body location. It does not derive from
 * Model, so none of its changes raise notifications.
 */
using System;

namespace pelsaZo.Domain
{
    /// <summary>
    /// Assessment data structure to manage injury
    /// </summary>
    public class InjuryAssessment
    {
        public decimal PRID { get; set; }

        public decimal Seq { get; set; }

        public decimal LocationId { get; set; }

        public decimal ExamValue { get; set; }

        public decimal CmdFacId { get; set; }

        public string Summary { get; set; }

        public DateTime? AssessmentDateTime { get; set; }

        /// <summary>
        /// Area through NotPresent are typed object and hold whatever value the loader assigns,
        /// with no type check here.
        /// </summary>
        public object Area { get; set; }

        public object Subarea { get; set; }

        public object Assessments { get; set; }

        public object Findings { get; set; }

        public object Burns { get; set; }

        public object Present { get; set; }

        public object NotPresent { get; set; }
    }
}
