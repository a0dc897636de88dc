/*
 * Loads the window's XAML, then sets the inherited _ViewModel to a WifiListViewModel.
 */
using Framework;
using IXVOTRA.UI.ViewModels;

namespace IXVOTRA.UI.Views
{
    public partial class WifiListWindow : SettingWindow
    {
        public WifiListWindow() : base(false)
        {
            InitializeComponent();
            _ViewModel = new WifiListViewModel();
        }
    }
}
