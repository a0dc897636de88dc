/*
 * Backs a time picker dialog with a bindable selected time and a 24-hour flag that starts true.
 * The constructor replaces the default DateTime with the current local time, so a caller that
 * passes nothing opens the picker at now.
 */
using IXVOTRA.UI.MasterStyle;
using System;

namespace IXVOTRA.UI.ViewModels.Backup
{
    /// <summary>
    /// 时间选择对话框的视图
    /// </summary>
    public class TimePickerDialogViewModel : WindowViewModelBase
    {
        #region Properties

        /// <summary>
        /// Fixed key of this dialog's view.
        /// </summary>
        public string ViewKey => "TimePickerDialog";


        private DateTime _SelectTime;
        /// <summary>
        /// 选中时间
        /// </summary>
        public DateTime SelectTime
        {
            get => _SelectTime;
            set => SetProperty(ref _SelectTime, value);
        }


        private bool _Is24Hours = true;
        /// <summary>
        /// 是不是使用24小时制
        /// </summary>
        public bool Is24Hours
        {
            get => _Is24Hours;
            set => SetProperty(ref _Is24Hours, value);
        }

        #endregion

        #region Function

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="selectTime">选中时间</param>
        public TimePickerDialogViewModel(DateTime selectTime = default)
        {
            // Only default(DateTime), midnight of year 1, counts as unset; any other value,
            // including a date at midnight, is kept.
            if (Equals(selectTime, default(DateTime)))
            {
                selectTime = DateTime.Now;
            }
            SelectTime = selectTime;
        }
        #endregion
    }
}
