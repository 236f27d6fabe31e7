// Stand-in for NemsisDetermination.SQLite.DeterminationFactory (the maker's NEMSIS determination library, absent): the
// engine over the local SQLite database. A chart is exported for every dataset configured with a current version in
// TB_NEMSIS3_DATASET_CONFIG, and for BILL when its service has a NEMSIS version in SERVICES_BILLING; a PRID with no
// PR_MAIN row has none.
using System.Collections.Generic;
using System.Data;
using NemsisDetermination.Contracts;

namespace NemsisDetermination.SQLite
{
    public static class DeterminationFactory
    {
        public static IDatasetDetermination CreateDeterminationEngine(ClientConfiguration configuration)
        {
            return new DatasetDetermination(configuration.Connection);
        }

        private class DatasetDetermination : IDatasetDetermination
        {
            private const string DatasetsQuery =
                "SELECT DISTINCT c.DATASET FROM TB_NEMSIS3_DATASET_CONFIG c, PR_MAIN p " +
                "WHERE p.PRID = @PRID AND c.DATASET IS NOT NULL AND IFNULL(c.CURRENT_VERSION, '') <> '' " +
                "UNION SELECT 'BILL' FROM PR_MAIN p JOIN SERVICES_BILLING b ON b.SERVICE_ID = p.SERVICE_ID " +
                "WHERE p.PRID = @PRID AND IFNULL(b.NEMSIS_VERSION, '') <> '' ORDER BY 1";

            private readonly IDbConnection connection;

            public DatasetDetermination(IDbConnection connection)
            {
                this.connection = connection;
            }

            public IEnumerable<string> GetNemsisDatasetInfoCollection(ulong prid)
            {
                bool opened = this.connection.State != ConnectionState.Open;
                if (opened)
                {
                    this.connection.Open();
                }

                try
                {
                    using (var command = this.connection.CreateCommand())
                    {
                        command.CommandText = DatasetsQuery;
                        var parameter = command.CreateParameter();
                        parameter.ParameterName = "@PRID";
                        parameter.Value = (long)prid;
                        command.Parameters.Add(parameter);
                        var datasets = new List<string>();
                        using (var reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                datasets.Add(reader.GetString(0));
                            }
                        }

                        return datasets;
                    }
                }
                finally
                {
                    if (opened)
                    {
                        this.connection.Close();
                    }
                }
            }
        }
    }
}
