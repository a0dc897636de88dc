/*
 * A bindable item for one calibration record: its name, ID text, date, list of points, and two
 * layout values (the corner radius string and the divider flag). CalibrationRecordDisplayViewModel
 * fills these values from module data. Every setter goes through SetProperty, so replacing any
 * value notifies the view.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.ObjectModel;

namespace IXVOTRA.UI.ViewModels
{
    public class CalibrationRecordInfo : ObservableObject
    {
        private string _RecordInfo;
        public string RecordInfo
        {
            get => _RecordInfo;
            set
            {
                SetProperty(ref _RecordInfo, value);
            }
        }

        private string _ID;
        public string ID
        {
            get => _ID;
            set
            {
                SetProperty(ref _ID, value);
            }
        }

        private string _CalibrationDate;
        public string CalibrationDate
        {
            get => _CalibrationDate;
            set
            {
                SetProperty(ref _CalibrationDate, value);
            }
        }

        /// <summary>
        /// Replacing the whole collection raises notification here; adding or removing points
        /// notifies through the ObservableCollection itself.
        /// </summary>
        private ObservableCollection<CalibrationRecordData> _CalibrationPoints;
        public ObservableCollection<CalibrationRecordData> CalibrationPoints
        {
            get => _CalibrationPoints;
            set
            {
                SetProperty(ref _CalibrationPoints, value);
            }
        }
        //项目间隔圆角控制（第一个为5,5,0,0，最后一个为0,0,5,5,中间0,0,0,0）
        private string _StrCornerRadius;
        /// <summary>
        /// The radius is stored as a comma-separated string; the display view model sets "5,5,0,0"
        /// on the first item, "0,0,5,5" on the last and "0,0,0,0" on the others.
        /// </summary>
        public string StrCornerRadius
        {
            get => _StrCornerRadius;
            set
            {
                SetProperty(ref _StrCornerRadius, value);
            }
        }

        //是否显示分割线（专用于编辑点显示最后一个不加分割线）
        private bool _IsShowSplitOffline = true;
        /// <summary>
        /// Defaults to true, so a divider is shown unless the display view model clears the flag,
        /// which it does for the last item.
        /// </summary>
        public bool IsShowSplitOffline
        {
            get => _IsShowSplitOffline;
            set
            {
                SetProperty(ref _IsShowSplitOffline, value);
            }
        }
    }
}
