/*
 * Builds the control center window around a new ControlCenterViewModel and swallows touch boundary
 * feedback from its scroll viewer so that the window stays still at the scroll limits.
 */
using Framework;
using IXVOTRA.UI.ViewModels;
using System.Windows.Input;

namespace IXVOTRA.UI.Views
{
    /// <summary>
    /// ControlCenterWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ControlCenterWindow : RangeWindowBase
    {
        public ControlCenterWindow()
        {
            InitializeComponent();
            _ViewModel = new ControlCenterViewModel();
        }

        /// <summary>
        /// 设置滚动条效果
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ScrollViewer_ManipulationBoundaryFeedback(object sender, ManipulationBoundaryFeedbackEventArgs e)
        {
            // Once this event is handled, WPF no longer moves the window when a pan goes past the
            // end of the content.
            e.Handled = true;
        }
    }
}
