/*
 * Pairs an integer error code with a message; shared instances cover success (0), abort and
 * execution failures.
 */
namespace IXVOTRA.Common
{
    public class XResult
    {
        public static readonly XResult Success = new XResult(0, "Success");
        public static readonly XResult Abort = new XResult(-1, "Abort.");
        public static readonly XResult Failed_By_Execute = new XResult(-100, "Execute Failed.");
        public static readonly XResult Failed_By_ControlModuleChange_Vent = new XResult(-1001, "Vent Failed.");

        /// <summary>
        /// Set only by the constructor.
        /// </summary>
        public int ErrorCode { get; private set; }
        public string Message { get; private set; }

        public XResult(int errCode, string msg)
        {
            this.ErrorCode = errCode;
            this.Message = msg;
        }
        public override string ToString()
        {
            return $"{this.ErrorCode}, {this.Message}";
        }

        public static bool IsSuccess(XResult xRes)
        {
            // Success is judged by code alone: any instance with ErrorCode 0 counts whatever its
            // message, and null counts as failure.
            if (xRes != null && xRes.ErrorCode == XResult.Success.ErrorCode)
                return true;
            else return false;
        }
    }
}
