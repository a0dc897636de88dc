/*
 * Builds the auto-step settings window around a new AutoStepSettingViewModel and stops touch
 * scrolling at the end of its scroll viewer from pushing the whole window.
 */
using Framework;
using IXVOTRA.UI.ViewModels;
using System.Windows.Controls;
using System.Windows.Input;

namespace IXVOTRA.UI.Views
{
    /// <summary>
    /// 自动步进设置界面
    /// </summary>
    public partial class AutoStepSettingWindow : SettingWindow
    {
        public AutoStepSettingWindow() : base(false)
        {
            InitializeComponent();
            _ViewModel = new AutoStepSettingViewModel();
        }

        /// <summary>
        /// 设置滚动条效果
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ScrollViewer_ManipulationBoundaryFeedback(object sender, ManipulationBoundaryFeedbackEventArgs e)
        {
            // Marking boundary feedback as handled keeps WPF from moving the window when a touch
            // pan overruns the scroll limit.
            e.Handled = true;
        }
    }
}
