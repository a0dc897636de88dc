/*
 * Holds the zero-return settings for one pressure medium: a pressure threshold, a holding time,
 * and the calculation window and limit for the pressure change rate. The values are fixed at
 * construction, either through the public constructor or from the medium-based defaults of
 * GetDefaultOption.
 */
using IXVOTRA.Common.Enum;
using System;
using Xmas12.Core;

namespace IXVOTRA.BLL.Controller
{
    public class ZeroReturnerOption : ICloneable
    {
        /// <summary>
        /// 开启条件压力：测量到的当前压力低于此设定值，同时手动或自动发起归零动作
        /// 且压力变化率小于 PressureChangeRateLimit_kPaPerSecond 后，才开始归零（StartMode=E90）的操作时关闭的阀门 #115738 #128119
        /// </summary>
        public double OpenedLimitPressurekPa { get; private set; }
        /// <summary>
        /// 开启保持时间：打开归零阀和真空泵 PressureChangeRateCalcTimeSeconds 秒后开始计算压变率，直到压变率满足开启阈值才开始归零（StartMode=E90）
        /// 或开启保持时间到后仍不满足条件则归零失败 #115738 #130245 #128119
        /// </summary>
        public int OpenedHoldingTimeSeconds { get; private set; }
        /// <summary>
        /// 压变速率计算时间 #115738 #130245 #128125 
        /// </summary>
        public int PressureChangeRateCalcTimeSeconds { get; private set; }
        /// <summary>
        /// 开启条件：测量到的当前压力距离100kPaA小于此设定值，同时手动或自动发起归零动作 #115738 #130245 #128125
        /// </summary>
        public double PressureChangeRateLimit_kPaPerSecond { get; private set; }
        /// <summary>
        /// 气体还是液体
        /// </summary>
        public PressureMedium Medium { get; private set; }

        /// <summary>
        /// The parameter names match the properties, which lets Json.NET rebuild this type through
        /// this constructor even though the setters are private.
        /// </summary>
        public ZeroReturnerOption(PressureMedium medium, double openedLimitPressurekPa, int openedHoldingTimeSeconds, int pressureChangeRateCalcTimeSeconds, double pressureChangeRateLimit_kPaPerSecond)
        {
            this.Medium = medium;
            this.OpenedLimitPressurekPa = openedLimitPressurekPa;
            this.OpenedHoldingTimeSeconds = openedHoldingTimeSeconds;
            this.PressureChangeRateLimit_kPaPerSecond = pressureChangeRateLimit_kPaPerSecond;
            this.PressureChangeRateCalcTimeSeconds = pressureChangeRateCalcTimeSeconds;
        }

        private ZeroReturnerOption(PressureMedium medium)
        {
            this.Medium = medium;
            // Water leaves PressureChangeRateCalcTimeSeconds and
            // PressureChangeRateLimit_kPaPerSecond at 0, and every other medium gets the gas
            // values.
            if (medium == PressureMedium.Water)
            {
                this.OpenedLimitPressurekPa = 500d;
                this.OpenedHoldingTimeSeconds = 120;
            }
            else
            {
                this.OpenedLimitPressurekPa = 60d;
                this.OpenedHoldingTimeSeconds = 120;
                this.PressureChangeRateLimit_kPaPerSecond = 1d;
                this.PressureChangeRateCalcTimeSeconds = 3;
            }
        }

        public static ZeroReturnerOption GetDefaultOption(PressureMedium medium)//液体模式，开启阈值500kPa，持续时间120s
        {
            return new ZeroReturnerOption(medium);//气体模式，开启阈值60kPa，持续时间120s，压变速率时间3s，压变速率阈值1kPa/s
        }

        #region ICloneable Members

        object ICloneable.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// All members are value types, so the copy does not share state with the original.
        /// </summary>
        public ZeroReturnerOption Clone()
        {
            return (ZeroReturnerOption)this.MemberwiseClone();
        }
        #endregion
    }
}
