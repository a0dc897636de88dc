/*
 * Loads the window's XAML, then sets the inherited _ViewModel to a new
 * StartingUpLogoEditViewModel.
 */
using Framework;
using IXVOTRA.UI.ViewModels;

namespace IXVOTRA.UI.Views
{
    public partial class StartingUpLogoEditWindow : SettingWindow
    {
        public StartingUpLogoEditWindow() : base(false)
        {
            InitializeComponent();
            _ViewModel = new StartingUpLogoEditViewModel();
        }
    }
}
