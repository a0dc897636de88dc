/*
 * Loads the window's XAML, then uses the ConfigBrowseViewModel the caller already built as its
 * _ViewModel.
 */
using Framework;
using IXVOTRA.UI.ViewModels;

namespace IXVOTRA.UI.Views
{
    public partial class ConfigBrowseWindow : SettingWindow
    {
        public ConfigBrowseWindow(ConfigBrowseViewModel viewModel) : base(false)
        {
            InitializeComponent();
            _ViewModel = viewModel;
        }
    }
}
