/*
 * Modal error message with a title and text that plays the prompt tone when the user setting
 * enables it; OK closes it with DialogResult true, which is the only result this class sets.
 */
using System.Windows;

namespace Framework
{
    /// <summary>
    /// ErrorInfoDialog.xaml 的交互逻辑
    /// </summary>
    public partial class ErrorInfoDialog : WindowBase
    {
        public ErrorInfoDialog(string title, string message) : base(false)
        {
            InitializeComponent();
            txbTitle.Text = title;
            txbMessage.Text = message;

            if (Configuration.UserConfig.Instance.IsEnablePromptTone)
                MaterialDesignThemesBase.SoundHelper.PlayShowDialog();
        }

        private void CloseWindow(bool result)
        {
            DialogResult = result;
            WindowClosed(this, null);
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            CloseWindow(true);
        }
    }
}
