/*
 * Code-behind that loads its XAML, attaches a new BluetoothViewModel, and handles scroll boundary
 * feedback.
 */
using Framework;
using IXVOTRA.UI.ViewModels;
using System.Windows.Input;

namespace IXVOTRA.UI.Views
{
    public partial class BluetoothWindow : SettingWindow
    {
        public BluetoothWindow() : base(false)
        {
            InitializeComponent();
            _ViewModel = new BluetoothViewModel();
        }

        /// <summary>
        /// Marking it handled keeps the window from shifting when touch scrolling overruns the end.
        /// </summary>
        private void ScrollViewer_ManipulationBoundaryFeedback(object sender, ManipulationBoundaryFeedbackEventArgs e)
        {
            e.Handled = true;
        }
    }
}
