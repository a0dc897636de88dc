/*
 * Turns a left-button release on the inner border into a run of the bound OpenGPIBCommand. If
 * button tones are enabled in the user config, the key tone plays first.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Configuration;
using MaterialDesignThemesBase;

namespace IXVOTRA.UI.UserControls;

/// <summary>
///     CCGPIBBorder.xaml 的交互逻辑
/// </summary>
public partial class CCGPIBBorder : UserControl
{
    public static readonly DependencyProperty OpenGPIBCommandProperty =
        DependencyProperty.Register("OpenGPIBCommand", typeof(ICommand), typeof(CCGPIBBorder));

    public ICommand OpenGPIBCommand
    {
        get => (ICommand)GetValue(OpenGPIBCommandProperty);
        set => SetValue(OpenGPIBCommandProperty, value);
    }

    public CCGPIBBorder()
    {
        InitializeComponent();
        bdGPIB.PreviewMouseLeftButtonUp += (sender, e) =>
        {
            // When no command is bound, or CanExecute returns false, the click is ignored and no
            // tone plays.
            if (OpenGPIBCommand == null) return;
            if (OpenGPIBCommand.CanExecute(null))
            {
                if (UserConfig.Instance.IsEnableButtonTone) SoundHelper.PlayKeyTone();
                OpenGPIBCommand.Execute(null);
            }
        };
    }
}
