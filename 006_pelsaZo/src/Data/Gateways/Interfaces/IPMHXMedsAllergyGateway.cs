/*
 * Declares data access for history, medications and allergies, with separate method sets per
 * layout: normal, ICD9 or ICD10 for history, and simple or extended for medications. IsICD9Layout
 * and IsExtendedLayout let a caller pick which set to call. Each set has its own detail, search,
 * insert and delete methods. Single deletes take a long row id, while the DeleteAll methods take a
 * nullable prid.
 */
using pelsaZo.Domain;
using System.Collections.Generic;
namespace pelsaZo.Data.Gateways.Interfaces
{
    public interface IPMHXMedsAllergyGateway
    {
        /// <summary>
        /// Returns a decimal rather than a bool, so the caller interprets the number itself.
        /// </summary>
        decimal IsICD9Layout();

        bool IsExtendedLayout();

        List<PMHX> GetPMHXDetailsForNormalLayout(decimal prid);

        List<PMHX> GetPMHXSearchDetailsForNormalLayout();

        List<PMHX> GetPMHXDetailsForIcd9Layout(decimal prid);

        List<PMHX> GetPMHXSearchDetailsForIcd9Layout();

        List<PMHX> GetPMHXSearchDetailsForIcd9LayoutShort();

        List<PMHX> GetPMHXSearchDetailsForICD10Layout();

        List<Meds> GetMedsDetailsForSimpleLayout(decimal prid);

        List<Meds> GetMedsSearchDetails();

        List<Meds> GetMedsDetailsForExtendedLayout(decimal prid);

        List<Meds> GetMedsDoseUnitSearchDetails();

        List<Meds> GetMedsRouteSearchDetails();

        List<Meds> GetMedsFrequencyCodedSearchDetails();

        List<Allergy> GetAllergyDetails(decimal prid);

        List<Allergy> GetAllergySearchDetails();

        BasePMHXMedsAllergy GetEmergencyInfoFromPRMain(decimal prid);

        bool InsertPMHXDetailsForNormalLayout(decimal prid, decimal coded, string name);

        bool DeletePMHXDetailsForNormalLayout(long pmhxId);

        bool InsertPMHXDetailsForICD9Layout(decimal prid, decimal id, string icd9Type);

        bool DeletePMHXDetailsForICD9Layout(long icd9Id);

        bool DeletePMHXDetailsForNone(decimal id);

        bool InsertMedsDetailsForSimpleLayout(decimal prid, decimal coded, string name);

        bool DeleteMedsDetailsForSimpleLayout(long medsId);

        bool DeleteAllMedsDetailsForSimpleLayout(decimal? prid);

        /// <summary>
        /// The extended insert and update take most values as object, so nulls and boxed numbers
        /// both compile; only frequencyCoded is typed, as a nullable decimal. Update picks its row
        /// by medsId and takes no prid.
        /// </summary>
        bool InsertMedsDetailsForExtendedLayout(object name, object coded, object dose, object doseUnit, object prid, object route, decimal? frequencyCoded);

        bool UpdateMedsDetailsForExtendedLayout(object medsId, object name, object coded, object dose, object doseUnit, object route, decimal? frequencyCoded);

        bool InsertAllergyDetails(decimal prid, decimal coded, string name);

        bool DeleteAllergyDetails(long allergyId);

        bool UpdatePRMainForPMHX(object emergencyInfo, System.DateTime? lastOralIntake, decimal prid);

        IEnumerable<LookupValue> GetLookupFor(string lookupType);

        bool DeleteAllPMHXDetailsForNormalLayout(decimal? prid);

        bool DeleteAllPMHXDetailsForICD9Layout(decimal? prid);

        bool DeleteAllAllergyDetails(decimal? prid);

        bool DeletePMHXDetailsForNormalNone(decimal id);
    }
}
