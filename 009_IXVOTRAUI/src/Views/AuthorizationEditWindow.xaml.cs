/*
 * Loads the window's XAML, then sets the inherited _ViewModel to a new AuthorizationEditViewModel.
 */
using Framework;
using IXVOTRA.UI.ViewModels;

namespace IXVOTRA.UI.Views
{
    public partial class AuthorizationEditWindow : SettingWindow
    {
        public AuthorizationEditWindow() : base(false)
        {
            InitializeComponent();
            _ViewModel = new AuthorizationEditViewModel();
        }
    }
}
