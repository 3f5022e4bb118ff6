/*
 * The desktop app's texts. Start and Stopped are also the service status stored in the settings,
 * which ADAgentService compares with "Stopped".
 */
namespace TALRORO.ADAgent.Resource
{
    /// <summary>
    /// Holds the desktop app's user-facing texts as public static strings, grouped by screen. The
    /// shown code only declares them, so any of them can be read, or reassigned, from anywhere in
    /// the assembly. Several are composite format strings for String.Format: ImportSuccess and
    /// ImportWithoutSSOSuccess use {0}, {1} and {2}, and EnableSSOSuccess, DisableSSOSuccess and
    /// DeleteSuccess use fewer. Passing fewer arguments than a string's highest placeholder throws
    /// a FormatException.
    /// </summary>
    public static class AppRes
    {
        // Sign-in
        public static string SignUpRemain = "No account yet? Sign up";
        public static string NetError = "The network is not available. Please check your connection and try again.";
        public static string UsernameMissed = "Please enter your user name.";
        public static string PasswordMissed = "Please enter your password.";
        public static string SignInProgressTALRORO = "Signing in to your group account...";
        public static string UserNameOrPasswordError = "The user name or password is incorrect.";
        public static string NotGroupAdminUser = "Only a group administrator can sign in to the AD Agent.";
        public static string SignInProgressAD = "Connecting to Active Directory...";

        // Service state
        public static string Start = "Start";
        public static string Stopped = "Stopped";
        public static string StartServiceSucceed = "The AD Agent service is started.";
        public static string StartServiceFailed = "The AD Agent service could not be started.";
        public static string StopServiceSucceed = "The AD Agent service is stopped.";
        public static string StopServiceFailed = "The AD Agent service could not be stopped.";
        public static string btnStartService = "Start Service";
        public static string btnStopService = "Stop Service";

        // Settings
        public static string Version = "Version ";
        public static string VersionBuild = " Build ";
        public static string DomainServerSettingsTitle = "Domain Server Settings";
        public static string SettingDomainServerWarning = "The domain server is not set, so the AD Agent cannot work. Close this window anyway?";
        public static string Warning = "Warning";
        public static string SaveSettingsSuccess = "The settings are saved.";
        public static string SaveDomainServerSuccess = "The domain server settings are saved.";
        public static string TestDomainServerSuccess = "Connected to the domain server.";
        public static string DomainServerMissed = "Please enter the domain server.";
        public static string AdministratorMissed = "Please enter the domain administrator.";

        // Import and edit
        public static string TitleImport = "Import Users";
        public static string TitleEdit = "Edit Users";
        public static string TitleDisableSSO = "Disable Single Sign-On";
        public static string TitleImportWithoutSSO = "Import Users without Single Sign-On";
        public static string NoEnoughSpace = "There is not enough storage space left for each user.";
        public static string NoEnoughBytes = "There are not enough download bytes left for each user.";
        public static string PasswordNotMatch = "The passwords do not match.";

        // Main window
        public static string AutoCreateSubUserRemind = "Let users of your domain join the group account automatically when they first sign in?";
        public static string DeleteWarning = "Delete the selected users from the group account?";
        public static string SelectRemind = "Please select at least one user.";
        public static string BtnEnableSSO = "Enable SSO";
        public static string BtnDisableSSO = "Disable SSO";
        /// <summary>
        /// {2} sits right after "as" with no space, so the third argument must bring its own
        /// leading space or be empty. For example, " a" gives "as a group member".
        /// </summary>
        public static string ImportSuccess = "Import succeeded. The selected {0} can now sign in as{2} group member with {1} Active Directory password.";
        public static string ImportWithoutSSOSuccess = "Import succeeded. The selected {0} can now sign in as{2} group member with {1} new password.";
        /// <summary>
        /// These take only {0} and {1}. String.Format ignores any extra arguments, so a caller can
        /// pass the same three as for ImportSuccess.
        /// </summary>
        public static string EnableSSOSuccess = "Single sign-on is enabled. The selected {0} now sign in with {1} Active Directory password.";
        public static string DisableSSOSuccess = "Single sign-on is disabled. The selected {0} now sign in with {1} new password.";
        public static string DeleteSuccess = "Deleted the selected {0} from the group account.";
        public static string NoError = "The selected users are updated.";
        /// <summary>
        /// Ends in a colon and a space, ready to have a message appended.
        /// </summary>
        public static string WithError = "The operation ended with an error: ";
        public static string ImportFailed = "The group account has no user licence left. Please upgrade it to import more users.";

        // User view
        public static string Error = "The request failed.";
        public static string DeleteFailed = "The user could not be deleted.";
        /// <summary>
        /// Unlike the rest, these two hold resource paths starting with "/" rather than display
        /// text. They must match where the icon files sit and should not be translated.
        /// </summary>
        public static string DHQpng = "/Assets/Icons/DHQ.png";
        public static string SSOPng = "/Assets/Icons/SSO.png";
    }
}
