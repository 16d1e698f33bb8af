using System;
using System.Text;

namespace IXVEVO.LR.Vugen.FrontEnd.CoreAddins.VuGenCBinding
{
    /// <summary>
    /// The VuGenCExpressionResult represents the result emitted by a VuGenCExpressionFinder.
    /// It holds an expression string, that represents the text with leading an trailing blanks removed.
    /// It can be an empty string if no text is found.
    /// It also holds the location of the start offset and end offset of the specified expression in the editor.
    /// </summary>
    internal struct VuGenCExpressionResult
    {
        /// <summary>
        /// Cached trimmed form, used for identifier checks and method lookups.
        /// </summary>
        private readonly string _trimmedExpression;
        /// <summary>
        /// Raw text as read from the document; this form is what equality and hashing compare.
        /// </summary>
        private readonly string _expression;
        private readonly int _endOffset;
        private readonly int _startOffset;

        public VuGenCExpressionResult(string expression, int startOffset, int endOffset)
        {
            _expression = expression;
            // Null or whitespace-only input becomes string.Empty, so TrimmedExpression is never
            // null.
            _trimmedExpression = string.IsNullOrWhiteSpace(_expression) ? string.Empty : _expression.Trim();
            _startOffset = startOffset;
            _endOffset = endOffset;
        }

        /// <summary>
        /// Empty is the text "" at offsets -1..-1; any other result with those same values also
        /// counts as empty.
        /// </summary>
        private static readonly VuGenCExpressionResult _empty = new VuGenCExpressionResult(string.Empty, -1, -1);
        /// <summary>
        /// The empty expression, which represents a null expression.
        /// </summary>
        public static VuGenCExpressionResult Empty
        {
            get { return _empty; }
        }

        /// <summary>
        /// Expression, without leading and trailing spaces.
        /// </summary>
        public String TrimmedExpression
        {
            get { return _trimmedExpression; }
        }

        /// <summary>
        /// Slightly modified expression that was passed in to the expression finder.
        /// </summary>
        public String Expression
        {
            get { return _expression; }
        }

        /// <summary>
        /// Offset in the text buffer where the expression ends.
        /// </summary>
        public int EndOffset
        {
            get { return _endOffset; }
        }

        /// <summary>
        /// Offset in the text buffer where the expression starts.
        /// </summary>
        public int StartOffset
        {
            get { return _startOffset; }
        }

        /// <summary>
        /// Checks wether this expression is empty.
        /// </summary>
        public bool IsEmpty
        {
            // Emptiness is value equality with Empty, not a check of the text, so a blank
            // expression with real offsets is not empty.
            get { return Equals(Empty); }
        }

        /// <summary>
        /// Checks wether this object is equal to another object.
        /// </summary>
        /// <param name="obj">Object to compare with.</param>
        /// <returns>True if the object is considered equal to this one, false otherwise.</returns>
        /// <remarks>
        /// Two VuGenC expression results are considered different when:
        /// 1) The expression do not hold the same string.
        /// 2) The expression do not start or end at the same position.
        /// </remarks>
        public override bool Equals(Object obj)
        {
            if (obj == null)
            {
                return false;
            }

            return obj is VuGenCExpressionResult && Equals((VuGenCExpressionResult)obj);
        }

        /// <summary>
        /// Checks wether this object is equal to another VugenExpressionResult.
        /// </summary>
        /// <param name="obj">Expression result to compare with.</param>
        /// <returns>True if the expression is considered being the same expression, false otherwise.</returns>
        public Boolean Equals(VuGenCExpressionResult obj)
        {
            // Compares the raw (untrimmed) text and both offsets; "a" and " a" at the same offsets
            // are different results.
            return _expression == obj.Expression && _startOffset == obj.StartOffset && _endOffset == obj.EndOffset;
        }

        /// <summary>
        /// Gets the hash code.
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // The hash is built from the same three fields Equals uses, so equal values hash
            // alike, e.g. "foo_10:12".
            return string.Format("{0}_{1}:{2}", _expression, _startOffset.ToString(), _endOffset.ToString()).GetHashCode();
        }

        /// <summary>
        /// Compares two abstract expression objects and returns if they are the same.
        /// </summary>
        /// <param name="left">Left value to compare</param>
        /// <param name="right">Right value to compare</param>
        /// <returns>False for non equal object types, true otherwise</returns>
        public static Boolean operator ==(VuGenCExpressionResult left, VuGenCExpressionResult right)
        {
            return left.Equals(right);
        }

        /// <summary>
        /// Compares two abstract expression objects and returns if they are different.
        /// </summary>
        /// <param name="left">Left value to compare</param>
        /// <param name="right">Right value to compare</param>
        /// <returns>True for non equal object types, false otherwise</returns>
        public static bool operator !=(VuGenCExpressionResult left, VuGenCExpressionResult right)
        {
            return !(left == right);
        }

        /// <summary>
        /// Checks if this expression is a valid identifier from the premise
        /// that the first character of the string is either a letter or an '_',
        /// and that all the other characters of the string are either an '_',
        /// a letter, or a digit.
        /// </summary>
        public bool IsValidIdentifier
        {
            get
            {
                // Rejects empty or blank text before indexing the first character.
                if (string.IsNullOrWhiteSpace(_trimmedExpression))
                {
                    return false;
                }

                // Follows the C rule: the first character is a letter or '_', so "2abc" fails.
                // char.IsLetter also accepts non-ASCII letters.
                if (!char.IsLetter(_trimmedExpression[0]) && _trimmedExpression[0] != '_')
                {
                    return false;
                }

                for (int i = 1; i < _trimmedExpression.Length; i++)
                {
                    // Any inner space, dot or arrow fails the check, so "a.b" or "p->x" is not an
                    // identifier.
                    if (!char.IsLetterOrDigit(_trimmedExpression[i]) && _trimmedExpression[i] != '_')
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// Represents this object in string format.
        /// </summary>
        /// <returns></returns>
        public override String ToString()
        {
            var builder = new StringBuilder("Trimmed expression: ");
            builder.Append(_trimmedExpression);
            return builder.ToString();
        }
    }
}
