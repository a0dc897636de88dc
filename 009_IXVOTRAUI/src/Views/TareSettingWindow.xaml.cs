/*
 * Loads the window's XAML, then sets the inherited _ViewModel to a TareSettingViewModel.
 */
using Framework;
using IXVOTRA.UI.ViewModels;

namespace IXVOTRA.UI.Views
{
    public partial class TareSettingWindow : SettingWindow
    {
        public TareSettingWindow() : base(false)
        {
            InitializeComponent();
            _ViewModel = new TareSettingViewModel();
        }
    }
}
