/*
 * Dialog window that loads its markup and attaches a new ZeroDilaogViewModel.
 */
using Framework;
using IXVOTRA.UI.ViewModels.Dialog;
using System.Windows;

namespace IXVOTRA.UI.Views.Diglog
{
    public partial class ZeroDialog : WindowBase
    {
        public ZeroDialog()
            : base(false)
        {
            InitializeComponent();
            this._ViewModel = new ZeroDilaogViewModel();
        }
    }
}
