using Xmas12.Message.NNG.Common;

namespace Xmas12.Message.NNG.CommMsg
{
    public static class NngFunction
    {
        /// <summary>
        /// Throws NngException for a non-zero NNG result code.
        /// </summary>
        public static void Check(int resultCode)
        {
            if (resultCode != 0) throw new NngException(resultCode);
        }
    }
}
