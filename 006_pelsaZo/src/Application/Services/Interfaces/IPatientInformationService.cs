/*
 * Declares the patient-information contract: callers read and write patient, neonatal, relative,
 * contact and attachment records through it without knowing the storage behind it. Many sections
 * follow one pattern. A GetEditableX method returns a single TableRow, a GetX method returns a
 * DataTable, and InsertX and DeleteX take a TableRow back. Records are keyed by decimal ids named
 * patientId, ptid, prid or relativeId, often as decimal?, so callers may pass null. Saves and
 * deletes mostly report their outcome as a bool.
 */
using System;
using pelsaZo.Data.Repositories;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using pelsaZo.Domain;

namespace pelsaZo.Application.Services.Interfaces
{
    public interface IPatientInformationService
    {
        /// <summary>
        /// Takes a non-nullable id and returns the typed PatientDetails, unlike the
        /// TableRow-returning editable readers below, which accept a nullable id.
        /// </summary>
        PatientDetails GetPatientDetails(decimal patientId);
        PatientNeonatalApgar GetPatientNeonatalApgarDetails(decimal patientId);
        /// <summary>
        /// Returns a generic TableRow rather than a domain object, the same type that
        /// SavePatientDetails accepts together with a criteria column and a table name.
        /// </summary>
        TableRow GetEditablePatientDetails(decimal? patientId);
        TableRow GetImportPatientdetails(decimal? ptid);
        TableRow GetEditableNeonatalDetails(decimal? patientId);
        /// <summary>
        /// Keyed by a neonatal row id rather than by a patient id like its neighbours.
        /// </summary>
        TableRow GetEditableNeonatalApgarDetails(decimal? neonatalRowId);
        TableRow GetEditablePatientDetailsPRMain(decimal? patientId);
        TableRow GetAssociatedPatientDetailsPRMain(decimal? ptid);
        TableRow GetEditableDeliveryPresentation(decimal? ptid);
        TableRow GetEditableAttachmentDetails(decimal? patientId);
        /// <summary>
        /// Each getter like this one has three partners: GetEditableDeliveryPresentation yields one
        /// TableRow, and InsertDeliveryPresentation and DeleteDeliveryPresentation take a TableRow.
        /// The same set of four repeats for maternal disease, delivery complications, tocolytics,
        /// membranes, eyecare, race, DNR and barriers.
        /// </summary>
        DataTable GetDeliveryPresentation(decimal? ptid);
        TableRow GetEditableMaternalDisease(decimal? ptid);
        DataTable GetMaternalDisease(decimal? ptid);
        /// <summary>
        /// Returns phone data as a DataTable keyed only by ptid. GetPhoneInformation below returns
        /// typed PhoneDetails instead and takes both prid and ptid.
        /// </summary>
        DataTable GetPhoneInformationDetails(decimal? ptid);
        TableRow GetEditableDeliveryComplications(decimal? ptid);
        DataTable GetDeliveryComplications(decimal? ptid);
        TableRow GetEditableNeoTocolytics(decimal? ptid);
        TableRow GetEditableBarriersDetails(decimal? prid);
        DataTable GetBarriersDetails(decimal? prid);
        DataTable GetNeoTocolytics(decimal? ptid);
        TableRow GetEditableNeoMembranes(decimal? ptid); 
        DataTable GetNeoMembranes(decimal? ptid);
        TableRow GetEditableNeoEyecare(decimal? ptid);
        DataTable GetNeoEyecare(decimal? ptid);
        TableRow GetEditablePatientRelative(decimal? relativeId);
        TableRow GetEditableRaceDetails(decimal? prid);
        DataTable GetRaceDetails(decimal? prid);
        TableRow GetEditableDnrDetails(decimal? prid);
        DataTable GetDnrDetails(decimal? prid);
        bool DeleteDnr(TableRow row);
        bool InsertDnr(TableRow row);
        bool DeleteRaces(TableRow row);
        bool InsertRaces(TableRow row);
        IEnumerable<PatientDetails> GetRelativeInformation(decimal? prid);
        /// <summary>
        /// The table and the lookup are chosen by name strings, so a misspelt name is not caught at
        /// compile time.
        /// </summary>
        IEnumerable<MultiSelectionTable> GetTableRecord(string tableName, decimal? prid, string lookupName);
        IEnumerable<PatientNeonatalApgar> GetNeonatalApgarInformation(decimal? ptid);
        ObservableCollection<EkgImportAttachment> GetEkgImportAttachment(decimal prid);
        /// <summary>
        /// A read-only property. GetMOLSTDetails below takes prid and ptid instead, and both expose
        /// ObservableCollection&lt;PMHX&gt;, which raises change notifications when items are added
        /// or removed.
        /// </summary>
        ObservableCollection<PMHX> MOLSTSearchDetails { get; }

        ObservableCollection<PMHX> GetMOLSTDetails(decimal? prid, decimal? ptid);
        /// <summary>
        /// Nullable&lt;Decimal&gt; is the same type as the decimal? used elsewhere in this
        /// contract.
        /// </summary>
        bool InsertMOLST(Nullable<Decimal> prid, Nullable<Decimal> ptid, string name);
        /// <summary>
        /// The only delete here keyed by a long; every other delete takes a TableRow or a decimal.
        /// </summary>
        bool DeleteMOLST(long icd9Id);
        bool InsertDeliveryPresentation(TableRow row);
        bool DeleteDeliveryPresentation(TableRow row);
        bool InsertMaternalDisease(TableRow row);
        bool DeleteMaternalDisease(TableRow row);
        bool InsertDeliveryComplication(TableRow row);
        bool DeleteDeliveryComplication(TableRow row);
        bool InsertNeoTocolytics(TableRow row);
        bool DeleteNeoTocolytics(TableRow row);   
        bool InsertNeoMembranes(TableRow row); 
        bool DeleteNeoMembranes(TableRow row);   
        bool InsertNeoEyecare(TableRow row);
        bool DeleteNeoEyecare(TableRow row);
        bool IsPatient(decimal? ptid);
        /// <summary>
        /// The two overloads differ only in columnToBeUpdatedWithIdentity, the name of a further
        /// column passed with the row. SaveRelativeDetails below splits the same way.
        /// </summary>
        bool SavePatientDetails(TableRow patientDetails, string criteriaColumn, string tableName);
        bool SavePatientDetails(TableRow patientDetails, string criteriaColumn, string tableName, string columnToBeUpdatedWithIdentity);
        bool SaveRelativeDetails(TableRow patientRelative, string criteriaColumn, string tableName);
        bool SaveRelativeDetails(TableRow patientRelative, string criteriaColumn, string tableName, string columnToBeUpdatedWithIdentity);
        bool DeletePatientDetails(decimal patientId);
        bool DeleteRelativeDetails(decimal relativeId);
        bool DeleteAssociatedRelativeDetails(decimal relatedPTID);
        bool DeleteNeonatalApgarDetails(decimal neonatalApgarId);
        /// <summary>
        /// Returns the attachment content as a raw byte array looked up by a decimal id.
        /// </summary>
        byte[] GetAttachmentContent(decimal id);
        /// <summary>
        /// Returns a decimal rather than a bool. The caller supplies the deleted flag, the user id
        /// and the record date.
        /// </summary>
        decimal DeleteEkgImportAttachment(decimal id,decimal deletedFlag, decimal userId, System.DateTime recordDate);
        /// <summary>
        /// Criteria are a string-keyed dictionary of values. GetDataTable below takes the same
        /// shape but returns a DataTable instead of one TableRow.
        /// </summary>
        TableRow GetTableRow(string tableName, Dictionary<string, object> criteria);
        bool IsInjuryAssessmentPerformed(decimal patientId);
        DataTable GetDataTable(string tableName, Dictionary<string, object> criteria);
        IEnumerable<PatientDetails> GetRelatednokInformation(decimal? relatedPrid);

        /// <summary>
        /// Takes no filter argument and returns a plain LookupValue array.
        /// </summary>
        LookupValue[] GetRelativeLookup();
        bool UpdateBrachialPulseRecord(decimal? prid);
        bool SavePRNegative(TableRow row, string tableName, string criteriaColumn, string columnToBeUpdatedWithIdentity);
        IEnumerable<MultiSelectionTable> GetPertinentTableRecord(string tableName, decimal? prid, string lookupName);
        /// <summary>
        /// The V2 and V3 readers share the same signature, including a criteria string, so only
        /// their names tell them apart.
        /// </summary>
        IEnumerable<MultiSelectionTable> GetNeuroMentalPertinentTableRecordV2(string tableName, decimal? prid, string lookupName, string criteria);
        IEnumerable<MultiSelectionTable> GetNeuroMentalPertinentTableRecordV3(string tableName, decimal? prid, string lookupName, string criteria);
        IEnumerable<MultiSelectionTable> GetExamHeartTonePertinentTableRecord(string tableName, decimal? prid, int bodyPart, string lookupName);
        bool DeleteBarriers(TableRow row);
        bool InsertBarriers(TableRow row);
        IEnumerable<EmailDetail> GetEmailInformation(decimal? prid, decimal? ptid);
        IEnumerable<PhoneDetails> GetPhoneInformation(decimal? prid, decimal? ptid);
        bool DeleteEmailDetails(decimal emailDetailsId);
        bool DeletePhoneDetails(decimal phoneDetailsId);
        DataTable GetAssignRoomForChartTitle(decimal? prid);
        DataTable GetCrewMembers(decimal? prid);
        /// <summary>
        /// The upper-case Get_ and SAVE_ pair takes the same criteriaColumn, tableName and
        /// identity-column arguments as the longer SavePatientDetails overload.
        /// </summary>
        TableRow Get_HOSPSTATUS_PR_DETAILS(decimal? patientId);
        bool SAVE_HOSPSTATUS_PR_DETAILS(TableRow patientDetails, string criteriaColumn, string tableName, string columnToBeUpdatedWithIdentity);
        /// <summary>
        /// This method and GetMaxEmailIdSeq take non-nullable prid and ptid, unlike
        /// GetPhoneInformation and GetEmailInformation.
        /// </summary>
        decimal GetMaxphoneNumberSeq(decimal prid, decimal ptid);
        decimal GetMaxEmailIdSeq(decimal prid, decimal ptid);
        /// <summary>
        /// Both methods return void, so callers get no success flag. The tables to clear are passed
        /// as an array of names, keyed by ptid here and by prid in the next method.
        /// </summary>
        void DeletePatientFromPatientTables(decimal ptid, string[] tables);
        void DeletePatientFromPrPatientTables(decimal prid, string[] tables);
    }
}
