// Stand-in for the program's back-end server: the ER chat service (006 RestClient at RestAPIURL) and the cloud EKG
// service (016 CloudEKGService at BaseSynchronizationUrl), both serving what is stored.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace EmsServer
{
    public partial class EmsServerHost
    {
        /// <summary>Message directions: sent by the mobile to the hospital, and by the hospital to the mobile.</summary>
        private const int ToHospital = 1, ToMobile = 2;

        private void AddChatAndEkgRoutes()
        {
            // RestAPIURL may carry a path of its own, so these match on the path's end.
            const string Chat = "(?:.*/)?";
            On("POST", Chat + "summarysearch", c => Signed(c, () => SummarySearch(c)));
            On("GET", Chat + "msg", c => Signed(c, () =>
            {
                var filter = Regex.Match(c.Query["$filter"] ?? string.Empty, @"PRID\s+eq\s+(\d+)", RegexOptions.IgnoreCase);
                return filter.Success ? Reply.Json(new { value = Messages("prid = @p0", long.Parse(filter.Groups[1].Value)) }) : Reply.Error(400, "$filter must be PRID eq <id>");
            }));
            On("POST", Chat + "msg/ems.postmobilemessage", c => Signed(c, () => PostMobileMessage(c)));
            On("POST", Chat + @"msg\((?<id>\d+)\)/ems.stampreceived", c => Signed(c, () => Stamp(c, "dt_received", "DT_RECEIVED")));
            On("POST", Chat + @"msg\((?<id>\d+)\)/ems.stampacknowledged", c => Signed(c, () => Stamp(c, "dt_ack", "DT_ACK")));

            const string Ekg = @"api/v2/ekg/(?<sid>\d+)";
            On("GET", Ekg, c => Authorized(c, () => EkgCases(c)));
            On("GET", Ekg + "/events/(?<serial>[^/]+)", c => Authorized(c, () => EkgCaseRows(c, "events")));
            On("GET", Ekg + "/report/(?<serial>[^/]+)", c => Authorized(c, () => EkgCaseRows(c, "reports")));
        }

        private Reply Signed(Call call, Func<Reply> handler)
        {
            return Authorize(call) == null ? Reply.Error(401, "Authorization has been denied for this request.") : handler();
        }

        private static string IsoNow() { return DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture); }

        #region ER chat
        /// <summary>Message counts of each chart asked for (Criteria.PRID or the comma list Criteria.PRIDList).</summary>
        private Reply SummarySearch(Call call)
        {
            var criteria = Body(call)["Criteria"] as JObject ?? new JObject();
            var prids = ((string)criteria["PRIDList"] ?? string.Empty).Split(',').Select(p => p.Trim()).Where(p => p.Length > 0).Select(long.Parse).ToList();
            if ((long?)criteria["PRID"] > 0)
            {
                prids.Add((long)criteria["PRID"]);
            }
            var value = prids.Distinct().OrderByDescending(p => p).Select(prid => new
            {
                ID = prid,
                MessageCount = Count("prid = @p0", prid),
                UnreadMobileMessageCount = Count("prid = @p0 AND direction = " + ToMobile + " AND dt_received IS NULL", prid),
                UnreadMessageCount = Count("prid = @p0 AND direction = " + ToHospital + " AND dt_received IS NULL", prid)
            }).Where(p => p.MessageCount > 0 || Store.Single("SELECT prid FROM charts WHERE prid = @p0", p.ID) != null);
            return Reply.Json(new { value });
        }

        private int Count(string where, long prid)
        {
            return Convert.ToInt32(Store.Single("SELECT COUNT(*) AS n FROM messages WHERE " + where, prid)["n"]);
        }

        private List<JObject> Messages(string where, long value)
        {
            return Store.Query("SELECT * FROM messages WHERE " + where + " ORDER BY id", value).Select(m => new JObject
            {
                ["ID"] = Convert.ToInt64(m["id"]),
                ["PRID"] = Convert.ToInt64(m["prid"]),
                ["HOSP_ID"] = m["hosp_id"] == null ? 0 : Convert.ToInt64(m["hosp_id"]),
                ["MESSAGE"] = (string)m["message"],
                ["DIRECTION"] = Convert.ToInt64(m["direction"]),
                ["DT_SENT"] = (string)m["dt_sent"],
                ["DT_RECEIVED"] = (string)m["dt_received"],
                ["DT_ACK"] = (string)m["dt_ack"],
                ["MESSAGE_TYPE"] = (string)m["message_type"]
            }).ToList();
        }

        private Reply PostMobileMessage(Call call)
        {
            var body = Body(call);
            long prid, hospital;
            if (!long.TryParse((string)body["PRID"], out prid) || string.IsNullOrWhiteSpace((string)body["MESSAGE"]))
            {
                return Reply.Error(400, "PRID and MESSAGE are required");
            }
            long.TryParse((string)body["HOSP_ID"], out hospital);
            var id = Store.Insert("INSERT INTO messages (prid, hosp_id, message, direction, dt_sent, message_type) VALUES (@p0, @p1, @p2, @p3, @p4, 'Mobile')",
                prid, hospital, (string)body["MESSAGE"], ToHospital, IsoNow());
            return Reply.Json(Messages("id = @p0", id).Single());
        }

        private Reply Stamp(Call call, string column, string name)
        {
            var now = IsoNow();
            return Store.Execute("UPDATE messages SET " + column + " = @p1 WHERE id = @p0", call.Id("id"), now) == 0
                ? Reply.Error(404, "Message " + call["id"] + " was not found")
                : Reply.Json(new JObject { [name] = now });
        }
        #endregion

        #region cloud EKG
        /// <summary>The service's cases powered on inside the window, for the serial number and vendor when given, one page.</summary>
        private Reply EkgCases(Call call)
        {
            DateTime start, end;
            var hasStart = DateTime.TryParse(call.Query["startDateTime"], CultureInfo.CurrentCulture, DateTimeStyles.None, out start);
            var hasEnd = DateTime.TryParse(call.Query["endDateTime"], CultureInfo.CurrentCulture, DateTimeStyles.None, out end);
            var cases = Store.Query("SELECT * FROM ekg_cases WHERE service_id = @p0 AND (@p1 IS NULL OR @p1 = '' OR serial = @p1) AND (@p2 IS NULL OR @p2 = '' OR vendor = @p2 COLLATE NOCASE) ORDER BY power_on",
                    call.Id("sid"), call.Query["serialNumber"], call.Query["vendor"])
                .Where(c =>
                {
                    var powerOn = DateTime.Parse((string)c["power_on"], CultureInfo.InvariantCulture);
                    return (!hasStart || powerOn >= start) && (!hasEnd || powerOn <= end);
                }).ToList();
            var rows = Page(call, cases).Select(c =>
            {
                var row = Store.Parse((string)c["data"]);
                var query = $"?serviceMonitorRawId={c["id"]}&page=1&pageSize=100";
                row["EventUrls"] = new JArray($"api/v2/Ekg/{call["sid"]}/events/{c["serial"]}{query}");
                row["ReportUrls"] = new JArray($"api/v2/Ekg/{call["sid"]}/report/{c["serial"]}{query}");
                return row;
            }).ToList();
            return Reply.Json(new { RowCount = rows.Count, TotalCount = cases.Count, Rows = rows });
        }

        /// <summary>One page of the events or reports stored with a case.</summary>
        private Reply EkgCaseRows(Call call, string column)
        {
            long caseId;
            long.TryParse(call.Query["serviceMonitorRawId"], out caseId);
            var ekgCase = Store.Single("SELECT " + column + " AS rows FROM ekg_cases WHERE service_id = @p0 AND serial = @p1 AND id = @p2", call.Id("sid"), call["serial"], caseId);
            if (ekgCase == null)
            {
                return Reply.Error(404, "EKG case " + caseId + " was not found");
            }
            var all = JArray.Parse((string)ekgCase["rows"]).ToList();
            var rows = Page(call, all).ToList();
            return Reply.Json(new { RowCount = rows.Count, TotalCount = all.Count, Rows = rows });
        }

        private static IEnumerable<T> Page<T>(Call call, List<T> items)
        {
            int page, size;
            int.TryParse(call.Query["page"], out page);
            if (!int.TryParse(call.Query["pageSize"], out size) || size <= 0)
            {
                size = 20;
            }
            return items.Skip((Math.Max(page, 1) - 1) * size).Take(size);
        }
        #endregion
    }
}
