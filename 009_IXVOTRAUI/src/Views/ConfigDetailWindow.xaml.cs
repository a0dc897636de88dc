/*
 * Loads the window's XAML, then uses the ConfigDetailViewModel the caller already built as its
 * _ViewModel.
 */
using Framework;
using IXVOTRA.UI.ViewModels;

namespace IXVOTRA.UI.Views
{
    public partial class ConfigDetailWindow : SettingWindow
    {
        public ConfigDetailWindow(ConfigDetailViewModel viewModel) : base(false)
        {
            InitializeComponent();
            _ViewModel = viewModel;
        }
    }
}
