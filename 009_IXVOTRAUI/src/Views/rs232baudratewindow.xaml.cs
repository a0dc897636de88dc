/*
 * Code-behind that loads its XAML and builds an RS232BaudRateViewModel from the baud rate text the
 * caller passes in.
 */
using Framework;
using IXVOTRA.UI.ViewModels;
using System.Windows.Input;

namespace IXVOTRA.UI.Views
{ 
    public partial class RS232BaudRateWindow : SettingWindow
    {
        public RS232BaudRateWindow(string baudRate) : base(false)
        {
            InitializeComponent();
            _ViewModel = new RS232BaudRateViewModel(baudRate);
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
