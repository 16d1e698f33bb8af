// Stand-in for the workbench's parse model (ICSharpCode.SharpDevelop.Dom): compilation units, classes,
// members, return types, regions, comments, folding regions, project content and parse information,
// as the C script add-in builds and reads them. The resolve/completion part of this namespace lives in
// stubs/Host/Editor.
using System;
using System.Collections.Generic;
using System.Linq;

namespace ICSharpCode.SharpDevelop.Dom
{
    /// <summary>Line/column span; a region with BeginLine &lt;= 0 is empty. EndLine/EndColumn are -1 when only a position is known.</summary>
    public struct DomRegion
    {
        public static readonly DomRegion Empty = new DomRegion(-1, -1);
        public int BeginLine { get; }
        public int BeginColumn { get; }
        public int EndLine { get; }
        public int EndColumn { get; }
        public bool IsEmpty => BeginLine <= 0;

        public DomRegion(int beginLine, int beginColumn, int endLine, int endColumn)
        {
            BeginLine = beginLine; BeginColumn = beginColumn; EndLine = endLine; EndColumn = endColumn;
        }

        public DomRegion(int beginLine, int beginColumn) : this(beginLine, beginColumn, -1, -1) { }

        /// <summary>True when (line, column) lies between the begin and the end position, both included.</summary>
        public bool IsInside(int line, int column)
        {
            if (IsEmpty) return false;
            return (line > BeginLine || line == BeginLine && column >= BeginColumn)
                && (line < EndLine || line == EndLine && column <= EndColumn);
        }

        public override string ToString() => $"[{BeginLine}:{BeginColumn} - {EndLine}:{EndColumn}]";
    }

    public interface IComment
    {
        bool IsBlockComment { get; }
        string CommentText { get; }
        DomRegion Region { get; }
    }

    public class DefaultComment : IComment
    {
        /// <summary>
        /// The comment tag is dropped in this stub, unlike SharpDevelop's DefaultComment, which
        /// keeps it as CommentTag.
        /// </summary>
        public DefaultComment(bool isBlockComment, string commentTag, string commentText, DomRegion region)
        {
            IsBlockComment = isBlockComment; CommentText = commentText; Region = region;
        }
        public bool IsBlockComment { get; }
        public string CommentText { get; }
        public DomRegion Region { get; }
    }

    /// <summary>A comment that starts with a task-list token (TODO, ...).</summary>
    public class TagComment
    {
        public TagComment(string key, DomRegion region, string commentText)
        {
            Key = key; Region = region; CommentText = commentText;
        }
        public string Key { get; }
        public DomRegion Region { get; }
        public string CommentText { get; }
    }

    public class FoldingRegion
    {
        public FoldingRegion(string name, DomRegion region) { Name = name; Region = region; }
        public string Name { get; }
        public DomRegion Region { get; }
    }

    public interface IUsing { }
    public interface IAttribute { }

    public interface IUsingScope { }

    public interface ICompilationUnit
    {
        IList<IClass> Classes { get; }
        string FileName { get; set; }
        IList<FoldingRegion> FoldingRegions { get; }
        IProjectContent ProjectContent { get; }
        IList<TagComment> TagComments { get; }
    }

    [Flags]
    public enum ModifierEnum { None = 0, Private = 1, Internal = 2, Protected = 4, Public = 8, Static = 16 }

    public interface IReturnType
    {
        string Name { get; }
    }

    public class ArrayReturnType : IReturnType
    {
        private readonly IReturnType _elementType;
        private readonly int _dimensions;

        public ArrayReturnType(IProjectContent projectContent, IReturnType elementType, int dimensions)
        {
            _elementType = elementType; _dimensions = dimensions;
        }
        public string Name => _elementType.Name + "[" + new string(',', Math.Max(0, _dimensions - 1)) + "]";
        public override string ToString() => Name;
    }

    /// <summary>A pointer to (reference of) the element type, e.g. char* .</summary>
    public class ReferenceReturnType : IReturnType
    {
        private readonly IReturnType _elementType;
        public ReferenceReturnType(IReturnType elementType) { _elementType = elementType; }
        public string Name => _elementType.Name + "*";
        public override string ToString() => Name;
    }

    public interface IEntity
    {
        string Name { get; }
        DomRegion BodyRegion { get; }
    }

    public interface IMember : IEntity
    {
        IReturnType ReturnType { get; set; }
    }

    public interface IMethod : IMember
    {
        IList<IParameter> Parameters { get; }
    }

    public interface IField : IMember { }

    public interface IParameter
    {
        string Name { get; }
        IReturnType ReturnType { get; }
    }

    public interface IClass : IEntity
    {
        IList<IMethod> Methods { get; }
        bool HasCompoundClass { get; set; }
    }

    public abstract class AbstractMember : IMember
    {
        /// <summary>
        /// The declaring type is not kept in this stub, unlike SharpDevelop's AbstractMember, which
        /// stores it as DeclaringType.
        /// </summary>
        protected AbstractMember(IClass declaringType, string name) { Name = name; }
        public string Name { get; }
        public DomRegion BodyRegion { get; set; } = DomRegion.Empty;
        public IReturnType ReturnType { get; set; }
        public override string ToString() => Name;
    }

    public class DefaultMethod : AbstractMember, IMethod
    {
        public DefaultMethod(IClass declaringType, string name) : base(declaringType, name) { }

        /// <summary>
        /// This stub ignores the modifiers and the declaration region, whereas SharpDevelop's
        /// DefaultMethod stores them as Modifiers and Region.
        /// </summary>
        public DefaultMethod(string name, IReturnType type, ModifierEnum m, DomRegion region, DomRegion bodyRegion, IClass declaringType)
            : base(declaringType, name)
        {
            ReturnType = type; BodyRegion = bodyRegion;
        }

        public IList<IParameter> Parameters { get; } = new List<IParameter>();
    }

    public class DefaultField : AbstractMember, IField
    {
        /// <summary>
        /// The modifiers and the region are ignored here as well, while SharpDevelop's DefaultField
        /// keeps them.
        /// </summary>
        public DefaultField(IReturnType type, string name, ModifierEnum m, DomRegion region, IClass declaringType)
            : base(declaringType, name)
        {
            ReturnType = type;
        }

        /// <summary>A variable declared in a function or at file level, owned by the calling class.</summary>
        public class LocalVariableField : DefaultField
        {
            public LocalVariableField(IReturnType type, string name, DomRegion region, IClass callingClass)
                : base(type, name, ModifierEnum.None, region, callingClass) { }
        }
    }

    public class DefaultParameter : IParameter
    {
        public DefaultParameter(string name, IReturnType type, DomRegion region)
        {
            Name = name; ReturnType = type;
        }
        public string Name { get; }
        public IReturnType ReturnType { get; }
        public override string ToString() => (ReturnType?.Name + " " + Name).Trim();
    }

    public class DefaultClass : IClass
    {
        /// <summary>
        /// This stub keeps only the short name. SharpDevelop's DefaultClass also stores the
        /// compilation unit and the full name, and lets BodyRegion be set. Here BodyRegion is
        /// always empty.
        /// </summary>
        public DefaultClass(ICompilationUnit compilationUnit, string fullyQualifiedName)
        {
            Name = fullyQualifiedName.Substring(fullyQualifiedName.LastIndexOf('.') + 1);
        }
        public string Name { get; }
        public DomRegion BodyRegion => DomRegion.Empty;
        public IList<IMethod> Methods { get; } = new List<IMethod>();
        public bool HasCompoundClass { get; set; }
    }

    /// <summary>The classes of the parsed files, one compilation unit per file.</summary>
    public interface IProjectContent
    {
        IEnumerable<IClass> Classes { get; }
        void UpdateCompilationUnit(ICompilationUnit oldUnit, ICompilationUnit newUnit, string fileName);
    }

    public class DefaultProjectContent : IProjectContent
    {
        private readonly Dictionary<string, ICompilationUnit> _units = new Dictionary<string, ICompilationUnit>(StringComparer.Ordinal);

        public IEnumerable<IClass> Classes
        {
            get { lock (_units) return _units.Values.Where(u => u.Classes != null).SelectMany(u => u.Classes).ToList(); }
        }

        public void UpdateCompilationUnit(ICompilationUnit oldUnit, ICompilationUnit newUnit, string fileName)
        {
            lock (_units)
            {
                if (newUnit == null) _units.Remove(fileName);
                else _units[fileName] = newUnit;
            }
        }
    }

    /// <summary>What the parser service keeps for a file: its latest compilation unit.</summary>
    public class ParseInformation
    {
        public ParseInformation(ICompilationUnit compilationUnit) { CompilationUnit = compilationUnit; }
        public ICompilationUnit CompilationUnit { get; }
    }
}
