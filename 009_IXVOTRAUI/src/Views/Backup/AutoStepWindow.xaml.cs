/*
 * Tool window that loads its markup, then attaches a new AutoStepViewModel, created fresh for each
 * window instance.
 */
using Framework;
using IXVOTRA.UI.ViewModels.Backup;
using System.Windows;
using System.Windows.Controls;

namespace IXVOTRA.UI.Views.Backup;

public partial class AutoStepWindow : ToolWindow
{
    public AutoStepWindow()
        : base()
    {
        this.InitializeComponent();
        base._ViewModel = new AutoStepViewModel();
    }
}
