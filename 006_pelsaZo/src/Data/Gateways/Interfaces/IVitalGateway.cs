/*
 * Declares the vitals data-access contract: medication, procedure, pain-scale and vitals queries,
 * plus lookup lists, sequence numbers and a scale deletion. Most calls are keyed by a decimal
 * prid, often with an event id. Results come back as arrays, LookupValue sequences, nullable
 * decimals or DataTables.
 */
using System;
using System.Collections.Generic;
using pelsaZo.Domain;
using System.Data;

namespace pelsaZo.Data.Gateways.Interfaces
{
    public interface IVitalGateway
    {
        Medications[] GetMedications(decimal eventId, decimal prid);
        Medications[] GetPertinentMedications(decimal eventId, decimal prid);
        IEnumerable<LookupValue> GetPainQualityLookup(decimal dropDownNumber);
        decimal? GetCriticalCareSequence(decimal? prid);
        decimal? GetBloodAdminSequence(decimal? prid, decimal? pta);
        /// <summary>
        /// Takes a query string rather than typed keys, and returns a non-nullable decimal.
        /// </summary>
        decimal GetISCCTVAlue(string query);
        /// <summary>
        /// Takes the procedure and nine field strings, and returns a nullable code.
        /// </summary>
        decimal? GetNEMSIS3ProcedureCode(string Procedure, string Field1, string Field2, string Field3, string Field4, string Field5, string Field6, string Field7, string Field8, string Field9);
        /// <summary>
        /// Takes the same inputs as GetNEMSIS3ProcedureCode plus a leading Command string, and
        /// returns rows rather than one code.
        /// </summary>
        DataTable GetNEMSIS3ProcedureCodeSearch(string Command, string Procedure, string Field1, string Field2, string Field3, string Field4, string Field5, string Field6, string Field7, string Field8, string Field9);
        string GetNemsis3ProcedureCodeText(decimal Nemsis3Code);
        bool DeleteScaleId(decimal? prid, decimal? IdentityColumn);
        IEnumerable<LookupValue> GetCriticalCareStaffAction(decimal? prid);
        IEnumerable<LookupValue> GetCriticalCareAction();
        IEnumerable<LookupValue> GetLookup(string query);
        IEnumerable<LookupValue> GetProcedures(decimal prid, bool isHideByStaff);
        IEnumerable<LookupValue> GetAssessedBy(decimal? prid);
        IEnumerable<LookupValue> GetProcedureCrewId(decimal? prid);
        IEnumerable<LookupValue> GetProcedureRationaleId(string cmdfacId);
        DataTable GetEventIDFromProcedures(string procedureName, DateTime dt, decimal? prid);
        DataTable GetPertinentProcedureRecord(decimal? prid, decimal? eventId);
        DataTable GetPertinentProcedureRecordFromTable();
        DataTable GetPertinetMedicationID(decimal? eventId, decimal? prid);
        DataTable GetEditablePainScale(decimal? eventId, decimal? pridObject, string FieldCriteria, decimal? ScaleId);
        /// <summary>
        /// Callers that omit the two ints pass firstLast 1 and zeroIsInvalid 0.
        /// </summary>
        DataTable GetVitalsData(decimal? prid, string vitalColumn, int firstLast = 1, int zeroIsInvalid = 0);
        /// <summary>
        /// This overload takes a DateTime in place of the firstLast and zeroIsInvalid ints.
        /// </summary>
        DataTable GetVitalsData(decimal? prid, string vitalColumn, DateTime dt);
        DataTable GetVitalsRhythm(decimal? prid, int exclude, int firstLast = 1);

    }

}
