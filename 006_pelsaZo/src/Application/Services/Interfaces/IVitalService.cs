using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
namespace pelsaZo.Application.Services.Interfaces
{
    /// <summary>
    /// Service contract behind the vitals and procedures screens; most members read or write one
    /// chart's rows keyed by event id and prid.
    /// </summary>
    public interface IVitalService
    {

        /// <summary>
        /// Gets the Services on open vitals.
        /// </summary>
        TableRow Services { get; }

        /// <summary>
        /// Gets the DataPoints on open vitals.
        /// </summary>
        TableRow DataPoints { get; }

        /// <summary>
        /// get the lookup values using the query
        /// </summary>
        /// <param name="query">query string</param>
        /// <returns>lookup value</returns>
        IEnumerable<LookupValue> GetLookup(string query);

        /// <summary>
        /// Gets editable data for crud opearation
        /// </summary>
        /// <param name="eventId">associated with prid</param>
        /// <returns> data object</returns>
        TableRow GetEditableVitals(decimal? eventId, decimal prid = 0);
        /// <summary>
        /// Get the lab results for a chart
        /// </summary>
        /// <param name="prid">the patient Id</param>
        /// <returns>The lab results in a data object</returns>
        DataTable GetVitalsRecordLabsByPRID(decimal prid);

        /// <summary>
        /// Gets the EventID from Vitals for the next vital to be entered into the Vitals List Screen
        /// </summary>
        /// <param name="chartID">patient id</param>
        /// <returns>latest event ID associated with Vitals </returns>
        int GetNextEventIdFromVitals(decimal chartID);


        /// <summary>
        /// Loads the PT main record for the given id; a null id is allowed by the signature.
        /// </summary>
        TableRow GetPTMain(decimal? ptidObject);
        /// <summary>
        /// Gets the PR main record
        /// </summary>
        /// <param name="pridObject">patient Id</param>
        /// <returns>data object</returns>
        TableRow GetPRMain(decimal? pridObject);
        /// <summary>
        /// Loads the PR category row for the given category id.
        /// </summary>
        TableRow GetPRCATEGORY(decimal categoryId);
        /// <summary>
        /// Loads neonatal data keyed by the same id type as GetPTMain.
        /// </summary>
        TableRow GetNeonatal(decimal? ptidObject);

        /// <summary>
        /// Gets editable data for crud opearation
        /// </summary>
        /// <param name="eventId">associated with prid</param>
        /// <param name="procedureName">name of the respective procedure</param>
        /// <returns> data object</returns>
        TableRow GetEditableProcedures(decimal? eventId, string procedureName);

        /// <summary>
        /// Unlike most editable getters here, this one takes only the event id and no prid.
        /// </summary>
        TableRow GetEditableFetalAssessment(decimal? eventId);

        /// <summary>
        /// Gets editable data for crud opearation
        /// </summary>
        /// <param name="eventId">associated with prid</param>
        /// <returns> data object</returns>
        TableRow GetEditableComplications(decimal? eventId, decimal? prid);

        /// <summary>
        /// Gets editable data for crud opearation
        /// </summary>
        /// <param name="eventId">associated with prid</param>
        /// <returns> data object</returns>
        TableRow GetEditableBloodProducts(decimal? eventId);

        /// <summary>
        /// Get Decision to manage
        /// </summary>
        /// <param name="eventId">associated with prid</param>
        /// <returns> data object</returns>
        TableRow GetDecisionToManage(decimal? eventId, decimal? Id, decimal? prid);

        /// <summary>
        /// Gets editable data for crud opearation of rhythms collection
        /// </summary>
        /// <param name="eventId">associated with prid</param>
        /// <returns> data object</returns>
        TableRow GetEditableRhythms(decimal? eventId, decimal? prid);
        /// <summary>
        /// Deletes the rhythm rows identified by the given row; returns whether it succeeded.
        /// </summary>
        bool DeleteRhythms(TableRow row);
        /// <summary>
        /// Inserts a rhythm row; pairs with DeleteRhythms for replacing a rhythm set.
        /// </summary>
        bool InsertRhythms(TableRow row);
        /// <summary>
        /// Returns the saved rhythms for an event and chart.
        /// </summary>
        DataTable GetRhythms(decimal? eventId, decimal? prid);

        /// <summary>
        /// Gets editable data for crud opearation
        /// </summary>
        /// <param name="eventId">associated with prid</param>
        /// <returns> data object</returns>
        TableRow GetEditableECGMethods(decimal? eventId, decimal? prid);

        /// <summary>
        /// Gets editable data for crud opearation
        /// </summary>
        /// <param name="eventId">associated with prid</param>
        /// <returns> data object</returns>
        TableRow GetEditableQualifiers(decimal? eventId, decimal? prid);

        /// <summary>
        /// Gets editable data for crud opearation
        /// </summary>
        /// <param name="eventId">associated with prid</param>
        /// <returns> data object</returns>
        TableRow GetEditableIndications(decimal? eventId, decimal? prid);

        /// <summary>
        /// Gets editable data for crud opearation
        /// </summary>
        /// <param name="eventId">associated with prid</param>
        /// <returns> data object</returns>
        TableRow GetEditableRationale(decimal? eventId, decimal? prid);

        /// <summary>
        /// Gets editable data for crud opearation
        /// </summary>
        /// <param name="eventId">associated with prid</param>
        /// <returns> data object</returns>
        TableRow GetEditableReasonFails(decimal? eventId, decimal? prid);

        /// <summary>
        /// Keyed by a single id rather than event id and prid.
        /// </summary>
        TableRow GetEditableResponse(decimal? id);

        /// <summary>
        /// Keyed by prid plus a sequence id, so one chart can hold several maintenance entries.
        /// </summary>
        TableRow GetEditableIabpMaintenance(decimal? prid, decimal? sequenceId);

        /// <summary>
        /// Gets all the existing complications saved in complications table
        /// </summary>
        /// <param name="eventId">to check respective event complications </param>
        /// <returns>list of complications</returns>
        DataTable GetComplications(decimal? eventId, decimal? prid);

        /// <summary>
        /// Runs the given query and returns its single decimal result.
        /// </summary>
        decimal GetISCCTVAlue(string query);

        /// <summary>
        /// Gets all the existing ECG methods saved in ECG methods table
        /// </summary>
        /// <param name="eventId">to check respective event ECG Methods </param>
        /// <returns>list of ECG methods</returns>
        DataTable GetECGMethods(decimal? eventId, decimal? prid);

        /// <summary>
        /// Gets all the existing qualifiers saved in qualifiers table
        /// </summary>
        /// <param name="eventId">to check respective event qualifiers </param>
        /// <returns>list of qualifiers</returns>
        DataTable GetQualifiers(decimal? eventId, decimal? prid);

        /// <summary>
        /// Gets all the existing indications saved in indications table
        /// </summary>
        /// <param name="eventId">to check respective event indications </param>
        /// <returns>list of indications</returns>
        DataTable GetIndications(decimal? eventId, decimal? prid);

        /// <summary>
        /// Gets all the existing Rationales saved in Rationales table
        /// </summary>
        /// <param name="eventId">to check respective event Rationales </param>
        /// <returns>list of rationales</returns>
        DataTable GetRationales(decimal? eventId, decimal? prid);

        /// <summary>
        /// Gets all the existing Reasons saved in Registry Candidate Failed table
        /// </summary>
        /// <param name="eventId">to check respective event Reasons </param>
        /// <returns>list of reasons</returns>
        DataTable GetReasonFails(decimal? eventId, decimal? prid);

        /// <summary>
        /// Saves Vitals
        /// </summary>
        /// <param name="row">row containing data that is to be saved</param>
        /// <param name="tableName">name of the related table</param>
        /// <returns>true if successful succeeds else false</returns>
        bool SaveVitals(TableRow row, string tableName, string criteriaColumn);

        /// <summary>
        /// Same as the three-argument overload, and also names a column to receive the identity
        /// value generated on insert.
        /// </summary>
        bool SaveVitals(TableRow row, string tableName, string criteriaColumn, string columnToBeUpdatedWithIdentity);

        /// <summary>
        /// Saves Vitals First Last
        /// </summary>
        /// <param name="row">row containing data that is to be saved</param>
        /// <param name="tableName">name of the related table</param>
        /// <returns>true if successful succeeds else false</returns>
        bool SaveVitalsFirstLast(TableRow row, string tableName, string criteriaColumn1, string criteriaColumn2);
        /// <summary>
        /// Same as the four-argument overload, and also names a column to receive the generated
        /// identity value.
        /// </summary>
        bool SaveVitalsFirstLast(TableRow row, string tableName, string criteriaColumn1, string criteriaColumn2, string columnToBeUpdatedWithIdentity);
        /// <summary>
        /// Saves a PR negative row matched on the criteria column, writing the generated identity
        /// back to the named column.
        /// </summary>
        bool SavePRNegative(TableRow row, string tableName, string criteriaColumn
            , string columnToBeUpdatedWithIdentity);
        /// <summary>
        /// Get the vitals first or the last entered for the associated ptid if they exist
        /// </summary>
        /// <param name="prid"> to which vital first last record belongs</param>
        TableRow GetVitalsFirstLast(decimal prid, decimal firstlast);
        /// <summary>
        /// Returns every first/last vitals row for the chart at once, unlike the single-row
        /// overload.
        /// </summary>
        TableRow[] GetVitalsFirstLast(decimal prid);
        /// <summary>
        /// The exclude and firstlast flags are passed as plain ints; firstlast defaults to 1.
        /// </summary>
        DataTable GetVitalRhythm(decimal prid, int exclude, int firstlast = 1);

        /// <summary>
        /// Get the view_vitals first or the last entered for the associated ptid if they exist
        /// </summary>
        /// <param name="prid">primary key of patient record</param>
        /// <param name="firstlast">first/last vitals for a given patient</param>
        TableRow GetViewVitalsFirstLast(decimal prid, decimal firstlast);

        /// <summary>
        /// Queries the prprocedure table for eventids.
        /// </summary>
        /// <param name="procedureName">name of the desired procedure done</param>
        /// <param name="dt">date and time of the desired procedure done</param>
        /// <param name="prid">the patient id of the desired procedure</param>
        /// <returns>data table containing events ids. Returns Null or data table with no rows if no events found.</returns>
        DataTable GetEventIDFromProcedures(string procedureName, DateTime dt, decimal? prid);

        /// <summary>
        /// Gets pta ventilator
        /// </summary>
        /// <param name="prid">patient id</param>
        /// <returns> data object</returns>
        TableRow GetEditablePTAVentilator(decimal? prid);

        /// <summary>
        /// Deletes the complications row, sets null condition 
        /// </summary>
        /// <param name="row">row to be saved can be a new record or an existing record</param>
        /// <returns>returns true or false accordingly of save succeeds</returns>
        bool DeleteComplications(TableRow row);

        /// <summary>
        /// Deletes the ECG Methods row, sets null condition 
        /// </summary>
        /// <param name="row">row to be saved can be a new record or an existing record</param>
        /// <returns>returns true or false accordingly of save succeeds</returns>
        bool DeleteECGMethods(TableRow row);

        /// <summary>
        /// Deletes the Qualifiers row, sets null condition 
        /// </summary>
        /// <param name="row">row to be saved can be a new record or an existing record</param>
        /// <returns>returns true or false accordingly of save succeeds</returns>
        bool DeleteQualifiers(TableRow row);

        /// <summary>
        /// Deletes the Indications row, sets null condition 
        /// </summary>
        /// <param name="row">row to be saved can be a new record or an existing record</param>
        /// <returns>returns true or false accordingly of save succeeds</returns>
        bool DeleteIndications(TableRow row);

        /// <summary>
        /// Deletes the Rationales row, sets null condition 
        /// </summary>
        /// <param name="row">row to be saved can be a new record or an existing record</param>
        /// <returns>returns true or false accordingly of save succeeds</returns>
        bool DeleteRationales(TableRow row);

        /// <summary>
        /// Deletes the Reasons row, sets null condition 
        /// </summary>
        /// <param name="row">row to be saved can be a new record or an existing record</param>
        /// <returns>returns true or false accordingly of save succeeds</returns>
        bool DeleteReasons(TableRow row);

        /// <summary>
        /// Saves Complications
        /// </summary>
        /// <param name="row">row to be saved can be a new record or an existing record</param>
        /// <returns>returns true or false accordingly of save succeeds</returns>
        bool InsertComplications(TableRow row);

        /// <summary>
        /// Inserts an ECG method row; the Delete methods above clear the matching rows.
        /// </summary>
        bool InsertECGMethods(TableRow row);

        /// <summary>
        /// Inserts a qualifier row.
        /// </summary>
        bool InsertQualifiers(TableRow row);

        /// <summary>
        /// Inserts an indication row.
        /// </summary>
        bool InsertIndications(TableRow row);

        /// <summary>
        /// Inserts a rationale row.
        /// </summary>
        bool InsertRationales(TableRow row);

        /// <summary>
        /// Inserts a failed registry reason row.
        /// </summary>
        bool InsertReasons(TableRow row);

        /// <summary>
        /// Deletes the vitals row identified by the given row.
        /// </summary>
        bool DeleteVitals(TableRow row);

        /// <summary>
        /// Builds the medication list for one event of a chart.
        /// </summary>
        ObservableCollection<Medications> GetMedications(decimal eventId, decimal prid);

        /// <summary>
        /// Same as GetMedications, but for pertinent medications.
        /// </summary>
        ObservableCollection<Medications> GetPertinentMedications(decimal eventId, decimal prid);

        /// <summary>
        /// Inserts a potential registry row.
        /// </summary>
        bool InsertPotentialRegistry(TableRow row);

        /// <summary>
        /// Deletes the potential registry row identified by the given row.
        /// </summary>
        bool DeletePotentialRegistry(TableRow row);

        /// <summary>
        /// Returns saved registry candidate rows for an event and chart.
        /// </summary>
        DataTable GetRegistryCandidate(decimal? eventId, decimal? pridObject);

        /// <summary>
        /// Returns an editable registry candidate row for CRUD use.
        /// </summary>
        TableRow GetEditableRegistryCandidate(decimal? eventId, decimal? pridObject);

        /// <summary>
        /// Returns an editable intubation row for an event and chart.
        /// </summary>
        TableRow GetEditableIntubation(decimal? eventId, decimal? pridObject);

        /// <summary>
        /// Per event, unlike GetEditablePTAVentilator, which takes only the prid.
        /// </summary>
        TableRow GetEditableVentilator(decimal? eventId, decimal? prid);

        /// <summary>
        /// Returns an editable immobilization site row.
        /// </summary>
        TableRow GetEditableImmobilizationSite(decimal? eventId, decimal? prid);

        /// <summary>
        /// Returns an editable wound care site row.
        /// </summary>
        TableRow GetEditableWoundCareSite(decimal? eventId, decimal? prid);

        /// <summary>
        /// Returns an editable immobilization assessment row.
        /// </summary>
        TableRow GetEditableImmobilizationAssessment(decimal? eventId, decimal? prid);

        /// <summary>
        /// Inserts an immobilization site row.
        /// </summary>
        bool InsertImmobilizationSite(TableRow row);

        /// <summary>
        /// Deletes the immobilization site row identified by the given row.
        /// </summary>
        bool DeleteImmobilizationSite(TableRow row);

        /// <summary>
        /// Inserts an immobilization assessment row.
        /// </summary>
        bool InsertImmobilizationAssessment(TableRow row);

        /// <summary>
        /// Deletes the immobilization assessment row.
        /// </summary>
        bool DeleteImmobilizationAssessment(TableRow row);

        /// <summary>
        /// Inserts a wound care site row.
        /// </summary>
        bool InsertWoundCareSite(TableRow row);

        /// <summary>
        /// Deletes the wound care site row.
        /// </summary>
        bool DeleteWoundCareSite(TableRow row);

        /// <summary>
        /// Returns saved immobilization sites for an event and chart.
        /// </summary>
        DataTable GetImmobilizationSite(decimal? eventId, decimal? prid);

        /// <summary>
        /// Returns saved wound care sites for an event and chart.
        /// </summary>
        DataTable GetWoundCareSite(decimal? eventId, decimal? prid);

        /// <summary>
        /// Returns saved immobilization assessments for an event and chart.
        /// </summary>
        DataTable GetImmobilizationAssessment(decimal? eventId, decimal? prid);

        /// <summary>
        /// Returns an editable pain quality row.
        /// </summary>
        TableRow GetEditablePainQuality(decimal? eventId, decimal? pridObject);

        /// <summary>
        /// Overload that filters pain scales on a field criteria and a scale id, and returns a
        /// table instead of a single row.
        /// </summary>
        DataTable GetEditablePainScale(decimal? eventId, decimal? pridObject, string FieldCriteria, decimal? ScaleId);

        /// <summary>
        /// Builds an empty row for the named table holding only the listed columns.
        /// </summary>
        TableRow GetBlankTableRow(string tableName, string[] columns = null);

        /// <summary>
        /// Returns a single editable pain scale row without any scale filtering.
        /// </summary>
        TableRow GetEditablePainScale(decimal? eventId, decimal? pridObject);

        /// <summary>
        /// Reads a table filtered by column/value pairs given in the criteria dictionary.
        /// </summary>
        DataTable GetDataTable(string tableName, Dictionary<string, object> criteria);

        /// <summary>
        /// Loads the labels used by the pain quality fields.
        /// </summary>
        TableRow GetPainQualityLabels();

        /// <summary>
        /// Deletes the medication row identified by the given row.
        /// </summary>
        bool DeleteMedications(TableRow row);

        /// <summary>
        /// Removes pertinent medications from the table given an object
        /// </summary>
        /// <param name="row">table row to be deleted</param>
        /// <returns>returns true or false accordingly of deletion succeeds</returns>
        bool DeletePertinentMedications(TableRow row);

        /// <summary>
        /// Deletes safety brief given the eventid and prid
        /// </summary>
        /// <param name="row">data necessary to remove the safety brief</param>
        bool DeleteSafetyBrief(TableRow row);

        /// <summary>
        /// Deletes the JC time out given the eventid and prid
        /// </summary>
        /// <param name="row">data necessary to remove the jc timeout</param>
        bool DeleteJCTimeOut(TableRow row);

        /// <summary>
        /// Deletes pain scale given id
        /// </summary>
        /// <param name="prid">patientId</param>
        /// <param name="IdentityColumn">id of the pain scale</param>
        /// <returns>true if the delete is successful else false</returns>
        bool DeleteScaleId(decimal? prid, decimal? IdentityColumn);

        /// <summary>
        /// Gets pain quality lookup value
        /// </summary>
        /// <param name="dropDownNumber">the drop down number</param>
        IEnumerable<LookupValue> GetPainQualityLookup(decimal dropDownNumber);

        /// <summary>
        /// Returns the chart's critical care sequence; null is a possible result.
        /// </summary>
        decimal? GetCriticalCareSequence(decimal? prid);

        /// <summary>
        /// Returns the blood administration sequence for a chart and PTA; null is a possible
        /// result.
        /// </summary>
        decimal? GetBloodAdminSequence(decimal? prid, decimal? pta);

        /// <summary>
        /// Get safety brief data
        /// </summary>
        /// <param name="eventId">associated with PRID</param>
        /// <param name="prid">the patient id</param>
        /// <returns>data object</returns>
        TableRow GetEditableSafetyBrief(decimal? eventId, decimal? prid);

        /// <summary>
        /// Get data from timestudy which cannot be edited
        /// </summary>
        /// <param name="eventId">associated with PRID</param>
        /// <param name="prid">the patient id</param>
        /// <returns>data object</returns>
        DataTable GetEditableJCTimeOut(decimal? eventId, decimal? prid);

        /// <summary>
        /// Get the JC timeOut data from LookUP TimeStudy.
        /// </summary>
        /// <param name="eventId">associated with PRID</param>
        /// <param name="prid">the patient id</param>
        /// <returns>data object</returns>
        TableRow GetJCTimeOutSchema(decimal? eventId, decimal? prid);

        /// <summary>
        /// Gets critical care staff action
        /// </summary>
        /// <param name="prid">the patient id</param>
        IEnumerable<LookupValue> GetCriticalCareStaffAction(decimal? prid);

        /// <summary>
        /// Gets procedures list
        /// </summary>
        /// <param name="prid">the patient id</param>
        /// <param name="isHideByStaff">the is  HiddenByStaffBitValue or not</param>
        IEnumerable<LookupValue> GetProcedures(decimal prid, bool isHideByStaff);

        /// <summary>
        /// get the critical care action list
        /// </summary>
        /// <returns>critical care action list</returns>
        IEnumerable<LookupValue> GetCriticalCareAction();

        /// <summary>
        /// get th eassessed by list depending on the prid
        /// </summary>
        /// <param name="prid">the patient Id</param>
        /// <returns>Assessed by</returns>
        IEnumerable<LookupValue> GetAssessedBy(decimal? prid);

        /// <summary>
        /// get the crew id for procedures
        /// </summary>
        /// <param name="prid">the patient Id</param>
        /// <returns>the crew id list</returns>
        IEnumerable<LookupValue> GetProcedureCrewId(decimal? prid);

        /// <summary>
        /// get the rationale id list for procedures
        /// </summary>
        /// <param name="cmdfacId">the Command Facility Id</param>
        /// <returns>rationale id list</returns>
        IEnumerable<LookupValue> GetProcedureRationaleId(string cmdfacId);

        /// <summary>
        /// Gets abandoned data
        /// </summary>
        /// <param name="eventId">associated with PRID</param>
        /// <param name="prId">the patient id</param>
        /// <returns>data object</returns>
        TableRow GetEditableAbaondoned(decimal? eventId, decimal? prId);

        /// <summary>
        /// Gets DEC to manage
        /// </summary>
        /// <param name="eventId">associated with PRID</param>
        /// <param name="prId">the patient id</param>
        /// <returns>data object</returns>
        TableRow GetEditableDECToManage(decimal? eventId, decimal? prId);

        /// <summary>
        /// insert the declisiontomanage with the given row
        /// </summary>
        /// <param name="row">collection of values</param>
        /// <returns>true if succussfully inserted</returns>
        bool InsertDecisionToManage(TableRow row);

        /// <summary>
        /// insert the abandoned record with the given row
        /// </summary>
        /// <param name="row">the collection of values</param>
        /// <returns>true if successfully inserted</returns>
        bool InsertAbandoned(TableRow row);

        /// <summary>
        /// delete the declisiontomanage with the given row
        /// </summary>
        /// <param name="row">the collection of values</param>
        /// <returns>true if successfully deleted</returns>
        bool DeleteDecisionToManage(TableRow row);

        /// <summary>
        /// Delete the abandoned with the giben row
        /// </summary>
        /// <param name="row">the collection of values</param>
        /// <returns>true if successfully Deleted</returns>
        bool DeleteAbandoned(TableRow row);

        /// <summary>
        /// Gets airway intubation complications data
        /// </summary>
        /// <param name="eventId">associated with PRID</param>
        /// <param name="prid">the patient id</param>
        /// <returns>data object</returns>
        TableRow GetEditableAirwayIntubationComplications(decimal? eventId, decimal? prid);

        /// <summary>
        /// Gets existing airwat intubation complications
        /// </summary>
        /// <param name="eventId">associated with prid</param>
        /// <param name="pridObject">patient id which is to be checked against</param>
        /// <returns> data rows collection</returns>
        DataTable GetAirwayIntubationComplications(decimal? eventId, decimal? pridObject);
        /// <summary>
        /// GetVitals: firstLast, exclude and zeroIsInvalid are int flags that choose which rows of
        /// the named vital column are returned.
        /// </summary>
        DataTable GetVitals(decimal prid, string vitalColumnName, int firstLast, int exclude, int zeroIsInvalid);

        /// <summary>
        /// Deletes depending on prid the airway complications
        /// </summary>
        /// <param name="row">row to containing prid for complication to be deleted</param>
        /// <returns>returns true if deletion succeeds</returns>
        bool DeleteAirwwayIntubationComplications(TableRow row);
        /// <summary>
        /// Inserts an airway intubation complication row.
        /// </summary>
        bool InsertAirwayIntubationComplications(TableRow row);
        /// <summary>
        /// Reads a single row from the named table matched on the criteria dictionary.
        /// </summary>
        TableRow GetTableRow(string tableName, Dictionary<string, object> criteria);

        /// <summary>
        /// Get the pertinent procedure record
        /// </summary>
        /// <param name="prid">prid  for which the record is to be fetched</param>
        /// <param name="eventId"> event id for which the record is to be fetched</param>
        /// <returns>data table containing pertinent procedure record</returns>
        DataTable GetPertinentProcedureRecord(decimal? prid, decimal? eventId);

        /// <summary>
        /// Get pertinent procedure record from table
        /// </summary>
        /// <returns>data table containing pertinent procedure record</returns>
        DataTable GetPertinentProcedureRecordFromTable();
        /// <summary>
        /// Returns pertinent medication ids for an event and chart.
        /// </summary>
        DataTable GetPertinetMedicationID(decimal? eventId, decimal? prid);

        /// <summary>
        /// Looks up a pain scale score by its id.
        /// </summary>
        TableRow GetPainScaleScore(decimal? Id);

        /// <summary>
        /// Resolves a NEMSIS 3 procedure code from the procedure name and nine field values; null
        /// is a possible result.
        /// </summary>
        decimal? GetNEMSIS3ProcedureCode(string Procedure, string Field1, string Field2, string Field3, string Field4, string Field5, string Field6, string Field7, string Field8, string Field9);

        /// <summary>
        /// Search form of GetNEMSIS3ProcedureCode, driven by a command string and returning
        /// matching rows.
        /// </summary>
        DataTable GetNEMSIS3ProcedureCodeSearch(string Command, string Procedure, string Field1, string Field2, string Field3, string Field4, string Field5, string Field6, string Field7, string Field8, string Field9);

        /// <summary>
        /// Returns the display text for a NEMSIS 3 procedure code.
        /// </summary>
        string GetNemsis3ProcedureCodeText(decimal Nemsis3Code);
    }
}
