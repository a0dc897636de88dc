/*
 * Hosts the test-info settings view with a view model passed in by the caller, and keeps the
 * window still when a touch scroll overshoots.
 */
using System.Windows.Input;

namespace IXVOTRA.UI;

/// <summary>
///     PressureSwitchTestInfoWindow.xaml 的交互逻辑
/// </summary>
public partial class PressureSwitchTestInfoWindow : SettingWindow
{
    public PressureSwitchTestInfoWindow(UI.ViewModels.PressureSwitchTestInfoViewModel viewModel) : base(false)
    {
        InitializeComponent();
        _ViewModel = viewModel;
    }

    private void ScrollViewer_ManipulationBoundaryFeedback(object sender, ManipulationBoundaryFeedbackEventArgs e)
    {
        // Marking boundary feedback handled stops WPF from shifting the window when a touch pan
        // hits the scroll viewer's edge.
        e.Handled = true;
    }
}
