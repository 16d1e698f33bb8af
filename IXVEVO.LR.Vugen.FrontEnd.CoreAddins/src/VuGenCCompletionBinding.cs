/*
 * Drives C code completion in the VuGen editor, deciding per keystroke or shortcut whether to show
 * the completion list, the method insight window or a list of transaction names.
 * GetActiveCompletionData classifies the caret from the current parse. Completion is disabled in
 * comments, in files without a VuGen parse and in most strings, uses transaction mode in the
 * string argument of an end-transaction step, and is normal elsewhere. HandleKeyPress and
 * CtrlSpace act on that mode. Insight goes through the VuGenCInsightWindowHandler that the
 * constructor sets on the base class. A static class filled once with LR step methods is also
 * exposed for other completion code.
 */
using System.Collections.Generic;

using ICSharpCode.SharpDevelop;
using ICSharpCode.SharpDevelop.Dom;
using ICSharpCode.SharpDevelop.Editor;
using ICSharpCode.SharpDevelop.Editor.CodeCompletion;
using ICSharpCode.SharpDevelop.Gui;
using ICSharpCode.SharpDevelop.Services;
using IXVEVO.LR.VuGen.AddinsCommon.CodeCompletion;
using IXVEVO.LR.VuGen.Dom.VuGenC;
using IXVEVO.LR.VuGen.ServiceCore;
using IXVEVO.LR.VuGen.ServiceCore.Data.Protocol;
using IXVEVO.LR.VuGen.ServiceCore.Data.StepService;
using IXVEVO.LR.Vugen.FrontEnd.CoreAddins.VuGenCBinding.ResolveResultHandling;
using IXVEVO.LR.VuGen.ServiceCore.Interfaces;
using IXVEVO.LR.VuGen.State;
using IXVEVO.Utt.Parser.Interfaces;

namespace IXVEVO.LR.Vugen.FrontEnd.CoreAddins.VuGenCBinding
{
    class VuGenCCompletionBinding : DefaultCodeCompletionBinding, IUttCodeCompletionBinding, ICodeCompletionBinding
    {
        private readonly IVuGenCInsightWindowHandler _vugenInsightWindowHandler;

        private static readonly LanguageProperties _language = new VugenCLanguageProperties();
        private static LrStepsFakeCompilationUnit _lrStepsFakeCompilationUnit = null;

        public VuGenCCompletionBinding()
        {
            // The handler goes into the base field so inherited calls such as
            // InsightRefreshOnComma use it. It is also kept under its VuGen interface for
            // initialising and highlighting windows.
            insightHandler = new VuGenCInsightWindowHandler();

            _vugenInsightWindowHandler = (IVuGenCInsightWindowHandler)insightHandler;
        }

        #region Common overriden part
        /// <summary>
        /// Looked up by name from the protocol service on every access rather than cached.
        /// </summary>
        internal static ILanguage CLanguage
        {
            get
            {
                return VuGenServiceManager.GetService<IProtocolService>().GetLanguageByName("C");
            }
        }

        /// <summary>
        /// Nothing is handled while completion is disabled at the caret. Only Disabled is tested,
        /// so in TransactionNames mode typed characters take the same paths as in normal code.
        /// Returning None lets the editor insert the key itself.
        /// </summary>
        public override CodeCompletionKeyPressResult HandleKeyPress(ITextEditor editor, char ch)
        {
            CompletionData activeCompletionData = GetActiveCompletionData(editor);
            if (activeCompletionData.Mode == CompletionMode.Disabled)
            {
                return CodeCompletionKeyPressResult.None;
            }
            switch (ch)
            {
                case '(':
                    return ProcessOpeningParenthesis(editor);
                case ',':
                    // Keeps the comma from being typed only when the insight handler refreshes on it.
                    if (RefreshInsightWindow(editor))
                    {
                        return CodeCompletionKeyPressResult.EatKey;
                    }
                    return CodeCompletionKeyPressResult.None;
                // '>' and '.' never trigger member completion here; the key is typed normally.
                case '>':
                    return CodeCompletionKeyPressResult.None;
                case '.':
                    return CodeCompletionKeyPressResult.None;
                default:
                    // Letters, digits and underscore open the completion list when completion
                    // while typing is on, but not while text is selected.
                    if (CanAutoComplete(ch))
                    {
                        if (editor.SelectionLength > 0)
                        {
                            return CodeCompletionKeyPressResult.None;
                        }

                        ShowCompletionWindow(editor);
                        return CodeCompletionKeyPressResult.Completed;
                    }
                    break;
            }
            return CodeCompletionKeyPressResult.None;
        }

        /// <summary>
        /// Runs when '(' is typed. An end-transaction step gets the transaction list, and any other
        /// identifier gets method insight if it is available.
        /// </summary>
        private CodeCompletionKeyPressResult ProcessOpeningParenthesis(ITextEditor editor)
        {
            // Check for opening parenthesis
            VuGenCExpressionResult identifierExpressionResult =
                VuGenCExpressionFinder.FindMethodIdentifierBeforeOpeningBrace(editor, true);
            // For an end-transaction step the parenthesis and an opening quote are inserted here,
            // and the caret is left just after the quote.
            if (CanShowTransactionList(identifierExpressionResult))
            {
                // Example: with the caret at offset 100, the parenthesis and quote occupy 100 and
                // 101, and the caret moves to 102, inside the new string.
                int offset = editor.Caret.Offset;
                editor.Document.Insert(offset, "(\"");
                editor.Caret.Offset = offset + 2;

                ShowTransactionsList(editor, identifierExpressionResult);
                // The '(' was already inserted above, so this result keeps the editor from
                // inserting it a second time.
                return CodeCompletionKeyPressResult.CompletedIncludingKeyPress;
            }
            if (ShowInsightWindow(editor, true, identifierExpressionResult))
            {
                return CodeCompletionKeyPressResult.Completed;
            }
            return CodeCompletionKeyPressResult.None;
        }

        /// <summary>
        /// Insight needs the global code-completion switch, the inherited method-insight flag and
        /// the insight option all on.
        /// </summary>
        private bool IsInsightEnabled
        {
            get
            {
                return CodeCompletionOptions.EnableCodeCompletion
                    && base.EnableMethodInsight
                    && CodeCompletionOptions.InsightEnabled;
            }
        }

        /// <summary>
        /// Shows nothing and returns false when insight is off, no identifier precedes the
        /// parenthesis, the provider has no items for it, or the editor opens no window. On success
        /// the handler is initialised with the identifier before any highlighting. A window opened
        /// by typing '(' is left as is, while one opened from the shortcut gets its parameter
        /// highlighted at once.
        /// </summary>
        private bool ShowInsightWindow(ITextEditor editor,
            bool isOpenParenthesisTyped, VuGenCExpressionResult identifierExpressionResult)
        {
            if (!IsInsightEnabled || identifierExpressionResult.IsEmpty)
            {
                return false;
            }

            VuGenCMethodInsightProvider methodInsightProvider = new VuGenCMethodInsightProvider(editor);
            ICollection<IInsightItem> items = methodInsightProvider.ProvideInsight(identifierExpressionResult);

            if (items.Count == 0)
            {
                return false;
            }

            IInsightWindow window = editor.ShowInsightWindow(items);
            if (window == null)
            {
                return false;
            }
            _vugenInsightWindowHandler.InitializeOpenedInsightWindow(editor, window, identifierExpressionResult);
            
            if (!isOpenParenthesisTyped)
            {
                _vugenInsightWindowHandler.HighlightParameter(window);
            }

            return true;
        }

        /// <summary>
        /// Passes false as the finder's second argument, unlike the '(' path, which passes true.
        /// The identifier comes back through the out parameter so the caller can store it in the
        /// completion data.
        /// </summary>
        private static bool CanShowTransactionList(ITextEditor editor, out VuGenCExpressionResult identifierExpressionResult)
        {
            identifierExpressionResult =
                VuGenCExpressionFinder.FindMethodIdentifierBeforeOpeningBrace(editor, false);
            return CanShowTransactionList(identifierExpressionResult);
        }

        /// <summary>
        /// An empty result means no identifier was found, so no transaction list is offered.
        /// </summary>
        private static bool CanShowTransactionList(VuGenCExpressionResult identifierExpressionResult)
        {
            if(identifierExpressionResult.IsEmpty)
            {
                return false;
            }

            return TransactionCompletionItemsProvider.IsEndTransactionStep(identifierExpressionResult.TrimmedExpression);
        }

        /// <summary>
        /// A new provider is built on every call and given the identifier, so it can narrow the
        /// start-transaction names. Always returns true, and callers ignore the value.
        /// </summary>
        private bool ShowTransactionsList(ITextEditor editor, VuGenCExpressionResult identifierExpressionResult)
        {
            TransactionCompletionItemsProvider transactionProvider =
                new TransactionCompletionItemsProvider(_language);
            transactionProvider.ActiveExpressionResult = identifierExpressionResult;
            transactionProvider.ShowCompletion(editor);
            return true;
        }

        /// <summary>
        /// Runs only when insight is enabled and refreshing on comma is configured; the refreshed
        /// window from the out parameter is not used further.
        /// </summary>
        private bool RefreshInsightWindow(ITextEditor editor)
        {
            if (!IsInsightEnabled || !CodeCompletionOptions.InsightRefreshOnComma)
            {
                return false;
            }

            IInsightWindow insightWindow;
            return insightHandler.InsightRefreshOnComma(editor, ',', out insightWindow);
        }

        private bool CanAutoComplete(char ch)
        {
            return CodeCompletionOptions.CompleteWhenTyping
                && (char.IsLetterOrDigit(ch) || ch == '_');
        }

        /// <summary>
        /// Keywords never get special handling from this binding.
        /// </summary>
        public override bool HandleKeyword(ITextEditor editor, string word)
        {
            return false;
        }

        /// <summary>
        /// Ctrl+Space does nothing outside the design state. In TransactionNames mode the
        /// identifier stored in the completion data is reused rather than searched again.
        /// </summary>
        public override bool CtrlSpace(ITextEditor editor)
        {
            if (!VugenStateManager.StateIsDesign)
            {
                return false;
            }

            CompletionData activeCompletionData = GetActiveCompletionData(editor);
            switch (activeCompletionData.Mode)
            {
                case CompletionMode.Disabled:
                    {
                        return false;
                    }
                case CompletionMode.Normal:
                    {
                        ShowCompletionWindow(editor);
                        return true;
                    }
                case CompletionMode.TransactionNames:
                    {
                        ShowTransactionsList(editor, activeCompletionData.ExpressionResult);
                        return true;
                    }
            }

            return false;
        }

        /// <summary>
        /// Merges the list that the completion manager builds for the C language at the caret's
        /// context with the resolver's items for the caret line and column. It stops without
        /// showing anything when the strategy yields no context string or the Axes built from it
        /// are invalid. The list is sorted once, after the resolver items are added, so both
        /// sources interleave.
        /// </summary>
        private void ShowCompletionWindow(ITextEditor editor)
        {
            AbstractLanguageStrategy abstractLanguageStrategy
                = CodeCompletionManager.Instance.GetStrategy(CLanguage);

            string fileName = abstractLanguageStrategy.GetContext(editor, editor.Caret.Offset);
            if (fileName == null)
            {
                return;
            }

            Axes axes = new Axes(fileName);
            if (!axes.IsValid)
            {
                return;
            }

            DefaultCompletionItemList codeCompletionList
                = CodeCompletionManager.Instance.GetCompletionList(CLanguage, axes);

            // Create custom codecompletionitems (typically for templates).
            VuGenCResolver resolver = new VuGenCResolver();

            List<ICompletionItem> completionItemList = resolver.
                CtrlSpace(editor.Caret.Line, editor.Caret.Column,
                    ParserService.GetParseInformation(editor.FileName), string.Empty);

            codeCompletionList.Items.AddRange(completionItemList);
            codeCompletionList.SortItems();

            editor.ShowCompletionWindow(codeCompletionList);
        }

        /// <summary>
        /// The checks run in order. Completion is disabled when there is no existing parse, when
        /// the compilation unit is of another type, or when the caret is in a comment. Inside a
        /// string, only the argument of an end-transaction step enables transaction names, and
        /// other strings stay disabled. Everywhere else completion is normal.
        /// </summary>
        private CompletionData GetActiveCompletionData(ITextEditor editor)
        {
            ParseInformation parseInfo = ParserService.GetExistingParseInformation(editor.FileName);
            if (parseInfo == null)
            {
                return CompletionData.DisabledCompletion;
            }

            VuGenCompilationUnit compilationUnit
                = parseInfo.CompilationUnit as VuGenCompilationUnit;
            if (compilationUnit == null)
            {
                return CompletionData.DisabledCompletion;
            }

            int caretLine = editor.Caret.Line;
            int caretColumn = editor.Caret.Column;

            if (compilationUnit.IsInComment(caretLine, caretColumn))
            {
                return CompletionData.DisabledCompletion;
            }

            if (compilationUnit.IsInString(caretLine, caretColumn))
            {
                VuGenCExpressionResult identifierExpressionResult;
                if (CanShowTransactionList(editor, out identifierExpressionResult))
                {
                    return CompletionData.CreateTransactionCompletionData(identifierExpressionResult);
                }
                return CompletionData.DisabledCompletion;
            }

            return CompletionData.NormalCompletion;
        }

        /// <summary>
        /// A new finder is created on each call.
        /// </summary>
        internal static IExpressionFinder GetExpressionFinder(string fileName)
        {
            return new VuGenCExpressionFinder(fileName);
        }

        /// <summary>
        /// Templates are turned off, and the caller decides whether an existing expression may be
        /// completed.
        /// </summary>
        internal static CtrlSpaceCompletionItemProvider
            GetCtrlSpaceProvider(bool allowCompleteExistingExpression)
        {
            return new VuGenCCtrlSpaceCompletionItemProvider(_language)
            {
                AllowCompleteExistingExpression = allowCompleteExistingExpression,
                ShowTemplates = false
            };
        }
        #endregion

        #region Method insight
        /// <summary>
        /// Opens insight for the identifier before the opening parenthesis without a '(' being
        /// typed, so the current parameter is highlighted.
        /// </summary>
        public bool CtrlShiftSpace(ITextEditor editor)
        {
            VuGenCExpressionResult identifierExpressionResult =
                VuGenCExpressionFinder.FindMethodIdentifierBeforeOpeningBrace(editor, false);
            return ShowInsightWindow(editor, false, identifierExpressionResult);
        }
        #endregion

        #region LrStepsFake
        /// <summary>
        /// Built on first access and kept in a static field for later calls. The methods come from
        /// the script active at that moment and are not refreshed, so if no script was active then,
        /// the class keeps no methods.
        /// </summary>
        public static IClass LrStepsFakeClass
        {
            get
            {
                if (_lrStepsFakeCompilationUnit == null)
                {
                    _lrStepsFakeCompilationUnit = new LrStepsFakeCompilationUnit();
                    LrStepsFakeMethodsFiller.FillLrMethods(_lrStepsFakeCompilationUnit.RootClass);
                }

                return _lrStepsFakeCompilationUnit.RootClass;
            }
        }
        #endregion

        /// <summary>
        /// Pairs a completion mode with the identifier found before the parenthesis; only
        /// TransactionNames data carries a non-empty identifier.
        /// </summary>
        private class CompletionData
        {
            public CompletionData(CompletionMode mode) :this(mode, VuGenCExpressionResult.Empty)
            {}

            public CompletionData(CompletionMode mode, VuGenCExpressionResult expressionResult)
            {
                Mode = mode;
                ExpressionResult = expressionResult;
            }

            public CompletionMode Mode{get; private set;}
            public VuGenCExpressionResult ExpressionResult{get; private set;}

            /// <summary>
            /// Shared instances whose private setters keep them unchanged after creation.
            /// </summary>
            public static readonly CompletionData DisabledCompletion 
                = new CompletionData(CompletionMode.Disabled);

            public static readonly CompletionData NormalCompletion 
                = new CompletionData(CompletionMode.Normal);

            public static CompletionData CreateTransactionCompletionData(VuGenCExpressionResult expressionResult)
            {
                return new CompletionData(CompletionMode.TransactionNames, expressionResult);
            }

        }

        private enum CompletionMode
        {
            Disabled,
            Normal,
            TransactionNames
        }
    }
}
