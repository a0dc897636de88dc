/*
 * Turns a left-button release on the inner border into a run of the bound OpenWifiCommand. If
 * button tones are enabled in the user config, the key tone plays first.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Configuration;
using MaterialDesignThemesBase;

namespace IXVOTRA.UI.UserControls;

/// <summary>
///     CCWifiBorder.xaml 的交互逻辑
/// </summary>
public partial class CCWifiBorder : UserControl
{
    public static readonly DependencyProperty OpenWifiCommandProperty =
        DependencyProperty.Register("OpenWifiCommand", typeof(ICommand), typeof(CCWifiBorder));

    public ICommand OpenWifiCommand
    {
        get => (ICommand)GetValue(OpenWifiCommandProperty);
        set => SetValue(OpenWifiCommandProperty, value);
    }

    public CCWifiBorder()
    {
        InitializeComponent();
        bdWifi.PreviewMouseLeftButtonUp += (sender, e) =>
        {
            // When no command is bound, or CanExecute returns false, the click is ignored and no
            // tone plays.
            if (OpenWifiCommand == null) return;
            if (OpenWifiCommand.CanExecute(null))
            {
                if (UserConfig.Instance.IsEnableButtonTone) SoundHelper.PlayKeyTone();
                OpenWifiCommand.Execute(null);
            }
        };
    }
}
