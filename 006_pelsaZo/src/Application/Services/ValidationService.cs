/*
 * Turns validation configuration, read through the validation gateway as DataTables, into
 * dictionaries of ValidationField objects. GetValidationFields makes two passes over one
 * dictionary keyed by field name. The field rows go first and add actions to each field's
 * validationActions; the criteria rows follow and add actions to each field's Criteria. Either
 * pass builds a field from the current row the first time a name appears, and later rows with that
 * name attach to that field. Short database codes for data types and comparison operators are
 * mapped to enums along the way, and comparison fields are loaded separately and keyed by field
 * ID.
 */
using System.Collections.Generic;
using System.Data;
using pelsaZo.Application.Controllers;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Data.Gateways.Interfaces;

namespace pelsaZo.Application.Services
{
    public class ValidationService : IValidationService
    {
        private IValidationGateway _validationGateway;

        public ValidationService(IValidationGateway validationGateway)
        {
            _validationGateway = validationGateway;
        }


        public string GetValidationFieldName(int fieldId)
        {
            return _validationGateway.GetValidationFieldName(fieldId);
        }

        /// <summary>
        /// This is the second pass of GetValidationFields. It adds one criteria action per row to
        /// the field named in the row's NAME column, and creates that field from the criteria row
        /// itself when no earlier row used the name. It modifies the given dictionary in place and
        /// returns it.
        /// </summary>
        private Dictionary<string, ValidationField> GetCriteriaForField(DataTable criterias, Dictionary<string, ValidationField> validationFields)
        {
            foreach (DataRow criteriaRow in criterias.Rows)
            {
                ValidationField validationField;
                if (!validationFields.TryGetValue(criteriaRow[ColumnStringDeclarations.NAME].ToString(), out validationField))
                {
                    // A field created here takes its Id, FieldId, table and page data from this
                    // criteria row. If its Name is already a key, the row is skipped and no action
                    // is added.
                    validationField = CreateValidationField(criteriaRow);
                    if (validationFields.ContainsKey(validationField.Name))
                    {
                        continue;
                    }
                    validationFields.Add(validationField.Name, validationField);
                }

                // Every numeric column here goes through int.Parse, so an empty or non-numeric
                // AFFECTED_RULE_ID throws FormatException instead of leaving RuleId unset.
                validationField.Criteria.Add(new ValidationAction
                {
                    Id = int.Parse(criteriaRow[ColumnStringDeclarations.AFFECTED_ID].ToString()),
                    RuleId = int.Parse(criteriaRow[ColumnStringDeclarations.AFFECTED_RULE_ID].ToString()),
                    FieldId = int.Parse(criteriaRow[ColumnStringDeclarations.AFFECTED_FIELD_ID].ToString()),
                    Name = criteriaRow[ColumnStringDeclarations.AFFECTED_NAME].ToString(),
                    Operation = SetRuleOperation(criteriaRow[ColumnStringDeclarations.COMP_OP].ToString()),
                    Value = criteriaRow[ColumnStringDeclarations.comp_value].ToString(),
                    WarnMethod = criteriaRow[ColumnStringDeclarations.WARN_METHOD].ToString(),
                    DiffValue = criteriaRow[ColumnStringDeclarations.DIFF_VALUE].ToString()
                });
            }

            return validationFields;
        }

        /// <summary>
        /// Builds a separate dictionary keyed by the string form of the field ID, for example ID 42
        /// gives key "42". Add throws ArgumentException if two rows carry the same ID.
        /// </summary>
        public Dictionary<string, ValidationField> GetComparisonFieldsForValidation()
        {
            Dictionary<string, ValidationField> Comparisons = new Dictionary<string, ValidationField>();

            DataTable comparisonFields = _validationGateway.GetComparisonFieldsForValidation();
            foreach (DataRow fieldsRow in comparisonFields.Rows)
            {
                ValidationField validationField = new ValidationField();
                validationField.FieldId = int.Parse(fieldsRow[ColumnStringDeclarations.ID].ToString());
                validationField.TableName = fieldsRow[ColumnStringDeclarations.TABLE_NAME].ToString();
                validationField.ColumnName = fieldsRow[ColumnStringDeclarations.COLUMN_NAME].ToString();
                Comparisons.Add(validationField.FieldId.ToString(), validationField);
            }
            return Comparisons;
        }

        /// <summary>
        /// Field rows must be processed before criteria rows, because criteria attach to fields by
        /// name. A name already loaded keeps the table and page data from its first field row.
        /// </summary>
        public Dictionary<string, ValidationField> GetValidationFields()
        {
            Dictionary<string, ValidationField> validationFields = new Dictionary<string, ValidationField>();

            validationFields = CreateValidationFields(_validationGateway.GetValidationFields(), validationFields);
            validationFields = GetCriteriaForField(_validationGateway.GetValidationFieldCriteria(), validationFields);

            return validationFields;
        }


        /// <summary>
        /// Creates one ValidationField per distinct NAME, and every row, including the first for a
        /// name, contributes a ValidationAction. For example, three rows named "Age" give one field
        /// with three actions. The dictionary passed in is modified in place and also returned.
        /// </summary>
        public Dictionary<string, ValidationField> CreateValidationFields(DataTable fields, Dictionary<string, ValidationField> validationFields)
        {
            foreach (DataRow fieldsRow in fields.Rows)
            {
                ValidationField validationField;
                if (!validationFields.TryGetValue(fieldsRow[ColumnStringDeclarations.NAME].ToString(), out validationField))
                {
                    validationField = CreateValidationField(fieldsRow);
                    if (validationFields.ContainsKey(validationField.Name))
                    {
                        continue;
                    }
                    validationFields.Add(validationField.Name, validationField);
                }

                // Active is true only for the exact text "1"; "0", "true", "Y" or an empty value
                // all give false.
                ValidationAction validationAction = new ValidationAction
                {
                    Id = int.Parse(fieldsRow[ColumnStringDeclarations.ID].ToString()),
                    FieldId = int.Parse(fieldsRow[ColumnStringDeclarations.FIELD_ID].ToString()),
                    OnFail = fieldsRow[ColumnStringDeclarations.ON_FAIL].ToString(),
                    DefineId = int.Parse(fieldsRow[ColumnStringDeclarations.define_id].ToString()),
                    DefineLevel = fieldsRow[ColumnStringDeclarations.define_level].ToString(),
                    Operation = SetRuleOperation(fieldsRow[ColumnStringDeclarations.COMP_OP].ToString()),
                    Value = fieldsRow[ColumnStringDeclarations.comp_value].ToString(),
                    DiffValue = fieldsRow[ColumnStringDeclarations.DIFF_VALUE].ToString(),
                    WarnMethod = fieldsRow[ColumnStringDeclarations.WARN_METHOD].ToString(),
                    AltText = fieldsRow[ColumnStringDeclarations.ALT_TEXT].ToString(),
                    Active = fieldsRow[ColumnStringDeclarations.ACTIVE].ToString() == "1",
                    

                };
                // RULE is optional: TryParse leaves RuleId at its default when the column is empty
                // or not an integer. The other numeric columns use int.Parse and throw on such
                // input.
                int ruleId;
                if (int.TryParse(fieldsRow[ColumnStringDeclarations.RULE].ToString(), out ruleId))
                {
                    validationAction.RuleId = ruleId;
                }
                validationField.validationActions.Add(validationAction);
            }
            return validationFields;
        }

        /// <summary>
        /// Builds a field from the columns that field rows and criteria rows share, with both
        /// action lists empty. Path prefixes the name, so the name "Age" gives "DATAHIGHLIGHT_Age".
        /// </summary>
        public ValidationField CreateValidationField(DataRow fieldsRow)
        {
            string tableName = fieldsRow[ColumnStringDeclarations.TABLE_NAME].ToString();
            string validationFieldName = fieldsRow[ColumnStringDeclarations.NAME].ToString();
            // Rows naming table PR_PTMAIN are redirected to PT_MAIN; every other table name is
            // used as read.
            if (fieldsRow[ColumnStringDeclarations.TABLE_NAME].ToString() == "PR_PTMAIN")
            {
                tableName = "PT_MAIN";
            }

            return new ValidationField
            {
                Id = int.Parse(fieldsRow[ColumnStringDeclarations.ID].ToString()),
                FieldId = int.Parse(fieldsRow[ColumnStringDeclarations.FIELD_ID].ToString()),
                Name = validationFieldName,
                Where = fieldsRow[ColumnStringDeclarations.CUSTOM_WHERE].ToString(),
                TableName = tableName,
                ColumnName = fieldsRow[ColumnStringDeclarations.COLUMN_NAME].ToString(),
                DataType = SetDataType(fieldsRow[ColumnStringDeclarations.DATA_TYPE].ToString()),
                PageId = fieldsRow[ColumnStringDeclarations.PAGE_ID].ToString(),
                PageGroupName = fieldsRow[ColumnStringDeclarations.PAGE_GROUP_NAME].ToString(),
                PageName = fieldsRow[ColumnStringDeclarations.PAGE_NAME].ToString(),
                DisplayName = fieldsRow[ColumnStringDeclarations.DISP_NAME].ToString(),
                Path = "DATAHIGHLIGHT_" + validationFieldName,
                validationActions = new List<ValidationAction>(),
                Criteria = new List<ValidationAction>(),

            };
        }

        /// <summary>
        /// Maps one-letter type codes case-sensitively. "v" and any unlisted code, such as "V" or
        /// "", both give StringText.
        /// </summary>
        private DataType SetDataType(string dataType)
        {
            switch (dataType)
            {
                case "i": return DataType.Image;
                case "c": return DataType.Codetable;
                case "b": return DataType.Boolean;
                case "s": return DataType.SearchField;
                case "d": return DataType.Date;
                case "n": return DataType.Numeric;
                case "v": return DataType.StringText;
                case "x": return DataType.Special;
                default: return DataType.StringText;
            }
        }

        /// <summary>
        /// Matches the exact operator text case-sensitively. Any text not listed, such as "&gt;=",
        /// "&lt;=" or lowercase "in", maps to NotNull, the same result as "IS NOT NULL".
        /// </summary>
        private RuleOperations SetRuleOperation(string operation)
        {
            switch (operation)
            {
                case "IN": return RuleOperations.In;
                case "NOT IN": return RuleOperations.NotIn;
                case "=": return RuleOperations.Equals;
                case "<>": return RuleOperations.NotEquals;
                case "<": return RuleOperations.LessThen;
                case ">": return RuleOperations.GreaterThen;
                case "LIKE": return RuleOperations.Like;
                case "NOT LIKE": return RuleOperations.NotLike;
                case "IS NULL": return RuleOperations.IsNull;
                case "IS NOT NULL": return RuleOperations.NotNull;
                case "-": return RuleOperations.Minus;
                default: return RuleOperations.NotNull;
            }
        }
    }
}
