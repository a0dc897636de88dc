/*
 * Reads the newest log file of one of three programs and splits its lines into six lists by level.
 * SetProgramLogType maps a program key to a sibling folder of this program's base directory and
 * picks the *.log file with the latest write time. It reads that file while the other program may
 * still be writing it, then replaces every level list, so SetProperty raises a change for each
 * one. The lists start empty and stay so until that call, and an unknown key leaves them as they
 * are.
 */
using IXVOTRA.UI.MasterStyle;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace IXVOTRA.UI.ViewModels
{
    /// <summary>
    /// The program log of the front end, the back end or the remote program (ProgramLog_UI,
    /// ProgramLog_BLL, ProgramLog_Remote): the lines of its newest log file, split by level.
    /// Each program writes "date time LEVEL message" lines to logs\*.log beside its exe; the three
    /// exes sit in ui\, bll\ and remote\ under the launcher.
    /// </summary>
    public class DebugLogViewModel : WindowViewModelBase
    {
        /// <summary>
        /// The only keys SetProgramLogType accepts; any other key returns at once without touching
        /// the lists.
        /// </summary>
        private static readonly Dictionary<string, string> ProgramFolders = new Dictionary<string, string>()
        {
            { "ProgramLog_UI", "ui" },
            { "ProgramLog_BLL", "bll" },
            { "ProgramLog_Remote", "remote" },
        };

        private string _Title;
        public string Title { get => _Title; set => SetProperty(ref _Title, value); }

        private List<string> _TraceLogList = new List<string>();
        public List<string> TraceLogList { get => _TraceLogList; set => SetProperty(ref _TraceLogList, value); }

        private List<string> _DebugLogList = new List<string>();
        public List<string> DebugLogList { get => _DebugLogList; set => SetProperty(ref _DebugLogList, value); }

        private List<string> _InfoLogList = new List<string>();
        public List<string> InfoLogList { get => _InfoLogList; set => SetProperty(ref _InfoLogList, value); }

        private List<string> _WarnLogList = new List<string>();
        public List<string> WarnLogList { get => _WarnLogList; set => SetProperty(ref _WarnLogList, value); }

        private List<string> _ErrorLogList = new List<string>();
        public List<string> ErrorLogList { get => _ErrorLogList; set => SetProperty(ref _ErrorLogList, value); }

        private List<string> _FatalErrorLogList = new List<string>();
        public List<string> FatalErrorLogList { get => _FatalErrorLogList; set => SetProperty(ref _FatalErrorLogList, value); }

        public void SetProgramLogType(string programLogType)
        {
            if (!ProgramFolders.TryGetValue(programLogType, out string folder)) return;
            // ".." climbs from this program's base directory to the launcher folder, so
            // "ProgramLog_BLL" resolves to launcher\bll\logs.
            string dir = Path.Combine(AppContext.BaseDirectory, "..", folder, "logs");
            // A missing folder or a folder with no *.log file gives null, and all six lists then
            // become empty.
            var newest = Directory.Exists(dir) ? new DirectoryInfo(dir).GetFiles("*.log").OrderByDescending(f => f.LastWriteTime).FirstOrDefault() : null;
            var lines = new List<string>();
            if (newest != null)
            {
                // FileShare.ReadWrite lets the file open even while the logging program still
                // holds it open for writing.
                using var stream = new FileStream(newest.FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                using var reader = new StreamReader(stream);
                string? line;
                while ((line = reader.ReadLine()) != null) lines.Add(line);
            }
            // The level must have a space on each side, so "INFO" does not match "INFORMATION". A
            // message that itself contains " WARN " or a similar word also lands in that level's
            // list.
            List<string> Level(string level) => lines.Where(l => l.Contains(" " + level + " ")).ToList();
            // Each level gets a new list rather than a refilled one, so the setter sees a changed
            // reference and notifies the view.
            TraceLogList = Level("TRACE");
            DebugLogList = Level("DEBUG");
            InfoLogList = Level("INFO");
            WarnLogList = Level("WARN");
            ErrorLogList = Level("ERROR");
            FatalErrorLogList = Level("FATAL");
        }
    }
}
