using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Data.Gateways.Interfaces;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using System.Collections.Generic;
using System.Linq;

namespace pelsaZo.Application.Services
{
    /// <summary>
    /// Chart builder (CBE) defaults of a page: the page id, the default texts and roles come from
    /// the gateway, the user's saved defaults are rows read and written through DataContext.Current.
    /// </summary>
    class CBDefaultService : ICBDefaultService
    {
        ICBDefaultGateway _cbDefaultGateway;

        public CBDefaultService(ICBDefaultGateway cbDefaultGateway)
        {
            _cbDefaultGateway = cbDefaultGateway;
        }

        public decimal GetSelectedPageId(string pageDisplayName)
        {
            return _cbDefaultGateway.GetSelectedPageId(pageDisplayName);
        }

        /// <summary>
        /// First match, or the first row when criteria is empty, else an empty row shaped like the
        /// table.
        /// </summary>
        public TableRow GetTableRow(string tableName, Dictionary<string, object> criteria)
        {
            var row = criteria.Keys.Count > 0 ? DataContext.Current.Query(tableName).SelectAllColumns().Where(criteria).AsRows().FirstOrDefault() : DataContext.Current.Query(tableName).SelectAllColumns().AsRows().FirstOrDefault();

            return row ?? DataContext.Current.Query(tableName).SelectAllColumns().EmptyRow();
        }

        /// <summary>
        /// A null value in criteriaColumn inserts the row; any other value updates the rows whose
        /// criteriaColumn equals it.
        /// </summary>
        public bool SaveTableRow(TableRow tableRow, string tableName, string criteriaColumn, string columnToBeUpdatedWithIdentity)
        {
            int recordsAffected;
            if (tableRow.Value(criteriaColumn.ToUpper()) == null)
            {
                recordsAffected = string.IsNullOrEmpty(columnToBeUpdatedWithIdentity)
                    ? DataContext.Current.Query(tableName).Insert(tableRow).AsNonQuery()
                    : DataContext.Current.Query(tableName).Insert(tableRow).AsNonQuery(columnToBeUpdatedWithIdentity);
            }
            else
            {
                recordsAffected = DataContext.Current.Query(tableName).Update(tableRow).Where(new Dictionary<string, object>() { { criteriaColumn.ToUpper(), tableRow.Value(criteriaColumn.ToUpper()) } }).AsNonQuery();
            }
            return recordsAffected > 0;
        }

        public CBDefault[] GetValuesForSelectedId(int selectedPageId)
        {
            return _cbDefaultGateway.GetValuesForSelectedId(selectedPageId);
        }

        public CBDefault[] GetCBDefaultRole()
        {
            return _cbDefaultGateway.GetCBDefaultRole();
        }

        public string GetPreviousSelectedPageName(int selectedPageId)
        {
            return _cbDefaultGateway.GetPreviousSelectedPageName(selectedPageId);
        }
    }
}
