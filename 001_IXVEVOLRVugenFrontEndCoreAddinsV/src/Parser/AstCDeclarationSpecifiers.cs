using System.Collections.Generic;
using System.Linq;

namespace IXVEVO.LR.Vugen.FrontEnd.CoreAddins.VuGenCBinding.Parser {
	/// <summary>
	/// The storage classes, type specifiers and type qualifiers of a declaration, each kept in its own
	/// list and, in source order, as children.
	/// </summary>
	internal class AstCDeclarationSpecifiers : AstAbstractCNode {
		public AstCDeclarationSpecifiers() {
			StorageClassSpecifiers = new List<AstCStorageClassSpecifier>();
			TypeSpecifiers = new List<AstCTypeSpecifier>();
			TypeQualifiers = new List<AstCTypeQualifier>();
		}

		public IList<AstCStorageClassSpecifier> StorageClassSpecifiers { get; private set; }

		public IList<AstCTypeSpecifier> TypeSpecifiers { get; private set; }

		public IList<AstCTypeQualifier> TypeQualifiers { get; private set; }

		public bool IsTypedef {
			get { return StorageClassSpecifiers.Any(s => s.StorageClass == AstCStorageClassSpecifier.CStorageClass.Typedef); }
		}

		public override void AddChild(IAstCNode childNode) {
			if (childNode is AstCStorageClassSpecifier)
				StorageClassSpecifiers.Add((AstCStorageClassSpecifier)childNode);
			else if (childNode is AstCTypeSpecifier)
				TypeSpecifiers.Add((AstCTypeSpecifier)childNode);
			else if (childNode is AstCTypeQualifier)
				TypeQualifiers.Add((AstCTypeQualifier)childNode);
			base.AddChild(childNode);
		}

		/// <summary>
		/// The specifiers in source order, separated by spaces, for example "static const char".
		/// </summary>
		public override string ToString() {
			return string.Join(" ", Children.Select(c => c.ToString()));
		}
	}
}
