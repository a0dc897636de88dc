/*
 * Turns a non-zero NNG result code into an exception whose message carries NNG's own error text.
 */
using System;

namespace Xmas12.Message.NNG.Common
{
    public class NngException : Exception
    {
        public NngException(int errorCode)
            : base($"NNG error {errorCode}: {NngNative.StrError(errorCode)}")
        {
        }
    }
}
