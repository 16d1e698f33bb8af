/*
 * Base completion provider for VuGen C: it reduces the expression at the caret to the word before
 * it, or to nothing, and leaves entry lists to subclasses such as
 * TransactionCompletionItemsProvider.
 */
using System;
using System.Collections.Generic;
using ICSharpCode.AvalonEdit.CodeCompletion;
using ICSharpCode.SharpDevelop.Dom;
using ICSharpCode.SharpDevelop.Dom.NRefactoryResolver;
using ICSharpCode.SharpDevelop.Editor;
using ICSharpCode.SharpDevelop.Editor.AvalonEdit;
using ICSharpCode.SharpDevelop.Editor.CodeCompletion;
using ICSharpCode.SharpDevelop.Gui;
using ICSharpCode.SharpDevelop.Util;
using IXVEVO.LR.VuGen.ServiceCore;
using IXVEVO.LR.VuGen.ServiceCore.Interfaces;
using IXVEVO.LR.VuGen.ServiceCore.Data.StepService;

namespace IXVEVO.LR.Vugen.FrontEnd.CoreAddins.VuGenCBinding
{
    internal class VuGenCCtrlSpaceCompletionItemProvider : CtrlSpaceCompletionItemProvider
    {
        public VuGenCCtrlSpaceCompletionItemProvider(LanguageProperties language)
        {
            InitProvider(language);
        }
        public VuGenCCtrlSpaceCompletionItemProvider(LanguageProperties language, ExpressionContext context)
            :base(context)
        {
            InitProvider(language);
        }

        /// <summary>
        /// Only checks the argument and does not keep the language, so a null language fails at
        /// construction.
        /// </summary>
        private void InitProvider(LanguageProperties language)
        {
            if (language == null)
            {
                throw new ArgumentNullException("language");
            }
        }

        /// <summary>
        /// The word is kept only if its last character is a letter, digit or underscore. For
        /// example, a word ending in '.' or made only of whitespace becomes empty. The context is
        /// always global.
        /// </summary>
        public override ExpressionResult GetExpression(ITextEditor editor)
        {
            string word = DocumentUtilitites.GetWordBeforeCaret(editor);
            // remove special characters
            if (string.IsNullOrWhiteSpace(word))
            {
                word = string.Empty;
            }
            else
            {
                char lastChar = word[word.Length - 1];
                if (!char.IsLetterOrDigit(lastChar) && lastChar != '_')
                {
                    word = String.Empty;
                }
            }

            return new ExpressionResult(word, ExpressionContext.Global);
        }

        /// <summary>
        /// Returns null rather than entries; subclasses override this to supply them.
        /// </summary>
        protected override List<ICompletionEntry> CtrlSpace(
            ITextEditor editor, ExpressionContext context)
        {
            return null;
        }
    }
}
