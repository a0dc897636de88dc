/*
 * Tool window for one log's content: after the XAML loads, the given path is handed to a new
 * LogContentViewModel.
 */
using Framework;
using IXVOTRA.UI.ViewModels;
using System.Windows.Input;

namespace IXVOTRA.UI.Views
{
    /// <summary>
    /// LogContentWindow.xaml
    /// </summary>
    public partial class LogContentWindow : ToolWindow
    {
        public LogContentWindow( string path)
        {
            InitializeComponent();
            _ViewModel = new LogContentViewModel( path);
        }

        private void ScrollViewer_ManipulationBoundaryFeedback(object sender, ManipulationBoundaryFeedbackEventArgs e)
        {
            // Marking the feedback handled stops WPF from shifting the window when touch panning
            // reaches an edge.
            e.Handled = true;
        }
    }
}
