/*
 * Sets up the process when the WPF application starts. It hides the mouse cursor, tries to load
 * logging from nlog.config, sends the three global exception sources to the log, and then hands
 * off to StartupManager.LoadStartup to launch the other programs. The handlers only log, except
 * that a Win32Exception raised on the UI thread is marked handled so the application keeps
 * running.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using Xmas12.Log;
using Xmas12.OS.Native;

namespace IXVOTRA
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            NativeMethods.ShowCursor(false);
            try
            {
                // Any failure while reading the logging config is swallowed, so startup still goes
                // on to register the handlers and call LoadStartup.
                LogHelper.CreateConfigFileLogger("nlog.config");
            }
            catch { }
            Current.DispatcherUnhandledException += Current_DispatcherUnhandledException;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;
            StartupManager.LoadStartup();
        }

        private void TaskScheduler_UnobservedTaskException(object? sender, UnobservedTaskExceptionEventArgs e)
        {
            LogHelper.Error(e.Exception);
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            StringBuilder sbEx = new StringBuilder();
            // The prefix marks exceptions after which the runtime will end the process.
            // ExceptionObject need not be an Exception, so in that case it is appended as it is.
            if (e.IsTerminating)
            {
                sbEx.Append(@"App Exception Will Exit");
            }
            if (e.ExceptionObject is Exception)
            {
                sbEx.Append((e.ExceptionObject as Exception)!.ToString());
            }
            else
            {
                sbEx.Append(e.ExceptionObject);
            }
            LogHelper.Error(@"CurrentDomain_UnhandledException : " + sbEx + " ");
        }

        /// <summary>
        /// Only a Win32Exception is marked handled here. Every other UI-thread exception is logged
        /// but left unhandled, so WPF's default termination still applies to it.
        /// </summary>
        private void Current_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            // NET ERROR CODE
            if (e.Exception is Win32Exception)
            {
                // 設定是否已處理例外狀況，如此即可防止因為發生未處理例外狀況而導致終止流程 
                e.Handled = true;
                LogHelper.Error($"Win32Exception_NativeErrorCode: {((Win32Exception)e.Exception).NativeErrorCode}");
            }
            // A Win32Exception is logged twice: first its native code on the line above, then the
            // full exception here.
            LogHelper.Error(e.Exception);
        }
    }
}
