using System;
using System.Collections.Generic;
using System.Linq;
using ICSharpCode.SharpDevelop.Dom;
using ICSharpCode.SharpDevelop.Dom.NRefactoryResolver;
using ICSharpCode.SharpDevelop.Editor.CodeCompletion;
using IXVEVO.LR.VuGen.Dom.VuGenC;
using IXVEVO.LR.Vugen.FrontEnd.CoreAddins.VuGenCBinding.ResolveResultHandling;
using IXVEVO.Utt.Parser.Interfaces;

namespace IXVEVO.LR.Vugen.FrontEnd.CoreAddins.VuGenCBinding
{
    /// <summary>
    /// Resolver for C scripts: lists what can be written at a caret (C keywords, API constants, API steps, the
    /// file's functions and the variables in scope) and tells what a word is (API step, API constant or a
    /// function of the file).
    /// </summary>
    internal class VuGenCResolver : IResolver
    {
        /// <summary>
        /// Completion items at the caret: the C keywords, the API constants, the API steps, the file's functions,
        /// its global variables and the parameters and variables of the function around the caret. A name is
        /// listed once, by its first kind in that order.
        /// </summary>
        public List<ICompletionItem> CtrlSpace(int caretLine, int caretColumn, ParseInformation parseInformation, string fileContent)
        {
            var items = new List<ICompletionItem>();
            var names = new HashSet<string>(StringComparer.Ordinal);
            AddItems(items, names, VuGenCKeywordsProvider.AnsiCKeywords.Select(keyword => keyword.Name), "C keyword");
            AddItems(items, names, VuGenCKeywordsProvider.LrApiConstants.Select(constant => constant.Name), "API constant");
            AddItems(items, names, VuGenCCompletionBinding.LrStepsFakeClass.Methods.Select(step => step.Name), "API step");

            VuGenCompilationUnit compilationUnit = GetCompilationUnit(parseInformation);
            if (compilationUnit == null)
            {
                return items;
            }

            AddItems(items, names, compilationUnit.RootClass.Methods.Select(function => function.Name), "Function");
            AddItems(items, names, compilationUnit.GlobalVariables.Keys, "Global variable");

            IUttMethod function = GetFunctionAt(compilationUnit, caretLine, caretColumn);
            if (function != null)
            {
                AddItems(items, names, function.Parameters.Select(parameter => parameter.Name), "Parameter");
                AddItems(items, names, function.Variables.Keys, "Local variable");
            }

            return items;
        }

        /// <summary>
        /// Resolves the word of the expression: an API step gives LrApiStepResolveResult, an API constant
        /// LrApiConstantResolveResult and a function of the file VuGenCFunctionResolveResult; anything else null.
        /// </summary>
        public ResolveResult Resolve(ExpressionResult expressionResult, ParseInformation parseInfo, string fileContent)
        {
            string name = expressionResult.Expression == null ? null : expressionResult.Expression.Trim();
            if (String.IsNullOrEmpty(name))
            {
                return null;
            }

            VuGenCompilationUnit compilationUnit = GetCompilationUnit(parseInfo);
            IMember callingMember = compilationUnit == null || expressionResult.Region.IsEmpty
                ? null
                : GetFunctionAt(compilationUnit, expressionResult.Region.BeginLine, expressionResult.Region.BeginColumn);

            IClass stepsClass = VuGenCCompletionBinding.LrStepsFakeClass;
            IMethod step = stepsClass.Methods.FirstOrDefault(method => method.Name == name);
            if (step != null)
            {
                return new LrApiStepResolveResult(stepsClass, callingMember, step);
            }

            KeywordEntry constant = VuGenCKeywordsProvider.FindLrApiConstant(name);
            if (constant != null)
            {
                IField field = new DefaultField(null, constant.Name, ModifierEnum.Public, DomRegion.Empty, stepsClass);
                return new LrApiConstantResolveResult(callingMember, field);
            }

            if (compilationUnit != null)
            {
                IMethod function = compilationUnit.RootClass.Methods.FirstOrDefault(method => method.Name == name);
                if (function != null)
                {
                    return new VuGenCFunctionResolveResult(compilationUnit.RootClass, callingMember, function.ReturnType);
                }
            }

            return null;
        }

        private static VuGenCompilationUnit GetCompilationUnit(ParseInformation parseInformation)
        {
            return parseInformation == null ? null : parseInformation.CompilationUnit as VuGenCompilationUnit;
        }

        /// <summary>The function whose definition holds the position, or null.</summary>
        private static IUttMethod GetFunctionAt(VuGenCompilationUnit compilationUnit, int line, int column)
        {
            return compilationUnit.RootClass.Methods.OfType<IUttMethod>()
                .FirstOrDefault(function => function.BodyRegion.IsInside(line, column));
        }

        private static void AddItems(List<ICompletionItem> items, HashSet<string> names, IEnumerable<string> newNames, string description)
        {
            foreach (string name in newNames)
            {
                if (!String.IsNullOrEmpty(name) && names.Add(name))
                {
                    items.Add(new DefaultCompletionItem(name) { Description = description });
                }
            }
        }
    }
}
