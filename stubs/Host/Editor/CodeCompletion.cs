// Stand-in for the SharpDevelop code-completion API: completion items, lists and windows, insight items and
// windows, the completion binding base, the Ctrl+Space item provider and the code-completion options.
using System;
using System.Collections.Generic;
using System.Linq;
using ICSharpCode.SharpDevelop.Dom;
using IXVEVO.LR.VuGen.ServiceCore;
using IXVEVO.LR.VuGen.ServiceCore.Interfaces;

namespace ICSharpCode.SharpDevelop.Editor.CodeCompletion
{
    public interface ICompletionItem
    {
        string Text { get; }
        string Description { get; }
    }

    public class DefaultCompletionItem : ICompletionItem
    {
        public DefaultCompletionItem(string text)
        {
            Text = text;
        }

        public string Text { get; private set; }
        public string Description { get; set; }

        public override string ToString() { return Text; }
    }

    public interface ICompletionItemList
    {
        IEnumerable<ICompletionItem> Items { get; }
        int PreselectionLength { get; }
    }

    public class DefaultCompletionItemList : ICompletionItemList
    {
        readonly List<ICompletionItem> _items = new List<ICompletionItem>();

        public List<ICompletionItem> Items { get { return _items; } }
        IEnumerable<ICompletionItem> ICompletionItemList.Items { get { return _items; } }

        /// <summary>Length of the text before the caret that the list completes.</summary>
        public int PreselectionLength { get; set; }

        /// <summary>Sorts by text, ignoring case first.</summary>
        public void SortItems()
        {
            _items.Sort((a, b) =>
            {
                int c = string.Compare(a.Text, b.Text, StringComparison.OrdinalIgnoreCase);
                return c != 0 ? c : string.CompareOrdinal(a.Text, b.Text);
            });
        }
    }

    public interface ICompletionListWindow
    {
        ICompletionItemList List { get; }
        void Close();
    }

    public interface IInsightItem
    {
        object Header { get; }
    }

    /// <summary>Shows a method's parameter names; the one at HighlightParameter is marked with '[' ']'.</summary>
    public class MethodInsightItem : IInsightItem
    {
        public MethodInsightItem(IMethod entity)
        {
            if (entity == null) throw new ArgumentNullException("entity");
            Entity = entity;
        }

        public IMethod Entity { get; private set; }
        public int HighlightParameter { get; set; }

        public object Header
        {
            get
            {
                var parts = Entity.Parameters.Select((p, i) => i == HighlightParameter ? "[" + p.Name + "]" : p.Name);
                return Entity.Name + "(" + string.Join(", ", parts) + ")";
            }
        }

        public override string ToString() { return (string)Header; }
    }

    public interface IInsightWindow
    {
        IList<IInsightItem> Items { get; }
        IInsightItem SelectedItem { get; set; }
        int StartOffset { get; set; }
        int EndOffset { get; set; }
        void Close();
        event EventHandler<TextChangeEventArgs> DocumentChanged;
        event EventHandler CaretPositionChanged;
    }

    public interface IInsightWindowHandler
    {
        bool InsightRefreshOnComma(ITextEditor editor, char ch, out IInsightWindow insightWindow);
    }

    public enum CodeCompletionKeyPressResult
    {
        /// <summary>Nothing done; the editor types the key.</summary>
        None,
        /// <summary>Completion shown; the editor types the key too.</summary>
        Completed,
        /// <summary>Completion shown and the key dealt with: the editor does not type it.</summary>
        CompletedIncludingKeyPress,
        /// <summary>The editor does not type the key.</summary>
        EatKey
    }

    public interface ICodeCompletionBinding
    {
        CodeCompletionKeyPressResult HandleKeyPress(ITextEditor editor, char ch);
        bool HandleKeyword(ITextEditor editor, string word);
        bool CtrlSpace(ITextEditor editor);
    }

    public class DefaultCodeCompletionBinding : ICodeCompletionBinding
    {
        protected IInsightWindowHandler insightHandler;

        public bool EnableMethodInsight { get; set; } = true;

        /// <summary>
        /// Every key is typed with no completion in this stub, and EnableMethodInsight is never
        /// read; SharpDevelop's default binding opens method insight on '(' and member completion
        /// on '.'.
        /// </summary>
        public virtual CodeCompletionKeyPressResult HandleKeyPress(ITextEditor editor, char ch)
        {
            return CodeCompletionKeyPressResult.None;
        }

        public virtual bool HandleKeyword(ITextEditor editor, string word)
        {
            return false;
        }

        public virtual bool CtrlSpace(ITextEditor editor)
        {
            return false;
        }
    }

    /// <summary>Shows the entries of CtrlSpace for the expression before the caret in a sorted completion window.</summary>
    public abstract class CtrlSpaceCompletionItemProvider
    {
        protected CtrlSpaceCompletionItemProvider() : this(ExpressionContext.Default) { }

        protected CtrlSpaceCompletionItemProvider(ExpressionContext overrideContext)
        {
            OverrideContext = overrideContext;
        }

        public ExpressionContext OverrideContext { get; private set; }
        public bool AllowCompleteExistingExpression { get; set; }
        public bool ShowTemplates { get; set; }

        public virtual ExpressionResult GetExpression(ITextEditor editor)
        {
            return new ExpressionResult(DocumentUtilitites.GetWordBeforeCaret(editor), OverrideContext);
        }

        protected abstract List<ICompletionEntry> CtrlSpace(ITextEditor editor, ExpressionContext context);

        public ICompletionListWindow ShowCompletion(ITextEditor editor)
        {
            ExpressionResult expression = GetExpression(editor);
            List<ICompletionEntry> entries = CtrlSpace(editor, expression.Context ?? OverrideContext);
            if (entries == null || entries.Count == 0)
                return null;
            var list = new DefaultCompletionItemList
            {
                PreselectionLength = expression.Expression == null ? 0 : expression.Expression.Length
            };
            foreach (ICompletionEntry entry in entries)
                list.Items.Add(new DefaultCompletionItem(entry.Name));
            list.SortItems();
            return editor.ShowCompletionWindow(list);
        }
    }

    /// <summary>
    /// The user's code-completion settings. The script IDE keeps them in its configuration service; before that
    /// service exists every option is on.
    /// </summary>
    public static class CodeCompletionOptions
    {
        static ICodeCompletionConfiguration Settings
        {
            get
            {
                var service = VuGenServiceManager.IsInitialized ? VuGenServiceManager.GetService<IVugenConfigurationService>() : null;
                return service == null ? null : service.CodeCompletionSettings;
            }
        }

        public static bool EnableCodeCompletion { get { return Settings == null || Settings.EnableCodeCompletion; } }
        public static bool CompleteWhenTyping { get { return Settings == null || Settings.CompleteWhenTyping; } }
        public static bool InsightEnabled { get { return Settings == null || Settings.MethodInsightEnabled; } }
        public static bool InsightRefreshOnComma { get { return Settings == null || Settings.InsightRefreshOnComma; } }
    }
}
