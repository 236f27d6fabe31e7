// Stand-in for the program's back-end server: the routes the web API gateway client (005 over 007) calls — login,
// CAD, charts, patients, device status, documents, support tickets, mobile update paths and device keys.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;

namespace EmsServer
{
    /// <summary>The reply shape the gateway client reads (its DTO GenericReturnType).</summary>
    public class GenericReturn
    {
        public string ReturnData { get; set; }
        public XElement ReturnDataXML { get; set; }
        public int StatusCode { get; set; }
        public bool StatusCodeSpecified { get; set; } = true;
        public string StatusMessage { get; set; }

        /// <summary>Rows as DataSet XML: with its schema in ReturnData, without it in ReturnDataXML.</summary>
        public static GenericReturn Of(params DataTable[] tables)
        {
            var dataSet = new DataSet("NewDataSet");
            dataSet.Tables.AddRange(tables);
            var writer = new StringWriter();
            dataSet.WriteXml(writer, XmlWriteMode.WriteSchema);
            return new GenericReturn { ReturnData = writer.ToString(), ReturnDataXML = XElement.Parse(dataSet.GetXml()), StatusMessage = "OK" };
        }

        public static DataTable Table(string name, IEnumerable<JObject> rows)
        {
            var table = new JArray(rows).ToObject<DataTable>() ?? new DataTable();
            table.TableName = name;
            return table;
        }
    }

    public partial class EmsServerHost
    {
        private void AddGatewayRoutes()
        {
            const string V1 = "api/v1/";
            On("POST", V1 + "authorization", Login);
            On("GET", V1 + @"authorization/(?<sid>\d+)/online", c => Reply.Json(new { OnlineEnabled = (bool?)Service(c.Id("sid"))?["ONLINE_ENABLED"] ?? false }));
            On("GET", V1 + @"user/(?<uid>\d+)/servicelist", ServiceList);

            const string Cad = V1 + @"cad/(?<sid>\d+)/";
            On("GET", Cad + "list", c => Authorized(c, () => Grt("CAD", Store.JsonRows("SELECT data FROM dispatches WHERE service_id = @p0 ORDER BY ts_modified DESC", c.Id("sid")))));
            On("GET", Cad + "list/(?<device>[^/]+)", c => Authorized(c, () => Grt("CAD", Store.JsonRows(
                "SELECT data FROM dispatches WHERE service_id = @p0 AND unit_id IN (SELECT unit_id FROM units WHERE service_id = @p0 AND (device_id = @p1 " +
                "OR device_id IN (SELECT device_name FROM devices WHERE service_id = @p0 AND device_id = @p1))) ORDER BY ts_modified DESC",
                c.Id("sid"), c["device"]))));
            On("GET", Cad + "details/(?<disp>[^/]+)/row", c => Authorized(c, () => Grt("CAD", Dispatch(c))));
            On("GET", Cad + "details/(?<disp>[^/]+)/changes/(?<device>[^/]+)", c => Authorized(c, () => Grt("CAD", Dispatch(c)
                .Select(d => new JObject { ["DISP_ID"] = d["DISP_ID"], ["TS_MODIFIED"] = d["TS_MODIFIED"] }))));

            const string Chart = V1 + @"chart/(?<sid>\d+)/";
            On("POST", Chart + "upload/(?<device>[^/]+)", c => Authorized(c, () => UploadChart(c)));
            On("POST", Chart + "upload/(?<device>[^/]+)/image", c => Authorized(c, () => UploadImage(c)));
            On("POST", Chart + @"upload/(?<prid>\d+)/finalize", c => Authorized(c, () => ChangeChart(c, "state = 'Finalized', finalized = @p2")));
            On("PUT", Chart + @"upload/(?<prid>\d+)/setpartialchartstatus", c => Authorized(c, () =>
            {
                bool partial;
                return bool.TryParse(c.Query["isPartialChart"], out partial) ? ChangeChart(c, "partial = @p3", partial ? 1 : 0) : Reply.Error(400, "isPartialChart must be True or False");
            }));
            On("PUT", Chart + "close", c => Authorized(c, () => CloseChart(c)));

            const string Patient = V1 + @"patient/(?<sid>\d+)";
            On("GET", Patient, c => Authorized(c, () => SearchPatients(c)));
            On("GET", Patient + @"/info/(?<ptid>\d+)", c => Authorized(c, () => WithPatient(c, p => PatientData(p, "PATIENT"))));
            On("GET", Patient + @"/info/(?<ptid>\d+)/data", c => Authorized(c, () => WithPatient(c, p => PatientData(p, "PT_MAIN"))));
            On("GET", Patient + @"/info/(?<ptid>\d+)/subscribed", c => Authorized(c, () => WithPatient(c, p => IsSubscriber(c, p))));

            On("GET", V1 + @"device/(?<sid>\d+)/status", c => Authorized(c, () =>
            {
                Store.Execute("INSERT INTO device_status (service_id, device_id, user_id, version, num_charts, os, last_login, last_logout, received) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8)",
                    c.Id("sid"), c.Query["deviceId"], c.Query["userId"], c.Query["version"], c.Query["numCharts"], c.Query["OS"], c.Query["lastLoginTime"], c.Query["lastLogoutTime"], Store.Now());
                return Reply.Empty();
            }));

            const string Document = V1 + @"document/(?<sid>\d+)/";
            On("GET", Document + "all", c => InService(c, () => Grt("DOCUMENT", Store.JsonRows("SELECT data FROM documents WHERE service_id = @p0 ORDER BY doc_id", c.Id("sid")))));
            On("GET", Document + @"byparent/(?<parent>\d+)", c => InService(c, () => Grt("DOCUMENT", Store.JsonRows(
                "SELECT data FROM documents WHERE service_id = @p0 AND parent_id = @p1 ORDER BY doc_id", c.Id("sid"), c.Id("parent")))));
            On("GET", Document + @"data/(?<doc>\d+)", c => InService(c, () =>
            {
                var document = Store.Single("SELECT data, content FROM documents WHERE service_id = @p0 AND doc_id = @p1", c.Id("sid"), c.Id("doc"));
                if (document == null)
                {
                    return Reply.Error(404, "Document " + c["doc"] + " was not found");
                }
                var row = Store.Parse((string)document["data"]);
                row["DATA"] = (string)document["content"];
                return Grt("DOCUMENT", new[] { row });
            }));

            On("POST", V1 + "support/submitsupportticket", c => Authorized(c, () => SubmitTicket(c)));
            On("POST", V1 + "support/attachsupportdoc", c => Authorized(c, () => AttachToTicket(c)));

            const string Mobile = V1 + @"mobile/(?<sid>\d+)/automaticupdate/(?<ver>[^/]+)";
            On("GET", Mobile + "/path", c => Authorized(c, () => InService(c, () =>
            {
                var service = Service(c.Id("sid"));
                Version latest, asked;
                var newer = Version.TryParse((string)service["UPDATE_VERSION"], out latest) && Version.TryParse(c["ver"], out asked) && latest > asked;
                return newer ? Reply.Json(new { GetMobileAutomaticUpdateConfig = ((string)service["UPDATE_PATH"]).Replace("{bitVersion}", c.Query["bitVersion"]) }) : Reply.Empty();
            })));
            On("GET", Mobile, c => Authorized(c, () => InService(c, () =>
            {
                var path = (string)Service(c.Id("sid"))["EXPORT_PATH"];
                return string.IsNullOrEmpty(path) ? Reply.Empty() : Reply.Json(new { GetMobileExportDataPath = path });
            })));
            On("GET", V1 + @"devicekey/(?<sid>\d+)/getkey/(?<device>[^/]+)", DeviceKey);
        }

        #region helpers
        private JObject Service(long serviceId)
        {
            var row = Store.Single("SELECT data FROM services WHERE service_id = @p0", serviceId);
            return row == null ? null : Store.Parse((string)row["data"]);
        }

        /// <summary>Refuses an unknown service with 404.</summary>
        private Reply InService(Call call, Func<Reply> handler)
        {
            return Service(call.Id("sid")) == null ? Reply.Error(404, "Service " + call["sid"] + " was not found") : handler();
        }

        /// <summary>Refuses a request without a valid Basic header with 401, an unknown service with 404.</summary>
        private Reply Authorized(Call call, Func<Reply> handler)
        {
            if (Authorize(call) == null)
            {
                return Reply.Error(401, "Authorization has been denied for this request.");
            }
            return call.Match.Groups["sid"].Success ? InService(call, handler) : handler();
        }

        private static Reply Grt(string table, IEnumerable<JObject> rows)
        {
            return Reply.Json(GenericReturn.Of(GenericReturn.Table(table, rows)));
        }

        private static JObject Body(Call call)
        {
            return Store.Parse(string.IsNullOrWhiteSpace(call.Body) ? "{}" : call.Body);
        }

        private List<JObject> Dispatch(Call call)
        {
            return Store.JsonRows("SELECT data FROM dispatches WHERE service_id = @p0 AND disp_id = @p1", call.Id("sid"), call["disp"]);
        }
        #endregion

        #region login
        private Reply Login(Call call)
        {
            var body = Body(call);
            var user = Store.Single("SELECT * FROM users WHERE username = @p0 COLLATE NOCASE", (string)body["username"]);
            if (user == null || (string)user["password"] != (string)body["encryptedPwd"])
            {
                return Reply.Error(401, "The user name or password is not valid");
            }
            DateTime expires;
            var token = Store.IssueToken(Convert.ToInt64(user["user_id"]), out expires);
            return Reply.Json(new { HasOktaToken = Convert.ToInt64(user["okta"]) == 1, Token = token, UserId = user["user_id"], Message = string.Empty });
        }

        private Reply ServiceList(Call call)
        {
            if (Store.Single("SELECT user_id FROM users WHERE user_id = @p0", call.Id("uid")) == null)
            {
                return Reply.Error(404, "User " + call["uid"] + " was not found");
            }
            return Reply.Json(Store.JsonRows("SELECT s.data FROM services s JOIN user_services u ON u.service_id = s.service_id WHERE u.user_id = @p0 ORDER BY s.service_id", call.Id("uid")));
        }
        #endregion

        #region charts
        /// <summary>Keeps a chart under the next number past every chart the server holds (the seed's earlier charts too).</summary>
        private Reply UploadChart(Call call)
        {
            var body = Body(call);
            var xml = (string)body["xmlContent"];
            try
            {
                XDocument.Parse(xml);
            }
            catch (Exception ex)
            {
                return Reply.Error(400, "The chart is not well-formed XML: " + ex.Message);
            }
            var prid = Store.Insert("INSERT INTO charts (service_id, device_id, software_version, xml, state, partial, uploaded) VALUES (@p0, @p1, @p2, @p3, 'Uploaded', 0, @p4)",
                call.Id("sid"), call["device"], (string)body["softwareVersion"], xml, Store.Now());
            return Reply.Json(new GenericReturn { ReturnData = prid.ToString(), ReturnDataXML = new XElement("chart", new XElement("prid", prid), new XElement("status", "Uploaded")), StatusMessage = "Chart " + prid + " uploaded" });
        }

        private Reply UploadImage(Call call)
        {
            var body = Body(call);
            var prid = (long?)body["newPrid64"] ?? 0;
            if (Store.Single("SELECT prid FROM charts WHERE service_id = @p0 AND prid = @p1", call.Id("sid"), prid) == null)
            {
                return Reply.Error(404, "Chart " + prid + " was not found");
            }
            var id = Store.Insert("INSERT INTO chart_images (prid, orig_prid, service_id, device_id, column_name, utc_offset, table_xml, data) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7)",
                prid, (long?)body["origPrid64"], call.Id("sid"), call["device"], (string)body["imageColumnName64"], (string)body["utcOffSet64"], (string)body["tableData64"], (string)body["data64"]);
            return Reply.Json(new GenericReturn { ReturnData = id.ToString(), StatusMessage = "Image " + id + " stored for chart " + prid });
        }

        /// <summary>Applies a change (SQL SET text; @p2 is now, @p3 the value) to a stored chart, or refuses an unknown one with 404.</summary>
        private Reply ChangeChart(Call call, string set, object value = null)
        {
            var changed = Store.Execute("UPDATE charts SET " + set + " WHERE service_id = @p0 AND prid = @p1", call.Id("sid"), call.Id("prid"), Store.Now(), value);
            return changed == 0 ? Reply.Error(404, "Chart " + call["prid"] + " was not found") : Reply.Json(new GenericReturn { ReturnData = call["prid"], StatusMessage = "OK" });
        }

        private Reply CloseChart(Call call)
        {
            var user = Store.Single("SELECT user_id FROM users WHERE username = @p0 COLLATE NOCASE AND password = @p1", call.Query["username"], call.Query["password"]);
            if (user == null)
            {
                return Reply.Error(401, "The user name or password is not valid");
            }
            long prid;
            long.TryParse(call.Query["prid"], out prid);
            var changed = Store.Execute("UPDATE charts SET state = 'Closed', closed = @p2, closed_by = @p3 WHERE service_id = @p0 AND prid = @p1",
                call.Id("sid"), prid, Store.Now(), call.Query["username"]);
            var result = changed == 0
                ? new XElement("result", new XElement("status", "Fail"), new XElement("messages"), new XElement("errors", new XElement("error", "Chart " + prid + " was not found")))
                : new XElement("result", new XElement("status", "Success"), new XElement("messages", new XElement("message", "Chart " + prid + " closed")), new XElement("errors"));
            return Reply.Json(new GenericReturn { ReturnData = (string)result.Element("status"), ReturnDataXML = result, StatusCode = changed == 0 ? 1 : 0, StatusMessage = changed == 0 ? "Chart " + prid + " was not found" : "OK" });
        }
        #endregion

        #region patients
        /// <summary>Names match from their start, without regard to case; DOB by date; SSN by its digits.</summary>
        private Reply SearchPatients(Call call)
        {
            DateTime dob;
            string dobText = null;
            if (DateTime.TryParse(call.Query["dob"], CultureInfo.CurrentCulture, DateTimeStyles.None, out dob) || DateTime.TryParse(call.Query["dob"], CultureInfo.InvariantCulture, DateTimeStyles.None, out dob))
            {
                dobText = dob.ToString("yyyy-MM-dd");
            }
            var ssn = call.Query["socialSecurityNumber"] == null ? null : new string(call.Query["socialSecurityNumber"].Where(char.IsDigit).ToArray());
            return Grt("PATIENT", Store.JsonRows(
                "SELECT data FROM patients WHERE service_id = @p0 AND (@p1 IS NULL OR lname LIKE @p1 || '%') AND (@p2 IS NULL OR fname LIKE @p2 || '%') " +
                "AND (@p3 IS NULL OR substr(dob, 1, 10) = @p3) AND (@p4 IS NULL OR replace(ssn, '-', '') = @p4) ORDER BY lname, fname",
                call.Id("sid"), call.Query["lastName"], call.Query["firstName"], dobText, ssn));
        }

        private Reply WithPatient(Call call, Func<Dictionary<string, object>, Reply> handler)
        {
            var patient = Store.Single("SELECT * FROM patients WHERE service_id = @p0 AND ptid = @p1", call.Id("sid"), call.Id("ptid"));
            return patient == null ? Reply.Error(404, "Patient " + call["ptid"] + " was not found") : handler(patient);
        }

        /// <summary>
        /// The patient's row (PATIENT for Info, the local patient table PT_MAIN for Data) and each of its stored data
        /// tables, under their local names (PT_SUMMARY, PT_HISTORY, PT_MEDS, PT_ALLERGIES, ...).
        /// </summary>
        private static Reply PatientData(Dictionary<string, object> patient, string mainTable)
        {
            var tables = new List<DataTable> { GenericReturn.Table(mainTable, new[] { Store.Parse((string)patient["data"]) }) };
            tables.AddRange(Store.Parse((string)patient["tables"]).Properties().Select(t => GenericReturn.Table(t.Name, ((JArray)t.Value).Cast<JObject>())));
            return Reply.Json(GenericReturn.Of(tables.ToArray()));
        }

        /// <summary>1 when the dispatch time falls inside the patient's subscription, else 0.</summary>
        private static Reply IsSubscriber(Call call, Dictionary<string, object> patient)
        {
            DateTime at, from, until;
            if (!DateTime.TryParse(call.Query["dispatchDateTime"], CultureInfo.CurrentCulture, DateTimeStyles.None, out at)
                && !DateTime.TryParse(call.Query["dispatchDateTime"], CultureInfo.InvariantCulture, DateTimeStyles.None, out at))
            {
                return Reply.Error(400, "dispatchDateTime is not a date");
            }
            var subscribed = DateTime.TryParse(patient["subscribed_from"] as string, CultureInfo.InvariantCulture, DateTimeStyles.None, out from)
                && DateTime.TryParse(patient["subscribed_until"] as string, CultureInfo.InvariantCulture, DateTimeStyles.None, out until)
                && from <= at && at <= until;
            return Reply.Json(new { IsSubscriber = subscribed ? 1 : 0 });
        }
        #endregion

        #region support
        private Reply SubmitTicket(Call call)
        {
            var body = Body(call);
            if (string.IsNullOrWhiteSpace((string)body["Question"]))
            {
                return Reply.Json(new { TicketId = string.Empty, StatusCode = "1", StatusMessage = "A question is required", Successful = "false" });
            }
            var id = Store.Insert("INSERT INTO tickets (data, created) VALUES (@p0, @p1)", body.ToString(), Store.Now());
            return Reply.Json(new { TicketId = id.ToString(), StatusCode = "0", StatusMessage = "Ticket " + id + " created", Successful = "true" });
        }

        private Reply AttachToTicket(Call call)
        {
            var body = Body(call);
            var ticket = (long?)body["ChartSpanEventId"] ?? 0;
            if (Store.Single("SELECT ticket_id FROM tickets WHERE ticket_id = @p0", ticket) == null)
            {
                return Reply.Json(new { RawResponse = string.Empty, TicketId = ticket.ToString(), StatusCode = "1", StatusMessage = "Ticket " + ticket + " was not found", Successful = false });
            }
            var id = Store.Insert("INSERT INTO ticket_docs (ticket_id, file_name, content) VALUES (@p0, @p1, @p2)", ticket, (string)body["FileName"], (string)body["FileContent"]);
            return Reply.Json(new { RawResponse = "Attachment " + id, TicketId = ticket.ToString(), StatusCode = "0", StatusMessage = "Attachment " + id + " stored", Successful = true });
        }
        #endregion

        /// <summary>
        /// The unit's "dbKey:sqlitePwd", AES-256-CBC with key SHA256(deviceId) and IV MD5(serviceId), base64; the
        /// device id is the unit's own or that of a device registered under the unit's device name (as for dispatches).
        /// </summary>
        private Reply DeviceKey(Call call)
        {
            var unit = Store.Single("SELECT data FROM units WHERE service_id = @p0 AND (device_id = @p1 " +
                "OR device_id IN (SELECT device_name FROM devices WHERE service_id = @p0 AND device_id = @p1))", call.Id("sid"), call["device"]);
            if (unit == null)
            {
                return Reply.Error(404, "Device " + call["device"] + " was not found");
            }
            var data = Store.Parse((string)unit["data"]);
            using (var aes = Aes.Create())
            {
                aes.Key = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(call["device"]));
                aes.IV = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(call["sid"]));
                var plain = Encoding.UTF8.GetBytes((string)data["DB_KEY"] + ":" + (string)data["SQLITE_PWD"]);
                return Reply.Json(Convert.ToBase64String(aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length)));
            }
        }
    }
}
