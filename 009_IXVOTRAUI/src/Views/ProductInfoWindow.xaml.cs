/*
 * Loads the window's XAML, then sets the inherited _ViewModel to a ProductInfoViewModel.
 */
using Framework;
using IXVOTRA.UI.ViewModels;

namespace IXVOTRA.UI.Views
{
    public partial class ProductInfoWindow : SettingWindow
    {
        public ProductInfoWindow() : base(false)
        {
            InitializeComponent();
            _ViewModel = new ProductInfoViewModel();
        }
    }
}
