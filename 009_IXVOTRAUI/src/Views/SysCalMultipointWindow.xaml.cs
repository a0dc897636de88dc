/*
 * Loads the window's XAML, then sets _ViewModel to a SysCalMultipointViewModel, passing on the
 * module, its multipoint calibration list, the role, and the internalPs and isSingleCal flags
 * unchanged and in that order.
 */
using Framework;
using IXVOTRA.UI.ViewModels;
using System.Collections.ObjectModel;
using Xmas12.Core;

namespace IXVOTRA.UI.Views
{
    public partial class SysCalMultipointWindow : SettingWindow
    {
        public SysCalMultipointWindow(SysCalibrationModuleInfo module, ObservableCollection<MultipointCalInfo> calInfo, CalibrationRole role, bool internalPs, bool isSingleCal) : base(false)
        {
            InitializeComponent();
            _ViewModel = new SysCalMultipointViewModel(module, calInfo, role, internalPs, isSingleCal);
        }
    }
}
