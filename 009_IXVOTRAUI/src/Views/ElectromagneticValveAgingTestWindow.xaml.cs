/*
 * Loads the window's XAML, then sets the inherited _ViewModel to a new
 * ElectromagneticValveAgingTestViewModel.
 */
using Framework;
using IXVOTRA.UI.ViewModels;

namespace IXVOTRA.UI.Views
{
    public partial class ElectromagneticValveAgingTestWindow : SettingWindow
    {
        public ElectromagneticValveAgingTestWindow() : base(false)
        {
            InitializeComponent();
            _ViewModel = new ElectromagneticValveAgingTestViewModel();
        }
    }
}
