/*
 * Bundles what is sent down for one control request: nominal value and unit, an internal kPa
 * target, the zero-point strategy, a slew rate option and whether control starts. The
 * parameterless constructor uses NaN for the internal target, ControlToZero, control started and a
 * new SlewRateOption; the other constructors take the internal target from a head-height
 * correction value.
 */
using IXVOTRA.Common.Enum;
using Xmas12.Core;

namespace IXVOTRA.BLL.Controller.Board
{
    /// <summary>
    /// 实际的目标值（底层收到的值）
    /// </summary>
    /// <remarks>
    /// 来源：常态目标值、零点目标值及零点目标值设置
    /// </remarks>
    public class TargetSettings
    {
        /// <summary>
        /// 界面上显示的目标值，根据实际情况向下游TargetSettings传递：为控制单位值
        /// </summary>
        public double NominalTargetPressure { get; set; }

        public PressureUnit NominalTargetPressureUnit { get; set; }

        public double InternalTargetPressure_kPa { get; set; }

        // ZeroPointCtrlStrategy: nothingDo禁止对零点压力目标值做任何处理、ClampToZero零点目标值设定为软零点的压力值）
        public ZeroPointControlStrategy ZeroPointCtrlStrategy { get; set; }

        public SlewRateOption ControlSlewRate { get; set; }

        /// <summary>
        /// True in every constructor except the one that takes it as an argument.
        /// </summary>
        public bool IsStartControl { get; set; }

        public TargetSettings()
        {
            InternalTargetPressure_kPa = double.NaN;    //一个比较特殊的数值: 表示强制跳过零点目标值判断挑战(软零点设定无效)

            ZeroPointCtrlStrategy = ZeroPointControlStrategy.ControlToZero;    //理论上应该是零点设定 无效时才应用该属性

            IsStartControl = true;  //开启控制 

            ControlSlewRate = new SlewRateOption();
        }

        public TargetSettings(double headHeightCorrectionValue_kPa, ZeroPointControlStrategy zeroPointStrategy,
            SlewRateOption slewRateOption, bool isStartControl)
        {
            // The correction value becomes the internal target as given; passing NaN gives the
            // same sentinel as the parameterless constructor.
            InternalTargetPressure_kPa = headHeightCorrectionValue_kPa;

            ZeroPointCtrlStrategy = zeroPointStrategy;

            ControlSlewRate = slewRateOption;

            IsStartControl = isStartControl;
        }

        /// <summary>
        /// A shorthand using ControlToZero with control started, the same values the parameterless
        /// constructor uses.
        /// </summary>
        public TargetSettings(double headHeightCorrectionValue_kPa, SlewRateOption slewRateOption) : this(headHeightCorrectionValue_kPa, ZeroPointControlStrategy.ControlToZero, slewRateOption, true)
        {

        }
    }
}
