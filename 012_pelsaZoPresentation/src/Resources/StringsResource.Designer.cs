namespace pelsaZo.Presentation {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc. The program's
    ///   dialog texts and the SQL the App runs on REQUESTRESPONSE_COMMANDS.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class StringsResource {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal StringsResource() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("pelsaZo.Presentation.StringsResource", typeof(StringsResource).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The body type cannot be changed to one that does not matc....
        /// </summary>
        internal static string AgeBodyTypeMismatch {
            get {
                return ResourceManager.GetString("AgeBodyTypeMismatch", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Cancel.
        /// </summary>
        internal static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The administrator has requested the upload of your open c....
        /// </summary>
        internal static string ChartCloseText {
            get {
                return ResourceManager.GetString("ChartCloseText", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to An unexpected error has occurred. The details have been w....
        /// </summary>
        internal static string Error {
            get {
                return ResourceManager.GetString("Error", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Change Gender.
        /// </summary>
        internal static string GenderChangeConfirmation {
            get {
                return ResourceManager.GetString("GenderChangeConfirmation", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Changing the body diagram to female clears the assessment....
        /// </summary>
        internal static string GenderChangeFemale {
            get {
                return ResourceManager.GetString("GenderChangeFemale", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Changing the body diagram to male clears the assessments ....
        /// </summary>
        internal static string GenderChangeMale {
            get {
                return ResourceManager.GetString("GenderChangeMale", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Information.
        /// </summary>
        internal static string Information {
            get {
                return ResourceManager.GetString("Information", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to INSERT INTO REQUESTRESPONSE_COMMANDS (GUID, REQACTION, RE....
        /// </summary>
        internal static string InsertNotificationRequest {
            get {
                return ResourceManager.GetString("InsertNotificationRequest", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to UPDATE REQUESTRESPONSE_COMMANDS SET ISREASSIGNED = 1 WHER....
        /// </summary>
        internal static string IsRoomReassigned {
            get {
                return ResourceManager.GetString("IsRoomReassigned", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The narrative already has text. Do you want to replace it?.
        /// </summary>
        internal static string NarrativeWarning {
            get {
                return ResourceManager.GetString("NarrativeWarning", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to OK.
        /// </summary>
        internal static string Ok {
            get {
                return ResourceManager.GetString("Ok", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Unable to connect to the remote server.
        /// </summary>
        internal static string RemoteConnectionError {
            get {
                return ResourceManager.GetString("RemoteConnectionError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The administrator has requested that pelsaZo be shut down....
        /// </summary>
        internal static string ShutDownAlert {
            get {
                return ResourceManager.GetString("ShutDownAlert", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The connection to the {0} notification service could not ....
        /// </summary>
        internal static string SignalRConnError {
            get {
                return ResourceManager.GetString("SignalRConnError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to pelsaZo needs Windows 7 Service Pack 1. Do you want to op....
        /// </summary>
        internal static string Sp1NotFound {
            get {
                return ResourceManager.GetString("Sp1NotFound", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to SERVICE PACK 1.
        /// </summary>
        internal static string Sp1String {
            get {
                return ResourceManager.GetString("Sp1String", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to https://www.microsoft.com/download/details.aspx?id=5842.
        /// </summary>
        internal static string Sp1URL {
            get {
                return ResourceManager.GetString("Sp1URL", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to UPDATE REQUESTRESPONSE_COMMANDS SET RESPACTION = @RESPACT....
        /// </summary>
        internal static string UpdateAssignRoom {
            get {
                return ResourceManager.GetString("UpdateAssignRoom", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to UpdateRecords.
        /// </summary>
        internal static string UpdateRecords {
            get {
                return ResourceManager.GetString("UpdateRecords", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to UPDATE REQUESTRESPONSE_COMMANDS SET RESPACTION = @RESPACT....
        /// </summary>
        internal static string UpdateResponseNotification {
            get {
                return ResourceManager.GetString("UpdateResponseNotification", resourceCulture);
            }
        }
    }
}
