/*
 * Declares validation lookups: a field name by int id, and two string-keyed dictionaries of
 * ValidationField.
 */
using System.Collections.Generic;
using pelsaZo.Application.Controllers;

namespace pelsaZo.Application.Services.Interfaces
{
    public interface IValidationService
    {
        string GetValidationFieldName(int fieldId);
        Dictionary<string, ValidationField> GetValidationFields();
        /// <summary>
        /// Has the same return type as GetValidationFields but is a separate method.
        /// </summary>
        Dictionary<string, ValidationField> GetComparisonFieldsForValidation();
    }
}
