/*
 * Lazily builds one shared exception manager and one diagnosis manager, and turns exception
 * changes into diagnosis log records. The first read of DiagnosisMgr forces ExceptionMgr into
 * existence, hands it to the new DiagnosisManager and starts it. Every change the exception
 * manager reports goes to the factory log, and Major-level changes also go to the user log.
 */
using System;
using System.Collections.Generic;
using Xmas12.Diagnosis;
using IXVOTRA.BLL.Diagnosis.Logs;

namespace IXVOTRA.BLL.Diagnosis
{
    public class LiveDiagnosis
    {
        #region ExceptionM
        /// <summary>
        /// Lazy&lt;T&gt; with a factory runs that factory at most once, even when several threads
        /// read it first at the same time, so the change handler is attached only once.
        /// </summary>
        private static readonly Lazy<Xmas12.Diagnosis.ExceptionManager> _LazyExceptionMgr = new Lazy<ExceptionManager>(() =>
        {
            return CreateExceptionManager();
        });

        public static Xmas12.Diagnosis.ExceptionManager ExceptionMgr
        {
            get { return _LazyExceptionMgr.Value; }
        }


        private static ExceptionManager CreateExceptionManager()
        {
            ExceptionManager expMgr = new ExceptionManager();
            expMgr.OnExceptionChanged += ExpMgr_OnExceptionChanged;
            return expMgr;
        }

        /// <summary>
        /// Raised items are logged with their own time, message and params. Items that went away
        /// are logged only by error code, as clear records stamped with the current time. Either
        /// list may be null and is then skipped.
        /// </summary>
        private static void ExpMgr_OnExceptionChanged(IReadOnlyList<XException> increased, IReadOnlyList<XException> disappeared)
        {
            if (increased != null)
            {
                foreach (var item in increased)
                {
                    if (item.Loglevel == ExceptionLogLevel.Major)
                        DiagnosisLogManager.Instance.UserLogger.Log(new DiagnosisLogItem(item));
                    DiagnosisLogManager.Instance.FactoryLogger.Log(new DiagnosisLogItem(item));
                }
            }
            if (disappeared != null)
            {
                foreach (var item in disappeared)
                {
                    if (item.Loglevel == ExceptionLogLevel.Major)
                        DiagnosisLogManager.Instance.UserLogger.Log(new DiagnosisLogItem(item.ErrorCode));
                    DiagnosisLogManager.Instance.FactoryLogger.Log(new DiagnosisLogItem(item.ErrorCode));
                }
            }
        }
        #endregion

        #region DiagnosisM
        private static readonly Lazy<Xmas12.Diagnosis.DiagnosisManager> _LazyDiagnosisMgr = new Lazy<DiagnosisManager>(() =>
        {
            DiagnosisManager diagnosismMgr = new DiagnosisManager(LiveDiagnosis.ExceptionMgr);
            diagnosismMgr.Start();
            return diagnosismMgr;
        });

        public static Xmas12.Diagnosis.DiagnosisManager DiagnosisMgr { get { return _LazyDiagnosisMgr.Value; } }
        #endregion

    }
}
