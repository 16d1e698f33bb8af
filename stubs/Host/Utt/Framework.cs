// Stand-in for the IDE framework pieces the ALM connection add-in uses: the connection service and its
// connection contract, the service registry, auto-start commands, command-line handlers and processors.
using System;
using System.Collections.Generic;
using System.Linq;
using ICSharpCode.Core;
using IXVEVO.Utt.Common.CommandLine;
using IXVEVO.Utt.Core;
using IXVEVO.Utt.UttCore;

namespace IXVEVO.Utt.Core
{
    /// <summary>A server connection an add-in registers under /Utt/Connections.</summary>
    public interface IUttConnection
    {
        /// <summary>Reconnects as the saved state or the prepared command-line arguments say.</summary>
        void RestoreConnection();
    }
}

namespace IXVEVO.Utt.UttCore
{
    /// <summary>Services kept once per type; a service is created (non-public constructor too) when registered.</summary>
    public abstract class UttBaseService
    {
        static readonly Dictionary<Type, UttBaseService> services = new Dictionary<Type, UttBaseService>();

        protected static T GetService<T>() where T : UttBaseService
        {
            lock (services)
                return services.TryGetValue(typeof(T), out UttBaseService s) ? (T)s : null;
        }

        protected static void RegisterService(Type serviceType)
        {
            lock (services)
                if (!services.ContainsKey(serviceType))
                    services[serviceType] = (UttBaseService)Activator.CreateInstance(serviceType, true);
        }
    }

    /// <summary>An auto-start command (tree path /Workspace/Autostart): the host calls BeforeWorkbenchCreated before it
    /// builds the workbench, then Run.</summary>
    public abstract class UttAutoStartCommand : AbstractCommand
    {
        public const string AddInTreePath = "/Workspace/Autostart";

        public virtual void BeforeWorkbenchCreated()
        {
        }

        public override void Run()
        {
        }
    }
}

namespace IXVEVO.Utt.ConnectionService
{
    public class ConnectionStatusChangedEventArgs : EventArgs
    {
    }

    public abstract class UttConnectionState
    {
        public abstract bool ShouldRestoreConnection { get; set; }
    }

    public interface IConnectionStateSaver
    {
        UttConnectionState Load();
        void Save();
    }

    /// <summary>Holds the active connection, the prepared command-line connection arguments and the status event.</summary>
    public class UttConnectionService : UttBaseService
    {
        /// <summary>Tree path of the connections; the codon id is the add-in id given to RestoreConnection.</summary>
        public const string ConnectionsPath = "/Utt/Connections";

        UttConnectionService()
        {
        }

        public static UttConnectionService Instance
        {
            get
            {
                RegisterService(typeof(UttConnectionService));
                return GetService<UttConnectionService>();
            }
        }

        public static IPreparedArguments PreparedConnectionArguments { get; set; }

        public static bool HavePreparedConnectionArguments => PreparedConnectionArguments != null;

        public IUttConnection Connection { get; private set; }

        public event EventHandler<ConnectionStatusChangedEventArgs> ConnectionStatusChanged;

        /// <summary>Connections report their progress through here.</summary>
        public void OnConnectionStatusChanged(object sender, ConnectionStatusChangedEventArgs e)
        {
            ConnectionStatusChanged?.Invoke(sender, e);
        }

        /// <summary>Builds the connection the add-in registers under its id, makes it the active one and restores it.</summary>
        public void RestoreConnection(string addinId)
        {
            Codon codon = AddInTree.GetTreeNode(ConnectionsPath, true).Codons.First(c => c.Id == addinId);
            Connection = (IUttConnection)codon.BuildItem();
            Connection.RestoreConnection();
        }
    }
}

namespace IXVEVO.Utt.Common.CommandLine
{
    public interface IPreparedArguments
    {
        bool CanBeProcessed { get; }
        void CompletePreparation();
    }

    public interface IUttCommandLineArgumentsProcessor
    {
        void ProcessArguments(IPreparedArguments preparedArguments);
    }

    /// <summary>Processes prepared arguments of type T that can be processed, after completing their preparation.</summary>
    public abstract class UttCommandLineArgumentsProcessor<T> : IUttCommandLineArgumentsProcessor where T : class, IPreparedArguments
    {
        public void ProcessArguments(IPreparedArguments preparedArguments)
        {
            T arguments = preparedArguments as T;
            if (arguments == null || !arguments.CanBeProcessed)
                return;
            arguments.CompletePreparation();
            InternalProcessArguments(arguments);
        }

        protected abstract void InternalProcessArguments(T preparedArguments);
    }

    /// <summary>A command-line handler: registered under /Utt/CommandLineHandlers as
    /// &lt;CommandLineHandler id class processor/&gt;; valid arguments are prepared and handed to the processor.</summary>
    public abstract class UttCommandLineHandler
    {
        public const string AddInTreePath = "/Utt/CommandLineHandlers";

        readonly IUttCommandLineArgumentsProcessor argumentsProcessor;

        protected UttCommandLineHandler(IUttCommandLineArgumentsProcessor argumentsProcessor)
        {
            this.argumentsProcessor = argumentsProcessor;
        }

        protected abstract IPreparedArguments PrepareArgumentsFromCommandLine(string[] args);

        protected abstract bool AreCommandLineArgumentsValid(string[] args);

        public void HandleCommandLine(string[] args)
        {
            if (AreCommandLineArgumentsValid(args))
                argumentsProcessor.ProcessArguments(PrepareArgumentsFromCommandLine(args));
        }

        /// <summary>What the host does with its command line: every registered handler gets all arguments.</summary>
        public static void HandleWithRegisteredHandlers(string[] args)
        {
            AddInTreeNode node = AddInTree.GetTreeNode(AddInTreePath, false);
            foreach (Codon codon in node == null ? Enumerable.Empty<Codon>() : node.Codons)
            {
                var processor = (IUttCommandLineArgumentsProcessor)codon.AddIn.CreateObject(codon.Properties["processor"]);
                var handler = (UttCommandLineHandler)Activator.CreateInstance(codon.AddIn.FindType(codon.Properties["class"]), processor);
                handler.HandleCommandLine(args);
            }
        }
    }
}
