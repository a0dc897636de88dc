/*
 * Keeps a control target in three forms, the value and unit entered by the user, the same value in
 * kPa and an internal kPa target, plus current and last TargetSettings. UpdateNominalPressure
 * derives the kPa form from user input. ResetToVent goes the other way: it picks an internal
 * target, corrects it into the nominal kPa value and converts that back to the display unit.
 */
using IXVOTRA.Common.Enum;
using Xmas12.Business.Pressure;
using Xmas12.Core;

namespace IXVOTRA.BLL.Controller.Board
{
    /// <summary>
    /// 控制目标值
    /// </summary>
    /// <remarks>常态目标值+零点目标值+零点目标值的处理策略</remarks>
    public class TargetParams
    {
        /// <summary>
        /// 目标值
        /// </summary>
        public double NominalTargetPressure { get; set; }

        public PressureUnit NominalTargetPressureUnit { get; set; } = PressureUnit.kPa;



        /// <summary>
        /// 目标压力类型（用于数据显示与输入输出）
        /// </summary>
        /// <remarks>目前限定为：表压、绝压</remarks>
        public PressureType PType { get; set; }

        /// <summary>
        /// 目标值 kPa+表压，通过压力矫正，转换底层传感器可识别的绝压参数
        /// </summary>
        /// <remarks>本属性在每次发送控制命令之前统一计算、然后直接赋值:后续不允许再对该属性进行运算</remarks>
        public double NominalTargetPressure_kPa { get; set; }


        public double InternalTargetPressure_KPa { get; set; }

        public double InternalTargetPressure_kPa_FromLivedata { get; set; }


        public TargetSettings TargetSettings { get; set; }

        public TargetSettings LastTargetSettings { get; set; }

        public TargetParams()
        {
            // Both properties start as the same instance, so a change made through one shows
            // through the other until either is reassigned.
            this.TargetSettings = LastTargetSettings = new TargetSettings();
        }

        /// <summary>
        /// 更新控制目标值（常规目标值，非零点目标值）
        /// </summary>
        ///  <remarks>
        ///  nominalPressure数值为传输界面上用户输入的控制压力数据，pressureUnit为压力单位
        ///  该方法为统一入口，处理nominalPressure值
        ///  统一做好单位信息的转换
        ///  </remarks>
        public void UpdateNominalPressure(PressureUnit pUnit, double nominalPressure)
        {
            

            this.NominalTargetPressure = nominalPressure;

            this.NominalTargetPressureUnit = pUnit;

            // The unit is stored before converting because the kPa value is computed from the
            // stored fields, not the arguments.
            this.NominalTargetPressure_kPa = PressureUnit.ConverttoKPa(this.NominalTargetPressure, this.NominalTargetPressureUnit);
        }

        public void ResetToVent(bool isLiquid,PressureFunctionalItem pFuncItem, double atmosphere_kPa_Abs)
        {
            // Gauge targets get an internal value of 100 kPa and every other type 0 before
            // correction.
            if (this.PType == PressureType.Gauge)
            {
                InternalTargetPressure_KPa = 100;
            }
            else
            {
                InternalTargetPressure_KPa = 0;
            }

            this.NominalTargetPressure_kPa = ControllerHelper.CalculateForwardCorrectedValue_kPa_ForHeightAndTare(
                isLiquid, this.PType, pFuncItem, InternalTargetPressure_KPa, atmosphere_kPa_Abs);

            // The display value is derived last, from the corrected kPa value, in the unit already
            // stored.
            this.NominalTargetPressure = PressureUnit.ConvertFromKPa(this.NominalTargetPressure_kPa, this.NominalTargetPressureUnit);
        }
     

        private void UpdateTargetByPressureType(PressureType destPType)
        {
            // Nothing changes when the type already matches.
            if (this.PType == destPType) return;

            // Moving into Gauge adds 100 to both kPa values and moving out of Gauge subtracts 100,
            // e.g. a Gauge target of 250 kPa becomes 150; a change between two non-Gauge types
            // only updates PType.
            var isConverted = false;

            //绝压-->表压
            if (destPType == PressureType.Gauge && this.PType != PressureType.Gauge)
            {
                isConverted = true;
                   
                this.NominalTargetPressure_kPa = this.NominalTargetPressure_kPa + 100;

                this.InternalTargetPressure_KPa = this.InternalTargetPressure_KPa + 100;
            }
            //表压-->绝压
            else if (destPType != PressureType.Gauge && this.PType == PressureType.Gauge)
            {
                isConverted = true; //更新了值
                this.NominalTargetPressure_kPa = this.NominalTargetPressure_kPa - 100;

                this.InternalTargetPressure_KPa = this.InternalTargetPressure_KPa - 100;
            }

            this.PType = destPType;

            // The display value is recomputed only after a shift, so a change between non-Gauge
            // types leaves it as it was.
            if (isConverted)
            {
                this.NominalTargetPressure = PressureUnit.ConvertFromKPa(this.NominalTargetPressure_kPa, this.NominalTargetPressureUnit);
            }
        }
    }
}
