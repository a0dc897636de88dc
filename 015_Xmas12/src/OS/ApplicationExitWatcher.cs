/*
 * Coordinates shutdown between processes through files in one temp folder. Start writes this
 * process's id to "name.pid" and polls every 500 ms. The exit action runs at most once: either
 * when another process has written "name.exit" through NotifyAppExit, or when a registered
 * "name.*" process that this watcher saw alive has ended. IsAppRunning checks the pid file first
 * and then the process list.
 */
using System.Diagnostics;

namespace Xmas12.OS
{
    /// <summary>
    /// Lets the launcher and the programs it starts stop together, across processes, through files
    /// in a shared temp folder: a started watcher registers "name.pid"; NotifyAppExit(name) writes
    /// "name.exit", which that watcher sees and answers with its exit action. A watcher named "MPC"
    /// also fires when a registered program "MPC.*" that it saw running has ended.
    /// </summary>
    public class ApplicationExitWatcher
    {
        private const int PollMilliseconds = 500;
        /// <summary>
        /// Keeps every started watcher, and with it its timer, referenced for the life of the
        /// process.
        /// </summary>
        private static readonly List<ApplicationExitWatcher> _Running = new List<ApplicationExitWatcher>();
        /// <summary>
        /// Once a name is in this set, the end of that process triggers the exit action.
        /// </summary>
        private readonly HashSet<string> _SeenChildren = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private Timer _Timer;
        private Action _OnExit;
        private DateTime _StartedUtc;
        /// <summary>
        /// Stays 0 until the exit action has run, then becomes 1; Poll sets it atomically.
        /// </summary>
        private int _Fired;

        public ApplicationExitWatcher(string appName)
        {
            AppName = appName;
        }

        public string AppName { get; }

        internal static string Folder
        {
            get
            {
                string dir = Path.Combine(Path.GetTempPath(), "Xmas12.AppExit");
                // The folder is created on every access; CreateDirectory does nothing when it
                // already exists.
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        private static string PidFile(string name) => Path.Combine(Folder, name + ".pid");

        private static string ExitFile(string name) => Path.Combine(Folder, name + ".exit");

        public void Start(Action onExit)
        {
            _OnExit = onExit;
            _StartedUtc = DateTime.UtcNow;
            File.WriteAllText(PidFile(AppName), Process.GetCurrentProcess().Id.ToString());
            // Removes the pid file when the process ends normally, so IsAppRunning no longer finds
            // it.
            AppDomain.CurrentDomain.ProcessExit += (s, e) => TryDelete(PidFile(AppName));
            lock (_Running)
                _Running.Add(this);
            // The first poll comes after 500 ms, then one every 500 ms on a thread-pool thread.
            _Timer = new Timer(_ => Poll(), null, PollMilliseconds, PollMilliseconds);
        }

        private void Poll()
        {
            try
            {
                if (IsSignalled() || HasChildEnded())
                {
                    // Timer callbacks can overlap, so this exchange lets only the first caller
                    // stop the timer and run the action.
                    if (Interlocked.Exchange(ref _Fired, 1) == 0)
                    {
                        _Timer.Dispose();
                        _OnExit?.Invoke();
                    }
                }
            }
            catch (Exception ex)
            {
                // Logging here keeps the exception from escaping the thread-pool callback, where
                // it would end the process.
                Log.LogHelper.Error(ex);
            }
        }

        private bool IsSignalled()
        {
            string file = ExitFile(AppName);
            // A file written up to one second before Start still counts, while an older one left
            // from an earlier run is ignored. Example: a file written 0.5 s before Start fires the
            // action, and one written 3 s before does not.
            return File.Exists(file) && File.GetLastWriteTimeUtc(file) >= _StartedUtc.AddSeconds(-1);
        }

        private bool HasChildEnded()
        {
            // Example: for AppName "MPC", "MPC.Viewer.pid" matches and gives the name
            // "MPC.Viewer", while "MPC.pid" itself does not match.
            foreach (var file in Directory.GetFiles(Folder, AppName + ".*.pid"))
            {
                string child = Path.GetFileNameWithoutExtension(file);
                if (IsRegisteredAlive(child))
                    _SeenChildren.Add(child);
            }
            // A remembered name counts as ended when its pid file is gone or unreadable or its
            // process has exited. Names never seen alive cannot fire.
            return _SeenChildren.Any(c => !IsRegisteredAlive(c));
        }

        private static bool IsRegisteredAlive(string name)
        {
            try
            {
                string file = PidFile(name);
                // A missing file, or text that is not a number, counts as not running.
                if (!File.Exists(file) || !int.TryParse(File.ReadAllText(file).Trim(), out int pid))
                    return false;
                // GetProcessById throws when no process has that id, and the catch turns that into
                // false.
                using (var p = Process.GetProcessById(pid))
                    return !p.HasExited;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static bool IsAppRunning(string appName)
        {
            if (IsRegisteredAlive(appName))
                return true;
            // When no live registration is found, any process with this name counts.
            var processes = Process.GetProcessesByName(appName);
            foreach (var p in processes) p.Dispose();
            return processes.Length > 0;
        }

        /// <summary>Asks the program watching under appName to exit.</summary>
        public static void NotifyAppExit(string appName)
        {
            // The watcher checks only the file's write time and never parses this timestamp text.
            File.WriteAllText(ExitFile(appName), DateTime.UtcNow.ToString("o"));
        }

        private static void TryDelete(string file)
        {
            try { File.Delete(file); } catch (Exception) { }
        }
    }
}
