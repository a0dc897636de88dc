using Configuration;

namespace Framework
{
    /// <summary>
    /// Covers the screen while the back end reports the screen locked (e.g. under remote control);
    /// the status manager opens and closes it.
    /// </summary>
    public partial class LockScreenWindow : WindowBase
    {
        public LockScreenWindow()
        {
            InitializeComponent();
            Topmost = true;
            txbMessage.Text = LanguageHelper.LanguageResource["ScreenLocked"];
        }
    }
}
