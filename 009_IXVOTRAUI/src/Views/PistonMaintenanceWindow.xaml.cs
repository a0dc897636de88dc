/*
 * Loads the window's XAML, then sets the inherited _ViewModel to a new PistonMaintenanceViewModel.
 */
using Framework;
using IXVOTRA.UI.ViewModels;

namespace IXVOTRA.UI.Views
{
    public partial class PistonMaintenanceWindow : SettingWindow
    {
        public PistonMaintenanceWindow() : base(false)
        {
            InitializeComponent();
            _ViewModel = new PistonMaintenanceViewModel();
        }
    }
}
