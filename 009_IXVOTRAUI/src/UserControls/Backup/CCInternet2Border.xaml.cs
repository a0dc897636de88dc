/*
 * Turns a left-button release over bdInternet into one run of the command bound to
 * OpenInternetCommand, preceded by a key tone when UserConfig.Instance.IsEnableButtonTone is set.
 * Nothing runs unless a command is bound and reports CanExecute(null) as true.
 */
using Configuration;
using MaterialDesignThemesBase;
using IXVOTRA.DataCenter;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Xmas12.Core;

namespace IXVOTRA.UI.UserControls.Backup
{
    /// <summary>
    /// CCInternet2Border.xaml 的交互逻辑
    /// </summary>
    public partial class CCInternet2Border : UserControl
    {
        public ICommand OpenInternetCommand
        {
            get { return (ICommand)GetValue(OpenInternetCommandProperty); }
            set { SetValue(OpenInternetCommandProperty, value); }
        }

        /// <summary>
        /// Null by default, so the control does nothing on click until a command is set or bound.
        /// </summary>
        public static readonly DependencyProperty OpenInternetCommandProperty = DependencyProperty.Register("OpenInternetCommand", typeof(ICommand), typeof(CCInternet2Border), new PropertyMetadata(null));

        public CCInternet2Border()
        {
            InitializeComponent();

            bdInternet.PreviewMouseLeftButtonUp += BdInternet_PreviewMouseLeftButtonUp;
        }

        private void BdInternet_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The command is always called with a null parameter.
            if (OpenInternetCommand != null && OpenInternetCommand.CanExecute(null))
            {
                if (UserConfig.Instance.IsEnableButtonTone) SoundHelper.PlayKeyTone();
                OpenInternetCommand.Execute(null);
            }
        }
    }
}
