using System;
using System.Collections.Generic;
using IXVEVO.LR.VuGen.Dom.VuGenC;
using ICSharpCode.SharpDevelop;
using ICSharpCode.SharpDevelop.Dom;
using ICSharpCode.SharpDevelop.Editor;
using ICSharpCode.SharpDevelop.Editor.CodeCompletion;

namespace IXVEVO.LR.Vugen.FrontEnd.CoreAddins.VuGenCBinding
{
    /// <summary>
    /// Provide method insight for VuGenC languages.
    /// </summary>
    internal class VuGenCMethodInsightProvider
    {
        #region Fields

        private readonly ITextEditor _editor;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="VuGenCMethodInsightProvider"/> class.
        /// </summary>
        /// <param name="editor">The editor.</param>
        /// <exception cref="System.ArgumentNullException">editor</exception>
        public VuGenCMethodInsightProvider(ITextEditor editor)
        {
            if (editor == null)
            {
                throw new ArgumentNullException("editor");
            }

            _editor = editor;
        }

        #endregion

        /// <summary>
        /// Provides the insight.
        /// </summary>
        /// <param name="identifierExpressionResult">The identifier expression result.</param>
        /// <returns></returns>
        public ICollection<IInsightItem> ProvideInsight(VuGenCExpressionResult identifierExpressionResult)
        {
            // Holds at most one item: the first method found for the name.
            var identifierInsightItems = new List<IInsightItem>(1);

            if (identifierExpressionResult.IsEmpty)
            {
                return identifierInsightItems;
            }

            // Unlike the expression finder, this may trigger a parse if none exists yet.
            ParseInformation parseInfo = ParserService.GetParseInformation(_editor.FileName);
            if (parseInfo == null)
            {
                return identifierInsightItems;
            }

            VuGenCompilationUnit vuGenCDefaultCompilationUnit = parseInfo.CompilationUnit as VuGenCompilationUnit;
            if (vuGenCDefaultCompilationUnit == null)
            {
                return identifierInsightItems;
            }

            // Built-in API steps are searched before user functions, so a user function with the
            // same name as a built-in step is never shown.
            IMethod method = FindMethod(VuGenCCompletionBinding.LrStepsFakeClass, identifierExpressionResult.TrimmedExpression);

            // If no identifier match in the fake class, we use the compilation unit
            // of the current document in order to analyze match with the user-entered text.
            // This way, user-defined functions can be found.
            if (method == null)
            {
                method = FindMethod(vuGenCDefaultCompilationUnit.ProjectContent, identifierExpressionResult.TrimmedExpression);
                if (method == null)
                {
                    return identifierInsightItems;
                }
            }

            identifierInsightItems.Add(new MethodInsightItem(method));

            return identifierInsightItems;
        }

        /// <summary>
        /// Finds the method.
        /// </summary>
        /// <param name="projectContent">Content of the project.</param>
        /// <param name="methodName">Name of the method.</param>
        /// <returns></returns>
        private static IMethod FindMethod(IProjectContent projectContent, String methodName)
        {
            if (projectContent == null || String.IsNullOrWhiteSpace(methodName))
            {
                return null;
            }

            // Returns the first matching class in enumeration order; overloads or duplicate names
            // after that are ignored.
            foreach (IClass classObj in projectContent.Classes)
            {
                var match = FindMethod(classObj, methodName);
                if (match != null)
                {
                    return match;
                }
            }

            return null;
        }

        /// <summary>
        /// Finds the method.
        /// </summary>
        /// <param name="classObj">The class object.</param>
        /// <param name="methodName">Name of the method.</param>
        /// <returns></returns>
        private static IMethod FindMethod(IClass classObj, String methodName)
        {
            foreach (IMethod methodObj in classObj.Methods)
            {
                // Case-sensitive comparison (ignoreCase is false), matching C naming.
                if (String.Compare(methodObj.Name, methodName, false) == 0)
                {
                    return methodObj;
                }
            }

            return null;
        }
    }
}
