/*
 * Loads the window's XAML, then sets the inherited _ViewModel to a VoiceViewModel.
 */
using Framework;
using IXVOTRA.UI.ViewModels;

namespace IXVOTRA.UI.Views
{
    public partial class VoiceWindow : SettingWindow
    {
        public VoiceWindow() : base(false)
        {
            InitializeComponent();
            _ViewModel = new VoiceViewModel();
        }
    }
}
