using Framework;
using IXVOTRA.UI.ViewModels;

namespace IXVOTRA.UI.Views
{
    /// <summary>
    /// Top-level settings window; its view model opens the setting pages from its tiles.
    /// </summary>
    public partial class SystemSettingWindow : SettingWindow
    {
        public SystemSettingWindow()
        {
            InitializeComponent();
            _ViewModel = new SystemSettingViewModel(this);
        }
    }
}
