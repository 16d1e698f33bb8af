/*
 * A direct declarator whose Accept hands itself and the data to the visitor and returns the
 * visitor's result.
 */
namespace IXVEVO.LR.Vugen.FrontEnd.CoreAddins.VuGenCBinding.Parser {
	internal class AstCTypeDeclarator : AstCDirectDeclarator {
		public AstCTypeDeclarator(string name)
			: base(name) {
		}

		public override object Accept(IAstCVisitor visitor, object data) {
			return visitor.Visit(this, data);
		}
	}
}
