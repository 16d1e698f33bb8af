// Stand-in for the SharpDevelop Dom pieces of code completion and tooltips: resolver, resolve results,
// expression results and finders, completion entries and language properties.
using System;
using System.Collections.Generic;

namespace ICSharpCode.SharpDevelop.Dom
{
    public interface IResolver
    {
        ResolveResult Resolve(ExpressionResult expressionResult, ParseInformation parseInfo, string fileContent);
    }

    public class ResolveResult
    {
        /// <summary>
        /// This stub drops all three arguments, unlike SharpDevelop's ResolveResult, which keeps
        /// them as its calling class, calling member and resolved type.
        /// </summary>
        public ResolveResult(IClass callingClass, IMember callingMember, IReturnType resolvedType)
        {
        }
    }

    /// <summary>A local variable or field by name.</summary>
    public class LocalResolveResult : ResolveResult
    {
        public LocalResolveResult(IMember callingMember, IField field)
            : base(null, callingMember, field == null ? null : field.ReturnType)
        {
            if (field == null) throw new ArgumentNullException("field");
            Field = field;
        }

        public IField Field { get; private set; }
    }

    public class MemberResolveResult : ResolveResult
    {
        public MemberResolveResult(IClass callingClass, IMember callingMember, IMember resolvedMember)
            : base(callingClass, callingMember, resolvedMember == null ? null : resolvedMember.ReturnType)
        {
            if (resolvedMember == null) throw new ArgumentNullException("resolvedMember");
            ResolvedMember = resolvedMember;
        }

        public IMember ResolvedMember { get; private set; }
    }

    public class ExpressionContext
    {
        readonly string _name;
        protected ExpressionContext(string name) { _name = name; }

        public static readonly ExpressionContext Default = new ExpressionContext("Default");
        public static readonly ExpressionContext Global = new ExpressionContext("Global");

        public override string ToString() { return "[" + _name + "]"; }
    }

    /// <summary>An expression found in a text, with its region and context.</summary>
    public struct ExpressionResult
    {
        public static readonly ExpressionResult Empty = new ExpressionResult(null);

        public string Expression;
        public DomRegion Region;
        public ExpressionContext Context;
        public object Tag;

        public ExpressionResult(string expression) : this(expression, DomRegion.Empty, ExpressionContext.Default, null) { }
        public ExpressionResult(string expression, ExpressionContext context) : this(expression, DomRegion.Empty, context, null) { }
        public ExpressionResult(string expression, DomRegion region, ExpressionContext context, object tag)
        {
            Expression = expression;
            Region = region;
            Context = context;
            Tag = tag;
        }

        public override string ToString() { return "[ExpressionResult " + Expression + "]"; }
    }

    public interface IExpressionFinder
    {
        ExpressionResult FindExpression(string text, int offset);
        ExpressionResult FindFullExpression(string text, int offset);
    }

    public interface ICompletionEntry
    {
        string Name { get; }
    }

    public class LanguageProperties
    {
        /// <summary>
        /// This stub ignores nameComparer, unlike SharpDevelop, where it becomes the language's
        /// NameComparer for comparing names.
        /// </summary>
        public LanguageProperties(StringComparer nameComparer)
        {
        }

        public virtual bool ShowInNamespaceCompletion(IClass c)
        {
            return true;
        }
    }
}

namespace ICSharpCode.SharpDevelop.Dom.NRefactoryResolver
{
    /// <summary>A language keyword offered as a completion entry.</summary>
    public class KeywordEntry : ICompletionEntry
    {
        public KeywordEntry(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public override string ToString() { return Name; }
    }
}
