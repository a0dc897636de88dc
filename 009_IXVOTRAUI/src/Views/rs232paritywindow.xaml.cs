/*
 * Code-behind that loads its XAML and builds an RS232ParityViewModel from the parity text the
 * caller passes in.
 */
using Framework;
using IXVOTRA.UI.ViewModels;
using System.Windows.Input;

namespace IXVOTRA.UI.Views
{
    public partial class RS232ParityWindow : SettingWindow
    {
        public RS232ParityWindow(string parity) : base(false)
        {
            InitializeComponent();
            _ViewModel = new RS232ParityViewModel(parity);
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
