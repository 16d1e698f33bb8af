/*
 * Stores the latest connection details (server, user, domain, project, password, login flags and a
 * list of recent servers) in an XML file in the configuration directory and reads them back. Load
 * reads every key into a new instance, while the two static Load…Only methods read a single flag
 * through LoadWithDelegate and leave the rest at defaults. Save writes all values under a lock
 * shared by every instance. AddServer keeps the server list ordered with the most recent first and
 * capped at MaxServersCount. A failure while reading is logged and gives a default instance
 * instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using IXVEVO.Utt.Common.Config;
using IXVEVO.Utt.ConnectionService;
using IXVEVO.Utt.Log;
using ICSharpCode.Core;

namespace IXVEVO.Utt.QcConnection
{
    public class QcConnectionHistory : UttConnectionState, IConnectionStateSaver
    {
        /// <summary>
        /// How many server names are saved in the history file
        /// </summary>
        private const int MaxServersCount = 16;

        /// <summary>
        /// The path of the history configuration file
        /// </summary>
        private static readonly string ConfigFilePath = Path.Combine(PropertyService.ConfigDirectory, "utt.config.LastQcConnection.xml");

        /// <summary>
        /// The password value of the history
        /// </summary>
        private string password;

        /// <summary>
        /// The logger of the class QcConnectionHistory
        /// </summary>
        private static readonly ILogger Log = LogFactory.GetLogger(typeof(QcConnectionHistory).ToString());

        /// <summary>
        /// The lock object used while saving
        /// </summary>
        private static readonly object Mutex = new Object();

        /// <summary>
        /// Whether isolated deployment is checked.
        /// </summary>
        private bool _isolatedDeployment;

        public QcConnectionHistory()
        {
            // Servers has to start non-null, because AddServer and Load work on the list directly
            // without checking it.
            Servers = new List<string>();
        }

        internal string ServerName
        {
            get;
            set;
        }

        internal string UserName
        {
            get;
            set;
        }

        internal string DomainName
        {
            get;
            set;
        }

        internal string ProjectName
        {
            get;
            set;
        }

        internal string Password
        {
            get
            {
                // A null password is returned as an empty string, so Save always hands
                // EncryptString a string.
                return password ?? "";
            }
            set
            {
                password = value;
            }
        }

        internal bool UserLoggedIn
        {
            get;
            set;
        }

        internal bool ProjectLoggedIn
        {
            get;
            set;
        }

        internal List<string> Servers
        {
            get;
            set;
        }

        public override bool ShouldRestoreConnection
        {
            get;
            set;
        }

        public bool IsolatedDeployment
        {
            get
            {
                return _isolatedDeployment;
            }
            set
            {
                _isolatedDeployment = value;
            }
        }

        public static bool ConfigFileExists
        {
            get
            {
                // Only tests whether the file is there. Load does not depend on it, since any read
                // error already falls back to a default instance.
                return File.Exists(ConfigFilePath);
            }
        }

        /// <summary>
        /// Puts the server name first in the list of recent servers
        /// </summary>
        /// <param name="serverName">The server name.</param>
        public void AddServer(string serverName)
        {
            // Moves an existing entry instead of duplicating it. For example, with [A, B, C],
            // AddServer("B") removes B and inserts it first, giving [B, A, C]. The match uses the
            // list's default string equality, so it is case-sensitive.
            if (Servers.Contains(serverName))
            {
                Servers.Remove(serverName);
            }

            Servers.Insert(0, serverName);

            // Trims from the end, which drops the oldest entries. With 16 servers stored, adding a
            // new name makes 17, and the last one is removed.
            while (Servers.Count > MaxServersCount)
            {
                Servers.RemoveAt(Servers.Count - 1);
            }
        }

        /// <summary>
        /// Loads the connection history from the configuration file
        /// </summary>
        /// <returns>The loaded history, or an empty one on error</returns>
        public UttConnectionState Load()
        {
            try
            {
                IWritableConfiguration config = ConfigurationFactory.GetWritableXmlConfig(ConfigFilePath);
                // Missing string keys come back as null and missing flags as false. The stored
                // password is decrypted, reversing the encryption done in Save.
                QcConnectionHistory history = new QcConnectionHistory
                {
                    UserName = config.GetString("root", "user", null),
                    Password = EncryptionUtil.DecryptString(config.GetString("root", "password", null)),
                    ServerName = config.GetString("root", "server", null),
                    ProjectName = config.GetString("root", "project", null),
                    DomainName = config.GetString("root", "domain", null),

                    ShouldRestoreConnection = config.GetBool("root", "restoreConnection", false),
                    UserLoggedIn = config.GetBool("root", "userLoggedIn", false),
                    ProjectLoggedIn = config.GetBool("root", "projectLoggedIn", false),
                    IsolatedDeployment = config.GetBool("root", "isolatedDeployment", false)
                };

                // If the servers key is absent, the list stays empty. Otherwise the entries keep
                // their saved order, which Save writes most recent first.
                string[] lastServers = config.GetStringArray("root", "servers", null);
                if (lastServers != null)
                {
                    foreach (string server in lastServers)
                    {
                        history.Servers.Add(server);
                    }
                }

                return history;
            }
            catch (Exception ex)
            {
                // Any failure here, such as an unreadable file or a password that cannot be
                // decrypted, is logged. A fresh instance is returned, so callers never receive
                // null.
                Log.Error("error while trying to create history file", ex);
                return new QcConnectionHistory();
            }
        }

        /// <summary>
        /// Loads the with isolatedDeployment value only.
        /// </summary>
        /// <returns>The with isolatedDeployment value only.</returns>
        public static QcConnectionHistory LoadWithIsolatedDeploymentValueOnly()
        {
            // Only the isolatedDeployment flag is read. Every other property keeps its constructor
            // default, including an empty Servers list.
            return LoadWithDelegate((historyObject, config) =>
            {
                historyObject.IsolatedDeployment = config.GetBool("root", "isolatedDeployment", false);
            });
        }

        /// <summary>
        /// Loads the with restoreConnection value only.
        /// </summary>
        /// <returns>The with restoreConnection value only.</returns>
        public static QcConnectionHistory LoadWithRestoreConnectionValueOnly()
        {
            return LoadWithDelegate((historyObject, config) =>
            {
                historyObject.ShouldRestoreConnection = config.GetBool("root", "restoreConnection", false);
            });
        }

        /// <summary>
        /// Loads the with delegate.
        /// </summary>
        /// <returns>The with delegate.</returns>
        /// <param name="PerformOnLoad">Perform on load.</param>
        private static QcConnectionHistory LoadWithDelegate(Action<QcConnectionHistory, IWritableConfiguration> PerformOnLoad)
        {
            try
            {
                IWritableConfiguration config = ConfigurationFactory.GetWritableXmlConfig(ConfigFilePath);
                QcConnectionHistory history = new QcConnectionHistory();

                // The delegate decides which keys to read. Whatever it does not set stays at the
                // defaults of the new instance.
                PerformOnLoad(history, config);

                return history;
            }
            catch (Exception ex)
            {
                Log.Error("Error loading QcConnectionHistory object with restoreConnection value from file.", ex);
                return new QcConnectionHistory();
            }
        }

        /// <summary>
        /// Saves the connection history to the configuration file
        /// </summary>
        public void Save()
        {
            // Mutex is static, so saves from any instance in this process run one at a time.
            lock (Mutex)
            {
                IWritableConfiguration config = ConfigurationFactory.GetWritableXmlConfig(ConfigFilePath);

                // Null names are written as empty strings, so a later Load returns them as empty
                // strings, not null.
                config.SetStringArray("root", "servers", Servers.ToArray());
                config.SetString("root", "user", UserName ?? "");
                config.SetString("root", "server", ServerName ?? "");
                // The password is encrypted before it is stored, and Load decrypts it with
                // EncryptionUtil.DecryptString.
                config.SetString("root", "password", EncryptionUtil.EncryptString(Password));
                config.SetString("root", "project", ProjectName ?? "");
                config.SetString("root", "domain", DomainName ?? "");
                config.SetBool("root", "restoreConnection", ShouldRestoreConnection);
                config.SetBool("root", "userLoggedIn", UserLoggedIn);
                config.SetBool("root", "projectLoggedIn", ProjectLoggedIn);
                config.SetBool("root", "isolatedDeployment", IsolatedDeployment);
            }
        }
    }
}
