/*
 * Builds the pressure switch accuracy window around a view model that the caller supplies, so the
 * caller keeps a reference to it, and suppresses touch scroll boundary feedback.
 */
using Framework;
using IXVOTRA.UI.ViewModels;
using System.Windows.Controls;
using System.Windows.Input;

namespace IXVOTRA.UI.Views
{
    /// <summary>
    /// PressureSwitchAccuracyWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PressureSwitchAccuracyWindow : SettingWindow
    {
        public PressureSwitchAccuracyWindow(PressureSwitchAccuracyViewModel viewModel):base(false)
        {
            InitializeComponent();
            _ViewModel = viewModel;
        }

        private void ScrollViewer_ManipulationBoundaryFeedback(object sender, ManipulationBoundaryFeedbackEventArgs e)
        {
            // Handling the event stops the window from being moved when a touch scroll overruns
            // its limits.
            e.Handled = true;
        }
    }
}
