/*
 * Wraps an Xmas12.Log logger bound to a single file target and formats diagnosis records as
 * multi-line entries. The constructor normalizes the directory, builds a private configuration and
 * factory, and turns logging on. Log writes one entry per record. ClearFiles deletes the whole
 * output directory while logging is paused.
 */
using System;
using System.Linq;
using System.Text;

using IXVOTRA.Common.Enum;
using Xmas12.Log;
using Xmas12.Log.Config;
using Xmas12.Log.Targets;


namespace IXVOTRA.BLL.Diagnosis.Logs
{
    public class DiagnosisLogger : IDisposable
    {
        public string OutputPath { get; private set; }
        public Logger Logger { get; private set; }
        private bool LogEnable { get; set; }

        internal DiagnosisLogger(string dirPath,string logFileName,int fileNum,long fileSizeBytes)
        {
            // Splitting on backslashes with empty entries removed and then recombining with
            // Path.Combine collapses runs of backslashes into single platform separators between
            // the segments.
            OutputPath = System.IO.Path.Combine(dirPath.Split('\\', StringSplitOptions.RemoveEmptyEntries));
            Logger = InternalCreateLogger(OutputPath, logFileName, fileNum, fileSizeBytes);
            LogEnable = true;
        }

        private Logger InternalCreateLogger(string logOutputPath,
            string fileName, int maxArchiveFiles, long archiveAboveSize)
        {
            LoggingConfiguration config = new LoggingConfiguration();
            FileTarget fileTarget = new FileTarget();
            fileTarget.Name = fileName;
            // Each entry ends with a newline and a line of asterisks, which marks off the
            // multi-line records in the file.
            fileTarget.Layout = "${message}${newline}********************************${newline}";
            // A zero or negative limit leaves the target's own default in place.
            if (maxArchiveFiles > 0)
                fileTarget.MaxArchiveFiles = maxArchiveFiles;
            if (archiveAboveSize > 0)
                fileTarget.ArchiveAboveSize = archiveAboveSize;
            fileTarget.ArchiveNumbering = ArchiveNumberingMode.Sequence;
            fileTarget.FileName = System.IO.Path.Combine(logOutputPath, fileName + ".log");
            fileTarget.AutoFlush = true;
            fileTarget.EnableFileDelete = true;

            config.AddTarget(fileName + "Log", fileTarget);

            LoggingRule fileRule = new LoggingRule("*", fileTarget);
            fileRule.EnableLoggingForLevels(Xmas12.Log.LogLevel.Trace, Xmas12.Log.LogLevel.Fatal);
            config.LoggingRules.Add(fileRule);

            // Each DiagnosisLogger builds its own LogFactory, so its rule, which covers every
            // level from Trace to Fatal, reaches only this file target.
            LogFactory factory = new LogFactory();
            factory.Configuration = config;

            return factory.GetLogger(fileName + ".FileLogger");
        }

        /// <summary>
        /// Writes "DateTime: yyyy-MM-dd HH:mm:ss", "ErrorCode: 17" and "TriggerType: +" at Info
        /// level, printing "-" for anything other than Increased. Only Increased records add
        /// Message, Causes and Solution lines, plus a Params line joined with ^ that ends in a
        /// comma, such as "Params: a^b,".
        /// </summary>
        public void Log(DiagnosisLogItem diagLogItem)
        {
            if (!LogEnable) return;
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("DateTime: {0}", diagLogItem.Datetime.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo));
            sb.AppendLine();
            sb.AppendFormat("ErrorCode: {0}", diagLogItem.ErrorCode);
            sb.AppendLine();
            sb.AppendFormat("TriggerType: {0}", diagLogItem.TriggerType == TriggerType.Increased ? "+" : "-");
            if (diagLogItem.TriggerType == TriggerType.Increased)
            {
                sb.AppendLine();
                sb.AppendFormat("Message: {0}", diagLogItem.ErrorMsg);
                sb.AppendLine();
                sb.AppendFormat("Causes: {0}", diagLogItem.ErrorCauses);
                sb.AppendLine();
                sb.AppendFormat("Solution: {0}", diagLogItem.ErrorSolution);
                if (diagLogItem.Params != null && diagLogItem.Params.Count > 0)
                    sb.AppendLine().AppendFormat("Params: {0},", string.Join("^", diagLogItem.Params));
            }

            Logger.Info(sb.ToString());
        }

        public void ClearFiles()
        {
            // Logging is switched off while the directory and everything under it is deleted. Any
            // failure is ignored, and logging is switched back on either way.
            this.LogEnable = false;
            if (!string.IsNullOrEmpty(this.OutputPath))
            {
                try
                {
                    System.IO.Directory.Delete(this.OutputPath, true);
                }
                catch
                {
                }
            }
            this.LogEnable = true;
        }

        #region IDispose
        private bool disposedValue;

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                }
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            // 不要更改此代码。请将清理代码放入“Dispose(bool disposing)”方法中
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
