/*
 * Menu command that fetches the editor's Ctrl+Space completion command binding and executes its
 * command with a null parameter, doing nothing when no binding comes back.
 */
using System.Windows.Input;
using IXVEVO.Utt.CodeEditorUtils;

using ICSharpCode.Core;

namespace IXVEVO.LR.Vugen.FrontEnd.CoreAddins.VuGenCBinding.Commands
{
    public class CtrlSpaceCompletionCommand : AbstractMenuCommand
    {
        #region AbstractMenuCommand Overrides

        public override void Run()
        {
            CommandBinding code_completion_cmd = UttCodeEditor.GetCtrlSpaceCompletionCommand();

            if (null == code_completion_cmd)
            {
                return;
            }

            code_completion_cmd.Command.Execute(null);
        }

        #endregion
    }
}
