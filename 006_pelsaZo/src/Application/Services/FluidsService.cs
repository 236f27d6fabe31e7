/*
 * Loads and saves single rows of the fluids and patient main tables for editing, and passes fluid
 * intake and output lists through from the IFluidGateway. The loaders query DataContext.Current by
 * table name and fall back to an empty row when no id is given or nothing matches, so an editor
 * always receives a row. SaveFluids then inserts when the row's key column is null and updates
 * otherwise. An empty row saved after editing therefore takes the insert path while its key is
 * still null.
 */
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Domain;
using pelsaZo.Data.Repositories;
using pelsaZo.Data.Gateways.Interfaces;
using System.Data;
using System.Collections.Generic;
using System.Linq;

namespace pelsaZo.Application.Services
{
    class FluidsService : IFluidsService
    {
        /// <summary>
        /// Used only by the intake and output collection methods; the row methods go straight to
        /// DataContext.Current.
        /// </summary>
        private IFluidGateway fluidGateway;

        public FluidsService(IFluidGateway fluidGateway)
        {
            this.fluidGateway = fluidGateway;
        }

        /// <summary>
        /// Gets the edit-able fluids.
        /// </summary>
        /// <param name="prid">The prid.</param>
        /// <returns></returns>
        public TableRow GetEditableFluids(decimal? prid)
        {

            TableRow fluidsTable = null;

            // A null prid skips the query entirely, so fluidsTable stays null and the empty row
            // below is returned.
            if (prid.HasValue)
            {
                fluidsTable = DataContext.Current.Query(TableStringDeclarations.PR_FLUIDS)
                                .SelectAllColumns()
                                .Where(new { PRID = prid.Value })
                                .AsRows().FirstOrDefault();

            }

            // EmptyRow builds a row from the table's selected columns instead of a stored record,
            // which is why callers never receive null here.
            if (fluidsTable == null)
                return DataContext.Current.Query(TableStringDeclarations.PR_FLUIDS).SelectAllColumns().EmptyRow();

            return fluidsTable;
        }
        /// <summary>
        /// Gets the edit-able PTDemographics.
        /// </summary>
        /// <param name="ptid">The ptid.</param>
        /// <returns></returns>
        public TableRow GetEditablePTMain(decimal? ptid)
        {

            TableRow DemoTable = null;

            // Same pattern as GetEditableFluids, keyed on PTID against the patient main table.
            if (ptid.HasValue)
            {
                DemoTable = DataContext.Current.Query(TableStringDeclarations.PT_MAIN)
                                .SelectAllColumns()
                                .Where(new { PTID = ptid.Value })
                                .AsRows().FirstOrDefault();

            }

            if (DemoTable == null)
                return DataContext.Current.Query(TableStringDeclarations.PT_MAIN).SelectAllColumns().EmptyRow();

            return DemoTable;
        }
        /// <summary>
        /// Gets the lookyp bm.
        /// </summary>
        /// <returns></returns>
        public static DataTable GetLookypBM()
        {
            // Static, so it needs no gateway; it returns the whole yes/no lookup table as a
            // DataTable.
            return DataContext.Current.Query(TableStringDeclarations.TB_UTIL_YESNO).SelectAllColumns().AsTable();
        }

        /// <summary>
        /// Gets the table row.
        /// </summary>
        /// <param name="tableName">Name of the table.</param>
        /// <param name="criteria">The criteria.</param>
        /// <returns></returns>
        public TableRow GetTableRow(string tableName, Dictionary<string, object> criteria)
        {
            TableRow fluidsTable;
            if (criteria.Keys.Count > 0)
                fluidsTable = DataContext.Current.Query(tableName).SelectAllColumns().Where(criteria).AsRows().FirstOrDefault();
            else
                fluidsTable = DataContext.Current.Query(tableName).SelectAllColumns().AsRows().FirstOrDefault();
            // A missing match yields an empty row rather than null; an empty criteria dictionary
            // takes the table's first row.
            if (fluidsTable != null) return fluidsTable;

            return DataContext.Current.Query(tableName).SelectAllColumns().EmptyRow();
        }
        /// <summary>
        /// Saves the fluids.
        /// </summary>
        /// <param name="row">The row.</param>
        /// <param name="tableName">Name of the table.</param>
        /// <param name="criteriaColumn">The criteria column.</param>
        /// <param name="columnToBeUpdatedWithIdentity">The column to be updated with identity.</param>
        /// <returns></returns>
        public bool SaveFluids(TableRow row, string tableName, string criteriaColumn, string columnToBeUpdatedWithIdentity)
        {
            int ret;
            // The key value is read under the upper-cased column name, while the update filter
            // below keys on criteriaColumn as passed; a true result means at least one row was
            // inserted or updated.
            if (row.Value(criteriaColumn.ToUpper()) == null)
            {
                if (string.IsNullOrEmpty(columnToBeUpdatedWithIdentity))
                    ret = DataContext.Current.Query(tableName).Insert(row).AsNonQuery();
                else
                    ret = DataContext.Current.Query(tableName).Insert(row).AsNonQuery(columnToBeUpdatedWithIdentity);
            }
            else
                ret = DataContext.Current.Query(tableName).Update(row).Where(new Dictionary<string, object>() 
                { 
                    {criteriaColumn,row.Value(criteriaColumn.ToUpper())}  
                }).AsNonQuery();

            return ret > 0;
        }
        /// <summary>
        /// The nullable cmdfacId is passed through as is, and any handling of null is left to the
        /// gateway.
        /// </summary>
        public IEnumerable<Fluid> GetFluidsIntakeCollection(decimal? cmdfacId)
        {
            return fluidGateway.GetFluidsIntakeCollection(cmdfacId);
        }

        public IEnumerable<Fluid> GetFluidsOutputCollection(decimal? cmdfacId)
        {
            return fluidGateway.GetFluidsOutputCollection(cmdfacId);
        }

    }
}
