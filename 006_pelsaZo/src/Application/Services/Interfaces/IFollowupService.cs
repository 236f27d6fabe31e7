using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using pelsaZo.Data;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;

namespace pelsaZo.Application.Services.Interfaces
{

    /// <summary>
    /// Contains FollowUp details including PRID, Is temporary pacer used besides Therapeutic Arrest?, Facility Name, Facility City, 
    /// Facility State, Destination Staff Note, Harbor card, etc.
    /// </summary>
    public interface IFollowupService
    {
        #region External Report

        /// <summary>
        /// Save the External Report information 
        /// </summary>
        /// <param name="mviDetails">Object Data</param>
        /// <param name="criteriaColumn">Criteria Column Name</param>
        /// <param name="tableName">Table Name</param>
        /// <param name="columnToBeUpdatedWithIdentity">Column Name to be updated with Identity</param>
        /// <returns></returns>
        bool SaveExtRptDetails(TableRow mviDetails, string criteriaColumn, string tableName, string columnToBeUpdatedWithIdentity);

        /// <summary>
        /// Retrieve the editable Hospital Update Details for PRID
        /// </summary>
        /// <param name="prid">PRID</param>
        /// <returns>Am object to edit the updated data</returns>
        TableRow GetEditableHospUpdateDetails(decimal? prid);

        /// <summary>
        /// Search the table based on the Criteria
        /// </summary>
        /// <param name="tableName">TAble Name</param>
        /// <param name="criteria">Search Criteria</param>
        /// <returns>Returns details for the selected criteria</returns>
        TableRow GetTableRow(string tableName, Dictionary<string, object> criteria);

        /// <summary>
        /// Get the maximum External Report Sequence
        /// </summary>
        /// <param name="prid">PRID</param>
        /// <returns></returns>
        decimal GetMaxExtRptSeq(decimal prid);

        /// <summary>
        /// Retrirve the Max comments Sequence
        /// </summary>
        /// <param name="prid">PRID</param>
        /// <returns></returns>
        decimal GetMaxCommentSeq(decimal prid);

        /// <summary>
        /// Get the External Report Details to display in the Gridview
        /// </summary>
        /// <param name="patientId">PRID</param>
        /// <returns></returns>
        ObservableCollection<ExternalReportData> GetExtRptDataView(decimal? patientId);

        /// <summary>
        /// Get the Comment Details to display in the Gridview
        /// </summary>
        /// <param name="patientId">PRID</param>
        /// <returns></returns>
        ObservableCollection<FollowupCommentData> GetFollowupCommentDataView(decimal? patientId);

        /// <summary>
        /// Delete the row by the Tables Primary key (id)
        /// </summary>
        /// <param name="prid">PRID</param>
        /// <param name="sqlId">Primary Key ID</param>
        /// <returns></returns>
        bool DeleteTableRowBySqlId(decimal prid, object sqlId);

        /// <summary>
        /// Delete the row by the Tables Primary key (id)
        /// </summary>
        /// <param name="prid">PRID</param>
        /// <param name="sqlId">Primary Key ID</param>
        /// <returns></returns>
        bool DeleteCommentTableRowBySqlId(decimal prid, object sqlId);

        /// <summary>
        /// Saves a hospital update row to the named table, choosing the existing row by the
        /// criteria column and writing any new identity into the named column, as SaveExtRptDetails
        /// does.
        /// </summary>
        bool SaveHospUpdateDetails(TableRow hospUpdateDetails, string criteriaColumn, string tableName, string columnToBeUpdatedWithIdentity);

        /// <summary>
        /// Saves the IL resource system row with the same table, criteria column and identity
        /// column scheme as the hospital update save.
        /// </summary>
        bool SaveILResourceSystem(TableRow hospUpdateDetails, string criteriaColumn, string tableName, string columnToBeUpdatedWithIdentity);

        /// <summary>
        /// Retrieve the editable Hospital Update Details for PRID
        /// </summary>
        /// <param name="prid">PRID</param>
        /// <returns>Am object to edit the updated data</returns>
        TableRow GetEditableHospitalUpdateDetails(decimal? prid);

        /// <summary>
        /// Retrieve the editable Ohio Triage Details for presentation ID
        /// </summary>
        /// <param name="prid">PRID</param>
        /// <returns>Am object to edit the updated data</returns>
        TableRow GetEditableOhioTriageDetails(decimal? prid);

        /// <summary>
        /// Rettrieve hte editable Not Applicable details
        /// </summary>
        /// <param name="prid">PRID</param>
        /// <returns>Am object to edit the updated data</returns>
        TableRow GetEditableNotApplicableDetails(decimal? prid);

        /// <summary>
        /// Retrieve editable ED Cause of Injury Details
        /// </summary>
        /// <param name="prid"></param>
        /// <returns></returns>
        TableRow GetEditableEDCauseofInjuryDetails(decimal? prid);

        /// <summary>
        /// Get Group IL Resource system details based upon the PRID
        /// </summary>
        /// <param name="prid">PRID</param>
        /// <returns>Am object to edit the updated data</returns>
        TableRow GetEditableILResourceDetails(decimal? prid);

        /// <summary>
        /// Get the Data to be displayed in the INTERVENTIONS | PROCEDURES section in the UI
        /// </summary>
        /// <param name="prid">PRID</param>
        /// <param name="type">Type. 0-Procedures, 1-IV Fluids, 2-Intra Osseous</param>
        /// <returns>Am datatable to bind to UI</returns>
        DataTable GetProcedures(decimal? prid, string type);

        /// <summary>
        /// Returns the Ohio triage entries recorded for the presentation ID as a table to bind to
        /// the UI.
        /// </summary>
        DataTable GetOhioTriage(decimal? prid);

        /// <summary>
        /// Returns every Not Applicable entry for the presentation ID.
        /// </summary>
        DataTable GetNotApplicable(decimal? prid);

        /// <summary>
        /// Narrows the Not Applicable entries to the one element name given.
        /// </summary>
        DataTable GetNotApplicable(decimal? prid, string element);

        /// <summary>
        /// Retreive the submitted data for ED Cause of Injury Details
        /// </summary>
        /// <param name="prid">presentation ID</param>
        /// <returns></returns>
        DataTable GetEDCauseofInjury(decimal? prid);

        /// <summary>
        /// Removes the Ohio triage entry held in the row; paired with InsertOhioTriage for
        /// replacing an entry.
        /// </summary>
        bool DeleteOhioTriage(TableRow row);

        /// <summary>
        /// Clears the Not Applicable marks for one element of the presentation, not the whole
        /// chart.
        /// </summary>
        bool DeleteNotApplicablebyElement(decimal? prid, string element);

        /// <summary>
        /// Adds a Not Applicable entry from the row.
        /// </summary>
        bool InsertNotApplicable(TableRow row);

        /// <summary>
        /// Adds an Ohio triage entry from the row.
        /// </summary>
        bool InsertOhioTriage(TableRow row);

        /// <summary>
        /// Removes the procedure held in the row; pairs with InsertProcedure.
        /// </summary>
        bool DeleteProcedure(TableRow row);

        /// <summary>
        /// Adds a procedure row; the type codes are those GetProcedures documents.
        /// </summary>
        bool InsertProcedure(TableRow row);

        /// <summary>
        /// Removes the ED cause of injury entry held in the row.
        /// </summary>
        bool DeleteEDCauseofInjury(TableRow row);

        /// <summary>
        /// Insert to the ED Cause of Injury Page
        /// </summary>
        /// <param name="row">The tablerow to be inserted</param>
        /// <returns></returns>
        bool InsertEDCauseofInjury(TableRow row);

        /// <summary>
        /// Gets or Sets the Cause of Injury Details for the particular search criteria
        /// </summary>
        ObservableCollection<PMHX> CauseOfInjurySearchDetails { get; }

        /// <summary>
        /// Returns the cause of injury codes already attached to the presentation.
        /// </summary>
        ObservableCollection<PMHX> GetCauseOfInjuryDetails(decimal? prid);

        /// <summary>
        /// View Details for all ICD9 Search Codes
        /// </summary>
        ObservableCollection<PMHX> CauseOfInjurySearchCodesDetails { get; }

        /// <summary>
        /// Gets or Sets the ED Procedures Details for the particular search criteria
        /// </summary>
        ObservableCollection<PMHX> EDProcSearchDetails { get; }

        /// <summary>
        /// Returns the ED procedure codes of the given type for the presentation.
        /// </summary>
        ObservableCollection<PMHX> GetEDProcDetails(decimal? prid, string Type);

        /// <summary>
        /// Attaches an ED procedure code by its Id, with the type and code version it belongs to.
        /// </summary>
        bool InsertEDProc(decimal? prid, decimal Id, string Type, string Version);

        /// <summary>
        /// Determines whether the Procedures have any error records
        /// </summary>
        /// <param name="prid"></param>
        /// <returns></returns>
        bool HasProcError(decimal? prid);

        /// <summary>
        /// Removes one ED procedure entry by its own id, not by the presentation ID.
        /// </summary>
        bool DeleteEDProc(long icd9Id);

        /// <summary>
        /// Save/Update the Injuries details for the patient, by deleting the existing and replacing with the new entries
        /// </summary>
        /// <param name="prid"></param>
        /// <returns></returns>
        bool InsertCauseOfInjury(decimal? prid, string name);

        /// <summary>
        /// Removes one cause of injury entry by its own id.
        /// </summary>
        bool DeleteCauseOfInjury(long icd9Id);

        /// <summary>
        /// Removes the emergency diagnosis held in the row.
        /// </summary>
        bool DeleteEmerDiagnosis(TableRow row);

        /// <summary>
        /// Adds an emergency diagnosis from the row.
        /// </summary>
        bool InsertEmerDiagnosis(TableRow row);

        /// <summary>
        /// Get editable Dignosis Details
        /// </summary>
        /// <param name="prid">presentation ID</param>
        /// <returns></returns>
        TableRow GetEditableDignosisDetails(decimal? prid);

        /// <summary>
        /// Gets the Diagnosis
        /// </summary>
        /// <param name="prid">presentation ID</param>
        /// <returns></returns>
        DataTable GetDignosis(decimal? prid);

        /// <summary>
        /// Returns the emergency diagnosis rows for the presentation as a table.
        /// </summary>
        DataTable GetEmerDignosis(decimal? prid);

        /// <summary>
        /// Returns the primary diagnosis codes for the presentation.
        /// </summary>
        ObservableCollection<PMHX> GetPrimaryDignosis(decimal? prid);

        /// <summary>
        /// Returns the secondary diagnosis codes for the presentation.
        /// </summary>
        ObservableCollection<PMHX> GetSecondaryDignosis(decimal? prid);

        /// <summary>
        /// Gets or Sets the Dignosis Search Details
        /// </summary>
        ObservableCollection<PMHX> DignosisSearchDetails { get; }

        /// <summary>
        /// Removes one diagnosis entry by its own id.
        /// </summary>
        bool DeleteDignosis(long icd9Id);

        /// <summary>
        /// Attaches a diagnosis code at the given rank; the rank sets which entry is primary and
        /// which secondary.
        /// </summary>
        bool InsertDignosis(decimal? prid,decimal? id, decimal? rank);

        /// <summary>
        /// Returns the subscribers to email for follow-up comments on the presentation.
        /// </summary>
        DataTable GetFollowupCommentsEmailSubscribers(decimal? prid);

        /// <summary>
        /// Get the Privilege based upon the passed criteria
        /// </summary>
        /// <param name="userId">User Id</param>
        /// <param name="serviceId">Service Id</param>
        /// <param name="serviceType">Service Type</param>
        /// <param name="priviledgeName">Priviledge Name</param>
        /// <returns></returns>
        string GetPriviledges(decimal? userId, decimal? serviceId, string serviceType, string priviledgeName);

        /// <summary>
        /// Get the Service Id from PRID
        /// </summary>
        /// <param name="prid">Presentation ID</param>
        /// <returns></returns>
        decimal? GetServiceID(decimal? prid);

        /// <summary>
        /// Returns the default IL resource ID for a service; the result is nullable.
        /// </summary>
        decimal? GetDefaultILResID(decimal? serviceId);

        /// <summary>
        /// Fills the location table used for the "Ref" side.
        /// </summary>
        bool FillLocationRefTable();

        /// <summary>
        /// Fills the location table used for the "Rec" side.
        /// </summary>
        bool FillLocationRecTable();

        /// <summary>
        /// Deletes the "Rec" location record.
        /// </summary>
        bool DeleteRecRecord();

        /// <summary>
        /// Deletes the "Ref" location record.
        /// </summary>
        bool DeleteRefRecord();

        /// <summary>
        /// Returns the state values of the Ref and Rec locations for the presentation.
        /// </summary>
        List<string> GetRefRecLocationStateList(decimal? prId);

        /// <summary>
        /// Gets the list of Trauma code's key/code value pair
        /// </summary>
        /// <param name="prid"></param>
        /// <returns>A list of ICD code key/code value pair</returns>
        IEnumerable<LookupValue> GetTraumaCodeLookup(decimal? prid);

        /// <summary>
        /// Inserts Ed Diagnosis Details
        /// </summary>
        /// <param name="prid"></param>
        /// <param name="Id"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        bool InsertEdDiagnosis(decimal? prid, string Id, string type);

        /// <summary>
        /// Deletes the Ed Diagnosis
        /// </summary>
        /// <param name="icd9Id"></param>
        /// <returns></returns>
        bool DeleteEdDiagnosis(long icd9Id);

        /// <summary>
        /// Get the values from the databes for the EDDiagnosis
        /// </summary>
        /// <param name="prid"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        ObservableCollection<PMHX> GetEDDiagnosisDetails(decimal? prid, string type);

        /// <summary>
        ///  Gets or Sets the ED Diagnosis Search Details
        /// </summary>
        ObservableCollection<PMHX> EDDiagnosisSearchDetails { get; }
        #endregion
    }
}
