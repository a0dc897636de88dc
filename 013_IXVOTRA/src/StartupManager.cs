/*
 * Launches and supervises the companion programs started at boot. LoadStartup runs on a
 * thread-pool task: it rebuilds the fixed StartupItem list, starts each existing executable
 * minimised after its own delay, registers an exit watcher on the MPC programs, and polls for
 * MPC.UI before raising OnUILoadCompleted for the splash window. Restart and Exit both use the
 * shared s_StartupItems list to signal each program by name. Exit can also kill the configured
 * shell and start Explorer before shutting the WPF application down.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using Xmas12.Log;
using Xmas12.OS;

namespace IXVOTRA
{
    /// <summary>
    /// Immutable description of one program to launch. Relative paths are resolved against the
    /// application base directory when the item is constructed.
    /// </summary>
    internal class StartupItem
    {
        public string Name { get; private set; }
        public string FilePath { get; private set; }
        public int WaitTimeMilliseconds { get; private set; }
        public string Arguments { get; private set; }
        public bool IsUI { get; private set; }

        public StartupItem(string name, string filePath, int waitTimeMilliseconds) : this(name, filePath, waitTimeMilliseconds, string.Empty, false)
        { }

        public StartupItem(string name, string filePath, int waitTimeMilliseconds, string arguments) : this(name, filePath, waitTimeMilliseconds, arguments, false)
        { }

        public StartupItem(string name, string filePath, int waitTimeMilliseconds, string arguments, bool isUI)
        {
            Name = name;
            if (!string.IsNullOrEmpty(filePath))
            {
                // A colon is taken to mean a drive-qualified absolute path. For example,
                // C:\tools\a.exe is kept as it is, while bll\MPC.BLL.exe becomes the application
                // base directory joined with bll\MPC.BLL.exe.
                if (filePath.Contains(':'))
                    FilePath = filePath;
                else
                    FilePath = Path.Combine(AppDomain.CurrentDomain.SetupInformation.ApplicationBase ?? string.Empty, filePath);
            }
            else
            {
                // An empty path stays empty, so File.Exists fails later and the item is only
                // logged as not found.
                FilePath = string.Empty;
            }
            WaitTimeMilliseconds = waitTimeMilliseconds;
            Arguments = arguments;
            IsUI = isUI;
        }


    }

    internal static class StartupManager
    {
        const string ExplorerName= "Explorer.exe";
        const string EShellName = "eshell.exe";
        private static readonly List<StartupItem> s_StartupItems = new List<StartupItem>();

        public static event Action? OnUILoadCompleted = null;


        private static bool _UILoadCompleted = false;
        /// <summary>
        /// OnUILoadCompleted fires only on a change from false to true, so repeated sets to true
        /// raise it once. Setting the value to false never raises it.
        /// </summary>
        public static bool UILoadCompleted
        {
            get => _UILoadCompleted;
            private set
            {
                if (_UILoadCompleted != value)
                {
                    _UILoadCompleted = value;
                    if (_UILoadCompleted)
                    {
                        OnUILoadCompleted?.Invoke();
                    }
                }
            }
        }

        public static void LoadStartup()
        {
            Task.Run(async () =>
            {
                await Task.Delay(500);
                // The list is cleared before it is refilled, so a LoadStartup run again by Restart
                // does not duplicate items.
                s_StartupItems.Clear();
                s_StartupItems.AddRange(new StartupItem[]
                {
                    new StartupItem("WpfTest", @"test\WpfTest.exe",0),
                    new StartupItem("MPC.BLL", @"bll\MPC.BLL.exe",0),
                    new StartupItem("MPC.UI", @"ui\MPC.UI.exe",0,"Topmost=true", true),
                    new StartupItem("MPC.Remote", @"remote\MPC.Remote.exe",5000),
                });

                List<Task> uiTasks = new List<Task>();

                //开机启动
                foreach (var startupItem in s_StartupItems)
                {
                    LogHelper.Info(startupItem.Name + @": " + startupItem.FilePath);
                    if (File.Exists(startupItem.FilePath))
                    {
                        // Each item gets its own task, so its WaitTimeMilliseconds delays only
                        // that program. MPC.Remote therefore starts about 5 s after the others.
                        Task task=Task.Run(async () =>
                        {
                            await Task.Delay(startupItem.WaitTimeMilliseconds);
                                // The working directory is set to the executable's own folder, so
                                // relative paths used by each program resolve there.
                                Process.Start(new ProcessStartInfo(startupItem.FilePath) { WindowStyle = ProcessWindowStyle.Minimized, WorkingDirectory = Path.GetDirectoryName(startupItem.FilePath), Arguments = startupItem.Arguments });
                        });
                        if (startupItem.IsUI)
                            uiTasks.Add(task);
                    }
                    else
                    {
                        LogHelper.Info(@"Can't find: " + startupItem.Name + @" : " + startupItem.FilePath);
                    }
                }

                //监控 MPC 进程退出事件，如果任一一个退出，则退出整个系统
                new ApplicationExitWatcher("MPC").Start(ExitMPCAll);

                //如果UI正常启动，则在后台运行2分钟后再关闭开机画面
                //如果60秒后UI还未启动，则关闭开机画面，显示错误
                for (int i = 0; i < 60; i++)
                {
                    if (ApplicationExitWatcher.IsAppRunning(@"MPC.UI"))
                    {
                        Task.Delay(120000).Wait();
                        break;
                    }
                    else
                    {
                        Task.Delay(1000).Wait();
                    }
                }

                // The flag is set whether or not MPC.UI was found, so the splash window reacts the
                // same way in both cases.
                UILoadCompleted = true;
            });
        }
        private static void ExitMPCAll()
        {
            // Application.Shutdown must run on the UI thread, so Exit is invoked through the
            // dispatcher. It exits with no prompt and leaves the shell running.
            Application.Current.Dispatcher.Invoke(() =>
            {
                Exit(false,false);
            });
        }

        /// <summary>
        /// Signals each known program to exit, waits 2 s, then runs LoadStartup again.
        /// UILoadCompleted is reset first so the completion event can fire again on the new run.
        /// </summary>
        public static void Restart()
        {

            UILoadCompleted = false;
            Task.Run(() =>
            {
                foreach (StartupItem startupItem in s_StartupItems)
                {
                    ApplicationExitWatcher.NotifyAppExit(startupItem.Name);
                }
                Task.Delay(2000).Wait();

                LoadStartup();
            });
        }

        /// <summary>
        /// With isTip, answering No returns before anything is signalled or killed. Otherwise every
        /// StartupItem is signalled by name. With isEShellClose, eshell.exe and the program the
        /// registry names as shell are also killed and Explorer is started on C:\, and then the
        /// application shuts down.
        /// </summary>
        public static void Exit(bool isTip, bool isEShellClose)
        {
            bool isExit = true;
            if (isTip)
            {
                MessageBoxResult iRet= MessageBox.Show(@"Are you sure to return to the Desktop?", @"Tip", MessageBoxButton.YesNo);
                if (iRet == MessageBoxResult.No)
                {
                    isExit=false;
                    return;
                }
            }

            if (isExit)
            {
                foreach (StartupItem startupItem in s_StartupItems)
                {
                    ApplicationExitWatcher.NotifyAppExit(startupItem.Name);
                }

                if (isEShellClose == true)
                {
                    KillProcess(EShellName);
                    KillProcess(GetEshellProgramName());
                    Process.Start(ExplorerName, @"C:\");
                }
                Application.Current.Shutdown();
            }
        }

        private static string GetEshellProgramName()
        {
            // Reads the Shell value from a registry key under HKLM and returns only its file name;
            // for example, C:\x\y.exe gives y.exe. A missing key or empty value yields an empty
            // string, which KillProcess ignores.
            string EShellName = string.Empty;
            const string RegKey = @"SOFTWARE\Microsoft\Windows Embedded\EEF\Shell Launcher";
            using var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(RegKey, false);
            if (key != null)
            {
                string? str1 = key.GetValue(@"Shell") as string;
                if (!string.IsNullOrEmpty(str1))
                {
                    EShellName = Path.GetFileName(str1);
                }
            }
            return EShellName;
        }
        private static void KillProcess(string strProcesses)
        {
            // Matching is case-insensitive and by substring against process names, which carry no
            // .exe suffix. For example, eshell.exe becomes ESHELL, and every process whose name
            // contains ESHELL is killed and waited on. Win32 and invalid-operation errors are
            // shown in a message box, and the loop continues.
            if (string.IsNullOrEmpty(strProcesses)) return;
            string upperProcess = strProcesses.ToUpper();
            if (upperProcess.EndsWith(@".EXE")) upperProcess = upperProcess[..^4];

            var pp = Process.GetProcesses();
            foreach (Process p in pp)
            {
                if (p.ProcessName.ToUpper().Contains(upperProcess))
                {
                    try
                    {
                        p.Kill();
                        p.WaitForExit();
                    }
                    catch (Win32Exception ex)
                    {
                        MessageBox.Show(ex.Message.ToString());
                    }
                    catch (InvalidOperationException ex)
                    {
                        MessageBox.Show(ex.Message.ToString());
                    }
                }
            }
        }
    }
}
