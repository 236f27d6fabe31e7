/*
 * Reads single rows for the enzymes chart directly through DataContext.Current, with no gateway
 * involved. Each method returns the first matching row. When no row matches, it returns an empty
 * row built from the table's columns, so callers never receive null.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Data.Gateways.Interfaces;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;

namespace pelsaZo.Application.Services
{
    public class PatientChartEnzymesService : IPatientChartsEnzymesService
    {
        public TableRow GetTableRow(string tableName, Dictionary<string, object> criteria)
        {
            TableRow dataRow = null;
            // With no criteria keys, the first row of the whole table is taken.
            if (criteria.Keys.Count > 0)
            {
                dataRow = DataContext.Current.Query(tableName).SelectAllColumns().Where(criteria).AsRows().FirstOrDefault();
            }
            else
            {
                dataRow = DataContext.Current.Query(tableName).SelectAllColumns().AsRows().FirstOrDefault();
            }
            if (dataRow != null) return dataRow;
            return DataContext.Current.Query(tableName).SelectAllColumns().EmptyRow();
        }
        public TableRow GetLabsData(decimal prid)
        {
            TableRow dataRow = null;
            // The labs row is matched on PRID, with an anonymous object supplying the criteria
            // instead of a dictionary. Only the first match is kept.
            dataRow = DataContext.Current.Query(TableStringDeclarations.PR_LABS).SelectAllColumns().Where(new { PRID = prid }).AsRows().FirstOrDefault();
            if (dataRow != null) return dataRow;
            return DataContext.Current.Query(TableStringDeclarations.PR_LABS).SelectAllColumns().EmptyRow();
        }
    }
}
