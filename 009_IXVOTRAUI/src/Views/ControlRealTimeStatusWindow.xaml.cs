/*
 * Loads the window's XAML, then sets the inherited _ViewModel to a new
 * ControlRealTimeStatusViewModel.
 */
using Framework;
using IXVOTRA.UI.ViewModels;

namespace IXVOTRA.UI.Views
{
    public partial class ControlRealTimeStatusWindow : SettingWindow
    {
        public ControlRealTimeStatusWindow() : base(false)
        {
            InitializeComponent();
            _ViewModel = new ControlRealTimeStatusViewModel();
        }
    }
}
