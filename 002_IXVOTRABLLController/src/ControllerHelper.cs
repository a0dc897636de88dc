/*
 * Converts pressures through the height correction and tare configured on a
 * PressureFunctionalItem. The reverse method first applies the reverse height correction and then
 * adds the tare. The forward method first subtracts the tare and then applies the forward height
 * correction, the same two steps in opposite order. A null item, or both features disabled,
 * returns the input unchanged.
 */
using IXVOTRA.BLL.Controller.Board;
using System;
using Xmas12.Business.Pressure;
using Xmas12.Core;

namespace IXVOTRA.BLL.Controller
{
    public static class ControllerHelper
    {
        /// <summary>
        /// Convert the control value to actual pressure value by height correction and tare setting.
        /// </summary>
        /// <param name="target_kPa">value of control value</param>
        /// <param name="atmosphere_kPa_Abs">Atmosphere value</param>
        /// <returns>value of actual pressure value</returns>
        public static double CalculateReverseCorrectedValue_kPa_ForHeightAndTare(bool isLiquid, PressureType pType, PressureFunctionalItem pFuncItem, double target_kPa, double atmosphere_kPa_Abs)
        {
            double result = target_kPa;

            if (pFuncItem == null)
                return result;

            //高度补偿：
            var heightConfig = pFuncItem.FuncMgr.configHelper.GetHeightCorrectionConfig();
            if (heightConfig.Enable)
            {
                // A configured unit that is not a TemperatureUnit becomes null after the as-cast
                // and falls back to Celsius.
                TemperatureUnit temperatureUnit = heightConfig.TemperatureUnit as TemperatureUnit;
                if (temperatureUnit == null)
                    temperatureUnit = TemperatureUnit.C;
                double tem_C = TemperatureUnit.ConvertToCelsius(heightConfig.TemperatureValue, temperatureUnit);
                bool isAbsolute = pType == PressureType.Absolute;
                // The last argument is true for every pressure type except Absolute.
                result = Xmas12.Business.ProcessFunctions.HeightCorrection.CalculateReverseHeightCorrection(isLiquid, pType, result,
                    heightConfig.GetDensity_SI(),
                    heightConfig.GetGravity_SI(),
                    heightConfig.GetHeight_SI(),
                    tem_C,
                    atmosphere_kPa_Abs,
                    isAbsolute == false);
            }

            // 去皮(TareValue)：
            var tareConfig = pFuncItem.FuncMgr.configHelper.GetTareConfig();
            if (tareConfig.Enable)
            {
                // Example with height correction off and a tare of 2 kPa: a target of 50 kPa
                // becomes 52 kPa here, and the forward method turns 52 back into 50.
                result += tareConfig.TareValue;
            }

            return result;
        }

        /// <summary>
        /// Convert the pressure value by reading control board measure pressure.
        /// </summary>
        /// <param name="value_kPa">value from control board</param>
        /// <param name="atmosphere_kPa_Abs">Atmosphere value</param>
        /// <returns>value</returns>
        public static double CalculateForwardCorrectedValue_kPa_ForHeightAndTare(bool isLiquid, PressureType pType, PressureFunctionalItem pFuncItem, double value_kPa, double atmosphere_kPa_Abs)
        {
            double result = value_kPa;

            if (pFuncItem == null)
                return result;

            // 去皮(TareValue)：
            var tareConfig = pFuncItem.FuncMgr.configHelper.GetTareConfig();
            // The tare comes off before the height correction runs, which mirrors the reverse
            // method, where the tare is added last.
            if (tareConfig.Enable)
            {
                result -= tareConfig.TareValue;
            }

            //高度补偿：
            var heightConfig = pFuncItem.FuncMgr.configHelper.GetHeightCorrectionConfig();
            if (heightConfig.Enable)
            {
                TemperatureUnit temperatureUnit = heightConfig.TemperatureUnit as TemperatureUnit;
                if (temperatureUnit == null)
                    temperatureUnit = TemperatureUnit.C;
                double tem_C = TemperatureUnit.ConvertToCelsius(heightConfig.TemperatureValue, temperatureUnit);
                bool isAbsolute = pType == PressureType.Absolute;
                result = Xmas12.Business.ProcessFunctions.HeightCorrection.CalculateHeightCorrection(isLiquid, pType, result,
                    heightConfig.GetDensity_SI(),
                    heightConfig.GetGravity_SI(),
                    heightConfig.GetHeight_SI(),
                    tem_C,
                    atmosphere_kPa_Abs,
                    isAbsolute == false);
            }

            return result;
        }
    }
}
