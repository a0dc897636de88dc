/*
 * Loads the window's XAML, then sets the inherited _ViewModel to a RestoreFactoryViewModel.
 */
using Framework;
using IXVOTRA.UI.ViewModels;

namespace IXVOTRA.UI.Views
{
    public partial class RestoreFactoryWindow : SettingWindow
    {
        public RestoreFactoryWindow() : base(false)
        {
            InitializeComponent();
            _ViewModel = new RestoreFactoryViewModel();
        }
    }
}
