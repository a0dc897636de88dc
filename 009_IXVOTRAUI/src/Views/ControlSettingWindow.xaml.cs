/*
 * Loads the window's XAML, then sets the inherited _ViewModel to a ControlSettingViewModel.
 */
using Framework;
using IXVOTRA.UI.ViewModels;

namespace IXVOTRA.UI.Views
{
    public partial class ControlSettingWindow : SettingWindow
    {
        public ControlSettingWindow() : base(false)
        {
            InitializeComponent();
            _ViewModel = new ControlSettingViewModel();
        }
    }
}
