/*
 * Checks that a procedure editor's save makes the stored PR_PROC_COMPLICATIONS rows of one event
 * match the editor's current choice, against the shared local database. A nested subclass gives
 * the test access to SaveComplicationsDetails. The constructor points DataContext.Current at the
 * database's context, so the VitalService built in the test reads and writes there.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using pelsaZo.Application.Services;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Data.Repositories;
using pelsaZo.Tests.Data;
using Xunit;

namespace pelsaZo.Tests.ViewModels
{
    /// <summary>
    /// A procedure editor's save of the complications chosen, through the vitals service on the
    /// local database.
    /// </summary>
    [Collection("LocalDatabase")]
    public class ProcedureBaseViewModelTests
    {
        private readonly LocalDatabase db;

        public ProcedureBaseViewModelTests(LocalDatabase db)
        {
            this.db = db;
            // DataContext.Current is static, so each test instance sets it before any service call
            // uses it.
            DataContext.Current = db.Context;
        }

        private class Editor : ProcedureBaseViewModel
        {
            public void Save(IEnumerable<string> saved, DataTable stored, IVitalService service)
            {
                SaveComplicationsDetails(saved, stored, service);
            }
        }

        [Fact]
        public void SavingComplications_DeletesTheDroppedOnesAndInsertsTheNewlyChosen()
        {
            var prid = db.NewPrid();
            // Event 5 starts with two stored complications, 4500 and 4501.
            db.Seed("INSERT INTO PR_PROC_COMPLICATIONS (PRID, EVENTID, COMPLICATION) VALUES (@p0, 5, 4500), (@p0, 5, 4501)", prid);
            var service = new VitalService(null);
            var editor = new Editor();
            editor.TablesRequired[TableStringDeclarations.PR_PROCEDURES] = new TableRow(TableStringDeclarations.PR_PROCEDURES);
            editor.TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.PRID] = prid;
            editor.TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.EVENTID] = 5m;
            editor.TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS] = new TableRow(TableStringDeclarations.PR_PROC_COMPLICATIONS);
            // The current choice uses ';' separators. 4500 is dropped, 4501 is kept and 4502 is
            // new, so the expected result is {4501, 4502}.
            editor.TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS][ColumnStringDeclarations.COMPLICATION] = "4501;4502";

            // The table passed in is read before the save, so it still holds both seeded rows.
            editor.Save(new[] { "4500", "4501" }, service.GetComplications(5, prid), service);

            // Values are converted and sorted, so the assertion holds whatever numeric type or row
            // order the query returns.
            var stored = service.GetComplications(5, prid).Rows.Cast<DataRow>().Select(r => System.Convert.ToDecimal(r[ColumnStringDeclarations.COMPLICATION])).OrderBy(c => c);
            Assert.Equal(new[] { 4501m, 4502m }, stored);
        }
    }
}
