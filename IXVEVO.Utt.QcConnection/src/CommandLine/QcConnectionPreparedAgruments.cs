/*
 * Collects the QC connection values read from the command line into a dictionary with eight fixed
 * keys and exposes them as typed properties. Arguments arrive through SetArgument as raw key/value
 * pairs. CompletePreparation must run afterwards to split the combined domain.project value and to
 * normalize the server address, because SetArgument stores values without either step.
 * QcPreparedArgumentsProcessor hands the object to the connection service only when
 * IsConnectToQcRequested is true. FillConnectionHistoryObject copies the result into a
 * connection-history record.
 */
namespace IXVEVO.Utt.QcConnection.CommandLine
{
    using System;
    using System.Collections.Generic;
    using IXVEVO.Utt.Common.CommandLine;

    /// <summary>
    /// Implementation of UCOB connection arguments.
    /// </summary>
    public class QcConnectionPreparedAgruments : IPreparedArguments
    {
        #region Public Constructors
        /// <summary>
        /// Keys are kept in lower case because SetArgument lowercases incoming keys before the
        /// lookup; a mixed-case constant here could never match.
        /// </summary>
        private const string ConnectToQcKey = "-connecttotd";
        private const string ServerAddressKey = "-tdserver";
        private const string DomainAndProjectKey = "-tddb";
        private const string UserNameKey = "-username";
        private const string PasswordKey = "-password";
        private const string TestIdKey = "-testid";
        private const string DomainKey = "-domain";
        private const string ProjectKey = "-project";

        /// <summary>
        /// Value of True.
        /// </summary>
        private const string TrueString = "1";

        /// <summary>
        /// Value of False.
        /// </summary>
        private const string FalseString = "0";

        /// <summary>
        /// Minimal number of arguments.
        /// </summary>
        public const int MinNumberOfArguments = 8;


        /// <summary>
        /// Every known key is added with a null value up front. As a result, the property getters
        /// never hit a missing key, and SetArgument drops unknown keys.
        /// </summary>
        private Dictionary<string, string> _arguments = new Dictionary<string, string>();

        /// <summary>
        /// Creates the arguments with all known keys unset.
        /// </summary>
        public QcConnectionPreparedAgruments()
        {
            _arguments.Add(ConnectToQcKey, null);
            _arguments.Add(ServerAddressKey, null);
            _arguments.Add(DomainKey, null);
            _arguments.Add(ProjectKey, null);
            _arguments.Add(UserNameKey, null);
            _arguments.Add(PasswordKey, null);
            _arguments.Add(TestIdKey, null);
            _arguments.Add(DomainAndProjectKey, null);
        }
        #endregion Private Fields

        #region IPreparedArguments Members

        /// <summary>
        /// Indicates that the provided data is enough in order to make the connection req.
        /// </summary>
        public bool CanBeProcessed
        {
            get
            {
                // Any non-blank value for -connecttotd counts here, including "0";
                // IsConnectToQcRequested is the stricter check and requires "1".
                return !string.IsNullOrWhiteSpace(_arguments[ConnectToQcKey]);
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Indicates whether the user name, password and server url are provided.
        /// </summary>
        public bool HaveQcServerData
        {
            get
            {
                // Server, user name and password must all be non-blank;
                // FillConnectionHistoryObject stores this result as UserLoggedIn.
                return !string.IsNullOrWhiteSpace(QcServerAddress) &&
                    !string.IsNullOrWhiteSpace(UserName) && !string.IsNullOrWhiteSpace(Password);
            }
        }

        /// <summary>
        /// Indicates whether the domain and project are provided.
        /// </summary>
        public bool HaveQcProjectData
        {
            get
            {
                return !string.IsNullOrWhiteSpace(QcDomain) && !string.IsNullOrWhiteSpace(QcProject);
            }
        }

        /// <summary>
        /// Indicates whether the test ID is provided.
        /// </summary>
        public bool HaveQcTestData
        {
            get
            {
                return !string.IsNullOrWhiteSpace(TestId);
            }
        }

        /// <summary>
        /// Flag indicating whether connect to QC has been requested.
        /// </summary>
        public bool IsConnectToQcRequested
        {
            get
            {
                // Only the exact string "1" means true. Because SetArgument trims only quotes,
                // "true" and " 1" both give false.
                return string.Equals(_arguments[ConnectToQcKey], TrueString);
            }
            set
            {
                _arguments[ConnectToQcKey] = value? TrueString : FalseString;
            }
        }

        /// <summary>
        /// Gets the server address.
        /// </summary>
        public string QcServerAddress 
        { 
            get 
            { 
                return _arguments[ServerAddressKey]; 
            }
            set
            {
                // Goes through SetServerAddress so that assigned values get the same lowercasing
                // and suffix removal as command-line values.
                SetServerAddress(value);
            }
        }

        /// <summary>
        /// Gets the user name.
        /// </summary>
        public string UserName 
        { 
            get 
            { 
                return _arguments[UserNameKey]; 
            }
            set
            {
                _arguments[UserNameKey] = value;
            }
        }

        /// <summary>
        /// Gets the password.
        /// </summary>
        public string Password 
        { 
            get 
            { 
                return _arguments[PasswordKey]; 
            }
            set
            {
                _arguments[PasswordKey] = value;
            }
        }

        /// <summary>
        /// Gets the test id
        /// </summary>
        public string TestId 
        { 
            get 
            { 
                return _arguments[TestIdKey]; 
            }
            set
            {
                _arguments[TestIdKey] = value;
            }
        }

        /// <summary>
        /// Gets the QC domain.
        /// </summary>
        public string QcDomain
        {
            get
            {
                return _arguments[DomainKey];
            }
            set
            {
                _arguments[DomainKey] = value;
            }
        }

        /// <summary>
        /// Gets the QC project.
        /// </summary>
        public string QcProject
        {
            get
            {
                return _arguments[ProjectKey];
            }
            set
            {
                _arguments[ProjectKey] = value;
            }
        }
        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Sets argument.
        /// </summary>
        /// <param name="key">argument key.</param>
        /// <param name="value">argument value.</param>
        public void SetArgument(string key, string value)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                return;
            }

            // Keys match regardless of case: "-TDServer" finds "-tdserver".
            string inKey = key.ToLower();
            if (_arguments.ContainsKey(inKey))
            {
                // Blank values become null. Other values lose surrounding double quotes but keep
                // their spaces, so a quoted my proj is stored as my proj.
                _arguments[inKey] = string.IsNullOrWhiteSpace(value) ? null : value.Trim(new char[] { '"' });
            }
        }

        /// <summary>
        /// Complete the preparation
        /// </summary>
        public void CompletePreparation()
        {
            // Splits domain and project first, then normalizes the server address. Both steps read
            // the raw stored values, so this must run after all SetArgument calls.
            SetDomainAndProject(_arguments[DomainAndProjectKey]);
            SetServerAddress(_arguments[ServerAddressKey]);
        }
        #endregion Public Methods

        #region Private Methods

        private const string ServerAddressDllSuffix = @"wcomsrv.dll";

        private void SetServerAddress(string address)
        {
            if (string.IsNullOrWhiteSpace(address))
            {
                _arguments[ServerAddressKey] = null;
                return;
            }

            // The whole address is lowercased before the suffix test, so the wcomsrv.dll match
            // ignores case: X/WCOMSRV.DLL becomes x/.
            address = address.ToLower();
            if (address.EndsWith(ServerAddressDllSuffix))
            {
                address = address.Remove(address.Length - ServerAddressDllSuffix.Length);
            }
            _arguments[ServerAddressKey] = address;
        }

        private void SetDomainAndProject(string domainAndProjectValue)
        {
            // Without the combined argument, the separate domain and project arguments stay.
            if (string.IsNullOrWhiteSpace(domainAndProjectValue))
            {
                return;
            }

            // Splits at the first dot only: "dom.proj" gives dom and proj, and "a.b.c" gives a and
            // b.c.
            int index = domainAndProjectValue.IndexOf('.');
            // No dot, a leading dot or a trailing dot would leave one side empty. In those cases
            // both domain and project are cleared, which also discards any separate -domain and
            // -project values.
            if (index < 1 || index == domainAndProjectValue.Length - 1)
            {
                QcDomain = null;
                QcProject = null;
                return;
            }

            // A well-formed combined value replaces any separately supplied domain and project.
            QcDomain = domainAndProjectValue.Substring(0, index);
            QcProject = domainAndProjectValue.Substring(index + 1);
        }

        public void FillConnectionHistoryObject(QcConnectionHistory historyObject)
        {
            if (historyObject == null)
            {
                throw new ArgumentNullException("historyObject");
            }

            historyObject.ServerName = QcServerAddress;
            historyObject.UserName = UserName;
            historyObject.Password = Password;
            historyObject.DomainName = QcDomain;
            historyObject.ProjectName = QcProject;
            // Restore is always requested; the two logged-in flags record whether enough server
            // data and project data were supplied.
            historyObject.ShouldRestoreConnection = true;
            historyObject.UserLoggedIn = HaveQcServerData;
            historyObject.ProjectLoggedIn = HaveQcProjectData;
        }

        #endregion Private Methods
    }
}
