/*
 * Declares patient information reads and writes. It covers details and neonatal scores by
 * patientId; relatives, phones and emails by optional prid and ptid; MOLST entries and EKG
 * attachments; and several MultiSelectionTable reads that differ by table name, lookup name and an
 * extra filter.
 */
using pelsaZo.Domain;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;

namespace pelsaZo.Data.Gateways.Interfaces
{
    public interface IPatientInformationGateway
    {
        IEnumerable<EmailDetail> GetEmailInformation(decimal? prid, decimal? ptid);

        PatientDetails GetPatientDetails(decimal patientId);

        PatientNeonatalApgar GetPatientNeonatalApgarDetails(decimal patientId);

        IEnumerable<PatientDetails> GetRelativeInformation(decimal? prid);

        IEnumerable<PhoneDetails> GetPhoneInformation(decimal? prid, decimal? ptid);

        IEnumerable<PatientNeonatalApgar> GetNeonatalApgarInformation(decimal? ptid);

        PMHX[] GetMOLSTDetails(decimal? prid, decimal? ptid);

        PMHX[] GetMOLSTSearchDetails();

        bool DeleteMOLST(long icd9Id);

        bool InsertMOLST(decimal? prid, decimal? ptid, string name);

        ObservableCollection<EkgImportAttachment> GetEkgImportAttachment(decimal prid);

        IEnumerable<MultiSelectionTable> GetTableRecord(String tableName, Decimal? prid, String lookupName);

        /// <summary>
        /// Both maximum reads take prid and ptid together, so each maximum is scoped to one record
        /// and patient pair.
        /// </summary>
        decimal GetMaxphoneNumberSeq(decimal prid, decimal ptid);

        decimal GetMaxEmailIdSeq(decimal prid, decimal ptid);

        /// <summary>
        /// Takes the deleted flag, user and record date along with the id, and returns a decimal
        /// rather than a bool.
        /// </summary>
        decimal DeleteEkgImportAttachment(decimal id, decimal deletedFlag, decimal userId, System.DateTime recordDate);

        /// <summary>
        /// Returns attachment content as a byte array by id, apart from the ObservableCollection
        /// that GetEkgImportAttachment returns.
        /// </summary>
        byte[] GetAttachmentContent(decimal id);

        IEnumerable<PatientDetails> GetRelatednokInformation(decimal? relatedPrid);

        bool IsInjuryAssessmentPerformed(decimal patientId);

        LookupValue[] GetRelativeLookup();

        bool UpdateBrachialPulseRecord(decimal? prid);

        IEnumerable<MultiSelectionTable> GetPertinentTableRecord(string tableName, decimal? prid, string lookupName);

        /// <summary>
        /// The V2 and V3 reads share one signature with an extra criteria string, and the heart
        /// tone read adds an int bodyPart. Choosing among them is left to the caller.
        /// </summary>
        IEnumerable<MultiSelectionTable> GetNeuroMentalPertinentTableRecordV2(string tableName, decimal? prid, string lookupName, string criteria);

        IEnumerable<MultiSelectionTable> GetNeuroMentalPertinentTableRecordV3(string tableName, decimal? prid, string lookupName, string criteria);

        IEnumerable<MultiSelectionTable> GetExamHeartTonePertinentTableRecord(string tableName, decimal? prid, int bodyPart, string lookupName);

        /// <summary>
        /// These two reads return DataTables rather than domain objects, so callers read columns by
        /// name.
        /// </summary>
        DataTable GetAssignRoomForChartTitle(decimal? prid);

        DataTable GetCrewMembers(decimal? prid);
    }
}
