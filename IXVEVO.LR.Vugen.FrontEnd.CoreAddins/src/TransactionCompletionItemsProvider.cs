/*
 * Offers transaction names as completion entries inside the string argument of an end-transaction
 * step. The binding first sets ActiveExpressionResult to the step name before the parenthesis,
 * then shows completion. CtrlSpace maps that name to the matching start-transaction step names,
 * asks the step service for those transactions, and lists the first argument of each.
 * IsEndTransactionStep lets the binding decide when this mode applies.
 */
using System.Collections.Generic;
using ICSharpCode.SharpDevelop.Dom;
using ICSharpCode.SharpDevelop.Dom.NRefactoryResolver;
using ICSharpCode.SharpDevelop.Editor;
using IXVEVO.LR.VuGen.ServiceCore;
using IXVEVO.LR.VuGen.ServiceCore.Interfaces;
using IXVEVO.LR.VuGen.ServiceCore.Data.StepService;
using IXVEVO.LR.Vugen.Common;
using IXVEVO.Utt.Common.Exceptions;

namespace IXVEVO.LR.Vugen.FrontEnd.CoreAddins.VuGenCBinding
{
    internal class TransactionCompletionItemsProvider : VuGenCCtrlSpaceCompletionItemProvider
    {
        /// <summary>
        /// Index-aligned with _transactionStepNames: the end step at position i pairs with the
        /// start step at position i, and GetStartTransactionStepNames depends on that order.
        /// </summary>
        private static readonly List<string> _endTransactionStepNames =
            new List<string>
                {
                    StepNames.SpessialSteps.PrefixWithUnderscore + StepNames.SpessialSteps.EndTransaction,
                    StepNames.SpessialSteps.PrefixWithUnderscore + StepNames.SpessialSteps.EndSubTransaction,
                    StepNames.SpessialSteps.PrefixWithUnderscore + StepNames.SpessialSteps.EndTransactionInstance
                };

        private static readonly List<string> _transactionStepNames =
            new List<string>
                {
                    StepNames.SpessialSteps.PrefixWithUnderscore + StepNames.SpessialSteps.StartTransaction,
                    StepNames.SpessialSteps.PrefixWithUnderscore + StepNames.SpessialSteps.StartSubTransaction,
                    StepNames.SpessialSteps.PrefixWithUnderscore + StepNames.SpessialSteps.StartTransactionInstance
                };

        private VuGenCExpressionResult _activeExpressionResult;

        public TransactionCompletionItemsProvider(LanguageProperties language)
            : base(language)
        {}

        public TransactionCompletionItemsProvider(LanguageProperties language, ExpressionContext context)
            : base(language, context)
        {}

        internal VuGenCExpressionResult ActiveExpressionResult
        {
            get { return _activeExpressionResult;}
            set { _activeExpressionResult = value;}
        }

        /// <summary>
        /// Reads the trimmed identifier held in ActiveExpressionResult, which must be set before
        /// this runs. If the identifier is the second end name, the result is a new list holding
        /// only the second start name. If it matches no end name, the shared static list of all
        /// three start names is returned, and callers must not modify it.
        /// </summary>
        private List<string> GetStartTransactionStepNames()
        {
            string lastMethodName = _activeExpressionResult.TrimmedExpression;
            int endTransactionStepIndex = _endTransactionStepNames.IndexOf(lastMethodName);
            if(endTransactionStepIndex == -1)
            {
                return _transactionStepNames;
            }
            return new List<string> { _transactionStepNames[endTransactionStepIndex] };
        }

        protected override List<ICompletionEntry> CtrlSpace(
            ICSharpCode.SharpDevelop.Editor.ITextEditor editor, ExpressionContext context)
        {
            IStepService stepService = VuGenServiceManager.GetService<IStepService>();
            if (stepService == null)
            {
                throw new UttException("Cannot get an instance of IStepService.", null);
            }
            List<ICompletionEntry> result = new List<ICompletionEntry>();

            List<string> stepNames = GetStartTransactionStepNames();
            // Only transactions whose call has at least one parameter contribute, and the first
            // parameter's value becomes the keyword. With no matching transactions the result is
            // an empty list, not null.
            foreach(IStepModel transaction in stepService.GetTransactions(stepNames))
            {
                FunctionCallParametersList parameters = transaction.FunctionCall.Signature.Parameters;
                if(parameters == null || parameters.Count == 0)
                {
                    continue;
                }

                result.Add( new KeywordEntry(parameters[0].Value));
            }
            return result;
        }

        /// <summary>
        /// The match is exact and case-sensitive, so the name must already be trimmed and spelled
        /// as in the list.
        /// </summary>
        public static bool IsEndTransactionStep(string stepName)
        {
            return _endTransactionStepNames.Contains(stepName);
        }
    }
}
