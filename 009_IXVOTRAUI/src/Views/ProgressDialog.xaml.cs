/*
 * A modal progress dialog that binds to itself and shows a count-based percentage. Setting
 * CurrentNumber or TotalNumber through their CLR setters calls SetProgress. SetProgress recomputes
 * the bar and the percent text and shows Cancel instead of OK. SetCompleted forces 100 percent,
 * shows a localized completion message and swaps Cancel for OK. Both buttons go through
 * CloseWindow, which sets DialogResult and then calls WindowClosed.
 */
using Configuration;
using Framework;
using System;
using System.Windows;
using System.Windows.Controls;

namespace IXVOTRA.UI.Views
{
    /// <summary>
    /// 进度对话框
    /// </summary>
    public partial class ProgressDialog : WindowBase
    {
        /// <summary>
        /// 名称
        /// </summary>
        public static readonly DependencyProperty NameProperty =
            DependencyProperty.Register("Name", typeof(string), typeof(ProgressDialog), new PropertyMetadata(string.Empty));

        /// <summary>
        /// 名称
        /// </summary>
        public string Name
        {
            get { return (string)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }

        /// <summary>
        /// 当前的进度个数
        /// </summary>
        public static readonly DependencyProperty CurrentNumberProperty =
            DependencyProperty.Register("CurrentNumber", typeof(int), typeof(ProgressDialog), new PropertyMetadata(0));

        /// <summary>
        /// 当前的进度个数
        /// </summary>
        public int CurrentNumber
        {
            get { return (int)GetValue(CurrentNumberProperty); }
            set
            {
                // Only this CLR setter refreshes the bar; a binding or a SetValue call that writes
                // the dependency property directly skips SetProgress.
                SetValue(CurrentNumberProperty, value);
                SetProgress();
            }
        }

        /// <summary>
        /// 所有的进度个数
        /// </summary>
        public static readonly DependencyProperty TotalNumberProperty =
            DependencyProperty.Register("TotalNumber", typeof(int), typeof(ProgressDialog), new PropertyMetadata(0));

        /// <summary>
        /// 所有的进度个数
        /// </summary>
        public int TotalNumber
        {
            get { return (int)GetValue(TotalNumberProperty); }
            set
            {
                // As with CurrentNumber, only a change through this setter recalculates the
                // displayed progress.
                SetValue(TotalNumberProperty, value);
                SetProgress();
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="title"></param>
        /// <param name="message"></param>
        /// <param name="totalNumber"></param>
        public ProgressDialog(string title, string message, int totalNumber):base(false)
        {
            InitializeComponent();
            // DataContext is the dialog itself, so the XAML binds to its own Name, CurrentNumber
            // and TotalNumber.
            DataContext = this;
            txbTitle.Text = title;
            txbMessage.Text = message;
            // Setting TotalNumber runs SetProgress, which needs the named controls, so this must
            // come after InitializeComponent. With CurrentNumber still 0, it starts the dialog at
            // 0.00 with Cancel shown.
            TotalNumber = totalNumber;
        }

        /// <summary>
        /// 设置状态完成
        /// </summary>
        public void SetCompleted()
        {
            // Completion is set directly instead of through SetProgress, because that formula
            // never reaches 100. Any later change to either count runs SetProgress again, which
            // shows Cancel again.
            progressBar.Value = 100;
            txbPercent.Text = "100.00";
            txbMessage.Text = LanguageHelper.LanguageResource["Complete"];
            borderOK.Visibility = Visibility.Visible;
            borderCancel.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// 取消按键被点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancel returns false as the dialog result and OK returns true.
            CloseWindow(false);
        }

        /// <summary>
        /// 确定按键被点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            CloseWindow(true);
        }

        /// <summary>
        /// 设置进度
        /// </summary>
        private void SetProgress()
        {
            double percent = 0;
            // The current item is counted as not yet done, so the result is (current − 1) / total
            // × 100. For a total of 4, current 1 gives 0, current 3 gives 50 and current 4 gives
            // 75. A count of zero or less in either property leaves the result at 0.
            if (CurrentNumber > 0 && TotalNumber > 0) percent = (Convert.ToDouble(CurrentNumber) - 1) / Convert.ToDouble(TotalNumber) * 100;

            percent = Math.Round(percent, 2);
            progressBar.Value = percent;
            // The format string builds to "{0:F2}", which always shows two decimals, for example
            // 33.33 or 0.00.
            txbPercent.Text = string.Format("{0:F" + 2 + "}", percent);
            borderOK.Visibility = Visibility.Collapsed;
            borderCancel.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// 关闭窗口
        /// </summary>
        private void CloseWindow(bool result)
        {
            // In WPF, setting DialogResult works only for a window opened with ShowDialog, and it
            // closes that window.
            DialogResult = result;
            WindowClosed(this, null);
        }
    }
}
