/*
 * Loads the window's XAML, then sets the inherited _ViewModel to a new
 * AssemblyManualTestViewModel.
 */
using Framework;
using IXVOTRA.UI.ViewModels;

namespace IXVOTRA.UI.Views
{
    public partial class AssemblyManualTestWindow : SettingWindow
    {
        public AssemblyManualTestWindow() : base(false)
        {
            InitializeComponent();
            _ViewModel = new AssemblyManualTestViewModel();
        }
    }
}
