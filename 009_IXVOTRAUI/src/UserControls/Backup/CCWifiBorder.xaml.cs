/*
 * Connects a left-button release on the bdWifi element to OpenWifiCommand: if a command is bound
 * and CanExecute(null) returns true, a key tone plays when UserConfig enables it, and then the
 * command executes with a null parameter.
 */
using Configuration;
using MaterialDesignThemesBase;
using IXVOTRA.DataCenter;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IXVOTRA.UI.UserControls.Backup
{
    /// <summary>
    /// CCWifiBorder.xaml 的交互逻辑
    /// </summary>
    public partial class CCWifiBorder : UserControl
    {
        public ICommand OpenWifiCommand
        {
            get { return (ICommand)GetValue(OpenWifiCommandProperty); }
            set { SetValue(OpenWifiCommandProperty, value); }
        }

        /// <summary>
        /// Default null; clicks are ignored until a command is assigned or bound.
        /// </summary>
        public static readonly DependencyProperty OpenWifiCommandProperty = DependencyProperty.Register("OpenWifiCommand", typeof(ICommand), typeof(CCWifiBorder), new PropertyMetadata(null));

        public CCWifiBorder()
        {
            InitializeComponent();

            bdWifi.PreviewMouseLeftButtonUp += BdWifi_PreviewMouseLeftButtonUp;
        }

        private void BdWifi_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (OpenWifiCommand != null && OpenWifiCommand.CanExecute(null))
            {
                // The tone comes before Execute, so it sounds even if the command then throws.
                if (UserConfig.Instance.IsEnableButtonTone) SoundHelper.PlayKeyTone();
                OpenWifiCommand.Execute(null);
            }
        }

    }
}
