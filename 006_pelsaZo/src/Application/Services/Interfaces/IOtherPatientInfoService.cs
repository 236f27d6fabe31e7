using System.Collections.Generic;
using System.Collections.ObjectModel;
using pelsaZo.Data;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;

namespace pelsaZo.Application.Services.Interfaces
{
    /// <summary>
    /// Reads and saves immunization and physician entries for a patient.
    /// </summary>
    public interface IOtherPatientInfoService
    {
        /// <summary>
        /// Retrieves the patient immunizations details
        /// </summary>
        /// <param name="patientId">Patient ID</param>
        /// <returns></returns>
        ObservableCollection<OtherPatientInfoImmunization> GetPatientDetails(decimal patientId, decimal prid);

        /// <summary>
        /// Physician entries are chosen by both patient ID and presentation ID.
        /// </summary>
        ObservableCollection<OtherPatientInfoPhysician> GetPatientPhysicianDetails(decimal patientId, decimal prId);

        /// <summary>
        /// Saves the patient details to the tabel like PTKARA,PTHOSP
        /// </summary> 
        /// <param name="row">TRow for Dynamic Insert</param>
        /// <param name="criteriaColumn">Criteria Column for Dynamic Insert</param>
        /// <param name="tableName">Table Name for Dynamic Insert</param>
        /// <returns>True for Success and False for Failure</returns>
        bool SavePatientDetails(TableRow patientDetails, string criteriaColumn, string tableName);

        /// <summary>
        /// Saves the patient details to the tabel like PTKARA,PTHOSP
        /// </summary> 
        /// <param name="row">TRow for Dynamic Insert</param>
        /// <param name="criteriaColumn">Criteria Column for Dynamic Insert</param>
        /// <param name="tableName">Table Name for Dynamic Insert</param>
        /// <returns>True for Success and False for Failure</returns>
        bool SavePatientDetails(TableRow patientDetails, string criteriaColumn, string tableName, string columnToBeUpdatedWithIdentity);

        TableRow GetTableRow(string tableName, Dictionary<string, object> criteria);

        /// <summary>
        /// Deletes the single immunization entry given.
        /// </summary>
        bool DeletePatientDetails(OtherPatientInfoImmunization otherPatientInfo);

        /// <summary>
        /// Deletes the single physician entry given.
        /// </summary>
        bool DeletePatientDetailsPhysician(OtherPatientInfoPhysician otherPatientInfo);

        /// <summary>
        /// Returns the highest sequence number used for the patient, from which the next entry is
        /// numbered.
        /// </summary>
        int GetMaxSeq(decimal ptid);

        /// <summary>
        /// Update the immune status after adding the data to the immunization view
        /// </summary>
        /// <param name="ptid"></param>
        /// <param name="immuneStatus"></param>
        /// <param name="incompleteReason"></param>
        void UpdatePTMain(decimal ptid, object immuneStatus, string incompleteReason);

        /// <summary>
        /// Returns the states of one country for the address lookups.
        /// </summary>
        LookupValue[] GetStateLookup(decimal CountryId);
    }
}
