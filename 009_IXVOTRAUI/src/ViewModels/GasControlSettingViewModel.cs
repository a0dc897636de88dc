/*
 * Backs the gas control settings page. Each command sends one setting to the controller through
 * ControllerAPI. When the call returns true, the shared ControlSetupInfo is updated, mostly by
 * reloading it from CommonData.GetControlSetupInfo and sometimes by changing a single field in
 * place. When the call returns false, a Tip dialog built from the Setting and Failed texts is
 * shown and the local data is left as it was. Some settings first open a numeric keyboard or a
 * child window, and only a true dialog result goes on to the controller or the reload. The
 * slew-rate and vent-rate display texts are rebuilt locally after the constructor, the
 * control-mode change and the rate switches load the data.
 */
using CommunityToolkit.Mvvm.Input;
using Configuration;
using Framework;
using MaterialDesignThemesBase;
using IXVOTRA.Common;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient.API;
using IXVOTRA.UI.MasterStyle;
using IXVOTRA.UI.Views;
using System.Windows.Input;
using Xmas12.Core;

namespace IXVOTRA.UI.ViewModels;

public class GasControlSettingViewModel : WindowViewModelBase
{
    #region Member
    /// <summary>
    /// Summary text in the form "StabilityText, StabilityTimeText", kept apart from
    /// ControlSetupInfo so the stability dialog can update it without a reload.
    /// </summary>
    private string _StabilityJudgment = string.Empty;

    /// <summary>
    /// Snapshot of the controller settings that the view binds to; most successful edits replace it
    /// with a fresh copy from CommonData.
    /// </summary>
    private ControlSetupInfo _ControlSetupInfo;
    #endregion

    #region Propertys
    /// <summary>
    /// The command parameter is a string that must be the exact name of a PressureType member.
    /// </summary>
    public ICommand EditPressureTypeCommand { get; private set; }

    /// <summary>
    /// 压力控制速率
    /// </summary>
    public ICommand EditPressureControlRateCommand { get; private set; }

    /// <summary>
    /// 稳定判断
    /// </summary>
    public ICommand EditStabilityJudgmentCommand { get; private set; }

    /// <summary>
    /// 目标限制
    /// </summary>
    public ICommand EditSetpointLimitCommand { get; private set; }

    /// <summary>
    /// 自动清零
    /// </summary>
    public ICommand ChangeIsZeroClearingCommand { get; private set; }

    /// <summary>
    /// 测量方式
    /// </summary>
    public ICommand EditRangeSelectionModeCommand { get; private set; }

    /// <summary>
    /// 控制模式
    /// </summary>
    public ICommand EditControlModeCommand { get; private set; }

    /// <summary>
    /// Turns the slew-rate limit on or off; the view offers this switch only when
    /// IsShowRateLimitSwitch is true, which happens only in Custom mode.
    /// </summary>
    public ICommand RateLimitSwitchCommand { get; private set; }

    /// <summary>
    /// 放空压力
    /// </summary>
    public ICommand EditVentPressureCommand { get; private set; }

    /// <summary>
    /// 放空到测试压力方式
    /// </summary>
    public ICommand VentRateLimitSwitchCommand { get; private set; }

    /// <summary>
    /// 放空限制速率
    /// </summary>
    public ICommand EditVentRateCommand { get; private set; }

    /// <summary>
    /// 二次高度校正
    /// </summary>
    public ICommand EditHeadHeightCorrectionCommand { get; private set; }

    /// <summary>
    /// Opens the tare window and reloads the settings when it returns true.
    /// </summary>
    public ICommand EditTareCommand { get; private set; }

    /// <summary>
    /// Toggles whether the cavity volume is fixed; the volume is sent again unchanged with the new
    /// flag.
    /// </summary>
    public ICommand EditFixedCavityCommand { get; private set; }

    /// <summary>
    /// Edits the cavity volume as a whole number of mL between 0 and 2000.
    /// </summary>
    public ICommand EditVolumeOfCavityCommand { get; private set; }

    /// <summary>
    /// 表压清零方式
    /// </summary>
    public ICommand EditGuageZeroPointModeCommand { get; private set; }

    /// <summary>
    /// 高级设置
    /// </summary>
    public ICommand AdvancedSettingCommand { get; private set; }

    public ControlSetupInfo ControlSetupInfo
    {
        get
        {
            return _ControlSetupInfo;
        }
        set
        {
            SetProperty(ref _ControlSetupInfo, value, nameof(ControlSetupInfo));
        }
    }

    public string StabilityJudgment
    {
        get
        {
            return _StabilityJudgment;
        }
        set
        {
            SetProperty(ref _StabilityJudgment, value, nameof(StabilityJudgment));
        }
    }

    /// <summary>
    /// Holds a resource key name for the icon of the current control mode, not a file path.
    /// </summary>
    public string ControlModeIconSource
    {
        get
        {
            return _ControlModeIconSource;
        }
        set
        {
            SetProperty(ref _ControlModeIconSource, value, nameof(ControlModeIconSource));
        }
    }

    /// <summary>
    /// True only when the control mode is Custom; it is set by the constructor and by
    /// EditControlMode.
    /// </summary>
    public bool IsShowRateLimitSwitch
    {
        get
        {
            return _IsShowRateLimitSwitch;
        }
        set
        {
            SetProperty(ref _IsShowRateLimitSwitch, value, nameof(IsShowRateLimitSwitch));
        }
    }

    public bool IsShowVentRateLimitSwitch
    {
        get
        {
            return _IsShowVentRateLimitSwitch;
        }
        set
        {
            SetProperty(ref _IsShowVentRateLimitSwitch, value, nameof(IsShowVentRateLimitSwitch));
        }
    }

    /// <summary>
    /// When true, the page shows its advanced-settings sub view; GoBack clears it before leaving
    /// the page.
    /// </summary>
    public bool IsShowAdvancedSetting
    {
        get
        {
            return _IsShowAdvancedSetting;
        }
        set
        {
            SetProperty(ref _IsShowAdvancedSetting, value, nameof(IsShowAdvancedSetting));
        }
    }

    public string Title
    {
        get
        {
            return _Title;
        }
        set
        {
            SetProperty(ref _Title, value, nameof(Title));
        }
    }
    #endregion

    /// <summary>
    /// Wires every command first and then loads the controller data, so the bindings see a filled
    /// ControlSetupInfo and derived texts once construction ends.
    /// </summary>
    public GasControlSettingViewModel()
    {
        EditPressureTypeCommand = new RelayCommand<string>(EditPressureType);
        EditPressureControlRateCommand = new RelayCommand(EditPressureControlRate);
        EditStabilityJudgmentCommand = new RelayCommand(EditStabilityJudgment);
        EditSetpointLimitCommand = new RelayCommand(EditSetpointLimit);
        ChangeIsZeroClearingCommand = new RelayCommand(ChangeIsZeroClearing);
        EditRangeSelectionModeCommand = new RelayCommand<string>(EditRangeSelectionMode);
        EditControlModeCommand = new RelayCommand<string>(EditControlMode);
        RateLimitSwitchCommand = new RelayCommand(RateLimitSwitch);
        EditVentPressureCommand = new RelayCommand(EditVentPressure);
        VentRateLimitSwitchCommand = new RelayCommand(VentRateLimitSwitch);
        EditVentRateCommand = new RelayCommand(EditVentRate);
        EditHeadHeightCorrectionCommand = new RelayCommand(EditHeadHeightCorrection);
        EditTareCommand = new RelayCommand(EditTare);
        EditFixedCavityCommand = new RelayCommand(EditFixedCavity);
        EditVolumeOfCavityCommand = new RelayCommand(EditVolumeOfCavity);
        EditGuageZeroPointModeCommand = new RelayCommand<string>(EditGuageZeroPointMode);
        AdvancedSettingCommand = new RelayCommand(AdvancedSetting);

        ControlSetupInfo = CommonData.GetControlSetupInfo();
        // For example, a StabilityText of "0.01%" and a StabilityTimeText of "10 s" give "0.01%,
        // 10 s".
        StabilityJudgment = ControlSetupInfo.Stability.StabilityText + ", " + ControlSetupInfo.Stability.StabilityTimeText;
        // A mode outside these three cases leaves the icon key empty and the rate switch hidden.
        switch (ControlSetupInfo.ControllerMode)
        {
            case ControlWorkingPattern.Fast:
                ControlModeIconSource = "highSpeedControlMode_ControlSetting_DrawingImage";
                IsShowRateLimitSwitch = false;
                // Fast and Standard modes clear only the local slew-rate flag, so
                // RefreshSlewRateText shows the maximum-rate text; nothing is sent to the
                // controller here.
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
        // Must run after the switch, because RefreshSlewRateText chooses its text from
        // SlewRate.Enabled, which the Fast and Standard cases may have just cleared.
        RefreshSlewRateText();
        RefreshVentRateText();

        // The page starts on the main settings view, so the title is the ControlSetting text.
        Title = LanguageHelper.LanguageResource["ControlSetting"];
    }

    /// <summary>
    /// Enum.Parse is case-sensitive and throws if strMode is not a RangeSelectionMode name. On
    /// success only the RangeSelectionMode field is set, with no reload.
    /// </summary>
    private void EditRangeSelectionMode(string strMode)
    {
        var mode = (RangeSelectionMode)Enum.Parse(typeof(RangeSelectionMode), strMode);
        var result = ControllerAPI.SetRangeSelectionMode(mode);
        if (!result)
        {
            var languageResource = LanguageHelper.LanguageResource;
            var warningDialog = new InformationDialog(languageResource["Tip"],
                CombineMultiLanguage(new List<string> { languageResource["Setting"], languageResource["Failed"] }));
            warningDialog.ShowDialog();
        }
        else
        {
            ControlSetupInfo.RangeSelectionMode = mode;
        }
    }

    /// <summary>
    /// On success the whole snapshot is reloaded instead of one field being set.
    /// </summary>
    private void EditPressureType(string strPressureType)
    {
        var pressureType = (PressureType)Enum.Parse(typeof(PressureType), strPressureType);
        var result = ControllerAPI.SetPressureType(pressureType);
        if (!result)
        {
            var languageResource = LanguageHelper.LanguageResource;
            var warningDialog = new InformationDialog(languageResource["Tip"],
                CombineMultiLanguage(new List<string> { languageResource["Setting"], languageResource["Failed"] }));
            warningDialog.ShowDialog();
        }
        else
        {
            ControlSetupInfo = CommonData.GetControlSetupInfo();
        }
    }

    /// <summary>
    /// Repeats the constructor's mode handling after a successful change, so the icon, the switch
    /// visibility, the stability text and both rate texts follow the new mode.
    /// </summary>
    private void EditControlMode(string strMode)
    {
        var mode = (ControlWorkingPattern)Enum.Parse(typeof(ControlWorkingPattern), strMode);
        var result = ControllerAPI.SetControllerMode(mode);
        if (!result)
        {
            var languageResource = LanguageHelper.LanguageResource;
            var warningDialog = new InformationDialog(languageResource["Tip"],
                CombineMultiLanguage(new List<string> { languageResource["Setting"], languageResource["Failed"] }));
            warningDialog.ShowDialog();
        }
        else
        {
            ControlSetupInfo = CommonData.GetControlSetupInfo();
            StabilityJudgment = ControlSetupInfo.Stability.StabilityText + ", " + ControlSetupInfo.Stability.StabilityTimeText;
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
            RefreshVentRateText();
        }
    }

    /// <summary>
    /// Ignored unless EnableSetSlewRate is set. The keyboard limits input to SlewRateLower through
    /// SlewRateUpper and starts from the current rate.
    /// </summary>
    private void EditPressureControlRate()
    {
        if (!ControlSetupInfo.EnableSetSlewRate) return;

        var languageResource = LanguageHelper.LanguageResource;
        var rateUnit = " " + ControlSetupInfo.SlewRate.UnitText;
        var rateDigital = new DigitalKeyboard(languageResource["PressureControlRate"]
            , new ValueRangeType(ControlSetupInfo.SlewRate.SlewRateLower, ControlSetupInfo.SlewRate.SlewRateUpper, rateUnit)
            , ControlSetupInfo.SlewRate.SlewRatePerSeconds.ToString());
        var rateResult = rateDigital.ShowDialog();
        // The keyboard result is a nullable bool, and only an explicit true goes on to the
        // controller.
        if (rateResult.Value == true)
        {
            // Sends the current enabled flag as 1 or 0 with the typed rate parsed as a double and
            // the unit ids it already has, so only the rate value changes.
            var result = ControllerAPI.SetSlewRate((byte)(ControlSetupInfo.SlewRate.Enabled ? 1 : 0), double.Parse(rateDigital.ReturnValue), ControlSetupInfo.SlewRate.UnitId, ControlSetupInfo.SlewRate.RateUnitId);
            if (!result)
            {
                var warningDialog = new InformationDialog(languageResource["Tip"],
                    CombineMultiLanguage(new List<string> { languageResource["Setting"], languageResource["Failed"] }));
                warningDialog.ShowDialog();
            }
            else
            {
                ControlSetupInfo = CommonData.GetControlSetupInfo();
            }
        }
    }

    /// <summary>
    /// Ignored unless EnableSetStability is set. The stability window sends its own changes, and on
    /// a true result only the summary text here is rebuilt, from that window's view model.
    /// </summary>
    private void EditStabilityJudgment()
    {
        if (!ControlSetupInfo.EnableSetStability) return;

        var stabilityJudgment = new Views.StabilityJudgmentWindow();
        if (stabilityJudgment.ShowDialog().Value)
        {
            var stability = (stabilityJudgment.DataContext as StabilityJudgmentViewModel).ControlSetupInfo.Stability;
            StabilityJudgment = stability.StabilityText + ", " + stability.StabilityTimeText;
        }
    }

    /// <summary>
    /// SetpointLimitViewModel saves the limit to the controller itself, so on a true result this
    /// page copies only the display text from that view model.
    /// </summary>
    private void EditSetpointLimit()
    {
        var setpointLimit = new Views.SetpointLimitWindow();
        if (setpointLimit.ShowDialog().Value)
        {
            ControlSetupInfo.TargetLimit.TargetLimitText = (setpointLimit.DataContext as SetpointLimitViewModel).ControlSetupInfo.TargetLimit.TargetLimitText;
        }
    }

    private void ChangeIsZeroClearing()
    {
        // Sends the opposite of the current auto-zero flag, and flips the local flag only after
        // success so it matches what the controller accepted.
        var result = ControllerAPI.SetAutoZero(!ControlSetupInfo.IsAutoZero);
        if (!result)
        {
            var languageResource = LanguageHelper.LanguageResource;
            var warningDialog = new InformationDialog(languageResource["Tip"],
                CombineMultiLanguage(new List<string> { languageResource["Setting"], languageResource["Failed"] }));
            warningDialog.ShowDialog();
        }
        else
        {
            ControlSetupInfo.IsAutoZero = !ControlSetupInfo.IsAutoZero;
        }
    }

    /// <summary>
    /// The flag is flipped before the call because SetSlewRate takes the 1 or 0 byte from it. On
    /// failure it is flipped back so the switch shows the previous state.
    /// </summary>
    private void RateLimitSwitch()
    {
        ControlSetupInfo.SlewRate.Enabled = !ControlSetupInfo.SlewRate.Enabled;
        var languageResource = LanguageHelper.LanguageResource;
        var result = ControllerAPI.SetSlewRate((byte)(ControlSetupInfo.SlewRate.Enabled ? 1 : 0), ControlSetupInfo.SlewRate.SlewRatePerSeconds, ControlSetupInfo.SlewRate.UnitId, ControlSetupInfo.SlewRate.RateUnitId);
        if (!result)
        {
            ControlSetupInfo.SlewRate.Enabled = !ControlSetupInfo.SlewRate.Enabled;
            var warningDialog = new InformationDialog(languageResource["Tip"],
                CombineMultiLanguage(new List<string> { languageResource["Setting"], languageResource["Failed"] }));
            warningDialog.ShowDialog();
        }
        else
        {
            ControlSetupInfo = CommonData.GetControlSetupInfo();
            // The reload is followed by a rebuild of the rate text, which depends on the reloaded
            // Enabled flag.
            RefreshSlewRateText();
        }
    }

    /// <summary>
    /// When enabled, a rate of 5 with UnitText "kPa/s" gives "5 kPa/s". When disabled, the text is
    /// the ControlRate_Max resource, whatever the stored rate is.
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
    /// The keyboard is bounded by VentPressureLower and VentPressureUpper. The typed value is sent
    /// with the existing unit id and PType, and the snapshot is reloaded on success.
    /// </summary>
    private void EditVentPressure()
    {
        var languageResource = LanguageHelper.LanguageResource;
        var pressureUnit = " " + ControlSetupInfo.VentPressure.UnitText;
        var ventPressureDigital = new DigitalKeyboard(languageResource["VentPressure"]
            , new ValueRangeType(ControlSetupInfo.VentPressure.VentPressureLower, ControlSetupInfo.VentPressure.VentPressureUpper, pressureUnit)
            , ControlSetupInfo.VentPressure.VentPressureValue.ToString());
        var rateResult = ventPressureDigital.ShowDialog();
        if (rateResult.Value == true)
        {
            var result = ControllerAPI.SetVentPressure(double.Parse(ventPressureDigital.ReturnValue), ControlSetupInfo.VentPressure.UnitId, ControlSetupInfo.VentPressure.PType);
            if (!result)
            {
                var warningDialog = new InformationDialog(languageResource["Tip"],
                    CombineMultiLanguage(new List<string> { languageResource["Setting"], languageResource["Failed"] }));
                warningDialog.ShowDialog();
            }
            else
            {
                ControlSetupInfo = CommonData.GetControlSetupInfo();
            }
        }
    }

    /// <summary>
    /// Follows the same flip-send-revert order as RateLimitSwitch, applied to the vent rate through
    /// SetVentSlewRate.
    /// </summary>
    private void VentRateLimitSwitch()
    {
        ControlSetupInfo.VentRate.Enabled = !ControlSetupInfo.VentRate.Enabled;
        var languageResource = LanguageHelper.LanguageResource;
        var result = ControllerAPI.SetVentSlewRate((byte)(ControlSetupInfo.VentRate.Enabled ? 1 : 0), ControlSetupInfo.VentRate.SlewRatePerSeconds, ControlSetupInfo.VentRate.UnitId, ControlSetupInfo.VentRate.RateUnitId);
        if (!result)
        {
            ControlSetupInfo.VentRate.Enabled = !ControlSetupInfo.VentRate.Enabled;
            var warningDialog = new InformationDialog(languageResource["Tip"],
                CombineMultiLanguage(new List<string> { languageResource["Setting"], languageResource["Failed"] }));
            warningDialog.ShowDialog();
        }
        else
        {
            ControlSetupInfo = CommonData.GetControlSetupInfo();
            RefreshVentRateText();
        }
    }

    /// <summary>
    /// Mirrors RefreshSlewRateText for the vent rate, falling back to the ControlRate_Max text when
    /// the limit is off.
    /// </summary>
    private void RefreshVentRateText()
    {
        if (ControlSetupInfo.VentRate.Enabled)
        {
            ControlSetupInfo.VentRate.SlewRatePerSecondsText = ControlSetupInfo.VentRate.SlewRatePerSeconds.ToString() + " " + ControlSetupInfo.VentRate.UnitText;
        }
        else
        {
            ControlSetupInfo.VentRate.SlewRatePerSecondsText = LanguageHelper.LanguageResource["ControlRate_Max"];
        }
    }

    /// <summary>
    /// Guarded by VentRate.Enabled instead of a separate permission flag, so the enabled byte sent
    /// below is 1 on this path.
    /// </summary>
    private void EditVentRate()
    {
        if (!ControlSetupInfo.VentRate.Enabled) return;

        var languageResource = LanguageHelper.LanguageResource;
        var rateUnit = " " + ControlSetupInfo.VentRate.UnitText;
        var rateDigital = new DigitalKeyboard(languageResource["VentRate"]
            , new ValueRangeType(ControlSetupInfo.VentRate.SlewRateLower, ControlSetupInfo.VentRate.SlewRateUpper, rateUnit)
            , ControlSetupInfo.VentRate.SlewRatePerSeconds.ToString());
        var rateResult = rateDigital.ShowDialog();
        if (rateResult.Value == true)
        {
            var result = ControllerAPI.SetVentSlewRate((byte)(ControlSetupInfo.VentRate.Enabled ? 1 : 0), double.Parse(rateDigital.ReturnValue), ControlSetupInfo.VentRate.UnitId, ControlSetupInfo.VentRate.RateUnitId);
            if (!result)
            {
                var warningDialog = new InformationDialog(languageResource["Tip"],
                    CombineMultiLanguage(new List<string> { languageResource["Setting"], languageResource["Failed"] }));
                warningDialog.ShowDialog();
            }
            else
            {
                ControlSetupInfo = CommonData.GetControlSetupInfo();
            }
        }
    }

    /// <summary>
    /// The head-height window applies its own changes, and this page reloads the snapshot only when
    /// it returns true.
    /// </summary>
    private void EditHeadHeightCorrection()
    {
        var headHeightSetting = new Views.HeadHeightSettingWindow();
        if (headHeightSetting.ShowDialog().Value)
        {
            ControlSetupInfo = CommonData.GetControlSetupInfo();
        }
    }

    private void EditTare()
    {
        var tareSetting = new Views.TareSettingWindow();
        if (tareSetting.ShowDialog().Value)
        {
            ControlSetupInfo = CommonData.GetControlSetupInfo();
        }
    }

    /// <summary>
    /// SetVolumeOption always takes the fixed flag and the volume together, so the current volume
    /// is resent with the negated flag and the local flag flips only on success.
    /// </summary>
    private void EditFixedCavity()
    {
        var languageResource = LanguageHelper.LanguageResource;
        var result = ControllerAPI.SetVolumeOption(!ControlSetupInfo.IsFixedCavity, ControlSetupInfo.VolumeOfCavity);
        if (!result)
        {
            var warningDialog = new InformationDialog(languageResource["Tip"],
                CombineMultiLanguage(new List<string> { languageResource["Setting"], languageResource["Failed"] }));
            warningDialog.ShowDialog();
        }
        else
        {
            ControlSetupInfo.IsFixedCavity = !ControlSetupInfo.IsFixedCavity;
        }
    }

    /// <summary>
    /// The keyboard limits input to 0 through 2000 with the unit " mL". The result is parsed with
    /// int.Parse, sent with the current fixed-cavity flag, and stored locally only after the
    /// controller accepts it.
    /// </summary>
    private void EditVolumeOfCavity()
    {

        var languageResource = LanguageHelper.LanguageResource;
        var unit = " mL";
        var digital = new DigitalKeyboard(languageResource["VolumeOfCavity"]
            , new ValueRangeType(0, 2000, unit)
            , ControlSetupInfo.VolumeOfCavity.ToString(),0);
        var rateResult = digital.ShowDialog();
        if (rateResult.Value == true)
        {
            var result = ControllerAPI.SetVolumeOption(ControlSetupInfo.IsFixedCavity, int.Parse(digital.ReturnValue));
            if (!result)
            {
                var warningDialog = new InformationDialog(languageResource["Tip"],
                    CombineMultiLanguage(new List<string> { languageResource["Setting"], languageResource["Failed"] }));
                warningDialog.ShowDialog();
            }
            else
            {
                ControlSetupInfo.VolumeOfCavity = int.Parse(digital.ReturnValue);
            }
        }
    }

    /// <summary>
    /// The parameter must be the exact name of a ZeroPointControlStrategy member, and the snapshot
    /// is reloaded on success.
    /// </summary>
    private void EditGuageZeroPointMode(string strGuageZeroPointMode)
    {
        var mode = (ZeroPointControlStrategy)Enum.Parse(typeof(ZeroPointControlStrategy), strGuageZeroPointMode);
        var result = ControllerAPI.SetZeroPointControlStrategy(mode);
        if (!result)
        {
            var languageResource = LanguageHelper.LanguageResource;
            var warningDialog = new InformationDialog(languageResource["Tip"],
                CombineMultiLanguage(new List<string> { languageResource["Setting"], languageResource["Failed"] }));
            warningDialog.ShowDialog();
        }
        else
        {
            ControlSetupInfo = CommonData.GetControlSetupInfo();
        }
    }

    /// <summary>
    /// Backing fields for the view-state properties declared above; all start hidden or empty until
    /// the constructor sets them.
    /// </summary>
    private bool _IsShowRateLimitSwitch = false;
    private bool _IsShowVentRateLimitSwitch = false;
    private string _ControlModeIconSource = string.Empty;

    private bool _IsShowAdvancedSetting = false; // 是否显示高级设置
    private string _Title = string.Empty;

    /// <summary>
    /// Shows the advanced settings as a sub view of this page, not as a new window, and retitles it
    /// to match.
    /// </summary>
    private void AdvancedSetting()
    {
        IsShowAdvancedSetting = true;
        Title = LanguageHelper.LanguageResource["AdvancedSetting"];
    }

    /// <summary>
    /// While the advanced view is open, back returns to the main settings view and restores its
    /// title. Only a second back leaves the page through the base class.
    /// </summary>
    public override void GoBack()
    {
        if (IsShowAdvancedSetting)
        {
            IsShowAdvancedSetting = false;
            Title = LanguageHelper.LanguageResource["ControlSetting"];
            return;
        }
        base.GoBack();
    }
}
