/*
 * Tool window that loads its markup and attaches a new InterfaceTestViewModel.
 */
using Framework;
using IXVOTRA.UI.ViewModels;

namespace IXVOTRA.UI.Views;

public partial class InterfaceTestWindow : ToolWindow
{
    public InterfaceTestWindow()
        : base()
    {
        this.InitializeComponent();
        base._ViewModel = new InterfaceTestViewModel();
    }
}
