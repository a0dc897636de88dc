/*
 * Modal message with a title and text that shows a success or an error icon according to isSuccess
 * and plays the prompt tone when the user setting enables it; OK closes it with DialogResult true.
 */
using System.Windows;

namespace Framework
{
    /// <summary>
    /// InformationDialog.xaml 的交互逻辑
    /// </summary>
    public partial class InformationDialog : WindowBase
    {
        public InformationDialog(string title, string message, bool isSuccess = true) : base(false)
        {
            InitializeComponent();
            txbTitle.Text = title;
            txbMessage.Text = message;
            // The two images are toggled together, so only one is visible.
            if (isSuccess)
            {
                imgSuccess.Visibility = Visibility.Visible;
                imgError.Visibility = Visibility.Collapsed;
            }
            else
            {
                imgSuccess.Visibility = Visibility.Collapsed;
                imgError.Visibility = Visibility.Visible;
            }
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
            // The only result this class sets is true.
            CloseWindow(true);
        }
    }
}
