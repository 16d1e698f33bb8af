using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace IXVEVO.LR.Vugen.FrontEnd.CoreAddins.VuGenCBinding.Parser
{
	internal class AstCStringLiteral : AstCExpression
	{
		private const char QuotesCharacter = '"';

		private List<string> _literal;
		private string _literalClone;

		public AstCStringLiteral(string literal, AnsiCLocation location) : base(location)
		{
			// First() and Last() throw on an empty string, so the literal must hold at least one
			// character. A lone "\"" is both first and last, which makes Substring(1, -1) throw.
			bool beginningQuote = literal.First().Equals(QuotesCharacter);
			bool endingQuote = literal.Last().Equals(QuotesCharacter);

			if (beginningQuote && endingQuote)
			{
				this._literalClone = literal.Substring(1, literal.Length - 2);
			}
			else if (beginningQuote)
			{
				// Only the opening quote is present, so one character is dropped from the front,
				// e.g. "\"ab" becomes "ab".
				this._literalClone = literal.Substring(1, literal.Length - 1);
			}
			else if (endingQuote)
			{
				this._literalClone = literal.Substring(0, literal.Length - 1);
			}
			else
			{
				this._literalClone = literal;
			}
		}

		public string Literal
		{
			get
			{
				if (this._literal != null)
				{
					// The joined value is rebuilt on every read once pieces exist, so appends made
					// after an earlier read still show up.
					this.UpdateLiteralClone();
				}
				return this._literalClone;
			}
		}

		private void UpdateLiteralClone()
		{
			int requiredSize = 0;
			for (int i = 0; i < this._literal.Count; i++)
			{
				requiredSize += this._literal[i].Length;
			}

			StringBuilder builder = new StringBuilder(requiredSize);
			for (int i = 0; i < this._literal.Count; i++)
			{
				builder.Append(this._literal[i]);
			}

			this._literalClone = builder.ToString();
		}

		public void Append(AstCStringLiteral that)
		{
			if (this._literal == null)
			{
				this._literal = new List<string>();
				this._literal.Add(this._literalClone);
			}
			// Literal joins any pieces that literal has absorbed itself.
			this._literal.Add(that.Literal);
			// The absorbed literal is emptied, so reading its Literal afterwards gives an empty
			// string.
			that._literalClone = string.Empty;
			that._literal = null;

			// The span runs from this literal's start to the appended literal's end, covering any
			// gap between the pieces.
			this.Location = new AnsiCLocation(
				this.Location.StartLine, this.Location.StartColumn,
				that.Location.EndLine, that.Location.EndColumn,
				this.Location.StartOffset, that.Location.EndOffset,
				that.Location.WorkingBuffer);
		}
	}
}
