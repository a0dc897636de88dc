/*
 * Keeps the leak test's save fields separately for the pressure switch test. It reuses the same
 * fields but stores them under its own key, and it hides Clone, LoadFromLast and SaveToLast with
 * new versions that use that key and type.
 */
using IXVOTRA.DataCenter.Data.DB;

namespace IXVOTRA.UI.ViewModels
{
    /// <summary>
    /// 压力开关测试保存信息: the same fields as the leak test's save information, remembered
    /// under the pressure switch test's own key.
    /// </summary>
    public class PressureSwitchSaveInfo : PressureLeakSaveInfo
    {
        private const string LAST_KEY = "PressureSwitchSaveInfoLast";

        /// <summary>
        /// Copies the eight listed fields into a new instance. Calls made through a
        /// PressureLeakSaveInfo reference still reach the base Clone, because new hides the method
        /// rather than overriding it.
        /// </summary>
        public new PressureSwitchSaveInfo Clone()
        {
            return new PressureSwitchSaveInfo()
            {
                Name = this.Name,
                Operator = this.Operator,
                Model = this.Model,
                SN = this.SN,
                Temperature = this.Temperature,
                TemperatureUnitId = this.TemperatureUnitId,
                Humidity = this.Humidity,
                Remark = this.Remark
            };
        }

        public static new PressureSwitchSaveInfo LoadFromLast()
        {
            // Defaults are used when nothing is stored under LAST_KEY.
            return DBUserConfig.GetByKey_Json<PressureSwitchSaveInfo>(LAST_KEY) ?? new PressureSwitchSaveInfo();
        }

        public new bool SaveToLast()
        {
            return DBUserConfig.UpdateOrInsert_Json(LAST_KEY, this);
        }
    }
}
