/*
 * An empty class with no base class and no members.
 */
namespace IXVEVO.LR.Vugen.FrontEnd.CoreAddins.VuGenCBinding.Parser {
	internal class AstCTypeName {
		public AstCTypeName() {
		}
	}
}
