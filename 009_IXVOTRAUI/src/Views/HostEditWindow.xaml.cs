/*
 * Loads the window's XAML, then sets the inherited _ViewModel to a HostEditViewModel.
 */
using Framework;
using IXVOTRA.UI.ViewModels;

namespace IXVOTRA.UI.Views
{
    public partial class HostEditWindow : SettingWindow
    {
        public HostEditWindow() : base(false)
        {
            InitializeComponent();
            _ViewModel = new HostEditViewModel();
        }
    }
}
