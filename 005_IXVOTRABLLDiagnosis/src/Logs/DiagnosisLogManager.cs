/*
 * Owns the lazily created pair of diagnosis loggers, one for user records and one for factory
 * records, and offers factory methods for loggers and log browsers.
 */
using System;

namespace IXVOTRA.BLL.Diagnosis.Logs
{
    public class DiagnosisLogManager
    {
        #region Instance
        private static Lazy<DiagnosisLogManager> _LazyMgrInstance = new Lazy<DiagnosisLogManager>(() => new DiagnosisLogManager());
        public static DiagnosisLogManager Instance { get => _LazyMgrInstance.Value; }
        #endregion

        #region Logger
        public DiagnosisLogger UserLogger { get; private set; }
        public DiagnosisLogger FactoryLogger { get; private set; }
        #endregion

        private DiagnosisLogManager()
        {
            // Each logger writes name.log in its own directory, with 3 and 20480 passed as the
            // archive file count and the size in bytes. The repeated backslashes collapse when
            // DiagnosisLogger splits the path.
            this.UserLogger = GetLogger("..\\\\..\\\\..\\\\Logs\\\\DiagnosisLogs\\\\\\users", "user", 3, 20480L);
            this.FactoryLogger = GetLogger("..\\\\..\\\\..\\\\Logs\\\\DiagnosisLogs\\\\\\factorys", "factory", 3, 20480L);
        }


        public static DiagnosisLogger GetLogger(string dirPath, string fileName, int fileNum, long fileSize)
        {
            return new DiagnosisLogger(dirPath, fileName, fileNum, fileSize);
        }

        public static DiagnosisLogBrower GetLogBrowser(string fileName)
        {
            return new DiagnosisLogBrower(fileName);
        }
    }
}
