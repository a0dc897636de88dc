/*
 * Code-behind that loads its XAML and attaches a CustomUnitViewModel created with int.MinValue as
 * its argument.
 */
using IXVOTRA.UI.ViewModels;

namespace IXVOTRA.UI.Views
{
    public partial class CustomUnitWindow
    {
        public CustomUnitWindow() : base(false)
        {
            InitializeComponent();
            _ViewModel = new CustomUnitViewModel(int.MinValue);
        }
    }
}
