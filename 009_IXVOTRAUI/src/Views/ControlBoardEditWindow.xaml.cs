/*
 * Loads the window's XAML, then sets the inherited _ViewModel to a ControlBoardEditViewModel.
 */
using Framework;
using IXVOTRA.UI.ViewModels;

namespace IXVOTRA.UI.Views
{
    public partial class ControlBoardEditWindow : SettingWindow
    {
        public ControlBoardEditWindow() : base(false)
        {
            InitializeComponent();
            _ViewModel = new ControlBoardEditViewModel();
        }
    }
}
