/*
 * Runs the command bound to OpenDateCommand when the left mouse button is released over the bdDate
 * element, first playing a key tone if UserConfig enables button tones. The constructor subscribes
 * only after InitializeComponent, which assigns bdDate.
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
    /// CCDateBorder.xaml 的交互逻辑
    /// </summary>
    public partial class CCDateBorder : UserControl
    {
        public ICommand OpenDateCommand
        {
            get { return (ICommand)GetValue(OpenDateCommandProperty); }
            set { SetValue(OpenDateCommandProperty, value); }
        }

        /// <summary>
        /// Default null; while unset, releases over bdDate do nothing.
        /// </summary>
        public static readonly DependencyProperty OpenDateCommandProperty = DependencyProperty.Register("OpenDateCommand", typeof(ICommand), typeof(CCDateBorder), new PropertyMetadata(null));

        public CCDateBorder()
        {
            InitializeComponent();

            bdDate.PreviewMouseLeftButtonUp += BdDate_PreviewMouseLeftButtonUp;
        }

        private void BdDate_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A disabled command gets neither tone nor action, and the command always receives a
            // null parameter.
            if (OpenDateCommand != null && OpenDateCommand.CanExecute(null))
            {
                if (UserConfig.Instance.IsEnableButtonTone) SoundHelper.PlayKeyTone();
                OpenDateCommand.Execute(null);
            }
        }

    }
}
