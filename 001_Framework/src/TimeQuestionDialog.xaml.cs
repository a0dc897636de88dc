/*
 * Shows a title and message and, when the user setting enables it, plays a prompt sound. It closes
 * with DialogResult true for OK and false for Cancel.
 */
using Configuration;
using MaterialDesignThemes.Wpf;
using MaterialDesignThemesBase;
using System.Windows;
using System.Windows.Controls;

namespace Framework
{
    /// <summary>
    /// TimeQuestionDialog.xaml 的交互逻辑
    /// </summary>
    public partial class TimeQuestionDialog : WindowBase
    {
        public TimeQuestionDialog(string title,string message) :base(false)
        {
            InitializeComponent();
            txbTitle.Text = title;
            txbMessage.Text = message;
            if (UserConfig.Instance.IsEnablePromptTone) SoundHelper.PlayShowDialog();
        }

        private void CloseWindow(bool result)
        {
            // DialogResult is set before WindowClosed is called, so the chosen button's result is
            // already in place when the close is handled.
            DialogResult = result;
            WindowClosed(this,null);

        }
        
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            CloseWindow(false);
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            CloseWindow(true);
        }
    }
}
