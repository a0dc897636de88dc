/*
 * Backs the control-settings page. The constructor loads a ControlSetupInfo snapshot from
 * CommonData and derives the stability text, the mode icon key and whether the rate-limit switch
 * is shown. Each direct-edit command sends its change through ControllerAPI first; on failure it
 * shows a localized "Setting Failed" tip and returns, and on success it updates a single field or
 * re-reads the snapshot. Fast and Standard modes force SlewRate.Enabled to false locally, and
 * RefreshSlewRateText has to run after such a reload to rebuild the rate text. Stability, setpoint
 * limit, head height and tare are edited in modal child windows whose results are copied back or
 * re-read.
 */
using CommunityToolkit.Mvvm.Input;
using Configuration;
using Framework;
using MaterialDesignThemes.Wpf;
using MaterialDesignThemesBase;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient.API;
using IXVOTRA.UI.MasterStyle;
using IXVOTRA.UI.Views;
using System.Windows.Input;
using Xmas12.Core;

namespace IXVOTRA.UI.ViewModels
{
    /// <summary>
    /// 控制设置视图模型
    /// </summary>
    public class ControlSettingViewModel : WindowViewModelBase
    {
        #region 属性成员

        /// <summary>
        /// Replaced as a whole on every reload; SetProperty notifies bindings, so views bound to
        /// nested members follow the new object.
        /// </summary>
        private ControlSetupInfo _ControlSetupInfo;

        /// <summary>
        /// 控制
        /// </summary>
        public ControlSetupInfo ControlSetupInfo
        {
            get { return _ControlSetupInfo; }
            set { SetProperty(ref _ControlSetupInfo, value); }
        }

        /// <summary>
        /// 判断
        /// </summary>
        private string _StabilityJudgment = string.Empty;

        /// <summary>
        /// 判断
        /// </summary>
        public string StabilityJudgment
        {
            // Composed as "StabilityText, StabilityTimeText"; for texts "A" and "B" it reads "A,
            // B".
            get { return _StabilityJudgment; }
            set { SetProperty(ref _StabilityJudgment, value); }
        }

        /// <summary>
        /// 控制模式图标资源
        /// </summary>
        private string _ControlModeIconSource = string.Empty;

        /// <summary>
        /// 控制模式图标资源
        /// </summary>
        public string ControlModeIconSource
        {
            // Holds a resource key name rather than an image; the key is chosen from the
            // controller mode.
            get { return _ControlModeIconSource; }
            set { SetProperty(ref _ControlModeIconSource, value); }
        }

        /// <summary>
        /// True only in Custom mode; Fast and Standard hide the switch.
        /// </summary>
        private bool _IsShowRateLimitSwitch;

        /// <summary>
        /// 显示速率限制开关
        /// </summary>
        public bool IsShowRateLimitSwitch
        {
            get { return _IsShowRateLimitSwitch; }
            set { SetProperty(ref _IsShowRateLimitSwitch, value); }
        }

        #endregion

        #region 命令

        /// <summary>
        /// 修改当前压力命令
        /// </summary>
        public ICommand EditPressureTypeCommand { get; private set; }

        /// <summary>
        /// 修改压力控制速率命令
        /// </summary>
        public ICommand EditPressureControlRateCommand { get; private set; }

        /// <summary>
        /// 修改稳定判断命令
        /// </summary>
        public ICommand EditStabilityJudgmentCommand { get; private set; }

        /// <summary>
        /// 修改设定值限制命令
        /// </summary>
        public ICommand EditSetpointLimitCommand { get; private set; }

        /// <summary>
        /// 修改自动清零命令
        /// </summary>
        public ICommand ChangeIsZeroClearingCommand { get; private set; }

        /// <summary>
        /// 修改量程选择模式命令
        /// </summary>
        public ICommand EditRangeSelectionModeCommand { get; private set; }

        /// <summary>
        /// 修改控制模式
        /// </summary>
        public ICommand EditControlModeCommand { get; private set; }

        /// <summary>
        /// 速率限制开关
        /// </summary>
        public ICommand RateLimitSwitchCommand { get; private set; }

        /// <summary>
        /// 修改液柱高度校正值命令
        /// </summary>
        public ICommand EditHeadHeightCorrectionCommand { get; private set; }

        /// <summary>
        /// 修改去皮值命令
        /// </summary>
        public ICommand EditTareCommand { get; private set; }

        #endregion

        #region 构造函数

        /// <summary>
        /// 构造函数
        /// </summary>
        public ControlSettingViewModel() : base()
        {
            #region 命令初始化

            // The string commands expect an enum member name as CommandParameter; the others take
            // none.
            EditPressureTypeCommand = new RelayCommand<string>(EditPressureType);
            EditPressureControlRateCommand = new RelayCommand(EditPressureControlRate);
            EditStabilityJudgmentCommand = new RelayCommand(EditStabilityJudgment);
            EditSetpointLimitCommand = new RelayCommand(EditSetpointLimit);
            ChangeIsZeroClearingCommand = new RelayCommand(ChangeIsZeroClearing);
            EditRangeSelectionModeCommand = new RelayCommand<string>(EditRangeSelectionMode);
            EditControlModeCommand = new RelayCommand<string>(EditControlMode);
            RateLimitSwitchCommand = new RelayCommand(RateLimitSwitch);
            EditHeadHeightCorrectionCommand = new RelayCommand(EditHeadHeightCorrection);
            EditTareCommand = new RelayCommand(EditTare);

            #endregion

            //初始化获取控制相关信息
            ControlSetupInfo = CommonData.GetControlSetupInfo();
            // Built once here, then rebuilt after a mode change or after the stability window
            // confirms.
            StabilityJudgment = ControlSetupInfo.Stability.StabilityText + ", " + ControlSetupInfo.Stability.StabilityTimeText;
            // There is no default branch, so a mode outside these three leaves the icon key empty
            // and the switch hidden at its initial false.
            switch (ControlSetupInfo.ControllerMode)
            {
                case ControlWorkingPattern.Fast:
                    ControlModeIconSource = "highSpeedControlMode_ControlSetting_DrawingImage";
                    IsShowRateLimitSwitch = false;
                    // Only the local copy is cleared and no API call is made, so the rate text
                    // below falls back to the "max rate" label.
                    ControlSetupInfo.SlewRate.Enabled = false;
                    break;
                case ControlWorkingPattern.Standard:
                    ControlModeIconSource = "standardControlMode_ControlSetting_DrawingImage";
                    IsShowRateLimitSwitch = false;
                    ControlSetupInfo.SlewRate.Enabled = false;
                    break;
                case ControlWorkingPattern.Custom:
                    ControlModeIconSource = "customControlMode_ControlSetting_DrawingImage";
                    IsShowRateLimitSwitch = true;
                    // Custom keeps whatever Enabled value the controller reported.
                    break;
            }
            // Must follow the switch so that the forced-off state produces the right text.
            RefreshSlewRateText();
        }

        #endregion

        #region 私有函数

        /// <summary>
        /// 修改量程选择模式
        /// </summary>
        /// <param name="strMode">模式枚举</param>
        private void EditRangeSelectionMode(string strMode)
        {
            // Enum.Parse is case-sensitive and throws when the name is not a member of
            // RangeSelectionMode.
            RangeSelectionMode mode = (RangeSelectionMode)Enum.Parse(typeof(RangeSelectionMode), strMode);
            // The controller is asked first; the local value changes only when the call reports
            // success.
            bool bResult = ControllerAPI.SetRangeSelectionMode(mode);
            if (!bResult)
            {
                LanguageResource l = LanguageHelper.LanguageResource;
                InformationDialog dlg = new InformationDialog(l["Tip"], CombineMultiLanguage(new List<string>
                {
                    l["Setting"],
                    l["Failed"]
                }), false);
                dlg.ShowDialog();
                return;
            }
            // Stored directly without re-reading CommonData.
            ControlSetupInfo.RangeSelectionMode = mode;

        }

        /// <summary>
        /// 修改压力类型
        /// </summary>
        /// <param name="strPressureType">压力枚举字符串</param>
        private void EditPressureType(string strPressureType)
        {
            // The parameter must be a PressureType member name, or Enum.Parse throws.
            PressureType type = (PressureType)Enum.Parse(typeof(PressureType), strPressureType);
            bool bResult = ControllerAPI.SetPressureType(type);
            if (!bResult)
            {
                LanguageResource l = LanguageHelper.LanguageResource;
                InformationDialog dlg = new InformationDialog(l["Tip"], CombineMultiLanguage(new List<string>
                {
                    l["Setting"],
                    l["Failed"]
                }), false);
                dlg.ShowDialog();
                return;
            }
            //重新获取集中数据中的压力类型，由于在处理命令应答数据的时候已经解析了应答实体，直接重新读取即可
            ControlSetupInfo = CommonData.GetControlSetupInfo();
            // The reload brings back the controller's Enabled flag, so the Fast/Standard override
            // has to be applied again.
            if (ControlSetupInfo.ControllerMode == ControlWorkingPattern.Fast || ControlSetupInfo.ControllerMode == ControlWorkingPattern.Standard)
            {
                ControlSetupInfo.SlewRate.Enabled = false;
            }
            // Rebuilds the rate text for the newly loaded object, which may use a different unit
            // after a pressure type change.
            RefreshSlewRateText();
        }

        /// <summary>
        /// 修改控制模式
        /// </summary>
        /// <param name="strMode"></param>
        private void EditControlMode(string strMode)
        {
            // The parameter must be a ControlWorkingPattern member name.
            ControlWorkingPattern mode = (ControlWorkingPattern)Enum.Parse(typeof(ControlWorkingPattern), strMode);
            bool bResult = ControllerAPI.SetControllerMode(mode);
            if (!bResult)
            {
                LanguageResource l = LanguageHelper.LanguageResource;
                InformationDialog dlg = new InformationDialog(l["Tip"], CombineMultiLanguage(new List<string>
                {
                    l["Setting"],
                    l["Failed"]
                }), false);
                dlg.ShowDialog();
                return;
            }

            //重新获取集中数据中的控制模式，由于在处理命令应答数据的时候已经解析了应答实体，直接重新读取即可
            ControlSetupInfo = CommonData.GetControlSetupInfo();
            // Recomputed because the freshly loaded snapshot may carry different stability
            // settings.
            StabilityJudgment = ControlSetupInfo.Stability.StabilityText + ", " + ControlSetupInfo.Stability.StabilityTimeText;

            // Same mapping as in the constructor: icon key, switch visibility and, for Fast and
            // Standard, forced-off rate limiting.
            switch (ControlSetupInfo.ControllerMode)
            {
                case ControlWorkingPattern.Fast:
                    ControlModeIconSource = "highSpeedControlMode_ControlSetting_DrawingImage";
                    IsShowRateLimitSwitch = false;
                    ControlSetupInfo.SlewRate.Enabled = false;
                    break;
                case ControlWorkingPattern.Standard:
                    ControlModeIconSource = "standardControlMode_ControlSetting_DrawingImage";
                    IsShowRateLimitSwitch = false;
                    ControlSetupInfo.SlewRate.Enabled = false;
                    break;
                case ControlWorkingPattern.Custom:
                    ControlModeIconSource = "customControlMode_ControlSetting_DrawingImage";
                    IsShowRateLimitSwitch = true;
                    break;
            }
            RefreshSlewRateText();
        }

        /// <summary>
        /// 修改压力控制速率
        /// </summary>
        private void EditPressureControlRate()
        {
            // Both guards must pass, so the rate cannot be edited while the limit is off,
            // including in Fast and Standard modes.
            if (!ControlSetupInfo.EnableSetSlewRate) return;
            if (!ControlSetupInfo.SlewRate.Enabled) return;
            LanguageResource l = LanguageHelper.LanguageResource;
            string strUnit = " " + ControlSetupInfo.SlewRate.UnitText;
            // The keypad is bounded by SlewRateLower and SlewRateUpper and seeded with the current
            // rate.
            DigitalKeyboard dlg = new DigitalKeyboard(l["PressureControlRate"], new ValueRangeType(ControlSetupInfo.SlewRate.SlewRateLower, ControlSetupInfo.SlewRate.SlewRateUpper, strUnit, true, true), ControlSetupInfo.SlewRate.SlewRatePerSeconds.ToString(), -1);
            if (dlg.ShowDialog().Value)
            {
                // BitConverter.GetBytes(bool) returns one byte, 1 for true and 0 for false; here
                // it is always 1 because of the guard above. The typed value is sent as-is, with
                // the current unit ids.
                bool bResult = ControllerAPI.SetSlewRate(BitConverter.GetBytes(ControlSetupInfo.SlewRate.Enabled)[0], double.Parse(dlg.ReturnValue), ControlSetupInfo.SlewRate.UnitId, ControlSetupInfo.SlewRate.RateUnitId);
                if (!bResult)
                {
                    InformationDialog dlg2 = new InformationDialog(l["Tip"], CombineMultiLanguage(new List<string>
                    {
                        l["Setting"],
                        l["Failed"]
                    }), false);
                    dlg2.ShowDialog();
                    return;
                }
                //控制速率没有更变的事件，直接读取一次信息
                ControlSetupInfo = CommonData.GetControlSetupInfo();
                // The snapshot was just replaced, so the rate text is rebuilt from the reloaded
                // values.
                RefreshSlewRateText();
            }
        }

        /// <summary>
        /// 修改稳定判断
        /// </summary>
        private void EditStabilityJudgment()
        {
            // The stability window is not opened when the setup reports stability as not settable.
            if (!ControlSetupInfo.EnableSetStability) return;

            // The child window brings its own view model; its result is read back through
            // DataContext.
            StabilityJudgmentWindow wnd = new StabilityJudgmentWindow();
            if (wnd.ShowDialog().Value)
            {
                StabilityJudgmentViewModel vm = wnd.DataContext as StabilityJudgmentViewModel;
                // Only the stability texts are copied; this page's ControlSetupInfo is not
                // re-read.
                Stability stability = vm.ControlSetupInfo.Stability;
                // Reuses the "text, time text" format from the constructor.
                StabilityJudgment = stability.StabilityText + ", " + stability.StabilityTimeText;
            }
        }

        /// <summary>
        /// 修改设定值限制
        /// </summary>
        private void EditSetpointLimit()
        {
            // The setpoint-limit window does its own editing; this page only needs the resulting
            // display text.
            SetpointLimitWindow setpointLimitWindow = new SetpointLimitWindow();
            if (setpointLimitWindow.ShowDialog().Value)
            {
                SetpointLimitViewModel setpointLimitViewModel = setpointLimitWindow.DataContext as SetpointLimitViewModel;
                // Only TargetLimitText is copied into this page's object.
                ControlSetupInfo.TargetLimit.TargetLimitText = setpointLimitViewModel.ControlSetupInfo.TargetLimit.TargetLimitText;
            }
        }

        /// <summary>
        /// 更改零点跟踪补偿
        /// </summary>
        private void ChangeIsZeroClearing()
        {
            // Sends the inverse of the current auto-zero flag; the local flag is flipped only
            // after the controller accepts it.
            bool bResult = ControllerAPI.SetAutoZero(!ControlSetupInfo.IsAutoZero);
            if (!bResult)
            {
                LanguageResource l = LanguageHelper.LanguageResource;
                InformationDialog dlg = new InformationDialog(l["Tip"], CombineMultiLanguage(new List<string>
                {
                    l["Setting"],
                    l["Failed"]
                }), false);
                dlg.ShowDialog();
                return;
            }
            ControlSetupInfo.IsAutoZero = !ControlSetupInfo.IsAutoZero;
        }

        /// <summary>
        /// Toggles rate limiting optimistically: the local flag flips first so the new state can be
        /// sent, and it is flipped back if the call fails.
        /// </summary>
        private void RateLimitSwitch()
        {
            ControlSetupInfo.SlewRate.Enabled = !ControlSetupInfo.SlewRate.Enabled;
            LanguageResource l = LanguageHelper.LanguageResource;
            // Sends the new enabled byte (1 or 0) together with the unchanged rate and unit ids.
            bool bResult = ControllerAPI.SetSlewRate(BitConverter.GetBytes(ControlSetupInfo.SlewRate.Enabled)[0], ControlSetupInfo.SlewRate.SlewRatePerSeconds, ControlSetupInfo.SlewRate.UnitId, ControlSetupInfo.SlewRate.RateUnitId);
            if (!bResult)
            {
                // Restores the previous flag so the UI matches the controller after a failure.
                ControlSetupInfo.SlewRate.Enabled = !ControlSetupInfo.SlewRate.Enabled;
                InformationDialog dlg = new InformationDialog(l["Tip"], CombineMultiLanguage(new List<string>
                {
                    l["Setting"],
                    l["Failed"]
                }), false);
                dlg.ShowDialog();
                return;
            }
            //控制速率没有更变的事件，到时候直接读取一次信息
            ControlSetupInfo = CommonData.GetControlSetupInfo();
            // The reloaded object holds the controller's values, so the text is rebuilt from them.
            RefreshSlewRateText();
        }

        /// <summary>
        /// Builds SlewRatePerSecondsText from the current object: "rate unit" when enabled, for
        /// example 2.5 and "kPa/s" gives "2.5 kPa/s", otherwise the localized "ControlRate_Max"
        /// text.
        /// </summary>
        private void RefreshSlewRateText()
        {
            if (ControlSetupInfo.SlewRate.Enabled)
            {
                ControlSetupInfo.SlewRate.SlewRatePerSecondsText = ControlSetupInfo.SlewRate.SlewRatePerSeconds.ToString() + " " + ControlSetupInfo.SlewRate.UnitText;
            }
            else
            {
                ControlSetupInfo.SlewRate.SlewRatePerSecondsText = LanguageHelper.LanguageResource["ControlRate_Max"];
            }
        }

        /// <summary>
        /// 修改液柱高度校正值
        /// </summary>
        private void EditHeadHeightCorrection()
        {
            // Only confirming the head-height window triggers a reload; cancelling keeps the
            // current object.
            HeadHeightSettingWindow headHeightSettingWindow = new HeadHeightSettingWindow();
            if (headHeightSettingWindow.ShowDialog().Value)
            {
                // Only the snapshot is replaced here; the stability text, icon key and rate text
                // are not recomputed.
                ControlSetupInfo = CommonData.GetControlSetupInfo();
            }
        }

        /// <summary>
        /// 修改去皮值
        /// </summary>
        private void EditTare()
        {
            // As with head height, only confirming triggers a reload.
            TareSettingWindow tareSettingWindow = new TareSettingWindow();
            if (tareSettingWindow.ShowDialog().Value)
            {
                // Re-reads CommonData so the page shows the values currently held there.
                ControlSetupInfo = CommonData.GetControlSetupInfo();
            }
        }
        #endregion

    }
}
