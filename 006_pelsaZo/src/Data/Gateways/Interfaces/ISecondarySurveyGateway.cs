/*
 * Declares reads and deletes for body, skin, extremity, injury and burn assessments. Most reads
 * come in pairs, a plain and a Pertinent version with the same parameters, and many take a seq
 * next to the patient id so entries can be read per sequence. Deletes come in overloads: one takes
 * only the nullable id, and another adds seq, locationId or type.
 */
using pelsaZo.Domain;
using System.Collections.Generic;

namespace pelsaZo.Data.Gateways.Interfaces
{
    public interface ISecondarySurveyGateway
    {
        IEnumerable<object> GetBodyExamAssessent(decimal chartId, decimal seq);

        /// <summary>
        /// InsertDefaults takes a cmdfacId along with the chart and seq.
        /// GetDefaultBodyExamAssessent reads by cmdfacId alone.
        /// </summary>
        bool InsertDefaults(decimal cmdfacId, decimal chartId, decimal seq);

        IEnumerable<FilteredLookupValue> GetDefaultBodyExamAssessent(decimal cmdfacId);

        IEnumerable<FilteredLookupValue> GetBodyAssessments(decimal patientId, decimal seq);

        IEnumerable<FilteredLookupValue> GetPertinentBodyAssessments(decimal patientId, decimal seq);

        IEnumerable<AssessmentFindings> GetBodyFindings(decimal patientId, decimal seq);

        IEnumerable<InjuryAssessment> GetInjuryAssessments(decimal patientId, decimal seq);

        IEnumerable<InjuryAssessment> GetPertinentInjuryAssessments(decimal patientId, decimal seq);

        IEnumerable<FilteredLookupValue> GetSkinAssessments(decimal patientId);

        /// <summary>
        /// Skin reads come both as FilteredLookupValue sequences and as a List of
        /// MultiSelectionTable, so callers pick the shape their view needs.
        /// </summary>
        List<MultiSelectionTable> GetSkinAssessmentsMultiSelectionTable(decimal patientId);

        IEnumerable<FilteredLookupValue> GetPertinentSkinAssessments(decimal patientId);

        List<MultiSelectionTable> GetPertinentSkinAssessmentsMultiSelectionTable(decimal patientId);

        IEnumerable<FilteredLookupValue> GetExtremitiesAssessments(decimal patientId);

        IEnumerable<FilteredLookupValue> GetPertinentExtremitiesAssessments(decimal patientId);

        IEnumerable<InjuryAssessment> GetInjuryAssessmentDetails(decimal patientId, decimal locationId, decimal seq);

        IEnumerable<InjuryAssessment> GetPertinentInjuryAssessmentDetails(decimal patientId, decimal locationId, decimal seq);

        IEnumerable<InjuryAssessment> GetPertinentInjuryAssessmentDetailsBySeq(decimal patientId, decimal seq);

        IEnumerable<InjuryAssessment> GetInjuryAssessmentDetailsBySeq(decimal patientId, decimal seq);

        bool DeleteInjuryAssessment(decimal? patientId);

        bool DeleteBodyAssessments(decimal? patientId);

        /// <summary>
        /// The overloads differ only by seq. The version without seq has nothing in the call that
        /// limits it to one sequence.
        /// </summary>
        bool DeleteBodyAssessments(decimal? patientId, decimal seq);

        bool DeletePertinentBodyAssessments(decimal? prid);

        bool DeleteBodyAnnotations(decimal? patientId);

        bool DeleteBodyFindings(decimal? patientId);

        bool DeleteBodyFindings(decimal? patientId, decimal seq);

        bool DeleteBurnAssessments(decimal? patientId);

        bool DeleteBurnExaminationDetails(decimal? patientId);

        bool DeleteBurnExaminationDetails(decimal? patientId, decimal? locationId);

        bool DeleteBurnAnnotations(decimal? patientId);

        bool DeleteBurnAnnotations(decimal? patientId, string type);

        bool DeleteBurns(decimal? patientId);

        bool DeletePertinentBodyAssessments(decimal? prid, decimal seq);

        IEnumerable<LookupValue> GetLookup(string query);

        /// <summary>
        /// Takes patiendId, spelled as it stands, and returns an int.
        /// </summary>
        int GetTotalAssessments(decimal patiendId);
    }
}
