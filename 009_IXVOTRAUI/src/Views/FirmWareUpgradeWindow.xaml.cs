using Framework;
using IXVOTRA.UI.ViewModels;

namespace IXVOTRA.UI.Views
{
    /// <summary>
    /// Firmware update: the upgrade packages found, one of which is unpacked and installed.
    /// </summary>
    public partial class FirmWareUpgradeWindow : SettingWindow
    {
        public FirmWareUpgradeWindow() : base(false)
        {
            InitializeComponent();
            _ViewModel = new SelectUpgradeFileViewModel();
        }
    }
}
