/*
 * Returns a decimal from GetNextSeq for one prid.
 */
using pelsaZo.Domain;
namespace pelsaZo.Data.Gateways.Interfaces
{
    public interface IStandardLayoutGateway
    {
        decimal GetNextSeq(decimal prid);
    }
}
