/*
 * Start-up window that polls the power-on self-test from a background loop. Once progress reaches
 * 100, it checks product authorization and then opens MainWindow modally, passing itself in. The
 * loop and the UI thread share one CancellationTokenSource, which is cancelled just before
 * MainWindow opens so that the loop ends.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Threading;

using IXVOTRA.NngClient.API;
using IXVOTRA.NngComm.BusinessModel.SysData;

using Xmas12.OS.Native;

namespace IXVOTRA.UI
{
    /// <summary>
    /// SelfTestWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SelfTestWindow : Window
    {
        public double SelfTestProgress
        {
            get { return (double)GetValue(SelfTestProgressProperty); }
            set { SetValue(SelfTestProgressProperty, value); }
        }

        /// <summary>
        /// Registered as a dependency property with a default of 0.0, so it can act as a binding
        /// source and its changes raise property-change notifications.
        /// </summary>
        public static readonly DependencyProperty SelfTestProgressProperty =
            DependencyProperty.Register("SelfTestProgress", typeof(double), typeof(SelfTestWindow), new PropertyMetadata(0.0));

        private CancellationTokenSource _SelfTestCancelTokenSource = new CancellationTokenSource();

        public SelfTestWindow()
        {
            InitializeComponent();
            this.Loaded += SelfTestWindow_Loaded;
        }

        private void SelfTestWindow_Loaded(object sender, RoutedEventArgs e)
        {
            WindowInteropHelper helper = new WindowInteropHelper(this);

            // The native handle exists once the window has loaded, which is why the foreground
            // call is made here and not in the constructor.
            NativeMethods.ForceForegroundWindow(helper.Handle);

            Task.Run(() =>
            {
                // After a first 1000 ms delay, the loop checks for cancellation, waits 500 ms,
                // then runs one poll on the UI thread. Dispatcher.Invoke is synchronous, so the
                // loop waits while any dialog opened inside it is showing.
                Thread.Sleep(1000);
                while (true)
                {
                    if (_SelfTestCancelTokenSource.IsCancellationRequested)
                        break;

                    Thread.Sleep(500);
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        this.SelfTestProgress = SystemAPI.GetPowerOnSeflTestProgress();

                        if (this.SelfTestProgress >= 100)
                        {
                            var authorizationInfo = SystemAPI.ReadAuthorizationInfo();
                            // A null result or a cleared prompt flag goes straight to MainWindow.
                            // When a prompt is needed, MainWindow opens only if the authorization
                            // dialog returns true. Otherwise nothing is cancelled, and the next
                            // poll 500 ms later shows the dialog again.
                            if (authorizationInfo != null && authorizationInfo.isNeedPrompt)
                            {
                                NngAuthorizationInfo authorizationInfo_new = SystemAPI.ReadAuthorizationInfo();
                                ProductAuthorizationWindow status_prompt = new ProductAuthorizationWindow(authorizationInfo_new);
                                var status = status_prompt.ShowDialog();
                                if (status.HasValue && status.Value)
                                {
                                    status_prompt.Close();
                                    // Cancelling before ShowDialog means that when MainWindow
                                    // closes and Invoke returns, the loop sees the request and
                                    // exits instead of opening another MainWindow.
                                    _SelfTestCancelTokenSource.Cancel();
                                    MainWindow window = new MainWindow(this);
                                    window.ShowDialog();
                                }
                            }
                            else
                            {
                                _SelfTestCancelTokenSource.Cancel();
                                MainWindow window = new MainWindow(this);
                                window.ShowDialog();
                            }
                        }
                    });
                }
            });
        }

        /// <summary>
        /// Each time playback ends, the media position is set back to one second in.
        /// </summary>
        private void MediaElement_MediaEnded(object sender, RoutedEventArgs e)
        {
            (sender as MediaElement).Position = new TimeSpan(0, 0, 1);
        }
    }

}
