/*
 * Code-behind that loads its XAML, attaches a new WifiAdvancedViewModel and handles scroll
 * boundary feedback.
 */
using Framework;
using IXVOTRA.UI.ViewModels;
using System.Windows.Input;

namespace IXVOTRA.UI.Views
{
    public partial class WifiAdvancedWindow : SettingWindow
    {
        public WifiAdvancedWindow() : base(false)
        {
            InitializeComponent();
            _ViewModel = new WifiAdvancedViewModel();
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
