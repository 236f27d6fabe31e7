/*
 * Holds the fixed English texts of the program's message boxes: questions that ask the user to
 * confirm an action, and notices that name a missing or invalid entry or report a result. Being
 * const, each value is copied at compile time into every assembly that reads it, so a changed text
 * reaches those assemblies only when they are rebuilt. Entries are kept in case-insensitive order
 * of their names.
 */
namespace pelsaZo
{
    /// <summary>
    /// Texts of the messages shown to the user.
    /// </summary>
    public static class MessageDeclarations
    {
        public const string ApproximateMessage = "The onset time is marked as approximate.";
        public const string ChartReopen = "This chart is already open. Bring it to the front?";
        public const string ClearDatabaseMessage = "All charts and data on this device will be deleted. Do you want to clear the database?";
        public const string ClearedDatabaseMessage = "The database has been cleared.";
        public const string CloseApplicationMessage = "Are you sure you want to close the application?";
        public const string ConnectionFailedTitle = "Connection Failed";
        public const string CopyRecordMessage = "Copy the checked assessments? Existing findings will be replaced.";
        public const string CreateChart = "A chart already exists for this dispatch.";
        /// <summary>
        /// Asks the user to pick the unit and crew again when they are not a crew member of that
        /// unit.
        /// </summary>
        public const string CrewDetailMessage = "You are not a crew member of this unit. Please select the unit and crew again.";
        public const string CrewId = "The crew ID is not valid.";
        public const string DeleteAllRecordsMessage = "Are you sure you want to delete all selected records?";
        /// <summary>
        /// This text and DeleteChart both ask the user to type DELETE before OK; the word shown
        /// here is the one the user is told to enter.
        /// </summary>
        public const string DeleteAttachment = "To delete the selected attachment(s), type DELETE and press OK.";
        public const string DeleteChart = "To delete the selected chart(s), type DELETE and press OK.";
        public const string DeletePatientDetails = "Are you sure you want to delete this patient?";
        public const string DeletePatientRelative = "Are you sure you want to delete this relative?";
        public const string DeletePNNegative = "The onset time has been marked unable to complete.";
        public const string DeleteRecordMessage = "Are you sure you want to delete this record?";
        public const string DeleteRelativeDetails = "Are you sure you want to delete the relative details?";
        public const string EMSSelectMessage = "Please select an EMS agency.";
        public const string FileAccessDenied = "Access to the selected file was denied.";
        public const string FirstAgencyAlreadyOnScene = "Another agency is already marked as first on scene.";
        public const string FrequencyLookupSearch = "Please enter a last name or SSN to search.";
        public const string HospitalSelectMessage = "Please select a hospital.";
        public const string ImportPatientOverwrite = "This patient was imported. Do you want to overwrite the imported details?";
        public const string InvalidDateOfBirth = "The date of birth is not valid.";
        public const string InvalidFileMessage = "The selected file no longer exists. Please select it again.";
        public const string InvalidZip = "Please enter a valid zip code.";
        /// <summary>
        /// Warns that locking is final: a locked form can no longer be changed.
        /// </summary>
        public const string LockTitleMessage = "Once locked, this form can no longer be changed. Lock the form?";
        public const string LogoutDetailsMessage = "Are you sure you want to log out?";
        public const string MissingAgeInfo = "Please enter both the age and the age units.";
        /// <summary>
        /// Points the user to an online login as the way to get a configuration when no local
        /// database exists.
        /// </summary>
        public const string NoDatabaseFound = "No database was found. Please log in online to download the configuration.";
        public const string NoFileNameMessage = "Please select a file to attach.";
        /// <summary>
        /// This and the two texts after it warn that choosing None clears the whole list of
        /// allergies, medications or medical history.
        /// </summary>
        public const string NoneAllergyMessage = "Selecting None will remove all allergies. Continue?";
        public const string NoneMedsMessage = "Selecting None will remove all medications. Continue?";
        public const string NonePMHXMessage = "Selecting None will remove all medical history. Continue?";
        public const string NoPatientMessage = "Mark this chart as no patient?";
        /// <summary>
        /// States the order odometer readings must keep: each later reading, at referring, at
        /// receiving and end, above the start.
        /// </summary>
        public const string OdometerMessage = "Odometer readings must increase from start to at referring, at receiving and end.";
        public const string OktaAuthenticationMessage = "Sign in with Okta to continue.";
        public const string OtherComplaint = "Please enter the complaint.";
        public const string PatientChartDeleteMessage = "Are you sure you want to delete this lab?";
        public const string PatientDeleteSelectMessage = "Please select a patient to delete.";
        public const string PatientOpenSelectMessage = "Please select a patient to open.";
        /// <summary>
        /// States that one crew member cannot hold both the student and preceptor roles.
        /// </summary>
        public const string PreceptorSelectMessage = "A crew member cannot be both student and preceptor.";
        public const string ProtocolProcedureDeleteMessage = "This procedure was added by a protocol. Are you sure you want to delete it?";
        public const string PTSSCore = "Please enter all pediatric trauma score values.";
        public const string RelatedPatientMessage = "Create a related patient chart for this dispatch?";
        /// <summary>
        /// Names all four representative fields that must be filled: signature, printed name,
        /// address and reason.
        /// </summary>
        public const string RequiredAuthorizedRepresentativeMessage = "Please enter the representative signature, printed name, address and reason.";
        public const string RequiredCrewSignatureMessage = "Please enter the crew signature.";
        public const string RequiredWitnessSigAndName = "Please enter the witness signature and name.";
        /// <summary>
        /// Lists the three inputs the RTS needs: GCS, systolic BP and respiratory rate.
        /// </summary>
        public const string RTSScore = "Please enter the GCS, systolic BP and respiratory rate to calculate the RTS.";
        public const string SaveMedication = "Save this medication?";
        public const string SelectChart = "Please select a chart.";
        public const string SetDefaultsMessage = "Setting defaults will replace the existing assessment. Continue?";
        /// <summary>
        /// Tells the user the background service must be stopped before the database can be
        /// cleared.
        /// </summary>
        public const string StopWindowsBackgroundService = "Please stop the background service before clearing the database.";
        /// <summary>
        /// Ends with a colon and holds no number, so the ticket number has to be appended after it
        /// for the text to be complete.
        /// </summary>
        public const string SubmitTicket = "Your support ticket was submitted. Ticket number:";
        public const string SubmitTicketFailed = "The support ticket could not be submitted.";
        public const string UnSavedSignatureMessage = "The signature has not been saved. Close without saving?";
        public const string UploadandSSO = "The chart was uploaded.";
        /// <summary>
        /// Tells the user that the upload is followed by deletion from this device.
        /// </summary>
        public const string UploadDeleteConfirmation = "The selected charts will be uploaded and then deleted from this device. Continue?";
        public const string UploadDeleteOpenChartMessage = "Some selected charts are open. Close them and continue?";
        public const string UploadPrintAvoidMessage = "The chart is being uploaded and cannot be printed now.";
        public const string ValidDateOfBirth = "Please enter a valid date of birth.";
        /// <summary>
        /// States that Not Applicable excludes every other race selection.
        /// </summary>
        public const string ValidNotApplicable = "Not Applicable cannot be combined with other races.";
        public const string ValidPhoneNumber = "Please enter a valid phone number.";
        public const string ValidPostalCode = "Please enter a valid postal code.";
        public const string ValidSessionCode = "Please enter a valid support session code.";
        public const string ValidSSN = "Please enter a valid SSN.";
        /// <summary>
        /// The last entry; a new text goes in its place in name order, not simply at the end.
        /// </summary>
        public const string WindowCancel = "Changes will be lost. Close the window?";
    }
}
