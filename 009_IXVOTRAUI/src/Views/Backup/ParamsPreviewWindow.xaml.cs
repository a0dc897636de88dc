/*
 * Setting window that loads its markup and attaches a new ParamsPreviewViewModel.
 */
using Framework;
using IXVOTRA.UI.ViewModels.Backup;
using System.Windows.Input;

namespace IXVOTRA.UI.Views.Backup;

public partial class ParamsPreviewWindow : SettingWindow
{
    public ParamsPreviewWindow()
        : base(false)
    {
        this.InitializeComponent();
        base._ViewModel = new ParamsPreviewViewModel();
    }

    private void ScrollViewer_ManipulationBoundaryFeedback(object sender, ManipulationBoundaryFeedbackEventArgs e)
    {
        // Handled feedback stops a touch pan at the scroll limit from shifting the window.
        e.Handled = true;
    }
}
