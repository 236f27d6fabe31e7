/*
 * Evaluates data validation rules against in-memory table rows to drive field highlighting and a
 * validation summary. LoadDataValidationRules has to run first: it fills the shared static rule
 * dictionary and rebuilds the static summary records, each starting as passing.
 * AddDataHighlightPropertiesInModel then registers a computed model property per rule, and that
 * property's getter evaluates the rule's actions, records page failures and returns a severity.
 * When a row or view model reports a change, UpdateHighlightProperties maps the changed table and
 * column to the rule paths and extra properties that depend on them. It then merges the row into
 * the table dictionary and raises change events on those paths so the getters run again.
 */
using pelsaZo.Application.Helpers;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Data.Repositories;
using pelsaZo.Framework;
using pelsaZo.Framework.Data.Metadata;
using pelsaZo.Framework.Dynamic.Models;
using pelsaZo.Framework.Dynamic.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;

namespace pelsaZo.Application.Controllers
{
    /// <summary>
    /// Rule data, the summary records and the re-entrancy flags are static, so every instance reads
    /// and writes the same state; the regex and the list of required tables belong to each
    /// instance.
    /// </summary>
    public class ValidationController
    {
        /// <summary>
        /// Static, so records outlive each controller instance. BuildValidationSummary clears
        /// and rebuilds them each time the rules are loaded.
        /// </summary>
        private static readonly List<ValidationSummaryRecord> ValidationSummaryRecords = [];

        /// <summary>
        /// Filled by BuildValidationSummary with each distinct TableName of the loaded rules, in
        /// the order they are first seen.
        /// </summary>
        private List<string> _requiredTables = [];
        /// <summary>
        /// Pulls the clause text after a dot out of a rule's Where string, either as digits
        /// followed by a quoted literal or as text ending in a digit, optionally followed by
        /// ",digit" groups and a closing parenthesis; GetValidationFieldForControl reads the match
        /// values.
        /// </summary>
        private readonly Regex _clauses = new(@"(?<=\.)(.+?)(([^'\D]*['][^']*['])|((.+?[\d])((,\d)+[)])?))");

        /// <summary>
        /// Keyed by rule name and null until LoadDataValidationRules runs, so every method that
        /// iterates it depends on that call having been made.
        /// </summary>
        private static Dictionary<string, ValidationField> _validationFields;
        private readonly IValidationService _validationService;
        /// <summary>
        /// Re-entrancy guard for ValidateRuleForHighlighting: while false, a nested evaluation
        /// skips the criteria pass and only scores its own actions.
        /// </summary>
        private static bool _validateCriteria = true;
        /// <summary>
        /// Set to true by any ValidateRuleForHighlighting call that reaches its final step; the
        /// criteria loop reads it to tell whether raising a change event already evaluated the
        /// dependent field.
        /// </summary>
        private static bool _validated;

        public List<ValidationSummaryRecord> FailedValidations
        {
            get
            {
                // Builds a new list on each read, so callers can modify the result without
                // touching the shared records; ordering is by PageId as a string.
                return
                [
                    .. ValidationSummaryRecords.Where(x => !x.Pass).OrderBy(x => x.PageId)
                ];
            }
        }

        /// <summary>
        /// Exposes the live list, which BuildValidationSummary clears and refills on every load.
        /// </summary>
        public List<string> RequiredTables => _requiredTables;

        /// <summary>
        /// Returns the static dictionary, so reading it through any instance, including
        /// OptiMobileContext.Current.ValidationController, gives the same rules.
        /// </summary>
        public Dictionary<string, ValidationField> ValidationFields => _validationFields;

        public ValidationController(IValidationService validationService)
        {
            _validationService = validationService;
        }

        public void LoadDataValidationRules()
        {
            // Rules must be fetched before the comparison fields and the summary, because
            // BuildValidationSummary iterates _validationFields.
            _validationFields = _validationService.GetValidationFields();
            // Stored statically on DataRuleValidators, where the comparison operators presumably
            // read it during later evaluations.
            DataRuleValidators.ComparisonFields =
                _validationService.GetComparisonFieldsForValidation();
            BuildValidationSummary();
        }

        /// <summary>
        ///     This method solves the dynamic highlight validations and its actions.
        /// </summary>
        public void AddDataHighlightPropertiesInModel(
            DynamicModel properties,
            Dictionary<string, TableRow> tables,
            ObservableCollection<PageGroup> pageGroups)
        {
            // Resolves each rule's page group from the first dot-separated segment of PageId and
            // its page from the full PageId; for example, PageId "3.7" looks for group "3" and
            // then page "3.7" inside it.
            foreach (var validationField in _validationFields.Values)
            {
                validationField.PageGroup =
                    pageGroups.FirstOrDefault(x =>
                        x.PageGroupId == validationField.PageId.Split('.')[0]);
                // When no group matches, Page stays null and the later Page?.… calls do nothing;
                // First is only reached when a group was found.
                validationField.Page = validationField.PageGroup?.Pages.First(x =>
                    x.PageId == validationField.PageId);

                // The existence check compares the rule's Name against property names, but the
                // property is registered under the rule's Path.
                if (!properties.Properties.Any(p =>
                        p.Name.Equals(validationField.Name, StringComparison.InvariantCultureIgnoreCase)))
                {
                    // The getter runs ValidateRuleForHighlighting each time the property is read
                    // and returns the severity (0, 1 or 2); the setter ignores assigned values.
                    properties.Property(validationField.Path, () =>
                        ValidateRuleForHighlighting(validationField, tables, properties), _ => { });
                }
            }
        }

        public void UpdateHighlightProperties(object sender, System.ComponentModel.PropertyChangedEventArgs args,
            Dictionary<string, TableRow> tables, List<string> properties, ChartViewModel chartViewModel,
            IEnumerable<ExtraProperty> extraProperties)
        {
            // A null list is replaced so CanInvokeHighlight can collect affected property names
            // into it.
            properties ??= [];
            // CanInvokeHighlight fills the list and returns true only when at least one dependent
            // property was found and the changed column is not a key column.
            if (CanInvokeHighlight(sender, args, properties, extraProperties))
            {
                // Senders that are not TableRow arrive here as null, so only the change events are
                // raised and the table dictionary is left alone.
                UpdateHighlightProperties(properties, tables, chartViewModel, sender as TableRow);
            }

            // Emptied on every call, including when nothing was invoked, so a caller's reused list
            // starts clean next time.
            properties.Clear();
        }

        private void UpdateHighlightProperties(List<string> invokedProperties, Dictionary<string, TableRow> tables,
            ChartViewModel viewModel, TableRow updatedRow)
        {
            if (updatedRow != null)
            {
                // For these four aliases the stored entry is replaced by the incoming row object
                // itself rather than having values copied into an older row.
                if (updatedRow.TableAliasName.Equals("PR_PROCEDURES") ||
                    updatedRow.TableAliasName.Equals("PR_VITALS") ||
                    updatedRow.TableAliasName.Equals("V_PR_VITALS_FIRST") ||
                    updatedRow.TableAliasName.Equals("V_PR_VITALS_LAST"))
                {
                    tables[updatedRow.TableAliasName] = updatedRow;
                }
            }

            // Entries that already exist keep their object identity: values are copied column by
            // column into the stored row, which keeps references held elsewhere valid.
            if (updatedRow != null && tables.ContainsKey(updatedRow.TableAliasName))
            {
                // Change notifications are suppressed on both rows during the copy, so each
                // assignment does not start another highlight pass; both flags are reset
                // afterwards.
                updatedRow.IsStopRaiseChange = true;
                tables[updatedRow.TableAliasName].IsStopRaiseChange = true;
                foreach (var column in updatedRow.PropertyNames)
                {
                    tables[updatedRow.TableAliasName][column] = updatedRow[column];
                }

                updatedRow.IsStopRaiseChange = false;
                tables[updatedRow.TableAliasName].IsStopRaiseChange = false;
            }
            else if (updatedRow != null)
            {
                // A table seen for the first time is added by reference.
                tables[updatedRow.TableAliasName] = updatedRow;
            }

            // Only the collected dependent paths are refreshed when there are any; otherwise a
            // change event is raised for every property on the model.
            if (invokedProperties is { Count: > 0 })
            {
                invokedProperties.ForEach(x => { viewModel.Properties.RaisePropertyChangedEvent(x); });

            }
            else
            {
                viewModel.Properties.Properties.ForEach(r =>
                {
                    viewModel.Properties.RaisePropertyChangedEvent(r.Name);

                });
            }
        }

        private bool CanInvokeHighlight(object sender, System.ComponentModel.PropertyChangedEventArgs args,
            List<string> properties, IEnumerable<ExtraProperty> extraProperties)
        {
            // Starts from empty strings so the remapping comparisons below still work when the
            // event has no property name or the sender is another type.
            var columnName = string.Empty;
            if (!string.IsNullOrEmpty(args?.PropertyName))
            {
                columnName = args.PropertyName;
            }

            var invokeHighlight = true;
            var tableName = string.Empty;
            // Exact type comparisons, so subclasses of TableRow or NFIRSViewModel leave tableName
            // empty and nothing is collected.
            if (sender.GetType() == typeof(TableRow))
            {
                tableName = (sender as TableRow)?.TableName;
            }
            else if (sender.GetType() == typeof(NFIRSViewModel))
            {
                tableName = (sender as NFIRSViewModel)?.TableName;
            }

            // Renames the table or column, or both, so a change is matched under the name that
            // rule names are built from, since rules are looked up by table name followed directly
            // by column name.
            if (tableName.ToUpper() == "V_LOCATION_REF" && columnName.ToUpper() == "REFTYPE")
            {
                columnName = "REFERRING_TYPE";
            }
            else if (tableName.ToUpper() == "V_LOCATION_REF" && columnName.ToUpper() == "REF_ID")
            {
                tableName = "PR_MAIN";
            }
            else if (tableName.ToUpper() == "V_LOCATION_REC" && columnName.ToUpper() == "REC_ID")
            {
                tableName = "PR_MAIN";
            }
            else if (tableName.ToUpper() == "PR_MAIN" && columnName.ToUpper() == "CCDURATIONNULLABLE")
            {
                columnName = "CCDURATION";
            }
            else if (tableName.ToUpper() == "PR_COMPLAINT" && columnName.ToUpper() == "DURATIONNULLABLE")
            {
                columnName = "DURATION";
            }
            else if (tableName.ToUpper() == "PR_MAIN" && columnName.ToUpper() == "SECDURATIONNULLABLE")
            {
                columnName = "SECDURATION";
            }
            else if (tableName.ToUpper() == "PR_EXAM" && columnName.ToUpper() == "EXAM_VALUE_ID" &&
                     IsHeartAssessment(sender))
            {
                columnName = "ID";
                tableName = "V_PR_NEMSIS3_EXAM_HEART";
            }
            else if (tableName.ToUpper() == "PR_ADDRESS" && columnName.ToUpper() == "COUNTRY")
            {
                tableName = "V_LOCATION_REF";
            }

            // Changes to the PRID or PTID columns still collect dependent properties but make the
            // method return false, so no refresh happens.
            if (columnName.Equals(ColumnStringDeclarations.PRID, StringComparison.InvariantCultureIgnoreCase) ||
                columnName.Equals(ColumnStringDeclarations.PTID, StringComparison.InvariantCultureIgnoreCase))
            {
                invokeHighlight = false;
            }

            if (!string.IsNullOrEmpty(tableName))
            {
                // Matching is a substring test on the concatenation; for example, table "PR_MAIN"
                // with column "CCDURATIONNULLABLE" is remapped above and then looks for rule names
                // containing "PR_MAINCCDURATION".
                var validations = OptiMobileContext.Current.ValidationController.ValidationFields.Values
                    .Where(x => x.Name.Contains(tableName + columnName)).ToList();
                if (validations.Count > 0)
                {
                    validations.ForEach(x => { properties.Add(x.Path); });
                }

                // Extra properties are added when any of their criteria columns equals the changed
                // table and column, ignoring case.
                extraProperties.ForEach(p =>
                {
                    if (p.CriteriaColumns.Any(c =>
                            c.TableName.Equals(tableName, StringComparison.InvariantCultureIgnoreCase) &&
                            c.ColumnName.Equals(columnName, StringComparison.InvariantCultureIgnoreCase)))
                    {
                        properties.Add(p.Name);
                    }
                });
            }

            // Entries already present in the caller's list also count toward the total.
            return invokeHighlight && properties.Count > 0;
        }

        private bool IsHeartAssessment(object sender)
        {
            var heartLocationId = "6";
            // The sender is cast straight to TableRow, and LOCATION_ID is read only when the row's
            // underlying data table has that column.
            if (sender != null && ((TableRow)sender).ToDataRow().Table.Columns.Contains("LOCATION_ID"))
            {
                // The value is compared as a string to the literal in heartLocationId, so a null
                // value or any other value gives false.
                if (((TableRow)sender)["LOCATION_ID"]?.ToString() == heartLocationId)
                {
                    return true;
                }
            }

            return false;
        }

        public void GetValidationFieldForControl(DynamicControlData dynamicControlData, ChartViewModel viewModel,
            string tableName, string columnName)
        {
            // Looks for a table that has multiple rows for its criteria and whose alias and value
            // property match the control's table and column; such controls need their rule chosen
            // by filter values.
            var dynamicTable = viewModel.PageGroups.SelectMany(pg => pg.Tables).FirstOrDefault(t =>
                t.HasMultipleRowsForCriteria &&
                t.AliasName.Equals(dynamicControlData.TableName, StringComparison.InvariantCultureIgnoreCase) &&
                t.ValueProperty.Equals(dynamicControlData.ColumnName, StringComparison.InvariantCultureIgnoreCase));

            if (dynamicTable != null)
            {
                // The first rule whose Name contains the table name and whose Where clauses agree
                // with every filter of the table wins; the loop stops at that rule.
                foreach (var validationField in OptiMobileContext.Current.ValidationController.ValidationFields
                             .Values.Where(x => x.Name.Contains(dynamicTable.TableName)).ToList())
                {
                    var matches = _clauses.Matches(validationField.Where);
                    if (dynamicTable.FilterCriteria.All(filter =>
                        {
                            var criteria = matches
                                .Cast<Match>()
                                .FirstOrDefault(x => x.Value.ToString().ToUpper().Contains(filter.Key));

                            if (criteria == null)
                            {
                                // A filter that no clause mentions counts as satisfied, so a rule
                                // with no usable Where matches any filter set.
                                return true;
                            }

                            var value = criteria.Value;
                            // Removes backslash-quote pairs and spaces; for example, a clause text
                            // "TYPE_ID = 3" becomes "TYPE_ID=3", and "3" is then compared with the
                            // filter value, ignoring case.
                            value = value.Replace("\\'", string.Empty).Replace(" ", string.Empty);
                            if (value.Contains("="))
                            {
                                return string.Equals(value.Split('=')[1], filter.Value.ToString(),
                                    StringComparison.CurrentCultureIgnoreCase);
                            }

                            // Without "=", the clause passes only when it holds "<>" and the text
                            // after it differs from the filter value; any other clause form fails
                            // the filter.
                            return value.Contains("<>") && !string.Equals(value.Replace("<>", "!").Split('!')[1],
                                filter.Value.ToString(), StringComparison.CurrentCultureIgnoreCase);
                        }))
                    {
                        // The shared rule is rebound to the control's table alias and value
                        // property, which changes the table and column later rule evaluations
                        // read.
                        validationField.TableName = dynamicTable.AliasName;
                        validationField.ColumnName = dynamicTable.ValueProperty;
                        dynamicControlData.HighlightPropertyPath = "Properties." + validationField.Path;
                        OptiMobileContext.Current.AllDynamicControls.Add(dynamicControlData);
                        break;
                    }
                }
            }
            else
            {
                // Controls without a criteria table take the first rule whose Name contains table
                // name plus column name; no match means the control gets no highlight path and is
                // not registered.
                var validationField = OptiMobileContext.Current.ValidationController.ValidationFields.Values
                    .FirstOrDefault(x => x.Name.Contains(tableName + columnName));

                if (validationField != null)
                {
                    dynamicControlData.HighlightPropertyPath = "Properties." + validationField.Path;
                    OptiMobileContext.Current.AllDynamicControls.Add(dynamicControlData);
                }
            }
        }

        /// <summary>
        ///     This method is called to handle to actions if criteria is valid
        ///     If criteria is not meet then all the actions are treated inactive and field is considered
        ///     to be valid.
        /// </summary>
        /// <param name="validationField">Is the field which has actions with criteria</param>
        /// <param name="tables">Current tables in memory</param>
        /// <param name="properties">Model properties which may require to change</param>
        private static int ValidateRuleForHighlighting(ValidationField validationField, Dictionary<string, TableRow> tables,
            DynamicModel properties)
        {
            // The criteria pass runs only in the outermost call; nested evaluations triggered by
            // the change events below skip it.
            if (_validateCriteria)
            {
                _validateCriteria = false;
                foreach (var criteria in validationField.Criteria)
                {
                    // Each criterion is evaluated against this field's own table and column, and
                    // the result switches on or off the action with the same Id on the field named
                    // by the criterion.
                    var validatedCriteria = ValidateActionForField(validationField.DataType, criteria, tables,
                        validationField.TableName, validationField.ColumnName);
                    if (_validationFields.TryGetValue(criteria.Name, out var innerField))
                    {
                        var action = innerField.validationActions.FirstOrDefault(x => x.Id == criteria.Id);
                        if (action != null)
                        {
                            action.Active = validatedCriteria;
                            // A switched-off action counts as passing: its summary record is set
                            // to pass and the dependent field's failure mark on its page is
                            // removed.
                            if (!action.Active)
                            {
                                var msg = ValidationSummaryRecords.FirstOrDefault(x => x.ActionId == action.Id.ToString());
                                if (msg != null)
                                {
                                    msg.Pass = true;
                                }

                                innerField.Page?.RemoveFailedValidationControl(innerField.Name);
                                innerField.PageGroup?.SetHighlightStatus();
                            }
                        }

                        // Reset before raising the event; if the event leads to the dependent
                        // field's highlight property being read, that nested call sets the flag
                        // and its actions are not evaluated a second time here.
                        _validated = false;
                        properties.RaisePropertyChangedEvent(innerField.Path);
                        if (!_validated)
                        {
                            ValidateFieldActions(innerField, tables);
                        }
                    }
                }

                // Restored only after every criterion is handled; an exception thrown inside the
                // loop would leave nested evaluation disabled.
                _validateCriteria = true;
            }

            _validated = true;
            // The return value is the severity of this field's own active actions, not of the
            // dependent fields.
            return ValidateFieldActions(validationField, tables);
        }

        private static int ValidateFieldActions(ValidationField validationField, Dictionary<string, TableRow> tables)

        {
            // Severity is the highest of 0 (all pass), 1 (a failing "w" action) or 2 (a failing
            // "r" action); for example, a failing "w" followed by a failing "r" gives 2.
            var severity = 0;
            foreach (var validationAction in validationField.validationActions.Where(x => x.Active))
            {
                var innerSeverity = 0;
                var msg = ValidationSummaryRecords.FirstOrDefault(x =>
                    x.ActionId == validationAction.Id.ToString());
                // A passing action removes the field's failure mark from its page, which also
                // happens when an earlier action of the same field failed.
                if (ValidateActionForField(validationField.DataType, validationAction, tables, validationField.TableName,
                        validationField.ColumnName))
                {
                    validationField.Page?.RemoveFailedValidationControl(validationField.Name);
                    validationField.PageGroup?.SetHighlightStatus();
                    if (msg != null)
                    {
                        msg.Pass = true;
                    }
                }
                else
                {
                    // OnFail codes other than "r" and "w" mark the summary record as failed but
                    // add no page mark and add nothing to the severity.
                    switch (validationAction.OnFail)
                    {
                        case "r":
                            validationField.Page?.AddFailedValidationControl(validationField.Name, 2);
                            validationField.PageGroup?.SetHighlightStatus();
                            innerSeverity = 2;
                            break;
                        case "w":
                            validationField.Page?.AddFailedValidationControl(validationField.Name, 1);
                            validationField.PageGroup?.SetHighlightStatus();
                            innerSeverity = 1;
                            break;
                    }

                    if (msg != null)
                    {
                        msg.Pass = false;
                    }

                    if (innerSeverity > severity)
                    {
                        severity = innerSeverity;
                    }
                }
            }

            return severity;
        }

        internal static bool ValidateActionForField(DataType dataType, ValidationAction validationAction, Dictionary<string, TableRow> tables,
            string tableName, string columnName)
        {
            // Tables are keyed in upper case; when the rule's table is not loaded, the action
            // counts as passing.
            if (tables.TryGetValue(tableName.ToUpper(), out var table))
            {
                var value = table[columnName.ToUpper()];
                switch (validationAction.Operation)
                {
                    case RuleOperations.NotNull:
                        // ToSafeString turns the value into a string first, so whitespace-only
                        // values count as blank.
                        return !string.IsNullOrWhiteSpace(value.ToSafeString());
                    case RuleOperations.IsNull:
                        return string.IsNullOrWhiteSpace(value.ToSafeString());
                    case RuleOperations.Equals:
                        // The comparison is ordinal and case-sensitive against the rule's raw
                        // Value string.
                        return value.ToSafeString().Equals(validationAction.Value);
                    case RuleOperations.NotEquals:
                        return !value.ToSafeString().Equals(validationAction.Value);
                    // Passes when any comma-separated part of the value is one of the
                    // comma-separated codes in the rule value. For example, "1" is not in "10,12".
                    case RuleOperations.In:
                        return value
                            .ToSafeString()
                            .Split(',')
                            .Any(x => validationAction.Value.Split(',').Contains(x));
                    // Passes only when none of the value's comma-separated parts is among the
                    // rule's codes; an empty rule value still contains the empty code, so a blank
                    // value fails.
                    case RuleOperations.NotIn:
                        return !value
                            .ToSafeString()
                            .Split(',')
                            .Any(x => validationAction.Value.Split(',').Contains(x));
                    case RuleOperations.Like:
                        return DataRuleValidators.LikeOperatorValidator(value.ToSafeString(), validationAction);
                    case RuleOperations.NotLike:
                        return DataRuleValidators.NotLikeOperatorValidator(value.ToSafeString(), validationAction);
                    case RuleOperations.LessThen:
                    case RuleOperations.LessThenEqual:
                    case RuleOperations.GreaterThen:
                    case RuleOperations.GreaterThenEqual:
                    case RuleOperations.Minus:
                        // The ordering and Minus operators get the data type and all tables,
                        // presumably so DataRuleValidators can parse the value or reach another
                        // field's table.
                        return DataRuleValidators.LtGtOperatorsValidators(dataType, value, validationAction, tables);
                }
            }

            // Operations the switch does not list also pass.
            return true;
        }

        private void BuildValidationSummary()
        {
            // Clearing first makes the method repeatable: each load replaces the summary instead
            // of adding to it.
            _requiredTables.Clear();
            ValidationSummaryRecords.Clear();
            foreach (var validationField in _validationFields.Values)
            {
                if (!_requiredTables.Contains(validationField.TableName))
                {
                    _requiredTables.Add(validationField.TableName);
                }

                var pageIds = validationField.PageId.Split('.');
                foreach (var validationAction in validationField.validationActions)
                {
                    // One record per action, starting as passing, so FailedValidations stays empty
                    // until ValidateFieldActions marks a failure; ResultType is 1 for "r" and 2
                    // for any other OnFail code.
                    ValidationSummaryRecords.Add(new ValidationSummaryRecord
                    {
                        ActionId = validationAction.Id.ToString(),
                        FieldId = validationAction.FieldId.ToString(),
                        DataErrorSupport = new DataErrorSupport(),
                        ErrorSource = GetSourceType(validationAction.DefineLevel),
                        Field = validationField.DisplayName,
                        Message = GetGenerationLoggerMessage(validationField, validationAction),
                        AltText = validationAction.AltText,
                        PageGroupId = pageIds[0],
                        PageId = validationField.PageId,
                        Path = validationField.PageGroupName + " -> " + validationField.PageName,
                        ResultType = (GenerationLoggerMessageType)(validationAction.OnFail == "r" ? 1 : 2),
                        Pass = true
                    });
                }
            }

        }

        private string GetGenerationLoggerMessage(ValidationField validationField, ValidationAction action)
        {
            var message = new System.Text.StringBuilder();
            // Lines are Path, an optional Rule, Required Action and optional Details; the final
            // Trim drops the trailing line break left by AppendLine.
            message.AppendLine("Path: " + validationField.PageGroupName + " -> " + validationField.PageName);

            if (!string.IsNullOrEmpty(validationField.DisplayName))
            {
                message.AppendLine("Rule: " + validationField.DisplayName);
            }

            message.AppendLine("Required Action: " + GetRequireCorrection(validationField, action));
            if (!string.IsNullOrEmpty(action.AltText))
            {
                message.AppendLine("Details: " + action.AltText);
            }

            return message.ToString().Trim();
        }

        private string GetRequireCorrection(ValidationField validationField, ValidationAction action)
        {
            // Starts from the operator label; for other operations or data types that label is the
            // whole text.
            var requireCorrection = GetOperation(action.Operation);
            int validationFieldId;
            // For Minus, Value holds the id of the other field; for example, "Arrival - Dispatch <
            // 15 minute(s)" comes from a field display name, the name the service returns for that
            // id and DiffValue 15.
            if (action.Operation == RuleOperations.Minus && int.TryParse(action.Value, out validationFieldId))
            {
                requireCorrection = validationField.DisplayName + " - " +
                                    _validationService.GetValidationFieldName(validationFieldId) + " < " +
                                    action.DiffValue + " minute(s)";
            }
            else if (!string.IsNullOrEmpty(validationField.TableName))
            {
                if (validationField.DataType == DataType.Codetable)
                {
                    if (action.Operation == RuleOperations.Equals ||
                        action.Operation == RuleOperations.In ||
                        action.Operation == RuleOperations.NotIn)
                    {
                        // Code names are looked up only when the field's table is known in
                        // metadata with both ID and NAME columns, matching names
                        // case-insensitively.
                        var table = OptiMobileContext.Current.MetadataTables.Any(t =>
                            t.TableName.Equals(validationField.TableName, StringComparison.InvariantCultureIgnoreCase) &&
                                       t.Columns.Any(c => c.ColumnName.Equals("ID", StringComparison.InvariantCultureIgnoreCase)) &&
                                       t.Columns.Any(c => c.ColumnName.Equals("NAME", StringComparison.InvariantCultureIgnoreCase)));
                        if (table)
                        {
                            // Appends the NAME of each row whose ID is among the comma-separated
                            // codes in Value, joined by commas; In and NotIn use " : " as
                            // separator and Equals a single space, so rule value "2,5" gives "Is
                            // One Of : " and then the names of rows 2 and 5.
                            requireCorrection += (action.Operation == RuleOperations.In || action.Operation == RuleOperations.NotIn ? " : " : " ") +
                                                 DataContext.Current.Query(validationField.TableName.ToUpper())
                                                     .Select("NAME", "ID")
                                                     .AsRows()
                                                     .Where(r => action.Value.ToSafeString().Split(",".ToCharArray()).Contains(r["ID"].ToSafeString()))
                                                     .Select(t => t["NAME"].ToSafeString())
                                                     .Join(",");
                        }
                    }
                }
            }

            return requireCorrection;
        }

        private string GetOperation(RuleOperations ruleOperation)
        {
            switch (ruleOperation)
            {
                case RuleOperations.NotNull:
                    return "Not Blank";
                case RuleOperations.IsNull:
                    return "Blank";
                case RuleOperations.In:
                    return "Is One Of";
                case RuleOperations.NotIn:
                    return "Not Contains";
                case RuleOperations.Equals:
                    return "=";
                case RuleOperations.NotEquals:
                    return "!=";
                case RuleOperations.LessThen:
                    return "<";
                case RuleOperations.LessThenEqual:
                    return "<=";
                case RuleOperations.GreaterThen:
                    return ">";
                case RuleOperations.GreaterThenEqual:
                    return ">=";
                case RuleOperations.Like:
                    return "Like";
                case RuleOperations.NotLike:
                    return "Not Like";
                case RuleOperations.Minus:
                    return "-";
                default:
                    // An unlisted operation throws, and because this runs while building the
                    // summary, the exception would stop LoadDataValidationRules.
                    throw new ArgumentOutOfRangeException(nameof(ruleOperation), ruleOperation, null);
            }
        }

        public static string GetSourceType(string source)
        {
            // Any other code, including null, maps to "SYSTEM".
            switch (source)
            {
                case "S":
                    return "SERVICE";
                case "C":
                    return "COMMAND";
                case "R":
                    return "REGION";
                default:
                    return "SYSTEM";
            }
        }
    }
}
