/*
 * Shows a list of calibration reminder entries bound through DataContext and closes with
 * DialogResult true on either button. The caller learns that the remind button was pressed only
 * through RemindButtonClickedAction, which runs after the window has been closed.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace Framework
{
    /// <summary>
    /// CalibrationRemindWarningDialog.xaml 的交互逻辑
    /// </summary>
    public partial class CalibrationRemindWarningDialog : RangeWindowBase
    {
        public List<RemindWarningInfo> RemindWarningInfos { get; set; } = new List<RemindWarningInfo>();
        public Action RemindButtonClickedAction { get; set; } = null!;

        public CalibrationRemindWarningDialog() : base()
        {
            InitializeComponent();
            // The window itself is the binding root, so XAML paths resolve against
            // RemindWarningInfos and its items.
            DataContext = this;
        }
        private void CloseWindow(bool isRemind = false)
        {
            DialogResult = true;
            WindowClosed(this, null);
            // The null check lets callers leave the action unset.
            if (isRemind && RemindButtonClickedAction != null)
                RemindButtonClickedAction();
        }
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            CloseWindow();
        }

        private void btnRemind_Click(object sender, RoutedEventArgs e)
        {
            CloseWindow(true);
        }

        private void ScrollViewer_ManipulationBoundaryFeedback(object sender, ManipulationBoundaryFeedbackEventArgs e)
        {
            // Marking the feedback as handled stops the window from being shifted when a touch
            // scroll reaches the end of the ScrollViewer.
            e.Handled = true;
        }

        public class RemindWarningInfo
        {
            public string Icon { get; set; } = string.Empty;
            public string SN { get; set; } = string.Empty;
            public List<string> RangeList { get; set; } = new List<string>();
            public string CalibrationDate { get; set; } = string.Empty;
        }
    }
}
