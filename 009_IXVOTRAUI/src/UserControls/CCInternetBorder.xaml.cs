/*
 * Turns a left-button release on the inner border into a run of the bound OpenInternetCommand. If
 * button tones are enabled in the user config, the key tone plays first.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Configuration;
using MaterialDesignThemesBase;

namespace IXVOTRA.UI.UserControls;

/// <summary>
///     CCInternetBorder.xaml 的交互逻辑
/// </summary>
public partial class CCInternetBorder : UserControl
{
    public static readonly DependencyProperty OpenInternetCommandProperty =
        DependencyProperty.Register("OpenInternetCommand", typeof(ICommand), typeof(CCInternetBorder));

    public ICommand OpenInternetCommand
    {
        get => (ICommand)GetValue(OpenInternetCommandProperty);
        set => SetValue(OpenInternetCommandProperty, value);
    }

    public CCInternetBorder()
    {
        InitializeComponent();
        bdInternet.PreviewMouseLeftButtonUp += (sender, e) =>
        {
            // When no command is bound, or CanExecute returns false, the click is ignored and no
            // tone plays.
            if (OpenInternetCommand == null) return;
            if (OpenInternetCommand.CanExecute(null))
            {
                if (UserConfig.Instance.IsEnableButtonTone) SoundHelper.PlayKeyTone();
                OpenInternetCommand.Execute(null);
            }
        };
    }
}
