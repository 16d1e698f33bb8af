/*
 * A node type carrying no data, only its base and an empty constructor.
 */
namespace IXVEVO.LR.Vugen.FrontEnd.CoreAddins.VuGenCBinding.Parser {
	internal class AstCTranslationUnit : AstAbstractCNode {
		public AstCTranslationUnit() {
		}
	}
}
