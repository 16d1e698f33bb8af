/*
 * Exercises the C script editor inside a live workbench. A class fixture loads the add-in
 * manifest, initializes the service manager and opens a temp folder as a script. Each test then
 * calls Open, which rewrites Action.c, shows it in a new view and sets the caret, and drives it
 * with typed characters, shortcuts or tooltip requests. Items and Insight read back the completion
 * list and the highlighted insight header, or null when no window is up. Dispose undoes what tests
 * change (state, completion settings, the open view), since the Workbench collection shares these
 * singletons. The last theory checks the expression finder on a bare AvalonEdit adapter with no
 * workbench.
 */
using System;
using System.IO;
using System.Linq;
using ICSharpCode.Core;
using ICSharpCode.SharpDevelop.Editor;
using ICSharpCode.SharpDevelop.Gui;
using IXVEVO.LR.VuGen.ServiceCore;
using IXVEVO.LR.VuGen.ServiceCore.Interfaces;
using IXVEVO.LR.VuGen.State;
using IXVEVO.LR.Vugen.FrontEnd.CoreAddins.VuGenCBinding;
using IXVEVO.Utt.CodeEditorUtils;
using Xunit;

namespace Tests.CEditor
{
    /// <summary>A script folder with the 001 manifest loaded; each test opens its Action.c text in the editor.</summary>
    public sealed class CScriptFixture : IDisposable
    {
        /// <summary>
        /// A fresh GUID in "N" form (32 hex digits, no hyphens) gives each fixture its own folder
        /// under the temp path; Dispose deletes it.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "ceditor-" + Guid.NewGuid().ToString("N"));

        public CScriptFixture()
        {
            AddInTree.Load(Path.Combine(AppContext.BaseDirectory, "IXVEVO.LR.Vugen.FrontEnd.CoreAddins.addin"));
            VuGenServiceManager.Initialize();
            Directory.CreateDirectory(Folder);
            // Only a placeholder: every test overwrites Action.c through Open before showing it.
            File.WriteAllText(Path.Combine(Folder, "Action.c"), "Action()\n{\n\treturn 0;\n}\n");
            // Opened as a script before any test creates a view on Action.c.
            VuGenServiceManager.GetService<IVuGenProjectService>().OpenScript(Folder);
        }

        public void Dispose()
        {
            // Recursive, so the rewritten Action.c goes with the folder.
            Directory.Delete(Folder, true);
        }
    }

    /// <summary>
    /// Shares the "Workbench" collection, whose definition turns off parallel runs, with the other
    /// tests that touch the workbench singletons.
    /// </summary>
    [Collection("Workbench")]
    public class CEditorTests : IClassFixture<CScriptFixture>, IDisposable
    {
        const string Script =
            "int total;\n" +
            "int add(int a, int b)\n" +
            "{\n" +
            "\tint sum = a + b;\n" +
            "\t/* a comment */\n" +
            "\tlr_start_transaction(\"Login\");\n" +
            "\tlr_start_sub_transaction(\"Sub\", \"Login\");\n" +
            "\tlr_output_message(\"%d\", sum);\n" +
            "\tlr_end_transaction(\"Login\", LR_AUTO);\n" +
            "\t\n" +
            "\treturn add(1, 2);\n" +
            "}\n" +
            "Action()\n" +
            "{\n" +
            "\t\n" +
            "\treturn 0;\n" +
            "}\n";

        readonly CScriptFixture _script;
        /// <summary>
        /// Last view opened by Open and closed in Dispose; it stays null when a test never calls
        /// Open.
        /// </summary>
        IViewContent _view;

        public CEditorTests(CScriptFixture script)
        {
            _script = script;
        }

        public void Dispose()
        {
            // Restores the Design state that CtrlSpaceShowsNothingOutsideDesignState switches to
            // Replaying.
            VugenStateManager.State = VugenState.Design;
            var settings = VuGenServiceManager.GetService<IVugenConfigurationService>().CodeCompletionSettings;
            // Both settings go back to true because CommandConditionsFollowTheSettings turns them
            // off in some cases.
            settings.EnableCodeCompletion = settings.MethodInsightEnabled = true;
            if (_view != null) WorkbenchSingleton.Workbench.CloseView(_view);
        }

        /// <summary>Opens the text (Script when null) as Action.c with the caret at line:column.</summary>
        ITextEditor Open(int line, int column, string text = null)
        {
            string file = Path.Combine(_script.Folder, "Action.c");
            // The file is written before the view is built, so the view loads the text under test.
            File.WriteAllText(file, text ?? Script);
            _view = new TextEditorViewContent(file);
            WorkbenchSingleton.Workbench.ShowView(_view);
            // Taken as the active editor once ShowView has shown the new view.
            ITextEditor editor = UttCodeEditor.GetActiveTextEditor();
            editor.Caret.Offset = editor.Document.PositionToOffset(line, column);
            return editor;
        }

        static void Type(ITextEditor editor, string text)
        {
            // One TypeChar per character, so each character is handled like a keystroke and can
            // open or update windows on its own.
            foreach (char ch in text) UttCodeEditor.TypeChar(editor, ch);
        }

        static string[] Items(ITextEditor editor)
        {
            // Texts in list order; null, not an empty array, when no completion window is open.
            return editor.ActiveCompletionWindow == null ? null : editor.ActiveCompletionWindow.List.Items.Select(i => i.Text).ToArray();
        }

        static string Insight(ITextEditor editor)
        {
            // Header of the selected item, in which the current parameter is bracketed, as in
            // add([a], b).
            return editor.ActiveInsightWindow == null ? null : (string)editor.ActiveInsightWindow.SelectedItem.Header;
        }

        [Fact]
        public void CtrlSpaceInAFunctionListsKeywordsConstantsStepsFunctionsAndVariablesInScope()
        {
            ITextEditor editor = Open(10, 2);
            Assert.True(UttCodeEditor.PressShortcut(UttCodeEditor.CtrlSpaceShortcut));
            string[] items = Items(editor);
            // The subset takes one or more names from each source: a keyword, a constant, an API
            // step, the file's two functions, a global, a parameter and a local of add.
            Assert.Subset(items.ToHashSet(), new[] { "while", "LR_AUTO", "lr_think_time", "add", "Action", "total", "a", "sum" }.ToHashSet());
            // Expected order is case-insensitive first, with ordinal order breaking ties between
            // names that differ only in case.
            Assert.Equal(items.OrderBy(i => i, StringComparer.OrdinalIgnoreCase).ThenBy(i => i, StringComparer.Ordinal), items);
        }

        [Theory]
        [InlineData(15, 2, true)]   // in Action: add's locals are out of scope
        [InlineData(5, 6, false)]   // in a comment
        [InlineData(6, 25, false)]  // in a string
        public void CtrlSpaceShowsOnlyWhatIsInScopeAndNothingInCommentsOrStrings(int line, int column, bool shown)
        {
            ITextEditor editor = Open(line, column);
            // The shortcut's result must match whether a list appeared; in Action the list shows
            // but without add's local sum.
            Assert.Equal(shown, UttCodeEditor.PressShortcut(UttCodeEditor.CtrlSpaceShortcut));
            if (shown) Assert.DoesNotContain("sum", Items(editor));
            else Assert.Null(editor.ActiveCompletionWindow);
        }

        [Fact]
        public void CtrlSpaceShowsNothingOutsideDesignState()
        {
            ITextEditor editor = Open(10, 2);
            // Changed after Open, so only the shortcut runs outside Design.
            VugenStateManager.State = VugenState.Replaying;
            Assert.False(UttCodeEditor.PressShortcut(UttCodeEditor.CtrlSpaceShortcut));
            Assert.Null(editor.ActiveCompletionWindow);
        }

        [Theory]
        [InlineData('t', 0, true)]
        [InlineData('_', 0, true)]
        [InlineData('+', 0, false)]
        [InlineData('t', 3, false)]  // typed over a selection
        public void TypingALetterDigitOrUnderscoreOpensCompletion(char ch, int selection, bool shown)
        {
            ITextEditor editor = Open(10, 2);
            // Selection 0 leaves an empty selection at the caret; 3 selects the three characters
            // before it, which the typed character replaces, and then no list is expected.
            editor.Select(editor.Caret.Offset - selection, selection);
            UttCodeEditor.TypeChar(editor, ch);
            Assert.Equal(shown, editor.ActiveCompletionWindow != null);
            if (shown) Assert.Contains("lr_save_string", Items(editor));
        }

        [Theory]
        [InlineData(10, "lr_save_string(", "lr_save_string([param_value], param_name)", "lr_save_string(param_value, [param_name])")]
        [InlineData(15, "add(", "add([a], b)", "add(a, [b])")]  // a function of the file
        public void OpeningParenthesisShowsParametersAndCommasMoveTheHighlight(int line, string call, string first, string second)
        {
            ITextEditor editor = Open(line, 2);
            Type(editor, call);
            Assert.Equal(first, Insight(editor));
            // Typing an argument and a comma moves the brackets to the second parameter.
            Type(editor, "x,");
            Assert.Equal(second, Insight(editor));
            // The typed text stays contiguous in the document.
            Assert.Contains(call + "x,", editor.Document.Text);
            // LastIndexOf(call) + call.Length - 1 is the offset of the typed "(", so the caret
            // lands just before it, outside the call, and the insight window must close.
            editor.Caret.Offset = editor.Document.Text.LastIndexOf(call) + call.Length - 1;
            Assert.Null(editor.ActiveInsightWindow);
        }

        [Theory]
        [InlineData(11, 14, "add([a], b)")]
        [InlineData(11, 16, "add(a, [b])")]
        [InlineData(6, 24, "lr_start_transaction([transaction_name])")]  // in the string argument
        public void CtrlShiftSpaceHighlightsTheParameterAtTheCaret(int line, int column, string expected)
        {
            ITextEditor editor = Open(line, column);
            Assert.True(UttCodeEditor.PressShortcut(UttCodeEditor.CtrlShiftSpaceShortcut));
            Assert.Equal(expected, Insight(editor));
        }

        [Fact]
        public void OpeningParenthesisAfterEndTransactionInsertsQuoteAndListsTransactions()
        {
            ITextEditor editor = Open(10, 2);
            Type(editor, "lr_end_transaction(");
            // The "(" inserts one opening quote and nothing more, so the line ends right after it,
            // and the list offers only Login, not the sub-transaction Sub.
            Assert.Contains("\tlr_end_transaction(\"\n", editor.Document.Text);
            Assert.Equal(new[] { "Login" }, Items(editor));
            Type(editor, "L");
            // The list stays open after "L" and still holds Login.
            Assert.Contains("\tlr_end_transaction(\"L\n", editor.Document.Text);
            Assert.Equal(new[] { "Login" }, Items(editor));
        }

        [Theory]
        [InlineData("lr_end_transaction", "Login")]
        [InlineData("lr_end_sub_transaction", "Sub")]
        public void CtrlSpaceInAnEndTransactionStringListsTheMatchingStartedTransactions(string step, string expected)
        {
            string text = Script.Replace("\t\n\treturn add", "\t" + step + "(\"\", LR_AUTO);\n\treturn add");
            ITextEditor editor = Open(10, step.Length + 4, text);
            Assert.True(UttCodeEditor.PressShortcut(UttCodeEditor.CtrlSpaceShortcut));
            // An end step lists only started transactions of its own kind: Login for
            // lr_end_transaction, Sub for lr_end_sub_transaction.
            Assert.Equal(new[] { expected }, Items(editor));
        }

        /// <summary>
        /// Targets: 6,5 is on lr_start_transaction, 9,32 inside LR_AUTO, 4,7 on the local sum and
        /// 5,6 inside the comment; the tooltip is null for the last two.
        /// </summary>
        [Theory]
        [InlineData(6, 5, "API step: lr_start_transaction")]
        [InlineData(9, 32, "API constant: LR_AUTO")]
        [InlineData(4, 7, null)]   // a local variable
        [InlineData(5, 6, null)]   // in a comment
        public void HoverGivesTheTooltipOfApiStepsAndConstants(int line, int column, string expected)
        {
            // The caret stays at 1,1; only the offset given to RequestToolTip chooses the word.
            ITextEditor editor = Open(1, 1);
            Assert.Equal(expected, UttCodeEditor.RequestToolTip(editor, editor.Document.PositionToOffset(line, column)));
        }

        static bool CommandEnabled(string id)
        {
            // Single throws unless exactly one codon in the edit menu has the id.
            Codon command = AddInTree.GetTreeNode(UttCodeEditor.EditMenuPath).Codons.Single(c => c.Id == id);
            // Enabled only when every condition holds; a codon with no conditions counts as
            // enabled.
            return command.Conditions.All(c => c.IsValid(command));
        }

        /// <summary>
        /// Columns: editor open, completion setting, insight setting, expected completion command,
        /// expected insight command. With no active view the completion command is off even with
        /// its setting on, while the insight command still follows its setting.
        /// </summary>
        [Theory]
        [InlineData(true, true, true, true, true)]
        [InlineData(true, false, true, false, true)]
        [InlineData(true, true, false, true, false)]
        [InlineData(false, true, true, false, true)]  // completion needs an editor with a completion binding
        public void CommandConditionsFollowTheSettings(bool editorOpen, bool completion, bool insight, bool completionEnabled, bool insightEnabled)
        {
            Open(1, 1);
            // Clearing the active view after Open leaves no editor for the conditions to see.
            if (!editorOpen) WorkbenchSingleton.Workbench.ActiveViewContent = null;
            var settings = VuGenServiceManager.GetService<IVugenConfigurationService>().CodeCompletionSettings;
            settings.EnableCodeCompletion = completion;
            settings.MethodInsightEnabled = insight;
            Assert.Equal(completionEnabled, CommandEnabled("CtrlSpaceCompletion"));
            Assert.Equal(insightEnabled, CommandEnabled("CtrlShiftSpaceMethodInsight"));
        }

        // Rules: the method identifier before a '(' and the identifier check
        [Theory]
        [InlineData("\tfoo|", true, "foo")]
        [InlineData("x = foo |", true, "foo")]
        [InlineData("2x|", true, "")]
        [InlineData("f(a, g(b + c), |", false, "f")]
        [InlineData("g(b);\n|", false, "")]  // after a closed call
        [InlineData("x|", false, "")]
        public void MethodIdentifierIsTheValidIdentifierBeforeTheOpeningParenthesis(string text, bool parenthesisTyped, string expected)
        {
            // A bare AvalonEdit adapter over the text without its "|", outside the workbench, is
            // all the finder is given.
            var editor = new ICSharpCode.SharpDevelop.Editor.AvalonEdit.AvalonEditTextEditorAdapter(
                new ICSharpCode.AvalonEdit.Editing.TextArea(new ICSharpCode.AvalonEdit.Document.TextDocument(text.Replace("|", ""))), "none.c");
            // The index of "|" in the marked text equals the caret offset in the stripped text,
            // since nothing before the marker is removed.
            editor.Caret.Offset = text.IndexOf('|');
            // With parenthesisTyped, the identifier right before the caret is taken, with trailing
            // space allowed. Without it, the finder goes back past the closed g(b + c) to the
            // unclosed "(" and takes the name before it, or gives "" when no "(" is open.
            VuGenCExpressionResult result = VuGenCExpressionFinder.FindMethodIdentifierBeforeOpeningBrace(editor, parenthesisTyped);
            Assert.Equal(expected, result.TrimmedExpression);
            // A name starting with a digit, like 2x, gives "" and is invalid; every non-empty
            // result in the data is valid.
            Assert.Equal(expected != "", result.IsValidIdentifier);
        }
    }
}
