/*
 * Turns a left-button release on the inner border into a run of the bound OpenDateCommand. If
 * button tones are enabled in the user config, the key tone plays first.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Configuration;
using MaterialDesignThemesBase;

namespace IXVOTRA.UI.UserControls;

/// <summary>
///     CCDateBorder.xaml 的交互逻辑
/// </summary>
public partial class CCDateBorder : UserControl
{
    public static readonly DependencyProperty OpenDateCommandProperty =
        DependencyProperty.Register("OpenDateCommand", typeof(ICommand), typeof(CCDateBorder));

    public ICommand OpenDateCommand
    {
        get => (ICommand)GetValue(OpenDateCommandProperty);
        set => SetValue(OpenDateCommandProperty, value);
    }

    public CCDateBorder()
    {
        InitializeComponent();
        bdDate.PreviewMouseLeftButtonUp += (sender, e) =>
        {
            // When no command is bound, or CanExecute returns false, the click is ignored and no
            // tone plays.
            if (OpenDateCommand == null) return;
            if (OpenDateCommand.CanExecute(null))
            {
                if (UserConfig.Instance.IsEnableButtonTone) SoundHelper.PlayKeyTone();
                OpenDateCommand.Execute(null);
            }
        };
    }
}
