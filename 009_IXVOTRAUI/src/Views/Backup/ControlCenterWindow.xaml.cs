/*
 * Window that loads its markup and attaches a new ControlCenterViewModel.
 */
using Framework;
using IXVOTRA.UI.ViewModels.Backup;
using System.Windows.Input;

namespace IXVOTRA.UI.Views.Backup;

public partial class ControlCenterWindow : WindowBase
{
    public ControlCenterWindow()
        : base(false)
    {
        this.InitializeComponent();
        base._ViewModel = new ControlCenterViewModel();
    }

    private void ScrollViewer_ManipulationBoundaryFeedback(object sender, ManipulationBoundaryFeedbackEventArgs e)
    {
        // Handled feedback keeps a touch pan that reaches the scroll end from dragging the window
        // along with it.
        e.Handled = true;
    }
}
