/*
 * Reads quick-action button layouts for a record identified by prid, plus per-procedure usage
 * history, through the injected IDatabase and command text held in GatewayQueriesResource. Each
 * button loader runs one layout query. For every returned row it then calls GetCountPerProcedure
 * and GetMaxDatePerProcedure with that row's category and action, so n buttons cost up to 2n extra
 * queries. GetQuickActionHistory lists dated entries, matched either by procedure or, when no
 * procedure name is given, by comments text. The database handle is the only state.
 */
using telviRo.Data.Gateways;
using pelsaZo.Data.Gateways.Interfaces;
using pelsaZo.Domain;
using pelsaZo.Framework.Data;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Data;
using System.Linq;

namespace pelsaZo.Data.Gateways
{
    [Export(typeof(IQuickActionGateway))]
    internal class QuickActionGateway : IQuickActionGateway
    {
        /// <summary>
        /// Set once by the importing constructor; every query in the class goes through it.
        /// </summary>
        private IDatabase database;

        [ImportingConstructor]
        public QuickActionGateway(IDatabase database)
        {
            this.database = database;
        }

        /// <summary>
        /// Columns are read by position, so the column order of GetAllQuickActionDetails must match
        /// the indices below. prid is not sent with this query; it only feeds the two per-row
        /// lookups.
        /// </summary>
        public QuickActionButton[] GetQuickActionDetails(decimal actionId, decimal prid)
        {
            // TimeLimit is column 8 multiplied by 60, so a stored 5 becomes 300, while MaxTime
            // (column 9) is taken as is. Columns 4 and 5 are read again to feed the count and
            // latest-date lookups.
            return database.CreateCommand(GatewayQueriesResource.GetAllQuickActionDetails)
                           .AddParameter("@ACTIONID", DbType.Int32, actionId)
                           .AsResult(q => new QuickActionButton
                           {
                               ButtonRow = q.GetValue<decimal>(0),
                               ButtonColumn = q.GetValue<decimal>(1),
                               MajorTitle = q.GetValue<string>(2),
                               MinorTitle = q.GetValue<string>(3),
                               ProcedureCategory = q.GetValue<string>(4),
                               ProcedureAction = q.GetValue<string>(5),
                               ProcedureComments = q.GetValue<string>(6),
                               ProcedureInfo = q.GetValue<string>(7),
                               TimeLimit = q.GetValue<decimal>(8) * 60,
                               MaxTime = q.GetValue<decimal>(9),
                               ProcCount = GetCountPerProcedure(prid, q.GetValue<String>(4), q.GetValue<String>(5)),
                               TimeLast = GetMaxDatePerProcedure(prid, q.GetValue<String>(4), q.GetValue<String>(5)),
                               ButtonType = q.GetValue<decimal>(10),
                           }).ToArray();
        }

        public QuickActionButton[] GetQuickActionDetailsByID(decimal Id, decimal prid)
        {
            return database.CreateCommand(GatewayQueriesResource.GetAllQuickActionDetailsByID)
                           .AddParameter("@ID", DbType.Int32, Id)
                           .AsResult(q => new QuickActionButton
                           {
                               ButtonRow = q.GetValue<decimal>(0),
                               ButtonColumn = q.GetValue<decimal>(1),
                               MajorTitle = q.GetValue<string>(2),
                               MinorTitle = q.GetValue<string>(3),
                               ProcedureCategory = q.GetValue<string>(4),
                               ProcedureAction = q.GetValue<string>(5),
                               ProcedureComments = q.GetValue<string>(6),
                               ProcedureInfo = q.GetValue<string>(7),
                               TimeLimit = q.GetValue<decimal>(8) * 60,
                               MaxTime = q.GetValue<decimal>(9),
                               ProcCount = GetCountPerProcedure(prid, q.GetValue<String>(4), q.GetValue<String>(5)),
                               TimeLast = GetMaxDatePerProcedure(prid, q.GetValue<String>(4), q.GetValue<String>(5)),
                               ButtonType = q.GetValue<decimal>(10),
                           }).ToArray();
        }

        public decimal GetCountPerProcedure(decimal prid, string procedureName, string procedureAction)
        {
            // A row with no category or action gets 0 without a database call.
            if (string.IsNullOrEmpty(procedureName) || string.IsNullOrEmpty(procedureAction))
            {
                return 0m;
            }

            // The int scalar widens implicitly to the decimal return type.
            return database.CreateCommand(GatewayQueriesResource.GetCountPerProcedure)
                           .AddParameter("@PRID", DbType.Int32, prid)
                           .AddParameter("@PROCEDURENAME", DbType.String, procedureName)
                           .AddParameter("@PROCEDUREACTION", DbType.String, procedureAction)
                           .AsScalar<int>();
        }

        public IEnumerable<QuickActionHistoryButton> GetQuickActionHistory(decimal prid, string procedureName, string procedureAction, string comments)
        {
            // Captured by the row-mapping lambda, so rows are numbered 1, 2, 3 … in the order they
            // are mapped.
            int srNo = 0;

            // A non-empty procedure name selects the procedure-based query. Otherwise rows are
            // matched on comments alone, and procedureAction is ignored.
            if (!string.IsNullOrEmpty(procedureName))
            {
                return database.CreateCommand(GatewayQueriesResource.GetProcedurePerQuickAction)
                      .AddParameter("@PRID", DbType.Int32, prid)
                      .AddParameter("@PROCEDURENAME", DbType.String, procedureName.ToSafeString())
                      .AddParameter("@PROCEDUREACTION", DbType.String, procedureAction.ToSafeString())
                      .AsResult(q => new QuickActionHistoryButton
                      {
                          Dt = q.GetValue<DateTime>(0),
                          SrNo = ++srNo,
                      });
            }
            else
            {
                return database.CreateCommand(GatewayQueriesResource.GetProcedurePerQuickActionByVitals)
                      .AddParameter("@PRID", DbType.Int32, prid)
                      .AddParameter("@COMMENTS", DbType.String, comments.ToSafeString())
                      .AsResult(q => new QuickActionHistoryButton
                      {
                          Dt = q.GetValue<DateTime>(0),
                          SrNo = ++srNo,
                      });
            }
        }

        /// <summary>
        /// Returns null when either key is empty, and also when the scalar is null or cannot be
        /// parsed as a date.
        /// </summary>
        public DateTime? GetMaxDatePerProcedure(decimal prid, string procedureName, string procedureAction)
        {
            if (string.IsNullOrEmpty(procedureName) || string.IsNullOrEmpty(procedureAction))
            {
                return null;
            }

            // The scalar is fetched as object and turned into text, so a null result reaches
            // TryParse as a null string.
            var maxDate = database.CreateCommand(GatewayQueriesResource.GetMaxDatePerProcedure)
                           .AddParameter("@PRID", DbType.Int32, prid)
                           .AddParameter("@PROCEDURENAME", DbType.String, procedureName)
                           .AddParameter("@PROCEDUREACTION", DbType.String, procedureAction)
                           .AsScalar<object>()?.ToString();
            
            // TryParse uses the current culture. On any failure, including a null string, dtFormat
            // is left at DateTime.MinValue, whose year is 1.
            DateTime.TryParse(maxDate, out var dtFormat);

            // Year 1 is read as "no date", which turns every failed parse into null.
            return dtFormat.Year == 1 ? (DateTime?)null : dtFormat;
        }

        /// <summary>
        /// The scalar comes back untyped and is converted by GetDecimal.
        /// </summary>
        public decimal GetMaxEventIdPrVitals(decimal prid)
        {
            return database.CreateCommand(GatewayQueriesResource.GetMaxEventIdPrVitals)
                           .AddParameter("@PRID", DbType.Int32, prid)
                           .AsScalar<object>().GetDecimal();
        }
    }
}
