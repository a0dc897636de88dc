using Framework;
using IXVOTRA.UI.ViewModels;
using IXVOTRA.Common.Enum;

namespace IXVOTRA.UI.Views
{
    public partial class InterfaceSettingWindow : SettingWindow
    {
        public InterfaceSettingWindow(ExtendInterfaceType type) : base(false)
        {
            InitializeComponent();
            _ViewModel = new InterfaceSettingViewModel(type);
        }
    }
}
