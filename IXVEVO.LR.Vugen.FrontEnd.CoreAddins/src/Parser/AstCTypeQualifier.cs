/*
 * Wraps one type qualifier in an AST node and prints its keyword; the three non-standard
 * qualifiers print in upper case.
 */
namespace IXVEVO.LR.Vugen.FrontEnd.CoreAddins.VuGenCBinding.Parser {
	internal class AstCTypeQualifier : AstAbstractCNode {
		private readonly CTypeQualifier _typeQualifier;

		public AstCTypeQualifier(CTypeQualifier typeQualifier) {
			_typeQualifier = typeQualifier;
		}

		public override string ToString() {
			switch (_typeQualifier) {
				case CTypeQualifier.Const:
					return "const";
				case CTypeQualifier.Restrict:
					return "restrict";
				case CTypeQualifier.Volatile:
					return "volatile";
				case CTypeQualifier.Far:
					return "FAR";
				case CTypeQualifier.Near:
					return "NEAR";
				case CTypeQualifier.Huge:
					return "HUGE";
				// Reached only by a value cast from outside the six enum members, since each
				// member has its own case.
				default:
					return "unknown type qualifer";
			}
		}

		public enum CTypeQualifier {
			Const,
			Restrict,
			Volatile,
			Far,
			Near,
			Huge
		}
	}
}
