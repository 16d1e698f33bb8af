// Stand-in for the IDE framework's option panel base (IXVEVO.Utt.CommonControls.UttOptionPanel): a WPF
// control the options dialog asks to load its settings when shown and to save them on OK.
using System.Windows.Controls;

namespace IXVEVO.Utt.CommonControls
{
    public class UttOptionPanel : UserControl
    {
        /// <summary>Called when the panel is shown; derived panels read their settings.</summary>
        public virtual void LoadOptions() { }

        /// <summary>Called on OK; derived panels write their settings. False keeps the dialog open.</summary>
        public virtual bool SaveOptions() => true;
    }
}
