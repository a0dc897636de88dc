/*
 * Loads the window's XAML, then sets the inherited _ViewModel to a new
 * UnitCollectionConfigViewModel.
 */
using Framework;
using IXVOTRA.UI.ViewModels;

namespace IXVOTRA.UI.Views
{
    public partial class UnitCollectionConfigWindow : SettingWindow
    {
        public UnitCollectionConfigWindow() : base(false)
        {
            InitializeComponent();
            _ViewModel = new UnitCollectionConfigViewModel();
        }
    }
}
