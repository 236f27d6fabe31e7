/*
 * Fetches validation rules, fields, field criteria and comparison fields as raw DataTables, plus a
 * single field name as a string. Each method runs one query from GatewayQueriesResource on the
 * injected database handle.
 */
using System;
using telviRo.Data.Gateways;
using pelsaZo.Data.Gateways.Interfaces;
using pelsaZo.Framework.Data;
using System.Data;

namespace pelsaZo.Data.Gateways
{
    public class ValidationGateway : IValidationGateway
    {
        private IDatabase _database;

        public ValidationGateway(IDatabase database)
        {
            _database = database;
        }

        /// <summary>
        /// The field id is sent as Int32, and the scalar is passed through ToSafeString before it
        /// is returned.
        /// </summary>
        public string GetValidationFieldName(int fieldId)
        {
            return (_database.CreateCommand(GatewayQueriesResource.GetValidationFieldName).AddParameter("@FIELD_ID", DbType.Int32, fieldId).AsScalar<string>()).ToSafeString();
        }
        public DataTable GetValidationRules()
        {
            return _database.CreateCommand(GatewayQueriesResource.GetValidationRules).AsDataTable();
        }

        public DataTable GetComparisonFieldsForValidation()
        {
            return _database.CreateCommand(GatewayQueriesResource.GetComparisonFieldsForValidation).AsDataTable();
        }

        public DataTable GetValidationRuleCriteria(int ruleId)
        {
            return _database.CreateCommand(GatewayQueriesResource.GetValidationRuleCriterias).AddParameter("@RULE_ID", DbType.Int32, ruleId).AsDataTable();
        }

        public DataTable GetValidationFieldCriteria()
        {
            return _database.CreateCommand(GatewayQueriesResource.GetValidationFieldCriterias).AsDataTable();
        }
        public DataTable GetValidationFields()
        {
            return _database.CreateCommand(GatewayQueriesResource.GetValidationFields).AsDataTable();
        }
    }
}
