/*
 * Loads the window's XAML, then sets the inherited _ViewModel to a SetpointLimitViewModel.
 */
using Framework;
using IXVOTRA.UI.ViewModels;

namespace IXVOTRA.UI.Views
{
    public partial class SetpointLimitWindow : SettingWindow
    {
        public SetpointLimitWindow() : base(false)
        {
            InitializeComponent();
            _ViewModel = new SetpointLimitViewModel();
        }
    }
}
