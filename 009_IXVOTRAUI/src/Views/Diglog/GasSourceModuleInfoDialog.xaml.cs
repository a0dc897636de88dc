/*
 * Dialog window that loads its markup and attaches a new GasSourceModuleInfoDialogViewModel, with
 * no other behaviour.
 */
using Framework;
using IXVOTRA.UI.ViewModels.Dialog;
using System.Windows;

namespace IXVOTRA.UI.Views.Diglog;

public partial class GasSourceModuleInfoDialog : WindowBase
{
    public GasSourceModuleInfoDialog()
        : base(false)
    {
        this.InitializeComponent();
        base._ViewModel = new GasSourceModuleInfoDialogViewModel();
    }
}
