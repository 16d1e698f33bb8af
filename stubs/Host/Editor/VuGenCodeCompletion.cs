// Stand-in for the script IDE's code-completion manager (IXVEVO.LR.VuGen.AddinsCommon.CodeCompletion): a
// language strategy per script language giving the completion context at an editor offset, the axes built
// from it, and the manager's own completion list for a language and axes (no templates are registered here,
// so it starts empty and the completion binding adds its items).
using System;
using System.Collections.Generic;
using ICSharpCode.SharpDevelop.Editor;
using ICSharpCode.SharpDevelop.Editor.CodeCompletion;
using IXVEVO.LR.VuGen.ServiceCore.Data.Protocol;

namespace IXVEVO.LR.VuGen.AddinsCommon.CodeCompletion
{
    public abstract class AbstractLanguageStrategy
    {
        protected AbstractLanguageStrategy(ILanguage language)
        {
            Language = language;
        }

        public ILanguage Language { get; private set; }

        /// <summary>The completion context at offset: the editor's file, or null when offset is outside its text.</summary>
        public virtual string GetContext(ITextEditor editor, int offset)
        {
            if (editor == null || offset < 0 || offset > editor.Document.TextLength) return null;
            return editor.FileName;
        }
    }

    public class DefaultLanguageStrategy : AbstractLanguageStrategy
    {
        public DefaultLanguageStrategy(ILanguage language) : base(language) { }
    }

    /// <summary>Where completion is asked for; valid when it names a context.</summary>
    public class Axes
    {
        public Axes(string context)
        {
            Context = context;
        }

        public string Context { get; private set; }

        public bool IsValid { get { return !string.IsNullOrEmpty(Context); } }
    }

    public class CodeCompletionManager
    {
        public static CodeCompletionManager Instance { get; } = new CodeCompletionManager();

        readonly Dictionary<string, AbstractLanguageStrategy> _strategies = new Dictionary<string, AbstractLanguageStrategy>(StringComparer.OrdinalIgnoreCase);

        public AbstractLanguageStrategy GetStrategy(ILanguage language)
        {
            if (language == null) throw new ArgumentNullException("language");
            lock (_strategies)
            {
                AbstractLanguageStrategy strategy;
                if (!_strategies.TryGetValue(language.Name, out strategy))
                    _strategies.Add(language.Name, strategy = new DefaultLanguageStrategy(language));
                return strategy;
            }
        }

        /// <summary>A new list for the language at the axes; null when the axes are not valid.</summary>
        public DefaultCompletionItemList GetCompletionList(ILanguage language, Axes axes)
        {
            if (language == null || axes == null || !axes.IsValid) return null;
            return new DefaultCompletionItemList();
        }
    }
}
