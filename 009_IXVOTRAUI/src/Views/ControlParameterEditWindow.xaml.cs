/*
 * Loads the window's XAML, then sets the inherited _ViewModel to a new
 * ControlParameterEditViewModel.
 */
using Framework;
using IXVOTRA.UI.ViewModels;

namespace IXVOTRA.UI.Views
{
    public partial class ControlParameterEditWindow : SettingWindow
    {
        public ControlParameterEditWindow() : base(false)
        {
            InitializeComponent();
            _ViewModel = new ControlParameterEditViewModel();
        }
    }
}
