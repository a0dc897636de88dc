/*
 * Tool window that loads its markup and attaches a new MeasureSettingViewModel.
 */
using Framework;
using IXVOTRA.UI.ViewModels;

namespace IXVOTRA.UI.Views;

public partial class MeasureSettingWindow : ToolWindow
{
    public MeasureSettingWindow()
        : base()
    {
        this.InitializeComponent();
        base._ViewModel = new MeasureSettingViewModel();
    }
}
