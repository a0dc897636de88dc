/*
 * Code-behind that loads its XAML and attaches a new CommSettingViewModel.
 */
using IXVOTRA.UI.ViewModels;

namespace IXVOTRA.UI.Views
{
    public partial class CommSettingWindow
    {
        public CommSettingWindow()
        {
            InitializeComponent();
            _ViewModel = new CommSettingViewModel();
        }
    }

}
