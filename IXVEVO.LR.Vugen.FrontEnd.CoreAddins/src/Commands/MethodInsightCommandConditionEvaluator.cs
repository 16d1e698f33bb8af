/*
 * Condition evaluator that returns true only when the service manager is initialized and the
 * configuration's MethodInsightEnabled setting is on; unlike the completion evaluator, it does not
 * check the active editor.
 */
using IXVEVO.LR.VuGen.ServiceCore;
using IXVEVO.LR.VuGen.ServiceCore.Interfaces;
using IXVEVO.Utt.CodeEditorUtils;

using ICSharpCode.Core;
using IXVEVO.Utt.Logger;

namespace IXVEVO.LR.Vugen.FrontEnd.CoreAddins.VuGenCBinding.Commands
{
    public sealed class MethodInsightCommandConditionEvaluator : IConditionEvaluator
    {
        #region IConditionEvaluator Implementation

        public bool IsValid(object owner, Condition condition)
        {
            // GetService is called only after this initialization guard.
            if (!VuGenServiceManager.IsInitialized)
            {
                return false;
            }

            IVugenConfigurationService vugenConfigService = VuGenServiceManager.GetService<IVugenConfigurationService>();
            return vugenConfigService.CodeCompletionSettings.MethodInsightEnabled;
            
        }

        #endregion
    }
}
