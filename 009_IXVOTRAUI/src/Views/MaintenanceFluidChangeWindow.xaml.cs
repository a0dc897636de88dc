/*
 * Loads the window's XAML, then sets the inherited _ViewModel to a new
 * MaintenanceFluidChangeViewModel.
 */
using Framework;
using IXVOTRA.UI.ViewModels;

namespace IXVOTRA.UI.Views
{
    public partial class MaintenanceFluidChangeWindow : SettingWindow
    {
        public MaintenanceFluidChangeWindow() : base(false)
        {
            InitializeComponent();
            _ViewModel = new MaintenanceFluidChangeViewModel();
        }
    }
}
