// The host's part for the two add-ins: loads the .addin manifests found beside this program into the add-in
// tree, hands the command line to the registered command-line handlers, runs the auto-start commands, prints
// the progress messages and the ALM connection state, then looks up ALM items and versions once against the connected
// project. The script and editor part is RunScriptHost (example/ScriptHost.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ICSharpCode.Core;
using IXVEVO.Utt.Common.CommandLine;
using IXVEVO.Utt.ConnectionService;
using IXVEVO.Utt.ProgressDialog;
using IXVEVO.Utt.QcConnection;
using IXVEVO.Utt.UttCore;
using Mercury.TD.Client.Ota.QC9;

static partial class Program
{
    static void Main(string[] args)
    {
        // Manifests are loaded sorted by path, so the load order and the printed lines do not
        // depend on the order the file system lists them in.
        foreach (string file in Directory.GetFiles(AppContext.BaseDirectory, "*.addin").OrderBy(f => f))
            Console.WriteLine("Add-in loaded: " + AddInTree.Load(file).Name);
        // Subscribed before the command line is handled and the auto-start commands run, so
        // messages raised during those steps are printed too.
        BackgroundProgressIndicator.StatusShown += message => Console.WriteLine("Progress: " + message);

        // The registered handlers see the command line before any auto-start command is built or
        // run.
        UttCommandLineHandler.HandleWithRegisteredHandlers(args);
        List<AbstractCommand> autoStart = AddInTree.BuildItems<AbstractCommand>(UttAutoStartCommand.AddInTreePath, null, false);
        // Every UttAutoStartCommand gets BeforeWorkbenchCreated before any command in the list
        // runs; the next loop then runs all built commands, including those of other types.
        foreach (UttAutoStartCommand command in autoStart.OfType<UttAutoStartCommand>())
            command.BeforeWorkbenchCreated();
        foreach (AbstractCommand command in autoStart)
            command.Run();

        // The cast gives null when no connection is registered or it is of another type, and the
        // line then prints "none".
        var connection = UttConnectionService.Instance.Connection as QcConnection;
        Console.WriteLine("ALM connection: " + (connection == null ? "none" : connection.Status + ", server version " + connection.QcVersion));
        // Connected is true only with a TDConnection whose project is open, which the item
        // look-ups in ShowAlm need.
        if (connection != null && connection.Connected)
            ShowAlm();
        // The script host runs whether or not the ALM part ran.
        RunScriptHost(args);
    }

    static partial void RunScriptHost(string[] args);

    static void ShowAlm()
    {
        string testPath = AlmPathUtils.BuildVirtualTestPath(@"Subject\Web", "Login");
        // Parses back the path just built, so the output shows the folder and name recovered from
        // it.
        AlmPathUtils.ParseVPath(testPath, out string name, out string folder);
        Console.WriteLine($"Path {testPath}: folder {folder}, name {name}; test names Login/Log-in valid: "
            + AlmPathUtils.IsValidAlmTestName("Login") + "/" + AlmPathUtils.IsValidAlmTestName("Log-in"));
        foreach (string path in new[] { testPath, @"[QC-TEST];;Components\Web\LoginBC;;", @"[QC-RESOURCE];;Resources\Libs;;helpers.dll",
                                        @"[QC-ATTACH];;Subject\Web\Login\a.txt;;", @"[QC-TEST];;Subject\Web\Logout;;" })
        {
            IBaseField item = Find(path);
            // Any item that is neither a test, a component nor a resource is labelled an
            // attachment; a null item is not printed here because Find has already reported it.
            string kind = item is ITest ? "test" : item is IComponent ? "component" : item is IQCResource ? "resource" : "attachment";
            if (item != null)
                Console.WriteLine($"Item {path}: {kind} {item.ID}");
        }
        // A null path means test 2 was not found, and the check-out, check-in and history below
        // are then skipped.
        string checkoutPath = AlmUtils.GetTestVirtualPath(2);
        Console.WriteLine(checkoutPath == null ? "Test 2: not found" : "Test 2 is at " + checkoutPath);

        // One helper serves every command below, for the test, the older test and the resource
        // alike.
        IUttVersionCommandHelper helper = UttVersionCmdHelperService.Instance.GetVersionCommandHelper("C");
        if (checkoutPath != null)
        {
            ITest test = AlmUtils.GetTest(2);
            // Check-in follows check-out on the same test object, and the history is printed after
            // both.
            helper.ExecuteCheckOutCommand(test, false, "Demo change");
            helper.ExecuteCheckInCommand(test, false, "Demo change done");
            helper.ExecuteViewHistoryCommand(test);
        }
        // The type pattern is false for null, so a missing item skips the command.
        if (Find(@"[QC-TEST];;Subject\Web\Old\Login;;") is IBaseField oldLogin)
            helper.ExecuteCheckOutCommand(oldLogin, false, "");
        if (Find(@"[QC-RESOURCE];;Resources;;common.dll") is IBaseField resource)
        {
            // The undo follows the check-out on the same resource.
            helper.ExecuteCheckOutCommand(resource, false, "New entry point");
            helper.ExecuteUndoCheckOutCommand(resource);
        }
    }

    /// <summary>The item at an ALM path; a path that finds nothing, or an attachment whose test is missing, is reported.</summary>
    static IBaseField Find(string path)
    {
        IBaseField item;
        try
        {
            // An ApplicationException from the look-up counts as not found, so one failing path
            // does not end the loop in ShowAlm.
            item = AlmUtils.GetItemFromVPath(path);
        }
        catch (ApplicationException)
        {
            item = null;
        }
        if (item == null)
            Console.WriteLine($"Item {path}: not found");
        return item;
    }
}

/// <summary>The version command helper the host hands in for C scripts (Example.addin): runs the commands without UI.</summary>
sealed class ConsoleVersionCommandHelper : IUttVersionCommandHelper
{
    /// <summary>
    /// A single manager serves every command of this helper.
    /// </summary>
    readonly IVersionControlManager manager = new BaseUttVersionControlManager();

    /// <summary>
    /// The short overloads pass useUI false and an empty comment.
    /// </summary>
    public void ExecuteCheckInCommand(object item) => ExecuteCheckInCommand(item, false, "");
    public void ExecuteCheckOutCommand(object item) => ExecuteCheckOutCommand(item, false, "");
    /// <summary>
    /// The manager's result and error text go to Report, which also prints the item's state read
    /// after the command.
    /// </summary>
    public void ExecuteCheckInCommand(object item, bool useUI, string comments) =>
        Report("Check-in", item, manager.CheckIn((IBaseField)item, comments, out string error), error);
    public void ExecuteCheckOutCommand(object item, bool useUI, string comments) =>
        Report("Check-out", item, manager.CheckOut((IBaseField)item, comments, out string error), error);
    public void ExecuteUndoCheckOutCommand(object item) =>
        Report("Undo check-out", item, manager.UnCheckOut((IBaseField)item, out string error), error);
    /// <summary>
    /// Baseline history is printed as the item's version history.
    /// </summary>
    public void ExecuteViewBaselineHistoryCommand(object item) => ExecuteViewHistoryCommand(item);

    public void ExecuteViewHistoryCommand(object item)
    {
        // Every entry point casts item to IBaseField, so any other object throws
        // InvalidCastException.
        Console.WriteLine($"  Versions of item {((IBaseField)item).ID} (first version only: {manager.IsFirstVersion((IBaseField)item)}):");
        foreach (AlmVersionInfo v in manager.GetItemVersions((IBaseField)item))
            Console.WriteLine($"    {(v.IsCheckedOut ? "checked out" : "version " + v.Version)} {v.Date:yyyy-MM-dd} {v.HandledBy}: {v.Comment}");
    }

    void Report(string command, object item, bool done, string error)
    {
        // The return value is not used; an empty checkedOutBy is printed as "nobody".
        manager.IsCheckedOut((IBaseField)item, out string checkedOutBy);
        Console.WriteLine($"  {command} of item {((IBaseField)item).ID}: " + (done ? "done" : "failed: " + error)
            + $"; current version {manager.GetItemCurrentVersion((IBaseField)item)}, checked out by " + (checkedOutBy == "" ? "nobody" : checkedOutBy));
    }
}
