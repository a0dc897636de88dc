/*
 * Loads the window's XAML, then sets _ViewModel to a SysCalMultipointHistoryViewModel built from
 * the module info, calibration role and isSingleCal flag, which defaults to false.
 */
using Framework;
using IXVOTRA.UI.ViewModels;
using Xmas12.Core;

namespace IXVOTRA.UI.Views
{
    public partial class SysCalMultipointHistoryWindow : SettingWindow
    {
        public SysCalMultipointHistoryWindow(SysCalibrationModuleInfo info, CalibrationRole role, bool isSingleCal = false) : base(false)
        {
            InitializeComponent();
            _ViewModel = new SysCalMultipointHistoryViewModel(info, role, isSingleCal);
        }
    }
}
