/*
 * Confirmation dialog that shows a caller-supplied title and message and reports one of three
 * outcomes: Cancel gives DialogResult false, OK gives true with IsConnect true, and Forget gives
 * true with IsConnect false.
 */
using Configuration;
using Framework;
using MaterialDesignThemes.Wpf;
using MaterialDesignThemesBase;
using System.Windows;
using System.Windows.Controls;

namespace IXVOTRA.UI.Views.Diglog;

public partial class WifiConnectDialog : WindowBase
{
    public bool IsConnect { get; set; } = false;

    public WifiConnectDialog(string title, string message)
        : base(false)
    {
        this.InitializeComponent();
        this.txbTitle.Text = title;
        this.txbMessage.Text = message;
        // The sound plays only when the user's prompt-tone setting is on.
        if (UserConfig.Instance.IsEnablePromptTone) SoundHelper.PlayShowDialog();
    }

    private void CloseWindow(bool result)
    {
        // DialogResult is set before WindowClosed runs, so it is already in place when the base
        // class handles the close.
        base.DialogResult = result;
        base.WindowClosed(this, null);
    }

    private void btnCancel_Click(object sender, RoutedEventArgs e)
    {
        // Cancel leaves IsConnect as it was, so callers should test DialogResult first.
        CloseWindow(false);
    }

    private void btnOK_Click(object sender, RoutedEventArgs e)
    {
        IsConnect = true;
        CloseWindow(true);
    }

    private void btnForget_Click(object sender, RoutedEventArgs e)
    {
        IsConnect = false;
        CloseWindow(true);
    }
}
