namespace IXVEVO.LR.Vugen.FrontEnd.CoreAddins.VuGenCBinding.Parser {
	/// <summary>
	/// A comment; CommentText and Location cover the text between the delimiters ("/*" and "*/", or
	/// "//" and the end of the line).
	/// </summary>
	internal class AstCComment : AstAbstractCNode {
		public AstCComment(bool isBlockComment, string commentText, AnsiCLocation location)
			: base(location) {
			IsBlockComment = isBlockComment;
			CommentText = commentText;
		}

		public bool IsBlockComment { get; private set; }

		public string CommentText { get; private set; }
	}
}
