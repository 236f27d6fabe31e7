/*
 * Keeps the referring and receiving part of the chart in step. It exposes visibility flags, enable
 * flags and labels for binding, plus methods that fill one side's city, state, county and postal
 * code from the FIPS, city and county tables. AddExtraProperty must run first: it adds the working
 * columns and stores the row and lookup dictionaries that SetGPS and the city combo helpers read
 * from fields. Every fill path ends in SetAddress, which writes the values, refills that side's
 * county list and raises change notifications for every property of the touched tables. The reset
 * methods clear one side when its type changes and return the names of the tables they changed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Input;

using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework.Dynamic.Models;

namespace pelsaZo.Application.ViewModels
{
    /// <summary>
    /// Referring (where the patient came from) and receiving (where the patient went) section of
    /// the chart. Each side is a hospital, an EMS agency or another location; for another location
    /// the address is completed from the FIPS places (TB_FIPS: NAME, STATE_ABBR, ZIP_CODE,
    /// COUNTY), the cities (TB_PRCITY: CITY, STATE, ZIPCODE) and the counties (TB_COUNTY: NAME,
    /// ID, STATE). The referring postal code and county are kept on PR_MAIN (REF_ZIP,
    /// REF_COUNTY), the receiving ones on the receiving address (ZIP) and PR_MAIN (REC_COUNTY).
    /// </summary>
    public class ReferringReceivingViewModel : BaseViewModel
    {
        /// <summary>
        /// IsCountyCountry compares an address's COUNTRY with this value to decide whether its
        /// county can be chosen.
        /// </summary>
        private const int UnitedStates = 1;

        /// <summary>
        /// Starts empty and is replaced by the caller's dictionary in AddExtraProperty; until then,
        /// reads of PR_MAIN or the address rows through this field fail.
        /// </summary>
        private Dictionary<string, TableRow> tables = new Dictionary<string, TableRow>();

        private bool isHospitalReferringVisible;
        private bool isEMSReferringVisible;
        private bool isOtherReferringVisible;
        private bool isHospitalReceivingVisible;
        private bool isEMSReceivingVisible;
        private bool isOtherReceivingVisible;
        private bool isReferringOtherCityVisible;
        private bool isReceivingOtherCityVisible;
        private bool isHospitalDesignationVisible;
        private bool isModeDescriptorVisible;
        /// <summary>
        /// The enable flags start true and the labels start as "State" and "Zip:"; only their
        /// setters change them.
        /// </summary>
        private bool isRefStateEnable = true;
        private bool isRefZipEnable = true;
        private bool isRecStateEnable = true;
        private bool isRecZipEnable = true;
        private string refStateLabel = "State";
        private string refZipLabel = "Zip:";
        private string recStateLabel = "State";
        private string recZipLabel = "Zip:";
        /// <summary>
        /// These selections are not columns of any row. The reset methods null them, and the
        /// SetStateCountyZipBasedOnCity methods read the city ones before the stored city.
        /// </summary>
        private LookupValue cityZipRefLookupValue;
        private LookupValue cityZipReceivingLookupValue;
        private LookupValue refOtherCityComboValue;
        private LookupValue recOtherCityComboValue;
        private LookupValue referringEmsCityValue;
        private LookupValue receivingEmsCityValue;

        /// <summary>
        /// The section's lookups, shared with the controller.
        /// </summary>
        public Dictionary<string, ObservableCollection<object>> lookups;

        #region Properties

        public bool IsHospitalReferringVisible
        {
            get { return isHospitalReferringVisible; }
            set { isHospitalReferringVisible = value; RaisePropertyChanged("IsHospitalReferringVisible"); }
        }

        public bool IsEMSReferringVisible
        {
            get { return isEMSReferringVisible; }
            set { isEMSReferringVisible = value; RaisePropertyChanged("IsEMSReferringVisible"); }
        }

        public bool IsOtherReferringVisible
        {
            get { return isOtherReferringVisible; }
            set { isOtherReferringVisible = value; RaisePropertyChanged("IsOtherReferringVisible"); }
        }

        public bool IsHospitalReceivingVisible
        {
            get { return isHospitalReceivingVisible; }
            set { isHospitalReceivingVisible = value; RaisePropertyChanged("IsHospitalReceivingVisible"); }
        }

        public bool IsEMSReceivingVisible
        {
            get { return isEMSReceivingVisible; }
            set { isEMSReceivingVisible = value; RaisePropertyChanged("IsEMSReceivingVisible"); }
        }

        public bool IsOtherReceivingVisible
        {
            get { return isOtherReceivingVisible; }
            set { isOtherReceivingVisible = value; RaisePropertyChanged("IsOtherReceivingVisible"); }
        }

        /// <summary>
        /// True shows the referring city as a pick list, false as free text.
        /// </summary>
        public bool IsReferringOtherCityVisible
        {
            get { return isReferringOtherCityVisible; }
            set { isReferringOtherCityVisible = value; RaisePropertyChanged("IsReferringOtherCityVisible"); }
        }

        /// <summary>
        /// True shows the receiving city as a pick list, false as free text.
        /// </summary>
        public bool IsReceivingOtherCityVisible
        {
            get { return isReceivingOtherCityVisible; }
            set { isReceivingOtherCityVisible = value; RaisePropertyChanged("IsReceivingOtherCityVisible"); }
        }

        public bool IsHospitalDesignationVisible
        {
            get { return isHospitalDesignationVisible; }
            set { isHospitalDesignationVisible = value; RaisePropertyChanged("IsHospitalDesignationVisible"); }
        }

        public bool IsModeDescriptorVisible
        {
            get { return isModeDescriptorVisible; }
            set { isModeDescriptorVisible = value; RaisePropertyChanged("IsModeDescriptorVisible"); }
        }

        /// <summary>
        /// The upper-case names are the ones bound in the view; a rename must change both the
        /// property and the string it raises.
        /// </summary>
        public bool ISREFSTATEENABLE
        {
            get { return isRefStateEnable; }
            set { isRefStateEnable = value; RaisePropertyChanged("ISREFSTATEENABLE"); }
        }

        public bool ISREFZIPENABLE
        {
            get { return isRefZipEnable; }
            set { isRefZipEnable = value; RaisePropertyChanged("ISREFZIPENABLE"); }
        }

        public bool ISRECSTATEENABLE
        {
            get { return isRecStateEnable; }
            set { isRecStateEnable = value; RaisePropertyChanged("ISRECSTATEENABLE"); }
        }

        public bool ISRECZIPENABLE
        {
            get { return isRecZipEnable; }
            set { isRecZipEnable = value; RaisePropertyChanged("ISRECZIPENABLE"); }
        }

        public string REFSTATELABLE
        {
            get { return refStateLabel; }
            set { refStateLabel = value; RaisePropertyChanged("REFSTATELABLE"); }
        }

        public string REFZIPLABLE
        {
            get { return refZipLabel; }
            set { refZipLabel = value; RaisePropertyChanged("REFZIPLABLE"); }
        }

        public string RECSTATELABLE
        {
            get { return recStateLabel; }
            set { recStateLabel = value; RaisePropertyChanged("RECSTATELABLE"); }
        }

        public string RECZIPLABLE
        {
            get { return recZipLabel; }
            set { recZipLabel = value; RaisePropertyChanged("RECZIPLABLE"); }
        }

        /// <summary>
        /// The place chosen in the referring postal-code popup (ALLMULTICITYFROMTB_FIPS).
        /// </summary>
        public LookupValue CityZipRefLookupValue
        {
            get { return cityZipRefLookupValue; }
            set { cityZipRefLookupValue = value; RaisePropertyChanged("CityZipRefLookupValue"); }
        }

        /// <summary>
        /// The place chosen in the receiving postal-code popup (ALLMULTICITYFROMTB_FIPSREC).
        /// </summary>
        public LookupValue CityZipReceivingLookupValue
        {
            get { return cityZipReceivingLookupValue; }
            set { cityZipReceivingLookupValue = value; RaisePropertyChanged("CityZipReceivingLookupValue"); }
        }

        public LookupValue RefOtherCityComboValue
        {
            get { return refOtherCityComboValue; }
            set { refOtherCityComboValue = value; RaisePropertyChanged("RefOtherCityComboValue"); }
        }

        public LookupValue RecOtherCityComboValue
        {
            get { return recOtherCityComboValue; }
            set { recOtherCityComboValue = value; RaisePropertyChanged("RecOtherCityComboValue"); }
        }

        public LookupValue ReferringEmsCityValue
        {
            get { return referringEmsCityValue; }
            set { referringEmsCityValue = value; RaisePropertyChanged("ReferringEmsCityValue"); }
        }

        public LookupValue ReceivingEmsCityValue
        {
            get { return receivingEmsCityValue; }
            set { receivingEmsCityValue = value; RaisePropertyChanged("ReceivingEmsCityValue"); }
        }

        public ICommand HospitalReferring { get; set; }

        public ICommand EMSReferring { get; set; }

        public ICommand OtherReferring { get; set; }

        public ICommand HospitalReceiving { get; set; }

        public ICommand EMSReceiving { get; set; }

        public ICommand OtherReceiving { get; set; }

        public ICommand ReferringHospitalSearch { get; set; }

        public ICommand ReceivingHospitalSearch { get; set; }

        public ICommand ReferringEMSSearch { get; set; }

        public ICommand ReceivingEMSSearch { get; set; }

        public ICommand ToggleReferringCityCommand { get; set; }

        public ICommand ToggleReceivingCityCommand { get; set; }

        public ICommand CensusTractCommandRef { get; set; }

        public ICommand CensusTractCommandRec { get; set; }

        #endregion

        #region Static helpers

        /// <summary>
        /// Copies the values of copyFrom into copyTo: only columnsToCopy when given, else every
        /// column of copyFrom; avoidColumns are never copied.
        /// </summary>
        public static void UpdateTableRow(TableRow copyFrom, TableRow copyTo, string[] avoidColumns, string[] columnsToCopy = null)
        {
            // Null rows make the call a no-op rather than an error.
            if (copyFrom == null || copyTo == null)
            {
                return;
            }
            // Named columns are used exactly as given; otherwise the source's names are first
            // copied into an array. Example: avoidColumns { "id" } skips a column named "ID",
            // because the check ignores case.
            IEnumerable<string> columns = columnsToCopy ?? copyFrom.PropertyNames.ToArray();
            foreach (string column in columns.Where(c => avoidColumns == null || !avoidColumns.Contains(c, StringComparer.OrdinalIgnoreCase)))
            {
                copyTo[column] = copyFrom[column];
            }
        }

        /// <summary>
        /// Adds a LookupValue property to the named table model: it shows the lookup entry whose
        /// Value matches the column of the row, and writes the chosen entry's Value back.
        /// </summary>
        public static void AddPropertyForComboBox(DynamicModel tables, string tableName, string propertyName, string lookupType,
            string lookupForProperty, Dictionary<string, ObservableCollection<object>> lookups, Dictionary<string, TableRow> rows)
        {
            // Names are upper-cased before use, so the model must sit under the upper-case table
            // name, rows must be keyed by it, and the lookup key must be upper-case as well.
            tableName = tableName.ToUpper();
            lookupType = lookupType.ToUpper();
            DynamicModel table = tables.GetValue<DynamicModel>(tableName);
            // The getter searches the lookup on every read. It returns the first LookupValue whose
            // Value matches the row's column and skips entries of other types. It gives null when
            // nothing matches or the lookup is missing.
            table.Property(propertyName, typeof(LookupValue),
                () => Lookup(lookups, lookupType).FirstOrDefault(l => (l as LookupValue)?.Value.Compare(rows[tableName][lookupForProperty]) == true),
                s =>
                {
                    // Clearing the combo writes null to the column. Raising both the combo
                    // property and the column keeps controls bound to either one current. A change
                    // made straight to the column does not raise the combo property; Refresh does.
                    rows[tableName][lookupForProperty] = s != null ? (s as LookupValue).Value : null;
                    table.RaisePropertyChangedEvent(propertyName);
                    table.RaisePropertyChangedEvent(lookupForProperty);
                });
        }

        /// <summary>
        /// Fills the working fields that mirror stored values: the EMS city fields from the
        /// addresses, and whether each county can be chosen (only for addresses in the United
        /// States or without a country).
        /// </summary>
        public static void SetTableColumnValues(Dictionary<string, TableRow> tables, Dictionary<string, ObservableCollection<object>> lookups)
        {
            // Expects PR_MAIN, PR_ADDRESSREF and PR_ADDRESSREC, with the working columns that
            // AddExtraProperty adds.
            TableRow main = tables[TableStringDeclarations.PR_MAIN];
            TableRow addressRef = tables[TableStringDeclarations.PR_ADDRESSREF];
            TableRow addressRec = tables[TableStringDeclarations.PR_ADDRESSREC];
            // Each EMS city field starts as a copy of the stored CITY.
            addressRef[ColumnStringDeclarations.REF_CITYEMS] = addressRef[ColumnStringDeclarations.CITY];
            addressRec[ColumnStringDeclarations.REC_CITYEMS] = addressRec[ColumnStringDeclarations.CITY];
            // Example: an empty COUNTRY enables the county, and so does a match with UnitedStates;
            // a COUNTRY that Compare does not match to UnitedStates disables it.
            main[ColumnStringDeclarations.ISREFCOUNTYENABLE] = IsCountyCountry(addressRef);
            main[ColumnStringDeclarations.ISRECCOUNTYENABLE] = IsCountyCountry(addressRec);
        }

        #endregion

        #region Section set-up

        /// <summary>
        /// Adds the working fields the section's bindings use to the rows, before the rows are
        /// published on Tables: the EMS city and name fields, the other-location id, the census
        /// tract, the enable and visibility flags, and whether minor civil division codes are asked
        /// for (when the service has codes for them).
        /// </summary>
        public void AddExtraProperty(Dictionary<string, TableRow> tables, Dictionary<string, ObservableCollection<object>> lookups,
            IChartService chartService, DataTable allEms, DataTable allTbPrCity)
        {
            // The dictionaries are kept by reference, so later calls that read these fields work
            // on the same rows and lists the caller holds.
            this.tables = tables;
            this.lookups = lookups;
            TableRow main = tables[TableStringDeclarations.PR_MAIN];
            // These are working flags on PR_MAIN with their starting values: counties, the
            // receiving hospital and the name drop-downs are enabled, and the mode is hidden.
            main.Add(ColumnStringDeclarations.ISREFCOUNTYENABLE, true);
            main.Add(ColumnStringDeclarations.ISRECCOUNTYENABLE, true);
            main.Add(ColumnStringDeclarations.ISHOSPITALRECENABLE, true);
            main.Add(ColumnStringDeclarations.ISMODEVISIBLE, false);
            main.Add(ColumnStringDeclarations.ISHOSPITALREFNAMEDROPDOWNVISIBLE, true);
            main.Add(ColumnStringDeclarations.ISHOSPITALRECNAMEDROPDOWNVISIBLE, true);
            main.Add(ColumnStringDeclarations.ISEMSREFNAMEDROPDOWNVISIBLE, true);
            main.Add(ColumnStringDeclarations.ISEMSRECNAMEDROPDOWNVISIBLE, true);
            // Agency names are resolved once here from allEms by REF_ID and REC_ID; no id or no
            // match gives an empty string.
            main.Add(ColumnStringDeclarations.REF_IDEMSNAME, EmsName(allEms, main[ColumnStringDeclarations.REF_ID]));
            main.Add(ColumnStringDeclarations.REC_IDEMSNAME, EmsName(allEms, main[ColumnStringDeclarations.REC_ID]));
            foreach (string address in new[] { TableStringDeclarations.PR_ADDRESSREF, TableStringDeclarations.PR_ADDRESSREC })
            {
                TableRow row = tables[address];
                // The casts give null a type so the compiler can choose an Add overload.
                row.Add(ColumnStringDeclarations.COMMON_ID, (object)null);
                // CENSUS_TRACT is added only when the row lacks it, so a loaded value is kept.
                if (!row.HasColumn(ColumnStringDeclarations.CENSUS_TRACT))
                {
                    row.Add(ColumnStringDeclarations.CENSUS_TRACT, (string)null);
                }
            }
            // Only the referring side gets an EMS state field; both sides get an EMS city field.
            tables[TableStringDeclarations.PR_ADDRESSREF].Add(ColumnStringDeclarations.REF_CITYEMS, (string)null);
            tables[TableStringDeclarations.PR_ADDRESSREF].Add(ColumnStringDeclarations.REF_STATEEMS, (string)null);
            tables[TableStringDeclarations.PR_ADDRESSREC].Add(ColumnStringDeclarations.REC_CITYEMS, (string)null);
            // ISMCDVISIBLE is true when TB_COMMAND_MDS, read with no filter values, returns at
            // least one row.
            tables[TableStringDeclarations.PR_REFREC].Add(ColumnStringDeclarations.ISMCDVISIBLE,
                chartService.GetDataTable(TableStringDeclarations.TB_COMMAND_MDS, new Dictionary<string, object>()).Rows.Count > 0);

        }

        #endregion

        #region City, county, state and postal code

        /// <summary>
        /// Selects the referring city in the city pick list; true when the stored city is in the
        /// list.
        /// </summary>
        public bool SetRefCityComboSelectedItemIfExist(IEnumerable<object> cities)
        {
            // Example: a stored CITY of " Oak Hill " matches an entry whose Value is "oak hill",
            // because the name is trimmed and compared ignoring case. An empty CITY or a null list
            // clears the selection and returns false.
            RefOtherCityComboValue = FindCity(cities, tables[TableStringDeclarations.PR_ADDRESSREF][ColumnStringDeclarations.CITY]);
            return RefOtherCityComboValue != null;
        }

        /// <summary>
        /// Selects the receiving city in the city pick list; true when the stored city is in the
        /// list.
        /// </summary>
        public bool SetRecCityComboSelectedItemIfExist(IEnumerable<object> cities)
        {
            RecOtherCityComboValue = FindCity(cities, tables[TableStringDeclarations.PR_ADDRESSREC][ColumnStringDeclarations.CITY]);
            return RecOtherCityComboValue != null;
        }

        public void SetStateCountyZipCityBasedOnZipPopupSelectionRefOther(string lookupName, LookupValue place,
            Dictionary<string, TableRow> tables, Dictionary<string, ObservableCollection<object>> lookups, DataTable tbFips, DataTable allCounty)
        {
            // The referring postal code is read from PR_MAIN (REF_ZIP), the receiving one from the
            // address row (ZIP). When no FIPS place matches, nothing is changed.
            DataRow row = FipsRowForPlace(tbFips, place, tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.REF_ZIP]);
            if (row != null)
            {
                SetCityCountyStatefromRefOtherZipBasedOnfipRow(row, lookups, tables, tbFips, allCounty);
            }
        }

        public void SetStateCountyZipCityBasedOnZipPopupSelectionRecOther(string lookupName, LookupValue place,
            Dictionary<string, TableRow> tables, Dictionary<string, ObservableCollection<object>> lookups, DataTable tbFips, DataTable allCounty)
        {
            DataRow row = FipsRowForPlace(tbFips, place, tables[TableStringDeclarations.PR_ADDRESSREC][ColumnStringDeclarations.ZIP]);
            if (row != null)
            {
                SetCityCountyStatefromRecZipBasedOnfipRow(row, lookups, tables, tbFips, allCounty);
            }
        }

        public void SetStateCountyZipCityBasedOnCityPopupSelectionRefOther(LookupValue city, Dictionary<string, TableRow> tables,
            Dictionary<string, ObservableCollection<object>> lookups, DataTable allTbPrCity, DataTable tbFips, DataTable allCounty)
        {
            // A null popup entry gives a null city, and FillFromCity then returns without changing
            // anything.
            FillFromCity(true, TableStringDeclarations.PR_ADDRESSREF, city?.Value, tables, lookups, allTbPrCity, tbFips, allCounty);
        }

        public void SetStateCountyZipCityBasedOnCityPopupSelectionRecOther(LookupValue city, Dictionary<string, TableRow> tables,
            Dictionary<string, ObservableCollection<object>> lookups, DataTable allTbPrCity, DataTable tbFips, DataTable allCounty)
        {
            FillFromCity(false, TableStringDeclarations.PR_ADDRESSREC, city?.Value, tables, lookups, allTbPrCity, tbFips, allCounty);
        }

        /// <summary>
        /// Completes the referring other-location address from one FIPS place.
        /// </summary>
        public void SetCityCountyStatefromRefOtherZipBasedOnfipRow(DataRow fipsRow, Dictionary<string, ObservableCollection<object>> lookups,
            Dictionary<string, TableRow> tables, DataTable tbFips, DataTable allCounty)
        {
            // After the fill, the city combo is re-selected from CITYWITHCOUNTY; if the new city
            // is not in that list, the combo is cleared.
            FillAddress(true, TableStringDeclarations.PR_ADDRESSREF, fipsRow, tables, lookups, allCounty);
            SetRefCityComboSelectedItemIfExist(Lookup(lookups, LookupStringDeclarations.CITYWITHCOUNTY));
        }

        /// <summary>
        /// Completes the receiving other-location address from one FIPS place.
        /// </summary>
        public void SetCityCountyStatefromRecZipBasedOnfipRow(DataRow fipsRow, Dictionary<string, ObservableCollection<object>> lookups,
            Dictionary<string, TableRow> tables, DataTable tbFips, DataTable allCounty)
        {
            FillAddress(false, TableStringDeclarations.PR_ADDRESSREC, fipsRow, tables, lookups, allCounty);
            // Same re-selection for the receiving side, using CITYWITHCOUNTYOTHERREC.
            SetRecCityComboSelectedItemIfExist(Lookup(lookups, LookupStringDeclarations.CITYWITHCOUNTYOTHERREC));
        }

        public void SetStateCountyZipBasedOnCityRefOther(string cityCollectionLookup, LookupValue cityZipPopupValue, bool isRaisedFromCity,
            Dictionary<string, TableRow> tables, Dictionary<string, ObservableCollection<object>> lookups, DataTable tbFips, DataTable allCounty)
        {
            // When raised from the city field, the combo selection wins over the stored CITY;
            // otherwise city is null and only the popup entry counts. In both cases
            // FillFromFipsCity uses the popup entry first when it is not null.
            object city = isRaisedFromCity ? (RefOtherCityComboValue?.Value ?? tables[TableStringDeclarations.PR_ADDRESSREF][ColumnStringDeclarations.CITY]) : null;
            FillFromFipsCity(true, TableStringDeclarations.PR_ADDRESSREF, city, cityZipPopupValue, tables, lookups, tbFips, allCounty);
        }

        public void SetStateCountyZipBasedOnCityRefEMS(string cityCollectionLookup, LookupValue cityZipPopupValue, bool isRaisedFromCity,
            Dictionary<string, TableRow> tables, Dictionary<string, ObservableCollection<object>> lookups, DataTable tbFips, DataTable allCounty)
        {
            object city = isRaisedFromCity ? (ReferringEmsCityValue?.Value ?? tables[TableStringDeclarations.PR_ADDRESSREF][ColumnStringDeclarations.REF_CITYEMS]) : null;
            FillFromFipsCity(true, TableStringDeclarations.PR_ADDRESSREF, city, cityZipPopupValue, tables, lookups, tbFips, allCounty);
            // The EMS city is then set from CITY so the two fields agree. This runs even when no
            // place was found, and then it takes the unchanged CITY.
            tables[TableStringDeclarations.PR_ADDRESSREF][ColumnStringDeclarations.REF_CITYEMS] = tables[TableStringDeclarations.PR_ADDRESSREF][ColumnStringDeclarations.CITY];
        }

        public void SetStateCountyZipBasedOnCityRecEMS(string cityCollectionLookup, LookupValue cityZipPopupValue, bool isRaisedFromCity,
            Dictionary<string, TableRow> tables, Dictionary<string, ObservableCollection<object>> lookups, DataTable tbFips, DataTable allCounty)
        {
            object city = isRaisedFromCity ? (ReceivingEmsCityValue?.Value ?? tables[TableStringDeclarations.PR_ADDRESSREC][ColumnStringDeclarations.REC_CITYEMS]) : null;
            FillFromFipsCity(false, TableStringDeclarations.PR_ADDRESSREC, city, cityZipPopupValue, tables, lookups, tbFips, allCounty);
            // Same mirroring as on the referring EMS side, here into REC_CITYEMS.
            tables[TableStringDeclarations.PR_ADDRESSREC][ColumnStringDeclarations.REC_CITYEMS] = tables[TableStringDeclarations.PR_ADDRESSREC][ColumnStringDeclarations.CITY];
        }

        public void SetStateCountyZipBasedOnCityInRec(string cityZipLookupName, LookupValue cityZipPopupValue, bool isRaisedFromCity,
            Dictionary<string, TableRow> tables, Dictionary<string, ObservableCollection<object>> lookups, DataTable tbFips, DataTable allCounty)
        {
            object city = isRaisedFromCity ? (RecOtherCityComboValue?.Value ?? tables[TableStringDeclarations.PR_ADDRESSREC][ColumnStringDeclarations.CITY]) : null;
            FillFromFipsCity(false, TableStringDeclarations.PR_ADDRESSREC, city, cityZipPopupValue, tables, lookups, tbFips, allCounty);
        }

        /// <summary>
        /// Refills the named county lookup in place with the counties of the state.
        /// </summary>
        public void FillCountyLookupFromState(object state, string lookupValue, string tableName, Dictionary<string, TableRow> tables,
            Dictionary<string, ObservableCollection<object>> lookups, DataTable tbFips, DataTable allCounty)
        {
            // The collection is cleared and reused rather than replaced, so controls already bound
            // to it see the new counties; a missing or null entry is created first.
            ObservableCollection<object> counties;
            if (!lookups.TryGetValue(lookupValue, out counties) || counties == null)
            {
                lookups[lookupValue] = counties = new ObservableCollection<object>();
            }
            counties.Clear();
            // With no county table or an empty state, the list stays empty.
            if (allCounty == null || string.IsNullOrEmpty(state.ToSafeString()))
            {
                return;
            }
            // Keeps the counties whose STATE equals the state, ignoring case, and sorts them by
            // NAME. Each entry shows NAME, holds ID as Value and keeps STATE as FilterValue.
            allCounty.Rows.Cast<DataRow>()
                .Where(r => r[ColumnStringDeclarations.STATE].ToSafeString().Equals(state.ToSafeString(), StringComparison.OrdinalIgnoreCase))
                .OrderBy(r => r[ColumnStringDeclarations.NAME].ToSafeString())
                .ForEach(r => counties.Add(new LookupValue { Display = r[ColumnStringDeclarations.NAME].ToSafeString(), Value = r[ColumnStringDeclarations.ID], FilterValue = r[ColumnStringDeclarations.STATE] }));
        }

        /// <summary>
        /// True when none of the FIPS places of the postal code lies in the given state, county
        /// and city, so the address no longer fits the postal code.
        /// </summary>
        public bool IsNeedToChangeCityStateCounty(string zipCode, string state, string county, string city, DataTable tbFips, DataTable allCounty)
        {
            // Places are matched on state abbreviation and on name, ignoring case, and on county
            // by resolving the place's COUNTY to a county ID in that state. An empty postal code
            // or a missing FIPS table yields no places, so the result is true.
            return !FipsRowsByZip(tbFips, zipCode).Any(r =>
                r[ColumnStringDeclarations.STATE_ABBR].ToSafeString().Equals(state, StringComparison.OrdinalIgnoreCase)
                && r[ColumnStringDeclarations.NAME].ToSafeString().Equals(city, StringComparison.OrdinalIgnoreCase)
                && (CountyRow(allCounty, r[ColumnStringDeclarations.COUNTY], state)?[ColumnStringDeclarations.ID]).Compare(county));
        }

        #endregion

        #region Hospital, GPS and resets

        /// <summary>
        /// Copies the hospital chosen in PR_MAIN's columnName (REF_ID or REC_ID) into the hospital
        /// row tableName and the side's county on PR_MAIN; gives the hospital's state and county.
        /// Returns the hospital, or null when none is chosen (the hospital row is then cleared).
        /// </summary>
        public DataRow UpdateHospitalDetailsSubMethod(string tableName, string columnName, Dictionary<string, TableRow> tables, DataTable allHospitals,
            Dictionary<string, ObservableCollection<object>> lookups, ref string stateUniqueId, ref string countyUniqueId)
        {
            object hospitalId = tables[TableStringDeclarations.PR_MAIN][columnName];
            // A null id never matches, even a null HOSP_ID; a missing hospital table also gives
            // null.
            DataRow hospital = allHospitals?.Rows.Cast<DataRow>().FirstOrDefault(r => r[ColumnStringDeclarations.HOSP_ID].Compare(hospitalId) && hospitalId != null);
            TableRow hospitalRow = tables[tableName];
            // Columns flagged by IsAddedColumn are skipped, and the names are copied to an array
            // before any write. Columns the hospital table lacks are set to null, as is every
            // column when no hospital is chosen.
            foreach (string column in hospitalRow.PropertyNames.Where(c => !hospitalRow.IsAddedColumn(c)).ToArray())
            {
                hospitalRow[column] = hospital != null && hospital.Table.Columns.Contains(column) ? hospital[column] : null;
            }
            // Both out values are empty strings when no hospital is found.
            stateUniqueId = hospital?[ColumnStringDeclarations.STATE].ToSafeString() ?? string.Empty;
            countyUniqueId = hospital?[ColumnStringDeclarations.COUNTY].ToSafeString() ?? string.Empty;
            // Only REF_ID, in any case, counts as referring; any other column name writes
            // REC_COUNTY.
            bool isRef = columnName.Equals(ColumnStringDeclarations.REF_ID, StringComparison.OrdinalIgnoreCase);
            tables[TableStringDeclarations.PR_MAIN][isRef ? ColumnStringDeclarations.REF_COUNTY : ColumnStringDeclarations.REC_COUNTY] = hospital?[ColumnStringDeclarations.COUNTY];
            return hospital;
        }

        /// <summary>
        /// Sets the hospital's GPS position (HREFGPSN/HREFGPSE or HRECGPSN/HRECGPSE) from the
        /// geocode row of its postal code (ZIP, LATITUDE, LONGITUDE); clears it when none is found.
        /// </summary>
        public void SetGPS(DataRow hospital, bool isRef, DataTable tbGeoCode)
        {
            // The first geocode row whose five-character ZIP equals the hospital's is used; a null
            // hospital or table means no match, and both GPS columns are then set to null. PR_MAIN
            // is read from the stored dictionary, so AddExtraProperty must have run.
            DataRow geo = hospital == null || tbGeoCode == null ? null
                : tbGeoCode.Rows.Cast<DataRow>().FirstOrDefault(r => r[ColumnStringDeclarations.ZIP].ToFiveCharZip() == hospital[ColumnStringDeclarations.ZIP].ToFiveCharZip());
            TableRow main = tables[TableStringDeclarations.PR_MAIN];
            main[isRef ? ColumnStringDeclarations.HREFGPSN : ColumnStringDeclarations.HRECGPSN] = geo?["LATITUDE"];
            main[isRef ? ColumnStringDeclarations.HREFGPSE : ColumnStringDeclarations.HRECGPSE] = geo?["LONGITUDE"];
        }

        /// <summary>
        /// Clears the receiving location (hospital, unit, county and address) when the receiving
        /// type changes; returns the tables it changed.
        /// </summary>
        public IEnumerable<string> ResetValuesReceivingSection(Dictionary<string, TableRow> tables)
        {
            // The receiving postal code sits on the address row, so ClearAddress clears it; the
            // referring reset clears REF_ZIP on PR_MAIN instead.
            Clear(tables[TableStringDeclarations.PR_MAIN], ColumnStringDeclarations.REC_ID, ColumnStringDeclarations.REC_UNIT, ColumnStringDeclarations.REC_COUNTY);
            ClearAddress(tables[TableStringDeclarations.PR_ADDRESSREC], ColumnStringDeclarations.REC_CITYEMS);
            // These selections are not row columns, so they are cleared separately to stop the old
            // place from showing.
            RecOtherCityComboValue = null;
            ReceivingEmsCityValue = null;
            CityZipReceivingLookupValue = null;
            // Callers can use the returned names to refresh only those tables.
            return new[] { TableStringDeclarations.PR_MAIN, TableStringDeclarations.PR_ADDRESSREC };
        }

        /// <summary>
        /// Clears the referring location (hospital or agency, county, postal code and address)
        /// when the referring type changes; returns the tables it changed.
        /// </summary>
        public IEnumerable<string> ResetValuesReferringSection(Dictionary<string, TableRow> tables)
        {
            Clear(tables[TableStringDeclarations.PR_MAIN], ColumnStringDeclarations.REF_ID, ColumnStringDeclarations.REF_COUNTY, ColumnStringDeclarations.REF_ZIP);
            ClearAddress(tables[TableStringDeclarations.PR_ADDRESSREF], ColumnStringDeclarations.REF_CITYEMS);
            RefOtherCityComboValue = null;
            ReferringEmsCityValue = null;
            CityZipRefLookupValue = null;
            return new[] { TableStringDeclarations.PR_MAIN, TableStringDeclarations.PR_ADDRESSREF };
        }

        /// <summary>
        /// Has the chart re-check the highlighted (required) fields after the referring or
        /// receiving type changed.
        /// </summary>
        public void ResetRefRecDataValidationOntypeSwitch(Dictionary<string, TableRow> tables, int type, string typeColumn)
        {
            // Without a chart model nothing happens; otherwise the check runs as if typeColumn on
            // PR_MAIN had just changed.
            ChartModel?.OnChangeHighlightProperty(tables[TableStringDeclarations.PR_MAIN], new PropertyChangedEventArgs(typeColumn), ChartModel.InvokedPropertyNames);
        }

        #endregion

        #region Private helpers

        private static IEnumerable<object> Lookup(Dictionary<string, ObservableCollection<object>> lookups, string name)
        {
            ObservableCollection<object> lookup;
            // A missing or null lookup yields a new empty collection that is not stored. Callers
            // can enumerate the result without null checks, but items added to it are lost.
            return lookups != null && lookups.TryGetValue(name, out lookup) && lookup != null ? lookup : new ObservableCollection<object>();
        }

        private static bool IsCountyCountry(TableRow address)
        {
            string country = address[ColumnStringDeclarations.COUNTRY].ToSafeString();
            return country.Length == 0 || country.Compare(UnitedStates);
        }

        private static string EmsName(DataTable allEms, object id)
        {
            return allEms?.Rows.Cast<DataRow>().FirstOrDefault(r => id != null && r[ColumnStringDeclarations.ID].Compare(id))?[ColumnStringDeclarations.NAME].ToSafeString() ?? string.Empty;
        }

        private static LookupValue FindCity(IEnumerable<object> cities, object city)
        {
            string name = city.ToSafeString().Trim();
            return name.Length == 0 || cities == null ? null
                : cities.OfType<LookupValue>().FirstOrDefault(c => c.Value.ToSafeString().Equals(name, StringComparison.OrdinalIgnoreCase));
        }

        private static IEnumerable<DataRow> FipsRowsByZip(DataTable tbFips, object zip)
        {
            string zipCode = zip.ToFiveCharZip();
            // Each call builds a lazy query, so the table is scanned again every time the result
            // is enumerated.
            return tbFips == null || zipCode.Length == 0 ? Enumerable.Empty<DataRow>()
                : tbFips.Rows.Cast<DataRow>().Where(r => r[ColumnStringDeclarations.ZIP_CODE].ToFiveCharZip() == zipCode);
        }

        /// <summary>
        /// The FIPS place a popup entry stands for: its name (the entry's Value) at the postal
        /// code, else at the postal code that closes the entry's text ("Name, ST 12345").
        /// </summary>
        private static DataRow FipsRowForPlace(DataTable tbFips, LookupValue place, object zip)
        {
            if (place == null)
            {
                return null;
            }
            // The place name comes from the entry's Value, not its Display.
            string name = place.Value.ToSafeString();
            Func<object, DataRow> atZip = z => FipsRowsByZip(tbFips, z).FirstOrDefault(r => r[ColumnStringDeclarations.NAME].ToSafeString().Equals(name, StringComparison.OrdinalIgnoreCase));
            // Example: for a Display of "Oak Hill, ST 12345", splitting on spaces leaves "12345"
            // as the second postal code to try; a Display without spaces is used whole.
            // FillFromFipsCity passes null as the first postal code.
            return atZip(zip) ?? atZip(place.Display.ToSafeString().Split(' ').LastOrDefault());
        }

        private static DataRow CountyRow(DataTable allCounty, object county, string state)
        {
            if (allCounty == null || string.IsNullOrEmpty(county.ToSafeString()))
            {
                return null;
            }
            // With an empty state, every county is a candidate. Example: county "Lake" with state
            // "OH" finds no row with that ID among the OH counties, then matches the one named
            // "Lake".
            var inState = allCounty.Rows.Cast<DataRow>().Where(r => string.IsNullOrEmpty(state) || r[ColumnStringDeclarations.STATE].ToSafeString().Equals(state, StringComparison.OrdinalIgnoreCase)).ToList();
            // The filtered list is built once because it is searched twice: by ID first, then by
            // NAME ignoring case.
            return inState.FirstOrDefault(r => r[ColumnStringDeclarations.ID].Compare(county))
                   ?? inState.FirstOrDefault(r => r[ColumnStringDeclarations.NAME].ToSafeString().Equals(county.ToSafeString(), StringComparison.OrdinalIgnoreCase));
        }

        private void FillFromFipsCity(bool isRef, string addressTable, object city, LookupValue cityZipPopupValue, Dictionary<string, TableRow> tables,
            Dictionary<string, ObservableCollection<object>> lookups, DataTable tbFips, DataTable allCounty)
        {
            DataRow row = null;
            // A popup entry takes precedence over the typed or selected city.
            if (cityZipPopupValue != null)
            {
                row = FipsRowForPlace(tbFips, cityZipPopupValue, null);
            }
            else if (tbFips != null && !string.IsNullOrEmpty(city.ToSafeString()))
            {
                string state = tables[addressTable][ColumnStringDeclarations.STATE].ToSafeString();
                var rows = tbFips.Rows.Cast<DataRow>().Where(r => r[ColumnStringDeclarations.NAME].ToSafeString().Equals(city.ToSafeString(), StringComparison.OrdinalIgnoreCase)).ToList();
                // Among places with the city's name, the one in the address's current state is
                // preferred, else the first anywhere; no match leaves the address unchanged.
                row = rows.FirstOrDefault(r => r[ColumnStringDeclarations.STATE_ABBR].ToSafeString().Equals(state, StringComparison.OrdinalIgnoreCase)) ?? rows.FirstOrDefault();
            }
            if (row != null)
            {
                FillAddress(isRef, addressTable, row, tables, lookups, allCounty);
            }
        }

        private void FillFromCity(bool isRef, string addressTable, object city, Dictionary<string, TableRow> tables,
            Dictionary<string, ObservableCollection<object>> lookups, DataTable allTbPrCity, DataTable tbFips, DataTable allCounty)
        {
            if (string.IsNullOrEmpty(city.ToSafeString()))
            {
                return;
            }
            string state = tables[addressTable][ColumnStringDeclarations.STATE].ToSafeString();
            var cityRows = allTbPrCity?.Rows.Cast<DataRow>().Where(r => r[ColumnStringDeclarations.CITY].ToSafeString().Equals(city.ToSafeString(), StringComparison.OrdinalIgnoreCase)).ToList() ?? new List<DataRow>();
            // Same preference as for FIPS places: the city row in the address's current state,
            // else the first row with that name.
            DataRow cityRow = cityRows.FirstOrDefault(r => r[ColumnStringDeclarations.STATE].ToSafeString().Equals(state, StringComparison.OrdinalIgnoreCase)) ?? cityRows.FirstOrDefault();
            // The city row's ZIPCODE is used to find the FIPS place of the same name, which also
            // supplies a county.
            DataRow fipsRow = cityRow == null ? null
                : FipsRowsByZip(tbFips, cityRow["ZIPCODE"]).FirstOrDefault(r => r[ColumnStringDeclarations.NAME].ToSafeString().Equals(city.ToSafeString(), StringComparison.OrdinalIgnoreCase));
            if (fipsRow != null)
            {
                FillAddress(isRef, addressTable, fipsRow, tables, lookups, allCounty);
            }
            else if (cityRow != null)
            {
                // Without a FIPS place, the city row alone fills the address with a null county,
                // which clears any county set before.
                SetAddress(isRef, addressTable, tables, lookups, allCounty, city.ToSafeString(), cityRow[ColumnStringDeclarations.STATE].ToSafeString(), null, cityRow["ZIPCODE"].ToFiveCharZip());
            }
        }

        private void FillAddress(bool isRef, string addressTable, DataRow fipsRow, Dictionary<string, TableRow> tables,
            Dictionary<string, ObservableCollection<object>> lookups, DataTable allCounty)
        {
            // The FIPS COUNTY value is resolved to a county ID within the place's state; when none
            // matches, the county is written as null.
            string state = fipsRow[ColumnStringDeclarations.STATE_ABBR].ToSafeString();
            DataRow county = CountyRow(allCounty, fipsRow[ColumnStringDeclarations.COUNTY], state);
            SetAddress(isRef, addressTable, tables, lookups, allCounty, fipsRow[ColumnStringDeclarations.NAME].ToSafeString(), state,
                county?[ColumnStringDeclarations.ID], fipsRow[ColumnStringDeclarations.ZIP_CODE].ToFiveCharZip());
        }

        /// <summary>
        /// Writes city, state, county and postal code of one side, refills that side's county
        /// list for the state, and refreshes the bound fields.
        /// </summary>
        private void SetAddress(bool isRef, string addressTable, Dictionary<string, TableRow> tables, Dictionary<string, ObservableCollection<object>> lookups,
            DataTable allCounty, string city, string state, object county, string zip)
        {
            TableRow address = tables[addressTable];
            TableRow main = tables[TableStringDeclarations.PR_MAIN];
            // The county list is refilled before the county is written, so it already holds the
            // new county when Refresh raises the changes.
            FillCountyLookupFromState(state, isRef ? LookupStringDeclarations.COUNTYWITHSTATE : LookupStringDeclarations.COUNTYWITHSTATEOTHERREC, addressTable, tables, lookups, null, allCounty);
            address[ColumnStringDeclarations.CITY] = city;
            address[ColumnStringDeclarations.STATE] = state;
            address[ColumnStringDeclarations.COUNTY] = county;
            main[isRef ? ColumnStringDeclarations.REF_COUNTY : ColumnStringDeclarations.REC_COUNTY] = county;
            // The referring postal code is kept on PR_MAIN and the receiving one on the address
            // row.
            if (isRef)
            {
                main[ColumnStringDeclarations.REF_ZIP] = zip;
            }
            else
            {
                address[ColumnStringDeclarations.ZIP] = zip;
            }
            // Both tables are refreshed because the county is written to each.
            Refresh(addressTable);
            Refresh(TableStringDeclarations.PR_MAIN);
        }

        private void Refresh(string tableName)
        {
            // Tables not yet published are skipped. For published ones, every property is raised,
            // including the combo properties, so bindings re-read values derived from the columns.
            if (Tables.PropertyExists(tableName))
            {
                DynamicModel table = Tables.GetValue<DynamicModel>(tableName);
                table.Properties.ToList().ForEach(p => table.RaisePropertyChangedEvent(p.Name));
            }
        }

        private static void Clear(TableRow row, params string[] columns)
        {
            columns.ForEach(c => row[c] = null);
        }

        private static void ClearAddress(TableRow address, string emsCityColumn)
        {
            Clear(address, ColumnStringDeclarations.NAME, ColumnStringDeclarations.ADDR1, ColumnStringDeclarations.ADDR2, ColumnStringDeclarations.CITY,
                ColumnStringDeclarations.STATE, ColumnStringDeclarations.COUNTY, ColumnStringDeclarations.ZIP, ColumnStringDeclarations.APT_SUITE_ROOM,
                ColumnStringDeclarations.CENSUS_TRACT, emsCityColumn);
            // The picked location is cleared silently: its change runs the page's pick handler.
            address.IsStopRaiseChange = true;
            address[ColumnStringDeclarations.COMMON_ID] = null;
            // Notifications are turned back on at once, so later edits to the row raise changes as
            // usual.
            address.IsStopRaiseChange = false;
        }

        #endregion
    }
}
