/*
 * Loads the window's XAML, then sets the inherited _ViewModel to a new HeadHeightSettingViewModel.
 */
using Framework;
using IXVOTRA.UI.ViewModels;

namespace IXVOTRA.UI.Views
{
    public partial class HeadHeightSettingWindow : SettingWindow
    {
        public HeadHeightSettingWindow() : base(false)
        {
            InitializeComponent();
            _ViewModel = new HeadHeightSettingViewModel();
        }
    }
}
