/*
 * Yes-or-no prompt: the caller reads DialogResult, which is true from the confirm button and false
 * from cancel. Button captions default to the localized OK and Cancel strings, and the prompt tone
 * plays when the user setting enables it.
 */
using Configuration;
using System.Windows;

namespace Framework
{
    /// <summary>
    /// QuestionDialog.xaml 的交互逻辑
    /// </summary>
    public partial class QuestionDialog : WindowBase
    {
        public QuestionDialog(string title, string message, string confirmText = "", string cancelText = "") : base(false)
        {
            InitializeComponent();
            LanguageResource LanguageResource = LanguageHelper.LanguageResource;
            txbTitle.Text = title;
            txbMessage.Text = message;
            // Null or empty text selects the localized default; for example, passing only a title
            // and a message yields the OK and Cancel captions from the language resource.
            btnOK.Content = string.IsNullOrEmpty(confirmText) ? LanguageResource["OK"] : confirmText;
            btnCancel.Content = string.IsNullOrEmpty(cancelText) ? LanguageResource["Cancel"] : cancelText;

            if (Configuration.UserConfig.Instance.IsEnablePromptTone)
                MaterialDesignThemesBase.SoundHelper.PlayShowDialog();
        }

        private void CloseWindow(bool result)
        {
            DialogResult = result;
            WindowClosed(this, null);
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
