/*
 * Loads the window's XAML, then sets the inherited _ViewModel to a BasicInfomationViewModel.
 */
using Framework;
using IXVOTRA.UI.ViewModels;

namespace IXVOTRA.UI.Views
{
    public partial class BasicInfomationWindow : SettingWindow
    {
        public BasicInfomationWindow() : base(false)
        {
            InitializeComponent();
            _ViewModel = new BasicInfomationViewModel();
        }
    }
}
