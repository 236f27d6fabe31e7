/*
 * Reads lookup pairs of patient records linked to a parent record, and deletes rows from a named
 * table. Both methods run their SQL through the injected IDatabase, building the command, binding
 * parameters and executing it in one fluent chain. The gateway keeps no state besides that
 * database reference.
 */
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Data;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using pelsaZo.Data.Gateways.Interfaces;

namespace pelsaZo.Data.Gateways
{
    internal class AssociatedPatientsGateway : IAssociatedPatientsGateway
    {
        /// <summary>
        /// Supplied once by the constructor and used by every query in this gateway.
        /// </summary>
        private IDatabase database;

        #region CONSTRUCTORS

        public AssociatedPatientsGateway(IDatabase database)
        {
            this.database = database;
        }
        #endregion  // CONSTRUCTORS

        #region PUBLIC METHODS

        /// <summary>
        ///to get other patient download details
        /// </summary>
        /// <returns>Get list of options</returns>
        public IEnumerable<LookupValue> GetPatientsBasedOnDispatchedId(decimal parent_prid , decimal prid)
        {
            // Each row's column 0 becomes the display text and column 1 the numeric value. If the
            // trimmed text is exactly ",", for example a join of two empty parts, Display is set
            // to an empty string. Otherwise the untrimmed original text is kept. ToArray reads all
            // rows into an array before the Tracer scope closes.
            using (new Tracer("AssociatedPatientsGateway-GetPatientsBasedOnDispatchedId"))
            {               
                return database
                    .CreateCommand(telviRo.Data.Gateways.GatewayQueriesResource.GetPatientBasedOnDispatchedId)
                    .AddParameter("@PARENT_PRID", DbType.Int64, parent_prid)
                    .AddParameter("@PRID", DbType.String, prid)
                    .AsResult(d => new LookupValue
                    {
                        Display = d.GetValue<string>(0).ToSafeString().Trim() == "," ? string.Empty : d.GetValue<string>(0),
                        Value = d.GetValue<decimal>(1)
                    }).ToArray();
            }
        }

        /// <summary>
        /// To delete records from SQLITE DB
        /// </summary>
        /// <param name="tableName">gets table name</param>
        /// <param name="whereClause">gets where cluse</param>
        /// <returns>returns table row deletion</returns>

        public bool DeleteRow(string tableName, string whereClause)
        {
            // The statement is built by joining tableName and whereClause straight into the SQL
            // text. The result is true only when at least one row was removed, so a clause that
            // matches nothing returns false.
            return database.CreateCommand("Delete from " + tableName + " where " + whereClause).AsNonQuery() > 0;
        }
        #endregion  // PUBLIC METHODS
    }
}
