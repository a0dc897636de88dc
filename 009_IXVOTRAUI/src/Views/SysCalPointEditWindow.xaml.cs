/*
 * Loads the window's XAML, then sets _ViewModel to a SysCalPointEditViewModel built from the
 * module info, calibration role and isSingleCal flag, which defaults to false.
 */
using Framework;
using IXVOTRA.UI.ViewModels;
using Xmas12.Core;

namespace IXVOTRA.UI.Views
{
    public partial class SysCalPointEditWindow : SettingWindow
    {
        public SysCalPointEditWindow(SysCalibrationModuleInfo module, CalibrationRole role, bool isSingleCal = false) : base(false)
        {
            InitializeComponent();
            _ViewModel = new SysCalPointEditViewModel(module, role, isSingleCal);
        }
    }
}
