/*
 * Modal date-picker dialog that uses the view model handed in by the caller; the button named
 * Confirm sets DialogResult true, and any other button closes it unconfirmed.
 */
using Framework;
using IXVOTRA.UI.ViewModels.Backup;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IXVOTRA.UI.Views.Backup;

public partial class DatePickerDialog : WindowBase
{
    public DatePickerDialog(DatePickerDialogViewModel vm)
        : base(false)
    {
        // Assigned before InitializeComponent, so the caller's view model is already in place
        // while the markup is built.
        base._ViewModel = vm;
        this.InitializeComponent();
    }

    private void CombinedCalendar_PreviewMouseUp(object sender, MouseButtonEventArgs e)
    {
        // The calendar keeps mouse capture after a date click; releasing it lets the next click
        // reach the buttons at once.
        if (Mouse.Captured is System.Windows.Controls.Primitives.CalendarItem)
        {
            System.Windows.Input.Mouse.Capture(null);
        }
    }

    private void Closed_Click(object sender, RoutedEventArgs e)
    {
        Button button = sender as Button;
        if (button != null && button.Name == "Confirm")
        {
            base.DialogResult = true;
        }
        base.Close();
    }
}
