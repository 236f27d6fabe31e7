/*
 * Returns validation rules, fields, criteria and comparison fields as DataTables, and a field name
 * by int id.
 */
using System.Data;

namespace pelsaZo.Data.Gateways.Interfaces
{
    public interface IValidationGateway
    {
        string GetValidationFieldName(int fieldId);

        DataTable GetValidationRules();

        DataTable GetComparisonFieldsForValidation();

        DataTable GetValidationRuleCriteria(int ruleId);

        DataTable GetValidationFields();

        DataTable GetValidationFieldCriteria();
    }
}
