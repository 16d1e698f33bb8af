using System.Collections.Generic;

namespace IXVEVO.LR.Vugen.FrontEnd.CoreAddins.VuGenCBinding.Parser {
	/// <summary>
	/// The parameters of a function declarator; empty for "()" and "(void)".
	/// </summary>
	internal class AstCParameterList : AstAbstractCNode {
		public AstCParameterList() {
			ParamsDecl = new List<AstCParameterDeclaration>();
		}

		public List<AstCParameterDeclaration> ParamsDecl { get; private set; }

		public override void AddChild(IAstCNode childNode) {
			ParamsDecl.Add((AstCParameterDeclaration)childNode);
			base.AddChild(childNode);
		}
	}
}
