namespace pelsaZo.Application.Services
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using pelsaZo.Application.Services.Interfaces;
    using pelsaZo.Data.Gateways.Interfaces;
    using pelsaZo.Data.Repositories;
    using pelsaZo.Domain;
    using System.Collections.ObjectModel;
    
    /// <summary>
    /// A thin service over the PMHX/meds/allergy gateway. Most members forward directly, and list
    /// results are wrapped in new ObservableCollection instances for binding. The TableRow methods
    /// bypass the gateway and use DataContext.Current directly.
    /// </summary>
    public class PmhxMedsAllergyService : IPMHXMedsAllergyService
    {
        private IPMHXMedsAllergyGateway _pmhxMedsAllergyGateway;

        public PmhxMedsAllergyService(IPMHXMedsAllergyGateway pmhxMedsAllergyGateway)
        {
            // Stored as given with no null check, so a null gateway fails only on first use.
            this._pmhxMedsAllergyGateway = pmhxMedsAllergyGateway;
        }

        /// <summary>
        /// Gets detail list for PMHXSearchDetailsForNormalLayout
        /// </summary>
        public ObservableCollection<PMHX> PMHXSearchDetailsForNormalLayout
        {
            get
            {
                // Each get calls the gateway again and builds a new collection, so repeated reads
                // re-query and return distinct instances.
                return new ObservableCollection<PMHX>(this._pmhxMedsAllergyGateway.GetPMHXSearchDetailsForNormalLayout());
            }
        }

        /// <summary>
        /// Gets detail list for PMHXSearchDetails
        /// </summary>
        public ObservableCollection<PMHX> PMHXSearchDetailsForIcd9Layout
        {
            get
            {
                return new ObservableCollection<PMHX>(this._pmhxMedsAllergyGateway.GetPMHXSearchDetailsForIcd9Layout());
            }
        }

        /// <summary>
        /// Gets detail list for PMHXSearchDetailsForICD10Layout
        /// </summary>
        public ObservableCollection<PMHX> PMHXSearchDetailsForICD10Layout
        {
            get
            {
                return new ObservableCollection<PMHX>(this._pmhxMedsAllergyGateway.GetPMHXSearchDetailsForICD10Layout());
            }
        }

        /// <summary>
        /// Gets detail list for PMHXSearchDetailsForIcd9LayoutShort
        /// </summary>
        public ObservableCollection<PMHX> PMHXSearchDetailsForIcd9LayoutShort
        {
            get
            {
                return new ObservableCollection<PMHX>(this._pmhxMedsAllergyGateway.GetPMHXSearchDetailsForIcd9LayoutShort());
            }
        }

        /// <summary>
        /// Gets detail list for medsSearchDetails
        /// </summary>
        public ObservableCollection<Meds> MedsSearchDetails
        {
            get
            {
                // A fresh collection on every read, so changes to one instance are not seen by
                // later reads.
                var meds = new ObservableCollection<Meds>(this._pmhxMedsAllergyGateway.GetMedsSearchDetails());

                return meds;
            }
        }

        /// <summary>
        /// Gets detail list for medsDoseUnitSearchDetails
        /// </summary>
        public ObservableCollection<Meds> MedsDoseUnitSearchDetails
        {
            get
            {
                var meds = new ObservableCollection<Meds>(this._pmhxMedsAllergyGateway.GetMedsDoseUnitSearchDetails());

                return meds;
            }
        }

        /// <summary>
        /// Gets detail list for medsRouteSearchDetails
        /// </summary>
        public ObservableCollection<Meds> MedsRouteSearchDetails
        {
            get
            {
                var meds = new ObservableCollection<Meds>(this._pmhxMedsAllergyGateway.GetMedsRouteSearchDetails());

                return meds;
            }
        }

        /// <summary>
        /// Gets detail list for medsFrequencyCodedSearchDetails
        /// </summary>
        public ObservableCollection<Meds> MedsFrequencyCodedSearchDetails
        {
            get
            {
                var frequencyCoded = new ObservableCollection<Meds>(this._pmhxMedsAllergyGateway.GetMedsFrequencyCodedSearchDetails());

                return frequencyCoded;
            }
        }

        /// <summary>
        /// Gets detail list for AllergySearchDetails
        /// </summary>
        public ObservableCollection<Allergy> AllergySearchDetails
        {
            get
            {
                return new ObservableCollection<Allergy>(this._pmhxMedsAllergyGateway.GetAllergySearchDetails());
            }
        }

        /// <summary>
        /// Gets PMHXSearchDetailsICDLayout value
        /// </summary>
        /// <returns>returns decimal</returns>
        public decimal IsICD9Layout()
        {
            // Returned as decimal rather than bool, so callers compare the value instead of
            // testing it as a flag.
            return this._pmhxMedsAllergyGateway.IsICD9Layout();
        }

        /// <summary>
        /// Gets PMHXSearchDetailsExtendedLayout value
        /// </summary>
        /// <returns>returns bool</returns>
        public bool IsExtendedLayout()
        {
            return this._pmhxMedsAllergyGateway.IsExtendedLayout();
        }

        /// <summary>
        /// Gets detail list for PMHXDetailsForSimpleLayout
        /// </summary>
        /// <param name="prid">patch id</param>
        /// <returns>returns PMHX Details</returns>
        public ObservableCollection<PMHX> GetPMHXDetailsForNormalLayout(decimal prid)
        {
            // The result is a copy of the gateway's sequence, so adding to or removing from it
            // changes nothing in storage; use the Insert and Delete methods for that.
            return new ObservableCollection<PMHX>(this._pmhxMedsAllergyGateway.GetPMHXDetailsForNormalLayout(prid));
        }

        /// <summary>
        /// Gets detail list for PMHXDetails
        /// </summary>
        /// <param name="prid">patch id</param>
        /// <returns>returns PMHX Details</returns>
        public ObservableCollection<PMHX> GetPMHXDetailsForIcd9Layout(decimal prid)
        {
            return new ObservableCollection<PMHX>(this._pmhxMedsAllergyGateway.GetPMHXDetailsForIcd9Layout(prid));
        }

        /// <summary>
        /// Gets detail list for MedsDetailsForSimpleLayout
        /// </summary>
        /// <param name="prid">patch id</param>
        /// <returns>returns Meds Details</returns>
        public ObservableCollection<Meds> GetMedsDetailsForSimpleLayout(decimal prid)
        {
            return new ObservableCollection<Meds>(this._pmhxMedsAllergyGateway.GetMedsDetailsForSimpleLayout(prid));
        }

        /// <summary>
        /// Gets detail list for MedsDetailsForExtendedLayout
        /// </summary>
        /// <param name="prid">patch id</param>
        /// <returns>returns Meds Details</returns>
        public ObservableCollection<Meds> GetMedsDetailsForExtendedLayout(decimal prid)
        {
            // Same copy-on-read behaviour as the simple-layout meds list.
            var frequencyCoded = new ObservableCollection<Meds>(this._pmhxMedsAllergyGateway.GetMedsDetailsForExtendedLayout(prid));

            return frequencyCoded;
        }

        /// <summary>
        /// Gets detail list for AllergyDetails
        /// </summary>
        /// <param name="prid">patch id</param>
        /// <returns>returns Allergy Details</returns>
        public ObservableCollection<Allergy> GetAllergyDetails(decimal prid)
        {
            return new ObservableCollection<Allergy>(this._pmhxMedsAllergyGateway.GetAllergyDetails(prid));
        }

        /// <summary>
        /// Gets BasePMHXMedsAllergy details
        /// </summary>
        /// <param name="prid">patch id</param>
        /// <returns>returns BasePMHXMedsAllergy model</returns>
        public BasePMHXMedsAllergy GetEmergencyInfoFromPRMain(decimal prid)
        {
            // Whatever the gateway returns, including null, is passed through unchanged.
            return this._pmhxMedsAllergyGateway.GetEmergencyInfoFromPRMain(prid);
        }

        /// <summary>
        /// Inserts details for PMHXDetailsForSimpleLayout
        /// </summary>
        /// <param name="prid">patch id</param>
        /// <param name="coded">coded value</param>
        /// <param name="name">name value</param>
        /// <returns>returns if insert successful</returns>
        public bool InsertPMHXDetailsForNormalLayout(decimal prid, decimal coded, string name)
        {
            return this._pmhxMedsAllergyGateway.InsertPMHXDetailsForNormalLayout(prid, coded, name);
        }

        /// <summary>
        /// Deletes details for PMHXDetailsForSimpleLayout
        /// </summary>
        /// <param name="pmhxId">PMHX Id</param>
        /// <returns>returns if Delete successful</returns>
        public bool DeletePMHXDetailsForNormalLayout(long pmhxId)
        {
            return this._pmhxMedsAllergyGateway.DeletePMHXDetailsForNormalLayout(pmhxId);
        }

        /// <summary>
        /// Inserts details for MedsDetailsForSimpleLayout
        /// </summary>
        /// <param name="prid">patch id</param>
        /// <param name="coded">coded value</param>
        /// <param name="name">name value</param>
        /// <returns>returns if insert successful</returns>
        public bool InsertMedsDetailsForSimpleLayout(decimal prid, decimal coded, string name)
        {
            return this._pmhxMedsAllergyGateway.InsertMedsDetailsForSimpleLayout(prid, coded, name);
        }

        /// <summary>
        /// Inserts details for MedsDetailsForExtendedLayout
        /// </summary>
        /// <param name="name">name value</param>
        /// <param name="coded">coded value</param>
        /// <param name="dose">Dose value</param>
        /// <param name="doseUnit">DoseUnit value</param>
        /// <param name="prid">patch id</param>
        /// <param name="route">route value</param>
        /// <param name="frequencyCoded">FrequencyCoded value</param>
        /// <returns>returns if insert successful</returns>
        public bool InsertMedsDetailsForExtendedLayout(string name, decimal? coded, decimal? dose, decimal? doseUnit, decimal? prid, decimal? route, decimal? frequencyCoded)
        {
            // Every value except name is nullable, so optional extended fields can be left unset;
            // prid is nullable here too, unlike the simple-layout insert.
            return this._pmhxMedsAllergyGateway.InsertMedsDetailsForExtendedLayout(name, coded, dose, doseUnit, prid, route, frequencyCoded);
        }

        /// <summary>
        /// updates details for MedsDetailsForExtendedLayout
        /// </summary>
        /// <param name="medsId">MedsId value</param>
        /// <param name="name">name value</param>
        /// <param name="coded">coded value</param>
        /// <param name="dose">Dose value</param>
        /// <param name="doseUnit">DoseUnit value</param>
        /// <param name="route">route value</param>
        /// <param name="frequencyCoded">FrequencyCoded value</param>
        /// <returns>returns if update successful</returns>
        public bool UpdateMedsDetailsForExtendedLayout(decimal medsId, string name, decimal? coded, decimal? dose, decimal? doseUnit, decimal? route, decimal? frequencyCoded)
        {
            // Rows are identified by medsId, which is decimal here while the delete methods take
            // long ids.
            return this._pmhxMedsAllergyGateway.UpdateMedsDetailsForExtendedLayout(medsId, name, coded, dose, doseUnit, route, frequencyCoded);
        }

        /// <summary>
        /// Deletes details for MedsDetailsForSimpleLayout
        /// </summary>
        /// <param name="medsId">MedsId Id</param>
        /// <returns>returns if Delete successful</returns>
        public bool DeleteMedsDetailsForSimpleLayout(long medsId)
        {
            return this._pmhxMedsAllergyGateway.DeleteMedsDetailsForSimpleLayout(medsId);
        }

        /// <summary>
        /// Inserts details for AllergyDetails
        /// </summary>
        /// <param name="prid">patch id</param>
        /// <param name="coded">coded value</param>
        /// <param name="name">name value</param>
        /// <returns>returns if insert successful</returns>
        public bool InsertAllergyDetails(decimal prid, decimal coded, string name)
        {
            return this._pmhxMedsAllergyGateway.InsertAllergyDetails(prid, coded, name);
        }

        /// <summary>
        /// Deletes details for AllergyDetails
        /// </summary>
        /// <param name="allergyId">Allergy Id</param>
        /// <returns>returns if Delete successful</returns>
        public bool DeleteAllergyDetails(long allergyId)
        {
            return this._pmhxMedsAllergyGateway.DeleteAllergyDetails(allergyId);
        }

        /// <summary>
        /// Inserts details for PMHXDetailsForICD9Layout
        /// </summary>
        /// <param name="prid">patch id</param>
        /// <param name="id">base Id</param>
        /// <param name="icd9Type">icd9Type value</param>
        /// <returns>returns if insert successful</returns>
        public bool InsertPMHXDetailsForICD9Layout(decimal prid, decimal id, string icd9Type)
        {
            return this._pmhxMedsAllergyGateway.InsertPMHXDetailsForICD9Layout(prid, id, icd9Type);
        }

        /// <summary>
        /// Deletes details for PMHXDetailsForNone
        /// </summary>
        /// <param name="id">None Id</param>
        /// <returns>returns if Delete successful</returns>
        public bool DeletePMHXDetailsForNone(decimal id)
        {
            // Takes a decimal id, while the per-row delete methods take long ids.
            return this._pmhxMedsAllergyGateway.DeletePMHXDetailsForNone(id);
        }
        /// <summary>
        /// Deletes details for PMHXDetailsForNormalNone
        /// </summary>
        /// <param name="id">None Id</param>
        /// <returns>returns if Delete successful</returns>
        public bool DeletePMHXDetailsForNormalNone(decimal id)
        {
            return this._pmhxMedsAllergyGateway.DeletePMHXDetailsForNormalNone(id);
        }

        /// <summary>
        /// Deletes details for PMHXDetailsForICD9Layout
        /// </summary>
        /// <param name="icd9Id">icd9 Id</param>
        /// <returns>returns if Delete successful</returns>
        public bool DeletePMHXDetailsForICD9Layout(long icd9Id)
        {
            return this._pmhxMedsAllergyGateway.DeletePMHXDetailsForICD9Layout(icd9Id);
        }

        /// <summary>
        /// Updates details for PRMain 
        /// </summary>
        /// <param name="emergencyInfo">emergencyInfo value</param>
        /// <param name="lastOralIntake">lastOralIntake value</param>
        /// <param name="prid">patch id</param>
        /// <returns>returns if Update successful</returns>
        public bool UpdatePRMainForPMHX(object emergencyInfo, DateTime? lastOralIntake, decimal prid)
        {
            // emergencyInfo is typed object and handed to the gateway as is; a null lastOralIntake
            // is passed through as null.
            return this._pmhxMedsAllergyGateway.UpdatePRMainForPMHX(emergencyInfo, lastOralIntake, prid);
        }

        /// <summary>
        /// Saves a table row based on an id.
        /// </summary>
        /// <param name="tableRow">The table row.</param>
        /// <param name="tableName">The table name.</param>
        /// <param name="criteriaColumn">Column to check whether new Entry or Modification.</param>
        /// <param name="columnToBeUpdatedWithIdentity">ColumnToBeUpdatedWithIdentity</param>
        /// <returns>A boolean value indicating if insert/update is successful or not</returns>
        public bool SaveTableRow(TableRow tableRow, string tableName, string criteriaColumn, string columnToBeUpdatedWithIdentity)
        {
            int result;
            // A null value in the criteria column marks the row as new and sends it to insert; any
            // non-null value sends it to update. The column name is upper-cased before lookup, so
            // row values must be keyed in upper case for this test to see them.
            if (tableRow.Value(criteriaColumn.ToUpper()) == null)
            {
                // With no identity column the plain insert is used; otherwise the column name goes
                // to AsNonQuery so the generated identity can be written back to that column.
                result = string.IsNullOrEmpty(columnToBeUpdatedWithIdentity) ? DataContext.Current.Query(tableName).Insert(tableRow).AsNonQuery() : DataContext.Current.Query(tableName).Insert(tableRow).AsNonQuery(columnToBeUpdatedWithIdentity);
            }
            else
            {
                // The update is matched only on the criteria column, using the same upper-cased
                // name as the key and the row's current value for it.
                result = DataContext.Current.Query(tableName).Update(tableRow).Where(new Dictionary<string, object>() { { criteriaColumn.ToUpper(), tableRow.Value(criteriaColumn.ToUpper()) } }).AsNonQuery();
            }

            // Success means at least one row was affected; a match on zero rows reports false
            // rather than throwing.
            return result > 0;
        }

        /// <summary>
        /// Gets a table row based on an id.
        /// </summary>
        /// <param name="tableName">The table.</param>
        /// <param name="criteria">The Criteria to go with.</param>
        /// <returns>A table row.</returns>
        public TableRow GetTableRow(string tableName, Dictionary<string, object> criteria)
        {
            TableRow result;

            // An empty criteria dictionary adds no filter, so the first row of the whole table is
            // returned.
            if (criteria.Keys.Count > 0)
            {
                result = DataContext.Current.Query(tableName).SelectAllColumns().Where(criteria).AsRows().FirstOrDefault();
            }
            else
            {
                result = DataContext.Current.Query(tableName).SelectAllColumns().AsRows().FirstOrDefault();
            }

            // The caller never gets null. When nothing matches, an empty row shaped like the table
            // is returned instead.
            return result ?? DataContext.Current.Query(tableName).SelectAllColumns().EmptyRow();
        }

        /// <summary>
        /// Gets the second screen details.
        /// </summary>
        /// <param name="prid">The prid.</param>
        /// <returns>The row holding the second screen details.</returns>
        public TableRow GetEditableObtainedFromDetails(decimal? prid)
        {
            TableRow firstScreenDetails = null;
            // A null prid skips the query and falls through to the empty row.
            if (prid != null)
            {
                firstScreenDetails = DataContext.Current
                                             .Query(TableStringDeclarations.PR_PT_PMHX_OBTAINED_FROM)
                                             .SelectAllColumns()
                                             .Where(col => col
                                                 .Column(TableStringDeclarations.PR_PT_PMHX_OBTAINED_FROM_PRID)
                                                 .IsEqualTo(prid.Value))
                                             .AsRows().FirstOrDefault();
            }

            // As in GetTableRow, the result is never null, so callers can bind to it whether or
            // not a record has been saved.
            return firstScreenDetails ?? DataContext.Current
                .Query(TableStringDeclarations.PR_PT_PMHX_OBTAINED_FROM)
                .SelectAllColumns()
                .EmptyRow();
        }

        /// <summary>
        /// Gets the saved first code.
        /// </summary>
        /// <param name="id">The is of first code.</param>
        /// <returns>The first code row.</returns>
        public TableRow GetFirstObtainedFromCode(decimal id)
        {
            // Only the CODE column is selected for a match. When there is no match, the fallback
            // is an empty row with all columns, so the two cases differ in shape.
            return DataContext.Current.Query(TableStringDeclarations.TB_PMHX_FROM)
                .Select("CODE")
                .Where(col => col.Column(TableStringDeclarations.TB_PMHX_FROM_ID).IsEqualTo(id))
                .AsRows().FirstOrDefault() ?? DataContext.Current
                .Query(TableStringDeclarations.TB_PMHX_FROM)
                .SelectAllColumns()
                .EmptyRow();
        }

        /// <summary>
        /// Gets the Saved Obtained From Details
        /// </summary>
        /// <param name="prid">The Standard prid</param>
        /// <returns>The DataTable containing Saved Data</returns>
        public DataTable GetObtainedFromDetails(decimal? prid)
        {
            // prid must have a value here; reading Value on a null decimal? throws
            // InvalidOperationException. Unlike the TableRow getters, this returns the table with
            // every matching row, which may be empty.
            return DataContext.Current.Query(TableStringDeclarations.PR_PT_PMHX_OBTAINED_FROM)
                                             .SelectAllColumns()
                                             .Where(col => col
                                                 .Column(TableStringDeclarations.PR_PT_PMHX_OBTAINED_FROM_PRID)
                                                 .IsEqualTo(prid.Value))
                                             .AsTable();
        }

        /// <summary>
        /// Deletes the PR_PT_PMHX_Obtained_From record 
        /// </summary>
        /// <param name="row">THe TableRow which will be deleted</param>
        /// <returns>bool value for oepration success</returns>
        public bool DeleteObtainedFrom(TableRow row)
        {
            // True means at least one row was deleted. The rows removed are those matched by the
            // row passed in.
            return DataContext.Current.Query(TableStringDeclarations.PR_PT_PMHX_OBTAINED_FROM)
                                             .Delete(row)
                                             .AsNonQuery() > 0;
        }

        /// <summary>
        /// Saving the row in table
        /// </summary>
        /// <param name="row">The TableRow to save</param>
        /// <returns>bool value whether operation successful</returns>
        public bool InsertObtainedFrom(TableRow row)
        {
            // True when at least one row was inserted. No identity column is requested, so no
            // generated id is written back to the row.
            return DataContext.Current.Query(TableStringDeclarations.PR_PT_PMHX_OBTAINED_FROM)
                .Insert(row).AsNonQuery() > 0;
        }

        /// <summary>
        /// Gets LookupValues for specified lookup type.
        /// Method is added since the deleted rows related to PMHX
        /// should be returned for lookup type PMHX.
        /// </summary>
        /// <param name="lookupType">The lookup type.</param>
        /// <returns>The list of lookup values for the specified lookup type.</returns>
        public IEnumerable<LookupValue> GetLookupFor(string lookupType)
        {
            // Goes through the gateway rather than a general lookup source so that the PMHX lookup
            // type can also return rows marked deleted.
            return _pmhxMedsAllergyGateway.GetLookupFor(lookupType);
        }

        /// <summary>
        /// Saves a Negative PMHX TableRow to the table
        /// </summary>
        /// <param name="row">The row which holds negative data</param>
        /// <param name="tableName">The name of the table which need to be saved</param>
        /// <param name="criteriaColumn">The criteria for defining if this is new save or update</param>
        /// <param name="columnToBeUpdatedWithIdentity">ColumnToBeUpdatedWithIdentity</param>
        /// <returns>result of the operation</returns>
        public bool SavePRNegative(TableRow row, string tableName, string criteriaColumn, string columnToBeUpdatedWithIdentity)
        {
            int result;

            // new to save
            if (row.Value(criteriaColumn.ToUpper()) == null)
            {
                // A new row is inserted only when it has a CODE value. A new row without a CODE
                // writes nothing and gives a result of 0, so the method returns false.
                result = row.Value("CODE") != null ? (string.IsNullOrEmpty(columnToBeUpdatedWithIdentity) ? DataContext.Current.Query(tableName).Insert(row).AsNonQuery() : DataContext.Current.Query(tableName).Insert(row).AsNonQuery(columnToBeUpdatedWithIdentity)) : 0;
            }
            else
            {
                // update if there is code against the row.
                // else delete the row.
                result = row.Value("CODE") != null ? DataContext.Current.Query(tableName).Update(row).Where(new Dictionary<string, object>() { { criteriaColumn, row.Value(criteriaColumn.ToUpper()) } }).AsNonQuery() : DataContext.Current.Query(tableName).Delete(row).Where(new Dictionary<string, object>() { { criteriaColumn, row.Value(criteriaColumn.ToUpper()) } }).AsNonQuery();
            }

            // False covers both a new row with no CODE and a statement that affected no rows.
            return result > 0;
        }

        /// <summary>
        /// Method to delete all Meds details for Simple layout
        /// </summary>
        /// <param name="prid">Reference Id</param>
        /// <returns>result of operation</returns>
        public bool DeleteAllMedsDetailsForSimpleLayout(decimal? prid)
        {
            // prid is nullable, and the null case is left to the gateway. The same applies to the
            // other DeleteAll methods.
            return this._pmhxMedsAllergyGateway.DeleteAllMedsDetailsForSimpleLayout(prid);
        }

        /// <summary>
        /// Method to delete all PMHX details for
        /// Normal layout
        /// </summary>
        /// <param name="prid">Reference Id</param>
        /// <returns>result of operation</returns>
        public bool DeleteAllPMHXDetailsForNormalLayout(decimal? prid)
        {
            return this._pmhxMedsAllergyGateway.DeleteAllPMHXDetailsForNormalLayout(prid);
        }

        /// <summary>
        /// Method to delete all PMHX details for
        /// ICD9 layout
        /// </summary>
        /// <param name="prid">Reference Id</param>
        /// <returns>result of operation</returns>
        public bool DeleteAllPMHXDetailsForICD9Layout(decimal? prid)
        {
            return this._pmhxMedsAllergyGateway.DeleteAllPMHXDetailsForICD9Layout(prid);
        }

        /// <summary>
        /// Method to delete all Allergy details
        /// </summary>
        /// <param name="prid">Reference Id</param>
        /// <returns>result of operation</returns>
        public bool DeleteAllAllergyDetails(decimal? prid)
        {
            return this._pmhxMedsAllergyGateway.DeleteAllAllergyDetails(prid);
        }
    }
}
