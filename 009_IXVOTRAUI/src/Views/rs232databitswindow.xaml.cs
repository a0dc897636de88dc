/*
 * Code-behind that loads its XAML and builds an RS232DataBitsViewModel from the data bits text the
 * caller passes in.
 */
using Framework;
using IXVOTRA.UI.ViewModels;
using System.Windows.Input;

namespace IXVOTRA.UI.Views
{ 
    public partial class RS232DataBitsWindow : SettingWindow
    {
        public RS232DataBitsWindow(string dataBits) : base(false)
        {
            InitializeComponent();
            _ViewModel = new RS232DataBitsViewModel(dataBits);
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
