/*
 * Code-behind that loads its XAML and builds an RS232StopBitsViewModel from the stop bits text the
 * caller passes in.
 */
using Framework;
using IXVOTRA.UI.ViewModels;
using System.Windows.Input;

namespace IXVOTRA.UI.Views
{
    public partial class RS232StopBitsWindow : SettingWindow
    {
        public RS232StopBitsWindow(string stopBits) : base(false)
        {
            InitializeComponent();
            _ViewModel = new RS232StopBitsViewModel(stopBits);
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
