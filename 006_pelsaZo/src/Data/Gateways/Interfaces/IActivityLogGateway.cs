using System.Collections.Generic;
using System.Data;

using pelsaZo.Domain;
using pelsaZo.Data.Repositories;

namespace pelsaZo.Data.Gateways.Interfaces
{
    /// <summary>
    /// Data access for a chart's activities, signatures, signed forms and protocols.
    /// </summary>
    public interface IActivityLogGateway
    {
        /// <summary>
        /// Retrieves all the activities for the patient
        /// </summary>
        /// <param name="patientId">patient's id</param>
        /// <returns>collection of activity</returns>
        Activity[] GetAllActivities(decimal patientId);

        /// <summary>
        /// Deletes an activity from the list
        /// </summary>
        /// <param name="activityDetails">the details of the activity to be deleted</param>
        /// <returns>true if deleted otherwise false</returns>
        bool DeleteActivity(Activity activityDetails);

        /// <summary>
        /// Returns the sequence number of a signed form; null is a possible result.
        /// </summary>
        decimal? GetSignatureFormSequence(decimal? prid, decimal? formId);

        /// <summary>
        /// Same as GetSignatureFormSequence, but for PDF forms.
        /// </summary>
        decimal? GetPdfSignatureFormSequence(decimal? prid, decimal? formId);

        /// <summary>
        /// Returns the pertinent procedure rows for one event.
        /// </summary>
        DataTable GetPertinentProcedure(decimal? patientId, decimal eventId);

        /// <summary>
        /// Returns lookup entries for saved forms on a chart.
        /// </summary>
        IEnumerable<LookupValue> GetSavedFormLookup(decimal? prid);

        /// <summary>
        /// Returns lookup entries for saved PDF forms on a chart.
        /// </summary>
        IEnumerable<LookupValue> GetSavedPdfFormLookup(decimal? prid);

        /// <summary>
        /// Returns lookup entries for edited PDF forms on a chart.
        /// </summary>
        IEnumerable<LookupValue> GetEditedPdfFormLookup(decimal? prid);

        /// <summary>
        /// Returns the signatures that are not PDF based for a form instance.
        /// </summary>
        NonPdfSignature[] GetNonPdfSignatures(decimal? prid, decimal? formId, decimal? sequence);

        PdfSignature GetPdfSignature(decimal? prid, decimal? formId, decimal? sequence);

        /// <summary>
        /// Deletes the signatures of one form instance, chosen by form, chart and sequence.
        /// </summary>
        bool DeleteSignature(decimal? formId, decimal? prid, decimal? sequence);

        bool DeletePdfSignature(decimal? formId, decimal? prid, decimal? sequence);

        /// <summary>
        /// Deletes a single signature row by its row id.
        /// </summary>
        bool DeleteSignature(decimal? signatureRowId);

        /// <summary>
        /// Deletes a single PDF signature row by its row id.
        /// </summary>
        bool DeletePdfSignature(decimal? signatureRowId);

        /// <summary>
        /// Removes all protocol data for the chart.
        /// </summary>
        bool DeleteAllProtocolsData(decimal prid);

        /// <summary>
        /// Saves a new PDF signature row.
        /// </summary>
        bool SavePdfSignature(TableRow model);

        /// <summary>
        /// Returns the highest PDF form id.
        /// </summary>
        int GetMaxPdfFormId();

        /// <summary>
        /// Returns the PDF signature form id for a form instance.
        /// </summary>
        int GetPdfSignatureFormId(decimal formId, decimal seq, decimal prid);

        /// <summary>
        /// Updates an existing PDF signature row.
        /// </summary>
        bool UpdatePdfSignature(TableRow model);
    }

}
