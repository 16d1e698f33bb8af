/*
 * Holds a string literal's text with its surrounding double quotes removed, and lets following
 * literals be merged into it. Append collects each absorbed literal's text in a parts list and
 * empties the absorbed node. Literal joins the parts when it is read. The merged node's location
 * runs from its own start to the absorbed literal's end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace IXVEVO.LR.Vugen.FrontEnd.CoreAddins.VuGenCBinding.Parser
{
	internal class AstCStringLiteral : AstCExpression
	{
		private const char QuotesCharacter = '"';

		private List<string> _literalParts;
		private string _literalText;

		public AstCStringLiteral(string literal, AnsiCLocation location) : base(location)
		{
			bool beginningQuote = literal.First().Equals(QuotesCharacter);
			bool endingQuote = literal.Last().Equals(QuotesCharacter);

			// Only one quote is stripped from each end, so "ab" and "ab (with just a leading
			// quote) both yield ab.
			if (beginningQuote && endingQuote)
			{
				this._literalText = literal.Substring(1, literal.Length - 2);
			}
			else if (beginningQuote)
			{
				this._literalText = literal.Substring(1, literal.Length - 1);
			}
			else if (endingQuote)
			{
				this._literalText = literal.Substring(0, literal.Length - 1);
			}
			else
			{
				this._literalText = literal;
			}
		}

		public string Literal
		{
			get
			{
				// Once Append has run, every read rebuilds the text from the parts.
				if (this._literalParts != null)
				{
					this.UpdateLiteralText();
				}
				return this._literalText;
			}
		}

		private void UpdateLiteralText()
		{
			// The builder is sized to the total length first, so appending never has to grow it.
			int requiredSize = 0;
			for (int i = 0; i < this._literalParts.Count; i++)
			{
				requiredSize += this._literalParts[i].Length;
			}

			StringBuilder builder = new StringBuilder(requiredSize);
			for (int i = 0; i < this._literalParts.Count; i++)
			{
				builder.Append(this._literalParts[i]);
			}

			this._literalText = builder.ToString();
		}

		public void Append(AstCStringLiteral that)
		{
			if (this._literalParts == null)
			{
				this._literalParts = new List<string>();
				// The literal's own text becomes the first part, so appended text follows it in
				// order.
				this._literalParts.Add(this._literalText);
			}
			// Literal joins any pieces that literal has absorbed itself.
			this._literalParts.Add(that.Literal);
			// Emptying the absorbed literal leaves its text held only by this one.
			that._literalText = string.Empty;
			that._literalParts = null;

			this.Location = new AnsiCLocation(
				this.Location.StartLine, this.Location.StartColumn,
				that.Location.EndLine, that.Location.EndColumn,
				this.Location.StartOffset, that.Location.EndOffset,
				that.Location.WorkingBuffer);
		}
	}
}
