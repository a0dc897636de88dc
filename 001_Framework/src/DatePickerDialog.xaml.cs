/*
 * Holds a chosen date in the SelectDate dependency property; confirm closes with DialogResult true
 * and cancel with false, so callers should read SelectDate only after a true result.
 */
using System;
using System.Windows;

namespace Framework
{
    /// <summary>
    /// DatePickerDialog.xaml 的交互逻辑
    /// </summary>
    public partial class DatePickerDialog : RangeWindowBase
    {
        /// <summary>
        /// The default DateTime.Now is evaluated once, when the static field is initialized, so
        /// each instance starts from that moment unless SelectDate is set.
        /// </summary>
        public static readonly DependencyProperty SelectDateProperty = DependencyProperty.Register("SelectDate", typeof(DateTime), typeof(DatePickerDialog), new PropertyMetadata(DateTime.Now));
        public DateTime SelectDate { get => (DateTime)GetValue(SelectDateProperty); set => SetValue(SelectDateProperty, value); }

        public DatePickerDialog()
        {
            InitializeComponent();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            WindowClosed(this, null);
        }

        private void btnConfirm_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            WindowClosed(this, null);
        }
    }
}
