/*
 * Full-screen splash window shown while StartupManager launches the other programs. It loops a
 * loading video until StartupManager reports that the UI load has finished, then hides the loading
 * image and video and shows imgCrash. It also watches mouse-up positions for a hidden exit
 * gesture. Tapping top-left, top-right, bottom-right, bottom-left and then the centre, in that
 * order, asks the user to confirm a return to the desktop.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;

namespace IXVOTRA
{
    /// <summary>
    /// LoadingWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LoadingWindow
    {
        public const int WM_COPYDATA = 0x004A;
        const int TouchArea_Width = 200;
        const int TouchArea_Height = 200;

        /// <summary>
        /// Holds the region values of the gesture tapped so far, in order. Five entries means the
        /// gesture is complete.
        /// </summary>
        private List<uint> _TouchValueList = new List<uint>(5);

        public LoadingWindow()
        {
            InitializeComponent();
            Loaded += LoadingWindow_Loaded;
            StartupManager.OnUILoadCompleted += StartupManager_OnUILoadCompleted;
            Activated += LoadingWindow_Activated;
            PreviewMouseDown += LoadingWindow_PreviewMouseDown;
        }

        private void LoadingWindow_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            Xmas12.Log.LogHelper.Debug($"MPC_LoadingWindow: MouseDown");
        }

        private void LoadingWindow_Activated(object? sender, EventArgs e)
        {
            Xmas12.Log.LogHelper.Debug($"MPC_LoadingWindow: Activated");
        }

        private void LoadingWindow_Loaded(object sender, RoutedEventArgs e)
        {
            WindowInteropHelper helper = new WindowInteropHelper(this);
            // The native handle only exists once the window is loaded, which is why both the
            // foreground call and the hook are done in Loaded rather than in the constructor.
            Xmas12.OS.Native.NativeMethods.ForceForegroundWindow(helper.Handle);

            //为HwndSource对象添加一个钩子方法WndProc
            IntPtr hwnd = new WindowInteropHelper(this).Handle;
            HwndSource.FromHwnd(hwnd).AddHook(WndProc);
        }

        /// <summary>
        /// The hook the window adds: no message is handled here, each goes on to WPF.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            return IntPtr.Zero;
        }
    
        private void StartupManager_OnUILoadCompleted()
        {
            // StartupManager raises the event from its background task, so the visibility change
            // is marshalled to the UI thread.
            Application.Current.Dispatcher.BeginInvoke(() =>
            {
                ShowLoadingProgressImage(false);
            });
        }

        private void MediaElement_MediaEnded(object sender, RoutedEventArgs e)
        {
            // Rewinding to one second keeps the clip looping while loading continues. Once loading
            // is done, the video simply stops at its end.
            if (!StartupManager.UILoadCompleted)
            {
                ((MediaElement)sender).Position = new TimeSpan(0, 0, 1);
            }
        }
        private void ShowLoadingProgressImage(bool bShow)
        {
            if (bShow)
            {
                imgLoading.Visibility = Visibility.Visible;
                imgCrash.Visibility = Visibility.Hidden;
                mediaLoading.Visibility = Visibility.Visible;
                mediaLoading.Position = new TimeSpan(0, 0, 1);
            }
            else
            {
                imgLoading.Visibility = Visibility.Hidden;
                mediaLoading.Visibility = Visibility.Hidden; 
                imgCrash.Visibility = Visibility.Visible;
            }
        }

        private void AddTouchPoint(Point pt)
        {
            uint ptValue = CheckTouchPosition(pt);
            // A tap is kept only if its value equals 2 to the power of the number of taps kept so
            // far, so the order must be 1, 2, 4, 8, 16. For example, after top-left and top-right
            // (count 2), a bottom-right tap gives 4 = 2^2 and is added. Any other tap, including
            // one outside every region (worth 0), clears the list and does not itself start a new
            // sequence.
            if (ptValue == Math.Pow(2, _TouchValueList.Count))
                _TouchValueList.Add(ptValue);
            else
                _TouchValueList.Clear();
        }

        /// <summary>
        /// Horizontal bounds use the window Width and vertical bounds use the primary screen
        /// height, and the first matching region wins. The centre box is 200 by 200 around the
        /// midpoint; on a 1920x1080 window it covers x 860 to 1060 and y 440 to 640.
        /// </summary>
        private uint CheckTouchPosition(Point pt)
        {
            int ScreenWidth = (int)SystemParameters.PrimaryScreenWidth;
            int ScreenHeigh = (int)SystemParameters.PrimaryScreenHeight;

            if (pt.X <= TouchArea_Width && pt.Y <= TouchArea_Height)
                return 0x00000001;
            else if (pt.X >= this.Width - TouchArea_Width && pt.Y <= TouchArea_Height)
                return 0x00000002;
            else if (pt.X >= this.Width - TouchArea_Width && pt.Y >= ScreenHeigh - TouchArea_Height)
                return 0x00000004;
            else if (pt.X <= this.Width - TouchArea_Width && pt.Y >= ScreenHeigh - TouchArea_Height)
                return 0x00000008;
            else if (pt.X >= this.Width / 2 - TouchArea_Width / 2 && pt.X <= this.Width / 2 + TouchArea_Width / 2
                  && pt.Y >= ScreenHeigh / 2 - TouchArea_Height / 2 && pt.Y <= ScreenHeigh / 2 + TouchArea_Height / 2)
                return 0x00000010;
            else
                return 0x00000000;
        }

        private bool IsExitToDesktop()
        {
            return _TouchValueList.Count == 5;
        }

        /// <summary>
        /// Each mouse-up feeds the gesture. On the fifth correct tap, Exit asks for confirmation
        /// and, on Yes, kills the shell and starts Explorer before shutting down.
        /// </summary>
        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            Point ptTouch = e.GetPosition(this);
            AddTouchPoint(ptTouch);
            if (IsExitToDesktop())
                StartupManager.Exit(true, true);
            base.OnMouseDown(e);
        }

    }
}
