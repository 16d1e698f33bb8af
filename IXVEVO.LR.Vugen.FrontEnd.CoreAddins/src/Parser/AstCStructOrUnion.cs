/*
 * An empty node type that adds nothing to its AST base but a constructor.
 */
namespace IXVEVO.LR.Vugen.FrontEnd.CoreAddins.VuGenCBinding.Parser {
	internal class AstCStructOrUnion : AstAbstractCNode {
		public AstCStructOrUnion() {
		}
	}
}
