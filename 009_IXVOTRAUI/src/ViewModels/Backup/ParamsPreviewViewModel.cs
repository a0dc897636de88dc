/*
 * Builds a read-only preview of the controller parameters and keeps one live value current. The
 * constructor asks ControllerAPI once for the parameter preview and turns it into six ParamInfo
 * rows. It then subscribes to LiveDataReceived, so each live sample rewrites CorrectedValueText.
 * Building the control mode row also sets ControlModeIconSource as a side effect of
 * GetControllerModeText.
 */
using CommunityToolkit.Mvvm.Input;
using Configuration;
using Framework;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngClient.Model;
using IXVOTRA.UI.MasterStyle;
using IXVOTRA.UI.Properties;
using System;
using System.Collections.Generic;
using Xmas12.Log;

namespace IXVOTRA.UI.ViewModels.Backup
{
    /// <summary>
    /// 发送参数预览
    /// </summary>
    public class ParamsPreviewViewModel : WindowViewModelMainBase
    {
        #region Properties
        private List<ParamInfo> _ParamsInfoList = new List<ParamInfo>();
        public List<ParamInfo> ParamsInfoList
        {
            get => _ParamsInfoList;
            set { SetProperty(ref _ParamsInfoList, value); }
        }

        private string _ControlModeIconSource = string.Empty;
        public string ControlModeIconSource
        {
            get => _ControlModeIconSource;
            set { SetProperty(ref _ControlModeIconSource, value); }
        }

        private string _CorrectedValueText;
        public string CorrectedValueText
        {
            get => _CorrectedValueText;
            set { SetProperty(ref _CorrectedValueText, value); }
        }
        #endregion

        #region Function

        /// <summary>
        /// 构造函数
        /// </summary>
        public ParamsPreviewViewModel()
        {
            GetParamsPreviewInfo();

            // Live samples update only CorrectedValueText; the six preview rows are not rebuilt.
            ControllerAPI.LiveDataReceived += ReceiveLiveData;
        }

        private void ReceiveLiveData(LiveData liveData)
        {
            // Joins the correction value and its unit text with one space between them.
            CorrectedValueText = liveData.HeightCorrectionValue.ToString() + " " + liveData.HeightCorrectionUnitText;
        }


        /// <summary>
        /// 更新预览参数显示
        /// </summary>
        private void GetParamsPreviewInfo()
        {
            // Rows are appended to the existing list in a fixed order: mode, stability, slew rate,
            // height correction, filter, tare. Only Value and IsEnabled are set, so Name and Unit
            // stay empty. Appending to a List raises no change notification.
            var nngControlSetting = ControllerAPI.GetParametersPreview();

            // 控制模式
            ParamsInfoList.Add(new ParamInfo() { Value = GetControllerModeText(nngControlSetting.ControllerMode) });
            // Stability shows either an absolute value with its unit text or a percent of full
            // scale, each followed by the time in seconds; for example, percent 0.5 and time 3
            // give "±0.5%FS, 3s".
            ParamsInfoList.Add(new ParamInfo()
            {
                Value = !nngControlSetting.ControlStability.IsStabilityValueInPercent
                        ? nngControlSetting.ControlStability.StabilityValue + nngControlSetting.ControlStability.StabilityUnitText + ", " + nngControlSetting.ControlStability.StabilityTime + "s"
                        : "±" + nngControlSetting.ControlStability.StabilityValueInPercent + "%FS, " + nngControlSetting.ControlStability.StabilityTime + "s"
            });
            // Slew rate type 1 shows the per-time value with its unit; every other type shows the
            // localized maximum-rate text.
            ParamsInfoList.Add(new ParamInfo() { Value = nngControlSetting.SlewRate.SlewRateType == 1 ? nngControlSetting.SlewRate.SlewRateValuePerTimeText + nngControlSetting.SlewRate.UnitText : LanguageHelper.LanguageResource["ControlRate_Max"] });
            // Height shows in cm when metric and in otherwise; the row's IsEnabled mirrors whether
            // the correction is enabled.
            ParamsInfoList.Add(new ParamInfo() { Value = nngControlSetting.HeightCorrection.Height.ToString() + (nngControlSetting.HeightCorrection.IsMetric ? "cm" : "in"), IsEnabled = nngControlSetting.HeightCorrection.Enabled });
            // A time filter shows its time in seconds; any other filter type shows the first-order
            // filter factor.
            ParamsInfoList.Add(new ParamInfo() { Value = nngControlSetting.Filter.FilterType == IXVOTRA.Common.Enum.NngFilterType.Time ? nngControlSetting.Filter.FilterTime.ToString() + "s" : nngControlSetting.Filter.FirstOrderFilterFactor.ToString(), IsEnabled = nngControlSetting.Filter.Enabled });
            ParamsInfoList.Add(new ParamInfo() { Value = nngControlSetting.Tare.TareValueText + nngControlSetting.Tare.TareUnitText, IsEnabled = nngControlSetting.Tare.Enabled });
        }


        /// <summary>
        /// 获取控制模式的文本
        /// </summary>
        /// <param name="mode"></param>
        /// <returns></returns>
        private string GetControllerModeText(ControlWorkingPattern mode)
        {
            string str = string.Empty;
            var res = LanguageHelper.LanguageResource;
            // A mode outside these three cases returns an empty string and leaves
            // ControlModeIconSource unchanged.
            switch (mode)
            {
                case ControlWorkingPattern.HighSpeed:
                    str = res["RunningInfo_HighSpeed"];
                    ControlModeIconSource = "highSpeedControlMode_ControlSetting_DrawingImage";
                    break;
                case ControlWorkingPattern.Standard:
                    str = res["RunningInfo_Standard"];
                    ControlModeIconSource = "standardControlMode_ControlSetting_DrawingImage";
                    break;

                case ControlWorkingPattern.Custom:
                    str = res["RunningInfo_Custom"];
                    ControlModeIconSource = "customControlMode_ControlSetting_DrawingImage";
                    break;
            }

            return str;
        }
        #endregion
    }
}
