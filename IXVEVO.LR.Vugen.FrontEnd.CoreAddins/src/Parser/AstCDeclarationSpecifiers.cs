using System.Collections.Generic;
using System.Linq;

namespace IXVEVO.LR.Vugen.FrontEnd.CoreAddins.VuGenCBinding.Parser {
	/// <summary>
	/// The storage classes, type specifiers and type qualifiers of a declaration, all of them children in
	/// source order; the storage classes and type specifiers are also kept in their own lists.
	/// </summary>
	internal class AstCDeclarationSpecifiers : AstAbstractCNode {
		public AstCDeclarationSpecifiers() {
			StorageClassSpecifiers = new List<AstCStorageClassSpecifier>();
			TypeSpecifiers = new List<AstCTypeSpecifier>();
		}

		public IList<AstCStorageClassSpecifier> StorageClassSpecifiers { get; private set; }

		public IList<AstCTypeSpecifier> TypeSpecifiers { get; private set; }

		public bool IsTypedef {
			get { return StorageClassSpecifiers.Any(s => s.StorageClass == AstCStorageClassSpecifier.CStorageClass.Typedef); }
		}

		public override void AddChild(IAstCNode childNode) {
			if (childNode is AstCStorageClassSpecifier)
				StorageClassSpecifiers.Add((AstCStorageClassSpecifier)childNode);
			else if (childNode is AstCTypeSpecifier)
				TypeSpecifiers.Add((AstCTypeSpecifier)childNode);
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
