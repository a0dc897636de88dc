/*
 * Edits the setpoint limit in a child window. The on/off flag and the range are changed only on
 * the ControlSetupInfo loaded at construction, and are sent to the controller in one
 * SetTargetLimit call when the user saves or leaves. GoBack and GoHomepage save and then leave
 * even if the call fails, after showing a Save/Failed tip, while Save closes only after success.
 * The calling page reads TargetLimitText back from this view model once the window returns true.
 */
using CommunityToolkit.Mvvm.Input;
using Configuration;
using Framework;
using MaterialDesignThemesBase;
using IXVOTRA.Common;
using IXVOTRA.Common.Enum;
using IXVOTRA.UI.MasterStyle;
using System.Windows.Input;

namespace IXVOTRA.UI.ViewModels;

public class SetpointLimitViewModel : WindowViewModelBase
{
    #region Member
    private ControlSetupInfo _ControlSetupInfo;
    /// <summary>
    /// Reused on every edit as the starting range that is handed to the range keyboard.
    /// </summary>
    private KeyboardUnitRange _SetpointLimit = new KeyboardUnitRange();
    #endregion

    #region Propertys
    public ICommand ChangeEnabledCommand { get; private set; }

    public ICommand EditSetpointLimitCommand { get; private set; }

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

    public KeyboardUnitRange SetpointLimit
    {
        get
        {
            return _SetpointLimit;
        }
        set
        {
            SetProperty(ref _SetpointLimit, value, nameof(SetpointLimit));
        }
    }
    #endregion

    public SetpointLimitViewModel()
    {
        ChangeEnabledCommand = new RelayCommand(ChangeEnabled);
        EditSetpointLimitCommand = new RelayCommand(EditSetpointLimit);

        ControlSetupInfo = CommonData.GetControlSetupInfo();
    }

    /// <summary>
    /// Changes only local state. With Lrv 0, Urv 100 and UnitText "kPa", enabling gives "(0~100)
    /// kPa", and disabling shows the Closed text.
    /// </summary>
    private void ChangeEnabled()
    {
        ControlSetupInfo.TargetLimit.Enabled = !ControlSetupInfo.TargetLimit.Enabled;
        if (ControlSetupInfo.TargetLimit.Enabled)
        {
            ControlSetupInfo.TargetLimit.TargetLimitText = "(" + ControlSetupInfo.TargetLimit.Lrv.ToString() + "~"
                + ControlSetupInfo.TargetLimit.Urv.ToString() + ") " + ControlSetupInfo.TargetLimit.UnitText;
        }
        else
        {
            var languageResource = LanguageHelper.LanguageResource;
            ControlSetupInfo.TargetLimit.TargetLimitText = languageResource["Closed"];
        }
    }

    /// <summary>
    /// Fills the shared range with the current Lrv, Urv and unit, then opens a range keyboard
    /// bounded by LowerLimit and UpperLimit. A true result stores both ends and rebuilds the text
    /// in the same format as ChangeEnabled.
    /// </summary>
    private void EditSetpointLimit()
    {
        SetpointLimit.Lower = ControlSetupInfo.TargetLimit.Lrv;
        SetpointLimit.Upper = ControlSetupInfo.TargetLimit.Urv;
        SetpointLimit.Symbol = ControlSetupInfo.TargetLimit.UnitText;

        var languageResource = LanguageHelper.LanguageResource;
        var setpointDigital = new DigitalKeyboard(languageResource["SetpointLimit"], SetpointLimit, new ValueRangeType(ControlSetupInfo.TargetLimit.LowerLimit, ControlSetupInfo.TargetLimit.UpperLimit, " " + ControlSetupInfo.TargetLimit.UnitText), -1, false);
        if (setpointDigital.ShowDialog().Value)
        {
            ControlSetupInfo.TargetLimit.Lrv = setpointDigital.RangeUnitKeyBoardReturnValue.Lower;
            ControlSetupInfo.TargetLimit.Urv = setpointDigital.RangeUnitKeyBoardReturnValue.Upper;
            ControlSetupInfo.TargetLimit.TargetLimitText = "(" + ControlSetupInfo.TargetLimit.Lrv.ToString() + "~"
                + ControlSetupInfo.TargetLimit.Urv.ToString() + ") " + ControlSetupInfo.TargetLimit.UnitText;
        }
    }

    #region
    /// <summary>
    /// Saves and then closes with a true result even when the save fails, so the caller still
    /// copies the displayed text.
    /// </summary>
    public override void GoBack()
    {
        SaveData();
        RaiseCloseRequest(true);
    }

    public override void GoHomepage()
    {
        SaveData();
        base.GoHomepage();
    }

    private void SaveData()
    {
        var result = IXVOTRA.NngClient.API.ControllerAPI.SetTargetLimit(
            ControlSetupInfo.TargetLimit.Enabled, ControlSetupInfo.TargetLimit.Lrv, ControlSetupInfo.TargetLimit.Urv, ControlSetupInfo.TargetLimit.UnitId, ControlSetupInfo.TargetLimit.PType);
        if (!result)
        {
            var languageResource = LanguageHelper.LanguageResource;
            var warningDialog = new InformationDialog(languageResource["Tip"],
                CombineMultiLanguage(new List<string> { languageResource["Save"], languageResource["Failed"] }));
            warningDialog.ShowDialog();
        }
    }

    /// <summary>
    /// Unlike GoBack, this closes the window only when the controller accepts the limit, so a
    /// failure keeps the user on the page.
    /// </summary>
    public override void Save()
    {
        var result = IXVOTRA.NngClient.API.ControllerAPI.SetTargetLimit(
            ControlSetupInfo.TargetLimit.Enabled, ControlSetupInfo.TargetLimit.Lrv, ControlSetupInfo.TargetLimit.Urv, ControlSetupInfo.TargetLimit.UnitId, ControlSetupInfo.TargetLimit.PType);
        if (!result)
        {
            var languageResource = LanguageHelper.LanguageResource;
            var warningDialog = new InformationDialog(languageResource["Tip"],
                CombineMultiLanguage(new List<string> { languageResource["Save"], languageResource["Failed"] }));
            warningDialog.ShowDialog();
        }
        else
        {
            RaiseCloseRequest(true);
        }
    }
    #endregion
}
