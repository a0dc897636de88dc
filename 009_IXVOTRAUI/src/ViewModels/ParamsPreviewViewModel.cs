/*
 * Shows a read-only summary of the controller parameters (stability, slew rate, height correction,
 * filter and tare), lets the user switch the control mode, and toggles the last three on and off.
 * RefreshParamsPreviewInfo reads GetParametersPreview, chooses the mode and icon, and refills
 * ParamsInfoList in a fixed order 0 to 4. ChangeSwitchStatus reads entries 2, 3 and 4 by that
 * order. Every assignment to CurrentControlMode sends SetControllerMode, including the one inside
 * a refresh, and on failure the shown mode is rolled back to what the controller reports. Live
 * data events keep the height-corrected value text current.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Configuration;
using Framework;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngClient.API.Module;
using IXVOTRA.NngClient.Model;
using IXVOTRA.UI.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;

namespace IXVOTRA.UI.ViewModels
{
    public class ParamsPreviewViewModel : WindowViewModelMainBase
    {
        #region 成员

        /// <summary>
        /// Filled in the constructor in the order Fast, Standard, Custom; RefreshParamsPreviewInfo
        /// picks entries 0, 1 and 2 by that order.
        /// </summary>
        List<ControlMode> _ControlModeList = new List<ControlMode>();
        /// <summary>
        /// 控制模式列表
        /// </summary>
        public List<ControlMode> ControlModeList
        {
            get { return _ControlModeList; }
            set { SetProperty(ref _ControlModeList, value); }
        }

        /// <summary>
        /// A placeholder with the default pattern until the first refresh replaces it.
        /// </summary>
        ControlMode _CurrentControlMode = new ControlMode();
        /// <summary>
        /// 当前控制模式
        /// </summary>
        public ControlMode CurrentControlMode
        {
            get { return _CurrentControlMode; }
            set 
            { 
                // SetControllerMode below runs whether or not SetProperty saw a change, so
                // assigning the same mode still sends it to the controller.
                SetProperty(ref _CurrentControlMode, value);

                //set不用委托了
                SetControllerMode(_CurrentControlMode.ControlWorkingPattern);
            }
        }

        /// <summary>
        /// This one instance is cleared and refilled on each refresh, so bindings never need to
        /// rebind.
        /// </summary>
        ObservableCollection<ParamInfo> _ParamsInfoList = new ObservableCollection<ParamInfo>();
        /// <summary>
        /// 参数信息列表
        /// </summary>
        public ObservableCollection<ParamInfo> ParamsInfoList
        {
            get { return _ParamsInfoList; }
            set { SetProperty(ref _ParamsInfoList, value); }
        }

        /// <summary>
        /// Holds a resource key name, chosen by mode in RefreshParamsPreviewInfo and
        /// RefreshControllerModeIcon.
        /// </summary>
        string _ControlModeIconSource = string.Empty;
        /// <summary>
        /// 模式的图标
        /// </summary>
        public string ControlModeIconSource
        {
            get { return _ControlModeIconSource; }
            set { SetProperty(ref _ControlModeIconSource, value); }
        }

        string _CorrectedValueText;
        /// <summary>
        /// 矫正后的压力
        /// </summary>
        public string CorrectedValueText
        {
            get { return _CorrectedValueText; }
            set { SetProperty(ref _CorrectedValueText, value); }
        }

        /// <summary>
        /// 更改开关状态命令
        /// </summary>
        public IRelayCommand<string> ChangeSwitchStatusCommand { get; private set; }

        #endregion

        public ParamsPreviewViewModel()
        {
            // The string parameter picks which switch to flip: "HeadHeight", "Filter" or "Tare".
            ChangeSwitchStatusCommand = new RelayCommand<string>(ChangeSwitchStatus);
            ControlModeList.Add(new ControlMode() { ControlWorkingPattern = ControlWorkingPattern.Fast });
            ControlModeList.Add(new ControlMode() { ControlWorkingPattern = ControlWorkingPattern.Standard });
            ControlModeList.Add(new ControlMode() { ControlWorkingPattern = ControlWorkingPattern.Custom });
            // The first refresh runs before the live data subscription, so the list and mode are
            // set before any live update arrives.
            RefreshParamsPreviewInfo();

            // The handler is attached to a static event on ControllerAPI and is not removed in the
            // code shown.
            ControllerAPI.LiveDataReceived += ReceiveLiveData;
        }

        /// <summary>
        /// 接收数据
        /// </summary>
        /// <param name="liveData"></param>
        private void ReceiveLiveData(IXVOTRA.NngClient.Model.LiveData liveData)
        {
            //高度修正
            CorrectedValueText = liveData.HeightCorrectionEnable ? liveData.HeightCorrectionValue.ToString() + " " + liveData.HeightCorrectionUnitText : string.Empty;
        }

        /// <summary>
        /// 刷新参数预览信息
        /// </summary>
        private void RefreshParamsPreviewInfo()
        {
            // The list is emptied first, so during the mode assignment below SetControllerMode
            // finds fewer than two entries and skips its update.
            ParamsInfoList.Clear();
            var paramsPreviewData = ControllerAPI.GetParametersPreview();

            // There is no default case; an unmatched mode leaves both the current mode and the
            // icon unchanged.
            switch (paramsPreviewData.ControllerMode)
            {
                case ControlWorkingPattern.Fast:
                    {
                        // Assigning through the property also sends this mode back to the
                        // controller via SetControllerMode.
                        CurrentControlMode = ControlModeList[0];
                        ControlModeIconSource = "highSpeedControlMode_ControlSetting_DrawingImage";
                    }
                    break;
                case ControlWorkingPattern.Standard:
                    {
                        CurrentControlMode = ControlModeList[1];
                        ControlModeIconSource = "standardControlMode_ControlSetting_DrawingImage";
                    }
                    break;
                case ControlWorkingPattern.Custom:
                    {
                        CurrentControlMode = ControlModeList[2];
                        ControlModeIconSource = "customControlMode_ControlSetting_DrawingImage";
                    }
                    break;
            }


            // Entry 0, stability. In percent form the text is "±" + value + " %FS, " + time + "
            // s", so 0.01 and 5 give "±0.01 %FS, 5 s"; otherwise it is value, unit text, then
            // time.
            ParamsInfoList.Add(new ParamInfo() { Value = paramsPreviewData.ControlStability.IsStabilityValueInPercent ? "±" + paramsPreviewData.ControlStability.StabilityValueInPercent + " %FS, " + paramsPreviewData.ControlStability.StabilityTime + " s" : paramsPreviewData.ControlStability.StabilityValue + " " + paramsPreviewData.ControlStability.StabilityUnitText + ", " + paramsPreviewData.ControlStability.StabilityTime + " s" });
            // Entry 1, slew rate: type 1 shows the value-per-time text and unit; any other type
            // shows the localized ControlRate_Max text.
            ParamsInfoList.Add(new ParamInfo() { Value = paramsPreviewData.SlewRate.SlewRateType == 1 ? paramsPreviewData.SlewRate.SlewRateValuePerTimeText + " " + paramsPreviewData.SlewRate.UnitText : LanguageHelper.LanguageResource["ControlRate_Max"] });
            // Entry 2, height correction: IsChecked mirrors Enabled, and the units switch between
            // kg/m³ with cm and lb/ft³ with in on IsMetric.
            ParamsInfoList.Add(new ParamInfo() { IsChecked = paramsPreviewData.HeightCorrection.Enabled, Value = paramsPreviewData.HeightCorrection.Enabled ? paramsPreviewData.HeightCorrection.Density + (paramsPreviewData.HeightCorrection.IsMetric ? " kg/m³" : " lb/ft³") + ", " + paramsPreviewData.HeightCorrection.Height.ToString() + (paramsPreviewData.HeightCorrection.IsMetric ? " cm" : " in") : string.Empty });
            // Entry 3, filter: Average shows its time in seconds; any other type shows the
            // first-order factor.
            ParamsInfoList.Add(new ParamInfo() { IsChecked = paramsPreviewData.Filter.Enabled, Value = paramsPreviewData.Filter.Enabled ? (paramsPreviewData.Filter.FilterType == NngFilterType.Average ? LanguageHelper.LanguageResource["AverageFiltering"] + ", " + paramsPreviewData.Filter.FilterTime + " s" : LanguageHelper.LanguageResource["FirstOrderFiltering"] + ", " + paramsPreviewData.Filter.FirstOrderFilterFactor) : string.Empty });
            // Entry 4, tare: value text and unit text, or empty when disabled.
            ParamsInfoList.Add(new ParamInfo() { IsChecked = paramsPreviewData.Tare.Enabled, Value = paramsPreviewData.Tare.Enabled ? paramsPreviewData.Tare.TareValueText + " " + paramsPreviewData.Tare.TareUnitText : string.Empty });
        }

        /// <summary>
        /// 更改控制模式
        /// </summary>
        /// <param name="mode"></param>
        private void SetControllerMode(ControlWorkingPattern mode)
        {
            var result = ControllerAPI.SetControllerMode(mode);
            if (!result)
            {
                // If the preview is null, actualMode is null, Find returns null and no rollback
                // happens; the failure dialog still shows.
                var actualMode = ControllerAPI.GetParametersPreview()?.ControllerMode;
                var actualControlMode = ControlModeList.Find(m => m.ControlWorkingPattern == actualMode);
                if (actualControlMode != null)
                {
                    // Writes the field through SetProperty directly, not through the setter, so no
                    // second SetControllerMode is sent, while the view still learns the mode
                    // changed.
                    SetProperty(ref _CurrentControlMode, actualControlMode, nameof(CurrentControlMode));
                }
                var language = LanguageHelper.LanguageResource;
                // The failure message joins the "Setting" and "Failed" resources.
                InformationDialog informationDialog = new InformationDialog(language["Tip"], CombineMultiLanguage(new List<string>()
                    {
                        language["Setting"],
                        language["Failed"]
                    }));
                informationDialog.ShowDialog();
                return;
            }

            // The icon changes only after the controller accepted the mode.
            RefreshControllerModeIcon(mode);

            // The guard skips the update during a refresh, when the list is still empty. Only
            // entries 0 and 1 are re-read here; the other entries keep their text.
            if (ParamsInfoList.Count > 1)
            {
                var paramsPreviewData = ControllerAPI.GetParametersPreview();
                ParamsInfoList[0].Value = paramsPreviewData.ControlStability.IsStabilityValueInPercent ? "±" + paramsPreviewData.ControlStability.StabilityValueInPercent + " %FS, " + paramsPreviewData.ControlStability.StabilityTime + " s" : paramsPreviewData.ControlStability.StabilityValue + " " + paramsPreviewData.ControlStability.StabilityUnitText + ", " + paramsPreviewData.ControlStability.StabilityTime + " s";
                ParamsInfoList[1].Value = paramsPreviewData.SlewRate.SlewRateType == 1 ? paramsPreviewData.SlewRate.SlewRateValuePerTimeText + " " + paramsPreviewData.SlewRate.UnitText : LanguageHelper.LanguageResource["ControlRate_Max"];
            }
        }

        /// <summary>
        /// 刷新控制模式Icon
        /// </summary>
        /// <param name="mode"></param>
        private void RefreshControllerModeIcon(ControlWorkingPattern mode)
        {
            // No default case, so an unmatched mode keeps the previous icon.
            switch (mode)
            {
                case ControlWorkingPattern.Fast:
                    {
                        ControlModeIconSource = "highSpeedControlMode_ControlSetting_DrawingImage";
                    }
                    break;
                case ControlWorkingPattern.Standard:
                    {
                        ControlModeIconSource = "standardControlMode_ControlSetting_DrawingImage";
                    }
                    break;
                case ControlWorkingPattern.Custom:
                    {
                        ControlModeIconSource = "customControlMode_ControlSetting_DrawingImage";
                    }
                    break;
            }
        }

        /// <summary>
        /// 更改开关状态
        /// </summary>
        /// <param name="param"></param>
        private void ChangeSwitchStatus(string param)
        {
            // Current settings are read first so the set call can send back every other value
            // unchanged and flip only the enable flag.
            var paramsPreviewData = ControllerAPI.GetParametersPreview();
            bool result = false;
            if (string.Equals(param, "HeadHeight"))
            {
                // The new state is the opposite of entry 2's IsChecked, which depends on the list
                // order built by RefreshParamsPreviewInfo.
                result = ControllerAPI.SetHeightCorrection(!ParamsInfoList[2].IsChecked, paramsPreviewData.HeightCorrection.IsMetric, paramsPreviewData.HeightCorrection.Height,
                paramsPreviewData.HeightCorrection.Density, paramsPreviewData.HeightCorrection.Gravity, paramsPreviewData.HeightCorrection.Temperature,
                paramsPreviewData.HeightCorrection.TemperatureUnitId);
            }
            else if (string.Equals(param, "Filter"))
            {
                // The filter is set per range through ModuleAPI, using the RangeId from the
                // preview.
                result = ModuleAPI.SetRangeFilter(paramsPreviewData.Filter.RangeId, !ParamsInfoList[3].IsChecked, paramsPreviewData.Filter.FilterType, paramsPreviewData.Filter.FirstOrderFilterFactor, paramsPreviewData.Filter.FilterTime);
            }
            else if (string.Equals(param, "Tare"))
            {
                // Tare toggles entry 4's state and keeps the stored tare value and unit.
                result = ControllerAPI.SetTare(!ParamsInfoList[4].IsChecked, paramsPreviewData.Tare.TareValue, paramsPreviewData.Tare.TareUnitId);
            }
            
            // An unrecognized parameter leaves result false, so it also shows the save failure
            // message.
            if (!result)
            {
                var language = LanguageHelper.LanguageResource;
                InformationDialog informationDialog = new InformationDialog(language["Tip"], CombineMultiLanguage(new List<string>()
                    {
                        language["Save"],
                        language["Failed"]
                    }));
                informationDialog.ShowDialog();
                return;
            }
            else
            {
                // A full refresh rebuilds all five entries and, by assigning CurrentControlMode,
                // sends the mode to the controller again.
                RefreshParamsPreviewInfo();
            }
        }
    }

    /// <summary>
    /// 参数信息
    /// </summary>
    public class ParamInfo : ObservableObject
    {
        /// <summary>
        /// 值
        /// </summary>
        string _Value = string.Empty;
        /// <summary>
        /// Display text of one summary entry, built as a formatted string in
        /// RefreshParamsPreviewInfo.
        /// </summary>
        public string Value
        {
            get { return _Value; }
            set { SetProperty(ref _Value, value); }
        }

        /// <summary>
        /// 状态是否为选中
        /// </summary>
        bool _IsChecked = true;
        /// <summary>
        /// Defaults to true; entries 0 and 1 never set it, so they stay true.
        /// </summary>
        public bool IsChecked
        {
            get { return _IsChecked; }
            set { SetProperty(ref _IsChecked, value); }
        }
    }
    
    /// <summary>
    /// 控制模式
    /// </summary>
    public class ControlMode : ObservableObject
    {
        /// <summary>
        /// 控制工作模式
        /// </summary>
        ControlWorkingPattern _ControlWorkingPattern;
        public ControlWorkingPattern ControlWorkingPattern
        {
            get { return _ControlWorkingPattern; }
            set { SetProperty(ref _ControlWorkingPattern, value); }
        }

        /// <summary>
        /// Returns the localized label for the mode, or an empty string for a pattern none of the
        /// cases match.
        /// </summary>
        public override string ToString()
        {
            string result = string.Empty;
            var language = LanguageHelper.LanguageResource;
            switch (ControlWorkingPattern)
            {
                case ControlWorkingPattern.Fast:
                    {
                        result = language["RunningInfo_HighSpeed"];
                    }
                    break;
                case ControlWorkingPattern.Standard:
                    {
                        result = language["RunningInfo_Standard"];
                    }
                    break;
                case ControlWorkingPattern.Custom:
                    {
                        result = language["RunningInfo_Custom"];
                    }
                    break;
            }
            return result;
        }
    }
}
