namespace IXVEVO.LR.Vugen.FrontEnd.CoreAddins.VuGenCBinding.Parser {
	/// <summary>
	/// One Visit per node type that dispatches to the visitor from its Accept; every other node only
	/// walks its children.
	/// </summary>
	internal interface IAstCVisitor {
		object Visit(AstCDeclaration declaration, object data);
		object Visit(AstCDeclarator declarator, object data);
		object Visit(AstCAssignmentExpression assigmentExpression, object data);
		object Visit(AstCFunctionCall functionCall, object data);
		object Visit(AstCFunctionDeclarator functionDeclarator, object data);
		object Visit(AstCArrayDeclarator declarator, object data);
		object Visit(AstCTypeDeclarator declarator, object data);
		object Visit(AstCFunctionDefinition functionDefinition, object data);
	}

	/// <summary>
	/// A declaration with its specifiers: a variable or function declaration, or a parameter.
	/// </summary>
	internal interface IAstDeclaration {
		AstCDeclarationSpecifiers DeclarationSpecifiers { get; }
	}
}
