/*
 * Code-behind that loads its XAML, attaches a new RS232ViewModel and handles scroll boundary
 * feedback.
 */
using Framework;
using IXVOTRA.UI.ViewModels;
using System.Windows.Input;

namespace IXVOTRA.UI.Views
{
    public partial class RS232Window : SettingWindow
    {
        public RS232Window() : base(false)
        {
            InitializeComponent();
            _ViewModel = new RS232ViewModel();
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
