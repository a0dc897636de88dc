/*
 * Code-behind that loads its XAML, attaches a new ParamsPreviewViewModel and handles scroll
 * boundary feedback.
 */
using Framework;
using IXVOTRA.UI.ViewModels;
using System.Windows;
using System.Windows.Input;

namespace IXVOTRA.UI.Views
{
    public partial class ParamsPreviewWindow
    {
        public ParamsPreviewWindow():base(false)
        {
            InitializeComponent();
            _ViewModel = new ParamsPreviewViewModel();
        }

        /// <summary>
        /// Handling the event keeps the window from moving when touch scrolling passes the scroll
        /// edge.
        /// </summary>
        private void ScrollViewer_ManipulationBoundaryFeedback(object sender, ManipulationBoundaryFeedbackEventArgs e)
        {
            e.Handled = true;
        }
    }
}
