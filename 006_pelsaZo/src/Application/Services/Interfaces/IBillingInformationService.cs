using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using System.Collections.Generic;
using System.Data;

namespace pelsaZo.Application.Services.Interfaces
{
	/// <summary>
	/// This service handles the queueing of the questions and control measures
	/// depending upon the answers provided.
	/// </summary>
	public interface IBillingInformationService
	{
		/// <summary>
		/// To update the Patient Details
		/// </summary>
		/// <param name="patientDetails">TableRow patientDetils</param>
		/// <param name="criteriaColumn">string criteriaColumn</param>
		/// <param name="tableName">string tableName</param>
		/// <param name="columnToBeUpdatedWithIdentity">string columnToBeUpdatedWithIdentity</param>
		bool SavePatientDetails(TableRow patientDetails, string criteriaColumn, string tableName, string columnToBeUpdatedWithIdentity);

		/// <summary>
		/// Calls the COS to delete billing details from table.
		/// </summary>
		/// <param name="billingId">billing id</param>
		/// <returns>bool</returns>
		bool DeleteBillingDetails(decimal billingId);

		/// <summary>
		/// Gets the existing record to edit.
		/// </summary>
		/// <param name="billingId">Selected Id</param>
		/// <returns>Returns the table row</returns>
		TableRow GetEditableBillingDetails(decimal? billingId);

		/// <summary>
		/// Gets the NPP record to edit.
		/// </summary>
		/// <param name="prid">prid</param>
		TableRow GetEditableNppDetails(decimal? prid);

		/// <summary>
		/// Gets the PatientRecord record to edit.
		/// </summary>
		/// <param name="prid">prid</param>
		TableRow GetEditablePatientRecordDetails(decimal? prid);

		/// <summary>
		/// Gets the PaymentMethod record to edit.
		/// </summary>
		/// <param name="prid">prid</param>
		TableRow GetPrimaryPaymentDetails(decimal? prid);

		/// <summary>
		/// Used to get insured details.
		/// </summary>
		IEnumerable<LookupValue> GetInsuredDetails(decimal? prid);

		/// <summary>
		/// Used to get insured details.
		/// </summary>
		IEnumerable<LookupValue> GetPriorAuthorizationDetails(decimal? prid);

		/// <summary>
		/// To get the billing information for editing.
		/// </summary>
		IEnumerable<PatientBillingDetails> GetBillingInformation(decimal? prid);

		/// <summary>
		/// To get max date created for NPP History.
		/// </summary>
		DataTable GetNPPHistoryInformation(decimal? ptid);

		/// <summary>
		/// To get the payment details from table.
		/// </summary>
		/// /// <param name="prid">current chart id</param>
		/// <param name="primaryPaymentMethod">payment method</param>
		void InsertPaymentDetails(decimal? prid, object primaryPaymentMethod);
		
		/// <summary>
		/// To get the payment details from table.
		/// </summary>
		/// /// <param name="prid">current chart id</param>
		/// <param name="primaryPaymentMethod">payment method</param>
		void UpdatePaymentDetails(decimal? prid, object primaryPaymentMethod);

        /// <summary>
        /// Used to delete the reason from the table.
        /// </summary>
        /// <param name="row">delete reason</param>
        /// <returns>Returns true if the record is deleted or vice versa.</returns>
		bool DeleteRow(TableRow row);

        /// <summary>
        /// Used for editing PCCS Reason.
        /// </summary>
        /// <param name="prid">Current chart prid.</param>
        /// <returns>Returns the Reason details.</returns>
		TableRow GetEditablePCSReason(decimal? prid);

        /// <summary>
        /// Used to get PCCS Reason details.
        /// </summary>
        /// <param name="prid">Current chart prid.</param>
        /// <returns>Returns the Reason details.</returns>
		DataTable GetPCSReason(decimal? prid);

        /// <summary>
        /// Used to save the Reason.
        /// </summary>
        /// <param name="row">Selected row to be saved.</param>
        /// <returns>Returns true or false.</returns>
		bool InsertPCSReason(TableRow row);

        /// <summary>
        /// Used to delete the Reason.
        /// </summary>
        /// <param name="row">Selected row to be deleted.</param>
        /// <returns>Returns true or false.</returns>
		bool DeletePCSReason(TableRow row);
    }
}
