/*
 * Settings window that creates its own pressure switch view model rather than receiving one.
 */
namespace IXVOTRA.UI;

public partial class PressureSwitchWindow : SettingWindow
{
    public PressureSwitchWindow() : base(false)
    {
        InitializeComponent();
        _ViewModel = new UI.ViewModels.PressureSwitchViewModel();
    }
}
