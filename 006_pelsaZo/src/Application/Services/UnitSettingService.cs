/*
 * Serves lookup lists and a monitor serial number by passing each request straight to the unit
 * settings gateway. Only the table-row read bypasses the gateway and queries DataContext.Current
 * directly by table name.
 */
using System.Collections.Generic;
using System.Linq;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Data.Gateways.Interfaces;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;

namespace pelsaZo.Application.Services
{
    
    internal class UnitSettingService : IUnitSettingService
    {
        private readonly IUnitSettingsGateway unitSettingsGateway;

        public UnitSettingService(IUserService userService, IUnitSettingsGateway unitSettingsGateway)
        {
            this.unitSettingsGateway = unitSettingsGateway;
        }

        public LookupValue[] GetAllUsers()
        {
            return unitSettingsGateway.GetAllUsers();
        }

        public LookupValue[] GetAllUnits()
        {
            return unitSettingsGateway.GetAllUnits();
        }

        public LookupValue[] GetAllBases()
        {
            return unitSettingsGateway.GetAllBases();
        }

        public LookupValue[] GetAllUnitType()
        {
            return unitSettingsGateway.GetAllUnitTypes();
        }

        public LookupValue[] GetAllShifts()
        {
            return unitSettingsGateway.GetAllShifts();
        }
        public LookupValue[] GetAllMonitors()
        {
            return unitSettingsGateway.GetAllMonitors();
        }

        /// <summary>
        /// Id must be decimal integer text, for example "12" becomes 12; int.Parse throws on null,
        /// empty or non-numeric text before the gateway is reached.
        /// </summary>
        public string GetMonitorSerialNumber(string Id)
        {
            int MonitorID = int.Parse(Id);
            return unitSettingsGateway.GetMonitorSerialNumber(MonitorID);
        }

        /// <summary>
        /// Returns the first row of tableName. Criteria filter the query only when the dictionary
        /// holds at least one key, so a null or empty dictionary returns the table's first row.
        /// </summary>
        public TableRow GetTableRow(string tableName, Dictionary<string, object> criteria)
        {
            TableRow row;
            if (criteria == null || criteria.Keys.Count == 0)
            {
                row = DataContext.Current.Query(tableName).SelectAllColumns().AsRows().FirstOrDefault();
            }
            else
            {
                row = DataContext.Current.Query(tableName).SelectAllColumns().Where(criteria).AsRows().FirstOrDefault();    
            }

            // When nothing matched, the result is the EmptyRow of a fresh query on the same table,
            // not the null that FirstOrDefault produced.
            if (row != null)
            {
                return row;
            }

            return DataContext.Current.Query(tableName).SelectAllColumns().EmptyRow();
        }
    }
}
