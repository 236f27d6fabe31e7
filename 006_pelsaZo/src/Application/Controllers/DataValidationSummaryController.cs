/*
 * Shows a dialog that lists validation summary records for a chart and lets the user jump from a
 * record to the page it belongs to. The constructor binds the view model's jump command to
 * JumpToPageCommand, which passes the record's page group and page ids to ChartController.
 * ShowWindow fills the model either with results from the dataset-specific validation service
 * merged with the context's failed validations, or with the failed validations alone, and then
 * opens the dialog over the chart view. The private helpers turn rule rows and criteria into page
 * ids, readable operator text and log message text and level.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using pelsaZo.Application.Services;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Common;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.emsWebApi.gateway;
using pelsaZo.Framework;
using pelsaZo.Framework.Data.Metadata;
using pelsaZo.Framework.Dynamic.Views;
using Newtonsoft.Json;

namespace pelsaZo.Application.Controllers
{
    public class DataValidationSummaryController : Controller
    {
        #region Private Fields

        /// <summary>
        /// View model received in the constructor; ShowWindow writes the results and title into it
        /// and opens it as the dialog.
        /// </summary>
        private DataValidationSummaryViewModel _model;

        #endregion Private Fields

        #region Public Properties

        public ChartController ChartController { get; set; }

        public CloseChartController CloseChartController { get; set; }

        public IChartService ChartService { get; set; }

        public INemsisExportService NemsisExportService { get; set; }
        public INemsisService NemsisService { get; set; }

        #endregion Public Properties

        #region Public Constructors

        public DataValidationSummaryController(DataValidationSummaryViewModel dataValidationSummaryViewModel)
        {
            _model = dataValidationSummaryViewModel;
            // Binding the command here lets the dialog call back into this controller when the
            // user picks a record.
            _model.JumpToPageCommand = new RelayCommand<object>(JumpToPageCommand);
        }

        #endregion Public Constructors

        #region Internal Methods

        /// <summary>
        /// Service results are fetched only when dataset and version are both non-blank, which also
        /// requires NemsisService and ChartController to be set first.
        /// </summary>
        internal void ShowWindow(ChartViewModel chartModel, Dictionary<string, TableRow> tables, string dataset = null, string version = null)
        {
            if (!string.IsNullOrWhiteSpace(dataset) && !string.IsNullOrWhiteSpace(version))
            {
                
                List<ValidationSummaryRecord> nemsisValidationResults = NemsisService.GetNemsisValidationResults(ChartController.GetChartId, OptiMobileContext.Current.CurrentUser.UserId, dataset, version);
                List<ValidationSummaryRecord> failedResults = OptiMobileContext.Current.ValidationController.FailedValidations;
                // Concat keeps duplicates, and OrderBy is a stable sort, so records with the same
                // ResultType keep the service results ahead of the failed validations.
                List<ValidationSummaryRecord> validationResults = nemsisValidationResults.Concat(failedResults).ToList();
                validationResults = validationResults.OrderBy(result => result.ResultType).ToList();
                _model.ValidationSummaryResult = validationResults;
            }
            else
            {
                _model.ValidationSummaryResult = OptiMobileContext.Current.ValidationController.FailedValidations;
            }
            _model.DisplayTitle = "Data Validation Summary";
            _model.ShowDialog(chartModel.View);
        }

        #endregion Internal Methods

        #region Public Methods

        /// <summary>
        /// Does nothing if the argument is not a ValidationSummaryRecord, if either id is blank, or
        /// if ChartController is null.
        /// </summary>
        public void JumpToPageCommand(object o)
        {
            ValidationSummaryRecord item = o as ValidationSummaryRecord;
            if (item == null)
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(item.PageGroupId))
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(item.PageId))
            {
                return;
            }

            ChartController?.SetSelectedPage2(item.PageGroupId, item.PageId);
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// When there is a rule row, its PAGE column is used. Otherwise the page's own id is used,
        /// and "100" is returned when both are null.
        /// </summary>
        private string GetPageId(DataRow rule, Page page)
        {
            if (rule == null)
            {
                if (page == null)
                {
                    return "100";
                }

                return page.PageId.ToString();
            }

            return rule["PAGE"].ToSafeString();
        }

        /// <summary>
        /// "100" is the fallback group. When it comes back together with a real page id, the group
        /// is the text before the first dot, so page "3.2" gives group "3". A page id with no dot
        /// is returned whole.
        /// </summary>
        private string GetPageGroupdId(DataRow rule, string pageId)
        {
            string pageGroupId = rule != null ? rule["PAGE_GROUP"].ToSafeString() : "100";
            if (pageGroupId == "100" && pageId != "100")
            {
                pageGroupId = pageId.Split('.')[0];
            }

            return pageGroupId;
        }

        /// <summary>
        /// Pages under group "2" are sent to "2.1" when there is no PT_MAIN row or its
        /// SQL_PT_MAIN_ID is null. For example, "2.4" becomes "2.1" in that case, and "3.1" is
        /// never changed.
        /// </summary>
        private string RedirectPageToPatinetInfoWhenPatientIsMissing(Dictionary<string, TableRow> tables, string originalPageId)
        {
            if (originalPageId.StartsWith("2."))
            {
                if (!tables.ContainsKey("PT_MAIN") || tables["PT_MAIN"]["SQL_PT_MAIN_ID"] == null)
                {
                    return "2.1";
                }

            }

            return originalPageId;
        }

        private bool KeepValidationRule(DataValidationRuleModel rule, Dictionary<string, TableRow> tables)
        {
            bool shouldKeep = true;
            if (rule.ActionRequiredField.TableName == "PR_NFIRS")
            {
                // Because && binds tighter than ||, the rule is dropped when the PR_NFIRS table is
                // missing, or when it has the SQL_PR_NFIRS_ID column and that value is null. If
                // the column is absent, the rule is kept.
                if ((tables.ContainsKey("PR_NFIRS")) && (tables["PR_NFIRS"].HasColumn("SQL_PR_NFIRS_ID")) && (tables["PR_NFIRS"]["SQL_PR_NFIRS_ID"] == null) || (!tables.ContainsKey("PR_NFIRS")))
                {
                    shouldKeep = false;
                }
            }
            return shouldKeep;
        }

        /// <summary>
        /// Builds the action text shown for a criterion, starting from the operator's display text
        /// from GetComp_Operator.
        /// </summary>
        private string GetRequireCorrection(DataValidationCriteria dataValidationCriteria)
        {
            string cmpOperator = GetComp_Operator(dataValidationCriteria.CompOperator);

            // For Negative, the two columns are looked up by id. With DiffValue 30 the text reads
            // "FieldName - CompName < 30 minute(s)". If either lookup fails, the plain "-" is
            // returned.
            if (dataValidationCriteria.CompOperator == DataValidationCompareOperator.Negative)
            {
                DataRow compRow = OptiMobileContext.Current.DataHighlightRulesAllTableColumn.Select().FirstOrDefault(r => r["ID"].ToSafeString().Equals(dataValidationCriteria.CompValue.ToSafeString()));
                DataRow fieldRow = OptiMobileContext.Current.DataHighlightRulesAllTableColumn.Select().FirstOrDefault(r => r["ID"].Equals(dataValidationCriteria.FieldId));
                if (compRow != null && fieldRow != null)
                {
                    cmpOperator = $"{fieldRow["DISP_NAME"]} - {compRow["DISP_NAME"]} < {dataValidationCriteria.DiffValue} minute(s)";
                }

            }
            else if (!string.IsNullOrEmpty(dataValidationCriteria.Code_Table) && dataValidationCriteria.Data_Type.Equals("c", StringComparison.InvariantCultureIgnoreCase))
            {
                if (dataValidationCriteria.CompOperator == DataValidationCompareOperator.Equal ||
                    dataValidationCriteria.CompOperator == DataValidationCompareOperator.In ||
                    dataValidationCriteria.CompOperator == DataValidationCompareOperator.NotIn)
                {
                    // Names are substituted only when the metadata knows the code table and that
                    // table has both ID and NAME columns; otherwise only the operator text is
                    // returned.
                    if (OptiMobileContext.Current.MetadataTables.Any(t => t.TableName.Equals(dataValidationCriteria.Code_Table, StringComparison.InvariantCultureIgnoreCase) && t.Columns.Where(c => c.ColumnName.Equals("ID", StringComparison.InvariantCultureIgnoreCase)).Count() > 0 && t.Columns.Where(c => c.ColumnName.Equals("NAME", StringComparison.InvariantCultureIgnoreCase)).Count() > 0))
                    {
                        // In and NotIn get " : " before the names and Equal gets a single space,
                        // so In with CompValue "1,3" gives "Is One Of : " followed by the names of
                        // codes 1 and 3. The names follow the query's row order, not the order in
                        // CompValue.
                        return cmpOperator +
                            (dataValidationCriteria.CompOperator == DataValidationCompareOperator.In ||
                             dataValidationCriteria.CompOperator == DataValidationCompareOperator.NotIn ? " : " : " ")
                            + DataContext.Current.Query(dataValidationCriteria.Code_Table.ToUpper())
                                .Select("NAME", "ID")
                                .AsRows()
                                .Where(r => dataValidationCriteria.CompValue.ToSafeString().Split(",".ToCharArray()).Contains(r["ID"].ToSafeString()))
                                .Join(t => t["NAME"].ToSafeString(), ",");
                    }
                }
            }
            return cmpOperator;
        }

        /// <summary>
        /// Returns "Times" when the criterion's table and column match the second and third parts,
        /// compared case-insensitively, of any three-part path listed under "Times". Paths with any
        /// other number of parts are skipped. Null criteria or no match give an empty string.
        /// </summary>
        private static string IsControlInStaticWindow(DataValidationCriteria validationCriteria)
        {
            string groupName = string.Empty;
            if (validationCriteria != null)
            {
                OptiMobileContext.Current.StaticScreenRulesPath["Times"].ForEach(s =>
                {
                    string[] parts = s.Split('.');
                    if (parts.Count() == 3)
                        if (validationCriteria.TableName.Equals(parts[1], StringComparison.InvariantCultureIgnoreCase) && validationCriteria.ColumnName.Equals(parts[2], StringComparison.InvariantCultureIgnoreCase))
                            groupName = "Times";
                });
            }
            return groupName;
        }

        private static string GetComp_Operator(DataValidationCompareOperator operator_Value)
        {
            // The map is rebuilt on every call, and operators missing from it fall back to the
            // enum's ToSafeString text.
            Dictionary<DataValidationCompareOperator, string> compDic = new Dictionary<DataValidationCompareOperator, string>()
            {
                { DataValidationCompareOperator.In,"Is One Of"},
                { DataValidationCompareOperator.Equal,"="},
                { DataValidationCompareOperator.IsNotNull,"Not Blank"},
                { DataValidationCompareOperator.GreaterThen,">"},
                { DataValidationCompareOperator.LessThen,"<"},
                { DataValidationCompareOperator.GreaterThenEqual,">="},
                { DataValidationCompareOperator.LessThenEqual,"<="},
                { DataValidationCompareOperator.IsNull,"Blank"},
                { DataValidationCompareOperator.NotIn,"Not Contains"},
                { DataValidationCompareOperator.Like,"Like"},
                { DataValidationCompareOperator.Negative,"-"},
                { DataValidationCompareOperator.NotLike,"Not Like"},

            };
            if (compDic.ContainsKey(operator_Value))
                return compDic[operator_Value];
            else
                return operator_Value.ToSafeString();
        }

        /// <summary>
        /// Each non-blank field is trimmed and added as a labelled line in the fixed order Path,
        /// Rule, Required Action, Details. The final Trim drops the last line break, so a model
        /// with every field blank yields an empty string.
        /// </summary>
        private string GetGenerationLoggerMessage(DataValidationSummaryModel model)
        {
            StringBuilder builder = new StringBuilder();

            if (!string.IsNullOrEmpty(model.Path.Trim()))
            {
                builder.AppendLine("Path: " + model.Path.Trim());
            }

            if (!string.IsNullOrEmpty(model.Rule.Trim()))
            {
                builder.AppendLine("Rule: " + model.Rule.Trim());
            }

            if (!string.IsNullOrEmpty(model.Require_Correction.Trim()))
            {
                builder.AppendLine("Required Action: " + model.Require_Correction.Trim());
            }

            if (!string.IsNullOrEmpty(model.AltText.Trim()))
            {
                builder.AppendLine("Details: " + model.AltText.Trim());
            }

            return builder.ToString().Trim();
        }

        private GenerationLoggerMessageType GetGenerationLoggerMessageType(string onFail)
        {
            // Only an exact, case-sensitive "Require Correction" (surrounding spaces ignored) maps
            // to Error; any other value becomes a Warning.
            if (onFail.Trim().Equals("Require Correction"))
            {
                return GenerationLoggerMessageType.Error;
            }

            return GenerationLoggerMessageType.Warning;
        }

        #endregion Private Methods
    }
}
