using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using IXVEVO.LR.VuGen.Dom.VuGenC.C;

namespace IXVEVO.LR.Vugen.FrontEnd.CoreAddins.VuGenCBinding.Parser {
	/// <summary>
	/// The C parser: AnsiC.y (GPPG) and AnsiC.lex (GPLEX) are turned into the rest of this class and
	/// into AnsiCScanner at build. One instance parses one file after another; every ParserFile
	/// starts afresh.
	/// </summary>
	internal partial class AnsiCParser {
		private readonly HashSet<string> _typeNames = new HashSet<string>();
		private string _filePath;

		public AnsiCParser()
			: base(null) {
			Dependencies = new List<string>();
			Typedefs = new List<string>();
			Comments = new List<AstCComment>();
			Strings = new List<AstCStringLiteral>();
		}

		/// <summary>
		/// The translation unit of the last parse.
		/// </summary>
		public AstCTranslationUnit Ast { get; private set; }

		/// <summary>
		/// The first syntax error of the last parse, or null.
		/// </summary>
		public ParserError Error { get; private set; }

		/// <summary>
		/// The files named by #include, as full paths from the parsed file's folder.
		/// </summary>
		public List<string> Dependencies { get; private set; }

		/// <summary>
		/// The names defined by typedef in the parsed file.
		/// </summary>
		public List<string> Typedefs { get; private set; }

		public List<AstCComment> Comments { get; private set; }

		/// <summary>
		/// The string literals, adjacent ones joined into the first.
		/// </summary>
		public List<AstCStringLiteral> Strings { get; private set; }

		/// <summary>
		/// Parses the content of the file at path. Typedef names known before the parse are the
		/// predefined ones and those of the headers the file includes (HeadersManager).
		/// </summary>
		public bool ParserFile(string path, Stream content) {
			_filePath = path;
			Ast = null;
			Error = null;
			Dependencies.Clear();
			Typedefs.Clear();
			Comments.Clear();
			Strings.Clear();
			_typeNames.Clear();
			_typeNames.UnionWith(HeadersManager.Instance.PredefinedTypes);
			_typeNames.UnionWith(HeadersManager.Instance.GetIncludedTypes(path));

			AnsiCScanner scanner = new AnsiCScanner { Parser = this };
			scanner.SetSource(content, Encoding.Default.CodePage);
			Scanner = scanner;
			return Parse() && Error == null;
		}

		internal bool IsTypeName(string name) {
			return _typeNames.Contains(name);
		}

		/// <summary>
		/// Records an #include; the typedefs already known for that header become type names.
		/// </summary>
		internal void AddDependency(string includeName) {
			string folder = Path.GetDirectoryName(Path.GetFullPath(_filePath)) ?? string.Empty;
			string dependency = Path.GetFullPath(Path.Combine(folder, includeName.Replace('\\', Path.DirectorySeparatorChar)));
			if (!Dependencies.Contains(dependency))
				Dependencies.Add(dependency);
			_typeNames.UnionWith(HeadersManager.Instance.GetIncludeFileTypes(dependency));
		}

		internal void SetError(int line, int column, string text) {
			if (Error == null)
				Error = new ParserError(line, column, text);
		}

		private static IAstCNode Expr(AnsiCLocation location, params IAstCNode[] children) {
			return new AstCExpression(location, children);
		}

		private static IAstCNode Binary(AnsiCLocation location, IAstCNode left, AstCBinaryOperator.BinaryOp op, IAstCNode right) {
			return new AstCExpression(location, left, new AstCBinaryOperator(op), right);
		}

		private static IAstCNode Statement(params IAstCNode[] children) {
			AstCStatement statement = new AstCStatement();
			foreach (IAstCNode child in children.Where(c => c != null))
				statement.AddChild(child);
			return statement;
		}

		/// <summary>
		/// Adds a specifier to the list, starting one when specifiers is null ("inline" adds nothing).
		/// </summary>
		private static IAstCNode Specifiers(IAstCNode specifiers, IAstCNode specifier) {
			AstCDeclarationSpecifiers result = (AstCDeclarationSpecifiers)specifiers ?? new AstCDeclarationSpecifiers();
			if (specifier != null)
				result.AddChild(specifier);
			return result;
		}

		/// <summary>
		/// A struct, union or enum type, named with its tag ("struct point").
		/// </summary>
		private static IAstCNode Tagged(IAstCNode keyword, IAstCNode tag) {
			string kind = ((AstCIdentifier)keyword).Name;
			AstCTypeSpecifier.CType type = kind == "enum" ? AstCTypeSpecifier.CType.EnumSpecifier : AstCTypeSpecifier.CType.StructOrUnion;
			return tag == null ? new AstCTypeSpecifier(type) : new AstCTypeSpecifier(type, kind + " " + ((AstCIdentifier)tag).Name);
		}

		/// <summary>
		/// A typedef declaration becomes an AstCTypedef holding only its specifiers, and its names
		/// become type names; any other declaration an AstCDeclaration.
		/// </summary>
		private IAstCNode Declaration(AnsiCLocation location, IAstCNode specifiers, IAstCNode initDeclarators) {
			AstCDeclarationSpecifiers declarationSpecifiers = (AstCDeclarationSpecifiers)specifiers;
			List<AstCInitDeclarator> declarators = initDeclarators == null
				? new List<AstCInitDeclarator>()
				: initDeclarators.Children.Cast<AstCInitDeclarator>().ToList();
			if (!declarationSpecifiers.IsTypedef)
				return new AstCDeclaration(declarationSpecifiers, declarators, location);

			foreach (string name in declarators.Select(d => d.Declarator.DirectDeclarator.Name)) {
				_typeNames.Add(name);
				if (!Typedefs.Contains(name))
					Typedefs.Add(name);
			}
			AstCTypedef typedef = new AstCTypedef();
			typedef.AddChild(declarationSpecifiers);
			return typedef;
		}

		private static IAstCNode Declarator(IAstCNode identifier) {
			return new AstCDeclarator(null, new AstCTypeDeclarator(((AstCIdentifier)identifier).Name), identifier.Location);
		}

		private static IAstCNode Parameter(IAstCNode specifiers, IAstCNode declarator, IAstCNode abstractDeclarator) {
			AstCParameterDeclaration parameter = new AstCParameterDeclaration {
				DeclarationSpecifiers = (AstCDeclarationSpecifiers)specifiers,
				Declarator = (AstCDeclarator)declarator,
				AbstractDeclarator = (AstCAbstractDeclarator)abstractDeclarator
			};
			foreach (IAstCNode child in new[] { specifiers, declarator, abstractDeclarator }.Where(c => c != null))
				parameter.AddChild(child);
			return parameter;
		}

		/// <summary>
		/// "(void)" declares no parameter, so its list is empty.
		/// </summary>
		private static IAstCNode Parameters(IAstCNode list) {
			AstCParameterList parameters = new AstCParameterList();
			List<AstCParameterDeclaration> declarations = list.Children.Cast<AstCParameterDeclaration>().ToList();
			bool isVoid = declarations.Count == 1 && declarations[0].Declarator == null && declarations[0].AbstractDeclarator == null
				&& declarations[0].DeclarationSpecifiers.TypeSpecifiers.Count == 1
				&& declarations[0].DeclarationSpecifiers.TypeSpecifiers[0].AnsiCType == AstCTypeSpecifier.CType.Void;
			if (!isVoid)
				declarations.ForEach(parameters.AddChild);
			return parameters;
		}

		/// <summary>
		/// Children in source order. In an old-style definition each parameter takes its type from
		/// the declaration list ("f(a) char *a; {...}"); a parameter not declared there stays int.
		/// </summary>
		private IAstCNode FunctionDefinition(AnsiCLocation location, IAstCNode specifiers, IAstCNode declarator, IAstCNode declarations, IAstCNode body) {
			AstCFunctionDeclarator function = ((AstCDeclarator)declarator).DirectDeclarator as AstCFunctionDeclarator;
			if (function == null) {
				SetError(declarator.Location.StartLine, declarator.Location.StartColumn + 1, "Syntax error, function declarator expected");
				YYAbort();
			}

			AstCFunctionDefinition definition = new AstCFunctionDefinition(location);
			if (specifiers != null)
				definition.AddChild(specifiers);
			definition.AddChild(declarator);
			if (declarations != null) {
				foreach (IAstCNode declaration in declarations.Children.ToList()) {
					definition.AddChild(declaration);
					AstCDeclaration parameterDeclaration = declaration as AstCDeclaration;
					if (parameterDeclaration == null)
						continue;
					foreach (AstCInitDeclarator initDeclarator in parameterDeclaration.InitDeclarators) {
						AstCParameterDeclaration parameter = function.ParameterList.ParamsDecl.FirstOrDefault(p =>
							p.Declarator != null && p.Declarator.DirectDeclarator.Name == initDeclarator.Declarator.DirectDeclarator.Name);
						if (parameter != null) {
							parameter.DeclarationSpecifiers = parameterDeclaration.DeclarationSpecifiers;
							parameter.Declarator = initDeclarator.Declarator;
						}
					}
				}
			}
			definition.AddChild(body);
			return definition;
		}
	}
}
