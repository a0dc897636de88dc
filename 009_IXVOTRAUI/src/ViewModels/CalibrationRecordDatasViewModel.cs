/*
 * Wraps one CalibrationRecordInfo for the record detail window and decides once, at construction,
 * whether the window's data grid is shown, based on whether that record holds any calibration
 * points.
 */
using IXVOTRA.UI.MasterStyle;
using System.Windows;

namespace IXVOTRA.UI.ViewModels
{
    //-------------------------------------------------------
    //校准记录ViewModel：含多组记录名称、ID、日期、记录列表等
    //-------------------------------------------------------
    public class CalibrationRecordDatasViewModel : WindowViewModelBase
    {
        private CalibrationRecordInfo _RecordInfo;
        public CalibrationRecordInfo RecordInfo
        {
            get => _RecordInfo;
            set
            {
                SetProperty<CalibrationRecordInfo>(ref _RecordInfo, value);
            }
        }

        private bool _IsShowneDataGrid = true;
        public bool IsShowneDataGrid
        {
            get => _IsShowneDataGrid;
            set
            {
                SetProperty(ref _IsShowneDataGrid, value);
            }
        }

        public CalibrationRecordDatasViewModel(CalibrationRecordInfo info)
        {
            RecordInfo = info;
            // The count is read only here: a record with no points hides the grid, and points
            // added to the collection later do not change the flag. Both info and its
            // CalibrationPoints must be non-null.
            IsShowneDataGrid = RecordInfo.CalibrationPoints.Count > 0;
        }
    }
}
