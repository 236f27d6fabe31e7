/*
 * Turns dispatch data into chart records, by reading dispatch rows into DispatchCallDetails
 * objects and by saving patient, chart, address, facility and hospital rows through
 * DataContext.Current. Settings, state lookups, audit writes and the PR_MAIN dispatch check are
 * passed straight to the injected IDispatchGateway, while table reads and writes are built inline
 * with the Query builder. GetDispatchCallDetails relies on the private column helpers and
 * ValidateDateTime to make missing columns and unparsable dates come back as empty strings or null
 * instead of throwing. SaveChart must run in its set order, because each later insert takes its
 * key from the row saved before it.
 */
namespace pelsaZo.Application.Services
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Data;
    using System.Linq;
    using pelsaZo.Application.Services.Interfaces;
    using pelsaZo.Data.Gateways.Interfaces;
    using pelsaZo.Data.Repositories;
    using pelsaZo.Domain;

    /// <summary>
    /// Dispatch Service
    /// </summary>
    /// <seealso cref="pelsaZo.Application.Services.Interfaces.IDispatchService" />
    public class DispatchService : IDispatchService
    {
        /// <summary>
        /// The dispatch gateway
        /// </summary>
        private IDispatchGateway dispatchGateway;
        /// <summary>
        /// The incoming dt length
        /// </summary>
        private const int _inputDTLength = 19;
        /// <summary>
        /// Initializes a new instance of the <see cref="DispatchService" /> class.
        /// </summary>
        /// <param name="dispatchGateway">The dispatch gateway.</param>
        public DispatchService(IDispatchGateway dispatchGateway)
        {
            // Held for the life of the service; every gateway-backed member calls through this
            // field.
            this.dispatchGateway = dispatchGateway;
        }
        /// <summary>
        /// Gets all dispatch call details.
        /// </summary>
        /// <returns>Dispatch Calls</returns>
        public ObservableCollection<DispatchCallDetails> AllDispatchCallDetails
        {
            // Returns hard-coded sample calls, not data read from the gateway or the database.
            get
            {
                // Local values used only to fill the id fields of the sample calls below; they are
                // not looked up anywhere.
                int medtrans = 1000, medical = 10, cardiac = 100, received = 1, reference = 2, er = 11, facility = 22, onPhone = 111, onPhone1 = 222, chestPain = 3, fracture = 12;
                // Takes the thread's current culture, so the time strings below follow the
                // machine's settings.
                System.Globalization.CultureInfo enUsCulture = System.Globalization.CultureInfo.CurrentCulture;

                // A new collection of three calls is built on every get, with all timestamps taken
                // from DateTime.Now at that moment. The second call uses "H:mm:ss", so an hour
                // before ten shows one digit, as in "9:05:00", while the others show "09:05:00".
                return new ObservableCollection<DispatchCallDetails>
                {
                    new DispatchCallDetails { DispatchId = "46787", DispatchTime = DateTime.Now.ToString("HH:mm:ss", enUsCulture), Location = "356 La Fontana blvd FlagsStaff AZ", Complaint="Cardiac Arrest", UnitDetail=new Unit{UnitId=0,UnitName="Unit B"}, Status="Enroute", ResponseCodeId= medtrans,
                        CategoryId= medical,Received= DateTime.Now, Dispatched= DateTime.Now, Enroute= DateTime.Now,  AtReceiving= DateTime.Now, AtReferring= DateTime.Now, Available= DateTime.Now,
                        BaseDetail = new Base{BaseId=1,BaseName="Base"}, Canceled= DateTime.Now, Comments="Comments", LeaveReferring= DateTime.Now, OutcomeId= cardiac,
                        PatientAddress= "356 La Fontana blvd FlagsStaff AZ", PatientCity="London", PatientFirstName="JOHN",
                        ReceivedId= received, ReferenceId= reference, ReceivedType= er, ReferenceType= facility, ReceivedMode= onPhone, ReferenceMode= onPhone1},
                    new DispatchCallDetails { DispatchId = "50098", DispatchTime = DateTime.Now.ToString("H:mm:ss", enUsCulture), Location = "10834 Main St Flagstaff AZ", Complaint="Respiratory Emergency", UnitDetail=new Unit{UnitId=0,UnitName="Unit B"}, Status=string.Empty, ResponseCodeId= reference,
                        CategoryId= er, Received= DateTime.Now, Dispatched= DateTime.Now, Enroute= DateTime.Now},
                    new DispatchCallDetails { DispatchId = "51043", DispatchTime = DateTime.Now.ToString("HH:mm:ss", enUsCulture), Location = "HWY 17 Cottonwood AZ", Complaint="Car Accident", UnitDetail=new Unit{UnitId=0,UnitName="Unit B"}, Status=string.Empty, ResponseCodeId= chestPain,
                        CategoryId= fracture, Received= DateTime.Now, Dispatched= DateTime.Now, Enroute= DateTime.Now}
                };
            }
        }
        /// <summary>
        /// Determines whether [is dispatch cad enabled].
        /// </summary>        
        public bool IsCADEnabled()
        {
            // Passes straight to the gateway; the service adds no caching or default.
            return this.dispatchGateway.IsCADEnabled();
        }
        /// <summary>
        /// Determines whether [is default unit filter enabled].
        /// </summary>
        public bool IsDefaultUnitFilterEnabled()
        {
            // Passes straight to the gateway with no local logic.
            return this.dispatchGateway.IsDefaultUnitFilterEnabled();
        }
        /// <summary>
        /// Determines whether [is default base filter enabled].
        /// </summary>
        public bool IsDefaultBaseFilterEnabled()
        {
            // Passes straight to the gateway with no local logic.
            return this.dispatchGateway.IsDefaultBaseFilterEnabled();
        }
        /// <summary>
        /// Gets the pr main details.
        /// </summary>
        /// <value>
        /// The pr main details.
        /// </value>
        public TableRow PRMainDetails
        {
            // Nothing is read from PR_MAIN; each get gives a fresh blank row with the table's
            // columns, ready to be filled and saved.
            get
            {
                // A new row object on every get, so values set on one result are not seen through
                // the next get.
                return DataContext.Current
                        .Query(TableStringDeclarations.PR_MAIN)
                        .SelectAllColumns()
                        .EmptyRow();
            }
        }
        /// <summary>
        /// Gets the table row.
        /// </summary>
        /// <param name="tableName">Name of the table.</param>
        /// <returns>Dispatch Service</returns>
        public TableRow GetTableRow(string tableName)
        {
            // Despite its name this never reads data: it returns a blank row with the named
            // table's columns, which SaveRecommendedFacilities uses as a template for each insert.
            return DataContext.Current
                        .Query(tableName)
                        .SelectAllColumns()
                        .EmptyRow();
        }
        /// <summary>
        /// Saves the recommended facility.
        /// </summary>
        /// <param name="prMain">The prmain column value.</param>
        /// <param name="recommendedFacilities">The dynamic recommend facilities.</param>
        public void SaveRecommendedFacilities(TableRow prMain, DataTable recommendedFacilities)
        {
            // Holds the hospital ids already inserted in this call, so each hospital is saved at
            // most once per chart even if the table repeats it.
            HashSet<int> hospitalIds = new HashSet<int>();
            // Each row is handled and inserted on its own, so a failure partway through leaves the
            // earlier inserts in place.
            foreach (DataRow row in recommendedFacilities.Rows)
            {
                // Rows with a null or empty hospital id are skipped without error.
                if (!string.IsNullOrEmpty(row["RECOMMENDED_HOSP_ID"].ToString()))
                {
                    // A repeated hospital id is skipped, and the rows after it are still saved.
                    if (hospitalIds.Contains(Convert.ToInt32(row["RECOMMENDED_HOSP_ID"].ToString())))
                    {
                        continue;
                    }
                    // A fresh blank row per facility, so values from an earlier insert never carry
                    // over.
                    TableRow prRecommendedFacility = this.GetTableRow("PR_RECOMMENDED_FACILITY");
                    // Links the facility to the chart, so prMain must already hold its PRID when
                    // this is called.
                    prRecommendedFacility[ColumnStringDeclarations.PRID] = prMain[ColumnStringDeclarations.PRID];
                    // Convert.ToInt32 throws a FormatException for text that is not a whole
                    // number, which stops the loop at that row.
                    prRecommendedFacility[ColumnStringDeclarations.HOSP_ID] = Convert.ToInt32(row["RECOMMENDED_HOSP_ID"].ToString());
                    DataContext.Current
                                .Query(TableStringDeclarations.PR_RECOMMENDED_FACILITY)
                                .Insert(prRecommendedFacility)
                                .AsNonQuery();
                    // The id is recorded only after its insert returns, so a row whose insert
                    // throws is not marked as saved.
                    hospitalIds.Add(Convert.ToInt32(row["RECOMMENDED_HOSP_ID"].ToString()));
                }
            }
        }
        /// <summary>
        /// Saves the chart.
        /// </summary>
        /// <param name="prMain"></param>
        /// <param name="prAddressRef"></param>
        /// <param name="prAddressRec"></param>
        /// <param name="ptMain"></param>
        /// <returns>True/False</returns>
        public bool SaveChart(TableRow prMain, TableRow prAddressRef, TableRow prAddressRec, TableRow ptMain)
        {
            // The patient row goes first, because the chart row below needs its PTID; PTID is the
            // column named to the insert.
            var ptMainRowsAffedcted = DataContext.Current
                    .Query(TableStringDeclarations.PT_MAIN)
                    .Insert(ptMain)
                    .AsNonQuery(ColumnStringDeclarations.PTID);

            // When the patient insert changes no rows, nothing else is written and the method
            // returns false.
            if (ptMainRowsAffedcted > 0)
            {
                // Copies the PTID that ptMain holds after the insert, tying the chart to the new
                // patient.
                prMain[ColumnStringDeclarations.PTID] = ptMain[ColumnStringDeclarations.PTID];

                // The chart insert names PRID, and its row count is not checked before the later
                // steps use prMain's PRID.
                DataContext.Current
                                .Query(TableStringDeclarations.PR_MAIN)
                                .Insert(prMain)
                                .AsNonQuery(ColumnStringDeclarations.PRID);
                // The chart's parent id is set to its own PRID, which is only known after the
                // insert, so a second write is needed to store it.
                prMain["PARENT_PRID"] = prMain[ColumnStringDeclarations.PRID];
                DataContext.Current
                                .Query(TableStringDeclarations.PR_MAIN)
                                .Update(prMain)
                                .AsNonQuery();

                // The referring address is saved only when its REFREC is 1; any other value leaves
                // it unsaved without error.
                if (prAddressRef[ColumnStringDeclarations.REFREC].GetDecimal() == 1)
                {
                    // Each address takes the chart's PRID, so these inserts must follow the chart
                    // insert.
                    prAddressRef[ColumnStringDeclarations.PRID] = prMain[ColumnStringDeclarations.PRID];

                    DataContext.Current
                         .Query(TableStringDeclarations.PR_ADDRESS)
                         .Insert(prAddressRef).
                         AsNonQuery();
                }
                // The receiving address is saved only when its REFREC is 2, checked apart from the
                // referring address, so either, both or neither may be saved.
                if (prAddressRec[ColumnStringDeclarations.REFREC].GetDecimal() == 2)
                {
                    prAddressRec[ColumnStringDeclarations.PRID] = prMain[ColumnStringDeclarations.PRID];

                    DataContext.Current
                         .Query(TableStringDeclarations.PR_ADDRESS)
                         .Insert(prAddressRec)
                         .AsNonQuery();
                }
                // True means the patient insert affected rows; the results of the chart, update
                // and address writes are not part of it.
                return true;
            }
            // Reached only when the patient insert affected zero rows.
            return false;
        }

        /// <summary>
        /// Saves the hospital.
        /// </summary>
        /// <param name="hospital">The hospital.</param>
        public void SaveHospital(TableRow hospital)
        {
            // The hospital is looked up by EVTEZA_ID using the row's HOSP_ID value and inserted
            // only if none exists, so saving again does nothing.
            var result = DataContext.Current
                    .Query(TableStringDeclarations.HOSPITAL)
                    .SelectAllColumns()
                    .Where(new { EVTEZA_ID = hospital[ColumnStringDeclarations.HOSP_ID] })
                    .AsRows()
                    .FirstOrDefault();

            // An existing match leaves the stored hospital as it is; the values passed in are not
            // applied to it.
            if (result == null)
            {
                DataContext.Current
                            .Query(TableStringDeclarations.HOSPITAL)
                            .Insert(hospital)
                            .AsNonQuery();
            }
        }
        /// <summary>
        /// Gets the import fields.
        /// </summary>
        /// <param name="dispId">The disp identifier.</param>
        /// <param name="serviceId">The service identifier.</param>
        /// <returns>List of Import Fields</returns>
        public HashSet<string> GetImportFields(string dispId, string serviceId)
        {
            // Any exception below is logged and turned into null, so callers cannot tell a failure
            // from a missing setup row.
            try
            {
                // Both ids are needed; a null or empty one returns null before any query runs.
                if (string.IsNullOrEmpty(dispId) || string.IsNullOrEmpty(serviceId))
                {
                    return null;
                }
                TableRow dispServicesRow = null;
                // Reads every DISP_SERVICES row with four columns and filters in memory, matching
                // each cell to the given strings with object Equals.
                dispServicesRow = DataContext.Current.Query("DISP_SERVICES")
                    .Select("IMPORT_FIELDS", "DISP_ID", "SERVICE_ID", "CAD_ID")
                    .AsRows().Where(r => r["DISP_ID"].Equals(dispId) && r["SERVICE_ID"].Equals(serviceId)).FirstOrDefault();

                // No row for this dispatch and service pair gives null, not an empty set.
                if (dispServicesRow == null)
                {
                    return null;
                }
                // A comma list such as "pt_fname, REF_ADDR ,pt_fname" splits into three parts; an
                // empty value gives one empty part.
                string[] fields = dispServicesRow["IMPORT_FIELDS"].ToString().Split(',');
                // A set is used so repeated names collapse; the example above yields PT_FNAME and
                // REF_ADDR.
                HashSet<string> importFields = new HashSet<string>();
                foreach (var fld in fields)
                {
                    // Upper-cased and trimmed, so later lookups must use upper-case names with no
                    // spaces.
                    importFields.Add(fld.ToUpper().Trim());
                }
                return importFields;
            }
            catch (Exception ex)
            {
                // Logged under the UI log type with the method name as the message.
                Common.Logger.LogManager.GetLogger(Common.Logger.LogType.UI).Error("GetImportFields", ex);
                return null;
            }
        }
        /// <summary>
        /// Gets the services.
        /// </summary>
        /// <value>
        /// The services.
        /// </value>
        public TableRow Services
        {
            // Gives the first SERVICES row, or a blank row with the table's columns when the table
            // has none, so callers never get null here.
            get
            {
                TableRow Services = null;
                // No filter or order is applied, so which row is first depends on the query's
                // natural order.
                Services = DataContext.Current.Query(TableStringDeclarations.SERVICES).SelectAllColumns().AsRows().FirstOrDefault();
                if (Services == null)
                {
                    // A blank row is returned rather than null so callers can read columns without
                    // a null check.
                    return DataContext.Current.Query(TableStringDeclarations.SERVICES).SelectAllColumns().EmptyRow();
                }
                return Services;
            }
        }
        /// <summary>
        /// Gets the dispatch details from pr main.
        /// </summary>
        /// <param name="dispatchId">The dispatch identifier.</param>
        /// <returns>Dispatch Calls Details</returns>
        public bool GetDispatchDetailsFromPRMain(string dispatchId)
        {
            // The true or false result comes wholly from the gateway.
            return this.dispatchGateway.GetDispatchDetailsFromPRMain(dispatchId);
        }
        /// <summary>
        /// Saves the audit CAD.
        /// </summary>
        /// <param name="description">The description.</param>
        public void SaveAuditCAD(string description)
        {
            // The description is written through the gateway with no local checks.
            this.dispatchGateway.SaveAuditCAD(description);
        }
        /// <summary>
        /// Gets an abbr of the state when state is passed as input parameter
        /// </summary>
        /// <param name="state"></param>
        /// <returns></returns>
        public string GetStateAbbr(string state)
        {
            // Null, empty or whitespace-only input returns null without a gateway call.
            if (!string.IsNullOrWhiteSpace(state))
            {
                // Whatever the gateway finds, including null, is returned as is.
                return this.dispatchGateway.FindStateAbbr(state);
            }
            return null;
        }
        /// <summary>
        /// Gets the dispatch call details.
        /// </summary>
        /// <param name="dr">The dr.</param>
        /// <param name="serviceId">The service identifier.</param>
        /// <returns>Dispatch Call Details</returns>
        public DispatchCallDetails GetDispatchCallDetails(DataRow dr, string serviceId)
        {
            // The row is read but never changed; every value is copied into a new
            // DispatchCallDetails.
            var CurrentCollections = dr;
            // A null row gives null instead of an empty details object.
            if (CurrentCollections == null)
                return null;
            this.GetColumnValue(CurrentCollections, "DISP_CENTER");
            // Left empty here, so no column is skipped by the overloads that take it; a column
            // counts only by whether the row's table has it.
            HashSet<string> ExcludedFields = new HashSet<string>();

            // Fields whose column is absent stay at empty string or null, so one row shape can
            // serve feeds with different column sets.
            DispatchCallDetails callDetails = new DispatchCallDetails();
            // DispatchId
            callDetails.DispatchId = this.GetColumnValue(CurrentCollections, "DISP_ID", ExcludedFields);

            // BASE_ID and BASE_NAME are read for the Base object and again for the flat BaseId and
            // BaseName, so both forms hold the same values.
            callDetails.BaseDetail = new Base
            {
                BaseId = this.GetColumnValue(CurrentCollections, "BASE_ID", ExcludedFields).GetDecimal(),
                BaseName = this.GetColumnValue(CurrentCollections, "BASE_NAME", ExcludedFields)
            };

            // Flat copy of the base values set just above.
            callDetails.BaseId = this.GetColumnValue(CurrentCollections, "BASE_ID", ExcludedFields).GetDecimal();
            callDetails.BaseName = this.GetColumnValue(CurrentCollections, "BASE_NAME", ExcludedFields);

            // As with the base, the unit id and name fill both the Unit object and the flat unit
            // fields.
            callDetails.UnitDetail = new Unit
            {
                UnitId = this.GetColumnValue(CurrentCollections, "UNIT_ID", ExcludedFields).GetDecimal(),
                UnitName = this.GetColumnValue(CurrentCollections, "UNIT_NAME", ExcludedFields)
            };
            // Flat copy of the unit name set just above.
            callDetails.UnitName = this.GetColumnValue(CurrentCollections, "UNIT_NAME", ExcludedFields);
            callDetails.UnitId = this.GetColumnValue(CurrentCollections, "UNIT_ID", ExcludedFields).GetDecimal();
            // Name and id columns are read separately; the id is not looked up from the name.
            callDetails.ResponseCodename = this.GetColumnValue(CurrentCollections, "RESPONSE_CODE_NAME", ExcludedFields);
            callDetails.ResponseCodeId = this.GetColumnValue(CurrentCollections, "RESPONSE_CODE_ID", ExcludedFields).GetDecimal();
            callDetails.CategoryName = this.GetColumnValue(CurrentCollections, "MEDICAL_CATEGORY_NAME", ExcludedFields);
            callDetails.CategoryId = this.GetColumnValue(CurrentCollections, "MEDICAL_CATEGORY_ID", ExcludedFields).GetDecimal();
            callDetails.OutcomeName = this.GetColumnValue(CurrentCollections, "OUTCOME_NAME", ExcludedFields);
            callDetails.OutcomeId = this.GetColumnValue(CurrentCollections, "OUTCOME_ID", ExcludedFields).GetDecimal();
            // date time
            callDetails.AtReceiving = this.ValidateDateTime(this.GetColumnValue(CurrentCollections, "DT_ATREC", ExcludedFields));
            callDetails.AtReferring = this.ValidateDateTime(this.GetColumnValue(CurrentCollections, "DT_ATREF", ExcludedFields));
            callDetails.Available = this.ValidateDateTime(this.GetColumnValue(CurrentCollections, "DT_AVAILABLE", ExcludedFields));
            callDetails.Canceled = this.ValidateDateTime(this.GetColumnValue(CurrentCollections, "DT_CANCELLED", ExcludedFields));
            callDetails.Dispatched = this.ValidateDateTime(this.GetColumnValue(CurrentCollections, "DT_DISPATCH", ExcludedFields));
            callDetails.Enroute = this.ValidateDateTime(this.GetColumnValue(CurrentCollections, "DT_ENROUTE", ExcludedFields));
            callDetails.LeaveReferring = this.ValidateDateTime(this.GetColumnValue(CurrentCollections, "DT_LVREF", ExcludedFields));
            callDetails.Received = this.ValidateDateTime(this.GetColumnValue(CurrentCollections, "DT_RECEIVED", ExcludedFields));
            // referring address
            callDetails.ReferringName = this.GetColumnValue(CurrentCollections, "REF_NAME", ExcludedFields);
            callDetails.ReferringAddress = this.GetColumnValue(CurrentCollections, "REF_ADDR", ExcludedFields);
            callDetails.ReferringCity = this.GetColumnValue(CurrentCollections, "REF_CITY", ExcludedFields);
            callDetails.ReferringCounty = this.GetColumnValue(CurrentCollections, "REF_COUNTY", ExcludedFields).GetDecimal();
            callDetails.ReferringCountry = this.GetColumnValue(CurrentCollections, "REF_COUNTRY", ExcludedFields).GetNullableDecimal();
            callDetails.ReferringState = this.GetColumnValue(CurrentCollections, "REF_STATE", ExcludedFields);
            // Builds "address, city, state"; absent columns leave blanks, so a row with none of
            // the three gives ", , ".
            callDetails.Location = this.GetColumnValue(CurrentCollections, "REF_ADDR", ExcludedFields) + ", " + this.GetColumnValue(CurrentCollections, "REF_CITY", ExcludedFields) + ", " + this.GetColumnValue(CurrentCollections, "REF_STATE", ExcludedFields);
            callDetails.ReferringZip = this.GetColumnValue(CurrentCollections, "REF_ZIP", ExcludedFields);
            callDetails.ReferringLatitude = this.GetColumnValue(CurrentCollections, "REF_LAT", ExcludedFields);
            callDetails.ReferringLongitude = this.GetColumnValue(CurrentCollections, "REF_LON", ExcludedFields);
            // Joins latitude and longitude with a slash, as in "35.2/-111.6"; with both columns
            // absent it gives "/".
            callDetails.ReferringLatitudeLongitude = this.GetColumnValue(CurrentCollections, "REF_LAT", ExcludedFields) + "/" + this.GetColumnValue(CurrentCollections, "REF_LON", ExcludedFields);
            // The referring type is kept as a nullable decimal while its id and mode use
            // GetDecimal.
            callDetails.ReferenceType = this.GetColumnValue(CurrentCollections, "REF_TYPE", ExcludedFields).GetNullableDecimal();
            callDetails.ReferenceId = this.GetColumnValue(CurrentCollections, "REF_ID", ExcludedFields).GetDecimal();
            callDetails.ReferenceMode = this.GetColumnValue(CurrentCollections, "REF_MODE", ExcludedFields).GetDecimal();
            // reciving address
            callDetails.ReceivedId = this.GetColumnValue(CurrentCollections, "REC_ID", ExcludedFields).GetDecimal();
            callDetails.ReceivingName = this.GetColumnValue(CurrentCollections, "REC_NAME", ExcludedFields);
            callDetails.ReceivingAddress = this.GetColumnValue(CurrentCollections, "REC_ADDR", ExcludedFields);
            callDetails.ReceivingCity = this.GetColumnValue(CurrentCollections, "REC_CITY", ExcludedFields);
            callDetails.ReceivingCountry = this.GetColumnValue(CurrentCollections, "REC_COUNTRY", ExcludedFields).GetNullableDecimal();
            callDetails.ReceivingState = this.GetColumnValue(CurrentCollections, "REC_STATE", ExcludedFields);
            callDetails.ReceivingZip = this.GetColumnValue(CurrentCollections, "REC_ZIP", ExcludedFields);
            callDetails.ReceivingLatitude = this.GetColumnValue(CurrentCollections, "REC_LAT", ExcludedFields);
            callDetails.ReceivingLongitude = this.GetColumnValue(CurrentCollections, "REC_LON", ExcludedFields);
            // Same slash-joined form as the referring pair above.
            callDetails.ReceivingLatitudeLongitude = this.GetColumnValue(CurrentCollections, "REC_LAT", ExcludedFields) + "/" + this.GetColumnValue(CurrentCollections, "REC_LON", ExcludedFields);
            callDetails.ReceivedMode = this.GetColumnValue(CurrentCollections, "REC_MODE", ExcludedFields).GetDecimal();
            //Referring GRID
            callDetails.ReferringGrid = this.GetColumnValue(CurrentCollections, "REF_GRID", ExcludedFields);
            // The receiving type is nullable, like the referring type.
            callDetails.ReceivedType = this.GetColumnValue(CurrentCollections, "REC_TYPE", ExcludedFields).GetNullableDecimal();
            // Patient fields keep the raw cell object, not a string, so a null cell stays as the
            // database value instead of text.
            callDetails.PatientFirstName = this.GetColumnValueAsObject(CurrentCollections, "PT_FNAME", ExcludedFields);
            callDetails.PatientLastName = this.GetColumnValueAsObject(CurrentCollections, "PT_LNAME", ExcludedFields);
            callDetails.PatientAddress = this.GetColumnValueAsObject(CurrentCollections, "PT_ADDR", ExcludedFields);
            callDetails.PatientCity = this.GetColumnValueAsObject(CurrentCollections, "PT_CITY", ExcludedFields);
            callDetails.PatientState = this.GetColumnValueAsObject(CurrentCollections, "PT_STATE", ExcludedFields);
            callDetails.PatientZip = this.GetColumnValueAsObject(CurrentCollections, "PT_ZIP", ExcludedFields);
            callDetails.PatientAge = this.GetColumnValueAsObject(CurrentCollections, "PT_AGE", ExcludedFields);
            // Lower-cased so "Years" and "YEARS" both become "years".
            callDetails.PatientAgeType = this.GetColumnValue(CurrentCollections, "PT_AGE_TYPE", ExcludedFields).ToLower();
            // Joins age and lower-cased type with a space, as in "45 Years" becoming "45 years";
            // with both columns absent it gives " ".
            callDetails.PatientAgeWithType = this.GetColumnValue(CurrentCollections, "PT_AGE", ExcludedFields) + " " + this.GetColumnValue(CurrentCollections, "PT_AGE_TYPE", ExcludedFields).ToLower();
            // Parsed from the column text through ValidateDateTime, so an unparsable date of birth
            // becomes null.
            callDetails.PatientDob = this.ValidateDateTime(this.GetColumnValue(CurrentCollections, "PT_DOB", ExcludedFields));
            callDetails.PatientSSN = this.GetColumnValue(CurrentCollections, "PT_SSN", ExcludedFields);
            callDetails.Comments = this.GetColumnValue(CurrentCollections, "COMMENTS", ExcludedFields);
            // The custom and extra date columns are handled like the times above, each ending as a
            // DateTime or null.
            callDetails.DtCustom1 = this.ValidateDateTime(this.GetColumnValue(CurrentCollections, "DT_CUSTOM1", ExcludedFields));
            callDetails.DtCustom2 = this.ValidateDateTime(this.GetColumnValue(CurrentCollections, "DT_CUSTOM2", ExcludedFields));
            callDetails.DtCustom3 = this.ValidateDateTime(this.GetColumnValue(CurrentCollections, "DT_CUSTOM3", ExcludedFields));
            callDetails.DtCustom4 = this.ValidateDateTime(this.GetColumnValue(CurrentCollections, "DT_CUSTOM4", ExcludedFields));
            callDetails.DtFirstResp = this.ValidateDateTime(this.GetColumnValue(CurrentCollections, "DT_FIRSTRESP", ExcludedFields));
            callDetails.DtInjury = this.ValidateDateTime(this.GetColumnValue(CurrentCollections, "DT_INJURY", ExcludedFields));
            callDetails.DtInquarters = this.ValidateDateTime(this.GetColumnValue(CurrentCollections, "DT_INQUARTERS", ExcludedFields));
            callDetails.DtLvbed = this.ValidateDateTime(this.GetColumnValue(CurrentCollections, "DT_LVBED", ExcludedFields));
            callDetails.DtNotified = this.ValidateDateTime(this.GetColumnValue(CurrentCollections, "DT_NOTIFIED", ExcludedFields));
            callDetails.DtStandby = this.ValidateDateTime(this.GetColumnValue(CurrentCollections, "DT_STANDBY", ExcludedFields));
            callDetails.DtTxCare = this.ValidateDateTime(this.GetColumnValue(CurrentCollections, "DT_TXCARE", ExcludedFields));
            // EmdCard is filled from the EMD_CODE column.
            callDetails.EmdCard = this.GetColumnValue(CurrentCollections, "EMD_CODE", ExcludedFields);
            callDetails.Ifr = this.GetColumnValue(CurrentCollections, "IFR", ExcludedFields).GetDecimal();
            callDetails.Gps_lat = this.GetColumnValue(CurrentCollections, "GPS_LAT", ExcludedFields).GetNullableDecimal();
            callDetails.Gps_lon = this.GetColumnValue(CurrentCollections, "GPS_LON", ExcludedFields).GetNullableDecimal();
            callDetails.Lpm = this.GetColumnValue(CurrentCollections, "LPM", ExcludedFields).GetNullableDecimal();
            // The Lpm_ fields are filled from the MILES_ and TOT_MILES columns, so their names
            // differ from the source columns.
            callDetails.Lpm_atrec = this.GetColumnValue(CurrentCollections, "MILES_REC", ExcludedFields).GetNullableDecimal();
            callDetails.Lpm_atref = this.GetColumnValue(CurrentCollections, "MILES_REF", ExcludedFields).GetNullableDecimal();
            callDetails.Lpm_end = this.GetColumnValue(CurrentCollections, "MILES_END", ExcludedFields).GetNullableDecimal();
            callDetails.Lpm_start = this.GetColumnValue(CurrentCollections, "MILES_START", ExcludedFields).GetNullableDecimal();
            callDetails.Lpm_tot = this.GetColumnValue(CurrentCollections, "TOT_MILES", ExcludedFields).GetNullableDecimal();
            // REQUESTOR_NAME fills both Refmd_name here and RefMD below.
            callDetails.Refmd_name = this.GetColumnValue(CurrentCollections, "REQUESTOR_NAME", ExcludedFields);
            callDetails.Local_id = this.GetColumnValue(CurrentCollections, "SECONDARY_RECORD_ID", ExcludedFields);
            callDetails.Triage = this.GetColumnValue(CurrentCollections, "TRIAGE_COLOR", ExcludedFields).GetNullableDecimal();
            // The dotted column names are looked up exactly as written, so the row's table must
            // use these names for the values to be found.
            callDetails.Ih = this.GetColumnValue(CurrentCollections, "IH.EVTEZA_ID", ExcludedFields).GetDecimal();
            callDetails.Sched = this.GetColumnValue(CurrentCollections, "SCHEDULED.EVTEZA_ID", ExcludedFields).GetDecimal();
            callDetails.RefMD = this.GetColumnValue(CurrentCollections, "REQUESTOR_NAME", ExcludedFields);
            callDetails.Tail_number = this.GetColumnValue(CurrentCollections, "UNIT_REGISTRATION", ExcludedFields);

            // Always a new object; no field is validated as required, so a row with only DISP_ID
            // still gives a result.
            return callDetails;
        }
        /// <summary>
        /// Gets the column value.
        /// </summary>
        /// <param name="dr">The dr.</param>
        /// <param name="columnName">Name of the column.</param>
        /// <returns>Dispatch Service</returns>
        private string GetColumnValue(DataRow dr, string columnName)
        {
            // An absent column gives an empty string, not an exception from the row indexer.
            if (dr.Table.Columns.Contains(columnName))
            {
                return dr[columnName].ToSafeString();
            }
            return string.Empty;
        }
        /// <summary>
        /// Gets the column value.
        /// </summary>
        /// <param name="dr">The dr.</param>
        /// <param name="columnName">Name of the column.</param>
        /// <param name="excludedFields">The excluded fields.</param>
        /// <returns>Dispatch Service</returns>
        private string GetColumnValue(DataRow dr, string columnName, HashSet<string> excludedFields)
        {
            // An absent column or one in the excluded set gives an empty string.
            if (dr.Table.Columns.Contains(columnName))
            {
                // The "!= true" check makes a null set count as excluding nothing.
                if (excludedFields?.Contains(columnName) != true)
                {
                    return dr[columnName].ToSafeString();
                }
            }
            return string.Empty;
        }
        /// <summary>
        /// Gets the column value as object.
        /// </summary>
        /// <param name="dr">The dr.</param>
        /// <param name="columnName">Name of the column.</param>
        /// <returns>Dispatch Service</returns>
        private object GetColumnValueAsObject(DataRow dr, string columnName)
        {
            // An absent column gives null, unlike the string overloads that give an empty string.
            if (dr.Table.Columns.Contains(columnName))
            {
                // Only PT_DOB is converted; all other columns are returned as the raw cell object.
                if (columnName.Equals("PT_DOB", StringComparison.InvariantCultureIgnoreCase))
                {
                    DateTime dt;
                    // A PT_DOB cell that parses under the current culture comes back as a
                    // DateTime.
                    if (DateTime.TryParse(dr[columnName].ToSafeString(), out dt))
                    {
                        return dt;
                    }
                    else
                    {
                        // An unparsable date of birth comes back as the raw cell, so callers may
                        // get a DateTime or the original value.
                        return dr[columnName];
                    }
                }
                else
                {
                    // The raw cell is returned; a database null stays as the row's null value, not
                    // C# null.
                    return dr[columnName];
                }
            }
            return null;
        }
        /// <summary>
        /// Gets the column value as object.
        /// </summary>
        /// <param name="dr">The dr.</param>
        /// <param name="columnName">Name of the column.</param>
        /// <param name="excludedFields">The excluded fields.</param>
        /// <returns>Dispatch Service</returns>
        private object GetColumnValueAsObject(DataRow dr, string columnName, HashSet<string> excludedFields)
        {
            // Same rules as the overload above, except that an excluded column also gives null.
            if (dr.Table.Columns.Contains(columnName))
            {
                // A null excluded set counts as excluding nothing, as in the string overload.
                if (excludedFields?.Contains(columnName) != true)
                {
                    if (columnName.Equals("PT_DOB", StringComparison.InvariantCultureIgnoreCase))
                    {
                        DateTime dt;
                        // PT_DOB is parsed with the current culture, as in the overload without
                        // exclusions.
                        if (DateTime.TryParse(dr[columnName].ToSafeString(), out dt))
                        {
                            return dt;
                        }
                        else
                        {
                            // Falls back to the raw cell when PT_DOB does not parse.
                            return dr[columnName];
                        }
                    }
                    else
                    {
                        return dr[columnName];
                    }
                }
            }
            // Reached when the column is absent or excluded.
            return null;
        }
        /// <summary>
        /// Validates the date time.
        /// </summary>
        /// <param name="inputDateTime">The input date time.</param>
        /// <returns>DateTime</returns>
        private DateTime? ValidateDateTime(string inputDateTime)
        {
            // Text longer than the limit loses its last six characters before parsing: a
            // 25-character value keeps 19 and a 22-character value keeps 16. Text of 19 characters
            // or fewer is parsed unchanged.
            if (!string.IsNullOrEmpty(inputDateTime) && inputDateTime.Length > _inputDTLength)
            {
                // Removes exactly six characters from the end, whatever they are; the limit is
                // only used to decide whether to trim.
                inputDateTime = inputDateTime.Remove(inputDateTime.Length - 6);
            }

            DateTime result;
            // Parsed with the current culture, so the same text can give different results on
            // machines with different settings.
            if (DateTime.TryParse(inputDateTime, out result))
            {
                return result;
            }
            // Null, empty or unparsable text gives null instead of throwing.
            return null;
        }
    }
}
