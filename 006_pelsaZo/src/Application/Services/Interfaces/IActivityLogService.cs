using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;

namespace pelsaZo.Application.Services.Interfaces
{
	/// <summary>
	/// This service handles the queueing of the questions and control measures
	/// depending upon the answers provided.
	/// </summary>
	public interface IActivityLogService
	{
		/// <summary>
		/// To get the activities from the activities table.
		/// </summary>
		ObservableCollection<Activity> GetAllActivities(decimal patientId);

		/// <summary>
		/// To delete the Activity details.
		/// </summary>
		bool DeleteActivity(Activity activityDetails);

		/// <summary>
		/// To validate if the repeat Vitals should be will be allowed
		/// </summary>
		bool IsShowRepeatVital();

		/// <summary>
		/// To repeat a vital for the same prid
		/// </summary>
		decimal RepeatVital(decimal prid, decimal eventId);

		/// <summary>
		/// To get editable row for forms
		/// </summary>
		TableRow GetEditableForms(decimal? patientId = null);

		/// <summary>
		/// To get the pertinent procedure
		/// </summary>
		DataTable GetPertinentProcedure(decimal? patientId, decimal eventId);

		/// <summary>
		/// To get editable row of forms for the pdf
		/// </summary>
		TableRow GetEditablePdfForms(decimal? patientId);

		/// <summary>
		/// To get editable row of forms
		/// </summary>
		TableRow GetEditableCustomForm(decimal? id = null);

		/// <summary>
		/// To get form text
		/// </summary>
		TableRow GetFormText(decimal? formId);

		/// <summary>
		/// To get form image
		/// </summary>
		TableRow GetFormImage(decimal? formId);

		/// <summary>
		/// To save the custom form details.
		/// </summary>
		/// <param name="row">row to be saved</param>
		/// <param name="tableName">table name</param>
		/// <param name="criteriaColumn">criteria column name</param>
		/// <param name="columnToBeUpdatedWithIdentity">column to be updated with new Identity</param>
		bool SaveTable(TableRow row, string tableName, string criteriaColumn, string columnToBeUpdatedWithIdentity);

		/// <summary>
		/// To delete the row.
		/// </summary>
		/// <param name="dt">data to be deleted</param>
		/// <param name="tableName">table name</param>
		/// <param name="criteriaColumn">criteria column value</param>
		void DeleteTable(DataTable dt, string tableName, string criteriaColumn);

        /// <summary>
        /// To save the signature.
        /// </summary>
        /// <param name="row">PR signature data to be saved.</param>
        bool SavePdfSignature(TableRow row);

        /// <summary>
        ///  To get the sequence.
        /// </summary>
        /// <param name="prid">current chart prid.</param>
        /// <param name="formId">Current load form.</param>
        /// <returns>Returns the sequence.</returns>
        decimal? GetSignatureFormSequence(decimal? prid, decimal? formId);

        /// <summary>
        ///  To get the pdf sequence.
        /// </summary>
        /// <param name="prid">current chart prid.</param>
        /// <param name="formId">Current load form.</param>
        /// <returns>Returns the sequence.</returns>
        decimal? GetPdfSignatureFormSequence(decimal? prid, decimal? formId);

        /// <summary>
        /// To get the saved form details.
        /// </summary>
        /// <param name="prid">current chart prid.</param>
        /// <returns>Returns the form details.</returns>
        IEnumerable<LookupValue> GetSavedFormLookup(decimal? prid);

        /// <summary>
        /// To get the saved form details.
        /// </summary>
        /// <param name="prid">current chart prid.</param>
        /// <returns>Returns the form details.</returns>
        IEnumerable<LookupValue> GetSavedPdfFormLookup(decimal? prid);

        /// <summary>
        /// To get the complete text.
        /// </summary>
        /// <param name="prid">current chart prid</param>
        /// <returns>Returns the text.</returns>
        IEnumerable<LookupValue> GetEditedPdfFormLookup(decimal? prid);

        /// <summary>
        /// Used to get new signature.
        /// </summary>
        /// <param name="prid">current chart prid.</param>
        /// <param name="formId">current form id.</param>
        /// <param name="sequence">sequence id.</param>
        /// <returns>Returns the record.</returns>
        NonPdfSignature[] GetNonPdfSignatures(decimal? prid, decimal? formId, decimal? sequence);

        /// <summary>
        /// Used to get pdf signatures.
        /// </summary>
        /// <param name="prid">current chart prid.</param>
        /// <param name="formId">current form id.</param>
        /// <param name="sequence">sequence id.</param>
        /// <returns>Returns the record.</returns>
        PdfSignature GetPdfSignature(decimal? prid, decimal? formId, decimal? sequence);

        /// <summary>
        /// To get editable signature.
        /// </summary>
        /// <param name="prid">current chart prid.</param>
        /// <returns>Returns the editable signature. </returns>
        TableRow GetEditableSignature(decimal? prid = null);

        /// <summary>
        /// To get editable values for pdf forms.
        /// </summary>
        /// <param name="id">current signature id.</param>
        /// <returns>Returns the saved values.</returns>
        TableRow GetEditableCustomPdfForm(decimal? id);

        /// <summary>
        /// To delete the signature.
        /// </summary>
        /// <param name="formId">current chart prid.</param>
        /// <param name="prid">current chart prid.</param>
        /// <param name="sequence">current chart sequence.</param>
        /// <returns>Signature sequence.</returns>
        bool DeleteSignature(decimal? formId, decimal? prid, decimal? sequence);

        /// <summary>
        /// To delete pdf signature.
        /// </summary>
        /// <param name="formId">current chart prid.</param>
        /// <param name="prid">current chart prid.</param>
        /// <param name="sequence">current chart sequence.</param>
        /// <returns>Signature sequence.</returns>
        bool DeletePdfSignature(decimal? formId, decimal? prid, decimal? sequence);

        /// <summary>
        /// To delete the signature.
        /// </summary>
        /// <param name="signatureRowId">signature row id</param>
        /// <returns>Returns deleted signature row.</returns>
        bool DeleteSignature(decimal? signatureRowId);

        /// <summary>
        /// To delete the pdf signature.
        /// </summary>
        /// <param name="signatureRowId">signature row id</param>
        /// <returns>Signature sequence.</returns>
        bool DeletePdfSignature(decimal? signatureRowId);

        /// <summary>
        /// To get data from the requested table.
        /// </summary>
        /// <param name="tableName">name of the table.</param>
        /// <param name="criteria">criteria for data selection.</param>
        /// <returns>Returns the data from the table.</returns>
        DataTable GetDataTable(string tableName, Dictionary<string, object> criteria);

        /// <summary>
        /// To Delete the Protocol Data.
        /// </summary>
        /// <param name="prid">prid as decimal</param>
        /// <returns>Return true or false based on delete success.</returns>
        bool DeleteAllProtocolsData(decimal prid);

        /// <summary>
        /// To get Patient Details.
        /// </summary>
        /// <param name="patientId">patient id.</param>
        TableRow GetPatientDetails(decimal? patientId);

        /// <summary>
        /// To get Maxid for pdf forms.
        /// </summary>
        /// <returns>Returns maximum pdf form id.</returns>
        int GetMaxPdfFormId();

        /// <summary>
        /// To get pdf signature form id.
        /// </summary>
        /// <param name="formId">Current Form Id.</param>
        /// <param name="seq">Sequence Id.</param>
        /// <param name="prid">Current chart prid.</param>
        /// <returns></returns>
        int GetPdfSignatureFormId(decimal formId, decimal seq, decimal prid);

        /// <summary>
        /// To edit the signature.
        /// </summary>
        /// <param name="model">current record</param>
        /// <returns>Saved Signature details.</returns>
        bool UpdatePdfSignature(TableRow model);

        /// <summary>
        /// To get the table rows.
        /// </summary>
        /// <param name="tableName">requested table name.</param>
        /// <param name="isNeedBlank">flag to return blank record.</param>
        /// <returns>Returns table row.</returns>
        TableRow GetTableRow(string tableName, bool isNeedBlank);

        /// <summary>
        /// To get max value for non-pdf signature.
        /// </summary>
        /// <param name="query">query to execute</param>
        /// <returns>Db Value.</returns>
        decimal GetMaxID(string query);

        /// <summary>
        /// To get the essential fields of a service.
        /// </summary>
        /// <param name="prid">current chart prid</param>
        /// <param name="customFormData">set of fields to be searched</param>
        /// <returns>Returns the essential fields.</returns>
        Dictionary<string, string> GetCustomFormResult(decimal? prid, HashSet<string> customFormData);
    }
}
