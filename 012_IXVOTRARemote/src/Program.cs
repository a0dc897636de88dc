using System;
using System.IO.Ports;
using System.Threading;
using System.Windows.Forms;
using Xmas12.Log;
using Xmas12.OS;

namespace IXVOTRA.Remote
{
    internal static class Program
    {
        static Mutex? s_SingleInstanceMutex;

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // 確保程式只執行一次
            var isNew = false;
            // A named mutex is system-wide, so a second instance exits here before touching any
            // port.
            var mutexName = "IXVOTRA.Remote.exe";
            s_SingleInstanceMutex = new Mutex(true, mutexName, out isNew);
            if (!isNew)
                return;

            try
            {
                // A logging setup failure is ignored so the service still starts.
                LogHelper.CreateConfigFileLogger("nlog.config");
            }
            catch { }
            // To customize application configuration such as set high DPI settings or default font,
            // see https://aka.ms/applicationconfiguration.
            ApplicationConfiguration.Initialize();

            // 初始化指令管理
            InstructionManager.Initialize();

            // 檢查是否有要關閉的傳訊
            var aeWatcher = new ApplicationExitWatcher("MPC.Remote");
            // An exit request ends the whole process through Environment.Exit.
            aeWatcher.Start(ExitApplication);

            // Runs the message loop with no window.
            Application.Run();

            // 釋放 mutex
            if (s_SingleInstanceMutex != null)
            {
                // 釋放 Mutex (無需把 WaitOne，原因是程序若沒起動就不回出現 Release 的 Exception。
                s_SingleInstanceMutex.ReleaseMutex();
                s_SingleInstanceMutex = null;
            }

            InstructionManager.Uninitialize();
        }

        private static void ExitApplication()
        {
            Environment.Exit(0);
        }
    }
}
