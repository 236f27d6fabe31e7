// Stand-in for the program's back-end server: the client database schema scripts (008/010 over 005) and db_sync,
// which serves the stored rows of each table changed since the time asked, in pages (009).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace EmsServer
{
    public partial class EmsServerHost
    {
        private void AddSyncRoutes()
        {
            On("GET", "api/v1/database/schema", c => WithVersion(c.Query["version"], scripts => Reply.Json(scripts.Select(s => new
            {
                version = Convert.ToInt64(s["version"]),
                minor = s["minor"],
                sub = s["sub"],
                DDL = s["ddl"],
                date_added = s["date_added"],
                mdt_id = (long?)null,
                min_base_major = Part(s["min_base"], 0), min_base_minor = Part(s["min_base"], 1), min_base_build = Part(s["min_base"], 2),
                max_base_major = Part(s["max_base"], 0), max_base_minor = Part(s["max_base"], 1), max_base_build = Part(s["max_base"], 2),
                id = s["script_id"]
            }))));
            On("GET", "api/v1/database/(?<ver>[^/]+)/schema", c => WithVersion(c["ver"], scripts => Reply.Json(new
            {
                script = scripts.Select(s => new { scriptId = s["script_id"], subId = s["sub_id"], version = s["version"] })
            })));

            const string Sync = @"api/v1/db_sync/(?<sid>\d+)";
            On("POST", Sync, c => InService(c, () => ListChangedTables(c)));
            On("GET", Sync + "/(?<table>[^/]+)", c => InService(c, () => ListPages(c)));
            On("GET", Sync + "/(?<table>[^/]+)/records", c => InService(c, () =>
            {
                var size = PageSize(c);
                int page;
                int.TryParse(c.Query["page"], out page);
                return Reply.Json(new { Rows = SyncRows(c.Id("sid"), c["table"], Since(c.Query["since"])).Skip((Math.Max(page, 1) - 1) * size).Take(size) });
            }));
        }

        #region schema
        private Reply WithVersion(string version, Func<List<Dictionary<string, object>>, Reply> handler)
        {
            var scripts = ScriptsFor(version);
            return scripts == null ? Reply.Error(400, "version must look like 4.0 or 4.0.1") : handler(scripts);
        }

        /// <summary>The scripts whose base version range holds the version (major.minor.build), oldest first; null for no version.</summary>
        private List<Dictionary<string, object>> ScriptsFor(string version)
        {
            Version asked;
            if (!Version.TryParse(version, out asked))
            {
                return null;
            }
            return Store.Query("SELECT * FROM schema_scripts ORDER BY script_id, sub_id")
                .Where(s => Base(s["min_base"]) <= Base(version) && Base(version) <= Base(s["max_base"])).ToList();
        }

        private static Version Base(object version)
        {
            return new Version(Part(version, 0), Part(version, 1), Part(version, 2));
        }

        private static int Part(object version, int index)
        {
            var parts = Convert.ToString(version).Split('.');
            int value;
            return index < parts.Length && int.TryParse(parts[index], out value) ? value : 0;
        }
        #endregion

        #region db_sync
        /// <summary>Each stored table with rows changed since the time the body gives for it (all rows when none).</summary>
        private Reply ListChangedTables(Call call)
        {
            var asked = JsonConvert.DeserializeObject<JArray>(string.IsNullOrWhiteSpace(call.Body) ? "[]" : call.Body,
                new JsonSerializerSettings { DateParseHandling = DateParseHandling.None }) ?? new JArray();
            var size = PageSize(call);
            var tables = Store.Query("SELECT DISTINCT table_name FROM sync_rows ORDER BY table_name").Select(r => (string)r["table_name"])
                .Where(table =>
                {
                    var entry = asked.OfType<JObject>().FirstOrDefault(a => string.Equals((string)a["Name"], table, StringComparison.OrdinalIgnoreCase));
                    return SyncRows(call.Id("sid"), table, entry == null ? null : Since((string)entry["Since"])).Any();
                })
                .Select(table => $"api/v1/db_sync/{call["sid"]}/{table}?pageSize={size}").ToList();
            return Reply.Json(new { rows = tables, rowCount = tables.Count });
        }

        /// <summary>The page addresses (relative to the base URL) of one table's rows changed since the time asked.</summary>
        private Reply ListPages(Call call)
        {
            var size = PageSize(call);
            var count = SyncRows(call.Id("sid"), call["table"], Since(call.Query["since"])).Count;
            if (count == 0)
            {
                return Reply.Json(new { rows = new string[0], rowCount = 0, message = "No records found" });
            }
            var since = string.IsNullOrEmpty(call.Query["since"]) ? string.Empty : "&since=" + Uri.EscapeDataString(call.Query["since"]);
            var pages = Enumerable.Range(1, (count + size - 1) / size)
                .Select(page => $"api/v1/db_sync/{call["sid"]}/{call["table"].ToUpperInvariant()}/records?page={page}&pageSize={size}{since}").ToList();
            return Reply.Json(new { rows = pages, rowCount = count });
        }

        /// <summary>A table's rows stored after since (UTC), leaving out rows that name another service.</summary>
        private List<JObject> SyncRows(long serviceId, string table, DateTime? since)
        {
            var after = since.HasValue ? since.Value.ToString(Store.TimeFormat, CultureInfo.InvariantCulture) : string.Empty;
            return Store.JsonRows("SELECT data FROM sync_rows WHERE table_name = @p0 COLLATE NOCASE AND modified > @p1 ORDER BY id", table, after)
                .Where(row => row["SERVICE_ID"] == null || row["SERVICE_ID"].Type == JTokenType.Null || (long)row["SERVICE_ID"] == serviceId).ToList();
        }

        private static DateTime? Since(string text)
        {
            DateTime since;
            return DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out since) ? since : (DateTime?)null;
        }

        private static int PageSize(Call call)
        {
            int size;
            return int.TryParse(call.Query["pageSize"], out size) && size > 0 ? size : 1000;
        }
        #endregion
    }
}
