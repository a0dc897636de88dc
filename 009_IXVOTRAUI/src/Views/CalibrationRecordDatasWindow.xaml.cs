/*
 * Loads the window's XAML, then sets _ViewModel to a CalibrationRecordDatasViewModel built from
 * the CalibrationRecordInfo the caller passes in.
 */
using Framework;
using IXVOTRA.UI.ViewModels;

namespace IXVOTRA.UI.Views
{
    public partial class CalibrationRecordDatasWindow : SettingWindow
    {
        public CalibrationRecordDatasWindow(CalibrationRecordInfo info) : base(false)
        {
            InitializeComponent();
            _ViewModel = new CalibrationRecordDatasViewModel(info);
        }
    }
}
