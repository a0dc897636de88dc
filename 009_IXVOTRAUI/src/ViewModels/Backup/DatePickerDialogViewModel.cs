/*
 * Backs a date picker dialog that holds a nullable selected date and whether a delete button
 * shows, and offers a clear command. The constructor turns sentinel dates into the current time.
 * Clearing sets the date to null, then closes the surrounding DialogHost dialog with true as the
 * close parameter.
 */
using CommunityToolkit.Mvvm.Input;
using MaterialDesignThemes.Wpf;
using IXVOTRA.UI.MasterStyle;
using System;
using System.Windows.Input;

namespace IXVOTRA.UI.ViewModels.Backup
{
    /// <summary>
    /// 日期选择对话框的视图
    /// </summary>
    public class DatePickerDialogViewModel : WindowViewModelBase
    {
        #region Properties

        /// <summary>
        /// Fixed key of this dialog's view.
        /// </summary>
        public string ViewKey => "DatePickerDialog";

        private bool _IsShowDeleteButton;
        /// <summary>
        /// 是否需要删除按钮
        /// </summary>
        public bool IsShowDeleteButton
        {
            get { return _IsShowDeleteButton; }
            set { SetProperty(ref _IsShowDeleteButton, value); }
        }

        private DateTime? _selectDate;
        /// <summary>
        /// 选中时间
        /// </summary>
        public DateTime? SelectDate 
        { 
            get=> _selectDate; 
            set=> SetProperty(ref _selectDate, value);
        }

        /// <summary>
        /// 清除时间
        /// </summary>
        public ICommand ClearDateCommand { get; private set; }


        #endregion

        #region Function

        /// <summary>
        /// 构造函数
        /// </summary>
        public DatePickerDialogViewModel(DateTime selectDate = default, bool isShowDeleteButton = false)
        {
            ClearDateCommand = new RelayCommand(ClearDate);
            // default(DateTime), DateTime.MinValue after a round trip through its short date
            // string, and DateTime.MaxValue all count as no date and are replaced with now; any
            // other value is shown as passed.
            if ( Equals(selectDate, default(DateTime)) ||
                 Equals(selectDate, DateTime.Parse(DateTime.MinValue.ToShortDateString())) ||
                 Equals(selectDate, DateTime.MaxValue))
            {
                selectDate = DateTime.Now;
            }
            SelectDate = selectDate;
            IsShowDeleteButton = isShowDeleteButton;
        }
        /// <summary>
        /// 清除时间
        /// </summary>
        private void ClearDate()
        {
            // The date is cleared before the close command runs, so SelectDate is already null
            // when the dialog closes.
            SelectDate = default;
            DialogHost.CloseDialogCommand.Execute(true, null);
        }

        #endregion
    }
}
