/*
 * Loads the window's XAML, then sets _ViewModel to a GasSourceModuleCalibrationViewModel built for
 * the NngCalibrationRole the caller passes in.
 */
using Framework;
using IXVOTRA.UI.ViewModels;
using IXVOTRA.Common.Enum;

namespace IXVOTRA.UI.Views
{
    public partial class GasSourceModuleCalibrationWindow : SettingWindow
    {
        public GasSourceModuleCalibrationWindow(NngCalibrationRole role) : base(false)
        {
            InitializeComponent();
            _ViewModel = new GasSourceModuleCalibrationViewModel(role);
        }
    }
}
