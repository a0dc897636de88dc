/*
 * Holds the liquid control board's feature settings. Firmware and hardware versions go to the base
 * ControlBoardFeature. Five settable values hold the accumulator self-check period (24 hours by
 * default) and the low and high kPa limits for working pressure (1500 to 4300) and inflating
 * pressure (3400 to 4000).
 */
namespace IXVOTRA.BLL.Controller.Liquid.Board
{
    using IXVOTRA.BLL.Controller.Board;
    using Xmas12.Core;
    using Xmas12.Protocols;
    using XS = Xmas12.Protocols.Cppi;

    public class LiquidControlBoardFeature : ControlBoardFeature
    {
        /// <summary>
        /// The parameterless constructor chains to the two-version constructor with
        /// XVersion.Default for both versions, so the accumulator defaults still apply.
        /// </summary>
        public LiquidControlBoardFeature()
            : this(XVersion.Default, XVersion.Default)
        {
        }

        /// <summary> 收放泵自检周期，单位：小时 </summary>
        public int Accumulator_Checking_TimeIntervalHours { get; set; } = 24;

        /// <summary> 收放泵自检时，工作压力低值 </summary>
        public double Accumulator_Working_LowLimitkPa { get; set; } = 1500;

        /// <summary> 收放泵自检时，工作压力高值 </summary>
        public double Accumulator_Working_HighLimitkPa { get; set; } = 4300;

        /// <summary> 收放泵自检时，充气压力低值 </summary>
        public double Accumulator_Inflating_LowLimitkPa { get; set; } = 3400;

        /// <summary> 收放泵自检时，充气压力高值 </summary>
        public double Accumulator_Inflating_HighLimitkPa { get; set; } = 4000;

        public LiquidControlBoardFeature(XVersion firmwareVersion, XVersion hardwareVersion)
            : base(firmwareVersion, hardwareVersion)
        {
        }
    }
}
