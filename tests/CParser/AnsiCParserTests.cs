/*
 * Runs AnsiCParser straight on in-memory C text and checks what it records. TryParse feeds UTF-8
 * bytes under a path in a temp folder that is never created and only anchors include paths and the
 * file name; Parse also asserts success. Visit goes one step further and walks the parse tree with
 * the code-completion visitor into a VuGenCCompilationUnit, so tests can read globals, functions
 * and calls. Locations of strings, comments and calls use lines counted from 1 and columns from 0,
 * with an exclusive end, while syntax errors report columns from 1.
 */
using System.IO;
using System.Linq;
using System.Text;
using ICSharpCode.SharpDevelop.Dom;
using IXVEVO.LR.VuGen.Dom.VuGenC;
using IXVEVO.LR.VuGen.ServiceCore;
using IXVEVO.LR.Vugen.FrontEnd.CoreAddins.VuGenCBinding.Parser;
using IXVEVO.LR.Vugen.FrontEnd.CoreAddins.VuGenCBinding.Parser.Visitors.CodeCompletion;
using IXVEVO.Utt.Parser.Interfaces;
using Xunit;

namespace Tests.CParser
{
    /// <summary>The C grammar (AnsiCParser) and the tree it hands to the code-completion visitor.</summary>
    public class AnsiCParserTests
    {
        private static readonly string Folder = Path.Combine(Path.GetTempPath(), "cparser-tests");

        private static bool TryParse(AnsiCParser parser, string code, string file = "Action.c")
        {
            // ParserFile reports success as a bool and leaves the details, such as Error, Strings
            // and Comments, on the parser.
            return parser.ParserFile(Path.Combine(Folder, file), new MemoryStream(Encoding.UTF8.GetBytes(code)));
        }

        private static AnsiCParser Parse(string code, string file = "Action.c")
        {
            var parser = new AnsiCParser();
            // On failure the assertion message is the parser's error text, or null when there is
            // none.
            Assert.True(TryParse(parser, code, file), parser.Error?.ToString());
            return parser;
        }

        private static VuGenCCompilationUnit Visit(string code)
        {
            // Called on every Visit, so each test that reads a unit has the services up whatever
            // ran before.
            VuGenServiceManager.Initialize();
            var unit = new VuGenCCompilationUnit(null, Path.Combine(Folder, "Action.c"));
            // The visitor writes into the unit handed to its constructor, which Visit then
            // returns.
            Parse(code).Ast.Accept(new VugenCodeCompletionVisitor(unit), null);
            return unit;
        }

        private static string Fields(System.Collections.Generic.IDictionary<string, IField> fields)
        {
            // Each field prints as its return type and name, joined with "; " in the dictionary's
            // enumeration order, e.g. "char* name; char** list".
            return string.Join("; ", fields.Values.Select(f => f.ReturnType + " " + f.Name));
        }

        /// <summary>
        /// Pointers append * to the base type, a two-dimensional array becomes [,], static and
        /// const drop out, a struct keeps its tag, a typedef name stays as written, and a function
        /// pointer reads as a pointer to its return type.
        /// </summary>
        [Theory]
        [InlineData("int counter = 0;", "int counter")]
        [InlineData("char *name, **list;", "char* name; char** list")]
        [InlineData("static const char *msg = \"hi\";", "char* msg")]
        [InlineData("char buf[10][20], *rows[4];", "char[,] buf; char*[] rows")]
        [InlineData("unsigned long total;", "unsigned long total")]
        [InlineData("struct point { int x, y; } origin, *path;", "struct point origin; struct point* path")]
        [InlineData("typedef int T; T list[2];", "T[] list")]
        [InlineData("int (*cmp)(int a, int b);", "int* cmp")]
        public void GlobalDeclarationsGiveVariablesWithPointerAndArrayTypes(string code, string variables)
        {
            var unit = Visit(code);

            Assert.Equal(variables, Fields(unit.GlobalVariables));
            // Declarations alone, even of a function pointer, add no method.
            Assert.Empty(unit.RootClass.Methods);
        }

        /// <summary>
        /// A missing return type means int, (void) means no parameters, "..." is dropped, and an
        /// unnamed parameter prints as its type only. K&amp;R definitions take parameter types from
        /// the declarations before the body, and the undeclared c becomes int.
        /// </summary>
        [Theory]
        [InlineData("int add(int a, int b);", "int add(int a, int b)")]
        [InlineData("char *dup(const char *s, int n[]) { return 0; }", "char* dup(char* s, int[] n)")]
        [InlineData("int main(void) { return 0; }", "int main()")]
        [InlineData("Action()\n{\n\treturn 0;\n}", "int Action()")]
        [InlineData("double avg(double, ...);", "double avg(double)")]
        [InlineData("void run(int (*cb)(int), char **argv);", "void run(int* cb, char** argv)")]
        [InlineData("old(a, b, c) int a; char *b; { return a; }", "int old(int a, char* b, int c)")]
        [InlineData("static long *old2(p) char **p; { return 0; }", "long* old2(char** p)")]
        public void PrototypesAndDefinitionsGiveOneFunctionEach(string code, string signature)
        {
            var unit = Visit(code);

            // Methods print as return type, name and parameters, joined with " | ", so each case
            // must yield exactly one function to match.
            Assert.Equal(signature, string.Join(" | ", unit.RootClass.Methods.Select(m =>
                $"{m.ReturnType} {m.Name}({string.Join(", ", m.Parameters)})")));
        }

        [Fact]
        public void FunctionBodyDeclarationsAreItsLocalVariables()
        {
            var unit = Visit("int g;\nAction()\n{\n\tint i, *p;\n\tfor (int k = 0; k < 2; k++) { char c; }\n\tchar buf[8];\n\treturn 0;\n}\n");

            var action = (IUttMethod)unit.RootClass.Methods.Single();
            Assert.Equal("int i; int* p; int k; char c; char[] buf", Fields(action.Variables));
            Assert.Equal("int g", Fields(unit.GlobalVariables));
            Assert.Equal(new DomRegion(2, 1, 8, 2), action.BodyRegion);
        }

        [Fact]
        public void CallsAreStepsWithTheirArgumentsAndNestedCalls()
        {
            var unit = Visit("Action()\n{\n\tint i;\n\tlr_save_string(lr_eval_string(\"{p}\"), \"q\");\n"
                + "\tweb_url(\"home\", \"URL=http://h/\"\n\t\t\"index.html\", LAST);\n"
                + "\ti = atoi(s) + f(g(1, x), 'c', 2.5, &i);\n\tif (check(i)) return 0;\n\treturn 1;\n}\n");

            // Calls come in source order, each outer call before the calls in its arguments,
            // including the one in the if condition. Top-level string and char arguments print
            // without quotes, and adjacent literals are joined. A nested call prints with its own
            // quoted text, where g's 1 is quoted and spaces are dropped.
            Assert.Equal(new[] {
                "lr_save_string(lr_eval_string(\"{p}\"), q)", "lr_eval_string({p})",
                "web_url(home, URL=http://h/index.html, LAST)",
                "atoi(s)", "f(g(\"1\",x), c, 2.5, &i)", "g(1, x)", "check(i)" },
                unit.FunctionCalls.Select(c => c.ToString()));
            var webUrl = unit.FunctionCalls[2].Location;
            Assert.Equal((5, 1, 6, 21), (webUrl.Start.Item1, webUrl.Start.Item2, webUrl.End.Item1, webUrl.End.Item2));
        }

        [Fact]
        public void AdjacentStringsAreJoinedIntoOneLiteral()
        {
            var parser = Parse("char *s = \"a\\\"b\" \"c\"\n\t\"d\";\nint n = f(\"x\");");

            Assert.Equal(new[] { "a\\\"bcd@1:10-2:4", "x@3:10-3:13" }, parser.Strings.Select(s =>
                $"{s.Literal}@{s.Location.StartLine}:{s.Location.StartColumn}-{s.Location.EndLine}:{s.Location.EndColumn}"));
        }

        [Theory]
        [InlineData("typedef struct p { int x; } point_t, *ppoint; point_t origin; ppoint path;", "point_t,ppoint")]
        [InlineData("typedef void (*handler_t)(int); handler_t h; void f(handler_t cb) { handler_t l = cb; }", "handler_t")]
        [InlineData("typedef struct node node; struct node { node *next; }; node *head = (node *) 0;", "node")]
        [InlineData("DWORD count; LPSTR name; int f(WORD w);", "")]
        public void TypedefNamesAreRecordedAndReadAsTypes(string code, string typedefs)
        {
            // Typedef names are listed in declaration order, and a name reused as its own struct
            // tag is recorded once. DWORD, LPSTR and WORD parse as types without any typedef, so
            // nothing is recorded for them.
            Assert.Equal(typedefs, string.Join(",", Parse(code).Typedefs));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void TypesOfAnIncludedHeaderAreTypeNames(bool included)
        {
            // Registers my_t for types.h in the shared headers manager; with the include line the
            // declaration parses, and without it my_t is no type and parsing fails.
            HeadersManager.Instance.SetDefinedTypes(Path.Combine(Folder, "types.h"), new[] { "my_t" });
            var parser = new AnsiCParser();

            Assert.Equal(included, TryParse(parser, (included ? "#include \"types.h\"\n" : "") + "my_t v;"));
        }

        [Fact]
        public void CommentsKeepTheirTextAndPosition()
        {
            var parser = Parse("/* Block\n   comment */\nint x; // TODO note\n");

            Assert.Equal(new[] { "True[ Block\n   comment ]1:2-2:11", "False[ TODO note]3:9-3:19" }, parser.Comments.Select(c =>
                $"{c.IsBlockComment}[{c.CommentText}]{c.Location.StartLine}:{c.Location.StartColumn}-{c.Location.EndLine}:{c.Location.EndColumn}"));
        }

        [Fact]
        public void IncludesAreDependenciesFromTheFilesFolder()
        {
            // Both quoted and angle includes resolve against the file's folder, and whitespace
            // around "#" is allowed. Backslashes become path separators, "../" climbs to the temp
            // path, and a #define continued with a backslash adds no dependency.
            var parser = Parse("#include \"globals.h\"\n  #  include <sub\\x.h>\n#define LONG_MACRO 1 + \\\n  2\n#include \"../up.h\"\nint x;\n");

            Assert.Equal(new[] { Path.Combine(Folder, "globals.h"), Path.Combine(Folder, "sub", "x.h"), Path.Combine(Path.GetTempPath(), "up.h") },
                parser.Dependencies);
        }

        [Theory]
        [InlineData("Action()\n{\n\tint x = ;\n}", 3, 10, "Syntax error, unexpected ';'")]
        [InlineData("Action()\n{\n\tweb_url(\"a\"\n", 4, 1, "Syntax error, unexpected EOF")]
        [InlineData("int x { }", 1, 5, "Syntax error, function declarator expected")]
        public void SyntaxErrorGivesTheFirstErrorPosition(string code, int line, int column, string text)
        {
            var parser = new AnsiCParser();

            Assert.False(TryParse(parser, code));
            Assert.Equal((line, column), (parser.Error.Line, parser.Error.Column));
            Assert.StartsWith(text, parser.Error.Description);
            // The same parser then parses valid text and its Error goes back to null, so an error
            // does not carry over to the next parse.
            Assert.True(TryParse(parser, "int ok;"));
            Assert.Null(parser.Error);
        }
    }
}
