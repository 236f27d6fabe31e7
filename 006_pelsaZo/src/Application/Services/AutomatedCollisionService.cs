using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Data.Gateways.Interfaces;
using pelsaZo.Data.Repositories;
using System.Collections.Generic;
using System.Linq;

namespace pelsaZo.Application.Services
{
    /// <summary>
    /// Motor vehicle (automated collision) data of a chart: the PR_MVI row is read and written
    /// through DataContext.Current.
    /// </summary>
    class AutomatedCollisionService : IAutomatedCollisionService
    {
        IAutomatedCollisionGateway _automatedCollisionGateway;

        public AutomatedCollisionService(IAutomatedCollisionGateway automatedCollisionGateway)
        {
            _automatedCollisionGateway = automatedCollisionGateway;
        }

        /// <summary>
        /// A null value in criteriaColumn inserts the row; any other value updates the rows whose
        /// criteriaColumn equals it.
        /// </summary>
        public bool SaveMVIDetails(TableRow mviDetails, string criteriaColumn, string tableName, string columnToBeUpdatedWithIdentity)
        {
            int recordsAffected;
            if (mviDetails.Value(criteriaColumn.ToUpper()) == null)
            {
                recordsAffected = string.IsNullOrEmpty(columnToBeUpdatedWithIdentity)
                    ? DataContext.Current.Query(tableName).Insert(mviDetails).AsNonQuery()
                    : DataContext.Current.Query(tableName).Insert(mviDetails).AsNonQuery(columnToBeUpdatedWithIdentity);
            }
            else
            {
                recordsAffected = DataContext.Current.Query(tableName).Update(mviDetails).Where(new Dictionary<string, object>() { { criteriaColumn.ToUpper(), mviDetails.Value(criteriaColumn.ToUpper()) } }).AsNonQuery();
            }
            return recordsAffected > 0;
        }

        /// <summary>
        /// The stored PR_MVI row of the chart, or an empty row shaped like the table.
        /// </summary>
        public TableRow GetEditableMVIDetails(decimal? prid)
        {
            var details = prid.HasValue
                ? DataContext.Current.Query(TableStringDeclarations.PR_MVI).SelectAllColumns().Where(new { PRID = prid.Value }).AsRows().FirstOrDefault()
                : null;

            return details ?? DataContext.Current.Query(TableStringDeclarations.PR_MVI).SelectAllColumns().EmptyRow();
        }
    }
}
