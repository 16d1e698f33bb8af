// Stand-in for the IDE framework's parser pieces (IXVEVO.Utt.Parser): the parser, completion binding and method
// interfaces a script language add-in implements, UttMethod (a function with its local variables), and the base
// of the expression finders.
using System.Collections.Generic;
using ICSharpCode.SharpDevelop;
using ICSharpCode.SharpDevelop.Dom;
using IXVEVO.Utt.Parser.Interfaces;

namespace IXVEVO.Utt.Parser.Interfaces
{
    public interface IUttParser
    {
        string ParserId { get; }
    }

    /// <summary>A completion binding that also answers Ctrl+Shift+Space (method insight).</summary>
    public interface IUttCodeCompletionBinding
    {
        bool CtrlShiftSpace(ICSharpCode.SharpDevelop.Editor.ITextEditor editor);
    }

    /// <summary>A function with the variables declared in its body.</summary>
    public interface IUttMethod : IMethod
    {
        IDictionary<string, IField> Variables { get; }
    }
}

namespace IXVEVO.Utt.Parser
{
    public class UttMethod : DefaultMethod, IUttMethod
    {
        public UttMethod(string name, IReturnType type, ModifierEnum m, DomRegion region, DomRegion bodyRegion, IClass declaringType)
            : base(name, type, m, region, bodyRegion, declaringType) { }

        public IDictionary<string, IField> Variables { get; } = new Dictionary<string, IField>();
    }

    /// <summary>The base of a language's expression finder, made for a file's parse information or its name.</summary>
    public abstract class UttBaseExpressionFinder : IExpressionFinder
    {
        protected UttBaseExpressionFinder(ParseInformation parseInformation) { }

        protected UttBaseExpressionFinder(string fileName) { }

        public abstract ExpressionResult FindExpression(string text, int offset);
        public abstract ExpressionResult FindFullExpression(string text, int offset);
    }
}

namespace ICSharpCode.SharpDevelop.Util
{
    /// <summary>The add-in imports this namespace; none of its members are called.</summary>
    internal static class UtilNamespace { }
}

namespace ICSharpCode.SharpDevelop.Bookmarks
{
    /// <summary>The add-in imports this namespace; none of its members are called.</summary>
    internal static class BookmarksNamespace { }
}
