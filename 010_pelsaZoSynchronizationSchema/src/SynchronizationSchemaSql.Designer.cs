namespace pelsaZo.Synchronization.Schema {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class SynchronizationSchemaSql {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal SynchronizationSchemaSql() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("pelsaZo.Synchronization.Schema.SynchronizationSchemaSql", typeof(SynchronizationSchemaSql).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to ALTER TABLE MOBILEDB_INFO ADD COLUMN MobileDbVersion nvarchar(50) NULL.
        /// </summary>
        internal static string ADDMOBILEDBVERSIONCOLUMN {
            get {
                return ResourceManager.GetString("ADDMOBILEDBVERSIONCOLUMN", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to CREATE TABLE IF NOT EXISTS CLIENT_SCRIPT_TRACKER (SCRIPT_ID int NOT NULL PRIMARY KEY, SUB_ID int NULL, VERSION nvarchar(50) NULL, RUN_ON datetime NULL).
        /// </summary>
        internal static string CREATECLIENTSCRIPTTRACKER {
            get {
                return ResourceManager.GetString("CREATECLIENTSCRIPTTRACKER", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to SELECT MobileDbVersion FROM MOBILEDB_INFO.
        /// </summary>
        internal static string GetCurrentMobileDbVersion {
            get {
                return ResourceManager.GetString("GetCurrentMobileDbVersion", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to SELECT name FROM pragma_table_info('MOBILEDB_INFO') WHERE name = 'MobileDbVersion'.
        /// </summary>
        internal static string GetMobileDbVersion {
            get {
                return ResourceManager.GetString("GetMobileDbVersion", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to SELECT NextScript FROM MOBILEDB_INFO.
        /// </summary>
        internal static string GetNextScriptFromMobileDB {
            get {
                return ResourceManager.GetString("GetNextScriptFromMobileDB", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to SELECT SCRIPT_ID, SUB_ID, VERSION, RUN_ON FROM CLIENT_SCRIPT_TRACKER WHERE SCRIPT_ID = {0}.
        /// </summary>
        internal static string GetScriptTrackerUsingScriptId {
            get {
                return ResourceManager.GetString("GetScriptTrackerUsingScriptId", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to INSERT INTO CLIENT_SCRIPT_TRACKER (SCRIPT_ID, SUB_ID, VERSION, RUN_ON) VALUES ({0}, {1}, '{2}', '{3:yyyy-MM-dd HH:mm:ss}').
        /// </summary>
        internal static string InsertRecordClientScriptTracker {
            get {
                return ResourceManager.GetString("InsertRecordClientScriptTracker", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to UPDATE MOBILEDB_INFO SET MobileDbVersion = '{0}'.
        /// </summary>
        internal static string UpdateMobileDB {
            get {
                return ResourceManager.GetString("UpdateMobileDB", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to UPDATE MOBILEDB_INFO SET NextScript = {0}.
        /// </summary>
        internal static string UpdateNextScriptColumn {
            get {
                return ResourceManager.GetString("UpdateNextScriptColumn", resourceCulture);
            }
        }
    }
}
