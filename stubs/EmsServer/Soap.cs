// Stand-in for the program's back-end server: the SOAP 1.1 operations of the mobile service that the WCF client
// (001 MobileServer.IMobileService, basicHttp) calls — ValidateUser, FillLocalSqliteSchemaByVersion, RegisterDevice,
// GetCensusTract, StartSqliteConfigurationUpdates and ContinueConfigurationUpdates2.
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace EmsServer
{
    public partial class EmsServerHost
    {
        private static readonly XNamespace Envelope = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly XNamespace Tempuri = "http://tempuri.org/";
        private static readonly XNamespace Instance = "http://www.w3.org/2001/XMLSchema-instance";
        private static readonly XNamespace TokenNamespace = "TokenNameSpace";

        /// <summary>Operation from the SOAPAction header (http://tempuri.org/IMobileService/Op), arguments by name.</summary>
        private Reply Soap(Call call)
        {
            var operation = call.Headers["SOAPAction"].Trim('"').Split('/').Last();
            var envelope = XDocument.Parse(call.Body).Root;
            var request = envelope.Element(Envelope + "Body").Elements().First();
            Func<string, string> argument = name => (string)request.Elements().FirstOrDefault(e => e.Name.LocalName == name);
            Func<string, string> header = name => (string)envelope.Element(Envelope + "Header")?.Element(TokenNamespace + name);
            if (operation == "ValidateUser")
            {
                return SoapReply(operation, ValidateUser(argument("username"), argument("spassword")));
            }
            var user = Store.TokenUser(header("TokenHeader"));
            var username = header("Username");
            if (user == null || (username != null && !string.Equals((string)user["username"], username, StringComparison.OrdinalIgnoreCase)))
            {
                return SoapReply(operation, new GenericReturn { StatusCode = 401, StatusMessage = "The token is not valid" });
            }
            switch (operation)
            {
                case "FillLocalSqliteSchemaByVersion":
                    return SoapReply(operation, FillSchema(argument("version")));
                case "RegisterDevice":
                    return SoapReply(operation, RegisterDevice(argument("deviceName"), argument("deviceID"), argument("serviceID"), argument("createdBy"), argument("lastOS"), argument("lastVersion")));
                case "GetCensusTract":
                    var tract = Store.Single("SELECT tract FROM census_tracts WHERE zip = substr(@p0, 1, 5) AND (state IS NULL OR @p1 IS NULL OR state = @p1 COLLATE NOCASE)", argument("zip") ?? string.Empty, argument("state"));
                    return SoapReply(operation, tract == null
                        ? new GenericReturn { StatusCode = 1, StatusMessage = "No census tract is known for the address" }
                        : new GenericReturn { ReturnData = (string)tract["tract"], StatusMessage = "OK" });
                case "StartSqliteConfigurationUpdates":
                    return SoapReply(operation, ConfigurationStep(argument("deviceID"), argument("serviceID"), true));
                case "ContinueConfigurationUpdates2":
                    return SoapReply(operation, ConfigurationStep(argument("deviceID"), argument("serviceID"), false));
                default:
                    return new Reply
                    {
                        Status = 500,
                        ContentType = "text/xml; charset=utf-8",
                        Body = new XElement(Envelope + "Envelope", new XElement(Envelope + "Body", new XElement(Envelope + "Fault",
                            new XElement("faultcode", "s:Client"), new XElement("faultstring", "Operation " + operation + " is not served")))).ToString()
                    };
            }
        }

        /// <summary>A new service token for a user whose password (as the client sends it, encrypted) matches.</summary>
        private GenericReturn ValidateUser(string username, string password)
        {
            var user = Store.Single("SELECT user_id FROM users WHERE username = @p0 COLLATE NOCASE AND password = @p1", username, password);
            if (user == null)
            {
                return new GenericReturn { StatusCode = 1, StatusMessage = "The user name or password is not valid" };
            }
            DateTime expires;
            var token = Store.IssueToken(Convert.ToInt64(user["user_id"]), out expires);
            return new GenericReturn
            {
                ReturnData = token,
                ReturnDataXML = new XElement("ValidateUser", new XElement("Token", token), new XElement("ExpiryDate", expires.ToString("O", CultureInfo.InvariantCulture))),
                StatusMessage = "OK"
            };
        }

        /// <summary>The schema scripts for the version, GO-separated.</summary>
        private GenericReturn FillSchema(string version)
        {
            var scripts = ScriptsFor(version);
            if (scripts == null || scripts.Count == 0)
            {
                return new GenericReturn { StatusCode = 1, StatusMessage = "No schema for version " + version };
            }
            return new GenericReturn { ReturnData = string.Join("\nGO\n", scripts.Select(s => (string)s["ddl"])), StatusMessage = "OK" };
        }

        /// <summary>
        /// The server's id of the device (kept for a device registered again, its name and versions updated); refused
        /// for an unknown service or a name that another device holds.
        /// </summary>
        private GenericReturn RegisterDevice(string name, string deviceId, string serviceId, string createdBy, string os, string version)
        {
            long service;
            if (!long.TryParse(serviceId, out service) || Service(service) == null)
            {
                return new GenericReturn { StatusCode = 1, StatusMessage = "Service " + serviceId + " was not found" };
            }
            if (Store.Single("SELECT id FROM devices WHERE service_id = @p0 AND device_name = @p1 COLLATE NOCASE AND device_id <> @p2", service, name, deviceId) != null)
            {
                return new GenericReturn { StatusCode = 1, StatusMessage = "The device name " + name + " is registered to another device" };
            }
            var device = Store.Single("SELECT id FROM devices WHERE service_id = @p0 AND device_id = @p1", service, deviceId);
            if (device == null)
            {
                var id = Store.Insert("INSERT INTO devices (service_id, device_name, device_id, created_by, last_os, last_version, registered) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6)",
                    service, name, deviceId, createdBy, os, version, Store.Now());
                return new GenericReturn { ReturnData = id.ToString(), StatusMessage = "Device registered" };
            }
            Store.Execute("UPDATE devices SET device_name = @p1, last_os = @p2, last_version = @p3 WHERE id = @p0", device["id"], name, os, version);
            return new GenericReturn { ReturnData = device["id"].ToString(), StatusMessage = "Device updated" };
        }

        /// <summary>
        /// One step of a device's configuration download: one table (its stored db_sync rows for the service) per reply,
        /// restarted by the first call, with the progress in ReturnDataXML. A service whose baseline is locked gets 423.
        /// </summary>
        private GenericReturn ConfigurationStep(string deviceId, string serviceId, bool restart)
        {
            long service;
            var data = long.TryParse(serviceId, out service) ? Service(service) : null;
            if (data == null)
            {
                return new GenericReturn { StatusCode = 1, StatusMessage = "Service " + serviceId + " was not found" };
            }
            if ((bool?)data["CONFIG_LOCKED"] == true)
            {
                return new GenericReturn { StatusCode = 423, StatusMessage = "The configuration baseline of the service is locked" };
            }
            var tables = Store.Query("SELECT DISTINCT table_name FROM sync_rows ORDER BY table_name").Select(r => (string)r["table_name"])
                .Where(t => SyncRows(service, t, null).Any()).ToList();
            var progress = Store.Single("SELECT config_next FROM devices WHERE service_id = @p0 AND device_id = @p1", service, deviceId);
            var table = restart ? tables.FirstOrDefault() : progress?["config_next"] as string;
            table = string.IsNullOrEmpty(table) ? null : table;
            var index = table == null ? tables.Count - 1 : tables.IndexOf(table);
            var next = index + 1 < tables.Count ? tables[index + 1] : string.Empty;
            if (progress == null)
            {
                Store.Insert("INSERT INTO devices (service_id, device_id, registered) VALUES (@p0, @p1, @p2)", service, deviceId, Store.Now());
            }
            Store.Execute("UPDATE devices SET config_next = @p2 WHERE service_id = @p0 AND device_id = @p1", service, deviceId, next);
            var result = table == null ? GenericReturn.Of() : GenericReturn.Of(GenericReturn.Table(table, SyncRows(service, table, null)));
            result.ReturnDataXML = new XElement("Progress", new XElement("NextTable", next),
                new XElement("PercentComplete", tables.Count == 0 ? 100 : (index + 1) * 100 / tables.Count),
                new XElement("Timestamp", DateTime.Now.ToString("MM.dd.yyyy HH:mm:ss zz", CultureInfo.InvariantCulture)));
            return result;
        }

        /// <summary>The WCF reply: OpResponse/OpResult holding the data contract members in alphabetical order.</summary>
        private Reply SoapReply(string operation, GenericReturn result)
        {
            XNamespace data = Store.Setting("soapDataNamespace") ?? "http://schemas.datacontract.org/2004/07/MobileServer";
            Func<string, object, XElement> member = (name, value) => value == null
                ? new XElement(data + name, new XAttribute(Instance + "nil", true))
                : new XElement(data + name, value);
            var body = new XElement(Tempuri + operation + "Response",
                new XElement(Tempuri + operation + "Result",
                    new XAttribute(XNamespace.Xmlns + "a", data.NamespaceName), new XAttribute(XNamespace.Xmlns + "i", Instance.NamespaceName),
                    member("ReturnData", result.ReturnData),
                    member("ReturnDataXML", result.ReturnDataXML),
                    member("StatusCode", result.StatusCode),
                    member("StatusCodeSpecified", result.StatusCodeSpecified ? "true" : "false"),
                    member("StatusMessage", result.StatusMessage)));
            var envelope = new XElement(Envelope + "Envelope", new XAttribute(XNamespace.Xmlns + "s", Envelope.NamespaceName), new XElement(Envelope + "Body", body));
            return new Reply { ContentType = "text/xml; charset=utf-8", Body = envelope.ToString(SaveOptions.DisableFormatting) };
        }
    }
}
