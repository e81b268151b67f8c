namespace GsiConfigurationResources.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    // Written by hand in the form StronglyTypedResourceBuilder generates.
    // Every key in Resources.resx has one property here.
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("GsiConfigurationResources.Properties.Resources", typeof(Resources).Assembly);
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
        ///   Looks up a localized string similar to Cancel.
        /// </summary>
        internal static string CancelPhrase {
            get {
                return ResourceManager.GetString("CancelPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Do you want to clear the facility information?
        /// </summary>
        internal static string ClearFacilityInfo {
            get {
                return ResourceManager.GetString("ClearFacilityInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Do you want to remove all users from the list?
        /// </summary>
        internal static string ClearUsersList {
            get {
                return ResourceManager.GetString("ClearUsersList", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Do you want to clear the word list favorites?
        /// </summary>
        internal static string ClearWordListFavorites {
            get {
                return ResourceManager.GetString("ClearWordListFavorites", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Complete.
        /// </summary>
        internal static string CompletePhrase {
            get {
                return ResourceManager.GetString("CompletePhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Configuration.
        /// </summary>
        internal static string Configuration {
            get {
                return ResourceManager.GetString("Configuration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Confirmation.
        /// </summary>
        internal static string ConfirmationPhrase {
            get {
                return ResourceManager.GetString("ConfirmationPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Could not connect to the instrument.
        /// </summary>
        internal static string CouldNotConnectPhrase {
            get {
                return ResourceManager.GetString("CouldNotConnectPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The instrument date and time were updated.
        /// </summary>
        internal static string DateTimeUpdatedPhrase {
            get {
                return ResourceManager.GetString("DateTimeUpdatedPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Do you want to delete the selected examiner?
        /// </summary>
        internal static string DeleteExaminerConfirmation {
            get {
                return ResourceManager.GetString("DeleteExaminerConfirmation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Do you want to delete the selected word lists from the instrument?
        /// </summary>
        internal static string DeleteInternalWordList {
            get {
                return ResourceManager.GetString("DeleteInternalWordList", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Do you want to delete the selected external word list?
        /// </summary>
        internal static string DeleteSelectedCD {
            get {
                return ResourceManager.GetString("DeleteSelectedCD", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Do you want to delete the selected word?
        /// </summary>
        internal static string DeleteSelectedWord {
            get {
                return ResourceManager.GetString("DeleteSelectedWord", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Do you want to delete the selected word limit?
        /// </summary>
        internal static string DeleteSelectedWordLimit {
            get {
                return ResourceManager.GetString("DeleteSelectedWordLimit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The Off entry cannot be deleted.
        /// </summary>
        internal static string DeleteWordLimitOffDenied {
            get {
                return ResourceManager.GetString("DeleteWordLimitOffDenied", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The configuration has unsaved changes. Do you want to discard them?
        /// </summary>
        internal static string DiscardConfigurationChangesPhrase {
            get {
                return ResourceManager.GetString("DiscardConfigurationChangesPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The log files could not be sent by email.
        /// </summary>
        internal static string EmailLogFilesFailedPhrase {
            get {
                return ResourceManager.GetString("EmailLogFilesFailedPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Do you want to erase the password of all users?
        /// </summary>
        internal static string Erase_password_on_all_the_users {
            get {
                return ResourceManager.GetString("Erase_password_on_all_the_users", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The configuration could not be read from the instrument.
        /// </summary>
        internal static string ErrorConfigFileExistsPhrase {
            get {
                return ResourceManager.GetString("ErrorConfigFileExistsPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error.
        /// </summary>
        internal static string ErrorPhrase {
            get {
                return ResourceManager.GetString("ErrorPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The instrument date and time could not be updated.
        /// </summary>
        internal static string ErrorUpdatingDateTimePhrase {
            get {
                return ResourceManager.GetString("ErrorUpdatingDateTimePhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The examiner name must be 3 to 40 characters long.
        /// </summary>
        internal static string ExaminerLengthRequirements {
            get {
                return ResourceManager.GetString("ExaminerLengthRequirements", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Enter an examiner name.
        /// </summary>
        internal static string ExaminerNameEmpty {
            get {
                return ResourceManager.GetString("ExaminerNameEmpty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This examiner name already exists. Examiner names must be unique.
        /// </summary>
        internal static string ExaminerNameMustBeUnique {
            get {
                return ResourceManager.GetString("ExaminerNameMustBeUnique", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The external word lists could not be read from the instrument.
        /// </summary>
        internal static string ExWordListErrorPhrase {
            get {
                return ResourceManager.GetString("ExWordListErrorPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select at least one free field speaker.
        /// </summary>
        internal static string Facility4speakerMinText {
            get {
                return ResourceManager.GetString("Facility4speakerMinText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select at least one free field speaker.
        /// </summary>
        internal static string Facility_4speakerMin_Text {
            get {
                return ResourceManager.GetString("Facility_4speakerMin_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Free field speakers.
        /// </summary>
        internal static string Facility_4speakerMin_Title {
            get {
                return ResourceManager.GetString("Facility_4speakerMin_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The PC log files were saved, but the log files could not be retrieved from the instrument.
        /// </summary>
        internal static string FailedToRetrieveFilesFromDevice2 {
            get {
                return ResourceManager.GetString("FailedToRetrieveFilesFromDevice2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The instrument log files were saved, but the PC log files could not be saved.
        /// </summary>
        internal static string FailedToRetrieveFilesFromDevice3 {
            get {
                return ResourceManager.GetString("FailedToRetrieveFilesFromDevice3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Free field 3.
        /// </summary>
        internal static string FF3 {
            get {
                return ResourceManager.GetString("FF3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Free field 4.
        /// </summary>
        internal static string FF4 {
            get {
                return ResourceManager.GetString("FF4", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Access to the instrument was denied.
        /// </summary>
        internal static string InstrumentAccessDenied {
            get {
                return ResourceManager.GetString("InstrumentAccessDenied", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The selected file is not a valid image.
        /// </summary>
        internal static string InvalidImage {
            get {
                return ResourceManager.GetString("InvalidImage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A language change takes effect after a restart.
        /// </summary>
        internal static string LanguageSettingChanged_Msg {
            get {
                return ResourceManager.GetString("LanguageSettingChanged_Msg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Left.
        /// </summary>
        internal static string Left {
            get {
                return ResourceManager.GetString("Left", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The configuration could not be loaded.
        /// </summary>
        internal static string LoadConfigFileError {
            get {
                return ResourceManager.GetString("LoadConfigFileError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Every user must have a password.
        /// </summary>
        internal static string MissingPasswordPhrase {
            get {
                return ResourceManager.GetString("MissingPasswordPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to At least one user must be an administrator.
        /// </summary>
        internal static string NeedAdministrator {
            get {
                return ResourceManager.GetString("NeedAdministrator", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to At least one examiner must be entered.
        /// </summary>
        internal static string NeedExaminerPhrase {
            get {
                return ResourceManager.GetString("NeedExaminerPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No.
        /// </summary>
        internal static string No {
            get {
                return ResourceManager.GetString("No", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No sound files were found on the instrument.
        /// </summary>
        internal static string NoWavFiles {
            get {
                return ResourceManager.GetString("NoWavFiles", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Off.
        /// </summary>
        internal static string Off {
            get {
                return ResourceManager.GetString("Off", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to OK.
        /// </summary>
        internal static string OKPhrase {
            get {
                return ResourceManager.GetString("OKPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The passwords were cleared.
        /// </summary>
        internal static string PasswordCleared {
            get {
                return ResourceManager.GetString("PasswordCleared", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The passwords do not match.
        /// </summary>
        internal static string PasswordsDoNotMatch {
            get {
                return ResourceManager.GetString("PasswordsDoNotMatch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please wait...
        /// </summary>
        internal static string PleaseWait {
            get {
                return ResourceManager.GetString("PleaseWait", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The report logo could not be read from the instrument.
        /// </summary>
        internal static string ReportLogoErrorPhrase {
            get {
                return ResourceManager.GetString("ReportLogoErrorPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Right.
        /// </summary>
        internal static string Right {
            get {
                return ResourceManager.GetString("Right", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Each column allows at most three speakers.
        /// </summary>
        internal static string RoutingChannelMaxError {
            get {
                return ResourceManager.GetString("RoutingChannelMaxError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Routing error.
        /// </summary>
        internal static string RoutingError {
            get {
                return ResourceManager.GetString("RoutingError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to At most four free field speakers can be selected.
        /// </summary>
        internal static string RoutingSumMaxErrorMsg {
            get {
                return ResourceManager.GetString("RoutingSumMaxErrorMsg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The configuration could not be saved.
        /// </summary>
        internal static string SaveConfigFileError {
            get {
                return ResourceManager.GetString("SaveConfigFileError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The log files were saved.
        /// </summary>
        internal static string SaveLogFilesComplete {
            get {
                return ResourceManager.GetString("SaveLogFilesComplete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The log files could not be saved.
        /// </summary>
        internal static string SaveLogFilesFailed {
            get {
                return ResourceManager.GetString("SaveLogFilesFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Collecting the log files...
        /// </summary>
        internal static string SaveOrEmailMsg {
            get {
                return ResourceManager.GetString("SaveOrEmailMsg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The configuration was sent to the instrument.
        /// </summary>
        internal static string SaveToDeviceCompletePhrase {
            get {
                return ResourceManager.GetString("SaveToDeviceCompletePhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Examiner name and password required.
        /// </summary>
        internal static string Text_ExaminerNamePasswordReq {
            get {
                return ResourceManager.GetString("Text_ExaminerNamePasswordReq", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Examiner name required.
        /// </summary>
        internal static string Text_ExaminerNameRequired {
            get {
                return ResourceManager.GetString("Text_ExaminerNameRequired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No login required.
        /// </summary>
        internal static string Text_NoLoginRequired {
            get {
                return ResourceManager.GetString("Text_NoLoginRequired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Version.
        /// </summary>
        internal static string Version {
            get {
                return ResourceManager.GetString("Version", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Yes.
        /// </summary>
        internal static string Yes {
            get {
                return ResourceManager.GetString("Yes", resourceCulture);
            }
        }
    }
}
