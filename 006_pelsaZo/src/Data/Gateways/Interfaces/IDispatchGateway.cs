/*
 * Declares setting checks returned as bools, a dispatch read by string id, an audit write, and a
 * string-to-string state lookup.
 */
namespace pelsaZo.Data.Gateways.Interfaces
{
    public interface IDispatchGateway
    {
        bool IsCADEnabled();

        bool GetDispatchDetailsFromPRMain(string dispatchId);

        void SaveAuditCAD(string description);

        bool IsDefaultUnitFilterEnabled();

        bool IsDefaultBaseFilterEnabled();

        string FindStateAbbr(string state);
    }
}
