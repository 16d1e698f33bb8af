/*
 * Gives the tests one way into the connection add-in. The static constructor points the
 * configuration directory at a new temporary folder and loads the add-in manifest. After that,
 * command lines go to the registered handlers and the auto-start codon is built from the add-in
 * tree. Connect chains Reset, HandleCommandLine and RunAutoStart and returns the resulting
 * connection.
 */
using System;
using System.IO;
using System.Linq;
using ICSharpCode.Core;
using IXVEVO.Utt.Common.CommandLine;
using IXVEVO.Utt.ConnectionService;
using IXVEVO.Utt.QcConnection;
using IXVEVO.Utt.UttCore;
using Xunit;

namespace Tests.AlmConnection
{
    /// <summary>
    /// The test classes share the config folder, the history file and the connection service, so
    /// this collection runs its tests one at a time.
    /// </summary>
    [CollectionDefinition("QcConnection", DisableParallelization = true)]
    public class QcConnectionCollection
    {
    }

    /// <summary>Joins the ALM add-in as the host does: its manifest in the add-in tree, the command line, the auto-start command.</summary>
    static class QcHost
    {
        public const string Server = "http://localhost:8080/qcbin/";

        static QcHost()
        {
            // Before the history class first reads it.
            PropertyService.ConfigDirectory = Path.Combine(Path.GetTempPath(), "qc-tests-" + Guid.NewGuid().ToString("N"));
            // The folder name is unique on each run, so a history left by an earlier run is never
            // read.
            Directory.CreateDirectory(PropertyService.ConfigDirectory);
            // Loading the manifest registers the command line handler and the auto-start command
            // that the tests look up.
            AddInTree.Load(Path.Combine(AppContext.BaseDirectory, "IXVEVO.Utt.QcConnection.addin"));
        }

        public static string HistoryFile => Path.Combine(PropertyService.ConfigDirectory, "utt.config.LastQcConnection.xml");

        public static void Reset()
        {
            // File.Delete does not throw when the file is absent, so Reset also works before any
            // history has been saved.
            File.Delete(HistoryFile);
            UttConnectionService.PreparedConnectionArguments = null;
        }

        /// <summary>
        /// The line is split on spaces with empty entries dropped; quotes are left for the handler
        /// to deal with.
        /// </summary>
        public static void HandleCommandLine(string commandLine) =>
            UttCommandLineHandler.HandleWithRegisteredHandlers(commandLine.Split(' ', StringSplitOptions.RemoveEmptyEntries));

        public static string Arguments(string connect = "1", string server = Server + "wcomsrv.dll", string project = "DEFAULT.DEMO") =>
            $"-connecttotd {connect} -tdserver {server} -tddb {project} -username alex -password secret";

        public static void RunAutoStart()
        {
            // Finds the add-in's auto-start codon by its id, builds it and runs its pre-workbench
            // step, which connects from the prepared arguments or else from the history.
            Codon codon = AddInTree.GetTreeNode(UttAutoStartCommand.AddInTreePath).Codons.First(c => c.Id == "QcConnectionServiceAutoStartCommand");
            ((UttAutoStartCommand)codon.BuildItem()).BeforeWorkbenchCreated();
        }

        /// <summary>
        /// Null when the service holds no connection of this type.
        /// </summary>
        public static QcConnection Connection => UttConnectionService.Instance.Connection as QcConnection;

        public static QcConnection Connect(string commandLine = null)
        {
            // Resetting first stops an earlier test's history or arguments from being used in
            // place of this command line.
            Reset();
            HandleCommandLine(commandLine ?? Arguments());
            RunAutoStart();
            return Connection;
        }
    }
}
