using System.Windows;
using System.Windows.Controls;

namespace IXVOTRA.UI.UserControls;

public partial class CalibrationRemindSetingUserControl : UserControl
{
    /// <summary>
    /// No default value is given, so RemindConfig stays null until something binds it.
    /// </summary>
    public static readonly DependencyProperty RemindConfigProperty =
        DependencyProperty.Register("RemindConfig", typeof(CalibrationRemindConfigModel),
            typeof(CalibrationRemindSetingUserControl));

    // Using a DependencyProperty as the backing store for RemindConfig.  This enables animation, styling, binding, etc...
    public CalibrationRemindConfigModel RemindConfig
    {
        get => (CalibrationRemindConfigModel)GetValue(RemindConfigProperty);
        set => SetValue(RemindConfigProperty, value);
    }

    public CalibrationRemindSetingUserControl()
    {
        // Set on the root content after InitializeComponent so the XAML bindings resolve against this control's own
        // properties, such as RemindConfig.
        InitializeComponent();
        if (Content is FrameworkElement root)
            root.DataContext = this;
    }
}
