/*
 * Code-behind that loads its XAML, attaches a new IEEE488ViewModel and handles scroll boundary
 * feedback.
 */
using Framework;
using IXVOTRA.UI.ViewModels;
using System.Windows.Input;

namespace IXVOTRA.UI.Views
{ 
    public partial class IEEE488Window : SettingWindow
    {
        public IEEE488Window() : base(false)
        {
            InitializeComponent();
            _ViewModel = new IEEE488ViewModel();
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
