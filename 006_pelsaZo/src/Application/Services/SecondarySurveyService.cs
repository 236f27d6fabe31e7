/*
 * Reads and writes patient secondary-survey records (skin, body, extremity, injury, burn,
 * annotation, findings and lab data) through two routes. Single-row and table reads, plus generic
 * inserts, deletes and saves, are built directly on DataContext.Current queries. Assessment lists,
 * defaults, lookups, deletes by patient and tab totals are passed through to the injected
 * ISecondarySurveyGateway. Most "GetEditable..." readers share one pattern: they take the first
 * row matching PRID, or an empty row of the same table when the id is null or nothing matches.
 * Callers can then edit the row in either case and hand it to SaveTableRow, which inserts or
 * updates depending on whether the criteria column holds a value.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Data.Gateways.Interfaces;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;

namespace pelsaZo.Application.Services
{
	/// <summary>
	/// Holds no state of its own apart from the gateway; every DataContext query goes through the
	/// shared DataContext.Current.
	/// </summary>
	internal class SecondarySurveyService : ISecondarySurveyService
    {
        /// <summary>
        /// Set once by the constructor and used by every gateway-backed method; it is not checked
        /// for null.
        /// </summary>
        private ISecondarySurveyGateway surveyGateway;

        public SecondarySurveyService(ISecondarySurveyGateway surveyGateway)
        {
            this.surveyGateway = surveyGateway;
        }

        #region
        /// <summary>
        /// Returns the first row of tableName that matches criteria, or an empty row of that table
        /// when none matches. For example, criteria { "PRID", 12 } on a table with two PRID 12 rows
        /// yields only the first of them as returned by AsRows. A null criteria dictionary throws
        /// NullReferenceException on the Keys access.
        /// </summary>
        public TableRow GetTableRow(string tableName, Dictionary<string, object> criteria)
        {
            TableRow secondarySurveyRow;
            // An empty dictionary skips the Where clause entirely, so the first row of the whole
            // table is returned rather than a filtered one.
            if (criteria.Keys.Count > 0)
            {
                secondarySurveyRow = DataContext.Current.Query(tableName).SelectAllColumns().Where(criteria).AsRows().FirstOrDefault();
            }
            else
            {
                secondarySurveyRow = DataContext.Current.Query(tableName).SelectAllColumns().AsRows().FirstOrDefault();
            }

            if (secondarySurveyRow != null)
            {
                return secondarySurveyRow;
            }

            // The fallback is a fresh row shaped by SelectAllColumns, so callers get the table's
            // columns even when no data exists and can fill it in for an insert.
            return DataContext.Current.Query(tableName).SelectAllColumns().EmptyRow();
        }
        #endregion

        #region Body Exam Assessent

        /// <summary>
        /// Copies the gateway's sequence into a new List; passing a null sequence to the List
        /// constructor throws ArgumentNullException.
        /// </summary>
        public List<Object> GetBodyExamAssessent(decimal chartId, decimal seq)
        {
            return new List<Object>(this.surveyGateway.GetBodyExamAssessent(chartId, seq));
        }

        /// <summary>
        /// Passes the success flag from the gateway straight back to the caller.
        /// </summary>
        public bool InsertDefaults(decimal cmdfacId, decimal chartId, decimal seq)
        {
            return surveyGateway.InsertDefaults(cmdfacId, chartId, seq);
        }

        /// <summary>
        /// Returns the gateway's sequence as is, without copying it.
        /// </summary>
        public IEnumerable<FilteredLookupValue> GetDefaultBodyExamAssessent(decimal cmdfacId)
        {
            return surveyGateway.GetDefaultBodyExamAssessent(cmdfacId);
        }

        #endregion

        #region Skin Secondary Survey

        /// <summary>
        /// Unlike GetEditableSkinSecondarySurvey, this requires pridObject to hold a value: .Value
        /// on a null decimal? throws InvalidOperationException. It returns every PR_EXAM row for
        /// that PRID as a DataTable, not just the first.
        /// </summary>
        public DataTable GetSkinSecondarySurvey(decimal? pridObject)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_EXAM)
                      .SelectAllColumns()
                      .Where(new { PRID = pridObject.Value })
                      .AsTable();
        }

        /// <summary>
        /// A null pridObject skips the query and goes straight to the empty-row fallback. Otherwise
        /// the first PR_EXAM row with that PRID is returned, or an empty PR_EXAM row when there is
        /// none.
        /// </summary>
        public TableRow GetEditableSkinSecondarySurvey(decimal? pridObject)
        {
            TableRow skinSecondarySurvey = null;
            if (pridObject.HasValue)
            {
                skinSecondarySurvey = DataContext.Current.Query(TableStringDeclarations.PR_EXAM)
                                                 .SelectAllColumns()
                                                 .Where(new
                                                 {
                                                     PRID = pridObject.Value
                                                 })
                                                 .AsRows()
                                                 .FirstOrDefault();
            }
            if (skinSecondarySurvey == null)
            {
                return DataContext.Current.Query(TableStringDeclarations.PR_EXAM)
                                          .SelectAllColumns()
                                          .EmptyRow();
            }

            return skinSecondarySurvey;
        }

        /// <summary>
        /// True when AsNonQuery reports at least one affected row; zero affected rows yields false
        /// rather than an exception.
        /// </summary>
        public bool InsertSkinSecondarySurvey(TableRow row)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_EXAM)
                                      .Insert(row)
                                      .AsNonQuery() > 0;

        }

        /// <summary>
        /// How the row to delete is matched is left to the Delete call; the result is true only
        /// when one or more rows were affected.
        /// </summary>
        public bool DeleteSkinSecondarySurvey(TableRow row)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_EXAM)
                                      .Delete(row)
                                      .AsNonQuery() > 0;
        }

        /// <summary>
        /// Unlike GetTableRow, the criteria go to Where even when the dictionary is empty, and all
        /// matching rows come back as a DataTable.
        /// </summary>
        public DataTable GetDataTable(string tableName, Dictionary<string, object> criteria)
        {
            return DataContext.Current.Query(tableName)
                                       .SelectAllColumns()
                                       .Where(criteria)
                                       .AsTable();

        }


        /// <summary>
        /// Same as DeleteSkinSecondarySurvey but for any table named by the caller.
        /// </summary>
        public bool DeleteRow(TableRow tableRow, string tableName)
        {
            return DataContext.Current.Query(tableName)
                                      .Delete(tableRow)
                                      .AsNonQuery() > 0;
        }

        /// <summary>
        /// Same as InsertSkinSecondarySurvey but for any table named by the caller.
        /// </summary>
        public bool InsertRow(TableRow tableRow, string tableName)
        {
            return DataContext.Current.Query(tableName)
                                       .Insert(tableRow)
                                       .AsNonQuery() > 0;
        }

        #endregion

        #region INJURY ASSESSMENT-BMD

        /// <summary>
        /// Same null-id and empty-row rules as GetEditableSkinSecondarySurvey, applied to
        /// PR_INJURY_ASSESSMENT filtered by PRID.
        /// </summary>
        public TableRow GetEditableInjuryAssessment(decimal? patientId)
        {
            TableRow injuryAssessment = null;
            if (patientId.HasValue)
            {
                injuryAssessment = DataContext.Current.Query(TableStringDeclarations.PR_INJURY_ASSESSMENT)
                                                 .SelectAllColumns()
                                                 .Where(new
                                                 {
                                                     PRID = patientId.Value
                                                 })
                                                 .AsRows()
                                                 .FirstOrDefault();
            }
            if (injuryAssessment == null)
            {
                return DataContext.Current.Query(TableStringDeclarations.PR_INJURY_ASSESSMENT)
                                          .SelectAllColumns()
                                          .EmptyRow();
            }

            return injuryAssessment;
        }

        #endregion

        #region BURN ASSESSMENT-BMD

        /// <summary>
        /// Same null-id and empty-row rules, applied to PR_BURNS filtered by PRID.
        /// </summary>
        public TableRow GetEditableBurnAssessment(decimal? patientId)
        {
            TableRow burnAssessment = null;
            if (patientId.HasValue)
            {
                burnAssessment = DataContext.Current.Query(TableStringDeclarations.PR_BURNS)
                                                 .SelectAllColumns()
                                                 .Where(new
                                                 {
                                                     PRID = patientId.Value
                                                 })
                                                 .AsRows()
                                                 .FirstOrDefault();
            }
            if (burnAssessment == null)
            {
                return DataContext.Current.Query(TableStringDeclarations.PR_BURNS)
                                          .SelectAllColumns()
                                          .EmptyRow();
            }

            return burnAssessment;
        }
        #endregion

        #region BURN ASSESSMENT-EXAMINATION-DETAILS

        /// <summary>
        /// Same null-id and empty-row rules, applied to PR_EXAM_BURNS filtered by PRID.
        /// </summary>
        public TableRow GetEditableBurnExaminationDetails(decimal? patientId)
        {
            TableRow exameDetail = null;
            if (patientId.HasValue)
            {
                exameDetail = DataContext.Current.Query(TableStringDeclarations.PR_EXAM_BURNS)
                                                 .SelectAllColumns()
                                                 .Where(new
                                                 {
                                                     PRID = patientId.Value
                                                 })
                                                 .AsRows()
                                                 .FirstOrDefault();
            }
            if (exameDetail == null)
            {
                return DataContext.Current.Query(TableStringDeclarations.PR_EXAM_BURNS)
                                          .SelectAllColumns()
                                          .EmptyRow();
            }

            return exameDetail;
        }

        #endregion
        #region BURN ANNOTATIONS

        //get prlm row from pr_burns_annotation table
        public TableRow GetEditableRuleOf9Annotations(decimal? patientId)
        {
            // Same null-id and empty-row rules, applied to PR_BURNS_ANNOTATION filtered by PRID;
            // only the first matching row is returned even if several exist.
            TableRow Ruleof9Annotations = null;
            if (patientId.HasValue)
            {
                Ruleof9Annotations = DataContext.Current.Query(TableStringDeclarations.PR_BURNS_ANNOTATION)
                                                 .SelectAllColumns()
                                                 .Where(new
                                                 {
                                                     PRID = patientId.Value
                                                 })
                                                 .AsRows()
                                                 .FirstOrDefault();
            }
            if (Ruleof9Annotations == null)
            {
                return DataContext.Current.Query(TableStringDeclarations.PR_BURNS_ANNOTATION)
                                          .SelectAllColumns()
                                          .EmptyRow();
            }

            return Ruleof9Annotations;
        }


        #endregion
        #region BODY ASSESSMENT FRONT-BACK-BMD
        //get prlm row from pr_exam_drawing table
        public TableRow GetEditableBodyAnnotations(decimal? patientId)
        {
            // Same null-id and empty-row rules, applied to PR_EXAM_DRAWING filtered by PRID.
            TableRow bodyAnnotations = null;
            if (patientId.HasValue)
            {
                bodyAnnotations = DataContext.Current.Query(TableStringDeclarations.PR_EXAM_DRAWING)
                                                 .SelectAllColumns()
                                                 .Where(new
                                                 {
                                                     PRID = patientId.Value
                                                 })
                                                 .AsRows()
                                                 .FirstOrDefault();
            }
            if (bodyAnnotations == null)
            {
                return DataContext.Current.Query(TableStringDeclarations.PR_EXAM_DRAWING)
                                          .SelectAllColumns()
                                          .EmptyRow();
            }

            return bodyAnnotations;
        }

        //get pr_exam row to store body , extremities, skin assesment
        public TableRow GetEditableBodyAssessments(decimal? patientId)
        {
            // Runs the same PR_EXAM query as GetEditableSkinSecondarySurvey, so both return the
            // same row for a given PRID.
            TableRow bodyAssessments = null;
            if (patientId.HasValue)
            {
                bodyAssessments = DataContext.Current.Query(TableStringDeclarations.PR_EXAM)
                                                 .SelectAllColumns()
                                                 .Where(new
                                                 {
                                                     PRID = patientId.Value
                                                 })
                                                 .AsRows()
                                                 .FirstOrDefault();
            }
            if (bodyAssessments == null)
            {
                return DataContext.Current.Query(TableStringDeclarations.PR_EXAM)
                                          .SelectAllColumns()
                                          .EmptyRow();
            }

            return bodyAssessments;
        }
        //get pr_exam_negative row to store negative body, extremities, skin assesment
        public TableRow GetEditableBodyPertinentAssessments(decimal? patientId)
        {
            // Same null-id and empty-row rules, applied to PR_EXAM_NEGATIVE filtered by PRID.
            TableRow bodyPertinentAssessments = null;
            if (patientId.HasValue)
            {
                bodyPertinentAssessments = DataContext.Current.Query(TableStringDeclarations.PR_EXAM_NEGATIVE)
                                                 .SelectAllColumns()
                                                 .Where(new
                                                 {
                                                     PRID = patientId.Value
                                                 })
                                                 .AsRows()
                                                 .FirstOrDefault();
            }
            if (bodyPertinentAssessments == null)
            {
                return DataContext.Current.Query(TableStringDeclarations.PR_EXAM_NEGATIVE)
                                          .SelectAllColumns()
                                          .EmptyRow();
            }

            return bodyPertinentAssessments;
        }

        //Injury findings
        public TableRow GetEditableBodyFindings(decimal? patientId)
        {
            // Same null-id and empty-row rules, applied to PR_EXAM_FINDINGS filtered by PRID.
            TableRow bodyPertinentAssessments = null;
            if (patientId.HasValue)
            {
                bodyPertinentAssessments = DataContext.Current.Query(TableStringDeclarations.PR_EXAM_FINDINGS)
                                                 .SelectAllColumns()
                                                 .Where(new
                                                 {
                                                     PRID = patientId.Value
                                                 })
                                                 .AsRows()
                                                 .FirstOrDefault();
            }
            if (bodyPertinentAssessments == null)
            {
                return DataContext.Current.Query(TableStringDeclarations.PR_EXAM_FINDINGS)
                                          .SelectAllColumns()
                                          .EmptyRow();
            }

            return bodyPertinentAssessments;
        }




        #endregion

        /// <summary>
        /// Each gateway-backed list method below copies the gateway's results into a new
        /// ObservableCollection. Adding to or removing from the returned collection therefore does
        /// not change anything in the gateway or the database.
        /// </summary>
        public ObservableCollection<FilteredLookupValue> GetBodyAssessments(decimal patientId, decimal seq)
        {
            return new ObservableCollection<FilteredLookupValue>(surveyGateway.GetBodyAssessments(patientId, seq));
        }

        public ObservableCollection<FilteredLookupValue> GetPertinentBodyAssessments(decimal patientId, decimal seq)
        {
            return new ObservableCollection<FilteredLookupValue>(surveyGateway.GetPertinentBodyAssessments(patientId, seq));
        }

        public ObservableCollection<FilteredLookupValue> GetSkinAssessments(decimal patientId)
        {
            return new ObservableCollection<FilteredLookupValue>(surveyGateway.GetSkinAssessments(patientId));
        }

        /// <summary>
        /// Returns the gateway's list object itself rather than a copy.
        /// </summary>
        public List<MultiSelectionTable> GetSkinAssessmentsMultiSelectionTable(decimal patientId)
        {
            return surveyGateway.GetSkinAssessmentsMultiSelectionTable(patientId);
        }

        public ObservableCollection<FilteredLookupValue> GetPertinentSkinAssessments(decimal patientId)
        {
            return new ObservableCollection<FilteredLookupValue>(surveyGateway.GetPertinentSkinAssessments(patientId));
        }

        /// <summary>
        /// Returns the gateway's list object itself rather than a copy.
        /// </summary>
        public List<MultiSelectionTable> GetPertinentSkinAssessmentsMultiSelectionTable(decimal patientId)
        {
            return surveyGateway.GetPertinentSkinAssessmentsMultiSelectionTable(patientId);
        }

        public ObservableCollection<FilteredLookupValue> GetExtremitiesAssessments(decimal patientId)
        {
            return new ObservableCollection<FilteredLookupValue>(surveyGateway.GetExtremitiesAssessments(patientId));
        }

        public ObservableCollection<FilteredLookupValue> GetPertinentExtremitiesAssessments(decimal patientId)
        {
            return new ObservableCollection<FilteredLookupValue>(surveyGateway.GetPertinentExtremitiesAssessments(patientId));
        }

        public ObservableCollection<AssessmentFindings> GetBodyFindings(decimal patientId, decimal seq)
        {
            return new ObservableCollection<AssessmentFindings>(surveyGateway.GetBodyFindings(patientId, seq));
        }

        public ObservableCollection<InjuryAssessment> GetInjuryAssessments(decimal patientId, decimal seq)
        {
            return new ObservableCollection<InjuryAssessment>(surveyGateway.GetInjuryAssessments(patientId, seq));
        }

        public ObservableCollection<InjuryAssessment> GetPertinentInjuryAssessments(decimal patientId, decimal seq)
        {
            return new ObservableCollection<InjuryAssessment>(surveyGateway.GetPertinentInjuryAssessments(patientId, seq));
        }

        /// <summary>
        /// Narrows the injury details to one location and seq as well as the patient; filtering is
        /// done by the gateway.
        /// </summary>
        public ObservableCollection<InjuryAssessment> GetInjuryAssessmentDetails(decimal patientId, decimal locationId, decimal seq)
        {
            return new ObservableCollection<InjuryAssessment>(surveyGateway.GetInjuryAssessmentDetails(patientId, locationId, seq));
        }

        public ObservableCollection<InjuryAssessment> GetPertinentInjuryAssessmentDetails(decimal patientId, decimal locationId, decimal seq)
        {
            return new ObservableCollection<InjuryAssessment>(surveyGateway.GetPertinentInjuryAssessmentDetails(patientId, locationId, seq));
        }

        /// <summary>
        /// The BySeq variants take no location, so they can return details for every location under
        /// the given seq.
        /// </summary>
        public ObservableCollection<InjuryAssessment> GetPertinentInjuryAssessmentDetailsBySeq(decimal patientId, decimal seq)
        {
            return new ObservableCollection<InjuryAssessment>(surveyGateway.GetPertinentInjuryAssessmentDetailsBySeq(patientId, seq));
        }

        public ObservableCollection<InjuryAssessment> GetInjuryAssessmentDetailsBySeq(decimal patientId, decimal seq)
        {
            return new ObservableCollection<InjuryAssessment>(surveyGateway.GetInjuryAssessmentDetailsBySeq(patientId, seq));
        }



        //get weight row from pt main table, bmd
        public TableRow GetPatientWeight(decimal? ptid)
        {
            // Reads PT_MAIN by its ID column rather than PRID, so ptid must be the patient-table
            // key. A null ptid or no match returns an empty PT_MAIN row; the whole row comes back,
            // not just a weight column.
            TableRow weightRow = null;
            if (ptid.HasValue)
            {
                weightRow = DataContext.Current.Query(TableStringDeclarations.PT_MAIN).SelectAllColumns().Where(new { ID = ptid.Value })
                                                     .AsRows().FirstOrDefault();
            }
            if (weightRow == null)
            {
                return DataContext.Current.Query(TableStringDeclarations.PT_MAIN).SelectAllColumns().EmptyRow();
            }

            return weightRow;
        }


        /// <summary>
        /// Inserts when the row's criteria column is null and updates otherwise, returning true
        /// when at least one row was affected. For example, criteriaColumn "prid" is read as
        /// "PRID": a row with PRID null is inserted, while one with PRID 42 updates the row whose
        /// PRID is 42.
        /// </summary>
        public bool SaveTableRow(TableRow tableRow, string tableName, string criteriaColumn, string columnToBeUpdatedWithIdentity)
        {
            int result = 0;
            // The column name is upper-cased with the invariant culture so the lookup does not
            // depend on the user's locale; callers may pass it in any case.
            if (tableRow.Value(criteriaColumn.ToUpper(System.Globalization.CultureInfo.InvariantCulture)) == null)
            {

                // Only a non-empty identity column name selects the AsNonQuery overload that takes
                // that column name; null and "" both take the plain insert.
                if (string.IsNullOrEmpty(columnToBeUpdatedWithIdentity))
                {
                    result = DataContext.Current.Query(tableName)
                                 .Insert(tableRow)
                                 .AsNonQuery();
                }
                else
                {
                    result = DataContext.Current.Query(tableName)
                                 .Insert(tableRow)
                                 .AsNonQuery(columnToBeUpdatedWithIdentity);
                }

            }
            else
            {
                // The update is restricted to rows whose criteria column equals the row's own
                // value, so a non-unique criteria column updates every row sharing that value.
                result = DataContext.Current.Query(tableName)
                                 .Update(tableRow)
                                 .Where(new Dictionary<string, object>
                                              {
                                   {criteriaColumn.ToUpper(System.Globalization.CultureInfo.InvariantCulture), tableRow.Value(criteriaColumn.ToUpper(System.Globalization.CultureInfo.InvariantCulture))}
                                              })
                                 .AsNonQuery();
            }


            return result > 0;
        }

        /// <summary>
        /// Thin alias of SaveTableRow with the same argument order and insert-or-update rule.
        /// </summary>
        public bool SaveAssessment(TableRow row, string tableName, string criteriaColumn, string columnToBeUpdatedWithIdentity)
        {
            return SaveTableRow(row, tableName, criteriaColumn, columnToBeUpdatedWithIdentity);
        }

        /// <summary>
        /// Thin alias of SaveTableRow with the same argument order and insert-or-update rule.
        /// </summary>
        public bool SaveBodyAnnotations(TableRow row, string tableName, string criteriaColumn, string columnToBeUpdatedWithIdentity)
        {
            return SaveTableRow(row, tableName, criteriaColumn, columnToBeUpdatedWithIdentity);
        }

        /// <summary>
        /// Runs five gateway deletes for one patient and reports whether all of them succeeded.
        /// </summary>
        public bool DeleteInjuryAssessment(decimal patientId)
        {
            // Each delete is evaluated before the result is combined, so a failure in one does not
            // stop the others from running.
            var bodyAssessement = DeleteBodyAssessments(patientId);
            var bodyPertinentAssessement = DeletePertinentBodyAssessments(patientId);
            var bodyAnnotationsData = DeleteBodyAnnotations(patientId);
            var bodyFindingsData = DeleteBodyFindings(patientId);
            var burnAssessmentData = DeleteBurnAssessments(patientId);

            // The non-short-circuit & keeps every call above meaningful as a step; the method
            // returns true only when all five calls return true.
            return bodyAssessement & bodyPertinentAssessement & bodyAnnotationsData & bodyFindingsData & burnAssessmentData;
        }

        /// <summary>
        /// The overload without seq removes body assessments for the patient across all seqs, as
        /// far as the gateway applies it; the one taking seq narrows it to a single seq.
        /// </summary>
        public bool DeleteBodyAssessments(decimal? patientId)
        {
            return this.surveyGateway.DeleteBodyAssessments(patientId);
        }


        public bool DeleteBodyAssessments(decimal? patientId, decimal seq)
        {
            return this.surveyGateway.DeleteBodyAssessments(patientId, seq);
        }

        public bool DeletePertinentBodyAssessments(decimal? prid)
        {
            return this.surveyGateway.DeletePertinentBodyAssessments(prid);
        }

        /// <summary>
        /// Seq-restricted counterpart of DeletePertinentBodyAssessments(prid).
        /// </summary>
        public bool DeletePertinentBodyAssessments(decimal? patientId, decimal seq)
        {
            return this.surveyGateway.DeletePertinentBodyAssessments(patientId, seq);
        }

        public bool DeleteBodyAnnotations(decimal? patientId)
        {
            return surveyGateway.DeleteBodyAnnotations(patientId);
        }

        public bool DeleteBodyFindings(decimal? patientId)
        {
            return this.surveyGateway.DeleteBodyFindings(patientId);
        }

        public bool DeleteBodyFindings(decimal? patientId, decimal seq)
        {
            return this.surveyGateway.DeleteBodyFindings(patientId, seq);
        }

        public bool DeleteBurnAssessments(decimal? patientId)
        {
            return this.surveyGateway.DeleteBurnAssessments(patientId);
        }

        public bool DeleteBurnExaminationDetails(decimal? patientId)
        {
            return this.surveyGateway.DeleteBurnExaminationDetails(patientId);
        }

        /// <summary>
        /// Adds a location filter to DeleteBurnExaminationDetails; locationId is nullable and is
        /// passed on unchanged.
        /// </summary>
        public bool DeleteBurnExaminationDetails(decimal? patientId, decimal? locationId)
        {
            return this.surveyGateway.DeleteBurnExaminationDetails(patientId, locationId);
        }

        public bool DeleteBurnAnnotations(decimal? patientId)
        {
            return surveyGateway.DeleteBurnAnnotations(patientId);
        }

        /// <summary>
        /// The type string is handed to the gateway to narrow which annotations are removed for the
        /// patient.
        /// </summary>
        public bool DeleteBurnAnnotations(decimal? patientId, string type)
        {
            return surveyGateway.DeleteBurnAnnotations(patientId, type);
        }

        public bool DeleteBurns(decimal? patientId)
        {
            return surveyGateway.DeleteBurns(patientId);
        }

        /// <summary>
        /// The query text goes to the gateway untouched; this layer does not check it.
        /// </summary>
        public IEnumerable<LookupValue> GetLookup(string query)
        {
            return surveyGateway.GetLookup(query);
        }

        #region TAB Totals
        /// <summary>
        /// Get all Assessments TAB Total Count
        /// </summary>
        public int GetTotalAssessments(decimal patientId)
        {
            // The count is computed entirely by the gateway for the given patient.
            return surveyGateway.GetTotalAssessments(patientId);
        }
        #endregion
    }
}
