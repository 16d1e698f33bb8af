namespace IXVEVO.LR.Vugen.FrontEnd.CoreAddins.VuGenCBinding.Parser {
	/// <summary>
	/// One declarator of a declaration with its initializer, if any; both are children, so calls in
	/// the initializer are visited.
	/// </summary>
	internal class AstCInitDeclarator : AstAbstractCNode {
		public AstCInitDeclarator(AstCDeclarator declarator, IAstCNode initializer, AnsiCLocation location)
			: base(location) {
			Declarator = declarator;
			AddChild(declarator);
			if (initializer != null)
				AddChild(initializer);
		}

		public AstCDeclarator Declarator { get; private set; }
	}
}
