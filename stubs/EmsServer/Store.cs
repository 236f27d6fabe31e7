// Stand-in for the program's back-end server: its state, kept in its own SQLite file and seeded from Data/seed.json
// and Data/sync.json (or files of those names in the data folder).
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace EmsServer
{
    /// <summary>
    /// One SQLite connection guarded by a lock. Flexible rows (dispatches, patients, documents, sync rows, EKG cases)
    /// are kept as JSON text beside the columns the server filters on.
    /// </summary>
    public class Store : IDisposable
    {
        private const string Ddl = @"
CREATE TABLE IF NOT EXISTS settings (name TEXT PRIMARY KEY, value TEXT);
CREATE TABLE IF NOT EXISTS services (service_id INTEGER PRIMARY KEY, data TEXT);
CREATE TABLE IF NOT EXISTS users (user_id INTEGER PRIMARY KEY, username TEXT, password TEXT, okta INTEGER);
CREATE TABLE IF NOT EXISTS tokens (token TEXT PRIMARY KEY, user_id INTEGER, expires TEXT);
CREATE TABLE IF NOT EXISTS user_services (user_id INTEGER, service_id INTEGER);
CREATE TABLE IF NOT EXISTS units (unit_id INTEGER PRIMARY KEY, service_id INTEGER, device_id TEXT, data TEXT);
CREATE TABLE IF NOT EXISTS dispatches (id INTEGER PRIMARY KEY AUTOINCREMENT, service_id INTEGER, unit_id INTEGER, disp_id TEXT, ts_modified TEXT, data TEXT);
CREATE TABLE IF NOT EXISTS patients (ptid INTEGER PRIMARY KEY, service_id INTEGER, lname TEXT, fname TEXT, dob TEXT, ssn TEXT, subscribed_from TEXT, subscribed_until TEXT, data TEXT, tables TEXT);
CREATE TABLE IF NOT EXISTS documents (doc_id INTEGER PRIMARY KEY, service_id INTEGER, parent_id INTEGER, data TEXT, content TEXT);
CREATE TABLE IF NOT EXISTS charts (prid INTEGER PRIMARY KEY AUTOINCREMENT, service_id INTEGER, device_id TEXT, software_version TEXT, xml TEXT, state TEXT, partial INTEGER, uploaded TEXT, closed TEXT, closed_by TEXT, finalized TEXT);
CREATE TABLE IF NOT EXISTS chart_images (id INTEGER PRIMARY KEY AUTOINCREMENT, prid INTEGER, orig_prid INTEGER, service_id INTEGER, device_id TEXT, column_name TEXT, utc_offset TEXT, table_xml TEXT, data TEXT);
CREATE TABLE IF NOT EXISTS device_status (id INTEGER PRIMARY KEY AUTOINCREMENT, service_id INTEGER, device_id TEXT, user_id INTEGER, version TEXT, num_charts INTEGER, os TEXT, last_login TEXT, last_logout TEXT, received TEXT);
CREATE TABLE IF NOT EXISTS tickets (ticket_id INTEGER PRIMARY KEY AUTOINCREMENT, data TEXT, created TEXT);
CREATE TABLE IF NOT EXISTS ticket_docs (id INTEGER PRIMARY KEY AUTOINCREMENT, ticket_id INTEGER, file_name TEXT, content TEXT);
CREATE TABLE IF NOT EXISTS schema_scripts (script_id INTEGER PRIMARY KEY, sub_id INTEGER, version TEXT, minor INTEGER, sub INTEGER, ddl TEXT, date_added TEXT, min_base TEXT, max_base TEXT);
CREATE TABLE IF NOT EXISTS sync_rows (id INTEGER PRIMARY KEY AUTOINCREMENT, table_name TEXT, modified TEXT, data TEXT);
CREATE TABLE IF NOT EXISTS messages (id INTEGER PRIMARY KEY AUTOINCREMENT, prid INTEGER, hosp_id INTEGER, message TEXT, direction INTEGER, dt_sent TEXT, dt_received TEXT, dt_ack TEXT, message_type TEXT);
CREATE TABLE IF NOT EXISTS devices (id INTEGER PRIMARY KEY AUTOINCREMENT, service_id INTEGER, device_name TEXT, device_id TEXT, created_by INTEGER, last_os TEXT, last_version TEXT, config_next TEXT, registered TEXT);
CREATE TABLE IF NOT EXISTS census_tracts (zip TEXT, state TEXT, tract TEXT);
CREATE TABLE IF NOT EXISTS ekg_cases (id INTEGER PRIMARY KEY, service_id INTEGER, serial TEXT, vendor TEXT, power_on TEXT, data TEXT, events TEXT, reports TEXT);";

        /// <summary>Sortable UTC time text used for every stored time.</summary>
        public const string TimeFormat = "yyyy-MM-dd HH:mm:ss.fff";

        private readonly SQLiteConnection _connection;
        private readonly object _lock = new object();

        public Store(string dataDirectory)
        {
            Directory.CreateDirectory(dataDirectory);
            var file = Path.Combine(dataDirectory, "EmsServer.db");
            var isNew = !File.Exists(file);
            _connection = new SQLiteConnection("Data Source=" + file);
            _connection.Open();
            Execute(Ddl);
            if (isNew)
            {
                Seed(dataDirectory);
            }
        }

        public static string Now() { return DateTime.UtcNow.ToString(TimeFormat, CultureInfo.InvariantCulture); }

        #region SQL helpers
        /// <summary>Runs SQL whose values are given as @p0, @p1, ... parameters.</summary>
        public int Execute(string sql, params object[] args)
        {
            lock (_lock)
            {
                using (var command = Command(sql, args))
                {
                    return command.ExecuteNonQuery();
                }
            }
        }

        public long Insert(string sql, params object[] args)
        {
            lock (_lock)
            {
                using (var command = Command(sql, args))
                {
                    command.ExecuteNonQuery();
                    command.CommandText = "SELECT last_insert_rowid()";
                    return Convert.ToInt64(command.ExecuteScalar());
                }
            }
        }

        public List<Dictionary<string, object>> Query(string sql, params object[] args)
        {
            var rows = new List<Dictionary<string, object>>();
            lock (_lock)
            {
                using (var command = Command(sql, args))
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var row = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            row[reader.GetName(i)] = reader.IsDBNull(i) ? null : reader.GetValue(i);
                        }
                        rows.Add(row);
                    }
                }
            }
            return rows;
        }

        public Dictionary<string, object> Single(string sql, params object[] args)
        {
            return Query(sql, args).FirstOrDefault();
        }

        /// <summary>The JSON rows held in the "data" column of each result row.</summary>
        public List<JObject> JsonRows(string sql, params object[] args)
        {
            return Query(sql, args).Select(r => Parse((string)r["data"])).ToList();
        }

        /// <summary>Parses JSON keeping date-like text as text, so stored times compare and come back unchanged.</summary>
        public static JObject Parse(string json)
        {
            return JsonConvert.DeserializeObject<JObject>(json, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None }) ?? new JObject();
        }

        private SQLiteCommand Command(string sql, object[] args)
        {
            var command = _connection.CreateCommand();
            command.CommandText = sql;
            for (int i = 0; i < args.Length; i++)
            {
                command.Parameters.AddWithValue("@p" + i, args[i] ?? DBNull.Value);
            }
            return command;
        }
        #endregion

        #region users
        public string Setting(string name)
        {
            var row = Single("SELECT value FROM settings WHERE name = @p0", name);
            return row == null ? null : (string)row["value"];
        }

        /// <summary>
        /// The form the client sends as encryptedPwd: base64 of TripleDES (ECB, PKCS7) over the UTF-8 text, keyed
        /// with settings.cipherKey. Stored passwords are kept in this form too.
        /// </summary>
        public static string EncryptPassword(string plain, string key)
        {
            using (var des = TripleDES.Create())
            {
                des.Key = Encoding.UTF8.GetBytes(key);
                des.Mode = CipherMode.ECB;
                des.Padding = PaddingMode.PKCS7;
                var bytes = Encoding.UTF8.GetBytes(plain);
                return Convert.ToBase64String(des.CreateEncryptor().TransformFinalBlock(bytes, 0, bytes.Length));
            }
        }

        public string EncryptPassword(string plain) { return EncryptPassword(plain, Setting("cipherKey")); }

        /// <summary>
        /// A new token for the user, valid for settings.tokenHours; the user's other tokens stay valid until they expire.
        /// </summary>
        public string IssueToken(long userId, out DateTime expires)
        {
            var token = Guid.NewGuid().ToString("N");
            expires = DateTime.UtcNow.AddHours(double.Parse(Setting("tokenHours") ?? "8", CultureInfo.InvariantCulture));
            Execute("INSERT INTO tokens (token, user_id, expires) VALUES (@p0, @p1, @p2)", token, userId, expires.ToString(TimeFormat, CultureInfo.InvariantCulture));
            return token;
        }

        /// <summary>The user (user_id, username) of an unexpired token, or null.</summary>
        public Dictionary<string, object> TokenUser(string token)
        {
            return string.IsNullOrEmpty(token) ? null : Single(
                "SELECT u.user_id, u.username FROM tokens t JOIN users u ON u.user_id = t.user_id WHERE t.token = @p0 AND t.expires > @p1", token, Now());
        }
        #endregion

        #region seeding
        private void Seed(string dataDirectory)
        {
            var seed = ReadSeed(dataDirectory, "seed.json");
            foreach (var setting in ((JObject)seed["settings"] ?? new JObject()).Properties())
            {
                Execute("INSERT INTO settings (name, value) VALUES (@p0, @p1)", setting.Name, (string)setting.Value);
            }
            foreach (var service in Items(seed, "services"))
            {
                Execute("INSERT INTO services (service_id, data) VALUES (@p0, @p1)", (long)service["SERVICE_ID"], Text(service));
            }
            foreach (var user in Items(seed, "users"))
            {
                Execute("INSERT INTO users (user_id, username, password, okta) VALUES (@p0, @p1, @p2, @p3)",
                    (long)user["USER_ID"], (string)user["USERNAME"], EncryptPassword((string)user["PASSWORD"]), (bool?)user["OKTA"] == true ? 1 : 0);
                foreach (var serviceId in (JArray)user["SERVICES"] ?? new JArray())
                {
                    Execute("INSERT INTO user_services (user_id, service_id) VALUES (@p0, @p1)", (long)user["USER_ID"], (long)serviceId);
                }
            }
            foreach (var unit in Items(seed, "units"))
            {
                Execute("INSERT INTO units (unit_id, service_id, device_id, data) VALUES (@p0, @p1, @p2, @p3)",
                    (long)unit["UNIT_ID"], (long)unit["SERVICE_ID"], (string)unit["DEVICE_ID"], Text(unit));
            }
            foreach (var dispatch in Items(seed, "dispatches"))
            {
                Execute("INSERT INTO dispatches (service_id, unit_id, disp_id, ts_modified, data) VALUES (@p0, @p1, @p2, @p3, @p4)",
                    (long)dispatch["SERVICE_ID"], (long?)dispatch["UNIT_ID"], (string)dispatch["DISP_ID"], (string)dispatch["TS_MODIFIED"], Text(dispatch));
            }
            foreach (var patient in Items(seed, "patients"))
            {
                var tables = patient["TABLES"];
                patient.Remove("TABLES");
                Execute("INSERT INTO patients (ptid, service_id, lname, fname, dob, ssn, subscribed_from, subscribed_until, data, tables) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9)",
                    (long)patient["PTID"], (long)patient["SERVICE_ID"], (string)patient["LNAME"], (string)patient["FNAME"], (string)patient["DOB"],
                    (string)patient["SSN"], (string)patient["SUBSCRIBED_FROM"], (string)patient["SUBSCRIBED_UNTIL"], Text(patient), tables == null ? "{}" : Text(tables));
            }
            foreach (var document in Items(seed, "documents"))
            {
                var content = (string)document["CONTENT"];
                document.Remove("CONTENT");
                Execute("INSERT INTO documents (doc_id, service_id, parent_id, data, content) VALUES (@p0, @p1, @p2, @p3, @p4)",
                    (long)document["DOC_ID"], (long)document["SERVICE_ID"], (long?)document["PARENT_ID"] ?? 0, Text(document), content);
            }
            // The service's earlier charts: the server numbers the charts it is sent past these.
            foreach (var chart in Items(seed, "charts"))
            {
                Execute("INSERT INTO charts (prid, service_id, device_id, software_version, xml, state, partial, uploaded, closed, closed_by) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, 0, @p6, @p7, @p8)",
                    (long)chart["PRID"], (long)chart["SERVICE_ID"], (string)chart["DEVICE_ID"], (string)chart["SOFTWARE_VERSION"], (string)chart["XML"],
                    (string)chart["STATE"], (string)chart["UPLOADED"], (string)chart["CLOSED"], (string)chart["CLOSED_BY"]);
            }
            foreach (var message in Items(seed, "messages"))
            {
                Execute("INSERT INTO messages (prid, hosp_id, message, direction, dt_sent, message_type) VALUES (@p0, @p1, @p2, @p3, @p4, @p5)",
                    (long)message["PRID"], (long?)message["HOSP_ID"], (string)message["MESSAGE"], (long?)message["DIRECTION"] ?? 1, (string)message["DT_SENT"], (string)message["MESSAGE_TYPE"]);
            }
            foreach (var ekg in Items(seed, "ekg"))
            {
                AddEkgCase(ekg);
            }
            foreach (var tract in Items(seed, "census"))
            {
                Execute("INSERT INTO census_tracts (zip, state, tract) VALUES (@p0, @p1, @p2)", (string)tract["ZIP"], (string)tract["STATE"], (string)tract["TRACT"]);
            }
            foreach (var script in Items(seed, "schema"))
            {
                var file = FindDataFile(dataDirectory, (string)script["FILE"]);
                Execute("INSERT INTO schema_scripts (script_id, sub_id, version, minor, sub, ddl, date_added, min_base, max_base) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8)",
                    (long)script["SCRIPT_ID"], (long)script["SUB_ID"], (string)script["VERSION"], (long)script["MINOR"], (long)script["SUB"],
                    file == null ? string.Empty : File.ReadAllText(file), Now(), (string)script["MIN_BASE"], (string)script["MAX_BASE"]);
            }
            foreach (var table in ReadSeed(dataDirectory, "sync.json").Properties())
            {
                foreach (JObject row in (JArray)table.Value)
                {
                    AddSyncRow(table.Name, row);
                }
            }
        }

        /// <summary>Stores (or replaces, by the table's first column) a row that db_sync serves as changed now.</summary>
        public void AddSyncRow(string table, JObject row)
        {
            Execute("INSERT INTO sync_rows (table_name, modified, data) VALUES (@p0, @p1, @p2)", table.ToUpperInvariant(), Now(), Text(row));
        }

        /// <summary>Stores a cloud EKG case: its row (ID, SERVICE_ID, MONITOR_SERIAL, DEVICE_TYPE, POWER_ON, ...) with EVENTS and REPORTS.</summary>
        public void AddEkgCase(JObject ekg)
        {
            var row = (JObject)ekg.DeepClone();
            var events = row["EVENTS"] ?? new JArray();
            var reports = row["REPORTS"] ?? new JArray();
            row.Remove("EVENTS");
            row.Remove("REPORTS");
            Execute("INSERT INTO ekg_cases (id, service_id, serial, vendor, power_on, data, events, reports) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7)",
                (long)row["ID"], (long)row["SERVICE_ID"], (string)row["MONITOR_SERIAL"], (string)row["DEVICE_TYPE"], (string)row["POWER_ON"], Text(row), Text(events), Text(reports));
        }

        private static IEnumerable<JObject> Items(JObject seed, string name)
        {
            return ((JArray)seed[name] ?? new JArray()).Cast<JObject>();
        }

        private static string Text(JToken token) { return token.ToString(Formatting.None); }

        /// <summary>A seed file of this name in the data folder wins over the one shipped beside the program.</summary>
        private static JObject ReadSeed(string dataDirectory, string name)
        {
            var file = FindDataFile(dataDirectory, name);
            if (file == null)
            {
                return new JObject();
            }
            using (var reader = new JsonTextReader(new StreamReader(file)) { DateParseHandling = DateParseHandling.None })
            {
                return JObject.Load(reader, new JsonLoadSettings { CommentHandling = CommentHandling.Ignore });
            }
        }

        private static string FindDataFile(string dataDirectory, string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            var shipped = Path.Combine(Path.GetDirectoryName(new Uri(typeof(Store).Assembly.CodeBase).LocalPath), "Data");
            return new[] { Path.Combine(dataDirectory, name), Path.Combine(shipped, name) }.FirstOrDefault(File.Exists);
        }
        #endregion

        public void Dispose()
        {
            lock (_lock)
            {
                _connection.Dispose();
            }
        }
    }
}
