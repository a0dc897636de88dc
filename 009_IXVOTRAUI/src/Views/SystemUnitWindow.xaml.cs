/*
 * Loads the window's XAML, then sets the inherited _ViewModel to a SystemUnitViewModel.
 */
using Framework;
using IXVOTRA.UI.ViewModels;

namespace IXVOTRA.UI.Views
{
    public partial class SystemUnitWindow : SettingWindow
    {
        public SystemUnitWindow() : base(false)
        {
            InitializeComponent();
            _ViewModel = new SystemUnitViewModel();
        }
    }
}
