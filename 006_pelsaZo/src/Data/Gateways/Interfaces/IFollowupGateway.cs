/*
 * Declares follow-up data access keyed mostly by a nullable prid. It covers sequence maxima,
 * report and comment views, and diagnosis, cause-of-injury and ED procedure lists returned as PMHX
 * arrays, along with their inserts and deletes. Deletes take a long icd9Id instead of the prid.
 */
using pelsaZo.Domain;
using System.Collections.Generic;
using System.Data;

namespace pelsaZo.Data.Gateways.Interfaces
{
    public interface IFollowupGateway
    {
        decimal GetMaxExtRptSeq(decimal prid);

        decimal GetMaxCommentSeq(decimal prid);

        ExternalReportData[] GetExtRptDataView(decimal? prid);

        FollowupCommentData[] GetFollowupCommentDataView(decimal? prid);

        PMHX[] GetPMHXSearchDetailsForIcd9Layout();

        PMHX[] GetPrimaryDignosis(decimal? prid);

        PMHX[] GetSecondaryDignosis(decimal? prid);

        bool DeleteDignosis(long icd9Id);

        bool InsertDignosis(decimal? prid, decimal? id, decimal? rank);

        /// <summary>
        /// Returns a raw DataTable rather than typed objects, so callers read its columns by name.
        /// </summary>
        DataTable GetFollowupCommentsEmailSubscribers(decimal? prid);

        /// <summary>
        /// Returns a string, not a bool, so callers interpret the returned text themselves.
        /// </summary>
        string GetPriviledges(decimal? userId, decimal? serviceId, string serviceType, string priviledgeName);

        /// <summary>
        /// Returns a nullable decimal of the same type that GetDefaultILResID takes, so the two
        /// calls chain without conversion.
        /// </summary>
        decimal? GetServiceID(decimal? prid);

        decimal? GetDefaultILResID(decimal? serviceId);

        /// <summary>
        /// The Fill and Delete location methods take no key, so nothing in the call limits them to
        /// one record.
        /// </summary>
        bool FillLocationRefTable();

        bool FillLocationRecTable();

        bool DeleteRecRecord();

        bool DeleteRefRecord();

        List<string> GetRefRecLocationStateList(decimal? prId);

        IEnumerable<LookupValue> GetTraumaCodeLookup(decimal? prid);

        PMHX[] GetCauseOfInjuryDetails(decimal? prid);

        PMHX[] CauseOfInjurySearchDetails();

        PMHX[] CauseOfInjurySearchCodesDetails();

        bool DeleteCauseOfInjury(long icd9Id);

        bool InsertCauseOfInjury(decimal? prid, string name);

        PMHX[] GetEDProcDetails(decimal? prid, string Type);

        PMHX[] EDProcSearchDetails();

        bool DeleteEDProc(long icd9Id);

        bool InsertEDProc(decimal? prid, decimal Id, string Type, string Version);

        bool HasProcError(decimal? prid);

        bool InsertEdDiagnosis(decimal? prid, string Id, string type);

        bool DeleteEdDiagnosis(long icd9Id);

        PMHX[] GetEDDiagnosisDetails(decimal? prid, string type);

        PMHX[] EDDiagnosisSearchDetails();
    }
}
