/*
 * Loads the window's XAML, then sets the inherited _ViewModel to a SystemServiceViewModel.
 */
using Framework;
using IXVOTRA.UI.ViewModels;

namespace IXVOTRA.UI.Views
{
    public partial class SystemServiceWindow : SettingWindow
    {
        public SystemServiceWindow() : base(false)
        {
            InitializeComponent();
            _ViewModel = new SystemServiceViewModel();
        }
    }
}
