/*
 * Turns a text and a key into a numeric one-time code. The text is hashed with HMAC-SHA1, the
 * digest becomes Base64 text, and the UTF-8 bytes of that text are cut down to a 6- to 8-digit
 * number by dynamic truncation. Both GenerateOTPCode overloads chain the private hash and
 * truncation steps, and GenerateOTPCodeText also pads the result with zeros.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace IXVOTRA.BLL.AuthoriaztionManager
{
    /// <summary>
    /// 需要引用 using System.Security.Cryptography;
    /// </summary>
    public class HOTPAlgorithm
    {
        /// <summary>
        /// 计算按HMACSHA1计算的哈希值
        /// </summary>
        private static string HashWithHMACSHA1(string encryptText, string encryptKey)
        {
            var encryptTextBytes = Encoding.UTF8.GetBytes(encryptText);
            return HashWithHMACSHA1(encryptTextBytes, encryptKey);
        }

        /// <summary>
        /// 计算按HMACSHA1计算的哈希值
        /// </summary>
        private static string HashWithHMACSHA1(Byte[] encryptBytes, string encryptKey)
        {
            HMACSHA1 hmacsha1 = new HMACSHA1();
            hmacsha1.Key = Encoding.UTF8.GetBytes(encryptKey);
            var encryptedBytes = hmacsha1.ComputeHash(encryptBytes);
            // Returns the Base64 text of the 20-byte digest, which is 28 characters long.
            return Convert.ToBase64String(encryptedBytes);
        }


        /// <summary>
        /// 根据Hash值获得Hash值对应的6到8位长度的验证码（Hmac-Based OTP算法）
        /// </summary>
        private static int GenerateOTPCodeFromHashedBytes(Byte[] hashBytes, int passwordDigits)
        {
            // Returns 0 for fewer than 20 bytes or a digit count outside 6..8, so 0 also serves as
            // the error value.
            if (hashBytes == null
                || hashBytes.Length < 20
                || passwordDigits < 6
                || passwordDigits > 8) return 0;

            // The low 4 bits of byte 19 pick an offset of 0..15, so the four bytes read end at
            // index 18 at most. Masking the top byte with 0x7f keeps the 31-bit value non-negative
            // before the modulo by 10^passwordDigits.
            int offset = hashBytes[19] & 0xf;
            int binaryValue = (hashBytes[offset] & 0x7f) << 24 //最高位为0
                              | (hashBytes[offset + 1] & 0xff) << 16
                              | (hashBytes[offset + 2] & 0xff) << 8
                              | (hashBytes[offset + 3] & 0xff);

            int otpCode = binaryValue % ((int)Math.Pow(10, passwordDigits));

            return otpCode;
        }


        /// <summary>
        /// 获取验证码的文本格式
        /// </summary>
        public static string GenerateOTPCodeText(byte[] encrypBytes, string encryptKey, int passwordDigits)
        {
            // Pads to passwordDigits with zeros; 42 with 6 digits becomes 000042.
            return GenerateOTPCode(encrypBytes, encryptKey, passwordDigits).ToString().ToString().PadLeft(passwordDigits, '0');
        }


        /// <summary>
        /// 获取加密字节数组对应的验证码
        /// </summary>
        public static int GenerateOTPCode(byte[] encrypBytes, string encryptKey, int passwordDigits)
        {
            var encryptedStr = HashWithHMACSHA1(encrypBytes, encryptKey);
            // Truncation runs on the UTF-8 bytes of the Base64 string, not on the raw digest.
            return GenerateOTPCodeFromHashedBytes(Encoding.UTF8.GetBytes(encryptedStr), passwordDigits);
        }

        /// <summary>
        /// 获取加密字符串对应的验证码
        /// </summary>
        /// <returns>返回0表示异常</returns>
        public static int GenerateOTPCode(string encryptText, string encryptKey, int passwordDigits)
        {
            var encryptedStr = HashWithHMACSHA1(encryptText, encryptKey);
            return GenerateOTPCodeFromHashedBytes(Encoding.UTF8.GetBytes(encryptedStr), passwordDigits);
        }
    }
}
