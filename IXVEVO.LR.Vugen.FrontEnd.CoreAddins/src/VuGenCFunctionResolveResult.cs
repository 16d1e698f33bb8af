/*
 * Wraps a function resolve result: the calling class, calling member and resolved type pass
 * straight to the ResolveResult base, with nothing added.
 */
using ICSharpCode.SharpDevelop.Dom;

namespace IXVEVO.LR.Vugen.FrontEnd.CoreAddins.VuGenCBinding
{
    /// <summary>
    /// Resolve result for method.
    /// </summary>
    internal class VuGenCFunctionResolveResult : ResolveResult
    {
        public VuGenCFunctionResolveResult(IClass callingClass, IMember callingMember, IReturnType resolvedType)
            : base(callingClass, callingMember, resolvedType)
        {
        }
    }
}
