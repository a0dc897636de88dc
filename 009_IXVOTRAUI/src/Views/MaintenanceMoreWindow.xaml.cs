/*
 * Code-behind for a setting window that passes the caller's calibration role to a new
 * MaintenanceMoreViewModel and stops touch boundary feedback on its scroll viewer.
 */
using Framework;
using IXVOTRA.Common.Enum;
using IXVOTRA.UI.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IXVOTRA.UI.Views
{
    /// <summary>
    /// MaintenanceMoreWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MaintenanceMoreWindow : SettingWindow
    {
        public MaintenanceMoreWindow(NngCalibrationRole role) : base(false)
        {
            this.InitializeComponent();

            _ViewModel = new MaintenanceMoreViewModel(role);
        }

        private void ScrollViewer_ManipulationBoundaryFeedback(object sender, ManipulationBoundaryFeedbackEventArgs e)
        {
            // Handling the event keeps a touch pan at the scroll limit from dragging the window
            // itself.
            e.Handled = true;
        }
    }
}
