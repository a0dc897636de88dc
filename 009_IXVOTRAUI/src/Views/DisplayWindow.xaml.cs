/*
 * Loads the window's XAML, then sets the inherited _ViewModel to a DisplayViewModel.
 */
using Framework;
using IXVOTRA.UI.ViewModels;

namespace IXVOTRA.UI.Views
{
    public partial class DisplayWindow : SettingWindow
    {
        public DisplayWindow() : base(false)
        {
            InitializeComponent();
            _ViewModel = new DisplayViewModel();
        }
    }
}
