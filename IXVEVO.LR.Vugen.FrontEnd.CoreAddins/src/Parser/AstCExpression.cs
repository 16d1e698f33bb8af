using System.Collections.Generic;

namespace IXVEVO.LR.Vugen.FrontEnd.CoreAddins.VuGenCBinding.Parser {
	/// <summary>
	/// An expression; its operands are its children, and its Location gives its source text.
	/// </summary>
	internal class AstCExpression : AstAbstractCNode {
		public AstCExpression(AnsiCLocation location)
			: base(location) {
		}

		public AstCExpression(AnsiCLocation location, params IAstCNode[] children)
			: base(location) {
			foreach (IAstCNode child in children) {
				if (child != null)
					AddChild(child);
			}
		}
	}

	/// <summary>
	/// A constant: int, long (too big for int), double or char.
	/// </summary>
	internal class AstCConstant<T> : AstCExpression {
		public AstCConstant(T val, AnsiCLocation location)
			: base(location) {
			Val = val;
		}

		public T Val { get; private set; }
	}

	internal class AstCIdentifier : AstCExpression {
		public AstCIdentifier(string name, AnsiCLocation location)
			: base(location) {
			Name = name;
		}

		public string Name { get; private set; }

		public override string ToString() {
			return Name;
		}
	}

	/// <summary>
	/// An ordered list of nodes (arguments, initializers, parameters, declarators...) held as
	/// children.
	/// </summary>
	internal class AstCNodeList : AstAbstractCNode {
		public AstCNodeList(IAstCNode first) {
			if (first != null)
				AddChild(first);
		}
	}
}
