/*
 * Entry point of the UI process. It allows one instance per product ID through a named mutex, then
 * initialises the Nng client manager, the WPF application, the settings and the database in that
 * order. After that it shows the first window modally. Global handlers log exceptions from the
 * dispatcher, from unobserved tasks and from other threads. An exit watcher can end the process at
 * any time.
 */
using CommunityToolkit.Mvvm.Messaging;
using IXVOTRA.DataCenter.Data.DB;
using IXVOTRA.NngClient;
using IXVOTRA.NngClient.API;
using Configuration;
using Xmas12.Log;
using Xmas12.OS;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

using static PInvoke.User32;
using PInvoke;
using Xmas12.Business;

namespace IXVOTRA.UI
{
    class Program
    {
        private static AppInitializer appInitializer = new AppInitializer();
        /// <summary>
        /// The mutex is named from SystemConfig.Instance.ProductID, so every process with the same
        /// product ID competes for the same system-wide mutex.
        /// </summary>
        static Mutex mutex = null;
        [STAThread]
        static void Main(params string[] args)
        {
            //这个必须大于MainWindow 里面的拉起进程异常退出的超时时间
            mutex = new Mutex(false, SystemConfig.Instance.ProductID);
            // If another process holds the mutex for the whole 5000 ms wait, Main returns with no
            // window shown. The return sits before the try, so ReleaseMutex runs only after a
            // successful wait.
            if (!mutex.WaitOne(5000))
            {
                return;
            }

            try
            {
                NngClient.ClientManager.Initialize();

                Application app = appInitializer.Initialize();

                // This is called directly, not as a Startup event handler, hence the null
                // arguments. It attaches the global exception handlers before settings and
                // database start-up.
                Current_Startup(app, null);
                Application.Current.Exit += Current_Exit;

                appInitializer.SettingsInitialize();
                DataBase.Initialize();

                new ApplicationExitWatcher("MPC.UI").Start(ExitApplication);
                // With a debugger attached, the self-test is skipped and MainWindow opens with a
                // null argument. Otherwise SelfTestWindow opens MainWindow itself. ShowDialog
                // blocks Main until the window closes.
                if (System.Diagnostics.Debugger.IsAttached)
                {
                    MainWindow mainwindow = new MainWindow(null);
                    mainwindow.ShowDialog();
                }
                else
                {
                    SelfTestWindow window = new SelfTestWindow();
                    window.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                // Start-up exceptions are logged and swallowed, so Main ends normally and the
                // finally block still releases the mutex.
                LogHelper.Error(ex);
            }
            finally
            {
                mutex.ReleaseMutex();
            }
        }
        private static unsafe void WindowHookEx()
        {
            var threadId = Kernel32.GetCurrentThreadId();
            Verify(
                SetWindowsHookEx(WindowsHookType.WH_CALLWNDPROCRET, (code, param, lParam) =>
                {
                    ref CWPRETSTRUCT cwpRetStruct = ref Unsafe.AsRef<CWPRETSTRUCT>(lParam.ToPointer());
                    bool isSizingMove = cwpRetStruct.message == WindowMessage.WM_GETTEXT;
                    if (isSizingMove)
                    {
                        Marshal.SetLastSystemError(0);
                    }
                    var result = PInvoke.User32.CallNextHookEx(IntPtr.Zero, code, param, lParam);
                    return result;
                }, IntPtr.Zero, threadId)
            );
        }
        private static T Verify<T>(T handle)
            where T : SafeHandle
        {
            if (!handle.IsInvalid)
                return handle;
            var error = Marshal.GetLastWin32Error();
            if (error == (int)Win32ErrorCode.ERROR_SUCCESS)
                return handle;

            throw new PInvoke.Win32Exception(error);
        }

        private static void Current_Startup(object sender, StartupEventArgs e)
        {

            Application.Current.DispatcherUnhandledException += Current_DispatcherUnhandledException;
            System.Threading.Tasks.TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
        }

        private static void Current_Exit(object sender, ExitEventArgs e)
        {
            LogHelper.Warn("Current App Exit");
        }

        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {

            StringBuilder sb = new StringBuilder();
            if (e.IsTerminating)
            {
                // The terminating marker and the exception text are appended with no separator
                // between them.
                sb.Append("App Exception Will Exit");
            }
            if (e.ExceptionObject is Exception)
            {
                sb.Append((e.ExceptionObject as Exception).ToString());
            }
            else
            {
                sb.Append(e.ExceptionObject);
            }
            LogHelper.Error("CurrentDomain_UnhandledException : " + sb.ToString() + "\r\n");
        }

        private static void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            LogHelper.Error(e.Exception);
        }
        private static void Current_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // Only a Win32Exception is marked handled, which lets the dispatcher keep running.
            // Every exception is then logged in full, and the others stay unhandled.
            if (e.Exception is System.ComponentModel.Win32Exception ex)
            {
                e.Handled = true;
                LogHelper.Error($"Win32Exception_NativeErrorCode: {ex.NativeErrorCode}");
            }
            LogHelper.Error(e.Exception);
        }

        /// <summary>
        ///  启动器检测到需要退出应用的时候触发
        /// </summary>
        private static void ExitApplication()
        {
            LogHelper.Warn("ApplicationExitWatcher     Exit  ");
            // The process ends with exit code 0 whatever windows are still open.
            Environment.Exit(0);
        }

        /// <summary>
        /// Splits the text on separator, then splits each entry on '='. Entries without '=' are
        /// skipped, keys are trimmed and lower-cased, values are trimmed, and a repeated key keeps
        /// its last value. For "A = 1; b=2;c" with ';' the result is {a: 1, b: 2}. For "k=x=y" only
        /// "x" is kept, because text after a second '=' is dropped.
        /// </summary>
        public static Dictionary<string, string> ParseKeyValuePairFromText(string text, char separator)
        {
            Dictionary<string, string> parsedFile = new Dictionary<string, string>();
            string[] keyValaues = text.Split(separator);
            foreach (string keyValue in keyValaues)
            {
                string[] values = keyValue.Split('=');
                if (values == null || values.Length < 2)
                {

                    continue;
                }
                parsedFile[values[0].Trim().ToLower()] = values[1].Trim();
            }

            return parsedFile;
        }

    }
}
