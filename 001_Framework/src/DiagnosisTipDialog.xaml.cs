/*
 * Modal tip that shows a title, a message and a code, with a success or an error icon chosen by
 * isSuccess; its only button closes it with DialogResult true.
 */
using System.Windows;

namespace Framework
{
    /// <summary>
    /// DiagnosisTipDialog.xaml 的交互逻辑
    /// </summary>
    public partial class DiagnosisTipDialog : WindowBase
    {
        public DiagnosisTipDialog(string title, string message, bool isSuccess = true, string code = "") : base(false)
        {
            InitializeComponent();
            txbTitle.Text = title;
            txbMessage.Text = message;
            txbCode.Text = code;
            // Exactly one of the two icons is visible: true shows the success image and false
            // shows the error image.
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
            // The prompt tone plays only when the user setting enables it.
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
