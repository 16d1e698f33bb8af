namespace IXVEVO.LR.Vugen.FrontEnd.CoreAddins.VuGenCBinding.Parser {
	/// <summary>
	/// The part of a declarator after its pointer: a name, or an array or function declarator built on
	/// one. Name is the declared name in every case.
	/// </summary>
	internal class AstCDirectDeclarator : AstAbstractCNode {
		public AstCDirectDeclarator(string name) {
			Name = name;
		}

		public AstCDirectDeclarator(string name, AnsiCLocation location)
			: base(location) {
			Name = name;
		}

		public string Name { get; private set; }

		public override string ToString() {
			return Name;
		}
	}
}
