/*
 * Modal time-picker dialog with the caller's view model and the same close logic as
 * DatePickerDialog.
 */
using Framework;
using IXVOTRA.UI.ViewModels.Backup;
using System.Windows;
using System.Windows.Controls;
namespace IXVOTRA.UI.Views.Backup;

public partial class TimePickerDialog : WindowBase
{
    public TimePickerDialog(TimePickerDialogViewModel vm)
        : base(false)
    {
        base._ViewModel = vm;
        this.InitializeComponent();
    }

    private void Closed_Click(object sender, RoutedEventArgs e)
    {
        Button button = sender as Button;
        // The name match is exact and case-sensitive; a non-Button sender or any other name closes
        // without a result, which ShowDialog reports as false.
        if (button != null && button.Name == "Confirm")
        {
            base.DialogResult = true;
        }
        base.Close();
    }
}
