/*
 * Loads the window's XAML, then sets _ViewModel to a CalibrationRecordDisplayViewModel built from
 * the caller's record type and calibration role, both passed through unchanged.
 */
using Framework;
using IXVOTRA.UI.ViewModels;
using IXVOTRA.Common.Enum;

namespace IXVOTRA.UI.Views
{
    public partial class CalibrationRecordDisplayWindow : SettingWindow
    {
        public CalibrationRecordDisplayWindow(CalibrationRecordType recodType, NngCalibrationRole role) : base(false)
        {
            InitializeComponent();
            _ViewModel = new CalibrationRecordDisplayViewModel(recodType, role);
        }
    }
}
