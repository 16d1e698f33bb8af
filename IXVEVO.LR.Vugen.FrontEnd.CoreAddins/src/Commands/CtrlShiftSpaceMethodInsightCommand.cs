/*
 * Menu command that fetches the editor's Ctrl+Shift+Space method-insight command binding and
 * executes its command with a null parameter, doing nothing when no binding comes back.
 */
using System.Windows.Input;
using IXVEVO.Utt.CodeEditorUtils;
using ICSharpCode.Core;

namespace IXVEVO.LR.Vugen.FrontEnd.CoreAddins.VuGenCBinding.Commands
{
    public class CtrlShiftSpaceMethodInsightCommand : AbstractMenuCommand
    {
        #region AbstractMenuCommand Overrides

        public override void Run()
        {
            CommandBinding method_insight_cmd = UttCodeEditor.GetCtrlShiftSpaceMethodInsightCommand();

            if (null == method_insight_cmd)
            {
                return;
            }

            method_insight_cmd.Command.Execute(null);
        }

        #endregion
    }
}
