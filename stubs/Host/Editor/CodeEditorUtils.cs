// Stand-in for the IDE framework's code editor helpers (IXVEVO.Utt.CodeEditorUtils): the active editor and
// its text area, the code-completion bindings and tooltip providers registered in the add-in tree, the
// editor's key, Ctrl+Space, Ctrl+Shift+Space and hover handling, the two WPF command bindings of the
// completion commands, and the tooltip provider's request flow.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Input;
using ICSharpCode.AvalonEdit.Editing;
using ICSharpCode.Core;
using ICSharpCode.SharpDevelop;
using ICSharpCode.SharpDevelop.Dom;
using ICSharpCode.SharpDevelop.Editor;
using ICSharpCode.SharpDevelop.Editor.AvalonEdit;
using ICSharpCode.SharpDevelop.Editor.CodeCompletion;
using ICSharpCode.SharpDevelop.Gui;
using IXVEVO.Utt.Parser.Interfaces;
using IXVEVO.Utt.Parser.ResolveResultHandling;

namespace IXVEVO.Utt.CodeEditorUtils
{
    public static class UttCodeEditor
    {
        /// <summary>Codons with "extensions" (";"-separated) and "class" of an ICodeCompletionBinding.</summary>
        public const string CodeCompletionPath = "/AddIns/DefaultTextEditor/CodeCompletion";
        /// <summary>Codons with "class" of an ITextAreaToolTipProvider.</summary>
        public const string ToolTipsPath = "/SharpDevelop/ViewContent/TextEditor/ToolTips";
        /// <summary>Menu items with "shortcut" and "class" of a command, inside their conditions.</summary>
        public const string EditMenuPath = "/SharpDevelop/Workbench/MainMenu/Edit";
        public const string CtrlSpaceShortcut = "Control|Space";
        public const string CtrlShiftSpaceShortcut = "Control|Shift|Space";

        static readonly Dictionary<string, List<ICodeCompletionBinding>> Bindings = new Dictionary<string, List<ICodeCompletionBinding>>(StringComparer.OrdinalIgnoreCase);

        public static ITextEditor GetActiveTextEditor()
        {
            var provider = WorkbenchSingleton.Workbench == null ? null : WorkbenchSingleton.Workbench.ActiveViewContent as ITextEditorProvider;
            return provider == null ? null : provider.TextEditor;
        }

        public static TextArea GetAvalonTextArea(IViewContent viewContent)
        {
            var provider = viewContent as ITextEditorProvider;
            var adapter = provider == null ? null : provider.TextEditor as AvalonEditTextEditorAdapter;
            return adapter == null ? null : adapter.TextArea;
        }

        /// <summary>The bindings registered for the file's extension, created once the add-in tree has them.</summary>
        public static IList<ICodeCompletionBinding> GetCodeCompletionBindings(string fileName)
        {
            string ext = Path.GetExtension(fileName ?? string.Empty);
            lock (Bindings)
            {
                List<ICodeCompletionBinding> list;
                if (Bindings.TryGetValue(ext, out list)) return list;
                list = new List<ICodeCompletionBinding>();
                AddInTreeNode node = AddInTree.GetTreeNode(CodeCompletionPath, false);
                foreach (Codon codon in node == null ? Enumerable.Empty<Codon>() : node.Codons)
                {
                    string[] extensions = (codon.Properties["extensions"] ?? string.Empty).Split(';');
                    if (extensions.Any(e => string.Equals(e.Trim(), ext, StringComparison.OrdinalIgnoreCase)))
                        list.Add((ICodeCompletionBinding)codon.AddIn.CreateObject(codon.Properties["class"]));
                }
                if (list.Count > 0) Bindings.Add(ext, list);
                return list;
            }
        }

        public static bool IsCodeCompletionSupportedInActiveEditor()
        {
            ITextEditor editor = GetActiveTextEditor();
            return editor != null && GetCodeCompletionBindings(editor.FileName).Count > 0;
        }

        /// <summary>
        /// A key typed in the editor. An open completion window takes a letter, digit or '_' into the text (it
        /// narrows to the word) and closes on any other key. With no window open the bindings see the key first;
        /// unless one takes it, it replaces the selection.
        /// </summary>
        public static void TypeChar(ITextEditor editor, char ch)
        {
            if (editor.ActiveCompletionWindow != null && !char.IsLetterOrDigit(ch) && ch != '_')
                editor.ActiveCompletionWindow.Close();
            CodeCompletionKeyPressResult result = CodeCompletionKeyPressResult.None;
            if (editor.ActiveCompletionWindow == null)
                foreach (ICodeCompletionBinding binding in GetCodeCompletionBindings(editor.FileName))
                {
                    result = binding.HandleKeyPress(editor, ch);
                    if (result != CodeCompletionKeyPressResult.None) break;
                }
            if (result == CodeCompletionKeyPressResult.CompletedIncludingKeyPress || result == CodeCompletionKeyPressResult.EatKey)
                return;
            if (editor.SelectionLength > 0)
            {
                int start = editor.SelectionStart;
                editor.Document.Remove(start, editor.SelectionLength);
                editor.Select(start, 0);
                editor.Caret.Offset = start;
            }
            editor.Document.Insert(editor.Caret.Offset, ch.ToString());
        }

        /// <summary>What the Ctrl+Space command binding runs: completion in the active editor.</summary>
        public static bool CtrlSpace()
        {
            ITextEditor editor = GetActiveTextEditor();
            return editor != null && GetCodeCompletionBindings(editor.FileName).Any(b => b.CtrlSpace(editor));
        }

        /// <summary>What the Ctrl+Shift+Space command binding runs: method insight in the active editor.</summary>
        public static bool CtrlShiftSpace()
        {
            ITextEditor editor = GetActiveTextEditor();
            return editor != null && GetCodeCompletionBindings(editor.FileName).OfType<IUttCodeCompletionBinding>().Any(b => b.CtrlShiftSpace(editor));
        }

        /// <summary>
        /// A shortcut pressed in the editor: the menu command registered with it runs when its conditions hold.
        /// The Ctrl+Space and Ctrl+Shift+Space commands execute the editor's WPF command bindings; WPF does not run
        /// here, so the bindings' work (CtrlSpace, CtrlShiftSpace) is done directly. False when nothing ran.
        /// </summary>
        public static bool PressShortcut(string shortcut)
        {
            AddInTreeNode node = AddInTree.GetTreeNode(EditMenuPath, false);
            Codon command = node == null ? null : node.Codons.FirstOrDefault(c => c.Properties["shortcut"] == shortcut);
            if (command == null || !command.Conditions.All(c => c.IsValid(command)))
                return false;
            if (shortcut == CtrlSpaceShortcut) return CtrlSpace();
            if (shortcut == CtrlShiftSpaceShortcut) return CtrlShiftSpace();
            return false;
        }

        /// <summary>Hovering at offset: the registered tooltip providers are asked in turn; returns what is shown, or null.</summary>
        public static object RequestToolTip(ITextEditor editor, int offset)
        {
            var e = new ToolTipRequestEventArgs(editor) { InDocument = true, LogicalPosition = editor.Document.OffsetToPosition(offset) };
            foreach (ITextAreaToolTipProvider provider in AddInTree.BuildItems<ITextAreaToolTipProvider>(ToolTipsPath, null, false))
            {
                provider.HandleToolTipRequest(e);
                if (e.Handled) break;
            }
            return e.ContentToShow;
        }

        public static CommandBinding GetCtrlSpaceCompletionCommand()
        {
            return WpfCommands.CtrlSpace;
        }

        public static CommandBinding GetCtrlShiftSpaceMethodInsightCommand()
        {
            return WpfCommands.CtrlShiftSpace;
        }

        /// <summary>The editor's WPF command bindings (WPF types kept here so the editor runs without WPF).</summary>
        static class WpfCommands
        {
            internal static readonly CommandBinding CtrlSpace = Create(() => UttCodeEditor.CtrlSpace());
            internal static readonly CommandBinding CtrlShiftSpace = Create(() => UttCodeEditor.CtrlShiftSpace());

            static CommandBinding Create(Func<bool> run)
            {
                return new CommandBinding(new EditorCommand(run), (s, e) => run());
            }
        }

        sealed class EditorCommand : ICommand
        {
            readonly Func<bool> _run;
            public EditorCommand(Func<bool> run) { _run = run; }
            public event EventHandler CanExecuteChanged;
            public bool CanExecute(object parameter) { return GetActiveTextEditor() != null; }
            public void Execute(object parameter) { _run(); }
        }
    }

    /// <summary>
    /// Tooltips from the file's parser: its expression finder finds the expression at the mouse, its resolver
    /// resolves it, and the handler of the resolve result's type gives the text.
    /// </summary>
    public abstract class UttToolTipProvider : ITextAreaToolTipProvider
    {
        protected abstract ResolveResultHandlersFactory CreateResultHandlersFactory();

        /// <summary>The text the expression finder searches.</summary>
        protected virtual string GetTextContent(ToolTipRequestEventArgs e, IExpressionFinder expressionFinder)
        {
            return e.Editor.Document.Text;
        }

        public void HandleToolTipRequest(ToolTipRequestEventArgs e)
        {
            if (!e.InDocument || e.Editor == null) return;
            ITextEditor editor = e.Editor;
            IParser parser = ParserService.CreateParser(editor.FileName);
            if (parser == null) return;
            IExpressionFinder expressionFinder = parser.CreateExpressionFinder(editor.FileName);
            int offset = editor.Document.PositionToOffset(e.LogicalPosition.Line, e.LogicalPosition.Column);
            ExpressionResult expression = expressionFinder.FindExpression(GetTextContent(e, expressionFinder), offset);
            if (string.IsNullOrEmpty(expression.Expression)) return;
            ResolveResult result = parser.CreateResolver().Resolve(expression, ParserService.GetParseInformation(editor.FileName), editor.Document.Text);
            IResolveResultHandler handler = CreateResultHandlersFactory().GetHandler(result);
            string text = handler == null ? null : handler.GetText(result);
            if (!string.IsNullOrEmpty(text)) e.SetToolTip(text);
        }
    }
}
