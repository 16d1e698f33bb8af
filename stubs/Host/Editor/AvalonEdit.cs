// Stand-in for the AvalonEdit text editor under the script editor: a text document (offsets, lines, columns,
// change events), a text area with caret and selection, the adapter that gives it the SharpDevelop
// ITextEditor face, and the completion and insight windows it shows (kept as objects, not drawn).
using System;
using System.Collections.Generic;
using System.Linq;
using ICSharpCode.AvalonEdit.CodeCompletion;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;
using ICSharpCode.NRefactory;
using ICSharpCode.SharpDevelop.Editor;
using ICSharpCode.SharpDevelop.Editor.CodeCompletion;

namespace ICSharpCode.AvalonEdit.Document
{
    /// <summary>The text of an editor; lines and columns count from 1.</summary>
    public class TextDocument : IDocument
    {
        string _text;

        public TextDocument(string text)
        {
            // Turning CRLF into LF here makes offsets differ from AvalonEdit's for such text,
            // since AvalonEdit keeps line endings as given; a null text also gives an empty
            // document, where AvalonEdit throws ArgumentNullException.
            _text = (text ?? string.Empty).Replace("\r\n", "\n");
        }

        public event EventHandler<TextChangeEventArgs> Changed;
        public event EventHandler TextChanged;

        public string Text
        {
            get { return _text; }
            // Setting null gives an empty text in this stub, where AvalonEdit throws
            // ArgumentNullException; text set or inserted later keeps its CRLF, unlike text passed
            // to the constructor.
            set { Replace(0, _text.Length, value ?? string.Empty); }
        }

        public int TextLength { get { return _text.Length; } }
        public char GetCharAt(int offset) { return _text[offset]; }
        public string GetText(int offset, int length) { return _text.Substring(offset, length); }
        public void Insert(int offset, string text) { Replace(offset, 0, text); }
        public void Remove(int offset, int length) { Replace(offset, length, string.Empty); }

        public void Replace(int offset, int length, string text)
        {
            if (offset < 0 || length < 0 || offset + length > _text.Length) throw new ArgumentOutOfRangeException("offset");
            string removed = _text.Substring(offset, length);
            _text = _text.Substring(0, offset) + text + _text.Substring(offset + length);
            // Only Changed and TextChanged are raised, both right after the edit; AvalonEdit also
            // raises Changing before the text changes.
            if (Changed != null) Changed(this, new TextChangeEventArgs(offset, removed, text));
            if (TextChanged != null) TextChanged(this, EventArgs.Empty);
        }

        public Location OffsetToPosition(int offset)
        {
            if (offset < 0 || offset > _text.Length) throw new ArgumentOutOfRangeException("offset");
            int line = 1, lineStart = 0;
            for (int i = 0; i < offset; i++)
                if (_text[i] == '\n') { line++; lineStart = i + 1; }
            return new Location(offset - lineStart + 1, line);
        }

        public int PositionToOffset(int line, int column)
        {
            int offset = 0;
            for (int l = 1; l < line; l++)
            {
                int next = _text.IndexOf('\n', offset);
                if (next < 0) throw new ArgumentOutOfRangeException("line");
                offset = next + 1;
            }
            return offset + column - 1;
        }
    }
}

namespace ICSharpCode.AvalonEdit.Editing
{
    /// <summary>The caret of a text area; text inserted at the caret's own offset goes in front of it.</summary>
    public class Caret : ITextEditorCaret
    {
        readonly TextDocument _document;
        int _offset;

        public Caret(TextDocument document)
        {
            _document = document;
            _document.Changed += (s, e) =>
            {
                int offset = _offset;
                if (offset >= e.Offset)
                    offset = Math.Max(e.Offset, offset - e.RemovedText.Length) + e.InsertedText.Length;
                Offset = offset;
            };
        }

        public event EventHandler PositionChanged;

        public int Offset
        {
            get { return _offset; }
            set
            {
                value = Math.Max(0, Math.Min(value, _document.TextLength));
                if (value == _offset) return;
                _offset = value;
                if (PositionChanged != null) PositionChanged(this, EventArgs.Empty);
            }
        }

        public Location Position { get { return _document.OffsetToPosition(_offset); } }
        public int Line { get { return Position.Line; } }
        public int Column { get { return Position.Column; } }
    }

    public class TextArea
    {
        public TextArea(TextDocument document)
        {
            Document = document;
            Caret = new Caret(document);
        }

        public TextDocument Document { get; private set; }
        public Caret Caret { get; private set; }
        public int SelectionStart { get; set; }
        public int SelectionLength { get; set; }
    }
}

namespace ICSharpCode.AvalonEdit.CodeCompletion
{
    /// <summary>What the completion and insight windows share: the text range they belong to and closing.</summary>
    public abstract class CompletionWindowBase
    {
        public int StartOffset { get; set; }
        public int EndOffset { get; set; }
        public bool IsClosed { get; private set; }
        public event EventHandler Closed;

        public virtual void Close()
        {
            if (IsClosed) return;
            IsClosed = true;
            if (Closed != null) Closed(this, EventArgs.Empty);
        }
    }
}

namespace ICSharpCode.SharpDevelop.Editor.AvalonEdit
{
    public class SharpDevelopCompletionWindow : CompletionWindowBase, ICompletionListWindow
    {
        public SharpDevelopCompletionWindow(ICompletionItemList list) { List = list; }
        public ICompletionItemList List { get; private set; }
    }

    /// <summary>Passes the editor's caret and document changes on to its handlers while it is open.</summary>
    public class SharpDevelopInsightWindow : CompletionWindowBase, IInsightWindow
    {
        readonly TextArea _textArea;

        public SharpDevelopInsightWindow(TextArea textArea, IEnumerable<IInsightItem> items)
        {
            _textArea = textArea;
            Items = items.ToList();
            _textArea.Caret.PositionChanged += OnCaretPositionChanged;
            _textArea.Document.Changed += OnDocumentChanged;
        }

        public IList<IInsightItem> Items { get; private set; }
        public event EventHandler<TextChangeEventArgs> DocumentChanged;
        public event EventHandler CaretPositionChanged;

        public IInsightItem SelectedItem { get; set; }

        /// <summary>The handlers hear of the move first; a caret before StartOffset then closes the window.</summary>
        void OnCaretPositionChanged(object sender, EventArgs e)
        {
            if (CaretPositionChanged != null) CaretPositionChanged(this, e);
            if (!IsClosed && _textArea.Caret.Offset < StartOffset) Close();
        }

        void OnDocumentChanged(object sender, TextChangeEventArgs e)
        {
            if (DocumentChanged != null) DocumentChanged(this, e);
        }

        public override void Close()
        {
            _textArea.Caret.PositionChanged -= OnCaretPositionChanged;
            _textArea.Document.Changed -= OnDocumentChanged;
            base.Close();
        }
    }

    /// <summary>The SharpDevelop text editor over a text area of a file.</summary>
    public class AvalonEditTextEditorAdapter : ITextEditor
    {
        public AvalonEditTextEditorAdapter(TextArea textArea, string fileName)
        {
            TextArea = textArea;
            FileName = fileName;
        }

        public TextArea TextArea { get; private set; }
        public string FileName { get; private set; }
        public IDocument Document { get { return TextArea.Document; } }
        public ITextEditorCaret Caret { get { return TextArea.Caret; } }
        public int SelectionStart { get { return TextArea.SelectionStart; } }
        public int SelectionLength { get { return TextArea.SelectionLength; } }
        public ICompletionListWindow ActiveCompletionWindow { get; private set; }
        public IInsightWindow ActiveInsightWindow { get; private set; }

        public void Select(int selectionStart, int selectionLength)
        {
            TextArea.SelectionStart = selectionStart;
            TextArea.SelectionLength = selectionLength;
        }

        public ICompletionListWindow ShowCompletionWindow(ICompletionItemList data)
        {
            if (ActiveCompletionWindow != null) ActiveCompletionWindow.Close();
            var window = new SharpDevelopCompletionWindow(data)
            {
                StartOffset = Caret.Offset - data.PreselectionLength,
                EndOffset = Caret.Offset
            };
            // The window completes the word from StartOffset: it closes when the caret leaves that word.
            EventHandler caretMoved = (s, e) =>
            {
                int caret = Caret.Offset;
                if (caret < window.StartOffset || caret > Document.TextLength
                    || Document.GetText(window.StartOffset, caret - window.StartOffset).Any(ch => !char.IsLetterOrDigit(ch) && ch != '_'))
                    window.Close();
            };
            TextArea.Caret.PositionChanged += caretMoved;
            window.Closed += (s, e) =>
            {
                TextArea.Caret.PositionChanged -= caretMoved;
                if (ActiveCompletionWindow == s) ActiveCompletionWindow = null;
            };
            return ActiveCompletionWindow = window;
        }

        public IInsightWindow ShowInsightWindow(IEnumerable<IInsightItem> items)
        {
            if (items == null || !items.Any()) return null;
            if (ActiveInsightWindow != null) ActiveInsightWindow.Close();
            var window = new SharpDevelopInsightWindow(TextArea, items) { StartOffset = Caret.Offset, EndOffset = Caret.Offset };
            window.Closed += (s, e) => { if (ActiveInsightWindow == s) ActiveInsightWindow = null; };
            return ActiveInsightWindow = window;
        }
    }
}
