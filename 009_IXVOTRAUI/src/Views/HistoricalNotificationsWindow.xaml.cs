/*
 * Code-behind for the historical notifications window, which adds a way to copy notifications to a
 * chosen USB drive. Tapping the drive button does one of two things. If SystemStatusManager
 * reports no drive online, it shows a warning dialog. Otherwise it rebuilds cmSwitchUDisk with one
 * item per drive that SystemAPI reports and opens the menu beside the button. Clicking an item
 * passes that item's drive string to HistoricalNotificationsViewModel.Copy on the dispatcher. The
 * button's own ContextMenu is cleared at initialization, so this handler is the only way the menu
 * opens.
 */
using Configuration;
using Framework;
using IXVOTRA.NngClient.API;
using IXVOTRA.UI.ViewModels;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IXVOTRA.UI.Views
{
    /// <summary>
    /// HistoricalNotificationsWindow.xaml 的交互逻辑
    /// </summary>
    public partial class HistoricalNotificationsWindow : SettingWindow
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public HistoricalNotificationsWindow():base(false)
        {
            InitializeComponent();
            _ViewModel = new HistoricalNotificationsViewModel();
        }

        /// <summary>
        /// 设置滚动条效果
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ScrollViewer_ManipulationBoundaryFeedback(object sender, ManipulationBoundaryFeedbackEventArgs e)
        {
            // Handling boundary feedback stops touch pans that overrun the list from shifting the
            // window.
            e.Handled = true;
        }

        /// <summary>
        /// 按键抬起
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void egSwitchUDisk_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var resource = LanguageHelper.LanguageResource;

            // The online state is read on every tap, so the dialog or the menu always reflects the
            // drive status at that moment.
            if (!SystemStatusManager.Instance.UDiskIsOnline)
            {
                var dialog = new WarningInfoDialog(resource["Tip"], resource["CopyUDiskIsOfflineTip"], true);
                // ShowDialog blocks until the warning is closed, and no menu opens on this path.
                dialog.ShowDialog();
            }
            else
            {
                // The menu is rebuilt before each opening, so drives that were added or removed
                // since the last tap are picked up.
                RefreshUDiskContextMenu();
                cmSwitchUDisk.PlacementTarget = egSwitchUDisk;
                cmSwitchUDisk.Placement = System.Windows.Controls.Primitives.PlacementMode.Left;
                // The negative offset moves the menu 20 device-independent units further to the
                // left of the button.
                cmSwitchUDisk.HorizontalOffset = -20d;
                cmSwitchUDisk.IsOpen = true;
            }
        }

        /// <summary>
        /// 初始化完成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void egSwitchUDisk_Initialized(object sender, System.EventArgs e)
        {
            // With no ContextMenu attached, a right-click or press-and-hold cannot open a menu,
            // which leaves cmSwitchUDisk as the only menu.
            egSwitchUDisk.ContextMenu = null;
        }

        /// <summary>
        /// 刷新UDisk菜单
        /// </summary>
        private void RefreshUDiskContextMenu()
        {
            // Clearing the menu first discards the items and Click handlers from the previous
            // opening, so no drive appears twice.
            cmSwitchUDisk.Items.Clear();
            var resource = LanguageHelper.LanguageResource;
            var uDisks = SystemAPI.GetUDisks();
            // Drives are sorted with the default string ordering, so "F:\" and "E:\" are listed as
            // E then F.
            uDisks = uDisks.OrderBy(o => o).ToList();
            for (int i = 0; i < uDisks.Count; i++)
            {
                // The header shows only the first character of each drive string, so "E:\" appears
                // as drive E, while Tag keeps the full string for the copy. An empty string would
                // make Substring throw.
                var item = new MenuItem()
                {
                    Header = resource["CopyToMobileUsbStick"] + resource["Colon"] + " " + uDisks[i].Substring(0, 1),
                    Tag = uDisks[i],
                    Style = (Style)FindResource("UDiskMenuItem")
                };
                item.Click += MenuItem_Click;
                cmSwitchUDisk.Items.Add(item);
            }
        }

        /// <summary>
        /// 菜单项被点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MenuItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Tag holds the full drive string stored when the menu was built.
            string selectedUDisk = (sender as MenuItem).Tag.ToString();
            // The background task only posts back to the dispatcher, so Copy still runs on the UI
            // thread, but only after this click handler has returned.
            Task.Run(new System.Action(() =>
            {
                Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    (_ViewModel as HistoricalNotificationsViewModel).Copy(selectedUDisk);
                }));
            }));
        }
    }
}
