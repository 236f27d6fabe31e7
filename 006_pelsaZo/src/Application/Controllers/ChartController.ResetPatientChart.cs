/*
 * Clears the current patient chart. For each metadata table tied to the chart by PRID, or tied to
 * the patient by PTID and listed in noPatientRequest, it deletes the stored rows through
 * ChartService and blanks the matching in-memory row with change notifications suppressed. The
 * patient main row is cleared and deleted only when the patient has no charts left, and the chart
 * main table is skipped. Any exception is traced and swallowed, so callers get no error signal.
 */
using System.Linq;
using System.Data;
using System.Data.SQLite;
using pelsaZo;
using pelsaZo.Common;
using pelsaZo.Framework;
using pelsaZo.Framework.Data.Metadata;
using pelsaZo.Data.Repositories;
using pelsaZo.Database;
using pelsaZo.Data;
using pelsaZo.Application;
using pelsaZo.Application.Services;
using pelsaZo.Application.ViewModels;
using pelsaZo.Application.Views;
using pelsaZo.Application.Views.Interfaces;
using Newtonsoft.Json;
using ValidationRules;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Forms;
using System.Security.Cryptography;
using static pelsaZo.Framework.Diagnotics.ErrorHandler;
using MessageBoxButton = System.Windows.MessageBoxButton;
using MessageBoxImage = System.Windows.MessageBoxImage;
using MessageBoxResult = System.Windows.MessageBoxResult;

namespace pelsaZo.Application.Controllers
{
    #region Chart Controller

    /// <summary>
    /// Chart controller
    /// </summary>
    public partial class ChartController : DynamicChartController<ChartViewModel, IChartView>
    {
        /// <summary>
        /// Resets the patient chart state
        /// </summary>
        public void ResetPatientChartState()
        {
            try
            {
                #region Reset Patient Chart State

                // Sets every property of the row to null except the names in ignoreColumns;
                // Contains on the string array matches names case-sensitively.
                Action<TableRow, string[]> updateRow = new Action<TableRow, string[]>((r, ignoreColumns) =>
				{
					//Reset PtMain.*
					Array.ForEach(r.PropertyNames.Where(p => !ignoreColumns.Contains(p)).ToArray(), p =>
					{
						r[p] = null;
					});
				});

                //No patient tables: PtMain is not deleted but cleared
                List<string> noPatientRequest = new List<string>() {TableStringDeclarations.PT_TRANS };

                //Reset
                string[] avoidColumns;
                //Delete child data
				OptiMobileContext.Current.MetadataTables.ForEach(t =>
				{
					// A table qualifies if it has a PRID column, or if it has a PTID column and is
					// named in noPatientRequest; column names match case-insensitively, while the
					// list lookup is exact.
					if (t.Columns.Exists(c => c.ColumnName.Equals(ColumnStringDeclarations.PRID, StringComparison.InvariantCultureIgnoreCase) || (c.ColumnName.Equals(ColumnStringDeclarations.PTID, StringComparison.InvariantCultureIgnoreCase) && noPatientRequest.Contains(t.TableName))))
					{
						if (t.TableName.Equals(TableStringDeclarations.PT_MAIN, StringComparison.InvariantCultureIgnoreCase))
						{
							// The patient row is removed only when no chart remains for this
							// patient; otherwise it is left untouched.
							if (ChartService.GetPatientChartCount(ChartDetails.PTID) == 0)
							{
								// Notifications are suppressed while the row is blanked so each
								// nulled column raises no change; SQL_PT_MAIN_ID and PTID are
								// kept, then PTID is zeroed.
								Tables[TableStringDeclarations.PT_MAIN].IsStopRaiseChange = true;
								avoidColumns = new string[] { ColumnStringDeclarations.SQL_PT_MAIN_ID, ColumnStringDeclarations.PTID };
								updateRow(Tables[TableStringDeclarations.PT_MAIN], avoidColumns);
								Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.PTID] = 0;
								Tables[TableStringDeclarations.PT_MAIN].IsStopRaiseChange = false;
								// The delete filter uses ChartDetails.PTID, not the row value that
								// was just zeroed.
								ChartService.DeleteRow(TableStringDeclarations.PT_MAIN, $"{ColumnStringDeclarations.PTID}  = {ChartDetails.PTID}");
							}
						}
						else if (!t.TableName.Equals(TableStringDeclarations.PR_MAIN, StringComparison.InvariantCultureIgnoreCase))
						{
							// PRID takes precedence, so a table with both columns is deleted by
							// chart, not by patient.
							if (t.Columns.Exists(c => c.ColumnName.Equals(ColumnStringDeclarations.PRID, StringComparison.InvariantCultureIgnoreCase)))
							{
								ChartService.DeleteRow(t.TableName, $"{ColumnStringDeclarations.PRID}  = {ChartDetails.PRID}");
							}
							else if (t.Columns.Exists(c => c.ColumnName.Equals(ColumnStringDeclarations.PTID, StringComparison.InvariantCultureIgnoreCase)))
							{
								ChartService.DeleteRow(t.TableName, $"{ColumnStringDeclarations.PTID}  = {ChartDetails.PTID}");
							}

							// Only tables loaded into Tables have an in-memory row to blank; PRID
							// and PTID are kept, matched case-sensitively here.
							if (Tables.ContainsKey(t.TableName))
							{
								Tables[t.TableName].IsStopRaiseChange = true;
								Tables[t.TableName].PropertyNames
									.Where(p => !p.Equals("PRID") && !p.Equals("PTID"))
									.ForEach(p =>
									{
										Tables[t.TableName][p] = null;
									});

								Tables[t.TableName].IsStopRaiseChange = false;
							}
						}
					}
				});
                #endregion Reset Patient Chart State
            }
            catch (Exception ex)
            {
                // Errors are only logged; the method returns normally, and tables already
                // processed stay deleted.
                TraceException(ex);
            }
        }
    }

    #endregion Chart Controller
}
