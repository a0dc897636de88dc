/*
 * Window that loads its markup and attaches a new SketchMapViewModel.
 */
using Framework;
using IXVOTRA.UI.ViewModels;

namespace IXVOTRA.UI.Views.Backup;

public partial class SketchMapWindow : WindowBase
{
    public SketchMapWindow()
        : base(false)
    {
        this.InitializeComponent();
        base._ViewModel = new SketchMapViewModel();
    }
}
