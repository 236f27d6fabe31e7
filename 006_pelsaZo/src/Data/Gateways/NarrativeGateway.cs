/*
 * Reads every pertinent entry recorded for one PRID from a caller-named table and from its
 * _NEGATIVE twin, each joined to a lookup table for narrative text. Each entry is flagged Present
 * or NotPresent according to which table it came from.
 */
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Data;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System; 
using pelsaZo.Data.Gateways.Interfaces;

namespace pelsaZo.Data.Gateways
{
    internal class NarrativeGateway : INarrativeGateway
    {
        /// <summary>
        /// The database abstraction used to build and run each command.
        /// </summary>
        private IDatabase database;

        public NarrativeGateway(IDatabase database)
        {
            this.database = database;
        }

        public IEnumerable<MultiSelectionTable> GetPertinentTableRecord(string tableName, decimal? prid, string lookupName)
        {
            using (new Tracer("NarrativeGateway-GetPertinentTableRecord"))
            {
                // Both table names are placed directly into the SQL text. For tableName PR_X, the
                // first half reads PR_X with Present = 1, and the second half reads PR_X_NEGATIVE
                // with NotPresent = 1.
                var sql =
                    $@"select 0 as [NotPresent],1 as [Present],A.ID ,B.NARRATIVE, A.PRID from {tableName} as A inner join {lookupName} as B on A.ID = B.ID where A.PRID = @PRID union
                              select 1 as [NotPresent],0 as [Present],C.ID ,D.NARRATIVE,C.PRID from {tableName}_NEGATIVE as C inner join {lookupName} as D on C.ID = D.ID where C.PRID = @PRID";

                // PRID is bound as a string, and a null prid becomes an empty string. The columns
                // are read by position: 0 NotPresent, 1 Present, 2 ID, 3 NARRATIVE, while PRID at
                // 4 is not read. ToArray runs the query inside the Tracer scope.
                return database.CreateCommand(sql)
                               .AddParameter("@PRID", DbType.String, prid?.ToString() ?? string.Empty)
                               .AsResult(r =>
                                                            new MultiSelectionTable()
                                                            {
                                                                Present = r.GetValueNullableInt(1),
                                                                NotPresent =r.GetValueNullableInt(0),
                                                                Id = r.GetValue<decimal?>(2),
                                                                Name = r.GetValue<string>(3)

                                                            }).ToArray() ;
            }
        }
    }
}
