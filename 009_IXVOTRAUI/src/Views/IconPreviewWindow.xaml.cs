/*
 * Code-behind for a tool window that gets its content from a new IconPreviewViewModel and stops
 * boundary feedback on its scroll viewer.
 */
using Framework;
using IXVOTRA.UI.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IXVOTRA.UI.Views
{
    /// <summary>
    /// IconPreviewWindow.xaml 的交互逻辑
    /// </summary>
    public partial class IconPreviewWindow : ToolWindow
    {
        public IconPreviewWindow() : base()
        {
            this.InitializeComponent();

            _ViewModel = new IconPreviewViewModel();
        }

        private void ScrollViewer_ManipulationBoundaryFeedback(object sender, ManipulationBoundaryFeedbackEventArgs e)
        {
            // Marking the event handled stops WPF from shifting the whole window when a touch pan
            // reaches the end of the scroll range.
            e.Handled = true;
        }
    }
}
