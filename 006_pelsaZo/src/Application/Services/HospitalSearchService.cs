/*
 * Implements IHospitalSearchService with no members and no gateway dependency.
 */
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Data.Gateways.Interfaces;
using pelsaZo.Domain;

namespace pelsaZo.Application.Services
{
    class HospitalSearchService : IHospitalSearchService
    {
    }
}
