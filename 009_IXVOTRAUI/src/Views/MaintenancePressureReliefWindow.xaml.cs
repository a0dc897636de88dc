/*
 * Loads the window's XAML, then sets the inherited _ViewModel to a new
 * MaintenancePressureReliefViewModel instance.
 */
using Framework;
using IXVOTRA.UI.ViewModels;

namespace IXVOTRA.UI.Views
{
    public partial class MaintenancePressureReliefWindow : SettingWindow
    {
        public MaintenancePressureReliefWindow() : base(false)
        {
            InitializeComponent();
            _ViewModel = new MaintenancePressureReliefViewModel();
        }
    }
}
