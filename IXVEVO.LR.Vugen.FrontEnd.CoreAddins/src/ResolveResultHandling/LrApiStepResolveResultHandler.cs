/*
 * Supplies tooltip text for resolved LR API steps and constants in the C editor. Each result class
 * only wraps the SharpDevelop resolve result it derives from. Its handler fills a resource format
 * string with the resolved name and reports that name as the inner expression.
 * VuGenResolveResultHandlersFactory maps each result type to its handler, and VuGenToolTipProvider
 * plugs that factory into the shared tooltip provider.
 */
using IXVEVO.Utt.Parser.ResolveResultHandling;
using ICSharpCode.SharpDevelop.Dom;
using IXVEVO.LR.VuGen.AddinsCommon.CodeCompletion;
using IXVEVO.LR.Vugen.Common.StringResources;

namespace IXVEVO.LR.Vugen.FrontEnd.CoreAddins.VuGenCBinding.ResolveResultHandling
{
    public class LrApiConstantResolveResult : LocalResolveResult
    {
        public LrApiConstantResolveResult(IMember callingMember, IField field)
            : base(callingMember, field)
        {}
    }

    public class LrApiConstantResolveResultHandler :
        ResolveResultHandler<LrApiConstantResolveResult>
    {
        /// <summary>
        /// The resolved field's name is substituted into the constant tooltip format string.
        /// </summary>
        protected override string GetTextInternal()
        {
            return string.Format(VuGenCStrings.VuGen_VuGenCStrings_LrApiConstant_Tooltip,
                _resolveResult.Field.Name);
        }

        protected override string InnerExpression
        {
            get
            {
                return _resolveResult.Field.Name;
            }
        }
    }

    public class LrApiStepResolveResult : MemberResolveResult
    {
        public LrApiStepResolveResult(IClass callingClass,
            IMember callingMember, IMember resolvedMember)
            : base(callingClass, callingMember, resolvedMember)
        {}
    }

	public class LrApiStepResolveResultHandler : 
        ResolveResultHandler<LrApiStepResolveResult>
	{
		protected override string GetTextInternal()
		{
            return string.Format(VuGenCStrings.VuGen_VuGenCStrings_LrApiStep_Tooltip,
                _resolveResult.ResolvedMember.Name);
		}

        protected override string InnerExpression
        {
            get
            {
                return _resolveResult.ResolvedMember.Name;
            }
        }
	}

    public class VuGenResolveResultHandlersFactory : ResolveResultHandlersFactory
	{
		/// <summary>
		/// Each handler is created once, when the factory is constructed, and is stored under its
		/// result type.
		/// </summary>
		public VuGenResolveResultHandlersFactory()
		{
            HandlersDictionary.Add(typeof(LrApiStepResolveResult),
                new LrApiStepResolveResultHandler());

            HandlersDictionary.Add(typeof (LrApiConstantResolveResult),
                new LrApiConstantResolveResultHandler());
        }
	}

    public class VuGenToolTipProvider : IXVEVO.Utt.CodeEditorUtils.UttToolTipProvider
    {
        public VuGenToolTipProvider()
        {}

        protected override ResolveResultHandlersFactory CreateResultHandlersFactory()
        {
            return new VuGenResolveResultHandlersFactory();
        }

        /// <summary>
        /// When the finder is the VuGen C finder the content is an empty string; any other finder
        /// gets the whole document text.
        /// </summary>
        protected override string GetTextContent(ICSharpCode.SharpDevelop.Editor.ToolTipRequestEventArgs e, IExpressionFinder expressionFinder)
        {
            if (expressionFinder is VuGenCExpressionFinder)
            {
                return string.Empty;
            }
            else
            {
                return e.Editor.Document.Text;
            }
        }
    }
}
