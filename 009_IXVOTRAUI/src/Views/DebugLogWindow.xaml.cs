/*
 * Debug log tool window: loads its XAML layout, then gives the window a new DebugLogViewModel.
 */
using Framework;
using IXVOTRA.UI.ViewModels;

namespace IXVOTRA.UI.Views
{
    /// <summary>
    /// DebugLogWindow.xaml
    /// </summary>
    public partial class DebugLogWindow : ToolWindow
    {
        public DebugLogWindow()
        {
            InitializeComponent();
            _ViewModel = new DebugLogViewModel();
        }
    }
}
