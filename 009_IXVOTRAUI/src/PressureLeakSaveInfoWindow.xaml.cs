/*
 * Code-behind for a settings window that loads its XAML, keeps the caller's
 * PressureLeakSaveInfoViewModel as _ViewModel and swallows scroll boundary feedback.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Framework;

namespace IXVOTRA.UI
{
    /// <summary>
    /// PressureLeakSaveInfo.xaml 的交互逻辑
    /// </summary>
    public partial class PressureLeakSaveInfoWindow : SettingWindow
    {
        public PressureLeakSaveInfoWindow(IXVOTRA.UI.ViewModels.PressureLeakSaveInfoViewModel viewModel) : base(false)
        {
            this.InitializeComponent();

            this._ViewModel = viewModel;
        }

        private void ScrollViewer_ManipulationBoundaryFeedback(object sender, ManipulationBoundaryFeedbackEventArgs e)
        {
            // Handling the event stops the window from being pushed aside when a touch pan
            // overshoots the scroll range.
            e.Handled = true;
        }
    }
}
