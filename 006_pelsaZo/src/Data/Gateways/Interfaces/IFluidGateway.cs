/*
 * Returns intake and output Fluid sequences, each read with a cmdfacId that may be null.
 */
using pelsaZo.Domain;
using System.Collections.Generic;

namespace pelsaZo.Data.Gateways.Interfaces
{
    public interface IFluidGateway
    {
        IEnumerable<Fluid> GetFluidsIntakeCollection(decimal? cmdfacId);

        IEnumerable<Fluid> GetFluidsOutputCollection(decimal? cmdfacId);
    }
}
