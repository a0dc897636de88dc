/*
 * Loads the window's XAML, then sets the inherited _ViewModel to a SelectSwitchTypeViewModel.
 */
using Framework;
using IXVOTRA.UI.ViewModels;

namespace IXVOTRA.UI.Views
{
    public partial class SelectSwitchTypeWindow : SettingWindow
    {
        public SelectSwitchTypeWindow() : base(false)
        {
            InitializeComponent();
            _ViewModel = new SelectSwitchTypeViewModel();
        }
    }
}
