/*
 * Loads the dialog's XAML, then sets the inherited _ViewModel to a new GasExhaustViewModel from
 * the Dialog namespace.
 */
using Framework;
using IXVOTRA.UI.ViewModels.Dialog;

namespace IXVOTRA.UI.Views.Diglog
{
    public partial class GasExhaustDialog : WindowBase
    {
        public GasExhaustDialog()
            : base(false)
        {
            InitializeComponent();
            this._ViewModel = new GasExhaustViewModel();
        }
    }
}
