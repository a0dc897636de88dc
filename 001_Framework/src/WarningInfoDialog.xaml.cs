/*
 * Shows a title and message with a single OK button and plays the prompt sound when the user
 * setting enables it. It closes with DialogResult true.
 */
using Configuration;
using MaterialDesignThemes.Wpf;
using MaterialDesignThemesBase;
using System.Windows;

namespace Framework
{
    /// <summary>
    /// WarningInfoDialog.xaml 的交互逻辑
    /// </summary>
    public partial class WarningInfoDialog : WindowBase
    {
        public WarningInfoDialog(string title, string message,bool isSuccess = true) :base(false)
        {
            InitializeComponent();
            txbTitle.Text = title;
            txbMessage.Text = message;
            if (UserConfig.Instance.IsEnablePromptTone) SoundHelper.PlayShowDialog();
        }

        private void CloseWindow(bool result)
        {
            // Set before WindowClosed is called so the result is in place when the close is
            // handled.
            DialogResult = result;
            
            WindowClosed(this, null);

        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            CloseWindow(true);
        }
    }
}
