using System;

namespace Xmas12.Message.NNG.Common
{
    public class NngException : Exception
    {
        public int ErrorCode { get; }

        public NngException(int errorCode)
            : base($"NNG error {errorCode}: {NngNative.StrError(errorCode)}")
        {
            ErrorCode = errorCode;
        }
    }
}
