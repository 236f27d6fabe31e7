/*
 * Reads and writes the PR_NFIRS row for a PRID and supplies the lookup lists and single values
 * used to fill it in. Most lookup methods build a UNION query whose first row is a blank entry and
 * hand it to GetLookupValue, which runs it with Dapper and returns an empty list if anything
 * fails. Insert and Update map the schema object's properties onto named parameters. Insert first
 * calls GetSQL_PR_NFIRS_ID to get the next id, computed as the current maximum plus one.
 * GetHospital, GetPrAddress and GetPrMain go through DataContext.Current instead of the connection
 * manager, and return an empty row when their key is null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Dapper;
using pelsaZo.Application;
using pelsaZo.Common;
using pelsaZo.Common.Logger;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Data;
using pelsaZo.Framework.Data.Sqlite;

namespace pelsaZo.Data.Gateways
{
    /// <summary>
    /// Every query here except the three DataContext row fetches opens its connection through the
    /// injected connection manager.
    /// </summary>
    public class NFIRSGateway : Gateways.Interfaces.INFIRSGateway
    {
        private IConnectionManager _connectionManager;

        public NFIRSGateway(IConnectionManager connectionManager)
        {
            // Failing here at construction means no later call can reach a null manager.
            _connectionManager = connectionManager ?? throw new ArgumentNullException(nameof(connectionManager));
        }

        /// <summary>
        /// Removes every PR_NFIRS row carrying the PRID and reports nothing back, so deleting a
        /// PRID that has no row passes silently.
        /// </summary>
        public void Delete(long prid)
        {
            var conn = _connectionManager.OpenConnection();
            var parameters = new { prid };
            var sql = "DELETE FROM PR_NFIRS WHERE PRID = @prid";

            conn.Execute(sql, parameters);
        }

        public IEnumerable<LookupValue> GetActionsTakenCodes()
        {
            // Column names in a UNION come from the first SELECT, so the second SELECT's
            // description, PID and code land by position in Display, Value and FilterValue. The
            // leading row gives a blank choice with a null Value. LIKE 'N' has no wildcard, so it
            // matches only the value N.
            var sql = $"SELECT '' AS [Display], null AS [Value], '' AS [FilterValue] UNION " +
                      $"SELECT [ACTIONS_TAKEN_DESCRIPTION], [ACTIONS_TAKEN_PID], [ACTIONS_TAKEN_CODE] FROM [MD_ACTIONS_TAKEN_CODES] WHERE [IS_DELETED] LIKE 'N' " +
                      $"  AND [HIDDEN] = 0 " +
                      $"  AND [IS_ACTIVE] = 1 ORDER BY [ACTIONS_TAKEN_PID]";

            return GetLookupValue(sql);
        }

        public IEnumerable<LookupValue> GetBoxBookNumbers()
        {
            // Uses the same blank-row-plus-active-rows pattern as the actions-taken list, over the
            // box book table.
            var sql = $"SELECT '' AS [Display], null AS [Value], '' AS [FilterValue] UNION " +
                      $"SELECT [BOX_BOOK_DESC], [BOX_BOOK_PID], [BOX_BOOK_CODE] FROM [MD_BOX_BOOK_NO] WHERE [IS_DELETED] LIKE 'N' " +
                      $"  AND [HIDDEN] = 0 " +
                      $"  AND [IS_ACTIVE] = 1 ORDER BY [BOX_BOOK_PID]";

            return GetLookupValue(sql);
        }

        public IEnumerable<LookupValue> GetCityAndTowns()
        {
            // Unlike the other lists, the blank row's Value here is an empty string rather than
            // null. For city Springfield, state IL, zip 62701, Display becomes "Springfield, IL
            // 62701", Value is just "Springfield", and FilterValue carries "IL".
            var sql = $"SELECT '' AS Display, '' AS [Value], '' AS [FilterValue]" +
                      $" UNION " +
                      $"SELECT city ||','|| ' '|| STATE || ' ' || ZIPCODE AS Display, city AS [Value], STATE AS [FilterValue] FROM {TableStringDeclarations.TB_PRCITY} ORDER BY Display";

            return GetLookupValue(sql);
        }

        public long? GetFDID()
        {
            // ExecuteScalar reads only the first column of the first row, so with several rows in
            // MD_FD_NATIONAL one FDID is returned, and with none the result is null.
            var conn = _connectionManager.GetOpenConnection();

            var sql = $"SELECT FDID_PID FROM [MD_FD_NATIONAL]";

            var fdid = conn.ExecuteScalar<long?>(sql);

            return fdid;
        }

        public TableRow GetHospital(long? hosp_id)
        {
            // A null id yields an empty row shaped like the table rather than null. A non-null id
            // that matches nothing yields null from FirstOrDefault, so callers must handle both
            // cases.
            var prHeader = hosp_id == null ?
                DataContext.Current.Query(TableStringDeclarations.HOSPITAL).SelectAllColumns().EmptyRow() :
                DataContext.Current.Query(TableStringDeclarations.HOSPITAL).SelectAllColumns().Where(new { hosp_id = (long)hosp_id }).AsRows().FirstOrDefault();

            return prHeader;
        }

        public IEnumerable<LookupValue> GetIncidents()
        {
            // Only incident types whose parent code is exactly three characters long make it into
            // the list.
            var sql = $"SELECT '' AS [Display], null AS [Value], '' AS [FilterValue] UNION " +
                        $"SELECT [INCIDENT_DESCRIPTION], [INCIDENT_TYPE_PID], [INCIDENT_TYPE_CODE] FROM [MD_INCIDENT] WHERE [IS_DELETED] LIKE 'N' " +
                        $"  AND [HIDDEN] = 0 " +
                        $"  AND [IS_ACTIVE] = 1 " +
                        $"  AND LENGTH([PARENT_INCIDENT_TYPE_CODE]) = 3 ORDER BY [INCIDENT_TYPE_PID]";

            return GetLookupValue(sql);
        }

        public IEnumerable<LookupValue> GetLocationTypes()
        {
            // Only two columns are selected here, so FilterValue is left unset on every
            // LookupValue from this list.
            var sql = $"SELECT '' AS [Display], null AS [Value] UNION " +
                      $"SELECT [LOCATION], [LOCATION_TYPE_PID] FROM [MD_LOCATION] WHERE [IS_DELETED] LIKE 'N' " +
                      $"  AND [HIDDEN] = 0 " +
                      $"  AND [IS_ACTIVE] = 1 ORDER BY [LOCATION_TYPE_PID]";

            return GetLookupValue(sql);
        }

        public long GetOutcomeNfirsCode(int outcomeId)
        {
            var conn = _connectionManager.GetOpenConnection();
            var parameters = new { outcomeId };
            // Maps an outcome to the CODE of its linked incident type. With Dapper's
            // ExecuteScalar<long>, an outcome with no match comes back as 0 rather than null.
            var sql = $"SELECT ni.[CODE] FROM [TB_PROUTCOME] po " +
                        $"INNER JOIN [TB_NFIRS_INCITYPE] ni on po.[NFIRS] = ni.[ID] " +
                        $"WHERE po.[ID] = @outcomeId";

            return conn.ExecuteScalar<long>(sql, parameters);
        }

        public IEnumerable<LookupValue> GetPropertyTypes()
        {
            // Keeps only property uses whose parent code is three characters long, and sorts by
            // code rather than by PID.
            var sql = $"SELECT '' AS [Display], null AS [Value], '' AS [FilterValue] UNION " +
                      $"SELECT [PROPERTY_USED_DESCRIPTION], [PROPERTY_USED_PID], [PROPERTY_USED_CODE] FROM [MD_PROPERTY_USED] WHERE [IS_DELETED] LIKE 'N' " +
                      $"  AND [HIDDEN] = 0 " +
                      $"  AND [IS_ACTIVE] = 1 " +
                      $"  AND LENGTH([PARENT_PROPERTY_USED_CODE]) = 3 ORDER BY [PROPERTY_USED_CODE]";

            return GetLookupValue(sql);
        }

        public IEnumerable<LookupValue> GetStates()
        {
            // Only states with COUNTRY = 1 are listed, and the GROUP BY folds repeated STATE/NAME
            // pairs into one entry.
            var sql = $"SELECT '' AS [Display], null AS [Value] UNION " +
                      $"SELECT [NAME], [STATE] FROM [TB_STATE] WHERE [COUNTRY] = 1 GROUP BY[STATE], [NAME]";

            return GetLookupValue(sql);
        }

        public long GetServiceId()
        {
            var conn = _connectionManager.OpenConnection();

            // Takes the SERVICE_ID from whichever row the database returns first, and converts it
            // with GetLong.
            var sql = $"SELECT SERVICE_ID FROM SERVICES ";

            return conn.ExecuteScalar(sql).GetLong();
        }

        public TableRow GetPrAddress(long? prid, int? refRec)
        {
            // Both keys are needed to locate an address, so if either is null an empty row comes
            // back instead of a query.
            var prHeader = refRec == null || prid == null ?
                DataContext.Current.Query(TableStringDeclarations.PR_ADDRESS).SelectAllColumns().EmptyRow() :
                DataContext.Current.Query(TableStringDeclarations.PR_ADDRESS).SelectAllColumns().Where(new { prid = (long)prid, refRec = (int)refRec }).AsRows().FirstOrDefault();

            return prHeader;
        }

        public TableRow GetPrMain(long? prid)
        {
            // Follows the same null-key rule as GetPrAddress, with PRID as the only key.
            var prHeader = prid == null ?
                DataContext.Current.Query(TableStringDeclarations.PR_MAIN).SelectAllColumns().EmptyRow() :
                DataContext.Current.Query(TableStringDeclarations.PR_MAIN).SelectAllColumns().Where(new { prid = (long)prid }).AsRows().FirstOrDefault();

            return prHeader;
        }

        public IEnumerable<LookupValue> GetStreetCodes()
        {
            // Street codes follow the standard blank row plus active, visible, non-deleted rows,
            // ordered by PID.
            var sql = $"SELECT '' AS [Display], null AS [Value], '' AS [FilterValue] UNION " +
                      $"SELECT [STREET_CODE_NAME], [STREET_CODE_PID], [STREET_CODE] FROM [MD_STREET_CODE] WHERE [IS_DELETED] LIKE 'N' " +
                      $"  AND [HIDDEN] = 0 " +
                      $"  AND [IS_ACTIVE] = 1 ORDER BY [STREET_CODE_PID]";

            return GetLookupValue(sql);
        }

        public IEnumerable<LookupValue> GetStreetTypes()
        {
            // Street types use the same filters as street codes, over MD_STREET_TYPE.
            var sql = $"SELECT '' AS [Display], null AS [Value], '' AS [FilterValue] UNION " +
                      $"SELECT [STREET_TYPE], [STREET_TYPE_PID], [STREET_TYPE_CODE] FROM [MD_STREET_TYPE] WHERE [IS_DELETED] LIKE 'N' " +
                      $"  AND [HIDDEN] = 0 " +
                      $"  AND [IS_ACTIVE] = 1 ORDER BY [STREET_TYPE_PID]";

            return GetLookupValue(sql);
        }

        /// <summary>
        /// Shared runner for the lookup queries: it expects the SQL to yield Display, Value and
        /// optionally FilterValue columns, which Dapper maps by name onto LookupValue.
        /// </summary>
        public IEnumerable<LookupValue> GetLookupValue(string sql)
        {
            // Whitespace-only SQL is rejected here too, not just null, and the
            // ArgumentNullException is raised before the try block so the caller sees it.
            if (string.IsNullOrWhiteSpace(sql))
            {
                throw new ArgumentNullException(nameof(sql), "sql should not be null or whitespace");
            }

            try
            {
                var strLog = pelsaZo.Common.Logger.LogManager.GetLogger();
                strLog.Debug(sql);

                var conn = _connectionManager.OpenConnection();
                // Dapper buffers Query results into a list by default, so the Count() on the next
                // line counts rows in memory rather than running the query again.
                var results = conn.Query<LookupValue>(sql);
                Common.Logger.LogManager.GetLogger().Debug($"Found {results?.Count()} records.");
                return results;
            }
            catch (Exception e)
            {
                // Any failure, whether opening the connection or running the SQL, is logged and
                // turned into an empty list, so callers get neither an exception nor the blank
                // first row.
                Common.Logger.LogManager.GetLogger().Error($"No lookup records are being returned.", e);
                return new List<LookupValue>();
            }
        }

        public string GetZIPCodeBy(string fipsPlace)
        {
            var conn = _connectionManager.OpenConnection();


            var sql = $"SELECT [ZIP_CODE] FROM [TB_FIPS] WHERE [FIPS_PLACE] = @fipsPlace ";
            // The FIPS place arrives as a string and is converted with GetLong before binding, so
            // it is compared numerically against FIPS_PLACE.
            var parameters = new { fipsPlace = fipsPlace.GetLong() };

            var zipCode = conn.ExecuteScalar(sql, parameters);

            return zipCode.ToString();
        }

        public pelsaZo.Framework.Data.PR_NFIRSTableSchema Select(long prid)
        {
            // A PRID of zero or below returns a new, empty schema object. A valid PRID with no row
            // returns null (see the catch below), so callers can receive either.
            if (prid <= 0)
            {
                Common.Logger.LogManager.GetLogger().Error($"GetPR_NFIRS received a request for PRID value {prid} which expects a value greater than zero.");
                return new pelsaZo.Framework.Data.PR_NFIRSTableSchema();
            }

            var conn = _connectionManager.OpenConnection();
            var parameters = new { prid };
            // Each alias matches a property name on PR_NFIRSTableSchema, which is how Dapper fills
            // the object; a column renamed without its alias would be left unset.
            var sql = "SELECT SQL_PR_NFIRS_ID AS SqlPrNfirsID, " +
                     "  INCIDENT_FID AS IncidentId, " +
                     "  FDID, " +
                     "  LOGIN_USER_FID AS LoginUserId, " +
                     "  SERVICE_ID AS ServiceId, " +
                     "  LOCATION_NAME AS LocationName, " +
                     "  NUMBER_MILEPOST AS NumberMilePost, " +
                     "  STREET_PREFIX_CODE_FID AS StreetPrefixCodeId, " +
                     "  HIGHWAY_NAME AS HighwayName, " +
                     "  STREET_SUFFIX_CODE_FID AS StreetSuffixCodeId, " +
                     "  STREET_TYPE AS StreetTypeId, " +
                     "  LOCATION_TYPE_FID AS LocationTypeId, " +
                     "  ROOM_NUMBER AS RoomNumber, " +
                     "  CITY AS City, " +
                     "  STATE AS State, " +
                     "  ZIP_CODE AS ZipCode, " +
                     "  BOX_BOOK_NUMBER AS BoxBookNumberId, " +
                     "  INCIDENT_TYPE_FID AS IncidentTypeId, " +
                     "  PROPERTY_USED_FID AS PropertyTypeId, " +
                     "  PRIMARY_ACTION_TAKEN_FID AS PrimaryActionTakeId, " +
                     "  LOCK_NUM AS LockNumber, " +
                     "  DIRECTIONS AS Directions, " +
                     "Prid " +
                     $"FROM PR_NFIRS WHERE PRID = {prid}";

            try
            {
                // QueryFirst throws InvalidOperationException when the query returns no rows,
                // which the first catch treats as "no record" rather than as an error.
                return conn.QueryFirst<pelsaZo.Framework.Data.PR_NFIRSTableSchema>(sql, parameters);
            }
            catch (InvalidOperationException)
            {
                Common.Logger.LogManager.GetLogger().Info($"No pr_nfirs record was located for {prid}");
                return null;
            }
            catch (Exception e)
            {
                Common.Logger.LogManager.GetLogger().Error($"Select pr_nfirs record has failed", e);
                return null;
            }
        }

        public long GetSQL_PR_NFIRS_ID()
        {
            var existingConn = _connectionManager.OpenConnection();

            // The next id is the largest existing SQL_PR_NFIRS_ID plus one; an empty table gives
            // IFNULL(NULL, 0) + 1 = 1, and a maximum of 41 gives 42.
            return existingConn.ExecuteScalar("SELECT IFNULL(MAX(SQL_PR_NFIRS_ID), 0) + 1 from PR_NFIRS").GetLong();
        }

        public bool Insert(pelsaZo.Framework.Data.PR_NFIRSTableSchema prNFIRS)
        {
            var conn = _connectionManager.OpenConnection();
            // Property names in this anonymous object become the @ parameter names in the INSERT.
            // sqlId is filled here by a separate query made before the insert runs.
            var parameters = new
            {
                prNFIRS.IncidentId,
                prNFIRS.FDID,
                prNFIRS.LoginUserId,
                prNFIRS.ServiceId,
                prNFIRS.LocationName,
                prNFIRS.Directions,
                prNFIRS.NumberMilePost,
                prNFIRS.StreetPrefixCodeId,
                prNFIRS.HighwayName,
                prNFIRS.StreetSuffixCodeId,
                prNFIRS.StreetTypeId,
                prNFIRS.LocationTypeId,
                prNFIRS.RoomNumber,
                prNFIRS.City,
                prNFIRS.State,
                prNFIRS.ZipCode,
                prNFIRS.BoxBookNumberId,
                prNFIRS.IncidentTypeId,
                prNFIRS.PropertyTypeId,
                prNFIRS.PrimaryActionTakeId,
                prNFIRS.LockNumber,

                prNFIRS.PrId,
                sqlId = GetSQL_PR_NFIRS_ID()
            };

            var sql = "INSERT INTO PR_NFIRS (SQL_PR_NFIRS_ID, INCIDENT_FID, FDID, LOGIN_USER_FID, SERVICE_ID, LOCATION_NAME, DIRECTIONS, NUMBER_MILEPOST,  " +
                      "  STREET_PREFIX_CODE_FID, HIGHWAY_NAME, STREET_SUFFIX_CODE_FID, STREET_TYPE, LOCATION_TYPE_FID, ROOM_NUMBER,  CITY, STATE,  " +
                      "  ZIP_CODE, BOX_BOOK_NUMBER, INCIDENT_TYPE_FID, PROPERTY_USED_FID, PRIMARY_ACTION_TAKEN_FID, LOCK_NUM, DIRECTIONS, PRID) VALUES (@sqlId, @IncidentId, @FDID, @LoginUserId, @ServiceId, " +
                      "  @LocationName, @Directions, @NumberMilePost,  @StreetPrefixCodeId, @HighwayName, @StreetSuffixCodeId, @StreetTypeId, " +
                      "  @LocationTypeId, @RoomNumber, @City, @State,  @ZipCode, @BoxBookNumberId, @IncidentTypeId, @PropertyTypeId, " +
                      "  @PrimaryActionTakeId, @LockNumber, @Directions, @PrId )";

            var result = 0;

            try
            {
                // Execute returns the number of rows affected; an exception is logged and leaves
                // result at 0.
                result = conn.Execute(sql, parameters);
            }
            catch (Exception e)
            {
                Common.Logger.LogManager.GetLogger().Error($"Insert pr_nfirs record has failed", e);
            }

            // Success means exactly one row was inserted; any failure is reported as false rather
            // than thrown.
            return result == 1;
        }

        public bool Update(pelsaZo.Framework.Data.PR_NFIRSTableSchema prNFIRS)
        {
            var conn = _connectionManager.OpenConnection();
            // Same property set as Insert minus sqlId, because the update never changes
            // SQL_PR_NFIRS_ID or PRID.
            var parameters = new
            {
                prNFIRS.IncidentId,
                prNFIRS.FDID,
                prNFIRS.LoginUserId,
                prNFIRS.ServiceId,
                prNFIRS.LocationName,
                prNFIRS.Directions,
                prNFIRS.NumberMilePost,
                prNFIRS.StreetPrefixCodeId,
                prNFIRS.HighwayName,
                prNFIRS.StreetSuffixCodeId,
                prNFIRS.StreetTypeId,
                prNFIRS.LocationTypeId,
                prNFIRS.RoomNumber,
                prNFIRS.City,
                prNFIRS.State,
                prNFIRS.ZipCode,
                prNFIRS.BoxBookNumberId,
                prNFIRS.IncidentTypeId,
                prNFIRS.PropertyTypeId,
                prNFIRS.PrimaryActionTakeId,
                prNFIRS.LockNumber,
                prNFIRS.PrId
            };

            var sql = "UPDATE PR_NFIRS SET " +
                      "INCIDENT_FID = @IncidentId, " +
                      "FDID=@FDID, " +
                      "LOGIN_USER_FID=@LoginUserId,  " +
                      "SERVICE_ID=@ServiceId, " +
                      "LOCATION_NAME=@LocationName, " +
                      "Directions=@Directions, " +
                      "NUMBER_MILEPOST=@NumberMilePost,  " +
                      "STREET_PREFIX_CODE_FID=@StreetPrefixCodeId, " +
                      "HIGHWAY_NAME=@HighwayName, " +
                      "STREET_SUFFIX_CODE_FID=@StreetSuffixCodeId, " +
                      "STREET_TYPE=@StreetTypeId, " +
                      "LOCATION_TYPE_FID=@LocationTypeId, " +
                      "ROOM_NUMBER=@RoomNumber, " +
                      "CITY=@City, " +
                      "STATE=@State, " +
                      "ZIP_CODE=@ZipCode, " +
                      "BOX_BOOK_NUMBER=@BoxBookNumberId, " +
                      "INCIDENT_TYPE_FID=@IncidentTypeId, " +
                      "PROPERTY_USED_FID=@PropertyTypeId,  " +
                      "PRIMARY_ACTION_TAKEN_FID=@PrimaryActionTakeId, " +
                      "LOCK_NUM=@LockNumber " +
                      "WHERE PRID=@PrId";

            var result = 0;

            try
            {
                result = conn.Execute(sql, parameters);
            }
            catch (Exception e)
            {
                Common.Logger.LogManager.GetLogger().Error($"Update pr_nfirs record has failed", e);
            }

            // True only when exactly one row had that PRID. No match, several matching rows (all
            // of which are still updated), or an exception all give false.
            return result == 1;
        }

        /// <summary>
        /// Uses the same outcome-to-incident-type join as GetOutcomeNfirsCode, but returns the
        /// NFIRS column, and returns null instead of 0 when nothing matches.
        /// </summary>
        public int? GetActionsTakenCode(int refId)
        {
            var conn = _connectionManager.OpenConnection();
            var parameters = new { refId };
            var sql = "SELECT ni.NFIRS FROM TB_PROUTCOME po INNER JOIN tb_nfirs_incitype ni ON ni.id = po.nfirs WHERE po.id = @refId";

            var code = conn.ExecuteScalar(sql, parameters);

            return code == null ? default(int?) : code.GetInt();
        }

        public int? GetPropertyUseId(int refId)
        {
            var conn = _connectionManager.OpenConnection();
            var parameters = new { refId };
            // The reference row's nfirs links to a TB_NFIRS_PROPUSE row, whose code is then
            // matched against MD_PROPERTY_USED to return that table's PID; if any link is missing
            // there is no row, and the method returns null.
            var sql = "SELECT m.property_used_pid FROM TB_NFIRS_PROPUSE p, TB_PRREF_COMMON c, MD_PROPERTY_USED m WHERE " +
                      "c.nfirs = p.id AND m.property_used_code = p.code AND c.id = @refId";

            var propertyUsedId = conn.ExecuteScalar(sql, parameters);

            return propertyUsedId == null ? default(int?) : propertyUsedId.GetInt();
        }
    }
}
