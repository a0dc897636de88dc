/*
 * Loads the window's XAML, then sets the inherited _ViewModel to a FilteringSettingViewModel.
 */
using Framework;
using IXVOTRA.UI.ViewModels;

namespace IXVOTRA.UI.Views
{
    public partial class FilteringSettingWindow : SettingWindow
    {
        public FilteringSettingWindow() : base(false)
        {
            InitializeComponent();
            _ViewModel = new FilteringSettingViewModel();
        }
    }
}
