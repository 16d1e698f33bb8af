/*
 * Drives the connection add-in through its command line handler and auto-start command, and checks
 * what it produces: the prepared arguments, the connection, the progress and status it reports,
 * and the saved history. The constructor runs before each test and clears both the history file
 * and the prepared arguments. Each case then feeds a command line, runs auto-start, or writes a
 * history and reads it back.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IXVEVO.Utt.ConnectionService;
using IXVEVO.Utt.ErrorHandling;
using IXVEVO.Utt.ProgressDialog;
using IXVEVO.Utt.QcConnection;
using IXVEVO.Utt.QcConnection.CommandLine;
using IXVEVO.Utt.UttResources;
using Xunit;

namespace Tests.AlmConnection
{
    [Collection("QcConnection")]
    public class ConnectionTests
    {
        /// <summary>
        /// xUnit builds one instance per test, so every test starts with no history and nothing
        /// prepared.
        /// </summary>
        public ConnectionTests() => QcHost.Reset();

        [Fact]
        public void CommandLine_ReachesTheManifestHandler_AndBecomesThePreparedArguments()
        {
            QcHost.HandleCommandLine(QcHost.Arguments());

            // The handler registered by the manifest turns the command line into these arguments:
            // the server loses its wcomsrv.dll suffix, and DEFAULT.DEMO splits into domain and
            // project.
            var prepared = Assert.IsType<QcConnectionPreparedAgruments>(UttConnectionService.PreparedConnectionArguments);
            Assert.Equal((QcHost.Server, "DEFAULT", "DEMO", "alex", "secret"),
                (prepared.QcServerAddress, prepared.QcDomain, prepared.QcProject, prepared.UserName, prepared.Password));
        }

        /// <summary>
        /// A connect flag of 0, a missing -connecttotd, or a -username with no value all leave
        /// nothing prepared.
        /// </summary>
        [Theory]
        [InlineData("-connecttotd 0 -tdserver http://localhost:8080/qcbin -tddb D.P -username u -password p")]
        [InlineData("-connecttotd 1 -tdserver http://localhost:8080/qcbin -tddb D.P -username")]
        [InlineData("-tdserver http://localhost:8080/qcbin -tddb D.P -username u -password p")]
        public void DeclinedOrTooShortCommandLine_PreparesNothing(string commandLine)
        {
            QcHost.HandleCommandLine(commandLine);

            Assert.False(UttConnectionService.HavePreparedConnectionArguments);
        }

        /// <summary>
        /// Worked rows: the first server is lowercased and loses its suffix but keeps the slash.
        /// DOMAIN.PROJ.X splits at the first dot into DOMAIN and PROJ.X. An empty domain or project
        /// (.P or D.) leaves both null.
        /// </summary>
        [Theory]
        [InlineData("HTTP://LocalHost:8080/QCBIN/WCOMSRV.DLL", "D.P", "http://localhost:8080/qcbin/", "D", "P")]
        [InlineData("http://localhost:8080/qcbin", "DOMAIN.PROJ.X", "http://localhost:8080/qcbin", "DOMAIN", "PROJ.X")]
        [InlineData("http://localhost/qcbin/", ".P", "http://localhost/qcbin/", null, null)]
        [InlineData("http://localhost/qcbin/", "D.", "http://localhost/qcbin/", null, null)]
        public void PreparedArguments_DropTheServerSuffix_AndSplitDomainFromProject(string server, string tddb, string expectedServer, string domain, string project)
        {
            // Nine values: the last one has no pair and is dropped.
            QcHost.HandleCommandLine($"-ConnectToTD \"1\" -tdserver {server} -tddb {tddb} -username u -password p extra");

            var prepared = (QcConnectionPreparedAgruments)UttConnectionService.PreparedConnectionArguments;
            Assert.Equal((expectedServer, domain, project), (prepared.QcServerAddress, prepared.QcDomain, prepared.QcProject));
            // HaveQcProjectData is true only when the split gave both parts.
            Assert.Equal(domain != null, prepared.HaveQcProjectData);
        }

        [Fact]
        public void PreparedArguments_KeepTheSeparateDomainAndProject_WithoutTheCombinedOne()
        {
            // When there is no -tddb, -domain and -project are used as given.
            QcHost.HandleCommandLine("-connecttotd 1 -tdserver http://localhost:8080/qcbin -domain D -project P -username u -password p");

            var prepared = (QcConnectionPreparedAgruments)UttConnectionService.PreparedConnectionArguments;
            Assert.Equal(("D", "P"), (prepared.QcDomain, prepared.QcProject));
        }

        [Fact]
        public void AutoStart_WithPreparedArguments_ConnectsShowingProgress_AndSavesTheHistory()
        {
            var shown = new List<string>();
            // Every status text shown while connecting is collected; unsubscribing in finally
            // keeps later tests from adding to this list.
            BackgroundProgressIndicator.StatusShown += shown.Add;
            try
            {
                QcConnection connection = QcHost.Connect();

                Assert.True(connection.Connected);
                Assert.Equal(12, connection.QcVersion.Major);
            }
            finally
            {
                BackgroundProgressIndicator.StatusShown -= shown.Add;
            }
            // The four steps are shown in this order: preparing, server, login, project.
            Assert.Equal(new[] { DialogStrings.Utt_ConnectionDialog_QcPreparingConnection, DialogStrings.Utt_ConnectionDialog_QCConnectingToServer,
                DialogStrings.Utt_ConnectionDialog_QCLoggingIn, DialogStrings.Utt_ConnectionDialog_QcConnectingToProject }, shown);
            // The connection uses up the prepared arguments, so none are left afterwards.
            Assert.False(UttConnectionService.HavePreparedConnectionArguments);
            var history = (QcConnectionHistory)new QcConnectionHistory().Load();
            // The history lists the single server in its suffix-free form, is marked for restore,
            // and holds the credentials and project that were used.
            Assert.Equal(new[] { QcHost.Server }, history.Servers);
            Assert.True(history.ShouldRestoreConnection);
            Assert.Equal(("alex", "secret", "DEFAULT", "DEMO"), (history.UserName, history.Password, history.DomainName, history.ProjectName));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void AutoStart_WithoutArguments_RestoresFromTheHistory_OnlyWhenItSaysSo(bool restore)
        {
            // The history is written before auto-start with both logged-in flags set, so the rows
            // differ only in ShouldRestoreConnection.
            new QcConnectionHistory
            {
                ServerName = QcHost.Server, UserName = "dana", Password = "pw", DomainName = "DEFAULT", ProjectName = "DEMO",
                UserLoggedIn = true, ProjectLoggedIn = true, ShouldRestoreConnection = restore
            }.Save();
            var statuses = new List<ConnectionStatus>();
            // Each event is cast to the add-in's own event type to read its status.
            void Record(object sender, ConnectionStatusChangedEventArgs e) => statuses.Add(((QcConnectionStatusEventArgs)e).Status);
            UttConnectionService.Instance.ConnectionStatusChanged += Record;
            try
            {
                QcHost.RunAutoStart();
            }
            finally
            {
                UttConnectionService.Instance.ConnectionStatusChanged -= Record;
            }

            Assert.Equal(restore, QcHost.Connection.Connected);
            // A restore raises the statuses in the order server, user, project, connected; without
            // the flag no status is raised.
            Assert.Equal(restore ? new[] { ConnectionStatus.ConnectingToServer, ConnectionStatus.AuthenticatingUser,
                ConnectionStatus.ConnectingToProject, ConnectionStatus.ConnectedToProject } : new ConnectionStatus[0], statuses);
        }

        /// <summary>
        /// A closed port fails at the server and an unknown project fails at the project step; in
        /// each case the message names the part that failed.
        /// </summary>
        [Theory]
        [InlineData("http://localhost:9/qcbin/wcomsrv.dll", "DEFAULT.DEMO", "localhost:9")]
        [InlineData("http://localhost:8080/qcbin/wcomsrv.dll", "DEFAULT.NOPE", "DEFAULT.NOPE")]
        public void FailedRestore_GoesToTheExceptionHandler_AndLeavesTheConnectionDisconnected(string server, string project, string inMessage)
        {
            QcConnection connection = QcHost.Connect(QcHost.Arguments(server: server, project: project));

            // The failure goes to the exception handler instead of escaping from auto-start.
            Assert.Contains(inMessage, UttExceptionHandler.LastException.Message);
            Assert.False(connection.Connected);
            Assert.Null(connection.TDConnection);
            // A failed connection writes no history.
            Assert.False(File.Exists(QcHost.HistoryFile));
        }

        [Fact]
        public void History_IsSavedAndLoadedBack_WithTheRecentServers_AndAnEncryptedPassword()
        {
            var history = new QcConnectionHistory
            {
                ServerName = "http://localhost:8005/qcbin/", UserName = "alex", Password = "secret", DomainName = "DEFAULT", ProjectName = "DEMO",
                ShouldRestoreConnection = true, UserLoggedIn = true, ProjectLoggedIn = false
            };
            history.Save();
            // The password is stored encrypted, so its plain text must not appear anywhere in the
            // file.
            Assert.DoesNotContain("secret", File.ReadAllText(QcHost.HistoryFile));

            var loaded = (QcConnectionHistory)new QcConnectionHistory().Load();
            // Loading gives back every field, including the decrypted password and all three
            // flags.
            Assert.Equal(("http://localhost:8005/qcbin/", "alex", "secret", "DEFAULT", "DEMO", true, true, false),
                (loaded.ServerName, loaded.UserName, loaded.Password, loaded.DomainName, loaded.ProjectName,
                 loaded.ShouldRestoreConnection, loaded.UserLoggedIn, loaded.ProjectLoggedIn));
            // The restore flag can also be read on its own.
            Assert.True(QcConnectionHistory.LoadWithRestoreConnectionValueOnly().ShouldRestoreConnection);
        }

        [Theory]
        [InlineData(16, 16)]
        [InlineData(20, 16)]
        public void RecentServers_KeepAtMost16_MostRecentFirst_WithoutDuplicates(int added, int kept)
        {
            var history = new QcConnectionHistory();
            for (int i = 1; i <= added; i++)
                history.AddServer("http://localhost:" + (8000 + i));
            // Adding the newest server again must not create a duplicate. Worked: with 20 added,
            // ports 8020 down to 8005 remain, sixteen entries, and the four oldest are dropped.
            history.AddServer("http://localhost:" + (8000 + added));
            history.Save();

            List<string> servers = ((QcConnectionHistory)new QcConnectionHistory().Load()).Servers;
            Assert.Equal(Enumerable.Range(0, kept).Select(i => "http://localhost:" + (8000 + added - i)), servers);
        }

        [Fact]
        public void UnreadableHistory_LoadsAsAnEmptyOne()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(QcHost.HistoryFile));
            // The password value is not valid base64, so it cannot be decoded.
            File.WriteAllText(QcHost.HistoryFile, "<configuration><value section='root' key='password'>not base64!</value></configuration>");

            // Instead of throwing, loading gives an empty history with no user name and no
            // servers.
            var loaded = (QcConnectionHistory)new QcConnectionHistory().Load();

            Assert.Null(loaded.UserName);
            Assert.Empty(loaded.Servers);
        }
    }
}
