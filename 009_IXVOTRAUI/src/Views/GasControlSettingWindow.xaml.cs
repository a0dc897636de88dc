/*
 * Loads the window's XAML, then sets the inherited _ViewModel to a new GasControlSettingViewModel.
 */
using Framework;
using IXVOTRA.UI.ViewModels;

namespace IXVOTRA.UI.Views
{
    public partial class GasControlSettingWindow : SettingWindow
    {
        public GasControlSettingWindow() : base(false)
        {
            InitializeComponent();
            _ViewModel = new GasControlSettingViewModel();
        }
    }
}
