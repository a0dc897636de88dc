/*
 * Loads the window's XAML, then sets _ViewModel to a ConfigurationManagementViewModel built for
 * the PasswordRole the caller passes in.
 */
using Framework;
using IXVOTRA.UI.ViewModels;
using IXVOTRA.Common.Enum;

namespace IXVOTRA.UI.Views
{
    public partial class ConfigurationManagementWindow : SettingWindow
    {
        public ConfigurationManagementWindow(PasswordRole role) : base(false)
        {
            InitializeComponent();
            _ViewModel = new ConfigurationManagementViewModel(role);
        }
    }
}
