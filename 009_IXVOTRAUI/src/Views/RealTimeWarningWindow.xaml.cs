/*
 * Builds the real-time warning window around a new RealTimeWarningViewModel and suppresses touch
 * boundary feedback from its scroll viewer, so that the window stays put at the scroll limits.
 */
using Framework;
using IXVOTRA.UI.ViewModels;
using System.Windows.Controls;
using System.Windows.Input;

namespace IXVOTRA.UI.Views
{
    /// <summary>
    /// RealTimeWarningWindow.xaml 的交互逻辑
    /// </summary>
    public partial class RealTimeWarningWindow : SettingWindow
    {
        public RealTimeWarningWindow() : base(false)
        {
            InitializeComponent();
            _ViewModel = new RealTimeWarningViewModel();
        }

        /// <summary>
        /// 设置滚动条效果
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ScrollViewer_ManipulationBoundaryFeedback(object sender, ManipulationBoundaryFeedbackEventArgs e)
        {
            // Marking the event as handled stops WPF from shifting the window when a touch pan
            // goes past the scroll end.
            e.Handled = true;
        }
    }
}
