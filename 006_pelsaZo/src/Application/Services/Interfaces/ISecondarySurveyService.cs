/*
 * Declares secondary-survey access for body, injury, burn, skin and extremity assessments. Most
 * readers take a patient id and a seq, and each "Pertinent" reader mirrors a non-pertinent one
 * with the same arguments. Editable rows come back as TableRow and are saved with a table name, a
 * criteria column and an identity column. Deletes come in overload families that narrow the scope
 * with a seq, a location id or a type string.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;

namespace pelsaZo.Application.Services.Interfaces
{
    public interface ISecondarySurveyService
    {
        TableRow GetTableRow(string tableName, Dictionary<string, object> parameters);
        /// <summary>
        /// Returns an untyped List&lt;object&gt;, so callers must cast each element.
        /// </summary>
        List<object> GetBodyExamAssessent(decimal chartId, decimal seq);

        /// <summary>
        /// Takes cmdfacId, chartId and seq, while GetDefaultBodyExamAssessent takes only cmdfacId.
        /// </summary>
        bool InsertDefaults(decimal cmdfacId, decimal chartId, decimal seq);
        IEnumerable<FilteredLookupValue> GetDefaultBodyExamAssessent(decimal cmdfacId);

        DataTable GetSkinSecondarySurvey(Nullable<decimal> id);
        TableRow GetEditableSkinSecondarySurvey(Nullable<decimal> id);
        bool InsertSkinSecondarySurvey(TableRow row);
        bool DeleteSkinSecondarySurvey(TableRow row);

        bool DeleteRow(TableRow tableRow, string tableName);
        DataTable GetDataTable(string tableName, Dictionary<string, object> parameters);
        bool InsertRow(TableRow tableRow, string tableName);
        /// <summary>
        /// The last two parameters are named pkColumnName and id here. SaveAssessment and
        /// SaveBodyAnnotations use criteriaColumn and columnToBeUpdatedWithIdentity in the same
        /// positions.
        /// </summary>
        bool SaveTableRow(TableRow row, string tableName, string pkColumnName, string id);

        ObservableCollection<FilteredLookupValue> GetBodyAssessments(decimal patientId, decimal seq);
        ObservableCollection<FilteredLookupValue> GetPertinentBodyAssessments(decimal patientId, decimal seq);
        bool DeletePertinentBodyAssessments(decimal? patientId, decimal seq);

        ObservableCollection<AssessmentFindings> GetBodyFindings(decimal patientId, decimal seq);

        ObservableCollection<InjuryAssessment> GetInjuryAssessments(decimal patientId,decimal seq);
        ObservableCollection<InjuryAssessment> GetPertinentInjuryAssessments(decimal patientId,decimal seq);
        /// <summary>
        /// Adds a locationId to the patient and seq pair. The BySeq variants below drop the
        /// location.
        /// </summary>
        ObservableCollection<InjuryAssessment> GetInjuryAssessmentDetails(decimal patientId, decimal locationId, decimal seq);
        ObservableCollection<InjuryAssessment> GetPertinentInjuryAssessmentDetails(decimal patientId, decimal locationId, decimal seq);

        ObservableCollection<InjuryAssessment> GetPertinentInjuryAssessmentDetailsBySeq(decimal patientId, decimal seq);
        ObservableCollection<InjuryAssessment> GetInjuryAssessmentDetailsBySeq(decimal patientId, decimal seq);


        TableRow GetEditableInjuryAssessment(decimal? patientId);
        /// <summary>
        /// The null default comes from the static type at the call site. A call through this
        /// interface that omits the argument passes null, whatever default an implementing class
        /// declares.
        /// </summary>
        TableRow GetEditableBodyAssessments(Nullable<Decimal> patientId = null);
        TableRow GetEditableBodyPertinentAssessments(decimal? patientId = null);
        TableRow GetEditableBodyFindings(Nullable<Decimal> patientId = null);

        TableRow GetEditableBurnAssessment(Nullable<Decimal> patientId);
        TableRow GetEditableBodyAnnotations(Nullable<Decimal> patientId);
        TableRow GetEditableBurnExaminationDetails(decimal? patientId = null);
        TableRow GetEditableRuleOf9Annotations(decimal? patientId = null);

        bool SaveAssessment(TableRow row, string tableName, string criteriaColumn, string columnToBeUpdatedWithIdentity);
        bool SaveBodyAnnotations(TableRow row, string tableName, string criteriaColumn, string columnToBeUpdatedWithIdentity);
        bool DeleteInjuryAssessment(decimal patientId);
        bool DeleteBodyAssessments(decimal? patientId);
        /// <summary>
        /// decimal? and Nullable&lt;Decimal&gt; are one type, so these overloads differ only by
        /// seq, and a one-argument call binds to the version without seq. DeleteBodyFindings splits
        /// the same way.
        /// </summary>
        bool DeleteBodyAssessments(Nullable<Decimal> patientId, decimal seq);
        bool DeleteBodyAnnotations(decimal? patientId);
        bool DeleteBodyFindings(decimal? patientId);
        bool DeleteBodyFindings(Nullable<Decimal> patientId, decimal seq);
        bool DeleteBurnAssessments(decimal? patientId);
        bool DeleteBurnExaminationDetails(decimal? patientId);
        /// <summary>
        /// The second overload narrows the delete with a nullable locationId. DeleteBurnAnnotations
        /// below narrows with a type string instead.
        /// </summary>
        bool DeleteBurnExaminationDetails(decimal? patientId, decimal? locationId);
        bool DeleteBurnAnnotations(decimal? patientId);
        bool DeleteBurnAnnotations(decimal? patientId, string type);
        bool DeleteBurns(decimal? patientId);

        TableRow GetPatientWeight(decimal? ptid);

        IEnumerable<LookupValue> GetLookup(string query);
        ObservableCollection<FilteredLookupValue> GetSkinAssessments(decimal patientId);
        /// <summary>
        /// Gives the same skin data as a List&lt;MultiSelectionTable&gt; instead of an observable
        /// collection. The pertinent reader has a matching pair.
        /// </summary>
        List<MultiSelectionTable> GetSkinAssessmentsMultiSelectionTable(decimal patientId);
        ObservableCollection<FilteredLookupValue> GetPertinentSkinAssessments(decimal patientId);
        List<MultiSelectionTable> GetPertinentSkinAssessmentsMultiSelectionTable(decimal patientId);
        ObservableCollection<FilteredLookupValue> GetExtremitiesAssessments(decimal patientId);
        ObservableCollection<FilteredLookupValue> GetPertinentExtremitiesAssessments(decimal patientId);
        /// <summary>
        /// Returns a plain int count for the patient, with no seq argument.
        /// </summary>
        int GetTotalAssessments(decimal patientId);
    }

}
