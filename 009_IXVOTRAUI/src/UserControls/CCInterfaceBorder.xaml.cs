/*
 * User control for one interface entry. It exposes InterfaceTag and IsOn as bindable dependency
 * properties. When the left button is released on the inner border, it runs MouseUpCommand with
 * CommandParameter, playing the key tone first if button tones are enabled in the user config.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Configuration;
using MaterialDesignThemesBase;

namespace IXVOTRA.UI.UserControls;

/// <summary>
///     CCInterfaceBorder.xaml 的交互逻辑
/// </summary>
public partial class CCInterfaceBorder : UserControl
{
    /// <summary>
    /// When nothing is bound, InterfaceTag and CommandParameter default to the empty string and
    /// IsOn defaults to false.
    /// </summary>
    public static readonly DependencyProperty InterfaceTagProperty =
        DependencyProperty.Register("InterfaceTag", typeof(string), typeof(CCInterfaceBorder), new PropertyMetadata(string.Empty));

    public static readonly DependencyProperty IsOnProperty =
        DependencyProperty.Register("IsOn", typeof(bool), typeof(CCInterfaceBorder), new PropertyMetadata(false));

    public static readonly DependencyProperty MouseUpCommandProperty =
        DependencyProperty.Register("MouseUpCommand", typeof(ICommand), typeof(CCInterfaceBorder));

    public static readonly DependencyProperty CommandParameterProperty =
        DependencyProperty.Register("CommandParameter", typeof(string), typeof(CCInterfaceBorder), new PropertyMetadata(string.Empty));

    public string InterfaceTag
    {
        get => (string)GetValue(InterfaceTagProperty);
        set => SetValue(InterfaceTagProperty, value);
    }

    public bool IsOn
    {
        get => (bool)GetValue(IsOnProperty);
        set => SetValue(IsOnProperty, value);
    }

    public ICommand MouseUpCommand
    {
        get => (ICommand)GetValue(MouseUpCommandProperty);
        set => SetValue(MouseUpCommandProperty, value);
    }

    public string CommandParameter
    {
        get => (string)GetValue(CommandParameterProperty);
        set => SetValue(CommandParameterProperty, value);
    }

    public CCInterfaceBorder()
    {
        InitializeComponent();
        bdInterface.PreviewMouseLeftButtonUp += (sender, e) =>
        {
            if (MouseUpCommand == null) return;
            // The same CommandParameter string goes to both CanExecute and Execute. A null
            // command, or a false result from CanExecute, skips both the tone and the execution.
            if (MouseUpCommand.CanExecute(CommandParameter))
            {
                if (UserConfig.Instance.IsEnableButtonTone) SoundHelper.PlayKeyTone();
                MouseUpCommand.Execute(CommandParameter);
            }
        };
    }
}
