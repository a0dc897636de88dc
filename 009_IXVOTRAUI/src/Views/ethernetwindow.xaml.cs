/*
 * Code-behind that loads its XAML and builds an EthernetViewModel for the adapter name the caller
 * passes in.
 */
using Framework;
using IXVOTRA.UI.ViewModels;
using System.Windows.Input;

namespace IXVOTRA.UI.Views
{ 
    public partial class EthernetWindow : SettingWindow
    {
        public EthernetWindow(string adapterName) : base(false)
        {
            InitializeComponent();
            _ViewModel = new EthernetViewModel(adapterName);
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
