/*
 * Loads the window's XAML, then sets _ViewModel to a PressureModuleCalibrationViewModel built for
 * the NngCalibrationRole the caller passes in.
 */
using Framework;
using IXVOTRA.UI.ViewModels;
using IXVOTRA.Common.Enum;

namespace IXVOTRA.UI.Views
{
    public partial class PressureModuleCalibrartionWindow : SettingWindow
    {
        public PressureModuleCalibrartionWindow(NngCalibrationRole role) : base(false)
        {
            InitializeComponent();
            _ViewModel = new PressureModuleCalibrationViewModel(role);
        }
    }
}
