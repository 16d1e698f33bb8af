using System;
using IXVEVO.Utt.ConnectionService;
using IXVEVO.Utt.Core;
using IXVEVO.Utt.QcConnection.CommandLine;
using Mercury.TD.Client.Ota.QC9;

namespace IXVEVO.Utt.QcConnection
{
    /// <summary>
    /// The ALM connection registered with the connection service. It restores the connection from
    /// the prepared command-line arguments or, when the saved history says so, from the history,
    /// reporting each stage through the connection service.
    /// </summary>
    public class QcConnection : IUttConnection
    {
        public ITDConnection4 TDConnection { get; private set; }

        public Version QcVersion { get; private set; }

        public ConnectionStatus Status { get; private set; }

        /// <summary>
        /// True only while a project is open, which is what the item look-ups need.
        /// </summary>
        public bool Connected
        {
            get { return TDConnection != null && TDConnection.ProjectConnected; }
        }

        public void RestoreConnection()
        {
            // The history is loaded in both cases so the list of recent servers is kept.
            QcConnectionHistory history = (QcConnectionHistory)new QcConnectionHistory().Load();
            QcConnectionPreparedAgruments preparedArguments = UttConnectionService.PreparedConnectionArguments as QcConnectionPreparedAgruments;

            if (preparedArguments != null)
            {
                preparedArguments.FillConnectionHistoryObject(history);
            }
            else if (!history.ShouldRestoreConnection)
            {
                return;
            }

            Connect(history);
        }

        /// <summary>
        /// Connects to the server, logs in and opens the project as far as the history says, then
        /// saves the history with the server first in the recent list. On failure the connection is
        /// left disconnected and the error is thrown on.
        /// </summary>
        public void Connect(QcConnectionHistory history)
        {
            Disconnect();
            var connection = new TDConnection();
            TDConnection = connection;
            try
            {
                SetStatus(ConnectionStatus.ConnectingToServer, history);
                connection.InitConnection(history.ServerName);
                QcVersion = new Version(connection.ServerVersion);

                if (history.UserLoggedIn)
                {
                    SetStatus(ConnectionStatus.AuthenticatingUser, history);
                    connection.Login(history.UserName, history.Password);

                    if (history.ProjectLoggedIn)
                    {
                        SetStatus(ConnectionStatus.ConnectingToProject, history);
                        connection.Connect(history.DomainName, history.ProjectName);
                    }
                }

                SetStatus(Connected ? ConnectionStatus.ConnectedToProject : ConnectionStatus.ConnectedToServer, history);
                history.AddServer(history.ServerName);
                history.Save();
            }
            catch
            {
                Disconnect();
                throw;
            }
        }

        public void Disconnect()
        {
            if (TDConnection == null)
            {
                return;
            }

            TDConnection.Disconnect();
            TDConnection = null;
            SetStatus(ConnectionStatus.DisconnectedFromServer, null);
        }

        private void SetStatus(ConnectionStatus status, QcConnectionHistory history)
        {
            Status = status;
            UttConnectionService.Instance.OnConnectionStatusChanged(this, new QcConnectionStatusEventArgs
            {
                Status = status,
                Domain = history == null ? null : history.DomainName,
                Project = history == null ? null : history.ProjectName
            });
        }
    }
}
