/*
 * Fills the chart's in-memory rows and lookups with fields derived from other rows, the crew list
 * and database queries. The shared state is the alias-keyed `this.Tables` dictionary of
 * `TableRow`s, the `this.Lookups` lists, `_chartCrewList`, `ChartDetails.PRID` and a lazily cached
 * unit-type table. Crew roles and preceptor/student flags are copied into the PR_CREW row, and
 * label text and visibility flags are set on PR_MAIN and the factor rows. Stored multi-select
 * codes are turned into delimited display text through lookup entries. Delimited ID strings are
 * built from per-chart tables, and value properties are added for selection-type controls on a
 * chosen page.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using pelsaZo.Application.ViewModels;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Dynamic.Models;
using pelsaZo.Framework.Dynamic.Views;
using pelsaZo.Data.Repositories;


using pelsaZo.Common;
using System.Text;

namespace pelsaZo.Application.Controllers
{
    /// <summary>
    /// DynamicChartController class
    /// </summary>
    /// <typeparam name="T">T type Param</typeparam>
    /// <typeparam name="TView">TView type Param</typeparam>
    public abstract partial class DynamicChartController<T, TView> : Controller where T : BaseViewModel<TView> where TView : IView
    {
        /// <summary>
        /// To Update Injury Trauma Criteria Lookup
        /// </summary>
        private void UpdateInjuryTraumaCriteriaLookup()
        {
            // Counts the trauma criteria saved for this chart whose lookup entry is marked hidden;
            // the chart's PRID is placed into the SQL text by String.Format.
            string query = String.Format(@"SELECT count(*) as COUNT from PR_INJURY_TRAUMA_CRITERIA pr inner join TB_NEMSIS3_TRAUMACRITERIA tb on pr.id = tb.id and tb.hidden = 1 and pr.prid = {0}", ChartDetails.PRID);
            // When the chart uses at least one hidden criterion, the visible trauma-criteria
            // lookup is rebuilt from the full list, so those hidden entries also appear in it.
            if (DataContext.Current.Database.CreateCommand(query).AsScalar<int>() > 0)
            {
                // Clearing first keeps the refill from duplicating entries that are already in the
                // visible list.
                this.Lookups[LookupStringDeclarations.TB_NEMSIS3_TRAUMACRITERIA].Clear();
                // Each entry of the _ALL list is added as the same LookupValue object, in the same
                // order; Cast throws if that list holds any other type.
                this.Lookups[LookupStringDeclarations.TB_NEMSIS3_TRAUMACRITERIA_ALL].Cast<LookupValue>().ForEach(lv => this.Lookups[LookupStringDeclarations.TB_NEMSIS3_TRAUMACRITERIA].Add(lv));
            }
        }

        /// <summary>
        /// To Get Slected Crew Role
        /// </summary>
        private void GetSelectedCrewRole()
        {
            // Each crew slot 1 to 4 gets the role of the first crew member with that Id, or null
            // when no member has that Id. For example, a list holding Ids 1 and 3 sets the roles
            // for slots 1 and 3 and clears slots 2 and 4, so a role left from an earlier crew does
            // not remain.
            if (_chartCrewList.FirstOrDefault(c => c.Id == 1) != null)
                this.Tables[TableStringDeclarations.PR_CREW][ColumnStringDeclarations.SELECTEDCREW1ROLE] = _chartCrewList.Where(id => id.Id == 1).Select(role => role.Role).FirstOrDefault().ToSafeString();
            else
                this.Tables[TableStringDeclarations.PR_CREW][ColumnStringDeclarations.SELECTEDCREW1ROLE] = null;

            // Slot 2 follows the same rule as slot 1.
            if (_chartCrewList.FirstOrDefault(c => c.Id == 2) != null)
                this.Tables[TableStringDeclarations.PR_CREW][ColumnStringDeclarations.SELECTEDCREW2ROLE] = _chartCrewList.Where(id => id.Id == 2).Select(role => role.Role).FirstOrDefault().ToSafeString();
            else
                this.Tables[TableStringDeclarations.PR_CREW][ColumnStringDeclarations.SELECTEDCREW2ROLE] = null;

            // Slot 3 follows the same rule as slot 1.
            if (_chartCrewList.FirstOrDefault(c => c.Id == 3) != null)
                this.Tables[TableStringDeclarations.PR_CREW][ColumnStringDeclarations.SELECTEDCREW3ROLE] = _chartCrewList.Where(id => id.Id == 3).Select(role => role.Role).FirstOrDefault().ToSafeString();
            else
                this.Tables[TableStringDeclarations.PR_CREW][ColumnStringDeclarations.SELECTEDCREW3ROLE] = null;

            // Slot 4 follows the same rule as slot 1.
            if (_chartCrewList.FirstOrDefault(c => c.Id == 4) != null)
                this.Tables[TableStringDeclarations.PR_CREW][ColumnStringDeclarations.SELECTEDCREW4ROLE] = _chartCrewList.Where(id => id.Id == 4).Select(role => role.Role).FirstOrDefault().ToSafeString();
            else
                this.Tables[TableStringDeclarations.PR_CREW][ColumnStringDeclarations.SELECTEDCREW4ROLE] = null;
        }

        /// <summary>
        /// To Assess Is Matched
        /// </summary>
        /// <param name="aliasName">aliasName param</param>
        /// <param name="versionProperty">versionProperty param</param>
        /// <param name="prAssessExt">prAssessExt param</param>
        /// <returns>returns true if matched else false</returns>
        private bool PrAssessMatch(string aliasName, string versionProperty, int prAssessExt)
        {
            // Only aliases listed in _assessTables are checked against the version; every other
            // alias matches regardless of prAssessExt.
            if (_assessTables.Contains(aliasName))
            {
                // For a listed alias, an extension of 3 or more matches only "V3", and 2 or less
                // matches only "V2". For example, (3, "V2") gives false, (2, "V2") gives true and
                // (4, "V3") gives true.
                if (prAssessExt >= 3 && versionProperty != "V3")
                {
                    return false;
                }
                if (prAssessExt <= 2 && versionProperty != "V2")
                {
                    return false;
                }
            }
            // Reached for unlisted aliases and for listed ones whose version agrees with the
            // extension.
            return true;
        }

        /// <summary>
        /// To Get Assess Is Matched
        /// </summary>
        /// <param name="dpAssessExt">dpAssessExt param</param>
        /// <param name="prAssessExt">prAssessExt param</param>
        /// <returns>returns PickList version</returns>
        private string GetPickListVersion(int dpAssessExt, int prAssessExt)
        {
            // Either extension at 3 or above selects "V3". For example, dp=2 with pr=3 gives "V3",
            // while dp=1 with pr=2 gives "V2".
            if (prAssessExt >= 3 || dpAssessExt >= 3)
            {
                return "V3";
            }
            else
            {
                return "V2";
            }
        }

        /// <summary>
        /// To Get All Procedures
        /// </summary>
        /// <returns>returns procedurevalue</returns>
        private string GetAllProcedures()
        {
            // Appends each "E"-type procedure ID followed by the delimiter, so the result keeps a
            // trailing delimiter. IDs 5 and 9 give "5", delimiter, "9", delimiter. No rows give an
            // empty string.
            StringBuilder procedurevalue = new StringBuilder();
            foreach (DataRow dr in GetProcedures(ChartDetails.PRID, "E").Rows)
            {
                procedurevalue.Append(dr[ColumnStringDeclarations.ID].ToSafeString());
                procedurevalue.Append(StringDeclarations.StringDelimiter);
            }
            return procedurevalue.ToString();
        }

        /// <summary>
        /// To Get All hoapital Procedures
        /// </summary>
        /// <returns>returns procedurevalue</returns>
        private string GetAllHospitalProcedures()
        {
            // Same format as GetAllProcedures, but built from the "H"-type rows of the same table.
            StringBuilder procedurevalue = new StringBuilder();
            foreach (DataRow dr in GetProcedures(ChartDetails.PRID, "H").Rows)
            {
                procedurevalue.Append(dr[ColumnStringDeclarations.ID].ToSafeString());
                procedurevalue.Append(StringDeclarations.StringDelimiter);
            }
            return procedurevalue.ToString();
        }

        /// <summary>
        /// To Get All PR_HOSP_UPDATE_PROCEDURES
        /// </summary>
        /// <param name="prid">prid param</param>
        /// <param name="type">type Param</param>
        /// <returns>return Procedures</returns>
        public DataTable GetProcedures(decimal? prid, string type)
        {
            // prid.Value throws InvalidOperationException when prid is null. The anonymous object
            // supplies PRID and TYPE as the filter values, and all columns of the matching rows
            // are returned.
            return DataContext.Current.Query(TableStringDeclarations.PR_HOSP_UPDATE_PROCEDURES).SelectAllColumns().Where(new { PRID = prid.Value, TYPE = type }).AsTable();
        }

        /// <summary>
        /// To Get Table Data By PRID
        /// </summary>
        /// <param name="prid">prid param</param>
        /// <param name="tablename">tablename Param</param>
        /// <returns>returns DataTable</returns>
        public DataTable GetTablesDataByPrid(string prid, string tablename)
        {
            // Unlike GetProcedures, the PRID filter value is passed as a string.
            return DataContext.Current.Query(tablename).SelectAllColumns().Where(new { PRID = prid }).AsTable();
        }

        /// <summary>
        /// To Get all Ids
        /// </summary>
        /// <param name="tablename">tablename param</param>
        /// <returns>returns result</returns>
        public string GetAllIds(string tablename)
        {
            StringBuilder result = new StringBuilder();
            // Uses the current chart's PRID as text and builds the same ID-plus-delimiter string,
            // trailing delimiter included, for any table that has PRID and ID columns.
            foreach (DataRow dr in GetTablesDataByPrid(this.ChartDetails.PRID.ToSafeString(), tablename).Rows)
            {
                result.Append(dr[ColumnStringDeclarations.ID].ToSafeString());
                result.Append(StringDeclarations.StringDelimiter);
            }
            return result.ToString();
        }

        /// <summary>
        /// To Get Selected Crew1  Ps
        /// </summary>
        private void GetSelectedCrew1Ps()
        {
            // Crew 1 with PS "P" becomes preceptor only, and with "S" becomes student only. Any
            // other PS value, including null, leaves both flags as they were. With no crew member
            // whose Id is 1, both flags are set to false.
            Crew selectedCrew1 = null;
            selectedCrew1 = _chartCrewList.FirstOrDefault(c => c.Id == 1);
            if (selectedCrew1 != null)
            {
                if (selectedCrew1.PS == "P")
                {
                    this.Tables[TableStringDeclarations.PR_CREW][PropertyStringDeclarations.ISCHECKEDCREW1PRECEPTOR] = true;
                    this.Tables[TableStringDeclarations.PR_CREW][PropertyStringDeclarations.ISCHECKEDCREW1STUDENT] = false;
                }
                else if (selectedCrew1.PS == "S")
                {
                    this.Tables[TableStringDeclarations.PR_CREW][PropertyStringDeclarations.ISCHECKEDCREW1PRECEPTOR] = false;
                    this.Tables[TableStringDeclarations.PR_CREW][PropertyStringDeclarations.ISCHECKEDCREW1STUDENT] = true;
                }
            }
            else
            {
                this.Tables[TableStringDeclarations.PR_CREW][PropertyStringDeclarations.ISCHECKEDCREW1PRECEPTOR] = false;
                this.Tables[TableStringDeclarations.PR_CREW][PropertyStringDeclarations.ISCHECKEDCREW1STUDENT] = false;
            }
        }

        /// <summary>
        /// To GEt Selected Crew2  Ps
        /// </summary>
        private void GetSelectedCrew2Ps()
        {
            // Same rules as crew 1, applied to the crew member with Id 2 and the CREW2 flags.
            Crew selectedCrew2 = null;
            selectedCrew2 = _chartCrewList.FirstOrDefault(c => c.Id == 2);
            if (selectedCrew2 != null)
            {
                if (selectedCrew2.PS == "P")
                {
                    this.Tables[TableStringDeclarations.PR_CREW][PropertyStringDeclarations.ISCHECKEDCREW2PRECEPTOR] = true;
                    this.Tables[TableStringDeclarations.PR_CREW][PropertyStringDeclarations.ISCHECKEDCREW2STUDENT] = false;
                }
                else if (selectedCrew2.PS == "S")
                {
                    this.Tables[TableStringDeclarations.PR_CREW][PropertyStringDeclarations.ISCHECKEDCREW2PRECEPTOR] = false;
                    this.Tables[TableStringDeclarations.PR_CREW][PropertyStringDeclarations.ISCHECKEDCREW2STUDENT] = true;
                }
            }
            else
            {
                this.Tables[TableStringDeclarations.PR_CREW][PropertyStringDeclarations.ISCHECKEDCREW2PRECEPTOR] = false;
                this.Tables[TableStringDeclarations.PR_CREW][PropertyStringDeclarations.ISCHECKEDCREW2STUDENT] = false;
            }
        }

        /// <summary>
        /// To Get Selected Crew3  Ps
        /// </summary>
        private void GetSelectedCrew3Ps()
        {
            // Same rules as crew 1, applied to the crew member with Id 3 and the CREW3 flags.
            Crew selectedCrew3 = null;
            selectedCrew3 = _chartCrewList.FirstOrDefault(c => c.Id == 3);
            if (selectedCrew3 != null)
            {
                if (selectedCrew3.PS == "P")
                {
                    this.Tables[TableStringDeclarations.PR_CREW][PropertyStringDeclarations.ISCHECKEDCREW3PRECEPTOR] = true;
                    this.Tables[TableStringDeclarations.PR_CREW][PropertyStringDeclarations.ISCHECKEDCREW3STUDENT] = false;
                }
                else if (selectedCrew3.PS == "S")
                {
                    this.Tables[TableStringDeclarations.PR_CREW][PropertyStringDeclarations.ISCHECKEDCREW3PRECEPTOR] = false;
                    this.Tables[TableStringDeclarations.PR_CREW][PropertyStringDeclarations.ISCHECKEDCREW3STUDENT] = true;
                }
            }
            else
            {
                this.Tables[TableStringDeclarations.PR_CREW][PropertyStringDeclarations.ISCHECKEDCREW3PRECEPTOR] = false;
                this.Tables[TableStringDeclarations.PR_CREW][PropertyStringDeclarations.ISCHECKEDCREW3STUDENT] = false;
            }
        }

        /// <summary>
        /// To Get Selected Crew4  Ps
        /// </summary>
        private void GetSelectedCrew4Ps()
        {
            // Same rules as crew 1, applied to the crew member with Id 4 and the CREW4 flags.
            Crew selectedCrew4 = null;
            selectedCrew4 = _chartCrewList.FirstOrDefault(c => c.Id == 4);
            if (selectedCrew4 != null)
            {
                if (selectedCrew4.PS == "P")
                {
                    this.Tables[TableStringDeclarations.PR_CREW][PropertyStringDeclarations.ISCHECKEDCREW4PRECEPTOR] = true;
                    this.Tables[TableStringDeclarations.PR_CREW][PropertyStringDeclarations.ISCHECKEDCREW4STUDENT] = false;
                }
                else if (selectedCrew4.PS == "S")
                {
                    this.Tables[TableStringDeclarations.PR_CREW][PropertyStringDeclarations.ISCHECKEDCREW4PRECEPTOR] = false;
                    this.Tables[TableStringDeclarations.PR_CREW][PropertyStringDeclarations.ISCHECKEDCREW4STUDENT] = true;
                }
            }
            else
            {
                this.Tables[TableStringDeclarations.PR_CREW][PropertyStringDeclarations.ISCHECKEDCREW4PRECEPTOR] = false;
                this.Tables[TableStringDeclarations.PR_CREW][PropertyStringDeclarations.ISCHECKEDCREW4STUDENT] = false;
            }
        }

        /// <summary>
        /// To Update PR_MAIN Properties
        /// </summary>
        /// <param name="invokedProperties">invokedProperties param</param>
        /// <param name="updatedRow">updatedRow param</param>
        protected virtual void UpdatePR_MAINProperties(List<string> invokedProperties, TableRow updatedRow)
        {
            // Copies every property of updatedRow into the row with the same alias in this.Tables.
            // A null row, or an alias not yet loaded, is ignored.
            if (updatedRow != null && this.Tables.ContainsKey(updatedRow.TableAliasName))
            {
                // IsStopRaiseChange is set on updatedRow only for the length of the copy and is
                // cleared straight after it.
                updatedRow.IsStopRaiseChange = true;
                // Each property is assigned one by one under its own name, so properties that
                // updatedRow does not carry keep their current values in the target row.
                updatedRow.PropertyNames.ForEach(p => this.Tables[updatedRow.TableAliasName][p] = (updatedRow[p]));
                updatedRow.IsStopRaiseChange = false;
            }
        }

        /// <summary>
        /// To Set Label Text
        /// </summary>
        private void SetLabelText()
        {
            // The ContainsKey test runs first, so SERVICES is only indexed when present. A missing
            // table or an empty PR_LOCAL_ID_LABEL gives "Local ID:". Otherwise ":" is appended to
            // the configured text, so "Incident #" becomes "Incident #:".
            if (!this.Tables.ContainsKey(TableStringDeclarations.SERVICES) || string.IsNullOrEmpty(this.Tables[TableStringDeclarations.SERVICES]["PR_LOCAL_ID_LABEL"].ToSafeString()))
            {
                this.Tables[TableStringDeclarations.PR_MAIN][PropertyStringDeclarations.LOCALIDLABEL] = "Local ID:";
            }
            else
            {
                this.Tables[TableStringDeclarations.PR_MAIN][PropertyStringDeclarations.LOCALIDLABEL] = this.Tables["SERVICES"]["PR_LOCAL_ID_LABEL"]?.ToString() + ":";
            }

            // Same rule for the dispatch label, with "Dispatch ID:" as the fallback.
            if (!this.Tables.ContainsKey(TableStringDeclarations.SERVICES) || string.IsNullOrEmpty(this.Tables[TableStringDeclarations.SERVICES]["PR_DISPATCH_ID_LABEL"].ToSafeString()))
            {
                this.Tables[TableStringDeclarations.PR_MAIN][PropertyStringDeclarations.DISPATCHIDLABEL] = "Dispatch ID:";
            }
            else
            {
                this.Tables[TableStringDeclarations.PR_MAIN][PropertyStringDeclarations.DISPATCHIDLABEL] = this.Tables["SERVICES"]["PR_DISPATCH_ID_LABEL"]?.ToString() + ":";
            }
        }

        /// <summary>
        /// To Set Dispatch Factors Vsibility
        /// </summary>
        private void SetDispatchFactorsVisibility()
        {
            // The _isvisibleDispFactors field is invoked with the whole table dictionary, and its
            // result is stored as the flag on the PR_FACTORS_DF row, which must already be loaded.
            this.Tables[TableStringDeclarations.PR_FACTORS_DF][PropertyStringDeclarations.ISVISIBLEDISPATCHFACTORS] = _isvisibleDispFactors(this.Tables);
        }

        /// <summary>
        /// To Set Turnaround Factors Vsibility
        /// </summary>
        private void SetTurnaroundFactorsVisibility()
        {
            // Same pattern for turnaround factors, using _isvisibleTurnFactors and the
            // PR_FACTORS_TURF row.
            this.Tables[TableStringDeclarations.PR_FACTORS_TURF][PropertyStringDeclarations.ISVISIBLETURNAROUNDFACTORS] = _isvisibleTurnFactors(this.Tables);
        }

        /// <summary>
        /// To Update Flight Information
        /// </summary>
        private void SetFlightInformation()
        {
            // The unit-type table is fetched from ChartService only while the cache is null; later
            // calls reuse the same DataTable.
            if (_allUnitType == null)
                _allUnitType = this.ChartService.DataTableUnitType;

            // Resetting the flag first means it can only end true when both the unit check and the
            // data-point check below pass.
            this.Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.ISFLIGHTINFORMATIONVISIBLE] = false;
            // Unit check: some unit-type row has a UNIT_ID whose text equals PR_MAIN's UNIT_ID and
            // has MAXALT equal to "1". Both sides are compared as strings through ToSafeString.
            if (_allUnitType != null && _allUnitType.Rows.Cast<DataRow>().Count(r => r[ColumnStringDeclarations.UNIT_ID].ToSafeString() == this.Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.UNIT_ID].ToSafeString() && r[ColumnStringDeclarations.MAXALT].ToSafeString() == "1") > 0)
            {
                // Data-point check: TB_DATAPOINTS must be loaded, and either DP_MAXALT or DP_IFR
                // must read "1".
                if (this.Tables.ContainsKey(TableStringDeclarations.TB_DATAPOINTS) && (this.Tables[TableStringDeclarations.TB_DATAPOINTS][ColumnStringDeclarations.DP_MAXALT].ToSafeString() == "1" || this.Tables[TableStringDeclarations.TB_DATAPOINTS][ColumnStringDeclarations.DP_IFR].ToSafeString() == "1"))
                    this.Tables[TableStringDeclarations.PR_MAIN][PropertyStringDeclarations.ISFLIGHTINFORMATIONVISIBLE] = true;
            }
        }

        /// <summary>
        /// To Update Specialty Roles
        /// </summary>
        /// <returns>returns specialty</returns>
        private string FillSpecialtyRoles()
        {
            // Returns an empty string when PR_SPEC_CARE_PROVIDER is not loaded, when the stored
            // selection is blank or whitespace, or when no stored value matches a lookup entry.
            string specialty = string.Empty;
            if (this.Tables.ContainsKey(TableStringDeclarations.PR_SPEC_CARE_PROVIDER))
            {
                string selValue = this.Tables[TableStringDeclarations.PR_SPEC_CARE_PROVIDER]["SELECTED_PROVIDER_ROLE_VALUE"].ToSafeString();
                if (string.IsNullOrWhiteSpace(selValue))
                {
                    return specialty;
                }

                // The stored value is first split on ";" with empty pieces dropped. Whenever the
                // raw text contains ";", that result is replaced by a split on
                // StringDeclarations.StringDelimiter.
                string[] values = selValue.Split(new[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
                if (values == null || selValue.Contains(";"))
                {
                    values = selValue.Split(new[] { StringDeclarations.StringDelimiter }, StringSplitOptions.RemoveEmptyEntries);
                }
                if (values != null)
                {
                    // Each trimmed code is matched to the first SPECCAREPROVIDER entry whose
                    // non-null Value passes Compare. Unmatched codes become empty strings and are
                    // filtered out. The display texts keep the stored order and are joined with
                    // the delimiter.
                    specialty = values.Select(v => v.Trim()).Select(v =>
                    {
                        var lookupValue = this.Lookups[LookupStringDeclarations.SPECCAREPROVIDER].Cast<LookupValue>().Where(lk => lk.Value != null).FirstOrDefault(l => l.Value.Compare(v));
                        return lookupValue != null ? lookupValue.Display : string.Empty;
                    }).Where(d => !string.IsNullOrWhiteSpace(d)).Join(StringDeclarations.StringDelimiter);
                }
            }

            return specialty;
        }

        /// <summary>
        /// To Update Fill Multi Equiment
        /// </summary>
        /// <returns>returns equipment</returns>
        private string FillMultiEquipment()
        {
            // Reads PR_MAIN's SPEC_EQUIP and returns an empty string when PR_MAIN is not loaded,
            // the value is empty, or no code matches a TBPRSPECEQUIPMENT entry.
            string equipment = string.Empty;
            if (this.Tables.ContainsKey(TableStringDeclarations.PR_MAIN))
            {
                string selValue = this.Tables[TableStringDeclarations.PR_MAIN].Value<string>("SPEC_EQUIP").ToSafeString();
                if (string.IsNullOrEmpty(selValue))
                {
                    return equipment;
                }

                // Splits on "," first, so "A, B" gives "A" and " B", which are trimmed later. Text
                // containing ";" is instead split on StringDeclarations.StringDelimiter.
                string[] values = selValue.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                if (values == null || selValue.Contains(";"))
                {
                    values = selValue.Split(new[] { StringDeclarations.StringDelimiter }, StringSplitOptions.RemoveEmptyEntries);
                }
                if (values != null)
                {
                    // An unmatched code yields null through ?.Display and is dropped by the
                    // IsNullOrEmpty filter. Matched display texts are joined in stored order.
                    equipment = values.Select(v => v.Trim()).Select(v =>
                        this.Lookups[LookupStringDeclarations.TBPRSPECEQUIPMENT].Cast<LookupValue>().Where(lk => lk.Value != null).FirstOrDefault(l => l.Value.Compare(v))?.Display).Where(d => !string.IsNullOrEmpty(d)).Join(StringDeclarations.StringDelimiter);
                }
            }

            return equipment;
        }

        /// <summary>
        /// To Check and Update PRID
        /// </summary>
        /// <param name="tableRow">tableRow param</param>
        /// <param name="columnName">columnName param</param>
        /// <param name="value">value param</param>
        private static void CheckAndUpdatePrid(TableRow tableRow, string columnName, object value)
        {
            // Assigns the value only when the row already defines the column; no new property is
            // created on the row.
            if (tableRow.PropertyNames.Any() && tableRow.PropertyNames.Contains(columnName))
            {
                tableRow[columnName] = value;
            }
        }

        /// <summary>
        /// To Add Extra Propeties 
        /// </summary>
        /// <typeparam name="TP">TP type param</typeparam>
        /// <param name="tableName">tableName param</param>
        /// <param name="tables">tables param</param>
        /// <param name="returnValue">returnValue param</param>
        /// <param name="property">property param</param>
        private static void AddExtraProperty<TP>(string tableName, Dictionary<string, TableRow> tables, TP returnValue, string property)
        {
            // Adds the property under its upper-cased name, so "isVisible" becomes "ISVISIBLE".
            // This happens only when the table exists, already has at least one property, and
            // lacks that name. An existing value is never overwritten.
            if (tables.ContainsKey(tableName) && tables[tableName].PropertyNames.Any())
            {
                if (!tables[tableName].PropertyNames.Contains(property.ToUpper()))
                {
                    tables[tableName].Add(property.ToUpper(), returnValue);
                }
            }
        }

        /// <summary>
        /// To Add Combobox Property
        /// </summary>
        /// <param name="page">page param</param>
        /// <param name="model">model param</param>
        private void AddComboboxProperty(string page, ChartViewModel model)
        {
            // Gathers section controls from the Sections of the page whose PageId equals page. It
            // also gathers them from the LayoutData.SectionsData of every page, and that second
            // part is not limited to the chosen page.
            List<SectionControl> ControlCollection = new List<SectionControl>();
            model.PageGroups.Select(p => p.Pages).ForEach(s => s.ForEach(sa =>
            {
                if (sa.PageId == page)
                {
                    sa.Sections.ForEach(se => ControlCollection.Add(se.Value as SectionControl));
                }

                if (sa.LayoutData.SectionsData.Count > 0)
                {
                    sa.LayoutData.SectionsData.ForEach(ses => ses.Sections.ForEach(sec => ControlCollection.Add(sec.Value as SectionControl)));
                }
            }));

            // Keeps only the selection-type controls. List boxes and multiple-selection text boxes
            // get a multi-selection property; the other four types get a combo-box property. Each
            // property name is the column name plus "VALUE", so GENDER becomes GENDERVALUE. The
            // properties are written to ViewModel.Tables, not to model.
            ControlCollection.SelectMany(s => s.Controls).Where(d => d.DynamicControlDataType == ControlType.ComboBox || d.DynamicControlDataType == ControlType.AutoCompleteComboBox || d.DynamicControlDataType == ControlType.ListBox || d.DynamicControlDataType == ControlType.RadioButton || d.DynamicControlDataType == ControlType.MultipleSelectionTextBox || d.DynamicControlDataType == ControlType.PertinentSingleSelect).ForEach(d =>
            {
                if (d.DynamicControlDataType == ControlType.ListBox || d.DynamicControlDataType == ControlType.MultipleSelectionTextBox)
                {
                    this.AddPropertyForMultipleSelection(ViewModel.Tables, d.TableName, d.ColumnName + "VALUE", d.Lookup, d.ColumnName);
                }
                else
                {
                    this.AddPropertyForComboBox(ViewModel.Tables, d.TableName, d.ColumnName + "VALUE", d.Lookup, d.ColumnName);
                }
            });
        }

        /// <summary>
        /// To Add Property For Combobox
        /// </summary>
        /// <param name="tables">tables param</param>
        /// <param name="tableName">tableName param</param>
        /// <param name="propertyName">propertyName param</param>
        /// <param name="lookupType">lookupType param</param>
        /// <param name="lookupForProperty">lookupForProperty param</param>
        protected void AddPropertyForComboBox(DynamicModelBase tables, string tableName, string propertyName, string lookupType, string lookupForProperty)
        {
            // Forwards to the seven-argument overload with null for the two trailing arguments.
            this.AddPropertyForComboBox(tables, tableName, propertyName, lookupType, lookupForProperty, null, null);
        }
    }
}
