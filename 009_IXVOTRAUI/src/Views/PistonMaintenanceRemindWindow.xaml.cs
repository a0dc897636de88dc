/*
 * Loads the window's XAML, then sets the inherited _ViewModel to a new
 * PistonMaintenanceRemindViewModel.
 */
using Framework;
using IXVOTRA.UI.ViewModels;

namespace IXVOTRA.UI.Views
{
    public partial class PistonMaintenanceRemindWindow : SettingWindow
    {
        public PistonMaintenanceRemindWindow() : base(false)
        {
            InitializeComponent();
            _ViewModel = new PistonMaintenanceRemindViewModel();
        }
    }
}
