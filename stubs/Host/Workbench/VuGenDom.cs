// Stand-in for the script IDE's C parse model (IXVEVO.LR.VuGen.Dom.VuGenC): the compilation unit a C
// parser fills (functions, variables, step calls, comments, strings, folding regions, typedefs, the
// parser error) and the C return types.
using System;
using System.Collections.Generic;
using System.Linq;
using ICSharpCode.SharpDevelop;
using ICSharpCode.SharpDevelop.Dom;
using IXVEVO.LR.VuGen.ServiceCore.Data.StepService;

namespace IXVEVO.LR.VuGen.Dom.VuGenC
{
    public interface ICString
    {
        string StringText { get; }
        DomRegion Region { get; }
    }

    /// <summary>
    /// Parse result of a script file. Comment and string regions hold the C parser's columns (0-based,
    /// end exclusive): a comment region spans its text between the delimiters, a string region spans the
    /// literal with its quotes. Callers ask with editor positions (1-based columns).
    /// </summary>
    public class VuGenCompilationUnit : ICompilationUnit
    {
        private readonly List<IClass> _classes = new List<IClass>();

        public VuGenCompilationUnit(IProjectContent projectContent, string fileName)
        {
            ProjectContent = projectContent;
            FileName = fileName;
            RootClass = new DefaultClass(this, System.IO.Path.GetFileNameWithoutExtension(fileName ?? ""));
            _classes.Add(RootClass);
        }

        /// <summary>Holds the file's functions (as methods).</summary>
        public IClass RootClass { get; }
        public IDictionary<string, IField> GlobalVariables { get; } = new Dictionary<string, IField>();
        public List<FunctionCall> FunctionCalls { get; } = new List<FunctionCall>();
        public IList<IComment> Comments { get; set; } = new List<IComment>();
        public IList<ICString> StringLiterals { get; set; } = new List<ICString>();
        public bool IsLastParsingSucceed { get; set; }
        public ITextBuffer FileContent { get; set; }

        public IComment GetComment(int line, int column)
        {
            return Comments?.FirstOrDefault(c => c.Region.IsInside(line, column - 1));
        }

        public ICString GetString(int line, int column)
        {
            return StringLiterals?.FirstOrDefault(s => IsStrictlyInside(s.Region, line, column - 1));
        }

        public bool IsInComment(int line, int column) => GetComment(line, column) != null;

        public bool IsInString(int line, int column) => GetString(line, column) != null;

        private static bool IsStrictlyInside(DomRegion r, int line, int column)
        {
            return !r.IsEmpty
                && (line > r.BeginLine || line == r.BeginLine && column > r.BeginColumn)
                && (line < r.EndLine || line == r.EndLine && column < r.EndColumn);
        }

        #region ICompilationUnit
        public IList<IClass> Classes => _classes;
        public string FileName { get; set; }
        public IList<FoldingRegion> FoldingRegions { get; } = new List<FoldingRegion>();
        public IProjectContent ProjectContent { get; }
        public IList<TagComment> TagComments { get; } = new List<TagComment>();
        #endregion
    }

    /// <summary>Parse result of a C file: adds the typedef names and the first syntax error.</summary>
    public class VuGenCCompilationUnit : VuGenCompilationUnit
    {
        public VuGenCCompilationUnit(IProjectContent projectContent, string fileName) : base(projectContent, fileName) { }

        public IList<string> Typedefs { get; set; } = new List<string>();
        public C.ParserError ParserError { get; set; }
    }

    /// <summary>C types by name; one instance per name.</summary>
    public class VugenCReturnType : IReturnType
    {
        private static readonly Dictionary<string, VugenCReturnType> Types = new Dictionary<string, VugenCReturnType>();

        private VugenCReturnType(string name) { Name = name; }

        public static VugenCReturnType VoidType => GetReturnType("void");

        /// <summary>The type of a C function declared without one (implicit int).</summary>
        public static VugenCReturnType DefaultFunctionType => GetReturnType("int");

        public static VugenCReturnType GetReturnType(string typeName)
        {
            lock (Types)
            {
                if (!Types.TryGetValue(typeName, out var type))
                    Types.Add(typeName, type = new VugenCReturnType(typeName));
                return type;
            }
        }

        public string Name { get; }
        public override string ToString() => Name;
    }

    /// <summary>A call found in a script file (an API step or any other function call).</summary>
    public class FunctionCall
    {
        public FunctionCallSignature Signature { get; } = new FunctionCallSignature();
        public FunctionCallLocation Location { get; set; }
        public override string ToString() => Signature.ToString();
    }

    public class FunctionCallSignature
    {
        public string Name { get; set; }
        public FunctionCallParametersList Parameters { get; } = new FunctionCallParametersList();
        public override string ToString() => Name + "(" + string.Join(", ", Parameters) + ")";
    }

    /// <summary>Where a call stands: (line, column) of its start and end.</summary>
    public class FunctionCallLocation
    {
        public FunctionCallLocation(string fileName, Tuple<int, int> start, Tuple<int, int> end, int startOffset, int endOffset)
        {
            Start = start; End = end;
        }
        public Tuple<int, int> Start { get; }
        public Tuple<int, int> End { get; }
    }
}

namespace IXVEVO.LR.VuGen.Dom.VuGenC.C
{
    /// <summary>The first syntax error of a C parse (1-based line, column as the parser counts it).</summary>
    public class ParserError
    {
        public ParserError(int line, int column, string description)
        {
            Line = line; Column = column; Description = description;
        }
        public int Line { get; }
        public int Column { get; }
        public string Description { get; }
        public override string ToString() => $"({Line},{Column}): {Description}";
    }
}
