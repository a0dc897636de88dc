/*
 * Holds the board's absolute pressure limits in kPa and converts them to and from the block used
 * by the product config commands. GetBytes writes the low limit and then the high limit as
 * four-byte floats, and Parse reads them back from offsets 0 and 4.
 */
using System.Collections.Generic;

namespace IXVOTRA.BLL.Controller.Gas.Board
{
    /// <summary>
    /// Main Control 측의 제품 가압 범위 정보를 관리하는 Class
    /// </summary>
    public class GasControlProductConfig
    {
        /// <summary>
        /// 제품의 압력 가압 가능 최소값
        /// </summary>
        public float PressureAbility_LowLimit_kPa_Abs { get; private set; }

        /// <summary>
        /// 제품의 압력 가압 가능 최대값
        /// </summary>
        public float PressureAbility_HighLimit_kPa_Abs { get; private set; }
        /// <summary>
        /// Both limits stay 0 for an instance made this way, since Parse is the only code shown
        /// that sets them through the private setters.
        /// </summary>
        public GasControlProductConfig()
        {

        }
        public static byte[] GetBytes(GasControlProductConfig pCfg)
        {
            var retList = new List<byte>();

            // A null config gives an empty array rather than eight zero bytes.
            if (pCfg != null)
            {
                var temps = Xmas12.DotNetEx.XBitConverter.GetBytes(pCfg.PressureAbility_LowLimit_kPa_Abs, false);
                retList.AddRange(temps);

                temps = Xmas12.DotNetEx.XBitConverter.GetBytes(pCfg.PressureAbility_HighLimit_kPa_Abs, false);
                retList.AddRange(temps);
            }
            return retList.ToArray();
        }
        public static GasControlProductConfig Parse(byte[] bytes)
        {
            // A null block or one shorter than eight bytes gives null. Bytes after offset 7 are
            // ignored.
            if (bytes == null || bytes.Length < (4 * 2)) return null;
            float lLimit = Xmas12.DotNetEx.XBitConverter.ToSingle(bytes, 0, false);
            float hLimit = Xmas12.DotNetEx.XBitConverter.ToSingle(bytes, 4, false);

            return new GasControlProductConfig()
            {
                PressureAbility_LowLimit_kPa_Abs = lLimit,
                PressureAbility_HighLimit_kPa_Abs = hLimit
            };

        }
    }
}
