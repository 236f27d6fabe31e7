/*
 * Static helpers for the chart controller that keep an open chart's in-memory table rows, the
 * shared OptiMobileContext state and the local database in step. They copy dispatch data from a
 * chart to sibling charts that share its PARENT_PRID, drive page and page-group navigation on a
 * ChartViewModel, upload a chart and re-key every table when the server returns a new PRID, and
 * load lookup lists from an XML definition. They also evaluate data highlighting criteria, either
 * in memory or by building a COUNT query run through IChartService. Most methods take a dictionary
 * of TableRow objects keyed by table name, mostly upper case. Many bulk writes are wrapped in
 * IsStopRaiseChange true/false so the assignments do not raise change handling.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Xml.Linq;
using meldaRel;
using lorvaNix;
using pelsaZo.Application.Services;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Framework;
using pelsaZo.Framework.Data.Metadata;
using pelsaZo.Framework.Dynamic.Models;
using pelsaZo.Framework.Dynamic.Views;
using pelsaZo.Framework.Messaging;
using pelsaZo.Wrappers;
using Communications = pelsaZo.Wrappers.Communications;
using System.Windows.Forms;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework.Services.Interfaces;
using pelsaZo.Common.Logger;
using Newtonsoft.Json;


namespace pelsaZo.Application.Controllers
{
    /// <summary>
    /// This class will hold chart controller helper methods
    /// </summary>
    public static class ChartControllerHelper
    {
        /// <summary>
        /// Takes one table name from the front of the queue per call, so a caller that queued
        /// several tables must call once for each; a null or empty queue ends the call at once.
        /// When the current chart has a positive PARENT_PRID and PrMainDataTable holds other charts
        /// with the same PARENT_PRID, that table's data is copied from the current chart into each
        /// sibling chart and saved. If a sibling is open in ChartViewModels, its view model is then
        /// updated in place with the sibling row instead of reloading that chart.
        /// </summary>
        internal static void UpdateDispatchInformationBasedOnParentId(Dictionary<string, TableRow> tables, IMessenger messenger, ref Queue<string> dispatchRelatedColumns, ChartDetails chartDetails, IChartService chartService)
        {
            // Stays empty only when the queue gave nothing, in which case the method has already
            // returned.
            string tableName = string.Empty;

            if (dispatchRelatedColumns != null && dispatchRelatedColumns.Count > 0)
            {
                // Dequeue removes the name from the caller's queue object, so it is not processed
                // again on the next call.
                tableName = dispatchRelatedColumns.Dequeue();
            }
            else
            {
                // Nothing queued means no dispatch table changed, so there is nothing to
                // propagate.
                return;
            }

            // tables must hold a PR_MAIN row here, otherwise the dictionary indexer throws
            // KeyNotFoundException; a PARENT_PRID of 0 or less makes the condition below fail and
            // the method ends.
            decimal parent_prid = tables[TableStringDeclarations.PR_MAIN]["PARENT_PRID"].GetDecimal();
            // The row filter skips the current chart's own PRID so only siblings count; the same
            // filter is run again on the next line to walk them, and the current chart is never
            // written by this loop.
            if (parent_prid > 0 && !string.IsNullOrEmpty(tableName) && tables.ContainsKey(tableName) && chartDetails != null
                && OptiMobileContext.Current.PrMainDataTable != null
                && OptiMobileContext.Current.PrMainDataTable.Select().Where(dr => dr[ColumnStringDeclarations.PRID].GetDecimal() != chartDetails.PRID && dr["PARENT_PRID"].GetDecimal().Equals(parent_prid)).Count() > 0)
            {
                //select all other prids with this parent id(prids closed already)
                OptiMobileContext.Current.PrMainDataTable.Select().Where(dr => dr[ColumnStringDeclarations.PRID].GetDecimal() != chartDetails.PRID && dr["PARENT_PRID"].GetDecimal().Equals(parent_prid)).ForEach(p =>
                {
                    // Notifications on the current chart's row for this table are switched off
                    // while a sibling is handled and switched back on at the end of the same
                    // iteration.
                    if (tables.ContainsKey(tableName))
                    {
                        tables[tableName].IsStopRaiseChange = true;
                    }
                    // Holds the current chart's row in the child-table branches; PR_MAIN uses the
                    // row already held in tables instead.
                    TableRow tableRow;
                    // Starts as null so that, for a table name none of the branches handle, the
                    // view model update below receives null rather than a row from an earlier
                    // sibling.
                    TableRow prTableRow = null;
                    // if dispatch is done at main table column level(then simply get the data from child table(prmain)
                    // and set the new query
                    if (tableName.Equals(TableStringDeclarations.PR_MAIN, StringComparison.InvariantCultureIgnoreCase))
                    {
                        // Loads the sibling's own PR_MAIN row by its PRID; the copy goes from the
                        // current chart into this row.
                        prTableRow = chartService.GetTableRow(TableStringDeclarations.PR_MAIN, new Dictionary<string, object> { { ColumnStringDeclarations.PRID, p[ColumnStringDeclarations.PRID] } });
                        // A sibling with no PR_MAIN row in the database is skipped for this table.
                        if (prTableRow != null)
                        {
                            // avoided dispatch related columns from parent extraction
                            // avoided prid,SQLPRMAINID,PTID,PARTIAL_CHART,PARENT_PRID,CREATED_WHEN,CREATED_BY,SERVICE_ID,CMDFAC_ID,REGION_ID
                            string[] columnsToCopy = StringDeclarations.PRMAIN_DISPATCH_COLUMNNAME.Replace("\r\n", "").Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                            // Only the configured dispatch column names are copied, and the key,
                            // identity, parent link, audit and region/service columns listed here
                            // stay the sibling's own even if they appear in that list, because
                            // UpdateTableRow checks the avoid list first. The CRLF removal lets
                            // the setting span several lines, and RemoveEmptyEntries drops blanks
                            // from trailing or doubled commas.
                            UpdateTableRow(tables[TableStringDeclarations.PR_MAIN], prTableRow, new string[] { ColumnStringDeclarations.SQL_PR_MAIN_ID, ColumnStringDeclarations.PRID, ColumnStringDeclarations.PTID, "PARTIAL_CHART","PARENT_PRID",
                                                                                                    "EVTEZA_PRID","CREATED_WHEN","CREATED_BY","SERVICE_ID","CMDFAC_ID","REGION_ID" }, columnsToCopy);
                            // Saves the changed sibling row, matched by its SQL_PR_MAIN_ID
                            // identity column.
                            chartService.SaveTableRow(prTableRow, TableStringDeclarations.PR_MAIN, ColumnStringDeclarations.SQL_PR_MAIN_ID, ColumnStringDeclarations.SQL_PR_MAIN_ID);


                        }
                    }
                    // if dispatch was done at child table only(PR_ADDRESS) first need to delete extra child rows
                    // then merge information into those tables only.
                    else if (tableName.Equals(TableStringDeclarations.PR_ADDRESS, StringComparison.InvariantCultureIgnoreCase))
                    {
                        // Address rows are matched between the two charts by REFREC, and only
                        // REFREC 1 and 2 are handled; the loop stops before 3.
                        for (int rindex = 1; rindex < 3; rindex++)
                        {
                            // The current chart's address row with this REFREC is the copy source.
                            tableRow = chartService.GetTableRow(TableStringDeclarations.PR_ADDRESS, new Dictionary<string, object> { { ColumnStringDeclarations.PRID, chartDetails.PRID }, { ColumnStringDeclarations.REFREC, rindex } });
                            // The sibling's address row with the same REFREC is the copy target; a
                            // missing one is skipped.
                            prTableRow = chartService.GetTableRow(TableStringDeclarations.PR_ADDRESS, new Dictionary<string, object> { { ColumnStringDeclarations.PRID, p[ColumnStringDeclarations.PRID] }, { ColumnStringDeclarations.REFREC, rindex } });
                            if (prTableRow != null)
                            {
                                // Every column except the identity and PRID is copied, REFREC
                                // included.
                                UpdateTableRow(tableRow, prTableRow, new string[] { ColumnStringDeclarations.SQL_PR_ADDRESS_ID, ColumnStringDeclarations.PRID }, null);
                                // REFREC and PRID are set again before saving so the sibling row
                                // keeps its own key whatever the copy wrote.
                                prTableRow[ColumnStringDeclarations.REFREC] = rindex;
                                prTableRow[ColumnStringDeclarations.PRID] = p[ColumnStringDeclarations.PRID];
                                // Saves the sibling address row by its SQL_PR_ADDRESS_ID identity.
                                chartService.SaveTableRow(prTableRow, TableStringDeclarations.PR_ADDRESS, ColumnStringDeclarations.SQL_PR_ADDRESS_ID, ColumnStringDeclarations.SQL_PR_ADDRESS_ID);

                            }
                        }
                    }
                    else if (tableName.Equals(TableStringDeclarations.PR_CREW, StringComparison.InvariantCultureIgnoreCase))
                    {
                        // Crew rows are matched by ID, and only IDs 1 through 4 are handled; the
                        // loop stops before 5.
                        for (int rindex = 1; rindex < 5; rindex++)
                        {
                            // The current chart's crew row with this ID is the copy source.
                            tableRow = chartService.GetTableRow(TableStringDeclarations.PR_CREW, new Dictionary<string, object> { { ColumnStringDeclarations.PRID, chartDetails.PRID }, { ColumnStringDeclarations.ID, rindex } });
                            // The sibling's crew row with the same ID is the copy target; a
                            // missing one is skipped.
                            prTableRow = chartService.GetTableRow(TableStringDeclarations.PR_CREW, new Dictionary<string, object> { { ColumnStringDeclarations.PRID, p[ColumnStringDeclarations.PRID] }, { ColumnStringDeclarations.ID, rindex } });
                            if (prTableRow != null)
                            {
                                // Everything but the identity and PRID is copied, so the sibling
                                // gets the same crew member data for that slot.
                                UpdateTableRow(tableRow, prTableRow, new string[] { ColumnStringDeclarations.SQL_PR_CREW_ID, ColumnStringDeclarations.PRID }, null);
                                // ID and PRID are written back so the saved row stays in the
                                // sibling's slot.
                                prTableRow[ColumnStringDeclarations.ID] = rindex;
                                prTableRow[ColumnStringDeclarations.PRID] = p[ColumnStringDeclarations.PRID];
                                // Saves the sibling crew row by its SQL_PR_CREW_ID identity.
                                chartService.SaveTableRow(prTableRow, TableStringDeclarations.PR_CREW, ColumnStringDeclarations.SQL_PR_CREW_ID, ColumnStringDeclarations.SQL_PR_CREW_ID);

                            }
                        }
                    }
                    else if (tableName.Equals(TableStringDeclarations.PR_REFREC, StringComparison.InvariantCultureIgnoreCase))
                    {
                        // PR_REFREC is read as a single row per PRID, with no sequence column in
                        // the filter.
                        tableRow = chartService.GetTableRow(TableStringDeclarations.PR_REFREC, new Dictionary<string, object> { { ColumnStringDeclarations.PRID, chartDetails.PRID } });
                        // Nothing is copied unless the current chart has a non-blank
                        // LOCATION_CODE, so an empty source never clears a sibling's location.
                        if (!string.IsNullOrWhiteSpace(tableRow[ColumnStringDeclarations.LOCATION_CODE].ToSafeString()))
                        {
                            // The sibling's PR_REFREC row is loaded by its PRID.
                            prTableRow = chartService.GetTableRow(TableStringDeclarations.PR_REFREC, new Dictionary<string, object> { { ColumnStringDeclarations.PRID, p[ColumnStringDeclarations.PRID] } });
                            if (prTableRow != null)
                            {
                                // All columns but the identity and PRID are copied from the
                                // current chart.
                                UpdateTableRow(tableRow, prTableRow, new string[] { ColumnStringDeclarations.SQL_PR_REFREC_ID, ColumnStringDeclarations.PRID }, null);
                                // The sibling keeps its own PRID before the save.
                                prTableRow[ColumnStringDeclarations.PRID] = p[ColumnStringDeclarations.PRID];

                                // Saves the sibling row by its SQL_PR_REFREC_ID identity.
                                chartService.SaveTableRow(prTableRow, TableStringDeclarations.PR_REFREC, ColumnStringDeclarations.SQL_PR_REFREC_ID, ColumnStringDeclarations.SQL_PR_REFREC_ID);
                            }
                        }
                    }
                    // if we are in UI then set corresponding view's and viewmodels properties
                    // so that we need not load whole chart
                    if (OptiMobileContext.Current.ChartViewModels.Where(c => c.Value.Compare(p[ColumnStringDeclarations.PRID])).Count() > 0)
                    {
                        (OptiMobileContext.Current.ChartViewModels.Where(c => c.Value.Compare(p[ColumnStringDeclarations.PRID])).FirstOrDefault().Key as ChartViewModel).UpdateDispatchTableColumnsData(tableName, prTableRow);
                    }
                    // Re-enables change notifications on the current chart's row once this sibling
                    // has been saved and its open view model, if any, updated.
                    if (tables.ContainsKey(tableName))
                    {
                        tables[tableName].IsStopRaiseChange = false;
                    }
                });
            }
        }

        /// <summary>
        /// This will copy property from and to 
        /// table row except avoid column field columns
        /// </summary>
        /// <param name="copyFrom">copy from table row obj</param>
        /// <param name="copyTo">copy to table row obj</param>
        /// <param name="avoidColumns">list of propertynames</param>
        internal static void UpdateTableRow(TableRow copyFrom, TableRow copyTo, string[] avoidColumns = null, string[] columnsToCopy = null)
        {
            // A null avoid list becomes an empty array so the filters below need no null test.
            // Iteration runs over copyTo's property names, so a column that exists only in
            // copyFrom is never copied, and every name in copyTo is read from copyFrom by the same
            // name.
            avoidColumns = avoidColumns ?? new string[0];
            // A non-empty columnsToCopy acts as a whitelist; with null or empty, every column
            // except the avoided ones is copied. Example: copyTo has A, B and C, avoidColumns is
            // {B} and columnsToCopy is {B, C}; only C is copied, because B fails the avoid check.
            if (columnsToCopy != null && columnsToCopy.Count() > 0)
            {
                copyTo.PropertyNames.ForEach(p =>
                {
                    // Both the avoid check and the whitelist check use exact, case-sensitive name
                    // comparison.
                    if (avoidColumns.Where(c => c == p).Count() == 0 && columnsToCopy.Contains(p))
                    {
                        // The value is assigned as returned by copyFrom's indexer.
                        copyTo[p] = copyFrom[p];
                    }
                });
            }
            else
            {
                // Without a whitelist, every column of copyTo except the avoided ones is
                // overwritten.
                copyTo.PropertyNames.ForEach(p =>
                {
                    if (avoidColumns.Where(c => c == p).Count() == 0)
                    {
                        // The value is assigned as returned by copyFrom's indexer.
                        copyTo[p] = copyFrom[p];
                    }
                });
            }
        }

        /// <summary>
        /// Finds the nearest usable page before currentPage when incrementOrDecrement is "-1", and
        /// after it for any other value. A page is usable when it is enabled, visible, visible by
        /// configuration, and, if it has a VisibleCollapsedPropertyPath, that path's extra property
        /// does not resolve to false. Returns null when no usable page lies in that direction, and
        /// then the expanders are left alone.
        /// </summary>
        internal static Page GetNextPreviousPage(string incrementOrDecrement, Page currentPage, Collection<Page> pageList, string currentPageGroup, ChartViewModel viewModel)
        {
            // Stays null when the search runs off either end of the list.
            Page page = null;
            // Receives the page group of the page found, for comparison with currentPageGroup at
            // the end.
            string pagegroup = string.Empty;
            // -1 means no current position: a forward search then starts at index 0 and a backward
            // search finds nothing.
            int index = -1;

            if (currentPage != null)
            {
                // IndexOf also gives -1 when currentPage is not in pageList, which behaves like a
                // null current page.
                index = pageList.IndexOf(currentPage);
            }

            if (incrementOrDecrement.ToSafeString().Equals("-1")) // Going to previous page
            {
                // The index > 0 guard keeps the decrement from going below 0. Example: current
                // page at index 3, pages 2 and 1 hidden, page 0 visible; the loop visits 2, 1 and
                // 0 and returns page 0.
                while (index > 0)
                {
                    index--;

                    // The three page flags are checked first, so the extra property lookup only
                    // runs for pages that could be shown.
                    if (pageList[index].IsEnabled && pageList[index].IsVisible && pageList[index].IsVisibleByConfiguration)
                    {
                        // A page with no property path counts as visible.
                        bool isValueVisible = true;
                        if (!string.IsNullOrWhiteSpace(pageList[index].VisibleCollapsedPropertyPath))
                        {
                            // The path is upper-cased before the prefix is removed, so
                            // "PROPERTIES." is stripped whatever its original case and the
                            // remainder is the property name.
                            string propertyName = pageList[index].VisibleCollapsedPropertyPath.ToUpper().Replace("PROPERTIES.", "");
                            if (!string.IsNullOrEmpty(propertyName))
                            {
                                // Extra property names are matched to the path case-insensitively.
                                ExtraProperty ext = viewModel.ExtraProperties.FirstOrDefault(p => p.Name.Equal(propertyName, StringComparison.InvariantCultureIgnoreCase));
                                // A missing extra property counts as "true", so the page stays
                                // reachable; a present one supplies its DefaultValue as text.
                                string status = ext != null ? viewModel.ExtraProperties.FirstOrDefault(p => p.Name.Equal(propertyName, StringComparison.InvariantCultureIgnoreCase)).DefaultValue.ToSafeString() : "true";
                                // A blank DefaultValue leaves the page visible, since Convert is
                                // skipped.
                                if (!string.IsNullOrWhiteSpace(status))
                                {
                                    // Convert.ToBoolean accepts "true" or "false" in any letter
                                    // case and throws FormatException for any other text.
                                    isValueVisible = Convert.ToBoolean(status);
                                }
                            }
                        }
                        // The first page passing every check ends the search.
                        if (isValueVisible)
                        {
                            page = pageList[index];
                            pagegroup = page.PageGroupId;
                            break;
                        }
                    }
                }

            }
            else // Going to next Page
            {
                // Stops at the last index; for example, with 5 pages and the current one at index
                // 4 the loop does not run and null is returned.
                while (index < pageList.Count - 1)
                {
                    index++;

                    // Same checks as the backward search, applied to each page after the current
                    // one in turn.
                    if (pageList[index].IsEnabled && pageList[index].IsVisible && pageList[index].IsVisibleByConfiguration)
                    {
                        // A page with no property path counts as visible.
                        bool isValueVisible = true;
                        if (!string.IsNullOrWhiteSpace(pageList[index].VisibleCollapsedPropertyPath))
                        {
                            // Upper-case first, then strip the "PROPERTIES." prefix to get the
                            // extra property name.
                            string propertyName = pageList[index].VisibleCollapsedPropertyPath.ToUpper().Replace("PROPERTIES.", "");
                            if (!string.IsNullOrEmpty(propertyName))
                            {
                                // Extra property names are matched case-insensitively.
                                ExtraProperty ext = viewModel.ExtraProperties.FirstOrDefault(p => p.Name.Equal(propertyName, StringComparison.InvariantCultureIgnoreCase));
                                // A missing property counts as "true" so the page stays reachable.
                                string status = ext != null ? viewModel.ExtraProperties.FirstOrDefault(p => p.Name.Equal(propertyName, StringComparison.InvariantCultureIgnoreCase)).DefaultValue.ToSafeString() : "true";
                                // A blank DefaultValue leaves the page visible.
                                if (!string.IsNullOrWhiteSpace(status))
                                {
                                    // Convert.ToBoolean throws FormatException for text other than
                                    // true or false.
                                    isValueVisible = Convert.ToBoolean(status);
                                }
                            }
                        }
                        // The first qualifying page ends the forward search.
                        if (isValueVisible)
                        {
                            page = pageList[index];
                            pagegroup = page.PageGroupId;
                            break;
                        }
                    }
                }
            }

            // The expanders change only when the found page belongs to a different group;
            // currentPageGroup must not be null when a page is found. IsPageGroupChanged is true
            // just for the duration of ExpandExpander and then set back to false.
            if (page != null && !currentPageGroup.Equals(pagegroup))
            {
                viewModel.IsPageGroupChanged = true;
                ExpandExpander(pagegroup, page.DisplayName.ToUpper(), viewModel);
                viewModel.IsPageGroupChanged = false;
            }

            // Callers get null when navigation is not possible in the requested direction.
            return page;
        }

        /// <summary>
        /// Expands each group whose id matches pageGroups case-insensitively and collapses every
        /// other group, so normally exactly one group stays open.
        /// </summary>
        internal static void ExpandExpander(string pageGroups, string strPagedisplayname, ChartViewModel viewModel)
        {
            // Every group's IsExpanded is set, not only the one being opened.
            viewModel.PageGroups.ForEach(g =>
            {
                if (g.PageGroupId.Equals(pageGroups, StringComparison.InvariantCultureIgnoreCase))
                    g.IsExpanded = true;
                else
                    g.IsExpanded = false;
            });
        }

        /// <summary>
        /// Marks pageGroup as expanded and selected and checks the page with pageId. Unlike
        /// ExpandExpander, other groups keep their IsExpanded state and only lose IsSelected.
        /// </summary>
        internal static void SetSelectedPage(string pageGroup, string pageId, ChartViewModel viewModel)
        {
            // Each group is visited, and each of its pages, so every page ends up checked or
            // unchecked after the call.
            viewModel.PageGroups.ForEach(pg =>
            {
                // Group ids are compared case-sensitively here, unlike in ExpandExpander.
                if (pg.PageGroupId.Equals(pageGroup))
                {
                    pg.IsExpanded = true;
                    pg.IsSelected = true;
                }
                else
                {
                    pg.IsSelected = false;
                }
                pg.Pages.ForEach(p =>
                {
                    // Page ids are compared case-sensitively across all groups, so any page in any
                    // group carrying this id becomes checked.
                    if (p.PageId.Equals(pageId))
                    {
                        p.IsChecked = true;
                    }
                    else
                    {
                        p.IsChecked = false;
                    }
                });
            });
        }

        /// <summary>
        /// Opens the communication link first; if that fails, its connection exception message is
        /// shown and nothing else happens. After the user confirms, the chart is marked partial and
        /// saved, the chart service connection is closed during the upload, other open chart
        /// windows are hidden and flagged, and ChartUploadStatusController uploads the chart by
        /// PRID. A new PRID from the server re-keys the chart locally through
        /// communicationNewEmsChartIdEvent. Errors returned through ex or thrown on the way end in
        /// the catch, which still re-keys if a new PRID arrived, shows the red indicator and shows
        /// the message.
        /// </summary>
        internal static void UploadChart(IMessenger messenger, Communications communication, IChartService iChartService, IMessageBoxService iMessageBoxService, ChartViewModel chartViewModel, Func<ChartUploadStatusController> lazyLoadChartUploadStatusController, ChartDetails chartDetails,Dictionary<string, TableRow> tables)
        {
            // Only the finally block reads this flag to decide on a last PR_MAIN save.
            bool value = false;

            // A connection must be open before the user is even asked to confirm.
            if (communication.OpenConnection())
            {
                try
                {
                    // Any answer other than Yes skips the whole upload; the finally block still
                    // resets the cursor and IsChartUploading.
                    if (iMessageBoxService.ShowYesNo(StringDeclarations.Information, "This will upload a temporary copy of Chart #" + chartDetails.ChartId.ToString() + " to the web. Do you want to continue?", CustomDialogIcon.Information) == CustomDialogResult.Yes)
                    {
                        //This is done to avoid metadata db lock in SqlLite eariler it was called while wait. write transaction in one of the below web_ api calls.
                        if (!tables[TableStringDeclarations.PR_MAIN]["PARTIAL_CHART"].GetDecimal().Equals(1))
                        {
                            // The assignment is made with notifications off so it does not trigger
                            // chart change handling. It is skipped when PARTIAL_CHART is already
                            // 1, so a repeated upload does not save PR_MAIN again.
                            tables[TableStringDeclarations.PR_MAIN].IsStopRaiseChange = true;
                            tables[TableStringDeclarations.PR_MAIN]["PARTIAL_CHART"] = 1;
                            tables[TableStringDeclarations.PR_MAIN].IsStopRaiseChange = false;
                            // Saves PR_MAIN by its own table name and identity column, with an
                            // empty last argument.
                            iChartService.SaveTableRow(tables[TableStringDeclarations.PR_MAIN], tables[TableStringDeclarations.PR_MAIN].TableName, tables[TableStringDeclarations.PR_MAIN].IdentityColumn, string.Empty);
                        }
                        // IsChartUploading is set before the service connection closes; the
                        // finally block always clears it.
                        OptiMobileContext.Current.IsChartUploading = true;
                        // The connection stays closed until OpenConnection is called again after
                        // the upload, both on success and in the catch.
                        iChartService.CloseConnection();
                        // WinForms wait cursor for the duration; both the catch and finally
                        // restore the default.
                        Cursor.Current = Cursors.WaitCursor;
                        // ChartViewModels maps each view model to its PRID; every open chart other
                        // than this one is hidden and flagged as uploading.
                        OptiMobileContext.Current.ChartViewModels.Keys.Cast<ChartViewModel>().ForEach(m =>
                        {
                            if (OptiMobileContext.Current.ChartViewModels[m].GetDecimal() != chartDetails.PRID)
                            {
                                m.ShowHide(false);
                                m.IsChartUploading = true;
                            }
                        });
                        // Both indicators are cleared first so only this upload's outcome is
                        // shown.
                        chartViewModel.IsShowUpRed = false;
                        chartViewModel.IsShowUpGreen = false;
                        // The factory supplies a new controller for each upload, and it is
                        // disposed right after use.
                        ChartUploadStatusController chartUploadStatusController = lazyLoadChartUploadStatusController();
                        // Receives an upload error instead of it being thrown from UploadChart.
                        Exception ex = null;
                        // PRID is cast from decimal to int here; a value outside the int range
                        // makes the cast throw OverflowException, which the catch below handles.
                        chartUploadStatusController.UploadChart((int)chartDetails.PRID, OptiMobileContext.Current.CurrentDatabaseName, ref ex, chartViewModel.View, null);

                        // Disposal happens before any error is rethrown, so the controller is
                        // released on both outcomes.
                        if (chartUploadStatusController != null)
                        {
                            // Releases the controller's resources as soon as the upload call
                            // returns.
                            chartUploadStatusController.Dispose();
                            chartUploadStatusController = null;
                        }

                        // Rethrowing sends a returned error through the same catch as a thrown
                        // one.
                        if (ex != null)
                            throw ex;

                        // The chart service connection closed before the upload is reopened for
                        // the re-keying and saves below.
                        iChartService.OpenConnection();

                        // A NewPrid above 0 means the server assigned a new chart id; it is reset
                        // to 0 after use so a later upload does not apply it again.
                        if (communication.NewPrid > 0)
                        {
                            // Re-keys every local table, cache and open window from the old PRID
                            // to the new one.
                            communicationNewEmsChartIdEvent(messenger,iChartService,chartDetails,communication.NewPrid,tables);
                            communication.NewPrid = 0;
                            // Green indicator only when a new PRID was received and applied.
                            chartViewModel.IsShowUpGreen = true;

                            // The log line reports chartDetails.PRID, which the re-keying has
                            // already set to the new id.
                            LogManager.GetLogger(LogType.FileOnly).Info("Chart # " + chartDetails.PRID.ToString() + " has been partial uploaded.");
                        }

                    }

                }
                catch (Exception ex)
                {

                    // The connection is reopened here too, since the failure may come after
                    // CloseConnection above.
                    iChartService.OpenConnection();

                    // An upload that failed after the server created the chart still re-keys
                    // locally so the two stay in step.
                    if (communication.NewPrid > 0)
                    {
                        // Same re-keying as on success, followed by a reset of NewPrid.
                        communicationNewEmsChartIdEvent(messenger, iChartService, chartDetails, communication.NewPrid, tables);
                        communication.NewPrid = 0;
                        // Only this path sends UpdateChartTitle to the ChartController.
                        messenger.Send<object,ChartController>(StringDeclarations.UpdateChartTitle);
                    }

                    // Red indicator for any failure, including a failed re-key.
                    chartViewModel.IsShowUpRed = true;
                    // Default cursor before the message box, so the user does not see the wait
                    // cursor while reading the error.
                    Cursor.Current = Cursors.Default;
                    // The exception text is shown to the user as is.
                    iMessageBoxService.ShowOk(StringDeclarations.Information, ex.Message, CustomDialogIcon.Information);

                }
                finally
                {
                    // Runs on every path after a successful OpenConnection, whether the user
                    // confirmed or not.
                    Cursor.Current = Cursors.Default;
                    // Clears the flag set before the upload so other charts can proceed.
                    OptiMobileContext.Current.IsChartUploading = false;;

                    // Saves PR_MAIN again only while the value flag is true.
                    if (value)
                        iChartService.SaveTableRow(tables[TableStringDeclarations.PR_MAIN], tables[TableStringDeclarations.PR_MAIN].TableName, tables[TableStringDeclarations.PR_MAIN].IdentityColumn, string.Empty);

                }
            }
            else
                iMessageBoxService.ShowOk(StringDeclarations.Information, communication.ConnectionException.Message.ToSafeString(), CustomDialogIcon.Information);
        }

        /// <summary>
        /// This will be called as nested call back from web app call back
        /// when new chart was created for getting upload status
        /// This will update all instance's related prid to redir to later 
        /// reloading of charts
        /// </summary>
        /// <param name="iChartService"></param>
        /// <param name="chartDetails"></param>
        /// <param name="prId"></param>
        private static void communicationNewEmsChartIdEvent(IMessenger messenger,IChartService iChartService, ChartDetails chartDetails, int prId, Dictionary<string, TableRow> tables)
        {
            // Moves the chart from its local PRID to the server's prId everywhere: PR_MAIN gets
            // both PRID and EVTEZA_PRID, the service updates parent links, every open view model
            // is told, and every metadata table with a PRID column is updated in memory and in the
            // database. The two PRID-keyed caches are then re-keyed. chartDetails.PRID is only
            // overwritten near the end, so every earlier step still finds rows by the old value.
            tables[TableStringDeclarations.PR_MAIN].IsStopRaiseChange = true;
            // Written with notifications off so these key changes do not trigger chart change
            // handling.
            tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.PRID] = prId;
            tables[TableStringDeclarations.PR_MAIN]["EVTEZA_PRID"] = prId;
            tables[TableStringDeclarations.PR_MAIN].IsStopRaiseChange = false;

            // The old and new ids are passed to the service; Convert.ToInt32 rounds a decimal PRID
            // to the nearest integer.
            iChartService.UpdateParentPrId(Convert.ToInt32(chartDetails.PRID), prId);

            // Each open chart view model gets the old and new id, so sibling charts pointing at
            // the old id can follow.
            OptiMobileContext.Current.ChartViewModels.Keys.Cast<ChartViewModel>().ForEach(c =>
                {
                    c.UpdateParentPrid(chartDetails.PRID, prId);
                });

            // Only metadata entries flagged IsTable are touched, and only those with a PRID
            // column; names are upper-cased to match the tables dictionary keys.
            OptiMobileContext.Current.MetadataTables.Where(tab => tab.IsTable).ForEach(t =>
            {
                if (t.Columns.Exists(c => c.ColumnName.Equals(ColumnStringDeclarations.PRID, StringComparison.InvariantCultureIgnoreCase)))
                {
                    // A loaded row is updated in memory first, with notifications off, then the
                    // database rows are moved.
                    if (tables.ContainsKey(t.TableName.ToUpper()))
                    {
                        tables[t.TableName.ToUpper()].IsStopRaiseChange = true;
                        tables[t.TableName.ToUpper()][ColumnStringDeclarations.PRID] = prId;
                        tables[t.TableName.ToUpper()].IsStopRaiseChange = false;
                    }
                    // Database rows of this table carrying the old PRID are moved to prId through
                    // the service.
                    iChartService.UpdatePrId(t.TableName.ToUpper(), (int)chartDetails.PRID, prId);
                }
            });
            // for display label we'd need to update prid
            iChartService.SaveTableRow(tables[TableStringDeclarations.PR_MAIN], tables[TableStringDeclarations.PR_MAIN].TableName, tables[TableStringDeclarations.PR_MAIN].IdentityColumn, string.Empty);

            //Upload Status related code
            //update cache PrID and AgencyCommServer Id
			if (OptiMobileContext.Current.ChartsPrintUploadStatus.Where(c => c.Key == (int)chartDetails.PRID).Count() > 0)
            {
                // The status entry keeps its value but moves to the new key. Example: an entry
                // keyed 1005 with value 3 becomes an entry keyed by prId with value 3.
                lock (OptiMobileContext.Current.ChartsPrintUploadStatus)
                {

                    // The presence check above runs before the lock, and the entry is looked up
                    // again inside it.
                    KeyValuePair<int, int> keyValuePair = OptiMobileContext.Current.ChartsPrintUploadStatus.Where(c => c.Key == (int)chartDetails.PRID).FirstOrDefault();
                    // The old key is removed before the new key is written.
                    OptiMobileContext.Current.ChartsPrintUploadStatus.Remove(keyValuePair.Key);
                    OptiMobileContext.Current.ChartsPrintUploadStatus[prId] = keyValuePair.Value;
                }
            }

            // Values are compared after Convert.ToDecimal, so a stored int or decimal PRID both
            // match.
            if (OptiMobileContext.Current.ChartViewModels.Where(c => Convert.ToDecimal(c.Value) == chartDetails.PRID).Count() > 0)
            {
                lock (OptiMobileContext.Current.ChartViewModels)
                {
                    // The view model whose value is the old PRID is looked up again under the
                    // lock.
                    KeyValuePair<object, object> keyValuePair = OptiMobileContext.Current.ChartViewModels.Where(c => Convert.ToDecimal(c.Value) == chartDetails.PRID).FirstOrDefault();
                    // The view model stays the key and only its PRID value changes, stored as
                    // decimal.
                    OptiMobileContext.Current.ChartViewModels[keyValuePair.Key] = Convert.ToDecimal(prId);
                }
            }
            // From here chartDetails reports the server id, and ChartId takes the same number.
            chartDetails.PRID = (decimal)prId;
            chartDetails.ChartId = prId;
            // PrMainDataTable is reloaded with an empty filter dictionary so the cached rows
            // reflect the new keys used by UpdateDispatchInformationBasedOnParentId.
            OptiMobileContext.Current.PrMainDataTable = iChartService.GetDataTable(TableStringDeclarations.PR_MAIN,new Dictionary<string,object>());
            // Cleared here as well as in UploadChart's finally block.
            OptiMobileContext.Current.IsChartUploading = false;
            // Asks the patient record list and the chart window collection to refresh with the new
            // id.
            messenger.Send<object,PatientRecordController>(StringDeclarations.UpdateRecords);
            messenger.Send<object,ChartController>(StringDeclarations.UpdateChartWindowCollection);
        }

        /// <summary>
        /// Returns false only when every condition holds: PT_MAIN and SERVICES rows are loaded,
        /// communication is not null, FORCE_PT_SEARCH is 1, the chart has no patient (PTID 0) and
        /// the connection is alive. Example: FORCE_PT_SEARCH 1 and PTID 0 but the connection down
        /// gives true.
        /// </summary>
        internal static bool CanNoPatientCommandEnable(Dictionary<string, TableRow> tables,Communications communication)
        {
            if (tables.ContainsKey(TableStringDeclarations.PT_MAIN) && tables.ContainsKey(TableStringDeclarations.SERVICES) &&
                        communication != null && tables[TableStringDeclarations.SERVICES]["FORCE_PT_SEARCH"].GetDecimal() == 1 &&
                        tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.PTID].GetDecimal() == 0 && communication.IsEmsConnectionAlive)
                    return false;
            return true;
        }

        /// <summary>
        /// The result depends only on the PR_MAIN row: true when both EVTEZA_PRID and REC_ID are
        /// greater than 0. tables must hold PR_MAIN or the indexer throws.
        /// </summary>
        internal static bool CanNoMessageCommandEnable(decimal PRID, Dictionary<string, TableRow> tables)
        {
            if (tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.EVTEZA_PRID].GetDecimal() > 0 &&
                tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.REC_ID].GetDecimal() > 0)
            {
               return true;
            }
            return false;
        }

        /// <summary>
        /// Adds one LookupValue per file in path, displaying the name up to its first dot (a file
        /// "report.v2.xml" shows "report") and keeping the full file name as the value. When the
        /// directory does not exist nothing changes, IsTemplateHasFiles included, and Templates is
        /// appended to, never cleared.
        /// </summary>
        internal static void LoadTemplateList(ChartViewModel viewModel, string path )
        {
            if (Directory.Exists(path))
            {
                new DirectoryInfo(path).GetFiles().ForEach(f => viewModel.Templates.Add(new LookupValue() { Display = f.Name.Split('.')[0], Value = f.Name }));

                // The directory is listed a second time to set the flag, which is true when it
                // holds at least one file.
                if (Directory.GetFiles(path).Count() == 0)
                    viewModel.IsTemplateHasFiles = false;
                else
                    viewModel.IsTemplateHasFiles = true;

            }

        }

        /// <summary>
        /// Parses fileContent as XML. For each PageGroupId under the Lookups element, it builds
        /// lookup definitions from that group's Page/Lookup elements and table definitions from the
        /// matching Tables/PageGroup/Page/Table elements, keeping only entries with no
        /// versionProperty or one equal to NEMSISVersion. Table definitions go straight into
        /// viewModel.Lookups; plain lookups are stored in the shared lookups dictionary and skipped
        /// when a key is already there, so each name is loaded once. Afterwards TB_PRCARE_FACTORS
        /// and OTHEREMS are adjusted and four visibility properties are registered.
        /// </summary>
        internal static void LoadLookupsInThread(ChartViewModel viewModel, Dictionary<string, ObservableCollection<object>> lookups, IChartService ChartService, object fileContent,
                                           ILookupService lookupService, ChartDetails chartDetails,string NEMSISVersion)
        {

            // XDocument.Parse throws XmlException when the content is not well-formed XML.
            XDocument xdoc = XDocument.Parse(fileContent.ToSafeString());

            // A PageGroup element without a PageGroupId attribute makes .Value throw
            // NullReferenceException; a repeated id runs the loop body again for it.
            IEnumerable<string> pagegroups = xdoc.Root.Elements(StringDeclarations.Lookups)
                                                      .SelectMany(g => g.Elements(StringDeclarations.PageGroup)).Select(g => g.Attribute("PageGroupId").Value);

            // The SERVICES row is read with an empty filter.
            var nempsis2008 = ChartService.GetTableRow(TableStringDeclarations.SERVICES, new Dictionary<string, object>());

            // A PR_PERTNEG of 1 turns on the pertinent variants of four tables below;
            // Convert.ToInt32 of a null value gives 0.
            bool isPertinentApplied = Convert.ToInt32(nempsis2008[ColumnStringDeclarations.PR_PERTNEG]) == 1 ? true : false;

            pagegroups.ForEach(gp =>
            {
                // continue if current version is not matching with required version for lookup
                var kvpLookup = xdoc.Root.Elements(StringDeclarations.Lookups)
                                           .SelectMany(g => g.Elements(StringDeclarations.PageGroup)).Where(c => c.Attribute("PageGroupId").Value.Equals(gp))
                                           .Elements(StringDeclarations.Page).Elements(StringDeclarations.Lookup).Where(x => (x.Attribute("versionProperty") == null ||
                                           x.Attribute("versionProperty").Value == NEMSISVersion))
                                           .ToDictionary(l => l.Attribute(StringDeclarations.Name).Value,
                                           e => new LookupDefinition
                                           {
                                               Query = e.Attribute(StringDeclarations.Query) == null ? null : e.Attribute(StringDeclarations.Query).Value,
                                               HasInputParameters = e.Attribute(StringDeclarations.HasInputParameters) == null ? false : bool.Parse(e.Attribute(StringDeclarations.HasInputParameters).Value),
                                               InputParameters = e.Elements(StringDeclarations.InputParameters) == null ? null : e.Elements(StringDeclarations.InputParameters).Elements(StringDeclarations.InputParameter).ToDictionary(c => c.Attribute(StringDeclarations.ParameterName).Value,
                                                                                                                                k => k.Attribute(StringDeclarations.Value).Value),
                                               IsConstantLookup = e.Attribute(StringDeclarations.IsConstantLookup) == null ? false : bool.Parse(e.Attribute(StringDeclarations.IsConstantLookup).Value),
                                           });

                // Same shape as the lookup definitions, built from the Tables section for the same
                // page group id.
                var kvpLocationLookup = xdoc.Root.Elements(StringDeclarations.Tables)
                                           .SelectMany(g => g.Elements(StringDeclarations.PageGroup)).Where(c => c.Attribute("PageGroupId").Value.Equals(gp))
                                           .Elements(StringDeclarations.Page).Elements(StringDeclarations.Table).Where(x => (x.Attribute("versionProperty") == null ||
                                           x.Attribute("versionProperty").Value == NEMSISVersion))
                                           .ToDictionary(l => l.Attribute(StringDeclarations.Name).Value,
                                           e => new LookupDefinition
                                           {
                                               Query = e.Attribute(StringDeclarations.Query) == null ? null : e.Attribute(StringDeclarations.Query).Value,
                                               HasInputParameters = e.Attribute(StringDeclarations.HasInputParameters) == null ? false : bool.Parse(e.Attribute(StringDeclarations.HasInputParameters).Value),
                                               InputParameters = e.Elements(StringDeclarations.InputParameters) == null ? null : e.Elements(StringDeclarations.InputParameters).Elements(StringDeclarations.InputParameter).ToDictionary(c => c.Attribute(StringDeclarations.ParameterName).Value,
                                                                                                                                k => k.Attribute(StringDeclarations.Value).Value),
                                               IsConstantLookup = e.Attribute(StringDeclarations.IsConstantLookup) == null ? false : bool.Parse(e.Attribute(StringDeclarations.IsConstantLookup).Value),
                                           });

                // Table lookups are queried and added on every call, without the cache check used
                // for plain lookups.
                kvpLocationLookup.ForEach(l =>
                {
                    // These four tables are loaded through GetPertinentTableFromQuery only when
                    // pertinent mode is on; otherwise they are not added at all.
                    if (l.Key == "TB_NHTSA_DRUGUSE" || l.Key == "TB_PRMENTAL_ASSESS" || l.Key == "TB_PRNEURO_ASSESS" || l.Key == "TB_NEMSIS3_EXAM_VALUES")
                    {
                        if (isPertinentApplied)
                        {
                            viewModel.Lookups.AddLookupsProperty(l.Key, new ObservableCollection<MultiSelectionTable>(lookupService.GetPertinentTableFromQuery(l.Value.Query)));
                        }
                    }
                    else
                    {
                        // Every other table is loaded through GetTableFromQuery.
                        viewModel.Lookups.AddLookupsProperty(l.Key, new ObservableCollection<MultiSelectionTable>(lookupService.GetTableFromQuery(l.Value.Query)));
                    }
                });

                kvpLookup.ForEach(l =>
                {
                    // A key already in lookups is neither reloaded nor registered again on the
                    // view model.
                    if (!lookups.ContainsKey(l.Key))
                    {
                        // Constant lookups are built in code and their Query attribute is not
                        // used.
                        if (l.Value.IsConstantLookup)
                        {
                            switch (l.Key)
                            {
                                // A blank entry with a null value comes first, then 1 to 50,
                                // giving 51 items.
                                case "SEAT_ROW_OF_PATIENT":
                                    ObservableCollection<object> eKG_REMOTE_ELE_NUMItems = new ObservableCollection<object>();
                                    eKG_REMOTE_ELE_NUMItems.Add(new LookupValue() { Display = "", Value = null });
                                    for (int i = 1; i <= 50; i++)
                                    {
                                        eKG_REMOTE_ELE_NUMItems.Add(new LookupValue()
                                            { Display = i.ToSafeString(), Value = i });
                                    }

                                    lookups.Add(l.Key, eKG_REMOTE_ELE_NUMItems);
                                    break;
                                // A blank entry, then 1 to 10, giving 11 items.
                                case "IABP_AUGMENTATION":
                                    ObservableCollection<object> iABP_AUGMENTATIONItems = new ObservableCollection<object>();
                                    iABP_AUGMENTATIONItems.Add(new LookupValue() { Display = "", Value = null });
                                    for (int i = 1; i <= 10; i++)
                                    {
                                        iABP_AUGMENTATIONItems.Add(new LookupValue()
                                            { Display = i.ToSafeString(), Value = i });
                                    }
                                    lookups.Add(l.Key, iABP_AUGMENTATIONItems);
                                    break;
                                // Two entries whose values are the chars 'C' and 'F', not strings.
                                case "CARDIO_TEMP_UNIT":
                                    ObservableCollection<object> mUltiTabItems = new ObservableCollection<object>();
                                    mUltiTabItems.Add(new LookupValue() { Display = "C", Value = 'C' });
                                    mUltiTabItems.Add(new LookupValue() { Display = "F", Value = 'F' });
                                    lookups.Add(l.Key, mUltiTabItems);
                                    break;
                            }
                        }
                        else if (l.Value.HasInputParameters)
                        {
                            // Parameter names are compared after ToUpper, so the case used in the
                            // XML does not matter; other parameters keep their XML values.
                            Dictionary<string,object> inputParameters = new Dictionary<string,object>() ;
                            // For this lookup "@SERVICEID" gets the current service's ServiceID as
                            // text.
                            if (l.Key == "V_PRMODES_SERVICES_CT")
                            {
                                if (l.Value.InputParameters != null)
                                    l.Value.InputParameters.ForEach(p => inputParameters[p.Key] = p.Key.ToUpper() == "@SERVICEID" ? OptiMobileContext.Current.CurrentService.ServiceID.ToString() : p.Value);
                            }
                            else
                            {
                                // For every other lookup "@PRID" gets the chart's PRID as text.
                                if (l.Value.InputParameters != null)
                                    l.Value.InputParameters.ForEach(p => inputParameters[p.Key] = p.Key.ToUpper() == "@PRID" ? chartDetails.PRID.ToString() : p.Value);
                            }

                            // The query runs with the filled parameter dictionary, and the result
                            // is cached under the lookup name.
                            lookups.Add(l.Key, new ObservableCollection<object>(ChartService.GetLookupFromQuery(l.Value.Query,inputParameters)));

                        }
                        else
                        {
                            // Lookups without parameters run their query as is.
                            lookups.Add(l.Key, new ObservableCollection<object>(ChartService.GetLookupFromQuery(l.Value.Query)));
                        }
                        // The cached collection itself is registered on the view model, so both
                        // share one instance.
                        viewModel.Lookups.AddLookupsProperty(l.Key, lookups[l.Key]);
                    }
                });
            });

            // When TB_PRCARE_FACTORS has no entry displayed as the "other" text (any case), an
            // Other1 entry with value 0 is added and the list is rebuilt sorted by Display.
            // TB_PRCARE_FACTORS must have been loaded above, or the indexer throws
            // KeyNotFoundException.
            if (lookups[LookupStringDeclarations.TB_PRCARE_FACTORS].Cast<LookupValue>().FirstOrDefault(l => l.Display.Equals(StringDeclarations.other, StringComparison.InvariantCultureIgnoreCase)) == null)
            {
                lookups[LookupStringDeclarations.TB_PRCARE_FACTORS].Add(new LookupValue { Display = StringDeclarations.Other1, Value = 0 });

                // OrderBy is deferred but captured the old collection object, so it can still be
                // enumerated after the dictionary slot is replaced on the next lines.
                var orderedList = lookups[LookupStringDeclarations.TB_PRCARE_FACTORS].Cast<LookupValue>().OrderBy(t => t.Display);
                lookups[LookupStringDeclarations.TB_PRCARE_FACTORS] = null;
                // A new collection replaces the old one, and the sorted entries are added to it in
                // Display order.
                lookups[LookupStringDeclarations.TB_PRCARE_FACTORS] = new ObservableCollection<object>();
                orderedList.ForEach(l => lookups[LookupStringDeclarations.TB_PRCARE_FACTORS].Add(l));

                // SetValue pushes the new collection to the view model, whose earlier reference
                // still points at the unsorted one.
                viewModel.Lookups.SetValue(LookupStringDeclarations.TB_PRCARE_FACTORS, lookups[LookupStringDeclarations.TB_PRCARE_FACTORS]);
            }

            // OTHEREMS is always reloaded from the filtered lookup, replacing any cached list.
            lookups["OTHEREMS"] = new ObservableCollection<object>(lookupService.GetFilteredLookupFor(LookupStringDeclarations.OTHEREMS));
            viewModel.Lookups.SetValue("OTHEREMS", lookups["OTHEREMS"]);

            // These predicates read lookups when the property is evaluated, not now; a list with 1
            // or fewer entries makes the related section invisible.
            Func<string, bool> isAirwayExamCount = (p) => { return lookups[p].Count > 1; };
            Func<string, bool> isRespExamCount = (p) => { return lookups[p].Count > 1; };
            Func<string, bool> isShiftCount = (p) => { return lookups[p].Count > 1; };

            // Each property is added only when no property of that name exists (case-insensitive),
            // so repeated calls do not add duplicates; the empty setters make them read-only in
            // effect.
            lock (viewModel.Properties)
            {

                if (viewModel.Properties.Properties.Where(p => p.Name.Equals("ISAIRWAYEXAMVISIBLE", StringComparison.InvariantCultureIgnoreCase)).Count() == 0)
                    viewModel.Properties.Property("ISAIRWAYEXAMVISIBLE", () => { return isAirwayExamCount("TB_PRAIRWAY_ASSESS"); }, d => { });

                if (viewModel.Properties.Properties.Where(p => p.Name.Equals("ISRESPEXAMVISIBLE", StringComparison.InvariantCultureIgnoreCase)).Count() == 0)
                    viewModel.Properties.Property("ISRESPEXAMVISIBLE", () => { return isRespExamCount("TB_PRRESP_ASSESS"); }, d => { });

                if (viewModel.Properties.Properties.Where(p => p.Name.Equals("ISSHIFTVISIBLE", StringComparison.InvariantCultureIgnoreCase)).Count() == 0)
                    viewModel.Properties.Property("ISSHIFTVISIBLE", () => { return isShiftCount("SHIFT"); }, d => { });

                if (viewModel.Properties.Properties.Where(p => p.Name.Equals("ISVISIBLECARDIAOEXAM", StringComparison.InvariantCultureIgnoreCase)).Count() == 0)
                    viewModel.Properties.Property("ISVISIBLECARDIAOEXAM", () => { return isShiftCount("TB_PRCV_ASSESS"); }, d => { });
            }

        }

        /// <summary>
        /// Evaluates one data highlighting criterion for the open chart. It builds a filter clause
        /// for criteria.TableName, loads the field value from memory, or for Like/NotLike from all
        /// matching database rows joined by ";". It then either compares strings with wildcard
        /// support, compares dates and returns early, runs a COUNT query through
        /// GetQueryResultForDatahighlight, or compares in memory. Some branches overwrite
        /// criteria.CompValue, so the caller's criteria object is changed by the call.
        /// </summary>
        internal static bool GetCriteriaResult(DataValidationCriteria criteria, Dictionary<string, TableRow> tables, IChartService chartService, ChartDetails chartDetails)
        {
            // Filled by IsCriteriaTableExistForDatahighlightingRules; stays null when the table is
            // not loaded.
            object datavalue = null;
            string prid = string.Empty;

            // Gives " PRID = n" when the table exists as a view in the MDT; otherwise "PRID = n"
            // if the table's metadata has a PRID column, "PTID = n" if it has only PTID, else an
            // empty string. The number after the last space is then parsed; "PRID = 1005" yields
            // 1005, and an empty clause falls back to int.MinValue.
            prid = new Func<string, string>(tableName =>
            {
                if (ApplicationController.IsViewExistInMdt(criteria.TableName))
                {
                    return " PRID = " + chartDetails.PRID.ToString();
                }
                else
                {
                    {
                        // Table names are matched against the metadata case-insensitively.
                        TableMetadata tableMetaData = OptiMobileContext.Current.MetadataTables.FirstOrDefault(t => t.TableName.Equals(tableName, StringComparison.InvariantCultureIgnoreCase));

                        if (tableMetaData != null)
                        {
                            if (tableMetaData.Columns.Where(c => c.ColumnName.Equals("PRID", StringComparison.InvariantCultureIgnoreCase)).Count() > 0)
                            {
                                return "PRID = " + chartDetails.PRID.ToString();
                            }
                            else if (tableMetaData.Columns.Where(c => c.ColumnName.Equals("PTID", StringComparison.InvariantCultureIgnoreCase)).Count() > 0)
                            {
                                return "PTID = " + chartDetails.PTID.ToString();
                            }
                        }
                        return string.Empty;
                    }
                }
            }).Invoke(criteria.TableName);

            //get the ptid or prid for query execution
            int ptidOrPrid = prid.Substring(prid.LastIndexOf(' ') + 1).ToInt32(int.MinValue);

            // get Criteria Value
            bool isCriteriaTableExist = IsCriteriaTableExistForDatahighlightingRules(criteria, tables, chartService, ptidOrPrid, ref datavalue);

            // Stays false for any operator no branch below handles.
            bool result = false;
            DataValidationCompareOperator compOperator = criteria.CompOperator;

            // this case  will check whether string value of data exist in the criteria value string
            // eg :DataValue  = "Acute Abdominal Pain" and criteria value "Abdominal", will pass the case
            if (compOperator == DataValidationCompareOperator.Like && isCriteriaTableExist)
            {
                // Quotes are removed from both sides first; the plain substring test sets the
                // result, and the regex below replaces it when wildcard tokens are present.
                string criteriaCompValue = ReplaceValue(criteria.CompValue.ToSafeString());
                datavalue = ReplaceValue(datavalue.ToSafeString());
                result = ValidateCriteria(datavalue.ToSafeString(), criteriaCompValue);

                if (criteriaCompValue.Contains("[d]") || criteriaCompValue.Contains("[c]") || criteriaCompValue.Contains("[a]") || criteriaCompValue.Contains("[%]") || criteriaCompValue.Contains("%") || criteriaCompValue.Contains("_"))
                {
                    // [d] becomes a digit, [c] a letter, [a] a letter or digit, [%] is dropped, %
                    // becomes any run and _ one letter or digit; other characters are not escaped
                    // and keep their regex meaning. Example: "A[d][d]" gives ^A[0-9][0-9]$, which
                    // matches "A12" but not "A123".
                    string pattern = "^" + criteriaCompValue.Replace("[d]", "[0-9]").Replace("[c]", "[a-zA-Z]").Replace("[a]", "[0-9a-zA-Z]").Replace("[%]", "").Replace("%", ".*").Replace("_", "[0-9a-zA-Z]");

                    // The pattern is anchored at the end only when the original value has no %, so
                    // "AB%" matches any text starting with AB.
                    if (!criteria.CompValue.ToSafeString().Contains("%"))
                    {
                        pattern = pattern + "$";
                    }

                    // This match is case-sensitive, unlike the NotLike match below.
                    result = Regex.IsMatch(datavalue.ToSafeString(), pattern);
                }
            }
            // Reverse of Like Operators
            else if (compOperator == DataValidationCompareOperator.NotLike && isCriteriaTableExist)
            {
                // Quotes are removed from both sides, and the result is the inverse of the
                // substring test.
                string criteriaCompValue = ReplaceValue(criteria.CompValue.ToSafeString());
                datavalue = ReplaceValue(datavalue.ToSafeString());
                result = !ValidateCriteria(datavalue.ToSafeString(), criteriaCompValue);


                // Only % and _ count as wildcards here; the [d], [c] and [a] tokens are treated as
                // literal text.
                if (criteriaCompValue.ToSafeString().Contains("%") || criteriaCompValue.ToSafeString().Contains("_"))
                {
                    // The value is escaped, then _ becomes any single character and % any run; the
                    // pattern is fully anchored and case-insensitive. Example: "AB%" gives ^AB.*$,
                    // so data "abc" matches and the NotLike result is false.
                    string pattern = "^" + Regex.Escape(criteriaCompValue).Replace("_", ".").Replace("%", ".*") + "$";
                    result = !Regex.IsMatch(datavalue.ToSafeString(), pattern, RegexOptions.IgnoreCase);
                }
            }
            else
            {
                // Date comparisons with an ordering or Negative operator are settled here and
                // returned early, without a query.
                if (criteria.CompValueDataType != null && criteria.CompValueDataType.ToLower().Equals("datetime") && isCriteriaTableExist &&
                    (compOperator == DataValidationCompareOperator.Negative || compOperator == DataValidationCompareOperator.LessThen ||
                     compOperator == DataValidationCompareOperator.LessThenEqual || compOperator == DataValidationCompareOperator.GreaterThen ||
                     compOperator == DataValidationCompareOperator.GreaterThenEqual))
                {
                    DateTime compareValueDate;
                    // A CompValue that parses as a date is compared directly with the field
                    // located through FieldId.
                    if (DateTime.TryParse(criteria.CompValue.ToSafeString(), out compareValueDate))
                    {
                        // FieldId is matched against the ID column of
                        // DataHighlightRulesAllTableColumn to find the field's TABLE_NAME and
                        // COLUMN_NAME.
                        DataRow defaultColumnId = OptiMobileContext.Current.DataHighlightRulesAllTableColumn.Select().FirstOrDefault(r => r["ID"].Equals(criteria.FieldId));

                        // When the field's table is not loaded, the result stays false.
                        if (defaultColumnId != null && tables.ContainsKey(defaultColumnId["TABLE_NAME"].ToSafeString().ToUpper()))
                        {
                            //To convert value in tables to datetime type to compare
                            Func<string, DateTime> convertToDate = (str) => { DateTime convertedTime; DateTime.TryParse(str, out convertedTime); return convertedTime; };
                            // Text that does not parse gives DateTime.MinValue, which counts as no
                            // date and makes the result false.
                            DateTime firstDate = convertToDate(tables[defaultColumnId["TABLE_NAME"].ToSafeString().ToUpper()][defaultColumnId["COLUMN_NAME"].ToSafeString().ToUpper()].ToSafeString());
                            if (firstDate != DateTime.MinValue)
                            {
                                //Calculating result for given 2 sets of date
                                result = CompareDateValidation(compOperator, firstDate, compareValueDate, criteria.DiffValue.GetDouble());
                            }
                            else
                            {
                                // A field without a valid date never meets a date criterion.
                                result = false;
                            }
                        }
                    }
                    else
                    {
                        // A CompValue that is not a date is read as the id of a second column
                        // whose date is the comparison value.
                        DateTime fieldDate = new DateTime();
                        DateTime compareDate = new DateTime();
                        // Both dates stay at DateTime.MinValue when either column row is missing
                        // or its table is not loaded.
                        GetDateFieldData(criteria, tables, ref fieldDate, ref compareDate);

                        // Only the field date is checked; a missing comparison date stays MinValue
                        // and is compared as is.
                        if (fieldDate != DateTime.MinValue)
                        {
                            //Calculating result for given 2 sets of date
                            result = CompareDateValidation(compOperator, fieldDate, compareDate, criteria.DiffValue.GetDouble());
                        }
                        else
                        {
                            result = false;
                        }
                    }
                    // Date operators never reach the query or in-memory comparisons below.
                    return result;
                }

                // if criteria date type is date time and criteria value is field's column id's
                if (criteria.CompValueDataType.ToSafeString().ToLower().Equals("datetime"))
                {
                    // For the remaining operators, a datetime CompValue that does not parse as a
                    // date is treated as a column id and replaced by that column's date, so the
                    // comparisons below see a real date.
                    DateTime date1 = new DateTime();
                    DateTime firstDate = new DateTime();
                    DateTime secondDate = new DateTime();

                    if (!DateTime.TryParse(criteria.CompValue.ToSafeString(), out date1))
                    {
                        GetDateFieldData(criteria, tables, ref firstDate, ref secondDate);

                        if (firstDate != DateTime.MinValue)
                        {
                            // criteria.CompValue is overwritten on the caller's object; a field
                            // with no date leaves it unchanged.
                            criteria.CompValue = secondDate;
                        }

                    }
                }

                // For Multi Select table we need to use comparsion in memory
                if (!string.IsNullOrEmpty(criteria.Custom_Where) || criteria.IsMultiSelectTableColumn || !isCriteriaTableExist || criteria.TableName.Equal(TableStringDeclarations.PR_PROCEDURES, StringComparison.InvariantCultureIgnoreCase))
                {
                    // Custom where clauses, multi-select columns, tables not loaded in memory and
                    // PR_PROCEDURES are counted in the database instead, filtered by the clause
                    // built above.
                    result = GetQueryResultForDatahighlight(criteria, chartService, prid);
                }
                else
                {
                    // This we done to compare only dates not the time part
                    // need to do this because for procedures/narrative time stored as 1900-01-01 00:00:00.000 but vitals 1900-01-01 14:50:53.000
                    DateTime dataDate;
                    // For datetime criteria both sides are reduced to a comparable text form
                    // before the switch below.
                    DateTime compareDate;
                    if (criteria.CompValueDataType.ToSafeString().ToLower().Equals("datetime") &&
                        DateTime.TryParse(datavalue.ToSafeString(), out dataDate) &&
                        DateTime.TryParse(criteria.CompValue.ToSafeString(), out compareDate))
                    {
                        // Equal compares short date strings only, so times on the same day match.
                        if (criteria.CompOperator == DataValidationCompareOperator.Equal)
                        {
                            datavalue = dataDate.Date.ToShortDateString();
                            criteria.CompValue = compareDate.Date.ToShortDateString();
                        }
                        else
                        {
                            // Other operators keep the first 16 characters of each date's default
                            // string form, which depends on the current culture; a shorter string
                            // would make Substring throw.
                            datavalue = dataDate.ToSafeString().Substring(0, 16);
                            criteria.CompValue = compareDate.ToSafeString().Substring(0, 16);
                        }
                    }

                    // Equal and NotEqual compare text exactly; the ordering operators convert both
                    // sides with GetDecimal.
                    switch (criteria.CompOperator)
                    {
                        case DataValidationCompareOperator.Equal:
                            // Exact, case-sensitive text equality.
                            result = datavalue.ToSafeString().Equals(criteria.CompValue.ToSafeString());
                            break;
                        case DataValidationCompareOperator.NotEqual:
                            // Exact inverse of the Equal case.
                            result = !datavalue.ToSafeString().Equals(criteria.CompValue.ToSafeString());
                            break;
                        case DataValidationCompareOperator.LessThen:
                            // An empty field value never satisfies a numeric ordering operator.
                            result = !string.IsNullOrEmpty(datavalue.ToSafeString()) &&
                                datavalue.GetDecimal() < criteria.CompValue.GetDecimal();
                            break;
                        case DataValidationCompareOperator.GreaterThen:
                            // Empty values are excluded, as with LessThen.
                            result = !string.IsNullOrEmpty(datavalue.ToSafeString()) &&
                                datavalue.GetDecimal() > criteria.CompValue.GetDecimal();
                            break;
                        //Narrative Case:-452397 (In dh, enum data is separated with ";")
                        case DataValidationCompareOperator.In:
                            // The data is split on ";" and the criterion on ","; the result is
                            // true when any data item equals a criterion item. Example: data "2;5"
                            // and criterion "1,5" gives true.
                            result = datavalue.ToSafeString().Split(";".ToCharArray(), StringSplitOptions.RemoveEmptyEntries).Any(t => criteria.CompValue.ToSafeString().Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries).Contains(t));
                            break;
                        case DataValidationCompareOperator.NotIn:
                            // True only when no data item appears in the comma-separated criterion
                            // list.
                            result = !datavalue.ToSafeString().Split(";".ToCharArray(), StringSplitOptions.RemoveEmptyEntries).Any(t => criteria.CompValue.ToSafeString().Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries).Contains(t));
                            break;
                        case DataValidationCompareOperator.LessThenEqual:
                            // Empty values are excluded before the decimal comparison.
                            result = !string.IsNullOrEmpty(datavalue.ToSafeString()) &&
                                datavalue.GetDecimal() <=
                                criteria.CompValue.GetDecimal();
                            break;
                        case DataValidationCompareOperator.GreaterThenEqual:
                            // Empty values are excluded before the decimal comparison.
                            result = !string.IsNullOrEmpty(datavalue.ToSafeString()) &&
                                datavalue.GetDecimal() >=
                                criteria.CompValue.GetDecimal();
                            break;
                        case DataValidationCompareOperator.IsNotNull:
                            // Null and empty text count the same.
                            result = !string.IsNullOrEmpty(datavalue.ToSafeString());
                            break;
                        case DataValidationCompareOperator.IsNull:
                            // True for null as well as empty text.
                            result = string.IsNullOrEmpty(datavalue.ToSafeString());
                            break;
                    }
                }
            }

            // Reached by every branch except the early date return.
            return result;
        }

        /// <summary>
        /// FieldId and CompValue both name rows of DataHighlightRulesAllTableColumn, each giving a
        /// TABLE_NAME and COLUMN_NAME. Both dates are filled only when both rows exist and both
        /// tables are loaded; otherwise the ref values keep what the caller passed.
        /// </summary>
        private static void GetDateFieldData(DataValidationCriteria criteria, Dictionary<string, TableRow> tables, ref DateTime fieldDate, ref DateTime CompareDate)
        {
            // FieldId is matched with object Equals, so its type must equal that of the ID column
            // value.
            DataRow defaultColumnId = OptiMobileContext.Current.DataHighlightRulesAllTableColumn.Select().FirstOrDefault(r => r["ID"].Equals(criteria.FieldId));
            // CompValue is matched by its string form against the ID column.
            DataRow vSignsColumnId = OptiMobileContext.Current.DataHighlightRulesAllTableColumn.Select().FirstOrDefault(r => r["ID"].ToSafeString().Equals(criteria.CompValue.ToSafeString()));

            if (defaultColumnId != null && vSignsColumnId != null && tables.ContainsKey(defaultColumnId["TABLE_NAME"].ToSafeString().ToUpper()) && tables.ContainsKey(vSignsColumnId["TABLE_NAME"].ToSafeString().ToUpper()))
            {
                // TryParse leaves DateTime.MinValue for unparsable or empty text.
                Func<string, DateTime> convertToDate = (str) => { DateTime convertedTime; DateTime.TryParse(str, out convertedTime); return convertedTime; };
                fieldDate = convertToDate(tables[defaultColumnId["TABLE_NAME"].ToSafeString().ToUpper()][defaultColumnId["COLUMN_NAME"].ToSafeString().ToUpper()].ToSafeString());
                CompareDate = convertToDate(tables[vSignsColumnId["TABLE_NAME"].ToSafeString().ToUpper()][vSignsColumnId["COLUMN_NAME"].ToSafeString().ToUpper()].ToSafeString());
            }
        }

        // Case 456628: Setting Dispatch -  Nature of Call - "NA" in the Data Highlighting Rules causes that field to not highlight when it is "NA" in the chart.
        private static bool ValidateCriteria(string datavalue, string criteriaCompValue)
        {
            // True when the data contains the criterion text, compared case-sensitively; an empty
            // criterion matches any data.
            return datavalue.ToSafeString().Contains(criteriaCompValue.ToSafeString()) || datavalue.ToSafeString().StartsWith(criteriaCompValue.ToSafeString());

        }
        /// <summary>
        /// Strips every single and double quote; callers pass ToSafeString output, so the input is
        /// not null there.
        /// </summary>
        public static string ReplaceValue(string strToReplace)
        {
            strToReplace = strToReplace.Replace("'", "").Replace("\"", "");
            return strToReplace;
        }
        /// <summary>
        /// Compares dt1 to dt2 for the ordering operators. For Negative, it is true when dt1 minus
        /// dt2 in minutes is below diffValue. Example: dt1 at 10:30, dt2 at 10:00 and diffValue 45
        /// give 30 &lt; 45, so true. Any other operator throws.
        /// </summary>
        public static bool CompareDateValidation(DataValidationCompareOperator compOp, DateTime dt1, DateTime dt2, double diffValue = 0)
        {
            if (compOp == DataValidationCompareOperator.GreaterThen)
            {
                return (dt1 > dt2);
            }
            if (compOp == DataValidationCompareOperator.GreaterThenEqual)
            {
                return (dt1 >= dt2);
            }
            if (compOp == DataValidationCompareOperator.LessThen)
            {
                return (dt1 < dt2);
            }
            if (compOp == DataValidationCompareOperator.LessThenEqual)
            {
                return (dt1 <= dt2);
            }
            if (compOp == DataValidationCompareOperator.Negative)
            {
                // The minute difference is converted to text and back to double; a negative
                // difference always passes when diffValue is 0 or more.
                double diff_mili = dt1.Subtract(dt2).TotalMinutes.ToSafeString().GetDouble();
                return (diff_mili < diffValue);
            }

            // Reached for Equal, Like and every other operator not handled above.
            throw new Exception("Invalid Date Comparison Operator");
        }

        /// <summary>
        /// Returns whether the criterion's source table is loaded in memory and, when it is, sets
        /// datavalue. When it returns false, datavalue is not touched and stays as the caller
        /// passed it.
        /// </summary>
        private static bool IsCriteriaTableExistForDatahighlightingRules(DataValidationCriteria criteria, Dictionary<string, TableRow> tables, IChartService chartService
                    , decimal ptidOrPrid, ref object datavalue)
        {
            #region To populate Multiselect column data startsWith
            // Multi-select criteria read from MultiSelectTableName and MultiSelectColumnName
            // instead of TableName and ColumnName.
            if (criteria.IsMultiSelectTableColumn)
            {
                if (!tables.ContainsKey(criteria.MultiSelectTableName))
                {
                    return false;
                }
                else
                {
                    // The current in-memory value of the multi-select column is used.
                    datavalue = tables[criteria.MultiSelectTableName][criteria.MultiSelectColumnName];
                    return true;
                }
            }
            #endregion To populate Multiselect column data endsWith
            #region To populate normal column data startsWith
            // Table names are looked up as given, so the case must match the dictionary keys.
            if (!tables.ContainsKey(criteria.TableName))
            {
                return false;
            }
            else if (criteria.CompOperator.ToString().Equals(DataValidationCompareOperator.Like.ToString()) || criteria.CompOperator.ToString().Equals(DataValidationCompareOperator.NotLike.ToString()))
            {
                // Like and NotLike read every database row for the chart, not just the loaded row,
                // so a match on any row counts.
                datavalue = GetAllRows(criteria.TableName, criteria.ColumnName, chartService, ptidOrPrid);
                return true;
            }
            else
            {
                // Other operators use the single loaded row's value.
                datavalue = tables[criteria.TableName][criteria.ColumnName];
                return true;
            }
            #endregion To populate normal column data End
        }

        /// <summary>
        /// Reads one column from every row of tableName for the chart and joins the values with
        /// ";". Any failure, such as a table missing from the metadata or a chart service that is
        /// not a PatientRecordService, is logged and yields null.
        /// </summary>
        private static string GetAllRows(string tableName, string column, IChartService chartService, decimal ptidOrPrid)
        {
            #region To Query DB
            try
            {
                Dictionary<string, object> inputValues;
                TableMetadata table = OptiMobileContext.Current.MetadataTables.FirstOrDefault(t => t.TableName.Equals(tableName, StringComparison.InvariantCultureIgnoreCase));

                // A PRID column wins over PTID; a table with neither is read with a null filter.
                if (table.Columns.Where(c => c.ColumnName.Equals("PRID", StringComparison.InvariantCultureIgnoreCase)).Count() > 0)
                {
                    inputValues = new Dictionary<string, object>() { { "prid", ptidOrPrid } };
                }
                else if (table.Columns.Where(c => c.ColumnName.Equals("PTID", StringComparison.InvariantCultureIgnoreCase)).Count() > 0)
                {
                    inputValues = new Dictionary<string, object>() { { "ptid", ptidOrPrid } };
                }
                else
                {
                    inputValues = null;
                }

                // The service is cast to PatientRecordService to reach GetTableRows; any other
                // implementation throws InvalidCastException, which is caught below.
                TableRow[] tableRow = ((PatientRecordService)chartService).GetTableRows(tableName, inputValues);
                StringBuilder destinationValue = new StringBuilder();
                // No rows gives null rather than an empty string.
                if (string.IsNullOrEmpty(tableRow.ToSafeString()) || tableRow.Length == 0)
                {
                    return null;
                }

                foreach (TableRow dataRow in tableRow)
                {
                    // A null value appends nothing, so values A, null and B give "A;;B".
                    destinationValue.Append(dataRow[column]);
                    destinationValue.Append(";");
                }

                // Drops the trailing ";" left by the loop; at least one row exists here, so the
                // length is never negative.
                destinationValue.Length--;
                return destinationValue.ToString();
            }
            catch (Exception ex)
            {
                LogManager.GetLogger(LogType.FileOnly).Error("Failed to match " + tableName + "." + column + " during validation", ex);
                return null;
            }

            #endregion
        }


        private static string GetDestinationBasisValues(IChartService chartService, decimal prid)
        {
            // Reads only the id column of pr_destination_basis rows for the chart.
            TableRow[] destinationBasisDataRow = ((PatientRecordService)chartService).GetTableRows("pr_destination_basis", new string[] { "id" }, new Dictionary<string, object> { { "prid", prid } });
            string destinationValue = "";
            // True only for the first row, which is written without a leading separator.
            bool checkBoxSelected = true;
            foreach (TableRow dataRow in destinationBasisDataRow)
            {
                if (checkBoxSelected == true)
                {
                    destinationValue += dataRow[ColumnStringDeclarations.ID]?.ToString();
                    checkBoxSelected = false;
                }
                else
                {
                    // Later ids are appended after ";", so ids 3 and 7 give "3;7".
                    destinationValue = destinationValue + ";" + dataRow[ColumnStringDeclarations.ID]?.ToString();
                }
            }

            // No rows, or only null ids, give null.
            return !string.IsNullOrEmpty(destinationValue) ? destinationValue : null;
        }
        private static bool IsTableExistInLocalDb(string tableName)
        {
            // Checks the metadata table list, case-insensitively, not the database itself.
            return OptiMobileContext.Current.MetadataTables.Where(t => t.TableName.Equals(tableName, StringComparison.InvariantCultureIgnoreCase)).Count() > 0;

        }
        /// <summary>
        /// Builds a "SELECT COUNT(*) FROM [table] WHERE ..." query from the criterion and runs it
        /// through GetValueFromQuery. The filter clause and Custom_Where are appended as AND
        /// conditions. Comparison values are written into the SQL text as quoted literals. Any
        /// exception is logged with the query text and gives false.
        /// </summary>
        internal static bool GetQueryResultForDatahighlight(DataValidationCriteria criteria, IChartService chartService, string ptidOrPrid)
        {
            bool result = false;
            string qry = string.Empty;

            try
            {
                // Both outcomes start the query with a COUNT over the bracketed table name.
                if (IsTableExistInLocalDb(criteria.TableName))
                {
                    qry = "SELECT COUNT(*) FROM [" + criteria.TableName + "] WHERE ";
                }
                else
                {
                    qry = "SELECT COUNT(*) FROM [" + criteria.TableName + "] WHERE ";
                }

                // Brackets are stripped and the name wrapped again below, so "COL" and "[COL]"
                // both give "[COL]"; criteria.ColumnName keeps the stripped form afterwards.
                if (criteria.ColumnName.Contains('['))
                {
                    criteria.ColumnName = criteria.ColumnName.Replace("[", "");
                }
                if (criteria.ColumnName.Contains(']'))
                {
                    criteria.ColumnName = criteria.ColumnName.Replace("]", "");
                }
                string columnName = "[" + criteria.ColumnName + "]";
                // A null value or an operator containing "IS", such as IS NULL, is written without
                // a value.
                if (criteria.CompValue == null || criteria.CompOperatorDatabase.Contains("IS"))
                {
                    qry = qry + columnName + " " + criteria.CompOperatorDatabase;
                }
                else
                {
                    // A null data type becomes empty, so the Equals checks below do not throw.
                    criteria.CompValueDataType = criteria.CompValueDataType.ToSafeString();
                    dynamic value;
                    DateTime tempDateTime = default(DateTime);

                    value = criteria.CompValue;

                    // case 505509 - Partial Chart is not uploading  
                    if (criteria.CompValueDataType.Equals("datetime", StringComparison.InvariantCulture) && DateTime.TryParse(value.ToString(), out tempDateTime))
                    {
                        if (criteria.CompOperator == DataValidationCompareOperator.Equal)
                        {
                            value = tempDateTime.Date.ToString("yyyy-MM-dd");
                        }
                        else
                        {
                            value = tempDateTime.ToString("yyyy-MM-dd HH:mm:ss");
                        }
                    }

                    // For IN and NOT IN without quotes already present, each comma-separated item
                    // is quoted. Example: "1,2" becomes '1','2'.
                    if (criteria.CompOperatorDatabase.Contains("IN") && !((string)value).Contains("'"))
                    {
                        string[] row_seats = value.ToString().Split(char.Parse(","));
                        value = string.Empty;
                        for (int counter = 0; counter < row_seats.Length; ++counter)
                        {
                            if (counter > 0)
                                value = value + ",";

                            value = value + "'" + row_seats[counter] + "'";
                        }
                    }
                    else if (criteria.CompValueDataType.Equals("datetime", StringComparison.InvariantCulture))
                    {
                        // Date values are always quoted.
                        value = "'" + value + "'";
                    }
                    else if (!value.ToString().Contains("'"))
                    {
                        // Other values are quoted unless they already contain a quote, which
                        // leaves pre-quoted values as they are.
                        value = "'" + value + "'";
                    }




                    // case#: 415189 - BLS, changed where condition for in clause                        
                    if (criteria.CompOperatorDatabase.Contains("IN"))
                    {
                        // NOT IN is written as IN under "SELECT COUNT(*) < 1", so the result is
                        // true only when no row matches the list.
                        if (criteria.CompOperatorDatabase.Contains("NOT"))
                        {
                            qry = "SELECT COUNT(*) < 1 FROM [" + criteria.TableName + "] WHERE ";
                        }
                        // The operator text comes from the enum name In, with the value list in
                        // parentheses.
                        qry = qry + columnName + " " + DataValidationCompareOperator.In + " (" + value + ")";
                    }
                    else if (criteria.CompValueDataType.Equals("datetime", StringComparison.InvariantCulture))
                    {
                        if (criteria.CompOperator == DataValidationCompareOperator.Equal)
                        {
                            // SQLite's Date() and DateTime() normalize the stored column so it
                            // compares with the formatted value text.
                            qry = qry + "Date(" + columnName + ") " + criteria.CompOperatorDatabase + " " + value;
                        }
                        else
                        {
                            qry = qry + "DateTime(" + columnName + ") " + criteria.CompOperatorDatabase + " " + value;
                        }

                    }
                    else
                    {
                        qry = qry + columnName + " " + criteria.CompOperatorDatabase + " " + value;
                    }

                    // NOT LIKE becomes a comparison of counts: the inserted subquery follows the
                    // first ")", which is the one in COUNT(*). Example: "SELECT COUNT(*) FROM [T]
                    // WHERE [C] NOT LIKE 'x%' AND PRID = 5" becomes "SELECT COUNT(*) = (SELECT
                    // COUNT(*) FROM [T] WHERE PRID = 5) FROM [T] ...", true when every row of the
                    // chart fails the LIKE, or when the chart has none.
                    if (criteria.CompOperatorDatabase.Contains("NOT LIKE"))
                    {
                        //Ex:- Case 609709- PRTIs - Dye Not Opaque box is not highlighted 
                        int bracketIndex = qry.IndexOf(')');
                        if (bracketIndex > 0)
                        {
                            qry = qry.Insert(bracketIndex + 1, " = (SELECT COUNT(*) FROM [" + criteria.TableName + "] WHERE " + ptidOrPrid + ")");
                        }
                    }
                }

                // An empty filter clause leaves the query limited only by the column condition.
                if (!string.IsNullOrEmpty(ptidOrPrid))
                {
                    qry = qry + " AND " + ptidOrPrid;
                }

                // Custom_Where is appended verbatim as one more AND condition.
                if (!string.IsNullOrEmpty(criteria.Custom_Where))
                {
                    qry = qry + " AND " + criteria.Custom_Where;
                }

                // The service turns the query's single value into the bool result.
                result = chartService.GetValueFromQuery(qry);
            }
            catch (Exception ex)
            {
                // Errors are logged with the full query and the result stays false.
                LogManager.GetLogger(LogType.FileOnly).Error("SQL Error: " + qry, ex);
            }

            return result;
        }

        /// <summary>
        /// This is done to handle casewhen we have seq/pta field view but column is not defined
        /// should default it to 1 so that for display purpose it 
        /// could be queried for especific row in adapter level.
        /// </summary>
        /// <param name="tables"></param>
        internal static void SetSeqPtaValues(Dictionary<string, TableRow> tables )
        {
            // Only null values are replaced: PR_IABP gets SEQ 0 and PTA 1, and PR_VENT gets PTA 1.
            // Notifications stay on for these assignments.
            if (tables.ContainsKey("PR_IABP"))
            {
                if (tables["PR_IABP"]["SEQ"] == null)
                {
                    tables["PR_IABP"]["SEQ"] = 0;
                }
                if (tables["PR_IABP"]["PTA"] == null)
                {
                    tables["PR_IABP"]["PTA"] = 1;
                }
            }

            if (tables.ContainsKey("PR_VENT"))
            {
                if (tables["PR_VENT"]["PTA"] == null)
                {
                    tables["PR_VENT"]["PTA"] = 1;
                }
            }
        }

        /// <summary>
        /// The label offers "Add Patient" when the chart's PTID is 0 and "Remove Patient"
        /// otherwise; tables must hold PR_MAIN.
        /// </summary>
        internal static void SetAddPatientNoPatientText(Dictionary<string, TableRow> tables, ChartViewModel model)
        {
            if (tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.PTID].GetDecimal() == 0)
            {
                model.NoPatientContent = "Add Patient";
            }
            else
            {
                model.NoPatientContent = "Remove Patient";
            }
        }

        /// <summary>
        /// Asks the REST summary search for this PRID, using the RestAPIURL and EncodedBasicKey app
        /// settings, and takes the first patient's unread and total message counts. Any failure is
        /// logged and both counts stay 0. The text is then chosen from REC_ID, EVTEZA_PRID and the
        /// counts; when no rule matches, NoMessage keeps its previous value.
        /// </summary>
        internal static void SetNewMessageNoMessageText(Dictionary<string, TableRow> tables, ChartViewModel model,decimal PRID)
        {
            // Both counts start at 0, so a failed call behaves like a chart with no messages.
            int? unread = 0,msgCnt = 0;

            string baseURI = System.Configuration.ConfigurationManager.AppSettings.Get("RestAPIURL");
            string authorKNey = System.Configuration.ConfigurationManager.AppSettings.Get("EncodedBasicKey");
            try
            {
                //Summary search for each incident , will return Messagecount and UnreadMobileMessageCount(MessageCount.UnreadCount)
                RestClient restClient = new RestClient();
                // The JSON response is deserialized into PatientRsp; a null response or null value
                // list throws, which lands in the catch.
                PatientRsp patientRsp = JsonConvert.DeserializeObject<PatientRsp>(restClient.SummarySearchByPRID(Convert.ToInt64(PRID), baseURI, authorKNey));
                List<Patient> lstData = new List<Patient>();

                patientRsp.value.ForEach(x =>
                {
                    x.MessageCount = x.MessageCount;
                    x.UnreadMobileMessageCount = x.UnreadMobileMessageCount;
                    lstData.Add(x);
                });

                // Only the first returned patient's counts are used.
                if(lstData.Count>0)
                {
                    unread = lstData[0].UnreadMobileMessageCount;
                    msgCnt = lstData[0].MessageCount;
                }
            }
            catch (Exception ex)
            {
                LogManager.GetLogger(LogType.FileOnly).Error("SummarySearch API", ex);
            }
            // A chart without a positive REC_ID always shows "No Messages", whatever the counts.
            if (tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.REC_ID].GetDecimal() > 0)
            {
                // A chart with a positive EVTEZA_PRID and no messages at all shows "Message".
                if(tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.EVTEZA_PRID].GetDecimal() > 0 &&
                            unread == 0 && msgCnt == 0)
                {
                    model.NoMessage = "Message";
                }
                else if (unread > 0)
                {
                    // Any unread message wins over the read state.
                    model.NoMessage = "New Messages";
                }
                else if (unread == 0 && msgCnt > 0)
                {
                    // All messages read. A null count from the service matches none of these
                    // tests, so the label is left unchanged.
                    model.NoMessage = "Read Message";
                }
            }
            else
            {
                model.NoMessage = "No Messages";
            }
        }

        /// <summary>
        /// This method will remove patient linkage for no patient
        /// Also will update all related tables with null values
        /// </summary>
        /// <param name="updateRow">for tables if REC_ID</param>
        /// <param name="tables"></param>
        /// <param name="chartService"></param>
        /// <param name="chartDetails"></param>
        internal static void UpdateTableRowForNoPatient(Action<TableRow, string[]> updateRow, Dictionary<string, TableRow> tables, IChartService chartService, ChartDetails chartDetails)
        {
            // For each metadata table with a PRID or PTID column, PT_MAIN is cleared and deleted
            // only when the patient has no other charts; PR_MAIN is skipped entirely. Every other
            // table has its database rows for the chart or patient deleted and its loaded row
            // blanked, except PRID and PTID.
            OptiMobileContext.Current.MetadataTables.Where(tab => tab.IsTable).ForEach(t =>
            {
                if (t.Columns.Exists(c => c.ColumnName.Equals(ColumnStringDeclarations.PRID, StringComparison.InvariantCultureIgnoreCase) || c.ColumnName.Equals(ColumnStringDeclarations.PTID, StringComparison.InvariantCultureIgnoreCase)))
                {
                    // PT_MAIN is handled separately so a patient still linked to other charts
                    // keeps their record.
                    if (t.TableName.Equals(TableStringDeclarations.PT_MAIN, StringComparison.InvariantCultureIgnoreCase))
                    {
                        // handle patient count for patient record 
                        // if last patient
                        if (chartService.GetPatientChartCount(chartDetails.PTID) == 0)
                        {
                            // Notifications on the patient row are switched off before the backup
                            // and PTID reset.
                            tables[TableStringDeclarations.PT_MAIN].IsStopRaiseChange = true;
                            // non empty fiels
                            string[] avoidColumns = new[] { ColumnStringDeclarations.SQL_PT_MAIN_ID, ColumnStringDeclarations.PTID };

                            // update row only for backup
                            updateRow(tables[TableStringDeclarations.PT_MAIN], avoidColumns);

                            // set ptid=0 also
                            tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.PTID] = 0;

                            // The patient row is deleted through a text filter built from the old
                            // PTID.
                            chartService.DeleteRow(TableStringDeclarations.PT_MAIN, ColumnStringDeclarations.PTID + "  = " + chartDetails.PTID.ToString());

                        }
                    }
                    else if (!t.TableName.Equals(TableStringDeclarations.PR_MAIN, StringComparison.InvariantCultureIgnoreCase))
                    {
                        // A PRID column wins, so chart-level rows are deleted by chart even when
                        // the table also has PTID.
                        if (t.Columns.Exists(c => c.ColumnName.Equals(ColumnStringDeclarations.PRID, StringComparison.InvariantCultureIgnoreCase)))
                        {
                            // Deletes this chart's rows in the table.
                            chartService.DeleteRow(t.TableName, ColumnStringDeclarations.PRID + "  = " + chartDetails.PRID.ToString());
                        }
                        else if (t.Columns.Exists(c => c.ColumnName.Equals(ColumnStringDeclarations.PTID, StringComparison.InvariantCultureIgnoreCase)))
                        {
                            // Tables keyed only by patient lose that patient's rows.
                            chartService.DeleteRow(t.TableName, ColumnStringDeclarations.PTID + "  = " + chartDetails.PTID.ToString());
                        }

                        // The loaded rows are looked up by the metadata name as written, without
                        // upper-casing.
                        if (tables.ContainsKey(t.TableName))
                        {
                            // Every column except PRID and PTID is set to null with notifications
                            // off, so the view shows nothing for these tables.
                            tables[t.TableName].IsStopRaiseChange = true;
                            //set all fields to null
                            // so that nothing is displayed in ui
                            tables[t.TableName].PropertyNames.Where(p => !p.Equals("PRID") && !p.Equals("PTID")).ForEach(p =>
                            {
                                tables[t.TableName][p] = null;
                            });
                            // Notifications come back on once the row has been cleared.
                            tables[t.TableName].IsStopRaiseChange = false;
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Maximizes the chart window only when the setting is true; otherwise the window state is
        /// left as it is.
        /// </summary>
        internal static void SetNewChartAutoMaximized(bool newChartAutoMaximized, ChartViewModel chartViewModel)
        {
            if (newChartAutoMaximized)
            {
                chartViewModel.View.WindowState = WindowState.Maximized;
                // The maximize is not recorded as a user size change.
                chartViewModel.View.IsWindowSizeChanged = false;
            }
        }
    }
}
