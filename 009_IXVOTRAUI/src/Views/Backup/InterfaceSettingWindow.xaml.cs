using Framework;
using IXVOTRA.Common.Enum;
using IXVOTRA.UI.ViewModels.Backup;

namespace IXVOTRA.UI.Views.Backup;

public partial class InterfaceSettingWindow : SettingWindow
{
    /// <summary>
    /// The view model is built for the interface type passed in.
    /// </summary>
    public InterfaceSettingWindow(ExtendInterfaceType type)
        : base(false)
    {
        this.InitializeComponent();
        base._ViewModel = new InterfaceSettingViewModel(type);
    }
}
