/*
 * Loads the window's XAML, then sets _ViewModel to a SimpleInterfaceSettingViewModel built for the
 * ExtendInterfaceType the caller passes in.
 */
using Framework;
using IXVOTRA.UI.ViewModels;
using IXVOTRA.Common.Enum;

namespace IXVOTRA.UI.Views
{
    public partial class SimpleInterfaceSettingWindow : SettingWindow
    {
        public SimpleInterfaceSettingWindow(ExtendInterfaceType type) : base(false)
        {
            InitializeComponent();
            _ViewModel = new SimpleInterfaceSettingViewModel(type);
        }
    }
}
