// Stand-in for the IDE framework's tooltip texts of resolve results: a handler per resolve-result type,
// kept by a factory that finds the handler of a result.
using System;
using System.Collections.Generic;
using ICSharpCode.SharpDevelop.Dom;

namespace IXVEVO.Utt.Parser.ResolveResultHandling
{
    public interface IResolveResultHandler
    {
        /// <summary>The tooltip text of the result, or null when there is none.</summary>
        string GetText(ResolveResult resolveResult);
    }

    public abstract class ResolveResultHandler<T> : IResolveResultHandler where T : ResolveResult
    {
        protected T _resolveResult;

        public string GetText(ResolveResult resolveResult)
        {
            _resolveResult = resolveResult as T;
            if (_resolveResult == null || string.IsNullOrEmpty(InnerExpression))
                return null;
            return GetTextInternal();
        }

        protected abstract string GetTextInternal();

        /// <summary>The name the result stands for; without one no text is given.</summary>
        protected abstract string InnerExpression { get; }
    }

    public class ResolveResultHandlersFactory
    {
        protected Dictionary<Type, IResolveResultHandler> HandlersDictionary { get; } = new Dictionary<Type, IResolveResultHandler>();

        /// <summary>The handler registered for the result's own type, or null.</summary>
        public IResolveResultHandler GetHandler(ResolveResult resolveResult)
        {
            IResolveResultHandler handler;
            if (resolveResult != null && HandlersDictionary.TryGetValue(resolveResult.GetType(), out handler))
                return handler;
            return null;
        }
    }
}
