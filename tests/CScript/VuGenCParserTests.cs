/*
 * Runs VuGenCParser end to end through the workbench: Script writes the files and opens the
 * folder, Open shows a view, which parses the file, and Unit fetches the stored compilation unit.
 * Each Job test follows one path: a full Action file, a syntax error and its error pad task,
 * headers with preprocessing and unsaved edits, the parser setting off, and reparsing a file that
 * typing marked dirty once another view becomes active. All of them share the headers manager and
 * error service, so they run in the Workbench collection.
 */
using System.IO;
using System.Linq;
using ICSharpCode.SharpDevelop;
using ICSharpCode.SharpDevelop.Dom;
using ICSharpCode.SharpDevelop.Gui;
using IXVEVO.LR.Vugen.FrontEnd.CoreAddins.VuGenCBinding.Parser;
using IXVEVO.LR.VuGen.ServiceCore.Enums;
using IXVEVO.Utt.InformationPanes;
using IXVEVO.Utt.Parser.Interfaces;
using Xunit;
using static Tests.CScript.ScriptHost;

namespace Tests.CScript
{
    /// <summary>C files parsed by VuGenCParser as the parser service and the workbench run it.</summary>
    [Collection("Workbench")]
    public class VuGenCParserTests
    {
        const string Action = "#include \"globals.h\"\n" +
            "/* first line\n   second line */\n" +
            "typedef char *text_t;\n" +
            "int iterations = 0;\n" +
            "// TODO: read the name\n" +
            "int count_items(char *list, int max)\n{\n\tint n = 0;\n\treturn n;\n}\n" +
            "Action()\n{\n" +
            "\tlr_start_transaction(\"login\");\n" +
            "\tweb_url(\"Home\",\n\t\t\"URL=http://localhost/index.html\",\n\t\tLAST);\n" +
            "\tlr_end_transaction(\"login\", count_items(\"a\", 2));\n" +
            "\treturn 0;\n}\n";

        [Fact]
        public void Job1_ActionFileGivesFunctionsVariablesStepsFoldingsCommentsStringsTypedefsAndDependencies()
        {
            string dir = Script(("globals.h", "typedef int counter_t;\n"), ("Action.c", Action));
            string file = Path.Combine(dir, "Action.c");
            Open(file);
            var unit = Unit(file);

            Assert.True(unit.IsLastParsingSucceed);
            var count = (IUttMethod)unit.RootClass.Methods.Single(m => m.Name == "count_items");
            Assert.Equal("int", count.ReturnType.Name);
            Assert.Equal(new[] { "char* list", "int max" }, count.Parameters.Select(p => p.ReturnType.Name + " " + p.Name));
            Assert.Equal("int", count.Variables["n"].ReturnType.Name);
            Assert.Contains("Action", unit.RootClass.Methods.Select(m => m.Name));
            Assert.Equal("int", unit.GlobalVariables["iterations"].ReturnType.Name);

            // The nested count_items call comes after the step that holds it, in source order.
            Assert.Equal(new[] { "lr_start_transaction", "web_url", "lr_end_transaction", "count_items" }, unit.FunctionCalls.Select(c => c.Signature.Name));
            var end = unit.FunctionCalls[2].Signature.Parameters;
            Assert.Equal(("login", ParameterType.String), (end[0].Value, end[0].Type));
            // A nested call argument is a Parameter whose value is the call's text, with its
            // numeric argument quoted and spaces dropped; a plain string is a String without its
            // quotes.
            Assert.Equal(("count_items(\"a\",\"2\")", ParameterType.Parameter), (end[1].Value, end[1].Type));

            // Names are sorted: the block comment folds under its first line, and the multi-line
            // web_url step under its fold text.
            Assert.Equal(new[] { "/* first line", "web_url Home http://localhost/index.html" }, unit.FoldingRegions.Select(f => f.Name).OrderBy(n => n));
            Assert.Equal(2, unit.Comments.Count);
            Assert.Equal(": read the name", unit.TagComments.Single(t => t.Key == "TODO").CommentText);
            Assert.Contains("URL=http://localhost/index.html", unit.StringLiterals.Select(s => s.StringText));
            // GetIncludeFileTypes returns this file's own typedef, not counter_t from globals.h.
            Assert.Equal(new[] { "text_t" }, HeadersManager.Instance.GetIncludeFileTypes(file));
            Assert.Equal(new[] { Path.Combine(dir, "globals.h") }, HeadersManager.Instance.GetAllDependencyFiles(file));
        }

        [Fact]
        public void Job2_SyntaxErrorKeepsLastGoodUnitAndGoesToErrorPadUntilFixed()
        {
            string dir = Script(("Action.c", "int f(int a)\n{\n\treturn a;\n}\n"));
            string file = Path.Combine(dir, "Action.c");
            var view = Open(file);
            var good = Unit(file);

            int semicolon = view.TextEditor.Document.Text.IndexOf(';');
            view.TextEditor.Document.Remove(semicolon, 1);
            var failed = ParserService.ParseFile(file).CompilationUnit;

            // On failure the unit from the last good parse comes back, flagged as failed but still
            // listing f.
            Assert.Same(good, failed);
            Assert.False(good.IsLastParsingSucceed);
            Assert.Equal("f", good.RootClass.Methods.Single().Name);
            var task = UttErrorService.Instance.Tasks.Single(t => t.FileName.Equals(FileName.Create(file)));
            Assert.Equal(("VuGen.Parser", 4, TaskType.Error), (task.Category.Name, task.Line, task.TaskType));
            Assert.False(string.IsNullOrEmpty(task.Description));

            view.TextEditor.Document.Insert(semicolon, ";");
            Assert.True(((IXVEVO.LR.VuGen.Dom.VuGenC.VuGenCompilationUnit)ParserService.ParseFile(file).CompilationUnit).IsLastParsingSucceed);
            // Reparsing the restored text removes the file's tasks.
            Assert.DoesNotContain(UttErrorService.Instance.Tasks, t => t.FileName.Equals(FileName.Create(file)));
        }

        [Fact]
        public void Job3_HeaderIsPreprocessedItsTypedefsReachIncludersAndUnsavedEditsAreRead()
        {
            // types.h includes lrun.h, which is not in the folder, and builds my_int through a
            // macro.
            string dir = Script(("Action.c", "#include \"types.h\"\nAction()\n{\n\treturn 0;\n}\n"),
                                ("types.h", "#include \"lrun.h\"\n#include \"base.h\"\n#define INT_TYPE int\ntypedef INT_TYPE my_int;\n"),
                                ("base.h", "typedef long base_t;\n"));
            string action = Path.Combine(dir, "Action.c"), header = Path.Combine(dir, "types.h");
            var actionView = Open(action);
            var view = Open(header);

            Assert.True(Unit(header).IsLastParsingSucceed);
            // Action.c, which includes only types.h, sees both base_t, reached through types.h,
            // and the macro-built my_int.
            Assert.Equal(new[] { "base_t", "my_int" }, HeadersManager.Instance.GetIncludedTypes(action).OrderBy(t => t));

            view.TextEditor.Document.Insert(0, "typedef char other_t;\n");
            // Activating Action.c picks up the unsaved header edit.
            WorkbenchSingleton.Workbench.ActiveViewContent = actionView;

            Assert.Contains("other_t", HeadersManager.Instance.GetIncludedTypes(action));
            // The edit exists only in the editor buffer; the file on disk never had it.
            Assert.DoesNotContain("other_t", File.ReadAllText(header));

            // Typed into the header again, then parsed again while it is open.
            WorkbenchSingleton.Workbench.ActiveViewContent = view;
            view.TextEditor.Document.Insert(0, "typedef char third_t;\n");
            ParserService.ParseFile(header);
            Assert.Contains("third_t", HeadersManager.Instance.GetIncludeFileTypes(header));
            // Only the three script files are in the folder after preprocessing and parsing.
            Assert.Equal(new[] { "Action.c", "base.h", "types.h" }, Directory.GetFileSystemEntries(dir).Select(Path.GetFileName).OrderBy(n => n));
        }

        [Fact]
        public void Job4_ParserSettingOffGivesEmptyUnit()
        {
            string dir = Script(("Action.c", "int f(int a)\n{\n\treturn g(a);\n}\n"));
            // Shared setting, restored in finally.
            Config.Parser.EnableCLanguageParser = false;
            try
            {
                Open(Path.Combine(dir, "Action.c"));
                var unit = Unit(Path.Combine(dir, "Action.c"));
                Assert.Empty(unit.RootClass.Methods);
                Assert.Empty(unit.FunctionCalls);
                // The unit exists but is empty and not marked as a success.
                Assert.False(unit.IsLastParsingSucceed);
            }
            finally { Config.Parser.EnableCLanguageParser = true; }
        }

        [Fact]
        public void Job5_TypingMarksFileDirtyAndNextActiveViewChangeReparsesIt()
        {
            string dir = Script(("Action.c", "#include \"g.h\"\nint a;\n"), ("vuser_init.c", "int b;\n"), ("g.h", "typedef int t;\n"));
            string action = Path.Combine(dir, "Action.c");
            var actionView = Open(action);
            var initView = Open(Path.Combine(dir, "vuser_init.c"));
            // Action.c is made active so that the next switch moves away from it.
            WorkbenchSingleton.Workbench.ActiveViewContent = actionView;

            actionView.TextEditor.Document.Insert(0, "int added;\n");
            Assert.True(HeadersManager.Instance.IsDirty(action));
            // Typing marks the file dirty in the headers manager, but the unit is not reparsed
            // yet.
            Assert.DoesNotContain("added", Unit(action).GlobalVariables.Keys);

            WorkbenchSingleton.Workbench.ActiveViewContent = initView;
            // Activating another view reparses the dirty file and clears its mark.
            Assert.Contains("added", Unit(action).GlobalVariables.Keys);
            Assert.False(HeadersManager.Instance.IsDirty(action));
        }
    }
}
