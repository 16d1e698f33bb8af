namespace IXVEVO.Utt.QcConnection
{
    /// <summary>
    /// Constants class
    /// </summary>
    public class Constants
    {
        /// <summary>
        /// Addin Id
        /// </summary>
        public const string AddinId = "UttQcConnection";

        /// <summary>
        /// Server Url key
        /// </summary>
        public const string KeyServerUrl = "serverUrl";

        /// <summary>
        /// User name key
        /// </summary>
        public const string KeyUsername = "username";

        /// <summary>
        /// Password key
        /// </summary>
        public const string KeyPassword = "password";

        /// <summary>
        /// Domain key
        /// </summary>
        public const string KeyDomain = "domain";

        /// <summary>
        /// Project key
        /// </summary>
        public const string KeyProject = "project";
        /// <summary>
        /// Key for the isolated-deployment setting, kept with the other connection keys. Keys are
        /// matched as literal text, so changing a value changes which entries they find.
        /// </summary>
        public const string KeyIsIsolatedDeployment = "isolatedDeployment";
        // UTT-6075 Changing constants values
        /// <summary>
        /// Disconnect type project value
        /// </summary>
        public const string DisconnectTypeProject = "ALMQC_DISCONNECT_PROJECT";

        /// <summary>
        /// Disconnect type server value
        /// </summary>
        public const string DisconnectTypeServer = "ALMQC_DISCONNECT_SERVER";

        /// <summary>
        /// OTA-only download flavor
        /// </summary>
        public const string OtaOnlyDownloadFlavor = "OTAOnly";

        /// <summary>
        /// Wrong version number value
        /// </summary>
        public const int WrongVersionNumber = -1;
    }
}
