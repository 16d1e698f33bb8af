/*
 * Option panel that mirrors the configuration service's EnableCLanguageParser setting in the
 * enableCLanguage check box: loading copies the setting into the box, and saving writes the box
 * back to the setting.
 */
using System.Windows.Controls;
using IXVEVO.Utt.CommonControls;
using IXVEVO.LR.VuGen.ServiceCore;
using IXVEVO.LR.VuGen.ServiceCore.Interfaces;

namespace IXVEVO.LR.Vugen.FrontEnd.CoreAddins.VuGenCBinding.Parser.UI
{
    /// <summary>
    /// Interaction logic for ParserOptions.xaml
    /// </summary>
    public partial class ParserOptions : UttOptionPanel
    {
        public ParserOptions()
        {
            InitializeComponent();
        }

        public override void LoadOptions()
        {
          base.LoadOptions();
          IVugenConfigurationService configurationService = VuGenServiceManager.GetService<IVugenConfigurationService>();      
          // The base load runs first, then the box is set from the service fetched again on each
          // call.
          enableCLanguage.IsChecked = configurationService.Parser.EnableCLanguageParser;
        }

        public override bool SaveOptions()
        {
            IVugenConfigurationService configurationService = VuGenServiceManager.GetService<IVugenConfigurationService>();
            // The setting is written before the base save runs, and the base result is what the
            // caller receives.
            configurationService.Parser.EnableCLanguageParser = (bool)enableCLanguage.IsChecked;
            return base.SaveOptions();
        }
    }
}
