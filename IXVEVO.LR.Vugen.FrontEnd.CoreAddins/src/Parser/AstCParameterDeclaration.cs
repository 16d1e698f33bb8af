/*
 * Holds one parameter's specifiers and either a named or an abstract declarator, and prints the
 * parameter as the specifiers, a space, then the declarator.
 */
using System.Linq;
using System.Text;

namespace IXVEVO.LR.Vugen.FrontEnd.CoreAddins.VuGenCBinding.Parser {
	internal class AstCParameterDeclaration : AstAbstractCNode, IAstDeclaration {
		public AstCDeclarationSpecifiers DeclarationSpecifiers {
			get;
			set;
		}
		public AstCDeclarator Declarator {
			get;
			set;
		}
		public AstCAbstractDeclarator AbstractDeclarator {
			get;
			set;
		}

		public override string ToString() {
			StringBuilder sb = new StringBuilder();

			// AbstractDeclarator is never printed, and with no Declarator the text ends in the
			// space, e.g. "int ".
			sb.Append(DeclarationSpecifiers.ToString()).Append(" ").Append((Declarator == null) ? "" : Declarator.ToString());

			return sb.ToString();
		}
	}
}
