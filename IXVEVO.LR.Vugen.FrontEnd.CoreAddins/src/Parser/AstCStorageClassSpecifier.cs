/*
 * Wraps one storage class value in an AST node and prints it as the matching C keyword.
 */
namespace IXVEVO.LR.Vugen.FrontEnd.CoreAddins.VuGenCBinding.Parser {
	internal class AstCStorageClassSpecifier : AstAbstractCNode {
		public CStorageClass StorageClass { get; private set; }

		public AstCStorageClassSpecifier(CStorageClass storageClass) {
			StorageClass = storageClass;
		}

		public override string ToString() {
			switch (StorageClass) {
				case CStorageClass.Typedef:
					return "typedef";
				case CStorageClass.Extern:
					return "extern";
				case CStorageClass.Static:
					return "static";
				case CStorageClass.Auto:
					return "auto";
				case CStorageClass.Register:
					return "register";
				// Reached only by a value cast from outside the five enum members, since each
				// member has its own case.
				default:
					return "unkonwn storage class specifier";
			}
		}

		public enum CStorageClass {
			Typedef,
			Extern,
			Static,
			Auto,
			Register
		}
	}
}
