/*
 * Time picker built from three number lists for hour, minute and second, with AM and PM buttons
 * when Is24Hours is false. The caller sets Is24Hours and SelectTime and then calls InitTimeList,
 * which the constructor does not do. Confirming rebuilds SelectTime from the selected numbers,
 * keeps its date, and sets DialogResult true; cancelling sets it false and leaves SelectTime
 * unchanged.
 */
using System;
using System.Windows;

namespace Framework
{
    /// <summary>
    /// TimePickerDialog.xaml 的交互逻辑
    /// </summary>
    public partial class TimePickerDialog : RangeWindowBase
    {
        public static readonly DependencyProperty Is24HoursProperty = DependencyProperty.Register("Is24Hours", typeof(bool), typeof(TimePickerDialog), new PropertyMetadata(true));
        public bool Is24Hours { get => (bool)GetValue(Is24HoursProperty); set => SetValue(Is24HoursProperty, value); }

        /// <summary>
        /// A plain property, not a dependency property; it is both the starting value for
        /// InitTimeList and the result read after confirm.
        /// </summary>
        public DateTime SelectTime { get; set; } = DateTime.Now;

        /// <summary>
        /// Tracks the AM or PM choice in 12-hour mode; InitTimeList and the two radio-button
        /// handlers set it, and 24-hour mode ignores it.
        /// </summary>
        public bool IsSelectPM { get; set; } = false;

        public TimePickerDialog()
        {
            InitializeComponent();
        }

        public void InitTimeList()
        {
            hourNumberList.NumberList = new System.Collections.Generic.List<TimeNumber>();
            if (Is24Hours)
            {
                for (int i = 0; i < 24; i++)
                {
                    hourNumberList.NumberList.Add(new TimeNumber() { Number = i, NumberText = i <= 9 ? "0" + i.ToString() : i.ToString() });
                }
            }
            else
            {
                // In 12-hour mode the hour list runs from 0 to 11, and the half of the day is kept
                // separately in IsSelectPM.
                for (int i = 0; i < 12; i++)
                {
                    hourNumberList.NumberList.Add(new TimeNumber() { Number = i, NumberText = i <= 9 ? "0" + i.ToString() : i.ToString() });
                }

                if (SelectTime.Hour >= 12)
                {
                    IsSelectPM = true;
                    rbPM.IsChecked = true;
                }
                else
                {
                    IsSelectPM = false;
                    rbAM.IsChecked = true;
                }
            }
            // Example: 15:30 in 12-hour mode selects 3 with PM checked, while in 24-hour mode it
            // selects 15 directly.
            hourNumberList.SelectNumber = Is24Hours ? SelectTime.Hour : SelectTime.Hour >= 12 ? SelectTime.Hour - 12 : SelectTime.Hour;
            minuteNumberList.NumberList = new System.Collections.Generic.List<TimeNumber>();
            for (int i = 0; i < 60; i++)
            {
                minuteNumberList.NumberList.Add(new TimeNumber() { Number = i, NumberText = i <= 9 ? "0" + i.ToString() : i.ToString() });
            }
            minuteNumberList.SelectNumber = SelectTime.Minute;

            secondNumberList.NumberList = new System.Collections.Generic.List<TimeNumber>();
            for (int i = 0; i < 60; i++)
            {
                secondNumberList.NumberList.Add(new TimeNumber() { Number = i, NumberText = i <= 9 ? "0" + i.ToString() : i.ToString() });
            }
            secondNumberList.SelectNumber = SelectTime.Second;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            WindowClosed(this, null);
        }

        private void btnConfirm_Click(object sender, RoutedEventArgs e)
        {
            var year = SelectTime.Year;
            var month = SelectTime.Month;
            var day = SelectTime.Day;
            // Reverses the mapping in InitTimeList: hour 3 with PM gives 15, hour 0 with AM gives
            // 0, and hour 0 with PM gives 12.
            var hour = Is24Hours ? hourNumberList.SelectNumber : IsSelectPM ? hourNumberList.SelectNumber + 12 : hourNumberList.SelectNumber;
            var minute = minuteNumberList.SelectNumber;
            var second = secondNumberList.SelectNumber;
            SelectTime = new DateTime(year, month, day, hour, minute, second);
            DialogResult = true;
            WindowClosed(this, null);
        }

        private void rbAM_Click(object sender, RoutedEventArgs e)
        {
            IsSelectPM = false;
        }

        private void rbPM_Click(object sender, RoutedEventArgs e)
        {
            IsSelectPM = true;
        }
    }
}
