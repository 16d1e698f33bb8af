/*
 * Condition evaluator that returns true only when the active editor supports code completion, the
 * service manager is initialized, and the configuration's EnableCodeCompletion setting is on.
 */
using IXVEVO.LR.VuGen.ServiceCore;
using IXVEVO.LR.VuGen.ServiceCore.Interfaces;
using IXVEVO.Utt.CodeEditorUtils;
using ICSharpCode.Core;

namespace IXVEVO.LR.Vugen.FrontEnd.CoreAddins.VuGenCBinding.Commands
{
    public class CodeCompletionCommandsAvailabilityEvaluator : IConditionEvaluator
    {
        #region IConditionEvaluator Implementation

        public bool IsValid(object owner, Condition condition)
        {
            bool supported = UttCodeEditor.IsCodeCompletionSupportedInActiveEditor();

            // The editor check runs first, and GetService is reached only once the service manager
            // reports it is initialized.
            if ((!supported) || (!VuGenServiceManager.IsInitialized))
            {
                return false;
            }

            IVugenConfigurationService vugenConfigService = VuGenServiceManager.GetService<IVugenConfigurationService>();
            return vugenConfigService.CodeCompletionSettings.EnableCodeCompletion;
        }

        #endregion
    }
}
