/*
 * Returns unit, user, base, unit type, shift and monitor lookups as arrays, and a monitor serial
 * number by int Id.
 */
using pelsaZo.Domain;
namespace pelsaZo.Data.Gateways.Interfaces
{
    public interface IUnitSettingsGateway
    {
        LookupValue[] GetAllUnits();

        LookupValue[] GetAllUsers();

        LookupValue[] GetAllBases();

        LookupValue[] GetAllUnitTypes();

        LookupValue[] GetAllShifts();

        LookupValue[] GetAllMonitors();

        string GetMonitorSerialNumber(int Id);
    }
}
