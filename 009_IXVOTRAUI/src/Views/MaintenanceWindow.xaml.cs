/*
 * Loads the window's XAML, then sets the inherited _ViewModel to a MaintenanceViewModel.
 */
using Framework;
using IXVOTRA.UI.ViewModels;

namespace IXVOTRA.UI.Views
{
    public partial class MaintenanceWindow : SettingWindow
    {
        public MaintenanceWindow() : base(false)
        {
            InitializeComponent();
            _ViewModel = new MaintenanceViewModel();
        }
    }
}
