/*
 * Holds a success flag and an integer code; CodeInfo reads and writes that same Code through
 * casts. The bool-only constructor picks Execution_Success or Execution_Error, while the empty one
 * leaves false and 0.
 */
using IXVOTRA.Common.Enum;

namespace IXVOTRA.NngComm.BusinessModel
{
    public class NngResultModel
    {
        public bool IsSuccess { get; set; }
        public int Code { get; set; }

        public APIResultCode CodeInfo
        {
            get => (APIResultCode)Code;
            set => Code = (int)value;
        }

        public NngResultModel() { }

        public NngResultModel(bool isSuccess)
            : this(isSuccess, isSuccess ? APIResultCode.Execution_Success : APIResultCode.Execution_Error) { }

        public NngResultModel(bool isSuccess, APIResultCode codeInfo)
        {
            IsSuccess = isSuccess;
            CodeInfo = codeInfo;
        }
    }
}
