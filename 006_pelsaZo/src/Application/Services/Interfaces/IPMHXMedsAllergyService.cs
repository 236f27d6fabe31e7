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
    /// This interface is used to manage the Past Medical History/Medications/Allergies data.
    /// </summary>
    public interface IPMHXMedsAllergyService 
    {
        #region PAST MEDICAL HISTORY


        /// <summary>
        /// Returns the ICD9 layout setting as a number, not a flag.
        /// </summary>
        decimal IsICD9Layout();

        /// <summary>
        /// True when medications use the extended layout with dose, unit, route and frequency.
        /// </summary>
        bool IsExtendedLayout();

        /// <summary>
        /// The PMHX methods come in normal and ICD9 layout pairs; a caller must use the pair that
        /// matches IsICD9Layout.
        /// </summary>
        ObservableCollection<PMHX> GetPMHXDetailsForNormalLayout(decimal prid);

        /// <summary>
        /// Gets or Sets the PMHX Details based on Search Criteria
        /// </summary>
        ObservableCollection<PMHX> PMHXSearchDetailsForNormalLayout { get; }

        /// <summary>
        /// Returns the ICD9 coded history entries for the presentation.
        /// </summary>
        ObservableCollection<PMHX> GetPMHXDetailsForIcd9Layout(decimal prid);

        /// <summary>
        /// Gets or Sets the PMHX Icd9 Details(for icd9 layout) based on Search Criteria
        /// </summary>
        ObservableCollection<PMHX> PMHXSearchDetailsForIcd9Layout { get; }

        /// <summary>
        /// View Descriptions for PMHX Search Icd9 Details Layout
        /// </summary>
        ObservableCollection<PMHX> PMHXSearchDetailsForIcd9LayoutShort { get; }

        #endregion PAST MEDICAL HISTORY

        #region MEDICATIONS

        /// <summary>
        /// GetMeds Data for the Simple Layout
        /// </summary>
        /// <param name="prid"></param>
        /// <returns></returns>
        ObservableCollection<Meds> GetMedsDetailsForSimpleLayout(decimal prid);

        /// <summary>
        /// Gets the Meds Search Details if the layout is a normal one(No Extended Params used)
        /// </summary>
        ObservableCollection<Meds> MedsSearchDetails { get; }

        /// <summary>
        /// GetmEDS Data for the Extended Layout
        /// </summary>
        /// <param name="prid"></param>
        /// <returns></returns>
        ObservableCollection<Meds> GetMedsDetailsForExtendedLayout(decimal prid);

        /// <summary>
        /// Gets the Doses for the Meds with Extended Layout
        /// </summary>
        ObservableCollection<Meds> MedsDoseUnitSearchDetails { get; }

        /// <summary>
        /// Gets the Routes for the Meds with Extended Layout
        /// </summary>
        ObservableCollection<Meds> MedsRouteSearchDetails { get; }

        /// <summary>
        /// Gets the Meds Search For Frequency Coded with Extended Layout
        /// </summary>
        ObservableCollection<Meds> MedsFrequencyCodedSearchDetails { get; }

        /// <summary>
        /// Gets the ICD10 Search Details
        /// </summary>
        ObservableCollection<PMHX> PMHXSearchDetailsForICD10Layout { get; }

        #endregion MEDICATIONS

        #region ALLERGIES

        /// <summary>
        /// Get the Allergy Details
        /// </summary>
        /// <param name="prid"></param>
        /// <returns></returns>
        ObservableCollection<Allergy> GetAllergyDetails(decimal prid);

        /// <summary>
        /// Gets or Sets the Allergy Details
        /// </summary>
        ObservableCollection<Allergy> AllergySearchDetails { get; }

        /// <summary>
        /// Common method to get the emergency Information from PRMain based upon the passed prid
        /// </summary>
        /// <param name="prid">Presentation Id</param>
        /// <returns></returns>
        BasePMHXMedsAllergy GetEmergencyInfoFromPRMain(decimal prid);

        #endregion ALLERGIES


        /// <summary>
        /// Returns the lookup values of the named type.
        /// </summary>
        IEnumerable<LookupValue> GetLookupFor(string lookupType);

        /// <summary>
        /// Returns the first Obtained From row for a code Id.
        /// </summary>
        TableRow GetFirstObtainedFromCode(decimal Id);

        /// <summary>
        /// Gets the Observed From Allergy here prid param need to be passwd
        /// </summary>
        /// <param name="prid"></param>
        /// <returns></returns>
        TableRow GetEditableObtainedFromDetails(decimal? prid);

        /// <summary>
        /// Obtained FRom for Allergy
        /// </summary>
        /// <param name="prid"></param>
        /// <returns></returns>
        DataTable GetObtainedFromDetails(decimal? prid);

        /// <summary>
        /// Deletes the Obtained from for Allergy
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        bool DeleteObtainedFrom(TableRow row);

        /// <summary>
        /// Insert the Observed From for Allergy
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        bool InsertObtainedFrom(TableRow row);

        /// <summary>
        /// Insert PMHX details for the normal layout
        /// </summary>
        /// <param name="prid"></param>
        /// <param name="coded"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        bool InsertPMHXDetailsForNormalLayout(decimal prid, decimal coded, string name);

        /// <summary>
        /// Delete the PMHXDetails for the normal layout
        /// </summary>
        /// <param name="pmhxId"></param>
        /// <returns></returns>
        bool DeletePMHXDetailsForNormalLayout(long pmhxId);

        /// <summary>
        /// Insert the PMHx details for the icd9 layout
        /// </summary>
        /// <param name="prid"></param>
        /// <param name="id"></param>
        /// <param name="icd9Type"></param>
        /// <returns></returns>
        bool InsertPMHXDetailsForICD9Layout(decimal prid, decimal id, string icd9Type);

        /// <summary>
        /// Delete the PMHXDetails for the Icd9 layout
        /// </summary>
        /// <param name="icd9Id"></param>
        /// <returns></returns>
        bool DeletePMHXDetailsForICD9Layout(long icd9Id);

        /// <summary>
        /// Delete the PMHXDetails by the Original Layout
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        bool DeletePMHXDetailsForNone(decimal id);

        /// <summary>
        /// Insert MEDS details for the normal layout
        /// </summary>
        /// <param name="prid"></param>
        /// <param name="coded"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        bool InsertMedsDetailsForSimpleLayout(decimal prid, decimal coded, string name);

        /// <summary>
        /// Delete the MedsDetails for the Normal layout
        /// </summary>
        /// <param name="medsId"></param>
        /// <returns></returns>
        bool DeleteMedsDetailsForSimpleLayout(long medsId);

        /// <summary>
        /// Deletes all the Meds detail for the Normal layout
        /// </summary>
        /// <param name="prid"></param>
        /// <returns></returns>
        bool DeleteAllMedsDetailsForSimpleLayout(decimal? prid);

        /// <summary>
        /// Insert the Meds details for the extended layout
        /// </summary>
        /// <param name="prid"></param>
        /// <param name="name"></param>
        /// <param name="coded"></param>
        /// <param name="dose"></param>
        /// <param name="doseUnit"></param>
        /// <param name="route"></param>
        /// <param name="frequencyCoded"></param>
        /// <returns></returns>
        bool InsertMedsDetailsForExtendedLayout(string name, decimal? coded, decimal? dose, decimal? doseUnit, decimal? prid, decimal? route, decimal? frequencyCoded);

        /// <summary>
        /// Update the Meds Detail based upon the Id for the Extended Layout
        /// </summary>
        /// <param name="medsId"></param>
        /// <param name="name"></param>
        /// <param name="coded"></param>
        /// <param name="dose"></param>
        /// <param name="doseUnit"></param>
        /// <param name="route"></param>
        /// <param name="frequencyCoded"></param>
        /// <returns></returns>
        bool UpdateMedsDetailsForExtendedLayout(decimal medsId, string name, decimal? coded, decimal? dose, decimal? doseUnit, decimal? route, decimal? frequencyCoded);

        /// <summary>
        /// Insert the Allergy details
        /// </summary>
        /// <param name="prid"></param>
        /// <param name="coded"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        bool InsertAllergyDetails(decimal prid, decimal coded, string name);

        /// <summary>
        /// Deletes the Allergy details
        /// </summary>
        /// <param name="allergyId"></param>
        /// <returns></returns>
        bool DeleteAllergyDetails(long allergyId);

        /// <summary>
        /// Delete the Allernergy details
        /// </summary>
        /// <param name="prid"></param>
        /// <returns></returns>
        bool DeleteAllAllergyDetails(decimal? prid);

        /// <summary>
        /// Update the PMHX details for emergency information
        /// </summary>
        /// <param name="emergencyInfo"></param>
        /// <param name="lastOralIntake"></param>
        /// <param name="prid"></param>
        bool UpdatePRMainForPMHX(object emergencyInfo, DateTime? lastOralIntake, decimal prid);

        /// <summary>
        /// Returns the first row of the named table that matches every criteria column.
        /// </summary>
        TableRow GetTableRow(string tableName, Dictionary<string, object> criteria);

        /// <summary>
        /// Saves a pertinent negative row for this section.
        /// </summary>
        bool SavePRNegative(TableRow row, string tableName, string criteriaColumn, string columnToBeUpdatedWithIdentity);

        /// <summary>
        /// Clears every normal layout history entry for the presentation.
        /// </summary>
        bool DeleteAllPMHXDetailsForNormalLayout(decimal? prid);

        /// <summary>
        /// Clears every ICD9 layout history entry for the presentation.
        /// </summary>
        bool DeleteAllPMHXDetailsForICD9Layout(decimal? prid);

        /// <summary>
        /// Saves a row, writing any new identity into the named column.
        /// </summary>
        bool SaveTableRow(TableRow tableRow, string tableName, string criteriaColumn, string columnToBeUpdatedWithIdentity);

        /// <summary>
        /// Deletes a history entry by id when no layout applies.
        /// </summary>
        bool DeletePMHXDetailsForNormalNone(decimal id);
    }
}
