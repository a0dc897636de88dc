/*
 * Setting window that loads its markup and attaches a new AutoStepSettingViewModel.
 */
using Framework;
using IXVOTRA.UI.ViewModels.Backup;
using System.Windows.Controls;
using System.Windows.Input;

namespace IXVOTRA.UI.Views.Backup;

public partial class AutoStepSettingWindow : SettingWindow
{
    public AutoStepSettingWindow()
        : base(false)
    {
        this.InitializeComponent();
        base._ViewModel = new AutoStepSettingViewModel();
    }

    private void ScrollViewer_ManipulationBoundaryFeedback(object sender, ManipulationBoundaryFeedbackEventArgs e)
    {
        // Marking the feedback handled stops WPF from shifting the whole window when a touch pan
        // reaches the end of the scroll range.
        e.Handled = true;
    }
}
