/*
 * Loads the window's XAML, then sets _ViewModel to an AdvancedConfigurationViewModel built for the
 * PasswordRole the caller passes in.
 */
using Framework;
using IXVOTRA.UI.ViewModels;
using IXVOTRA.Common.Enum;

namespace IXVOTRA.UI.Views
{
    public partial class AdvancedConfigurationView : SettingWindow
    {
        public AdvancedConfigurationView(PasswordRole role) : base(false)
        {
            InitializeComponent();
            _ViewModel = new AdvancedConfigurationViewModel(role);
        }
    }
}
