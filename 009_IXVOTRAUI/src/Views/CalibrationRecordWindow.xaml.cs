/*
 * Loads the window's XAML, then sets _ViewModel to a CalibrationRecordViewModel built for the
 * NngCalibrationRole the caller passes in.
 */
using Framework;
using IXVOTRA.UI.ViewModels;
using IXVOTRA.Common.Enum;

namespace IXVOTRA.UI.Views
{
    public partial class CalibrationRecordWindow : SettingWindow
    {
        public CalibrationRecordWindow(NngCalibrationRole role) : base(false)
        {
            InitializeComponent();
            _ViewModel = new CalibrationRecordViewModel(role);
        }
    }
}
