using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using pelsaZo.Data;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;


namespace pelsaZo.Application.Services.Interfaces
{
    /// <summary>
    /// The PatientChartMedsIVService deals with the medications administered by IV and the medications table
    /// </summary>
    public interface IPatientChartMedsIVService 
    {
        /// <summary>
        /// Get the data from the tableName specified for criteria passed
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="criteria"></param>
        /// <returns></returns>
        TableRow GetTableRow(string tableName, Dictionary<string, object> criteria);

        /// <summary>
        /// Saves the ivDetails,MedsDetails,BloodProduct,etc
        /// </summary>
        /// <param name="patientDetails">TRow for Dynamic Insert</param>
        /// <param name="criteriaColumn">Criteria Column for Dynamic Insert</param>
        /// <param name="tableName">Table Name for Dynamic Insert</param>
        /// <returns>True for Success and False for Failure</returns>
        bool SavePatientDetails(TableRow patientDetails, string criteriaColumn, string tableName, string columnToBeUpdatedWithIdentity);

        /// <summary>
        /// Delete by presentation ID with the row key; separate methods exist for IV, medication
        /// and blood product tables.
        /// </summary>
        bool DeleteTableRowBySqlIVId(decimal prid, object sqlIVId);

        /// <summary>
        /// Returns the highest IV sequence for the presentation; the next entry takes the value
        /// above it.
        /// </summary>
        long GetMaxSeq(decimal prid);

        /// <summary>
        /// Returns the highest medication sequence for the presentation.
        /// </summary>
        long GetMaxSeqMeds(decimal prid);

        /// <summary>
        /// Deletes one medication row of the presentation by its key.
        /// </summary>
        bool DeleteTableRowBySqlMedsId(decimal prid, object sqlMedsId);

        /// <summary>
        /// Deletes one blood product row of the presentation by its sequence.
        /// </summary>
        bool DeleteTableRowBySqlBloodProductId(decimal prid, object BloodProductSeq);

        #region INTRAVENOUS ACCESS AND MEDICATIONS

        /// <summary>
        /// Returns the IV entries of the presentation as a list to bind to the UI.
        /// </summary>
        ObservableCollection<PatientChartMedsIV> GetIVDataASDataView(decimal patientId);

        /// <summary>
        /// Returns the medication entries of the presentation as a list to bind to the UI.
        /// </summary>
        ObservableCollection<PatientChartMedsIV> GetMedsDataASDataView(decimal patientId);

        /// <summary>
        /// Returns the blood product entries of the presentation as a list to bind to the UI.
        /// </summary>
        ObservableCollection<PatientChartMedsIV> GetBloodProductAdminASDataView(decimal patientId);

        /// <summary>
        /// Suitable to create record object for crating the query object with big query
        /// </summary>
        /// <param name="prid"></param>
        /// <returns>ObservableCollection<object></returns>
        ObservableCollection<object> GetMedsIVDetails(decimal prid);

        /// <summary>
        /// Gets or sets the Meds IV Search Details
        /// </summary>
        ObservableCollection<Meds> MedsIVSearchDetails { get; }

        /// <summary>
        /// Inserts the record objects built by GetMedsIVDetails for the presentation.
        /// </summary>
        bool InsertMedsIVDetails(decimal prid, ObservableCollection<object> originalRecord);

        /// <summary>
        /// Returns the medication row for one medication sequence.
        /// </summary>
        DataTable GetMedsMedSeq(decimal medSeq);

        /// <summary>
        /// Suitable to create record object for crating the query object with big query
        /// </summary>
        /// <param name="prid"></param>
        /// <returns>ObservableCollection<object></returns>
        ObservableCollection<object> GetIVDetails(decimal prid);


        /// <summary>
        /// Returns the highest sequence across all rows, not one presentation.
        /// </summary>
        decimal GetMaxSeqOriginal();

        /// <summary>
        /// Returns the blood product sequence for the presentation and PTA; both may be null.
        /// </summary>
        long GetBloodAdminSequence(decimal? prid, decimal? pta);

        /// <summary>
        /// Gets the Site Administered for the IV
        /// </summary>
        /// <returns></returns>
        IEnumerable<LookupValue> GetLookupForSiteAdministered(decimal prid);

        /// <summary>
        /// Get ISCC Value from Tbsupportdata table
        /// </summary>
        /// <param name="query">The query value</param>
        /// <returns></returns>
        
        decimal GetISCCTVAlue(string query);

        #endregion
    }
}
