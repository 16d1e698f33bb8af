/*
 * A node type with only its base and a parameterless constructor.
 */
namespace IXVEVO.LR.Vugen.FrontEnd.CoreAddins.VuGenCBinding.Parser {
	internal class AstCUnaryExpression : AstAbstractCNode {
		public AstCUnaryExpression() {
		}
	}
}
