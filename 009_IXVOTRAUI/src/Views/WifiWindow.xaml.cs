/*
 * Loads the window's XAML, then sets the inherited _ViewModel to a WifiViewModel.
 */
using Framework;
using IXVOTRA.UI.ViewModels;

namespace IXVOTRA.UI.Views
{
    public partial class WifiWindow : SettingWindow
    {
        public WifiWindow() : base(false)
        {
            InitializeComponent();
            _ViewModel = new WifiViewModel();
        }
    }
}
