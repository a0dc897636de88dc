/*
 * Applies and persists pressure-module settings keyed by module serial, module category and
 * trimmed range text. Loading first opens the module's config set, then handles each functional
 * item on the channel in turn. Each item gets its stability config. If a unit is stored, the item
 * also gets its unit and resolution, filter, extremum removal, auto-filter reference, height
 * correction and tare. The save methods build the same key through GetModuleConfigParam and write
 * back the values held by the item, so loading and saving address the same entries.
 */
namespace IXVOTRA.BLL.NngService.ConfigHelper
{
    using IXVOTRA.ConfigCenter;
    using IXVOTRA.ConfigCenter.Config;
    using System;
    using Xmas12.Business;
    using Xmas12.Business.Config;
    using Xmas12.Business.Pressure;
    using Xmas12.Business.PressureModule;
    using Xmas12.Business.ProcessFunctions;
    using Xmas12.Core;

    public class ModuleConfigHelper
    {
        #region Load
        /// <summary>
        /// 模块功能配置加载
        /// </summary>
        /// <param name="pm"></param>
        /// <param name="board"></param>
        public static void PressureModuleConfigLoading(PressureModule pm, IXVOTRA.BLL.Controller.Board.ControlBoard board)
        {
            // Called once, before the loop, with the same serial and category that
            // GetModuleConfigParam puts into each item's key.
            UserConfigManager.LoadModule(pm.SN, pm.ModuleCategory.ToString());
            foreach (PressureFunctionalItem item in pm.Channel.PressureFunctionalItems)
            {
                // 加载配置
                var pConfig = GetModuleConfigParam(item);
                // 模块配置
                var moduleConfig = UserConfigManager.GetPressureModuleConfig(pConfig);
                // Stability is applied before the unit check. An item with no stored unit
                // therefore still gets its stability config, but it skips every step below.
                item.FuncMgr.configHelper.SetStabilityConfig(UserConfigManager.GetModuleStabilityConfig(pConfig));
                if (Unit.IsNullOrEmpty(moduleConfig.Unit))
                {
                    continue;
                }
                item.SetParameters(item.PType, moduleConfig.Unit as PressureUnit, moduleConfig.Resolution);
                // 滤波器
                var filterConfig = UserConfigManager.GetFilterConfig(pConfig);
                // When a controller exists, the stored MaxDelta is replaced by the board's
                // controlling stability value in kPa. The stored value is used only when there is
                // no controller.
                if (ServiceManager.Controller!=null)
                {
                    filterConfig.MaxDelta = ServiceManager.Controller.Board.ControllingStability.StabilityValue;
                    filterConfig.MaxDeltaUnit = PressureUnit.kPa;
                }
                item.FuncMgr.configHelper.SetFilterConfig(filterConfig);
                //去极值步长
                item.FuncMgr.GetProcessFunction<Filter>().SetRemoveExtremumMode(FilterRemoveExtremumMode.Step, 0.3);
                //自动滤波器
                item.FuncMgr.GetProcessFunction<Filter>()
                    .SetVariableFactorFirstOrderDeltaReference(item.InnerRange.Span_kPa * 0.0001);
                // 高度修正
                HeightCorrectionConfig heightCorrectionConfig = UserConfigManager.GetHeightCorrectionConfig();
                // Height and tare configs are fetched without the item key, so every item gets the
                // same ones. Height correction receives true only on boards without liquid
                // control.
                item.FuncMgr.configHelper.SetHeightCorrectionConfig(heightCorrectionConfig, !board.IsLiquidControl);
                var tareConfig = UserConfigManager.GetTareConfig();
                item.FuncMgr.configHelper.SetTareConfig(tareConfig);
            }
        }
        #endregion

        #region Save
        /// <summary>
        /// 保存模块配置
        /// </summary>
        /// <param name="pfunctionalItem"></param>
        internal static void SaveModuleConfig(PressureFunctionalItem pfunctionalItem)
        {
            // 持久化
            PressureModuleConfig config = new PressureModuleConfig();
            // Only unit and resolution are set. Every other field keeps the default of a new
            // PressureModuleConfig.
            config.Unit = pfunctionalItem.PUnit;
            config.Resolution = pfunctionalItem.Digits;
            UserConfigManager.SetPressureModuleConfig(ModuleConfigHelper.GetModuleConfigParam(pfunctionalItem), config);
        }
        /// <summary>
        /// 保存高度修正配置配置
        /// </summary>
        /// <param name="pfunctionalItem"></param>
        internal static void SaveHeightCorrectionConfig(PressureFunctionalItem pfunctionalItem)
        {
        }
        /// <summary>
        /// 保存滤波器配置
        /// </summary>
        /// <param name="pfunctionalItem"></param>
        internal static void SaveFilterConfig(PressureFunctionalItem pfunctionalItem)
        {
            // This saves whatever the item's filter config now holds, including any MaxDelta that
            // was overwritten from the board during loading.
            UserConfigManager.SetFilterConfig(GetModuleConfigParam(pfunctionalItem), pfunctionalItem.FuncMgr.configHelper.GetFilterConfig());
        }
        /// <summary>
        /// 保存清零配置
        /// </summary>
        /// <param name="pfunctionalItem"></param>
        internal static void SaveTareConfig(PressureFunctionalItem pfunctionalItem)
        {
        }

        /// <summary>
        /// 保存稳定性配置
        /// </summary>
        /// <param name="pfunctionalItem"></param>
        internal static void SaveStabilityConfig(PressureFunctionalItem pfunctionalItem)
        {
            UserConfigManager.SetModuleStabilityConfig(GetModuleConfigParam(pfunctionalItem), pfunctionalItem.FuncMgr.configHelper.GetStabilityConfig());
        }
        #endregion

        /// <summary>
        /// 获取配置参数
        /// </summary>
        /// <param name="pressureFunctionalItem"></param>
        /// <returns></returns>
        private static UserConfigManager.ModuleConfigParam GetModuleConfigParam(PressureFunctionalItem pressureFunctionalItem)
        {
            var module = pressureFunctionalItem.Channel.Module;
            var pConfig = new UserConfigManager.ModuleConfigParam();
            pConfig.ModuleName = module.SN;
            // The range text is trimmed, so leading or trailing spaces do not produce a different
            // key between loading and saving.
            pConfig.RangeText = pressureFunctionalItem.InnerRange.RangeText.Trim();
            pConfig.ModuleCategory = module.ModuleCategory.ToString();
            return pConfig;
        }
    }
}
