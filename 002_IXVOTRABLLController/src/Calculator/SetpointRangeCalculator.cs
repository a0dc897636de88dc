/*
 * Works out the range a setpoint may take from a module's pressure range, the pump's supply
 * ability and optional setpoint limits. The public entry first re-expresses the module range if
 * its unit, or whether its type is absolute, differs from the request. It then widens the range by
 * 5% through CalculateOriginRangeWithModuleRange, rounds it to the range's decimals and intersects
 * it with the pump's Standard ability. Enabled setpoint limits narrow that result further and
 * supply alarm limits. Everything is returned as a SetpointRangeInfo holding both the limited and
 * the unlimited range.
 */
using Xmas12.DotNetEx;
using Xmas12.Core;
using Xmas12.Business.Pressure;
using IXVOTRA.Common.Enum;

namespace IXVOTRA.BLL.Controller.Calculator
{
    public static class SetpointRangeCalculator
    {
        public const double SetpointRange_Limit_Ratio = 1.05;  //设置范围相对模块量程的放大比例

        public static SetpointRangeInfo CalculateSetpointRange(PressureSupplyAbilityCalculator pressureSupplyAbilityCalculator,
            TPressureRange pRange,
            PressureType pType, PressureUnit pUnit,
            double atmosphere_kPa_abs,
            SetpointLimits setpointLimits)
        {
            TPressureRange _prg = pRange;
            // A rebuilt range is needed only when switching between absolute and non-absolute type
            // or when the unit differs; otherwise the caller's instance is used as is.
            if ((pRange.PType == PressureType.A && pType != PressureType.A) ||
                (pRange.PType != PressureType.A && pType == PressureType.A) ||
                pRange.Unit != pUnit)
            {
                _prg = new TPressureRange();
                TPressureRange.Update(_prg, pRange, pType, pUnit, pRange.Digits);
            }
            return CalculateSetpointRange(pressureSupplyAbilityCalculator, _prg, atmosphere_kPa_abs, setpointLimits);
        }

        private static SetpointRangeInfo CalculateSetpointRange(PressureSupplyAbilityCalculator pressureSupplyAbilityCalculator,
            TPressureRange pRange,
            double atmosphere_kPa_abs,
            SetpointLimits setpointLimits)
        {
            int _decimals = pRange.Decimals;
            PressureUnit _pUnit = pRange.PUnit;
            PressureType _pType = pRange.PType;

            //从模块量程决定输出量程,输出量程只按小数点位置进行剪切
            (double _lrv_Origin, double _urv_Origin) = CalculateOriginRangeWithModuleRange(_pType, pRange.LRV, pRange.URV);
            // Example: 0 to 200 kPa absolute with 1 decimal widens to 0 to 210 and stays unchanged
            // after rounding.
            double _lrv_Required = Math.Round(_lrv_Origin, _decimals), _urv_Required = Math.Round(_urv_Origin, _decimals);

            //按控制器的压力供给能力决定输出量程（和I类量程的较小者）
            double _pumpAbilityLower, _pumpAbilityUpper;
            pressureSupplyAbilityCalculator.GetPressureSupplyAbility(PressureSupplyAbilityCalcType.Standard, _pUnit, _pType, atmosphere_kPa_abs, out _pumpAbilityLower, out _pumpAbilityUpper);

            if (_pumpAbilityLower > _pumpAbilityUpper) //由于PressureUnit.ConvertFromKPa的影响，上下限转换后可能颠倒
            {
                double temp = _pumpAbilityLower;
                _pumpAbilityLower = _pumpAbilityUpper;
                _pumpAbilityUpper = temp;
            }
            // Rounding the lower bound up and the upper bound down keeps both rounded bounds
            // inside the pump's ability.
            _pumpAbilityLower = XMath.Ceiling(_pumpAbilityLower, _decimals);     //激进原则
            _pumpAbilityUpper = XMath.Floor(_pumpAbilityUpper, _decimals); //激进原则

            //Limited Setting Range
            double _Lrv_Limited = (_lrv_Required > _pumpAbilityLower ? _lrv_Required : _pumpAbilityLower);
            // The required range becomes the overlap of the widened module range and the pump
            // ability, and the setpoint range starts equal to it. A module range of -105 to 630
            // kPa against a pump range of -96.2 to 600 gives -96.2 to 600.
            _lrv_Required = _Lrv_Limited;
            double _Lrv = _Lrv_Limited;

            double _Urv_Limited = (_urv_Required < _pumpAbilityUpper ? _urv_Required : _pumpAbilityUpper);
            _urv_Required = _Urv_Limited;
            double _Urv = _Urv_Limited;

            //alarm limit setting range
            double _Lrv_Alarm_Limited = double.NegativeInfinity;
            // Without enabled setpoint limits, the alarm range stays unbounded on both sides.
            double _Urv_Alarm_Limited = double.PositiveInfinity;

            //use setpoint limits setting
            if (setpointLimits != null && setpointLimits.Enabled)
            {
                (double x1, double x2, double aLow, double aHigh) = setpointLimits.GetSetpointLimits(_pType, _pUnit, _decimals);

                //Calculate Setpoint Range
                if (XMath.IsLessEqual(x1, _Urv_Limited))
                {
                    // x1 lifts the lower bound only when it does not exceed the limited upper
                    // bound, and it never drops below the required lower bound.
                    _Lrv = x1 < _lrv_Required ? _lrv_Required : x1;
                }
                if (XMath.IsGreaterEqual(x2, _lrv_Required))
                {
                    // x2 lowers the upper bound only when it is not below the required lower
                    // bound, and it never goes above the limited upper bound.
                    _Urv = x2 > _Urv_Limited ? _Urv_Limited : x2;
                }

                //Calculate Alarm Limited Setting Range
                _Lrv_Alarm_Limited = aLow;
                _Urv_Alarm_Limited = aHigh;
            }

            return new SetpointRangeInfo(_pType, _pUnit, _decimals,
                _Lrv, _Urv,
                _lrv_Required, _urv_Required,
                _Lrv_Alarm_Limited, _Urv_Alarm_Limited);
        }

        public static (double lrv, double urv) CalculateOriginRangeWithModuleRange(PressureType pType, double lrv, double urv)
        {
            double minValue = double.NaN, maxValue = double.NaN;
            if (pType == PressureType.A) //绝压模块
            {
                // Absolute type: both ends move out by 5% of the span and the lower end stops at
                // 0, so 0 to 200 gives -10, clamped to 0, and 210.
                double _delta = Math.Abs(urv - lrv);
                minValue = lrv - _delta * (SetpointRange_Limit_Ratio - 1);
                maxValue = urv + _delta * (SetpointRange_Limit_Ratio - 1);
                if (minValue < 0) minValue = 0;
            }
            else  //1.lrv and urv both more than 0;
            {      //2.lrv less then 0, and urv more than lrv
                   //3.lrv more than 0, and urv less then 0
                if (lrv > 0)
                {
                    double _delta = Math.Abs(urv - lrv); //only use in case 1
                    // A positive lrv moves down by 5% of the span but not below 0; a negative lrv
                    // is scaled by 1.05, so -100 becomes -105.
                    minValue = lrv - _delta * (SetpointRange_Limit_Ratio - 1);
                    if (minValue < 0) minValue = 0;
                }
                else if (lrv < 0)
                {
                    minValue = lrv * SetpointRange_Limit_Ratio;
                }
                else   //lrv equal zero
                {
                    minValue = 0;
                }

                if (urv > 0)
                {
                    // A positive urv is scaled by 1.05, so 600 becomes 630; a negative urv moves
                    // up by 5% of the span but not above 0.
                    maxValue = urv * SetpointRange_Limit_Ratio;
                }
                else if (urv < 0)
                {
                    double _delta = Math.Abs(urv - lrv); //only use in case 2
                    maxValue = urv + _delta * (SetpointRange_Limit_Ratio - 1);
                    if (maxValue > 0) maxValue = 0;
                }
                else  //urv equal zero
                {
                    // A zero urv gets headroom of 5% of |lrv|, so lrv -100 gives 5.
                    maxValue = Math.Abs(lrv) * (SetpointRange_Limit_Ratio - 1);
                }
            }

            return (minValue, maxValue);
        }

        #region 结构体 SetpointRangeInfo

        /// <summary>
        /// 定义设置范围的属性，使用的压力单位和类型可能与原始压力量程中定义的不一致。
        /// 设计：Lrv、Urv为考虑设定限制后的范围；LrvWithoutSetpointLimit、UrvWithouSetpointLimit为未考虑设定限制的范围。
        /// </summary>
        public struct SetpointRangeInfo
        {
            public PressureType PType { get; set; }

            public PressureUnit PUnit { get; set; }

            public int Decimals { get; private set; }

            public double Lrv { get; set; }

            public double Urv { get; set; }

            public double LrvWithoutSetpointLimit { get; set; }

            public double UrvWithouSetpointLimit { get; set; }

            public double Alarm_Lrv { get; set; }

            public double Alarm_Urv { get; set; }

            public string PressureUnitName
            {
                get
                {
                    // Appends .a only for an absolute-type range whose unit is of absolute unit
                    // type.
                    return (PType == PressureType.A && PUnit.PUnitType == PressureUnitType.Absolute ? $"{((Unit)PUnit).Name}.a" : ((Unit)PUnit).Name);
                }
            }

            /// <summary>
            /// The this() call sets every field to its default first, which lets the struct
            /// constructor assign its auto-properties.
            /// </summary>
            public SetpointRangeInfo(PressureType pType, PressureUnit pUnit, int decimals,
                double lrv, double urv,
                double lrv_NoSetpointLimit, double urv_NoSetpointLimit,
                double alarm_lrv, double alarm_urv) : this()
            {
                PType = pType;
                PUnit = pUnit;
                Decimals = decimals;
                Lrv = lrv; Urv = urv;
                LrvWithoutSetpointLimit = lrv_NoSetpointLimit; UrvWithouSetpointLimit = urv_NoSetpointLimit;
                Alarm_Lrv = alarm_lrv;
                Alarm_Urv = alarm_urv;
            }
        }
        #endregion
    }
}
