/*
 * Edits a measuring module's stability settings: an enabled flag, a stabilization time in seconds,
 * and a threshold. The threshold is held either as a percentage of full scale or as an absolute
 * fluctuation in the module's unit, with both values kept side by side. The constructor loads
 * MeasureSetupInfo from CommonData and picks the threshold mode from IsStabilityValueInPercent.
 * Each edit changes that object in memory and rewrites its display text, with values entered
 * through DigitalKeyboard dialogs that have a range per field. GoBack and GoHomepage send
 * everything through ModuleAPI.SetRangeStability and leave even if saving failed, while Save keeps
 * the window open on failure.
 */
using Framework;
using Configuration;
using MaterialDesignThemesBase;
using CommunityToolkit.Mvvm.Input;
using IXVOTRA.UI.MasterStyle;
using IXVOTRA.UI.ViewModels;
using Newtonsoft.Json;
using System;
using System.Windows.Input;

namespace IXVOTRA.UI.ViewModels
{
    /// <summary>
    /// 测量模块稳定度显示页面ViewModal
    /// </summary>
    public class MeasureStabilityViewModel : WindowViewModelBase
    {
        private MeasureSetupInfo _MeasureSetupInfo;
        /// <summary>
        /// 当前保存的测量模块设置界面信息
        /// </summary>
        public MeasureSetupInfo MeasureSetupInfo
        {
            get { return _MeasureSetupInfo; }
            set
            {
                SetProperty(ref _MeasureSetupInfo, value);
            }
        }

        private StabilitySetting _CurrentStabilitySetting;
        /// <summary>
        /// 当前稳定度设置类型
        /// </summary>
        public StabilitySetting CurrentStabilitySetting
        {
            get { return _CurrentStabilitySetting; }
            set
            {
                SetProperty(ref _CurrentStabilitySetting, value);
            }
        }

        /// <summary>
        /// 打开启用或停用界面
        /// </summary>
        public ICommand ChangeEnabledCommand { get; private set; }
        /// <summary>
        /// 编辑稳定时间
        /// </summary>
        public ICommand EditStabilityTimeCommand { get; private set; }
        /// <summary>
        /// 稳定度显示设置
        /// </summary>
        public IRelayCommand<string> EditStabilitySettingCommand { get; private set; }
        /// <summary>
        /// 编辑稳定度
        /// </summary>
        public ICommand EditStabilityCommand { get; private set; }
        public MeasureStabilityViewModel()
        {
            ChangeEnabledCommand = new RelayCommand(ChangeEnabled);
            EditStabilityTimeCommand = new RelayCommand(EditStabilityTime);
            EditStabilitySettingCommand = new RelayCommand<string>(EditStabilitySetting);
            EditStabilityCommand = new RelayCommand(EditStability);
            MeasureSetupInfo = CommonData.GetMeasureSetupInfo();
            // This assumes CommonData returns an object whose Stability part is not null;
            // otherwise construction throws NullReferenceException.
            CurrentStabilitySetting = MeasureSetupInfo.Stability.IsStabilityValueInPercent ? StabilitySetting.RelativeError : StabilitySetting.FluctuationValue;
        }
        /// <summary>
        /// 改变稳定度启用或停用状态
        /// </summary>
        private void ChangeEnabled()
        {
            // The toggle only changes the object in memory. Nothing reaches the module until
            // SaveData or Save runs.
            MeasureSetupInfo.Stability.Enabled = !MeasureSetupInfo.Stability.Enabled;
        }
        /// <summary>
        /// 编辑稳定时间
        /// </summary>
        private void EditStabilityTime()
        {
            LanguageResource language = LanguageHelper.LanguageResource;
            string strUnit = " s";

            // The time is offered from 1 to 60 with a " s" suffix.
            var valueRageType = new ValueRangeType(1, 60, strUnit, true);
            DigitalKeyboard keyboard = new DigitalKeyboard(language["StabilityTime"], valueRageType, MeasureSetupInfo.Stability.StabilityTime.ToString(), 0);

            bool? result = keyboard.ShowDialog();

            if (result == true)
            {
                // int.Parse throws FormatException if the returned text is not an integer. The
                // display text keeps the raw input plus the suffix, so "10" becomes "10 s".
                MeasureSetupInfo.Stability.StabilityTime = int.Parse(keyboard.ReturnValue);
                MeasureSetupInfo.Stability.StabilityTimeText = keyboard.ReturnValue + strUnit;
            }
        }
        /// <summary>
        /// 稳定度自动控制显示设置
        /// </summary>
        /// <param name="stabilitySetting"></param>
        private void EditStabilitySetting(string stabilitySetting)
        {
            // The argument must name a StabilitySetting member exactly, or Enum.Parse throws.
            CurrentStabilitySetting = (StabilitySetting)Enum.Parse(typeof(StabilitySetting), stabilitySetting);

            if (CurrentStabilitySetting == StabilitySetting.RelativeError)
            {
                MeasureSetupInfo.Stability.IsStabilityValueInPercent = true;
                // Switching mode only flips the flag and rebuilds the text from the value stored
                // for that mode, and both stored values survive. For example, a stored percent of
                // 0.05 shows "±0.05 %FS".
                MeasureSetupInfo.Stability.StabilityText = "±" + MeasureSetupInfo.Stability.StabilityValueInPercent.ToString() + " %FS";
            }
            else if (CurrentStabilitySetting == StabilitySetting.FluctuationValue)
            {
                MeasureSetupInfo.Stability.IsStabilityValueInPercent = false;
                MeasureSetupInfo.Stability.StabilityText = MeasureSetupInfo.Stability.StabilityValue.ToString() + " " + MeasureSetupInfo.Stability.StabilityUnitText;
            }
        }
        /// <summary>
        /// 编辑稳定度数值
        /// </summary>
        private void EditStability()
        {
            LanguageResource language = LanguageHelper.LanguageResource;
            string strSymbol = "±";
            string strUnit = " %FS";
            // These defaults remain if CurrentStabilitySetting matches neither mode, which gives a
            // 0 to 0 range.
            double min = 0;
            double max = 0;
            double stabilityValue = 0;
            //根据类型设置参数
            if (CurrentStabilitySetting == StabilitySetting.RelativeError)
            {
                strUnit = " %FS";
                // Percent mode accepts 0.005 to 1 %FS, while fluctuation mode below accepts -1000
                // to 1000 in the module's unit.
                min = 0.005;
                max = 1;
                stabilityValue = MeasureSetupInfo.Stability.StabilityValueInPercent;
            }
            else if (CurrentStabilitySetting == StabilitySetting.FluctuationValue)
            {
                strUnit = " " + MeasureSetupInfo.Stability.StabilityUnitText;
                min = -1000;
                max = 1000;
                stabilityValue = MeasureSetupInfo.Stability.StabilityValue;
            }
            var valueRageType = new ValueRangeType(min, max, strUnit, true);
            DigitalKeyboard keyboard = new DigitalKeyboard(language["Stability"].ToString(), valueRageType, stabilityValue.ToString());

            bool? result = keyboard.ShowDialog();

            if (result.HasValue && result.Value == true)
            {
                // double.Parse uses the current culture's number format.
                stabilityValue = double.Parse(keyboard.ReturnValue);
                //存储不同性质的稳定度设置
                if (CurrentStabilitySetting == StabilitySetting.RelativeError)
                {
                    MeasureSetupInfo.Stability.StabilityValueInPercent = stabilityValue;
                    // The text is built from the typed string rather than the parsed double, so
                    // "0.050" is shown as "±0.050 %FS" exactly as entered.
                    MeasureSetupInfo.Stability.StabilityText = strSymbol + keyboard.ReturnValue + strUnit;
                }
                else if (CurrentStabilitySetting == StabilitySetting.FluctuationValue)
                {
                    MeasureSetupInfo.Stability.StabilityValue = stabilityValue;
                    // The fluctuation text has no ± prefix, and the unit comes from
                    // StabilityUnitText.
                    MeasureSetupInfo.Stability.StabilityText = keyboard.ReturnValue + strUnit;
                }
            }
        }
        /// <summary>
        /// 返回操作
        /// </summary>
        public override void GoBack()
        {
            // On failure SaveData shows a message but does not stop the window from closing.
            SaveData();
            RaiseCloseRequest(true);
        }
        /// <summary>
        /// 返回首页操作
        /// </summary>
        public override void GoHomepage()
        {
            // The save runs first, so the settings are sent before navigating home, even if that
            // send fails.
            SaveData();
            base.GoHomepage();
        }
        /// <summary>
        /// 保存测量模块稳定度设置数据
        /// </summary>
        private void SaveData()
        {
            // Both the percent and the absolute value are sent together with the mode flag, so the
            // module receives both whichever mode is active.
            bool result = NngClient.API.Module.ModuleAPI.SetRangeStability(MeasureSetupInfo.Stability.RangeId, MeasureSetupInfo.Stability.Enabled, MeasureSetupInfo.Stability.IsStabilityValueInPercent, MeasureSetupInfo.Stability.StabilityValueInPercent
            , MeasureSetupInfo.Stability.StabilityValue, MeasureSetupInfo.Stability.StabilityUnitId, MeasureSetupInfo.Stability.StabilityTime);
            if (!result)
            {
                LanguageResource language = LanguageHelper.LanguageResource;
                InformationDialog information = new InformationDialog(language["Tip"], CombineMultiLanguage(new System.Collections.Generic.List<string>() { language["Save"], language["Failed"] }));
                information.ShowDialog();
            }
        }
        /// <summary>
        /// 保存数据
        /// </summary>
        public override void Save()
        {
            // This is the same call as in SaveData. The difference is that the window closes only
            // when the call returns true.
            bool result = NngClient.API.Module.ModuleAPI.SetRangeStability(MeasureSetupInfo.Stability.RangeId, MeasureSetupInfo.Stability.Enabled, MeasureSetupInfo.Stability.IsStabilityValueInPercent, MeasureSetupInfo.Stability.StabilityValueInPercent
            , MeasureSetupInfo.Stability.StabilityValue, MeasureSetupInfo.Stability.StabilityUnitId, MeasureSetupInfo.Stability.StabilityTime);
            if (!result)
            {
                LanguageResource language = LanguageHelper.LanguageResource;
                InformationDialog information = new InformationDialog(language["Tip"], CombineMultiLanguage(new System.Collections.Generic.List<string>() { language["Save"], language["Failed"] }));
                information.ShowDialog();
            }
            else
            {
                RaiseCloseRequest(true);
            }
        }
    }
}
