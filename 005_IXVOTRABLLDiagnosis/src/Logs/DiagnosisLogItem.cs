/*
 * Holds one diagnosis log record: its time, a 16-bit error code, whether the error appeared or
 * cleared, and the texts and params that the logger prints.
 */
using System;
using System.Collections.Generic;

using IXVOTRA.Common.Enum;

namespace IXVOTRA.BLL.Diagnosis.Logs
{
    public class DiagnosisLogItem
    {
        #region +ctor
        /// <summary>
        /// Stores every argument as given. The params list is kept by reference, so later changes
        /// to the caller's list show up in the record.
        /// </summary>
        public DiagnosisLogItem(DateTime dt, ushort code, TriggerType triggerType, string msg, string causes, string solution, List<string> _Params)
        {
            _Datetime = dt;
            _ErrorCode = code;
            _TriggerType = triggerType;
            _ErrorMsg = msg;
            _ErrorCauses = causes;
            _ErrorSolution = solution;
            this._Params = _Params;
        }

        /// <summary>
        /// A clear record with the current time, TriggerType.Disappeared, empty texts and no params.
        /// The code is cast unchecked, so 65536 becomes 0.
        /// </summary>
        public DiagnosisLogItem(int code):this(DateTime.Now,(ushort)code,TriggerType.Disappeared, "", "", "", null)
        {
        }
        /// <summary>
        /// Builds an Increased record from a raised exception, keeping its time, message and
        /// params. The code is cast unchecked to ushort, and causes and solution are left empty.
        /// </summary>
        public DiagnosisLogItem(Xmas12.Diagnosis.XException e) : this(e.ExceptionDateTime, (ushort)e.ErrorCode, TriggerType.Increased, e.Message, "", "", e.Params) { }
        #endregion

        #region Property
        private DateTime _Datetime;
        public DateTime Datetime { get { return _Datetime; } private set { _Datetime = value; } }
        private ushort _ErrorCode;
        public ushort ErrorCode { get { return _ErrorCode; } set { _ErrorCode = value; } }
        private TriggerType _TriggerType;
        public TriggerType TriggerType { get => _TriggerType; set => _TriggerType = value; }
        private string _ErrorMsg;
        public string ErrorMsg { get { return _ErrorMsg; } set { _ErrorMsg = value; } }
        private string _ErrorCauses;
        public string ErrorCauses { get { return _ErrorCauses; } set { _ErrorCauses = value; } }
        private string _ErrorSolution;
        public string ErrorSolution { get { return _ErrorSolution; } set { _ErrorSolution = value; } }
        /// <summary>
        /// Public field behind Params. When it is null, the logger prints no Params line.
        /// </summary>
        public List<string> _Params=null;
        public List<string> Params { get { return _Params; } set { _Params = value; } }
        #endregion
    }
}
