using ICSharpCode.SharpDevelop.Editor;
using ICSharpCode.SharpDevelop.Editor.CodeCompletion;

namespace IXVEVO.LR.Vugen.FrontEnd.CoreAddins.VuGenCBinding
{
    /// <summary>
    /// Keeps an opened method insight window in step with the editor: it follows the caret and highlights the
    /// parameter the caret is in.
    /// </summary>
    internal interface IVuGenCInsightWindowHandler
    {
        /// <summary>Highlights the parameter under the caret, counted by the commas after the '('.</summary>
        void HighlightParameter(IInsightWindow window);

        void HighlightParameter(IInsightWindow window, int index);

        /// <summary>Takes over a window opened just after a typed '('.</summary>
        void InitializeOpenedInsightWindow(ITextEditor editor, IInsightWindow insightWindow);

        /// <summary>Takes over a window opened for the given method identifier.</summary>
        void InitializeOpenedInsightWindow(ITextEditor editor, IInsightWindow insightWindow, VuGenCExpressionResult identifierExpressionResult);
    }
}
