// Delivers the editor actions given on the example's command line to the active editor, in order, and prints
// what the editor shows after each: the completion window, the insight window, the tooltip.
// --switch=FILE makes the view of an open file of the script the active one, as clicking its tab does, and
// prints what the parser found in it and the error pad entries, as ScriptHost does.
//   --caret=LINE:COL      move the caret            --type=TEXT         type the characters one by one (\n, \t)
//   --select=LENGTH       select from the caret     --ctrl-space        press Ctrl+Space
//   --hover=LINE:COL      hover the mouse there     --ctrl-shift-space  press Ctrl+Shift+Space
using System;
using System.IO;
using System.Linq;
using ICSharpCode.SharpDevelop;
using ICSharpCode.SharpDevelop.Editor;
using ICSharpCode.SharpDevelop.Editor.CodeCompletion;
using ICSharpCode.SharpDevelop.Gui;
using IXVEVO.Utt.CodeEditorUtils;

static class EditorActions
{
    const int Shown = 12;

    public static void Run(string[] args)
    {
        foreach (string arg in args)
        {
            ITextEditor editor = UttCodeEditor.GetActiveTextEditor();
            if (editor == null) return;
            int eq = arg.IndexOf('=');
            string name = eq < 0 ? arg : arg.Substring(0, eq), value = eq < 0 ? "" : arg.Substring(eq + 1);
            switch (name)
            {
                case "--caret":
                    editor.Caret.Offset = Offset(editor, value);
                    break;
                case "--select":
                    editor.Select(editor.Caret.Offset, int.Parse(value));
                    break;
                case "--type":
                    foreach (char ch in value.Replace("\\n", "\n").Replace("\\t", "\t")) UttCodeEditor.TypeChar(editor, ch);
                    break;
                case "--ctrl-space":
                    if (!UttCodeEditor.PressShortcut(UttCodeEditor.CtrlSpaceShortcut)) Console.WriteLine("  (Ctrl+Space: nothing shown)");
                    break;
                case "--ctrl-shift-space":
                    if (!UttCodeEditor.PressShortcut(UttCodeEditor.CtrlShiftSpaceShortcut)) Console.WriteLine("  (Ctrl+Shift+Space: nothing shown)");
                    break;
                case "--hover":
                    object tip = UttCodeEditor.RequestToolTip(editor, Offset(editor, value));
                    Console.WriteLine("Hover at {0}: {1}", value, tip ?? "(no tooltip)");
                    continue;
                case "--switch":
                    IViewContent view = FileService.GetOpenedFile(Path.Combine(Path.GetDirectoryName(editor.FileName), value))?.CurrentView;
                    Console.WriteLine("Switch to " + value + (view == null ? ": not open" : ""));
                    if (view == null) continue;
                    WorkbenchSingleton.Workbench.ActiveViewContent = view;
                    ScriptHost.Print(view.PrimaryFileName);
                    ScriptHost.PrintErrorPad();
                    continue;
                default:
                    continue;
            }
            Console.WriteLine("{0} -> caret {1}:{2}, line: {3}", arg, editor.Caret.Line, editor.Caret.Column, CurrentLine(editor));
            Print(editor);
            // The host re-parses an edited file in the background; here it happens after the typing is shown.
            if (name == "--type") ParserService.ParseFile(editor.FileName);
        }
    }

    static int Offset(ITextEditor editor, string lineColumn)
    {
        string[] parts = lineColumn.Split(':');
        return editor.Document.PositionToOffset(int.Parse(parts[0]), int.Parse(parts[1]));
    }

    static string CurrentLine(ITextEditor editor)
    {
        string text = editor.Document.Text;
        int start = text.LastIndexOf('\n', Math.Max(0, editor.Caret.Offset - 1)) + 1;
        if (editor.Caret.Offset == 0) start = 0;
        int end = text.IndexOf('\n', editor.Caret.Offset);
        string line = text.Substring(start, (end < 0 ? text.Length : end) - start);
        return line.Insert(editor.Caret.Offset - start, "|").Trim();
    }

    /// <summary>The open windows; completion items are those starting with the word before the caret, as the window filters them.</summary>
    static void Print(ITextEditor editor)
    {
        ICompletionListWindow completion = editor.ActiveCompletionWindow;
        if (completion != null)
        {
            string word = new string(editor.Document.GetText(0, editor.Caret.Offset).Reverse()
                .TakeWhile(ch => char.IsLetterOrDigit(ch) || ch == '_').Reverse().ToArray());
            var items = completion.List.Items.ToList();
            var matching = items.Where(i => i.Text.StartsWith(word, StringComparison.OrdinalIgnoreCase)).ToList();
            Console.WriteLine("  Completion window: {0} items, {1} starting with \"{2}\":", items.Count, matching.Count, word);
            foreach (ICompletionItem item in matching.Take(Shown))
                Console.WriteLine("    {0}{1}", item.Text, item.Description == null ? "" : "  (" + item.Description + ")");
            if (matching.Count > Shown) Console.WriteLine("    ...");
        }
        IInsightWindow insight = editor.ActiveInsightWindow;
        if (insight != null)
            Console.WriteLine("  Insight window: {0}", insight.SelectedItem == null ? "" : ((IInsightItem)insight.SelectedItem).Header);
    }
}
