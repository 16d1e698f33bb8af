/* Scanner of AnsiCParser (GPLEX). Comments and preprocessor lines are read here and never reach the
   parser: comments go to AnsiCParser.Comments, an #include to AnsiCParser.Dependencies. */
%namespace IXVEVO.LR.Vugen.FrontEnd.CoreAddins.VuGenCBinding.Parser
%scannertype AnsiCScanner
%visibility internal
%tokentype Tokens
%option unicode
%using System.Text.RegularExpressions;

D   [0-9]
L   [a-zA-Z_]
H   [a-fA-F0-9]
E   [Ee][\-+]?{D}+
FS  [fFlL]
IS  [uUlL]*

%%

^[ \t]*#([^\\\r\n]|\\[^\r\n]|\\\r?\n)*     { Directive(); }
"/*"([^*]|\*+[^*/])*\*+"/"                  { AddComment(true); }
"//"[^\r\n]*                                { AddComment(false); }
[ \t\v\f\r]+|\n                               { }
{L}({L}|{D})*                               { return Word(); }
0[xX]{H}+{IS}                               { return Integer(yytext.Substring(2), 16); }
0[0-7]*{IS}                                 { return Integer(yytext, 8); }
[1-9]{D}*{IS}                               { return Integer(yytext, 10); }
{D}+{E}{FS}?|{D}*"."{D}+{E}?{FS}?|{D}+"."{D}*{E}?{FS}?   { return Real(); }
L?'(\\.|[^\\'\r\n])+'                       { return Character(); }
L?\"(\\.|[^\\\"\r\n])*\"                    { return Value(Tokens.STRING_LITERAL, new AstCStringLiteral(yytext.TrimStart('L'), Location())); }
"..."|">>="|"<<="|"+="|"-="|"*="|"/="|"%="|"&="|"^="|"|="|">>"|"<<"|"++"|"--"|"->"|"&&"|"||"|"<="|">="|"=="|"!="   { return Operator(); }
.                                           { return Value(yytext[0], null); }
<<EOF>>                                     { return Value(Tokens.EOF, null); }

%%

	internal AnsiCParser Parser;

	private static readonly Dictionary<string, Func<IAstCNode>> Specifiers = new Dictionary<string, Func<IAstCNode>> {
		{ "typedef", () => new AstCStorageClassSpecifier(AstCStorageClassSpecifier.CStorageClass.Typedef) },
		{ "extern", () => new AstCStorageClassSpecifier(AstCStorageClassSpecifier.CStorageClass.Extern) },
		{ "static", () => new AstCStorageClassSpecifier(AstCStorageClassSpecifier.CStorageClass.Static) },
		{ "auto", () => new AstCStorageClassSpecifier(AstCStorageClassSpecifier.CStorageClass.Auto) },
		{ "register", () => new AstCStorageClassSpecifier(AstCStorageClassSpecifier.CStorageClass.Register) },
		{ "void", () => new AstCTypeSpecifier(AstCTypeSpecifier.CType.Void) },
		{ "char", () => new AstCTypeSpecifier(AstCTypeSpecifier.CType.Char) },
		{ "short", () => new AstCTypeSpecifier(AstCTypeSpecifier.CType.Short) },
		{ "int", () => new AstCTypeSpecifier(AstCTypeSpecifier.CType.Int) },
		{ "long", () => new AstCTypeSpecifier(AstCTypeSpecifier.CType.Long) },
		{ "float", () => new AstCTypeSpecifier(AstCTypeSpecifier.CType.Float) },
		{ "double", () => new AstCTypeSpecifier(AstCTypeSpecifier.CType.Double) },
		{ "signed", () => new AstCTypeSpecifier(AstCTypeSpecifier.CType.Signed) },
		{ "unsigned", () => new AstCTypeSpecifier(AstCTypeSpecifier.CType.Unsigned) },
		{ "_Bool", () => new AstCTypeSpecifier(AstCTypeSpecifier.CType.Bool) },
		{ "_Complex", () => new AstCTypeSpecifier(AstCTypeSpecifier.CType.Complex) },
		{ "_Imaginary", () => new AstCTypeSpecifier(AstCTypeSpecifier.CType.Imaginary) },
		{ "const", () => new AstCTypeQualifier(AstCTypeQualifier.CTypeQualifier.Const) },
		{ "restrict", () => new AstCTypeQualifier(AstCTypeQualifier.CTypeQualifier.Restrict) },
		{ "volatile", () => new AstCTypeQualifier(AstCTypeQualifier.CTypeQualifier.Volatile) }
	};

	private static readonly Dictionary<string, Tokens> Keywords = new Dictionary<string, Tokens> {
		{ "inline", Tokens.INLINE }, { "struct", Tokens.STRUCT }, { "union", Tokens.UNION }, { "enum", Tokens.ENUM },
		{ "sizeof", Tokens.SIZEOF }, { "case", Tokens.CASE }, { "default", Tokens.DEFAULT }, { "if", Tokens.IF },
		{ "else", Tokens.ELSE }, { "switch", Tokens.SWITCH }, { "while", Tokens.WHILE }, { "do", Tokens.DO },
		{ "for", Tokens.FOR }, { "goto", Tokens.GOTO }, { "continue", Tokens.CONTINUE }, { "break", Tokens.BREAK },
		{ "return", Tokens.RETURN }
	};

	private static readonly string[] OperatorTexts = { "...", "->", "++", "--", "<<", ">>", "<=", ">=", "==", "!=", "&&", "||" };
	private static readonly Tokens[] OperatorTokens = { Tokens.ELLIPSIS, Tokens.PTR_OP, Tokens.INC_OP, Tokens.DEC_OP, Tokens.LEFT_OP,
		Tokens.RIGHT_OP, Tokens.LE_OP, Tokens.GE_OP, Tokens.EQ_OP, Tokens.NE_OP, Tokens.AND_OP, Tokens.OR_OP };
	private static readonly string[] AssignTexts = { "*=", "/=", "%=", "+=", "-=", "<<=", ">>=", "&=", "^=", "|=" };

	private AnsiCLocation Location() {
		return new AnsiCLocation(tokLin, tokCol, tokELin, tokECol, tokPos, tokEPos, buffer);
	}

	private int Value(int token, IAstCNode value) {
		yylloc = Location();
		yylval = value;
		return token;
	}

	private int Value(Tokens token, IAstCNode value) {
		return Value((int)token, value);
	}

	/// <summary>
	/// Keywords, then typedef names known to the parser, then identifiers.
	/// </summary>
	private int Word() {
		Func<IAstCNode> specifier;
		if (Specifiers.TryGetValue(yytext, out specifier)) {
			IAstCNode node = specifier();
			return Value(node is AstCTypeSpecifier ? Tokens.BASIC_TYPE : node is AstCTypeQualifier ? Tokens.TYPE_QUALIFIER : Tokens.STORAGE_CLASS, node);
		}
		Tokens keyword;
		if (Keywords.TryGetValue(yytext, out keyword))
			return Value(keyword, null);
		return Value(Parser.IsTypeName(yytext) ? Tokens.TYPE_NAME : Tokens.IDENTIFIER, new AstCIdentifier(yytext, Location()));
	}

	private int Operator() {
		int index = Array.IndexOf(AssignTexts, yytext);
		if (index >= 0)
			return Value(Tokens.ASSIGN_OP, new AstCAssignmentOperator((AstCAssignmentOperator.AssignOp)(index + 1)));
		return Value(OperatorTokens[Array.IndexOf(OperatorTexts, yytext)], null);
	}

	/// <summary>
	/// An int constant, or a long one when the value is beyond int.
	/// </summary>
	private int Integer(string digits, int radix) {
		ulong value = Convert.ToUInt64(digits.TrimEnd('u', 'U', 'l', 'L'), radix);
		if (value <= int.MaxValue)
			return Value(Tokens.CONSTANT, new AstCConstant<int>((int)value, Location()));
		return Value(Tokens.CONSTANT, new AstCConstant<long>(unchecked((long)value), Location()));
	}

	private int Real() {
		double value = double.Parse(yytext.TrimEnd('f', 'F', 'l', 'L'), NumberStyles.Float, CultureInfo.InvariantCulture);
		return Value(Tokens.CONSTANT, new AstCConstant<double>(value, Location()));
	}

	/// <summary>
	/// The first character of the constant, with its escape sequence resolved.
	/// </summary>
	private int Character() {
		string text = yytext.TrimStart('L');
		text = text.Substring(1, text.Length - 2);
		try {
			text = Regex.Unescape(text);
		} catch (ArgumentException) {
			text = text.TrimStart('\\');
		}
		return Value(Tokens.CONSTANT, new AstCConstant<char>(text[0], Location()));
	}

	private void AddComment(bool isBlockComment) {
		int end = isBlockComment ? 2 : 0;
		Parser.Comments.Add(new AstCComment(isBlockComment, yytext.Substring(2, yytext.Length - 2 - end),
			new AnsiCLocation(tokLin, tokCol + 2, tokELin, tokECol - end, tokPos + 2, tokEPos - end, buffer)));
	}

	private static readonly Regex Include = new Regex("^\\s*#\\s*include\\s*[<\"]([^>\"]+)[>\"]");

	private void Directive() {
		Match match = Include.Match(yytext);
		if (match.Success)
			Parser.AddDependency(match.Groups[1].Value);
	}

	/// <summary>
	/// Keeps the first syntax error: its line, its 1-based column and the message.
	/// </summary>
	public override void yyerror(string format, params object[] args) {
		Parser.SetError(tokLin, Math.Max(tokCol, 0) + 1, args.Length == 0 ? format : string.Format(format, args));
	}
