/*
 * Loads the window's XAML, then sets the inherited _ViewModel to a new SystemTimeSettingViewModel.
 */
using Framework;
using IXVOTRA.UI.ViewModels;

namespace IXVOTRA.UI.Views
{
    public partial class SystemTimeSettingWindow : SettingWindow
    {
        public SystemTimeSettingWindow() : base(false)
        {
            InitializeComponent();
            _ViewModel = new SystemTimeSettingViewModel();
        }
    }
}
