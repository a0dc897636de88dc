/*
 * Setting window whose new InterfaceSettingViewModel receives the ExtendInterfaceType passed in,
 * so one window class serves each interface type.
 */
using Framework;
using IXVOTRA.Common.Enum;
using IXVOTRA.UI.ViewModels;

namespace IXVOTRA.UI.Views;

public partial class InterfaceSettingWindow : SettingWindow
{
    public InterfaceSettingWindow(ExtendInterfaceType type)
        : base(false)
    {
        this.InitializeComponent();
        base._ViewModel = new InterfaceSettingViewModel(type);
    }
}
