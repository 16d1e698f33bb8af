/*
 * A node type with no members beyond its base and a parameterless constructor.
 */
namespace IXVEVO.LR.Vugen.FrontEnd.CoreAddins.VuGenCBinding.Parser {
	internal class AstCStatement : AstAbstractCNode {
		public AstCStatement() {
		}
	}
}
