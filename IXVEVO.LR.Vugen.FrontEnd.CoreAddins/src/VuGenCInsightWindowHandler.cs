using System;
using ICSharpCode.SharpDevelop.Dom;
using ICSharpCode.SharpDevelop.Editor;
using ICSharpCode.SharpDevelop.Editor.CodeCompletion;

namespace IXVEVO.LR.Vugen.FrontEnd.CoreAddins.VuGenCBinding
{
    /// <summary>
    /// Represents the insight window for VuGenC.
    /// </summary>
    internal class VuGenCInsightWindowHandler : IVuGenCInsightWindowHandler, IInsightWindowHandler
    {
        #region Fields

        private ITextEditor _editor;
        private IInsightWindow _insightWindow;
        private MethodInsightItem _methodItem;
        /// <summary>
        /// The offset just after the method identifier, which is where its '(' sits; commas are
        /// counted from here on.
        /// </summary>
        private Int32 _methodIdentifierOpeningBraceOffset;

        #endregion

        #region Constructors

        /// <summary>
        /// Default constructor.
        /// </summary>
        public VuGenCInsightWindowHandler()
        {
        }

        #endregion

        #region IVuGenCInsightWindowHandler Members

        /// <summary>
        /// Highlights the parameter.
        /// </summary>
        /// <param name="window">The window.</param>
        public void HighlightParameter(IInsightWindow window)
        {
            if (window == null)
            {
                return;
            }

            Int32 index = GetParameterIndex();
            HighlightParameter(window, index);
        }

        public void HighlightParameter(IInsightWindow window, int index)
        {
            if (window == null || index < 0)
            {
                return;
            }

            // Assumes the selected item is a MethodInsightItem; any other item type throws here.
            MethodInsightItem item = (MethodInsightItem)window.SelectedItem;
            item.HighlightParameter = index;

            // The item is cleared and then reassigned, so the window redraws with the new
            // highlight even though it is the same object.
            window.SelectedItem = null;
            window.SelectedItem = item;
        }

        /// <summary>
        /// Initializes the opened insight window.
        /// </summary>
        /// <param name="editor">The editor.</param>
        /// <param name="insightWindow">The method insight window.</param>
        public void InitializeOpenedInsightWindow(ITextEditor editor, IInsightWindow insightWindow)
        {
            InitializeOpenedInsightWindow(editor, insightWindow, VuGenCExpressionResult.Empty);
        }

        /// <summary>
        /// Initializes the opened insight window.
        /// </summary>
        /// <param name="editor">The editor.</param>
        /// <param name="insightWindow">The method insight window.</param>
        /// <param name="identifierExpressionResult">The identifier expression result.</param>
        /// <exception cref="System.ArgumentNullException">
        /// editor
        /// or
        /// insightWindow
        /// </exception>
        public void InitializeOpenedInsightWindow(ITextEditor editor, IInsightWindow insightWindow, VuGenCExpressionResult identifierExpressionResult)
        {
            if (editor == null)
            {
                throw new ArgumentNullException("editor");
            }

            if (insightWindow == null)
            {
                throw new ArgumentNullException("insightWindow");
            }

            _editor = editor;
            _insightWindow = insightWindow;

            _insightWindow.SelectedItem = null;
            // The window needs at least one item; the first one is selected. An empty list throws
            // here.
            _insightWindow.SelectedItem = _insightWindow.Items[0];
            _methodItem = (MethodInsightItem)_insightWindow.SelectedItem;

            if (identifierExpressionResult.IsEmpty)
            {
                // With no identifier given, the caret is assumed to be just after a typed '('.
                identifierExpressionResult = VuGenCExpressionFinder.FindMethodIdentifierBeforeOpeningBrace(editor, true);
            }

            // EndOffset is the identifier's last character, so the '(' is one past it. With Empty
            // this is -1 + 1 = 0.
            _methodIdentifierOpeningBraceOffset = identifierExpressionResult.EndOffset + 1;
            _insightWindow.StartOffset = _methodIdentifierOpeningBraceOffset;
            // The window is left open up to the end of the document rather than up to a closing
            // ')'.
            _insightWindow.EndOffset = _editor.Document.TextLength - 1;

            _insightWindow.DocumentChanged += DocumentChanged;
            _insightWindow.CaretPositionChanged += CaretPositionChanged;
        }

        /// <summary>
        /// Handles the caret position changed event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        private void CaretPositionChanged(Object sender, EventArgs e)
        {
            // Moving the caret back to the '(' closes the window and detaches the handler; after
            // that _insightWindow is null.
            if (_editor.Caret.Offset == _methodIdentifierOpeningBraceOffset)
            {
                _insightWindow.CaretPositionChanged -= CaretPositionChanged;
                _insightWindow.Close();
                _insightWindow = null;
            }
            else
            {
                Int32 index = GetParameterIndex();
                HighlightParameter(_insightWindow, index);
            }
        }

        /// <summary>
        /// Gets the index of the parameter.
        /// </summary>
        /// <returns></returns>
        private Int32 GetParameterIndex()
        {
            char currentCharacter;
            int index = 0;
            IDocument document = _editor.Document;

            // Counts commas between the '(' and the caret; for "f(a, b|" there is one comma,
            // giving index 1. Commas inside nested calls or strings are counted too.
            for (Int32 offset = _editor.Caret.Offset - 1; offset >= _methodIdentifierOpeningBraceOffset; offset--)
            {
                // Guards against the caret offset going past the end after a deletion.
                if (offset < document.TextLength)
                {
                    currentCharacter = document.GetCharAt(offset);
                    if (currentCharacter == ',')
                    {
                        index++;
                    }
                }
            }

            return index;
        }

        /// <summary>
        /// Determines whether [is method identifier reached].
        /// </summary>
        /// <returns></returns>
        private bool IsMethodIdentifierReached()
        {
            int caretOffset = _editor.Caret.Offset;
            char currentCharacter = _editor.Document.GetCharAt(caretOffset - 1);
            Console.Write("IsMethodIdentifierReached() ");
            Console.WriteLine(currentCharacter);
            return IsMethodIdentifierReached(_editor.Document, caretOffset - 1);
        }

        /// <summary>
        /// Determines whether [is method identifier reached] [the specified document].
        /// </summary>
        /// <param name="document">The document.</param>
        /// <param name="offset">The offset.</param>
        /// <returns></returns>
        private bool IsMethodIdentifierReached(IDocument document, int offset)
        {
            string word = document.GetWordAt(offset - 1).Trim();
            Console.Write("IsMethodIdentifierReached(IDocument document, int offset, char ch) ");
            Console.Write("word at: ");
            Console.WriteLine(word);
            return _methodItem.Entity.Name.Equals(word);
        }

        /// <summary>
        /// Documents the changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="ICSharpCode.SharpDevelop.Editor.TextChangeEventArgs" /> instance containing the event data.</param>
        private void DocumentChanged(Object sender, TextChangeEventArgs e)
        {
        }

        #endregion

        #region IInsightWindowHandler Members

        /// <summary>
        /// Default overload of the IInsightWindowHandler interface.
        /// In our case, identifier insight is never refreshed.
        /// </summary>
        /// <param name="editor">The editor.</param>
        /// <param name="ch">The character that has been typed triggering the refreshment.</param>
        /// <param name="insightWindow">The insight window.</param>
        /// <returns></returns>
        public bool InsightRefreshOnComma(ITextEditor editor, char ch, out IInsightWindow insightWindow)
        {
            // Returning false means typing a comma never rebuilds the window; the highlight is
            // updated through the caret handler instead.
            insightWindow = _insightWindow;
            return false;
        }

        #endregion
    }
}
