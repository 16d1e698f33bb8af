using System;
using IXVEVO.LR.Vugen.Common;
using IXVEVO.LR.VuGen.Dom.VuGenC;
using IXVEVO.Utt.CodeEditorUtils;
using IXVEVO.Utt.Parser;
using ICSharpCode.NRefactory;
using ICSharpCode.NRefactory.Ast;
using ICSharpCode.SharpDevelop;
using ICSharpCode.SharpDevelop.Dom;
using ICSharpCode.SharpDevelop.Editor;

namespace IXVEVO.LR.Vugen.FrontEnd.CoreAddins.VuGenCBinding
{
    /// <summary>
    /// Expression finder for C scripts: the expression is only the single word at the caret, and
    /// nothing is found inside a string literal or a comment.
    /// </summary>
    internal class VuGenCExpressionFinder : UttBaseExpressionFinder
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="VuGenCExpressionFinder"/> class.
        /// </summary>
        /// <param name="parseInformation">The parse information.</param>
        public VuGenCExpressionFinder(ParseInformation parseInformation)
            : base(parseInformation)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VuGenCExpressionFinder"/> class.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        public VuGenCExpressionFinder(String fileName)
            : base(fileName)
        {
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Finds the expression.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="offset">The offset.</param>
        /// <returns></returns>
        public override ExpressionResult FindExpression(String text, Int32 offset)
        {
            // Both lookups share one path, so completion and tooltips see the same word.
            return FindFullExpression(text, offset);
        }

        /// <summary>
        /// Finds the full expression.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="offset">The offset.</param>
        /// <returns></returns>
        public override ExpressionResult FindFullExpression(String text, Int32 offset)
        {
            // The document comes from the active editor, not from the text argument; the text
            // parameter is not read here.
            ITextEditor editor = UttCodeEditor.GetActiveTextEditor();
            if (editor == null)
            {
                return ExpressionResult.Empty;
            }

            Location offsetLocation;
            try
            {
                // An offset past the end of the document throws here; it is logged and yields an
                // empty result instead of breaking completion.
                offsetLocation = editor.Document.OffsetToPosition(offset);
            }
            catch (ArgumentOutOfRangeException argumentOutOfRange)
            {
                Log.VuGen.Warn(argumentOutOfRange.Message);
                return new ExpressionResult();
            }

            // The caret inside a string literal or comment must not trigger completion, so any
            // enclosing special region ends the search.
            DomRegion specialRegion = GetSpecialRegionAroundOffset(editor, offsetLocation);
            if (!specialRegion.IsEmpty)
            {
                return ExpressionResult.Empty;
            }

            // Whitespace or an empty word means there is nothing to complete.
            string expression = DocumentUtilitites.GetWordAt(editor.Document, offset);
            if (String.IsNullOrWhiteSpace(expression))
            {
                return ExpressionResult.Empty;
            }

            // The region holds only the caret position, not the extent of the word.
            return new ExpressionResult(expression, new DomRegion(offsetLocation.Line, offsetLocation.Column), ExpressionContext.Global, null);
        }

        #endregion

        /// <summary>
        /// Finds the method identifier before opening brace.
        /// </summary>
        /// <param name="editor">The editor.</param>
        /// <param name="isOpenParenthesisTyped">if set to <c>true</c> [is open parenthesis typed].</param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentNullException">editor</exception>
        public static VuGenCExpressionResult FindMethodIdentifierBeforeOpeningBrace(ITextEditor editor, Boolean isOpenParenthesisTyped)
        {
            // Returns the identifier that names the call whose argument list holds the caret, or
            // Empty when none is found.
            if (editor == null)
            {
                throw new ArgumentNullException("editor");
            }

            // Standard case: if user types '(' after a method name, we can directly
            // extract the method identifier before it, and return it.
            // Right after '(' is typed, the caret sits just past it, so the identifier ends at
            // caret - 1.
            if (isOpenParenthesisTyped)
            {
                return CreateIdentifierExpressionResult(editor, editor.Caret.Offset - 1);
            }

            // If opening parenthesis typed is not true, we start iterating from the
            // caret, or from the beginning of the special block (string or comment)
            // that contains it.
            DomRegion specialRegion = GetSpecialRegionAroundCaret(editor);
            int startOffset = -1;
            if (specialRegion.IsEmpty)
            {
                startOffset = editor.Caret.Offset;
            }
            else
            {
                // Inside a string or comment, scanning starts from the region's start, so
                // parentheses within the literal or comment text are skipped.
                startOffset = editor.Document.PositionToOffset(specialRegion.BeginLine, specialRegion.BeginColumn + 1);
            }

            // Then we backtrack the text until we find an opening parenthesis, and
            // extract the current identifier before it. A parenthesis closed before the caret,
            // such as that of an earlier call or of "(a + b)", is skipped with its contents.
            Int32 closedParentheses = 0;
            for (Int32 currentOffset = startOffset - 1; currentOffset > 0; currentOffset--)
            {
                char currentCharacter = editor.Document.GetCharAt(currentOffset);
                if (currentCharacter == ')')
                {
                    closedParentheses++;
                }
                else if (currentCharacter == '(' && closedParentheses > 0)
                {
                    closedParentheses--;
                }
                else if (currentCharacter == '(')
                {
                    // Each open '(' is tried in turn going back; one not preceded by a valid
                    // identifier, such as "x = (a + ", is passed over and the scan continues.
                    VuGenCExpressionResult identifierExpressionResult = CreateIdentifierExpressionResult(editor, currentOffset - 1);

                    if (!identifierExpressionResult.IsEmpty)
                    {
                        // Return the found expression.
                        return identifierExpressionResult;
                    }
                }
            }

            // Finally, if no expression was found, we return the empty Expression result.
            return VuGenCExpressionResult.Empty;
        }

        /// <summary>
        /// Reads back from offset, which is the last character of the candidate, to the start of
        /// the word; the result spans startOffset..offset inclusive, e.g. "foo" at 10..12 has
        /// length 12 - 10 + 1 = 3.
        /// </summary>
        private static VuGenCExpressionResult CreateIdentifierExpressionResult(ITextEditor editor, Int32 offset)
        {
            IDocument document = editor.Document;
            // A -1 start is clamped to 0, for the read, the length and the stored start alike.
            Int32 startOffset = Math.Max(DocumentUtilitites.FindPrevWordStart(document, offset), 0);
            String expression = document.GetText(startOffset, offset - startOffset + 1);
            VuGenCExpressionResult identifierExpressionResult = new VuGenCExpressionResult(expression, startOffset, offset);

            // Text such as ") " or a number before '(' does not form an identifier and yields
            // Empty.
            if (!identifierExpressionResult.IsValidIdentifier)
            {
                return VuGenCExpressionResult.Empty;
            }

            return identifierExpressionResult;
        }

        /// <summary>
        /// Gets the special region around caret.
        /// </summary>
        /// <param name="editor">The editor.</param>
        /// <returns></returns>
        public static DomRegion GetSpecialRegionAroundCaret(ITextEditor editor)
        {
            // Uses the caret's line/column position, not its offset.
            return GetSpecialRegionAroundOffset(editor, editor.Caret.Position);
        }

        /// <summary>
        /// Gets the special region around offset.
        /// </summary>
        /// <param name="editor">The editor.</param>
        /// <param name="offsetLocation">The offset location.</param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentNullException">editor</exception>
        public static DomRegion GetSpecialRegionAroundOffset(ITextEditor editor, Location offsetLocation)
        {
            if (editor == null)
            {
                throw new ArgumentNullException("editor");
            }

            // An empty location, as well as missing or non-VuGenC parse results, all mean "not
            // inside a special region".
            if (offsetLocation.IsEmpty)
            {
                return DomRegion.Empty;
            }

            // Only already existing parse information is used, so no parse is forced while typing;
            // until a parse exists, strings and comments are not recognized.
            ParseInformation parseInfo = ParserService.GetExistingParseInformation(editor.FileName);
            if (parseInfo == null)
            {
                return DomRegion.Empty;
            }

            VuGenCompilationUnit vuGenCDefaultCompilationUnit = parseInfo.CompilationUnit as VuGenCompilationUnit;
            if (vuGenCDefaultCompilationUnit == null)
            {
                return DomRegion.Empty;
            }

            // Strings are checked before comments; the first match decides which region is
            // returned.
            ICString cString = vuGenCDefaultCompilationUnit.GetString(offsetLocation.Line, offsetLocation.Column);
            if (cString != null)
            {
                return cString.Region;
            }

            IComment comment = vuGenCDefaultCompilationUnit.GetComment(offsetLocation.Line, offsetLocation.Column);
            if (comment != null)
            {
                return comment.Region;
            }

            return DomRegion.Empty;
        }
    }
}
