/*
 * Loads lookup lists of display/value pairs for units, users, bases, unit types, shifts and
 * monitors, plus a single monitor serial number, through the injected IDatabase. Each list method
 * runs a named query from LookupQueriesResource inside a Tracer scope. It maps every row's first
 * column to Display and its second column to Value, then copies the rows into an array before the
 * scope closes. The instance holds only the database handle set in the constructor, so its methods
 * can be called in any order.
 */
using System;
using System.Data;
using pelsaZo.Data.Gateways.Interfaces;
using pelsaZo.Framework.Data;
using pelsaZo.Domain;
using System.Linq;

namespace pelsaZo.Data.Gateways
{
    /// <summary>
    /// Nothing is cached between calls, so every method call issues a fresh query and returns a new
    /// array.
    /// </summary>
    internal class UnitSettingsGateway : IUnitSettingsGateway
    {

        /// <summary>
        /// Set once by the constructor and used by every method; nothing in the class reassigns it.
        /// </summary>
        private IDatabase _database;
        /// <summary>
        /// Stores the handle as given with no null check, so a null database only fails later, when
        /// a method calls CreateCommand on it.
        /// </summary>
        public UnitSettingsGateway(IDatabase database)
        {
            _database = database;
        }
        private const string GetAllUnitsQuery = @"Select 
                                                 UNIT_ID,
                                                 UNIT_LOCAL_ID
                                          From 
                                                UNITS
                                          Where 
                                                (HIDDEN IS NULL OR HIDDEN !=1)
                                          Order by
                                                UNIT_LOCAL_ID";

        private const string GetAllBasesQuery = @"Select 
                                                 ID,
                                                 NAME
                                          From 
                                                BASES
                                          Where 
                                               (HIDDEN IS NULL OR HIDDEN !=1)
                                          Order by
                                                NAME";

        private const string GetAllUnitTypesQuery = @"Select 
                                                 ID,
                                                 NAME
                                          From 
                                                TB_UNIT_STAFFING
                                          Where 
                                                CHARTABLE =1
                                          Order by
                                                NAME";

        private const string GetAllShiftsQuery = @"Select 
                                                 ID,
                                                 NAME
                                          From 
                                                TB_PRSHIFT
                                          Where 
                                                (HIDDEN IS NULL OR HIDDEN !=1)
                                          Order by
                                                NAME";

        /// <summary>
        /// The mapping depends on column position, not column name: column 0 becomes the text shown
        /// and column 1 becomes the stored value.
        /// </summary>
        public LookupValue[] GetAllUnits()
        {
            // ToArray runs inside the using block, so all rows are read before the Tracer is
            // disposed and the trace covers the whole read.
            using (new Framework.Tracer("UnitSettingsGateway-GetAllUsers"))
            {
                return _database.CreateCommand(LookupQueriesResource.UNITS).AsResult(p =>
                {
                    // Example: a row ("Unit 7", 42) becomes Display "Unit 7" and Value 42 boxed as
                    // object, so callers must cast Value back to whatever type the query returns.
                    return new LookupValue
                    {
                        Display = p.GetValue<string>(0),
                        Value = p.GetValue<object>(1)
                    };
                }).ToArray();
            }
        }
        /// <summary>
        /// Same row mapping and tracing as GetAllUnits, run against the users lookup query.
        /// </summary>
        public LookupValue[] GetAllUsers()
        {
            using (new Framework.Tracer("UnitSettingsGateway-GetAllUsers"))
            {
                return _database.CreateCommand(LookupQueriesResource.USERS).AsResult(p =>
                {
                    return new LookupValue
                    {
                        Display = p.GetValue<string>(0),
                        Value = p.GetValue<object>(1)
                    };
                }).ToArray();
            }
        }
        /// <summary>
        /// Same two-column mapping, applied to the bases lookup query.
        /// </summary>
        public LookupValue[] GetAllBases()
        {
            using (new Framework.Tracer("UnitSettingsGateway-GetAllBases"))
            {
                return _database.CreateCommand(LookupQueriesResource.BASES).AsResult(p =>
                {
                    return new LookupValue
                    {
                        Display = p.GetValue<string>(0),
                        Value = p.GetValue<object>(1)
                    };
                }).ToArray();
            }
        }
        /// <summary>
        /// Same mapping, applied to the unit types lookup query.
        /// </summary>
        public LookupValue[] GetAllUnitTypes()
        {
            using (new Framework.Tracer("UnitSettingsGateway-GetAllUnitTypes"))
            {
                return _database.CreateCommand(LookupQueriesResource.UNITTYPES).AsResult(p =>
                {
                    return new LookupValue
                    {
                        Display = p.GetValue<string>(0),
                        Value = p.GetValue<object>(1)
                    };
                }).ToArray();


            }
        }
        /// <summary>
        /// Same mapping, applied to the shifts lookup query.
        /// </summary>
        public LookupValue[] GetAllShifts()
        {
            using (new Framework.Tracer("UnitSettingsGateway-GetAllShifts"))
            {
                return _database.CreateCommand(LookupQueriesResource.SHIFTS).AsResult(p =>
                {
                    return new LookupValue
                    {
                        Display = p.GetValue<string>(0),
                        Value = p.GetValue<object>(1)
                    };
                }).ToArray();


            }
        }
        /// <summary>
        /// Same mapping, applied to the service monitors lookup query.
        /// </summary>
        public LookupValue[] GetAllMonitors()
        {
            using (new Framework.Tracer("UnitSettingsGateway-GetAllMonitors"))
            {
                return _database.CreateCommand(LookupQueriesResource.SERVICEMONITORS).AsResult(p =>
                {
                    return new LookupValue
                    {
                        Display = p.GetValue<string>(0),
                        Value = p.GetValue<object>(1),
                    };
                }).ToArray();


            }
        }
        /// <summary>
        /// Returns one value rather than a list: the serial number for a single monitor id, read as
        /// a scalar string.
        /// </summary>
        public string GetMonitorSerialNumber(int id)
        {
            using (new Framework.Tracer("UnitSettingsGateway-GetMonitorsSerialNumber"))
            {
                // The query comes from the telviRo GatewayQueriesResource, not
                // LookupQueriesResource, and the int id is widened to an Int64 parameter named
                // @ID.
                return _database.CreateCommand(telviRo.Data.Gateways.GatewayQueriesResource.GetMonitorSerial)
                   .AddParameter("@ID", System.Data.DbType.Int64, id).AsScalar<string>();
            }
        }
    }
}
