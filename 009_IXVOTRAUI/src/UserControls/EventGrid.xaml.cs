/*
 * User control whose Grid_PreviewMouseLeftButtonUp handler runs MouseUpCommand with
 * CommandParameter when CanExecute allows it. IsPlaySound lets one instance stay silent even when
 * button tones are enabled in the user config.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Configuration;
using MaterialDesignThemesBase;

namespace IXVOTRA.UI.UserControls;

/// <summary>
///     EventGrid.xaml 的交互逻辑
/// </summary>
public partial class EventGrid : UserControl
{
    public static readonly DependencyProperty MouseUpCommandProperty =
        DependencyProperty.Register("MouseUpCommand", typeof(ICommand), typeof(EventGrid));

    public static readonly DependencyProperty CommandParameterProperty =
        DependencyProperty.Register("CommandParameter", typeof(string), typeof(EventGrid), new PropertyMetadata(string.Empty));

    /// <summary>
    /// IsPlaySound defaults to true, so the tone depends on the user config alone unless a binding
    /// or setter turns it off.
    /// </summary>
    public static readonly DependencyProperty IsPlaySoundProperty =
        DependencyProperty.Register("IsPlaySound", typeof(bool), typeof(EventGrid), new PropertyMetadata(true));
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

    public bool IsPlaySound
    {
        get => (bool)GetValue(IsPlaySoundProperty);
        set => SetValue(IsPlaySoundProperty, value);
    }

    public EventGrid()
    {
        InitializeComponent();
    }

    private void Grid_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        // With no command bound, the release does nothing, and it plays no tone.
        if (MouseUpCommand == null) return;
        if (MouseUpCommand.CanExecute(CommandParameter))
        {
            // The tone needs both flags to be true. For example, with tones enabled and
            // IsPlaySound false, the command still runs but silently.
            if (UserConfig.Instance.IsEnableButtonTone && IsPlaySound) SoundHelper.PlayKeyTone();
            MouseUpCommand.Execute(CommandParameter);
        }
    }
}
