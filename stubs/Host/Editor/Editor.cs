// Stand-in for the SharpDevelop editor interfaces (text editor, document, caret, tooltip request) and the
// word helpers of DocumentUtilitites, as the C script add-in calls them.
using System;
using System.Collections.Generic;
using ICSharpCode.NRefactory;
using ICSharpCode.SharpDevelop.Editor.CodeCompletion;

namespace ICSharpCode.SharpDevelop.Editor
{
    public interface ITextEditor
    {
        string FileName { get; }
        IDocument Document { get; }
        ITextEditorCaret Caret { get; }
        int SelectionStart { get; }
        int SelectionLength { get; }
        void Select(int selectionStart, int selectionLength);
        ICompletionListWindow ShowCompletionWindow(ICompletionItemList data);
        IInsightWindow ShowInsightWindow(IEnumerable<IInsightItem> items);
        ICompletionListWindow ActiveCompletionWindow { get; }
        IInsightWindow ActiveInsightWindow { get; }
    }

    public interface ITextEditorCaret
    {
        int Offset { get; set; }
        int Line { get; }
        int Column { get; }
        Location Position { get; }
    }

    public interface IDocument
    {
        string Text { get; }
        int TextLength { get; }
        char GetCharAt(int offset);
        string GetText(int offset, int length);
        void Insert(int offset, string text);
        void Remove(int offset, int length);
        Location OffsetToPosition(int offset);
        int PositionToOffset(int line, int column);
    }

    public interface ITextEditorProvider
    {
        ITextEditor TextEditor { get; }
    }

    public class TextChangeEventArgs : EventArgs
    {
        public TextChangeEventArgs(int offset, string removedText, string insertedText)
        {
            Offset = offset;
            RemovedText = removedText ?? string.Empty;
            InsertedText = insertedText ?? string.Empty;
        }

        public int Offset { get; private set; }
        public string RemovedText { get; private set; }
        public string InsertedText { get; private set; }
    }

    /// <summary>A request for a tooltip at a position of an editor; a provider answers with SetToolTip.</summary>
    public class ToolTipRequestEventArgs : EventArgs
    {
        public ToolTipRequestEventArgs(ITextEditor editor)
        {
            Editor = editor;
        }

        public ITextEditor Editor { get; private set; }
        public bool InDocument { get; set; }
        public Location LogicalPosition { get; set; }
        public object ContentToShow { get; private set; }
        public bool Handled { get; set; }

        public void SetToolTip(object content)
        {
            Handled = true;
            ContentToShow = content;
        }
    }

    public interface ITextAreaToolTipProvider
    {
        void HandleToolTipRequest(ToolTipRequestEventArgs e);
    }

    /// <summary>Word helpers over a document: a word is a run of letters, digits and '_'.</summary>
    public static class DocumentUtilitites
    {
        static bool IsWordPart(char ch)
        {
            return char.IsLetterOrDigit(ch) || ch == '_';
        }

        /// <summary>
        /// Start of the word before offset (inclusive), whitespace skipped: the start of a run of word characters,
        /// or the offset of a single other character; 0 when only whitespace comes before.
        /// </summary>
        public static int FindPrevWordStart(IDocument document, int offset)
        {
            int pos = Math.Min(offset, document.TextLength - 1);
            while (pos >= 0 && char.IsWhiteSpace(document.GetCharAt(pos))) pos--;
            if (pos < 0) return 0;
            if (!IsWordPart(document.GetCharAt(pos))) return pos;
            while (pos > 0 && IsWordPart(document.GetCharAt(pos - 1))) pos--;
            return pos;
        }

        /// <summary>The whole word that contains the character at offset, or the one just before it.</summary>
        public static string GetWordAt(this IDocument document, int offset)
        {
            if (offset < 0 || offset > document.TextLength) return string.Empty;
            int start = offset;
            while (start > 0 && IsWordPart(document.GetCharAt(start - 1))) start--;
            int end = offset;
            while (end < document.TextLength && IsWordPart(document.GetCharAt(end))) end++;
            return document.GetText(start, end - start);
        }

        /// <summary>The text from the start of the current word up to the caret; blank when the caret follows whitespace.</summary>
        public static string GetWordBeforeCaret(ITextEditor editor)
        {
            if (editor == null) throw new ArgumentNullException("editor");
            int endOffset = editor.Caret.Offset;
            if (endOffset <= 0) return string.Empty;
            int start = FindPrevWordStart(editor.Document, endOffset - 1);
            return editor.Document.GetText(start, endOffset - start);
        }
    }
}
