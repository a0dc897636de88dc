/*
 * Loads the window's XAML, then sets the inherited _ViewModel to a new
 * AuxiliaryAspirationViewModel.
 */
using Framework;
using IXVOTRA.UI.ViewModels;

namespace IXVOTRA.UI.Views
{
    public partial class AuxiliaryAspirationWindow : SettingWindow
    {
        public AuxiliaryAspirationWindow() : base(false)
        {
            InitializeComponent();
            _ViewModel = new AuxiliaryAspirationViewModel();
        }
    }
}
