/*
 * Holds a gas storage tank's pressure in kPa and when it was last updated, stored as JSON by
 * DataManager.
 */
using System;
namespace IXVOTRA.DataCenter.Data.SystemStatus
{
    /// <summary>
    /// Pressure starts as NaN rather than 0, so a default instance, such as one made after a failed
    /// read, has no pressure value.
    /// </summary>
    public class Accumulator
    {
        public Accumulator()
        {
        }
        public Accumulator(double pressure_kpa, DateTime dt)
        {
            this.Pressure_kPa = pressure_kpa;
            this.UpdateDateTime = dt;
        }
        /// <summary>
        /// 压力 单位是kpa
        /// </summary>
        public double Pressure_kPa { get; set; } = double.NaN;

        /// <summary>
        /// 数据更新的时间
        /// </summary>
        public DateTime UpdateDateTime { get; set; }
    }
}
