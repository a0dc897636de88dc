/*
 * Loads the window's XAML, then sets _ViewModel to a SelfCalibrationViewModel, passing on the
 * caller's isSelfCalibration flag and calibration role unchanged.
 */
using Framework;
using IXVOTRA.UI.ViewModels;
using IXVOTRA.Common.Enum;

namespace IXVOTRA.UI.Views
{
    public partial class SelfCalibrationWindow : SettingWindow
    {
        public SelfCalibrationWindow(bool isSelfCalibration, NngCalibrationRole role) : base(false)
        {
            InitializeComponent();
            _ViewModel = new SelfCalibrationViewModel(isSelfCalibration, role);
        }
    }
}
