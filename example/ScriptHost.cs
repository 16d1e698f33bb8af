// The script part of the example host: opens the script folder it is given in the stand-in IDE and the
// script's files in text editor views (each opened file is parsed, and the view becomes the active one,
// which makes the C add-in parse the script's dirty or unresolved files), then prints what the C parser
// found in the active file and the error pad entries, and hands the editor actions to EditorActions.
//   --script=FOLDER   the script folder     --open=FILE   open a file of the script (repeatable; the last stays active)
//   --c-parser=off    the "Enable C language parser" setting off
//   --code-completion=off, --method-insight=off   the code-completion and method-insight settings off
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ICSharpCode.SharpDevelop;
using ICSharpCode.SharpDevelop.Dom;
using ICSharpCode.SharpDevelop.Gui;
using IXVEVO.LR.Vugen.FrontEnd.CoreAddins.VuGenCBinding.Parser;
using IXVEVO.LR.VuGen.Dom.VuGenC;
using IXVEVO.LR.VuGen.ServiceCore;
using IXVEVO.LR.VuGen.ServiceCore.Data.ProjectSystem;
using IXVEVO.LR.VuGen.ServiceCore.Enums;
using IXVEVO.LR.VuGen.ServiceCore.Interfaces;
using IXVEVO.Utt.InformationPanes;
using IXVEVO.Utt.Parser.Interfaces;
using IXVEVO.Utt.ProjectSystem.ScriptItems;

static partial class Program
{
    /// <summary>
    /// Supplies the body of Program's partial RunScriptHost hook and passes every command-line
    /// argument on unchanged.
    /// </summary>
    static partial void RunScriptHost(string[] args) => ScriptHost.Run(args);
}

static class ScriptHost
{
    public static void Run(string[] args)
    {
        // Only the first --script value counts. Without one, Run returns at once, so no service is
        // started and EditorActions.Run is skipped too.
        string folder = Values(args, "--script").FirstOrDefault();
        if (folder == null) return;
        VuGenServiceManager.Initialize();
        IVugenConfigurationService configuration = VuGenServiceManager.GetService<IVugenConfigurationService>();
        // Only the exact value "off" changes a setting: "--c-parser=OFF" or "--c-parser=no" leaves
        // it as configured. The three settings are written before the script is opened and before
        // any view is shown, so the parses those views trigger already see them.
        if (Values(args, "--c-parser").Contains("off"))
            configuration.Parser.EnableCLanguageParser = false;
        if (Values(args, "--code-completion").Contains("off"))
            configuration.CodeCompletionSettings.EnableCodeCompletion = false;
        if (Values(args, "--method-insight").Contains("off"))
            configuration.CodeCompletionSettings.MethodInsightEnabled = false;
        IVuGenScript script = VuGenServiceManager.GetService<IVuGenProjectService>().OpenScript(folder);
        Console.WriteLine("Script {0}: actions {1}; extra files {2}", folder, Names(script.GetActions(false)), Names(script.GetExtraFiles(false)));
        // The handler is attached before any view is opened, so every parse that opening a view
        // starts is echoed. It is never detached. A missing parse result or a non-C unit prints
        // "no parse information".
        ParserService.ParseInformationUpdated += (sender, e) => Console.WriteLine("  parsed {0}: {1}", Path.GetFileName(e.FileName),
            State(e.NewParseInformation?.CompilationUnit as VuGenCCompilationUnit));

        // Files open in argument order, and each path is taken relative to the script folder. For
        // example, FolderPath C:\s with --open=Action.c gives C:\s\Action.c. A rooted --open path
        // replaces the folder, because Path.Combine returns the second argument when it is rooted.
        foreach (string file in Values(args, "--open"))
        {
            Console.WriteLine("Open " + file);
            WorkbenchSingleton.Workbench.ShowView(new TextEditorViewContent(Path.Combine(script.FolderPath, file)));
        }
        IViewContent active = WorkbenchSingleton.Workbench.ActiveViewContent;
        // With no active view, only the error pad is printed.
        if (active != null)
            Print(active.PrimaryFileName);
        PrintErrorPad();
        // Hook for the editor part of the example (example/EditorActions.cs).
        EditorActions.Run(args);
    }

    public static void PrintErrorPad()
    {
        Console.WriteLine("Error pad:");
        // Each task prints as category, file name, (line,column) and description, for example
        // "Error Action.c(12,5): ...".
        foreach (Task task in UttErrorService.Instance.Tasks)
            Console.WriteLine("  {0} {1}({2},{3}): {4}", task.Category.Name, Path.GetFileName(task.FileName), task.Line, task.Column, task.Description);
    }

    public static void Print(string fileName)
    {
        // This only reads parse information that already exists and never starts a parse. A file
        // that has not been parsed yet, or whose unit is not a C unit, prints its state and
        // nothing more.
        var unit = ParserService.GetExistingParseInformation(fileName)?.CompilationUnit as VuGenCCompilationUnit;
        Console.WriteLine("== {0}: {1}", Path.GetFileName(fileName), State(unit));
        if (unit == null) return;
        Console.WriteLine("Functions:");
        foreach (IMethod m in unit.RootClass.Methods)
        {
            Console.WriteLine("  {0} {1}({2})  lines {3}-{4}", m.ReturnType?.Name, m.Name,
                string.Join(", ", m.Parameters.Select(p => (p.ReturnType?.Name + " " + p.Name).Trim())), m.BodyRegion.BeginLine, m.BodyRegion.EndLine);
            // Locals are listed only for methods that implement IUttMethod and have at least one
            // variable.
            if (m is IUttMethod um && um.Variables.Count > 0)
                Console.WriteLine("    locals: " + Fields(um.Variables.Values));
        }
        Console.WriteLine("Globals: " + Fields(unit.GlobalVariables.Values));
        Console.WriteLine("Step calls:");
        foreach (FunctionCall call in unit.FunctionCalls)
            Console.WriteLine("  {0}:{1} {2}({3})", call.Location.Start.Item1, call.Location.Start.Item2, call.Signature.Name,
                string.Join(", ", call.Signature.Parameters.Select(p => p.Type == ParameterType.String ? "\"" + p.Value + "\"" : p.Value)));
        Console.WriteLine("Folding regions:");
        foreach (FoldingRegion f in unit.FoldingRegions)
            Console.WriteLine("  {0}:{1}-{2}:{3} {4}", f.Region.BeginLine, f.Region.BeginColumn, f.Region.EndLine, f.Region.EndColumn, f.Name);
        Console.WriteLine("Comments:");
        foreach (IComment c in unit.Comments)
            Console.WriteLine("  {0}:{1} {2} {3}", c.Region.BeginLine, c.Region.BeginColumn, c.IsBlockComment ? "/*" : "//", c.CommentText.Split('\n')[0].Trim());
        // The key and the comment text are joined with no separator.
        Console.WriteLine("Tag comments: " + string.Join("; ", unit.TagComments.Select(t => $"{t.Region.BeginLine}: {t.Key}{t.CommentText}")));
        Console.WriteLine("Strings: " + string.Join(" ", unit.StringLiterals.Select(s => $"{s.Region.BeginLine}:\"{s.StringText}\"")));
        Console.WriteLine("Typedefs: " + string.Join(", ", HeadersManager.Instance.GetIncludeFileTypes(fileName)));
        Console.WriteLine("Dependencies: " + string.Join(", ", HeadersManager.Instance.GetAllDependencyFiles(fileName).Select(Path.GetFileName)));
        Console.WriteLine("Types from included headers: " + string.Join(", ", HeadersManager.Instance.GetIncludedTypes(fileName)));
    }

    static string State(VuGenCCompilationUnit unit) =>
        unit == null ? "no parse information" : unit.IsLastParsingSucceed ? "ok" : unit.ParserError != null ? "syntax error" : "empty unit";

    static IEnumerable<string> Values(string[] args, string name) =>
        args.Where(a => a.StartsWith(name + "=")).Select(a => a.Substring(name.Length + 1));

    static string Names(IEnumerable<IScriptItem> items) => string.Join(", ", items.Select(i => Path.GetFileName(i.FullFileName)));

    /// <summary>
    /// A field with no type name prints with a leading space, as " x".
    /// </summary>
    static string Fields(IEnumerable<IField> fields) => string.Join(", ", fields.Select(f => f.ReturnType?.Name + " " + f.Name));
}
