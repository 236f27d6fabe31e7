/*
 * Declares unit-settings lookups. Units, users, bases, unit types, shifts and monitors each come
 * back as LookupValue arrays, along with a monitor serial number read by monitor id and a generic
 * row reader.
 */
using System.Collections.Generic;
using pelsaZo.Domain;
using pelsaZo.Data.Repositories;

namespace pelsaZo.Application.Services.Interfaces
{
    public interface IUnitSettingService
    {
        LookupValue[] GetAllUnits();
        LookupValue[] GetAllUsers();
        LookupValue[] GetAllBases();
        LookupValue[] GetAllUnitType();
        LookupValue[] GetAllShifts();
        LookupValue[] GetAllMonitors();
        string GetMonitorSerialNumber(string monitorId);
        /// <summary>
        /// Criteria default to null. The default applies only when the call is made through this
        /// interface type.
        /// </summary>
        TableRow GetTableRow(string tableName, Dictionary<string, object> criteria = null);
    }
}
