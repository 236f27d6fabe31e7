/*
 * Read access, keyed by patient record id, to phone detail, delta and seat location views, plus
 * their highest sequence numbers.
 */
using pelsaZo.Domain;

namespace pelsaZo.Data.Gateways.Interfaces
{
    public interface IAcnUsedGateway
    {
        AcnPhoneDetail[] GetAcnPhoneDataView(decimal? prid);

        decimal GetMaxSeq(decimal prid);

        decimal GetMaxDeltaSeq(decimal prid);

        decimal GetMaxSeatGroupSeq(decimal prid);

        AcnDeltaDetail[] GetAcnDeltaDataView(decimal? prid);

        AcnSeatLocation[] GetAcnSeatGroupDataView(decimal? prid);
    }
}
