using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;

namespace pelsaZo.Application.Services.Interfaces
{
    public interface IAcnPhoneCallbackService
    {
        /// <summary>
        /// To get the service details
        /// </summary>
        TableRow ServiceDetails { get; }

        /// <summary>
        /// To get row fom the any table based on search criteria
        /// </summary>
        /// <param name="tableName"> String tableName </param>
        /// <param name="criteria"> Dictionary criteria </param>
        TableRow GetTableRow(string tableName, Dictionary<string, object> criteria);

        /// <summary>
        /// To update the Patient Details
        /// </summary>
        /// <param name="patientDetails">TableRow patientDetils</param>
        /// <param name="criteriaColumn">string criteriaColumn</param>
        /// <param name="tableName">string tableName</param>
        /// <param name="columnToBeUpdatedWithIdentity">string columnToBeUpdatedWithIdentity</param>
        bool SavePatientDetails(TableRow patientDetails, string criteriaColumn, string tableName, string columnToBeUpdatedWithIdentity);

        /// <summary>
        /// To delete the row from Acn Phone Detail table
        /// </summary>
        /// <param name="prid">decimal prid</param>
        /// <param name="sqlIVId">object sqlIVId</param>
        bool DeleteTableRowBySqlIVId(decimal prid, object sqlIVId);

        /// <summary>
        /// To get max seq from Acn Phone Detail table
        /// </summary>
        /// <param name="prid">decimal prid</param>
        decimal GetMaxSeq(decimal prid);

        /// <summary>
        /// To get max seq for Meds from patient med table
        /// </summary>
        /// <param name="prid">decimal prid</param>
        decimal GetMaxSeqMeds(decimal prid);

        /// <summary>
        /// To delete the row from PatientChartMeds table
        /// </summary>
        /// <param name="prid">decimal prid</param>
        /// <param name="sqlMedsId">object sqlMedsId</param>
        bool DeleteTableRowBySqlMedsId(decimal prid, object sqlMedsId);

        /// <summary>
        /// To get data for IV List View from Acn Phone Details Table
        /// </summary>
        /// <param name="patientId">decimal patientId</param>
        ObservableCollection<PatientChartMedsIV> GetIVDataASDataView(decimal patientId);

        /// <summary>
        /// To get data for Meds List View from Patient Chart Meds Table
        /// </summary>
        /// <param name="patientId">decimal patientId</param>
        ObservableCollection<PatientChartMedsIV> GetMedsDataASDataView(decimal patientId);

        /// <summary>
        /// To get the MEDs and IV Details.
        /// </summary>
        ObservableCollection<object> GetMedsIVDetails(decimal prid);

        /// <summary>
        /// To get the Meds and IV Details based on the Search.
        /// </summary>
        ObservableCollection<Meds> MedsIVSearchDetails { get; }

        /// <summary>
        /// To get data from the MedsTable.
        /// </summary>
        DataTable GetMedsMedSeq(decimal medSeq);

        /// <summary>
        /// To get data from the Iv Table
        /// </summary>
        ObservableCollection<object> GetIVDetails(decimal prid);

        /// <summary>
		/// To insert meds and iv details
		/// </summary>
		/// <param name="prid"> decimal prid</param>
        bool InsertMedsIVDetails(decimal prid, ObservableCollection<object> originalRecord);

        /// <summary>
        /// To get max seq for the new record when user clicks the add button
        /// </summary>
        decimal GetMaxSeqOriginal();
    }
}
