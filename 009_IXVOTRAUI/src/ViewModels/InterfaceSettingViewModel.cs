/*
 * Backs the settings screen for one extension interface, a CPS, DRV1/DRV2 or DO1–DO3 output,
 * chosen by the type passed to the constructor. The constructor builds eight status check items,
 * then GetInterfaceSettingOption reads the device option through API.SystemAPI and turns its
 * output mode and switch state into a selected mode and active state. Setting
 * SelectExpansionInterfaceMode runs RefreshActiveState, which sets SelectActiveState, and that
 * setter runs RefreshNngOptionValue to copy the choice into the cached option object for this
 * type. Leaving by GoBack or GoHomepage calls SaveSetting, which builds a new option from the
 * current selections and sends it. SwitchStatus.On is shown as ActiveState.Close and Off as
 * ActiveState.Open throughout.
 */
using API = IXVOTRA.NngClient.API;
using CommunityToolkit.Mvvm.Input;
using Configuration;
using Framework;
using MaterialDesignThemesBase;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient;
using IXVOTRA.NngComm.BusinessModel.ExtensionInterface;
using IXVOTRA.UI.MasterStyle;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Xmas12.Core.Switch;

namespace IXVOTRA.UI.ViewModels;

public class InterfaceSettingViewModel : WindowViewModelBase
{
    #region fields
    /// <summary>
    /// Appended after a space as the unit suffix in the vacuum keyboard dialogs; it starts empty,
    /// so the suffix is only the space until something assigns this.
    /// </summary>
    private string _PUnitText = string.Empty;
    /// <summary>
    /// Default limits are -10.00 for the upper and -90.00 for the lower vacuum value; the two edit
    /// commands replace them with keyboard input.
    /// </summary>
    private double _VacuumUpperLimit = -10.00;
    private double _VacuumLowerLimit = -90.00;
    /// <summary>
    /// Set once by the constructor; it picks the branch in every switch below, for loading,
    /// refreshing, write-back and saving alike.
    /// </summary>
    private ExtendInterfaceType _ExtendInterfaceType;
    private int _PUnitId;
    private string _Title;
    /// <summary>
    /// Filled by the constructor with eight entries whose SortIndex equals their position;
    /// SelectItem and the DO load code index this list by position, so the order and the SortIndex
    /// values must stay in step.
    /// </summary>
    private ObservableCollection<ExtendInfo> _AdditionalStatusList = new ObservableCollection<ExtendInfo>();
    private List<ExpansionInterfaceMode> _ExpansionInterfaceModeList;
    private ExpansionInterfaceMode _SelectExpansionInterfaceMode;
    private List<ActiveState> _ActiveStateList;
    private ActiveState _SelectActiveState;
    private List<ReferenceValue> _ReferenceValueList;
    private ReferenceValue _SelectReferenceValue;
    private bool _ActiveStateIsEnabled = true;
    private bool _IsGasBoard = false;
    /// <summary>
    /// Cached options, each starting as a new default object so the refresh chain has something to
    /// read during construction. Only the one matching _ExtendInterfaceType is replaced by the
    /// loaded option, and RefreshNngOptionValue writes the user's active state choices into it.
    /// </summary>
    private NngExtendInterfaceCPSOption _NngExtendInterfaceCPSOption = new NngExtendInterfaceCPSOption();
    private NngExtendInterfaceDRVOption _NngExtendInterfaceDRVOption = new NngExtendInterfaceDRVOption();
    private NngExtendInterfaceDOOption _NngExtendInterfaceDOOption = new NngExtendInterfaceDOOption();

    #endregion

    #region Propertys
    public string Title
    {
        get => _Title;
        set => SetProperty(ref _Title, value, nameof(Title));
    }

    /// <summary>
    /// 工作模式列表集合。
    /// </summary>
    public List<ExpansionInterfaceMode> ExpansionInterfaceModeList
    {
        get => _ExpansionInterfaceModeList;
        set => SetProperty(ref _ExpansionInterfaceModeList, value, nameof(ExpansionInterfaceModeList));
    }

    /// <summary>
    /// 选择扩展工作模式。
    /// </summary>
    public ExpansionInterfaceMode SelectExpansionInterfaceMode
    {
        get => _SelectExpansionInterfaceMode;
        // RefreshActiveState runs after every assignment, not only when SetProperty reports a
        // change, so assigning the same mode again still resets SelectActiveState from the cached
        // option.
        set
        {
            SetProperty(ref _SelectExpansionInterfaceMode, value, nameof(SelectExpansionInterfaceMode));
            RefreshActiveState();
        }
    }
    /// <summary>
    /// 有效状态集合。
    /// </summary>
    public List<ActiveState> ActiveStateList
    {
        get => _ActiveStateList;
        set => SetProperty(ref _ActiveStateList, value, nameof(ActiveStateList));
    }
    /// <summary>
    /// 选择有效状态集合。
    /// </summary>
    public ActiveState SelectActiveState
    {
        get => _SelectActiveState;
        // After storing the value, the setter copies it into the cached option field for the
        // current mode; for example in DO StatusOutput, Close sets StatusModeActiveState to On.
        set
        {
            SetProperty(ref _SelectActiveState, value, nameof(SelectActiveState));
            RefreshNngOptionValue();
        }
            
    }
    /// <summary>
    /// 参考值集合。
    /// </summary>
    public List<ReferenceValue> ReferenceValueList
    {
        get => _ReferenceValueList;
        set => SetProperty(ref _ReferenceValueList, value, nameof(ReferenceValueList));
    }
    /// <summary>
    /// 参考值类型。
    /// </summary>
    public ReferenceValue SelectReferenceValue
    {
        get => _SelectReferenceValue;
        set => SetProperty(ref _SelectReferenceValue, value, nameof(SelectReferenceValue));
    }
    /// <summary>
    /// 压力单位文本。
    /// </summary>
    public string PUnitText
    {
        get => _PUnitText;
        set => SetProperty(ref _PUnitText, value, nameof(PUnitText));
    }
    /// <summary>
    /// 最高真空值。
    /// </summary>
    public double VacuumUpperLimit
    {
        get => _VacuumUpperLimit;
        set => SetProperty(ref _VacuumUpperLimit, value, nameof(VacuumUpperLimit));
    }
    /// <summary>
    /// 最低真空值。
    /// </summary>
    public double VacuumLowerLimit
    {
        get => _VacuumLowerLimit;
        set => SetProperty(ref _VacuumLowerLimit, value, nameof(VacuumLowerLimit));
    }

    public ObservableCollection<ExtendInfo> AdditionalStatusList
    {
        get => _AdditionalStatusList;
        set => SetProperty(ref _AdditionalStatusList, value, nameof(AdditionalStatusList));

    }
    /// <summary>
    /// False locks the active state choice. The loader and RefreshActiveState set it true only for
    /// a DO interface in StatusOutput mode and false for every other mode they handle.
    /// </summary>
    public bool ActiveStateIsEnabled
    {
        get => _ActiveStateIsEnabled;
        set => SetProperty(ref _ActiveStateIsEnabled, value, nameof(ActiveStateIsEnabled));
    }
    /// <summary>
    /// Set only for DO interfaces, from StatusModeExistVaccumAndSupply of the loaded option.
    /// </summary>
    public bool IsGasBoard
    {
        get => _IsGasBoard;
        set => SetProperty(ref _IsGasBoard, value, nameof(IsGasBoard));
    }

    /// <summary>
    /// SelectItemCommand receives the clicked ExtendInfo as its parameter; the two edit commands
    /// take none.
    /// </summary>
    public ICommand SelectItemCommand { get; private set; }
    public ICommand EditVacuumUpperLimitCommand { get; private set; }
    public ICommand EditVacuumLowerLimitCommand { get; private set; }
    #endregion


    #region constructors
    /// <summary>
    /// Order matters here: the eight status items must exist before GetInterfaceSettingOption runs,
    /// because its DO branch writes IsChecked into AdditionalStatusList by index.
    /// </summary>
    public InterfaceSettingViewModel(ExtendInterfaceType type) : base()
    {
        SelectItemCommand = new RelayCommand<ExtendInfo>(SelectItem);
        EditVacuumUpperLimitCommand = new RelayCommand(EditVacuumUpperLimit);
        EditVacuumLowerLimitCommand = new RelayCommand(EditVacuumLowerLimit);
        _ExtendInterfaceType = type;
        // The title is the enum name of the interface, e.g. DRV2 gives "DRV2".
        Title = type == ExtendInterfaceType.CPS ? "CPS" : type.ToString();
        // Tag holds the enum member name, which SaveSetting parses back with Enum.Parse, so each
        // Tag must stay an exact ExtendInterfaceSystemStatus name.
        AdditionalStatusList.Add(new ExtendInfo() { SortIndex = 0, IsChecked = false, Tag = ExtendInterfaceSystemStatus.Control.ToString() });
        AdditionalStatusList.Add(new ExtendInfo() { SortIndex = 1, IsChecked = false, Tag = ExtendInterfaceSystemStatus.Measure.ToString() });
        AdditionalStatusList.Add(new ExtendInfo() { SortIndex = 2, IsChecked = false, Tag = ExtendInterfaceSystemStatus.Vent.ToString() });
        AdditionalStatusList.Add(new ExtendInfo() { SortIndex = 3, IsChecked = false, Tag = ExtendInterfaceSystemStatus.Stabled.ToString() });
        AdditionalStatusList.Add(new ExtendInfo() { SortIndex = 4, IsChecked = false, Tag = ExtendInterfaceSystemStatus.UnStabled.ToString() });
        AdditionalStatusList.Add(new ExtendInfo() { SortIndex = 5, IsChecked = false, Tag = ExtendInterfaceSystemStatus.OverRange.ToString() });
        AdditionalStatusList.Add(new ExtendInfo() { SortIndex = 6, IsChecked = false, Tag = ExtendInterfaceSystemStatus.PositiveSupplyPressureOverrange.ToString() });
        AdditionalStatusList.Add(new ExtendInfo() { SortIndex = 7, IsChecked = false, Tag = ExtendInterfaceSystemStatus.VaccumSupplyPressureOverrange.ToString() });
        GetInterfaceSettingOption(type);
    }

    #endregion

    #region Methods
    /// <summary>
    /// 初始化界面。
    /// </summary>
    private void GetInterfaceSettingOption(ExtendInterfaceType type)
    {
        // The reference value list is the same for every interface type.
        ReferenceValueList = ReferenceValue.GetTypeList();
        switch (type)
        {
            case ExtendInterfaceType.CPS:
                // CPS and DRV interfaces offer the charge-type active state list; DO interfaces
                // use GetTypeList instead.
                ActiveStateList = ActiveState.GetChargeTypeList();
                ExpansionInterfaceModeList = ExpansionInterfaceMode.GetCPSTypeList();
                NngExtendInterfaceCPSOption nngExtendInterfaceCPSOption = API.SystemAPI.GetExtendInterfaceCPSOption();
                // An output mode other than Manual or CPSOutput leaves both selections as they
                // were before this call.
                if (nngExtendInterfaceCPSOption.OutputMode == ExtendInterfaceOutputMode.Manual)
                {
                    // The mode setter first runs RefreshActiveState while
                    // _NngExtendInterfaceCPSOption is still the default object; the next line then
                    // overwrites SelectActiveState with the loaded ManualActiveState, so On
                    // becomes Close and Off becomes Open.
                    SelectExpansionInterfaceMode = ExpansionInterfaceMode.ManualOutput;
                    SelectActiveState = nngExtendInterfaceCPSOption.ManualActiveState == SwitchStatus.On ? ActiveState.Close : ActiveState.Open;
                    ActiveStateIsEnabled = false;
                }
                else if (nngExtendInterfaceCPSOption.OutputMode == ExtendInterfaceOutputMode.CPSOutput)
                {
                    SelectExpansionInterfaceMode = ExpansionInterfaceMode.CPSControlOutput;
                    // In CPS control output the active state is always shown as Close, whatever
                    // the device reports.
                    SelectActiveState = ActiveState.Close;
                    ActiveStateIsEnabled = false;
                }
                // Stored only after the selections above, so the write-backs triggered by those
                // assignments land on the default object that this line replaces.
                _NngExtendInterfaceCPSOption = nngExtendInterfaceCPSOption;
                break;

            case ExtendInterfaceType.DRV1:
            case ExtendInterfaceType.DRV2:
                ActiveStateList = ActiveState.GetChargeTypeList();
                // Read per interface, since DRV1 and DRV2 each have their own option.
                NngExtendInterfaceDRVOption nngExtendInterfaceDRVOption = API.SystemAPI.GetExtendInterfaceDRVOption(type);
                // When ExistVacuumPumpAndPositiveSupply is true the mode list comes from
                // GetGasDRVTypeList, otherwise from GetDRVTypeList.
                ExpansionInterfaceModeList = nngExtendInterfaceDRVOption.ExistVacuumPumpAndPositiveSupply ? ExpansionInterfaceMode.GetGasDRVTypeList() : ExpansionInterfaceMode.GetDRVTypeList();
                // Each of the four known output modes maps to one ExpansionInterfaceMode and to
                // that mode's own switch state field, and each locks the active state choice.
                if (nngExtendInterfaceDRVOption.OutputMode == ExtendInterfaceOutputMode.Manual)
                {
                    ActiveStateIsEnabled = false;
                    SelectExpansionInterfaceMode = ExpansionInterfaceMode.ManualOutput;
                    SelectActiveState = nngExtendInterfaceDRVOption.ManualActiveState == SwitchStatus.On ? ActiveState.Close : ActiveState.Open;
                }
                else if (nngExtendInterfaceDRVOption.OutputMode == ExtendInterfaceOutputMode.VacuumPump)
                {
                    ActiveStateIsEnabled = false;
                    SelectExpansionInterfaceMode = ExpansionInterfaceMode.VacuumPumpControlOutput;
                    SelectActiveState = nngExtendInterfaceDRVOption.VacuumPumpActiveState == SwitchStatus.On ? ActiveState.Close : ActiveState.Open;
                }
                else if (nngExtendInterfaceDRVOption.OutputMode == ExtendInterfaceOutputMode.RemoteControl)
                {
                    ActiveStateIsEnabled = false;
                    SelectExpansionInterfaceMode = ExpansionInterfaceMode.RemoteControl;
                    SelectActiveState = nngExtendInterfaceDRVOption.RemoteControlActiveState == SwitchStatus.On ? ActiveState.Close : ActiveState.Open;
                }
                else if (nngExtendInterfaceDRVOption.OutputMode == ExtendInterfaceOutputMode.PositiveSupply)
                {
                    ActiveStateIsEnabled = false;
                    SelectExpansionInterfaceMode = ExpansionInterfaceMode.SupplySwitch;
                    SelectActiveState = nngExtendInterfaceDRVOption.PositiveSupplyActiveState == SwitchStatus.On ? ActiveState.Close : ActiveState.Open;
                }
                // Replaces the default cached option only after the selections, as in the CPS
                // branch.
                _NngExtendInterfaceDRVOption = nngExtendInterfaceDRVOption;
                break;

            case ExtendInterfaceType.DO1:
            case ExtendInterfaceType.DO2:
            case ExtendInterfaceType.DO3:
                ActiveStateList = ActiveState.GetTypeList();
                ExpansionInterfaceModeList = ExpansionInterfaceMode.GetDOTypeList();
                NngExtendInterfaceDOOption nngExtendInterfaceDOOption = API.SystemAPI.GetExtendInterfaceDOOption(type);
                // Set before the mode is chosen, from the loaded DO option.
                IsGasBoard = nngExtendInterfaceDOOption.StatusModeExistVaccumAndSupply;
                if (nngExtendInterfaceDOOption.OutputMode == ExtendInterfaceOutputMode.Manual)
                {
                    SelectExpansionInterfaceMode = ExpansionInterfaceMode.ManualOutput;
                    SelectActiveState = nngExtendInterfaceDOOption.ManualActiveState == SwitchStatus.On ? ActiveState.Close : ActiveState.Open;
                    ActiveStateIsEnabled = false;
                }
                else if (nngExtendInterfaceDOOption.OutputMode == ExtendInterfaceOutputMode.Status)
                {
                    SelectExpansionInterfaceMode = ExpansionInterfaceMode.StatusOutput;
                    SelectActiveState = nngExtendInterfaceDOOption.StatusModeActiveState == SwitchStatus.On ? ActiveState.Close : ActiveState.Open;
                    // Status output is the only mode in which the user may change the active
                    // state.
                    ActiveStateIsEnabled = true;
                }
                // Each status in the loaded list sets the check box at its fixed index; statuses
                // missing from the list keep the false from the constructor, and a status listed
                // twice keeps the last Selected value.
                foreach (NngStatusModeSystemStatus item in nngExtendInterfaceDOOption.StatusModeSystemStatusList)
                {
                    switch (item.Status)
                    {
                        case ExtendInterfaceSystemStatus.Measure:
                            AdditionalStatusList[1].IsChecked = item.Selected;
                            break;
                        case ExtendInterfaceSystemStatus.Control:
                            AdditionalStatusList[0].IsChecked = item.Selected;
                            break;
                        case ExtendInterfaceSystemStatus.Vent:
                            AdditionalStatusList[2].IsChecked = item.Selected;
                            break;
                        case ExtendInterfaceSystemStatus.Stabled:
                            AdditionalStatusList[3].IsChecked = item.Selected;
                            break;
                        case ExtendInterfaceSystemStatus.UnStabled:
                            AdditionalStatusList[4].IsChecked = item.Selected;
                            break;
                        case ExtendInterfaceSystemStatus.OverRange:
                            AdditionalStatusList[5].IsChecked = item.Selected;
                            break;
                        case ExtendInterfaceSystemStatus.PositiveSupplyPressureOverrange:
                            AdditionalStatusList[6].IsChecked = item.Selected;
                            break;
                        case ExtendInterfaceSystemStatus.VaccumSupplyPressureOverrange:
                            AdditionalStatusList[7].IsChecked = item.Selected;
                            break;
                    }
                }
                _NngExtendInterfaceDOOption = nngExtendInterfaceDOOption;
                break;
        }
    }
    /// <summary>
    /// Toggles the entry found at extendInfo.SortIndex, not the passed object itself; e.g. the Vent
    /// item, SortIndex 2, flips AdditionalStatusList[2]. A SortIndex outside 0 to 7 makes the
    /// indexer throw ArgumentOutOfRangeException.
    /// </summary>
    private void SelectItem(ExtendInfo extendInfo)
    {
        AdditionalStatusList[extendInfo.SortIndex].IsChecked = !AdditionalStatusList[extendInfo.SortIndex].IsChecked;
    }

    /// <summary>
    /// 编辑最高真空值。
    /// </summary>
    private void EditVacuumUpperLimit()
    {
        // Opens the numeric keyboard with the current upper limit as its text, limited to -1000 to
        // 1000, with PUnitText as the unit suffix.
        LanguageResource info = LanguageHelper.LanguageResource;
        DigitalKeyboard digitalKeyboard = new DigitalKeyboard(info["VacuumUpperLimit"],
            new ValueRangeType(-1000, 1000, " " + PUnitText, true, true),
            VacuumUpperLimit.ToString());
        if ((bool)digitalKeyboard.ShowDialog())
        {
            // The entered text is parsed with double.Parse and stored at once. If it then equals
            // the lower limit, e.g. both -50, a warning is shown but the value is kept; only
            // equality triggers the warning.
            VacuumUpperLimit = double.Parse(digitalKeyboard.ReturnValue);
            if (VacuumUpperLimit == VacuumLowerLimit)
            {
                WarningInfoDialog warningInfoDialog = new WarningInfoDialog(info["Tip"],
                    info["EditVacuumLimitTip"], true);
                warningInfoDialog.ShowDialog();
            }
        }
    }

    /// <summary>
    /// 编辑最低真空值。
    /// </summary>
    private void EditVacuumLowerLimit()
    {
        // Works like EditVacuumUpperLimit, with the same range and the same equality warning, but
        // edits and stores the lower limit.
        LanguageResource info = LanguageHelper.LanguageResource;
        DigitalKeyboard digitalKeyboard = new DigitalKeyboard(info["VacuumLowerLimit"],
            new ValueRangeType(-1000, 1000, " " + PUnitText, true, true),
            VacuumLowerLimit.ToString());
        if ((bool)digitalKeyboard.ShowDialog())
        {
            VacuumLowerLimit = double.Parse(digitalKeyboard.ReturnValue);
            if (VacuumUpperLimit == VacuumLowerLimit)
            {
                WarningInfoDialog warningInfoDialog = new WarningInfoDialog(info["Tip"],
                    info["EditVacuumLimitTip"], true);
                warningInfoDialog.ShowDialog();
            }
        }
    }

    /// <summary>
    /// 保存设置。
    /// </summary>
    private bool SaveSetting()
    {
        // Stays false if _ExtendInterfaceType matches none of the cases, which GoBack and
        // GoHomepage then report as a failed save.
        bool ret = false;
        switch (_ExtendInterfaceType)
        {
            case ExtendInterfaceType.CPS:
                // A new option is built instead of sending the cached one, so only the fields set
                // below carry the user's choices; in CPSControlOutput only Type and OutputMode are
                // set.
                NngExtendInterfaceCPSOption nngExtendInterfaceCPSOption = new NngExtendInterfaceCPSOption();
                nngExtendInterfaceCPSOption.Type = _ExtendInterfaceType;
                if (SelectExpansionInterfaceMode == ExpansionInterfaceMode.ManualOutput)
                {
                    nngExtendInterfaceCPSOption.OutputMode = ExtendInterfaceOutputMode.Manual;
                    // Close is sent as SwitchStatus.On and Open as Off, the reverse of the mapping
                    // used when loading, so an unchanged selection is sent back as it was read.
                    nngExtendInterfaceCPSOption.ManualActiveState = SelectActiveState == ActiveState.Close ? SwitchStatus.On : SwitchStatus.Off;
                }
                else if (SelectExpansionInterfaceMode == ExpansionInterfaceMode.CPSControlOutput)
                    nngExtendInterfaceCPSOption.OutputMode = ExtendInterfaceOutputMode.CPSOutput;
                ret = API.SystemAPI.SetExtendInterfaceCPSOption(nngExtendInterfaceCPSOption);
                break;
            case ExtendInterfaceType.DRV1:
            case ExtendInterfaceType.DRV2:
                NngExtendInterfaceDRVOption nngExtendInterfaceDRVOption = new NngExtendInterfaceDRVOption();
                nngExtendInterfaceDRVOption.Type = _ExtendInterfaceType;
                // Each of the four modes sets OutputMode and only that mode's state field; any
                // other mode leaves OutputMode at the new object's default.
                if (SelectExpansionInterfaceMode == ExpansionInterfaceMode.ManualOutput)
                {
                    nngExtendInterfaceDRVOption.OutputMode = ExtendInterfaceOutputMode.Manual;
                    nngExtendInterfaceDRVOption.ManualActiveState = SelectActiveState == ActiveState.Close ? SwitchStatus.On : SwitchStatus.Off;
                }
                else if (SelectExpansionInterfaceMode == ExpansionInterfaceMode.VacuumPumpControlOutput)
                {
                    nngExtendInterfaceDRVOption.OutputMode = ExtendInterfaceOutputMode.VacuumPump;
                    nngExtendInterfaceDRVOption.VacuumPumpActiveState = SelectActiveState == ActiveState.Close ? SwitchStatus.On : SwitchStatus.Off;
                }
                else if (SelectExpansionInterfaceMode == ExpansionInterfaceMode.RemoteControl)
                {
                    nngExtendInterfaceDRVOption.OutputMode = ExtendInterfaceOutputMode.RemoteControl;
                    nngExtendInterfaceDRVOption.RemoteControlActiveState = SelectActiveState == ActiveState.Close ? SwitchStatus.On : SwitchStatus.Off;
                }
                else if (SelectExpansionInterfaceMode == ExpansionInterfaceMode.SupplySwitch)
                {
                    nngExtendInterfaceDRVOption.OutputMode = ExtendInterfaceOutputMode.PositiveSupply;
                    nngExtendInterfaceDRVOption.PositiveSupplyActiveState = SelectActiveState == ActiveState.Close ? SwitchStatus.On : SwitchStatus.Off;
                }
                ret = API.SystemAPI.SetExtendInterfaceDRVOption(nngExtendInterfaceDRVOption);
                break;

            case ExtendInterfaceType.DO1:
            case ExtendInterfaceType.DO2:
            case ExtendInterfaceType.DO3:
                NngExtendInterfaceDOOption nngExtendInterfaceDOOption = new NngExtendInterfaceDOOption();
                nngExtendInterfaceDOOption.Type = _ExtendInterfaceType;
                // The status list is filled only in StatusOutput mode; in ManualOutput only the
                // manual state goes with the option.
                if (SelectExpansionInterfaceMode == ExpansionInterfaceMode.ManualOutput)
                {
                    nngExtendInterfaceDOOption.OutputMode = ExtendInterfaceOutputMode.Manual;
                    nngExtendInterfaceDOOption.ManualActiveState = SelectActiveState == ActiveState.Close ? SwitchStatus.On : SwitchStatus.Off;
                }
                else if (SelectExpansionInterfaceMode == ExpansionInterfaceMode.StatusOutput)
                {
                    nngExtendInterfaceDOOption.OutputMode = ExtendInterfaceOutputMode.Status;
                    nngExtendInterfaceDOOption.StatusModeActiveState = SelectActiveState == ActiveState.Close ? SwitchStatus.On : SwitchStatus.Off;
                    // The list is rebuilt from all eight AdditionalStatusList entries in SortIndex
                    // order, so unchecked statuses are sent with Selected false instead of being
                    // left out.
                    nngExtendInterfaceDOOption.StatusModeSystemStatusList.Clear();
                    foreach (ExtendInfo item in AdditionalStatusList)
                    {
                        NngStatusModeSystemStatus nngStatusModeSystemStatus = new NngStatusModeSystemStatus();
                        nngStatusModeSystemStatus.Selected = item.IsChecked;
                        // Enum.Parse turns the Tag back into the status and throws
                        // ArgumentException if Tag is not a member name.
                        nngStatusModeSystemStatus.Status = (ExtendInterfaceSystemStatus)Enum.Parse(typeof(ExtendInterfaceSystemStatus), item.Tag);
                        nngExtendInterfaceDOOption.StatusModeSystemStatusList.Add(nngStatusModeSystemStatus);
                    }
                }
                ret = API.SystemAPI.SetExtendInterfaceDOOption(nngExtendInterfaceDOOption);
                break;
        }
        return ret;
    }

    /// <summary>
    /// Saves, shows a failure dialog if the API call returns false, and raises the close request in
    /// either case, so a failed save does not keep the user on this screen.
    /// </summary>
    public override void GoBack()
    {
        if(!SaveSetting())
        {
            LanguageResource info = LanguageHelper.LanguageResource;
            // The message joins the localized Save and Failed texts through CombineMultiLanguage.
            InformationDialog information = new InformationDialog(info["Save"], CombineMultiLanguage(new List<string>() { info["Save"], info["Failed"] }), false);
            information.ShowDialog();
        }
        RaiseCloseRequest(true);
    }
    /// <summary>
    /// Same save and failure message as GoBack, then hands navigation to the base class instead of
    /// raising a close request.
    /// </summary>
    public override void GoHomepage()
    {
        if (!SaveSetting())
        {
            LanguageResource info = LanguageHelper.LanguageResource;
            InformationDialog information = new InformationDialog(info["Save"], CombineMultiLanguage(new List<string>() { info["Save"], info["Failed"] }), false);
            information.ShowDialog();
        }
        base.GoHomepage();
    }

    /// <summary>
    /// 刷新有效状态。
    /// </summary>
    private void RefreshActiveState()
    {
        // Reads the cached option, not the device, so returning to a mode shows the last state
        // chosen for it in this session; a mode with no branch leaves SelectActiveState and
        // ActiveStateIsEnabled unchanged.
        switch (_ExtendInterfaceType)
        {
            case ExtendInterfaceType.CPS:
                // Reads the backing field _SelectExpansionInterfaceMode, which the mode setter has
                // already updated before calling this method.
                if (_SelectExpansionInterfaceMode == ExpansionInterfaceMode.CPSControlOutput)
                {
                    ActiveStateIsEnabled = false;
                    // Assigning SelectActiveState runs RefreshNngOptionValue, so CPS control
                    // output also sets the cached CPSActiveState to On.
                    SelectActiveState = ActiveState.Close;
                }
                else if (_SelectExpansionInterfaceMode == ExpansionInterfaceMode.ManualOutput)
                {
                    ActiveStateIsEnabled = false;
                    SelectActiveState = _NngExtendInterfaceCPSOption.ManualActiveState == SwitchStatus.On ? ActiveState.Close : ActiveState.Open;
                }
                break;
            case ExtendInterfaceType.DRV1:
            case ExtendInterfaceType.DRV2:
                if (_SelectExpansionInterfaceMode == ExpansionInterfaceMode.RemoteControl)
                {
                    ActiveStateIsEnabled = false;
                    // Example: in ManualOutput the user picks Open, so RefreshNngOptionValue sets
                    // the cached ManualActiveState to Off; after switching to RemoteControl and
                    // back, the ManualOutput branch reads Off and selects Open again.
                    SelectActiveState = _NngExtendInterfaceDRVOption.RemoteControlActiveState == SwitchStatus.On ? ActiveState.Close : ActiveState.Open;
                }
                else if (_SelectExpansionInterfaceMode == ExpansionInterfaceMode.ManualOutput)
                {
                    ActiveStateIsEnabled = false;
                    SelectActiveState = _NngExtendInterfaceDRVOption.ManualActiveState == SwitchStatus.On ? ActiveState.Close : ActiveState.Open;
                }
                else if (_SelectExpansionInterfaceMode == ExpansionInterfaceMode.VacuumPumpControlOutput)
                {
                    ActiveStateIsEnabled = false;
                    SelectActiveState = _NngExtendInterfaceDRVOption.VacuumPumpActiveState == SwitchStatus.On ? ActiveState.Close : ActiveState.Open;
                }
                else if(_SelectExpansionInterfaceMode == ExpansionInterfaceMode.SupplySwitch)
                {
                    ActiveStateIsEnabled = false;
                    SelectActiveState = _NngExtendInterfaceDRVOption.PositiveSupplyActiveState == SwitchStatus.On ? ActiveState.Close : ActiveState.Open;
                }
                break;
            case ExtendInterfaceType.DO1:
            case ExtendInterfaceType.DO2:
            case ExtendInterfaceType.DO3:
                if (_SelectExpansionInterfaceMode == ExpansionInterfaceMode.StatusOutput)
                {
                    // DO StatusOutput is the one case that unlocks the active state choice.
                    ActiveStateIsEnabled = true;
                    SelectActiveState = _NngExtendInterfaceDOOption.StatusModeActiveState == SwitchStatus.On ? ActiveState.Close : ActiveState.Open;
                }
                else if (_SelectExpansionInterfaceMode == ExpansionInterfaceMode.ManualOutput)
                {
                    ActiveStateIsEnabled = false;
                    SelectActiveState = _NngExtendInterfaceDOOption.ManualActiveState == SwitchStatus.On ? ActiveState.Close : ActiveState.Open;
                }
                break;
        }
    }

    /// <summary>
    /// 刷新NngOption值。
    /// </summary>
    private void RefreshNngOptionValue()
    {
        // Stores the current SelectActiveState in the cached option field of the current mode,
        // Close as On and Open as Off. It changes only the cached object; SaveSetting builds its
        // own option from the selections, so nothing reaches the device until a save.
        switch (_ExtendInterfaceType)
        {
            case ExtendInterfaceType.CPS:
                if (_SelectExpansionInterfaceMode == ExpansionInterfaceMode.CPSControlOutput)
                {
                    _NngExtendInterfaceCPSOption.CPSActiveState = SelectActiveState == ActiveState.Close ? SwitchStatus.On : SwitchStatus.Off;
                }
                else if (_SelectExpansionInterfaceMode == ExpansionInterfaceMode.ManualOutput)
                {
                    _NngExtendInterfaceCPSOption.ManualActiveState = SelectActiveState == ActiveState.Close ? SwitchStatus.On : SwitchStatus.Off;
                }
                break;
            case ExtendInterfaceType.DRV1:
            case ExtendInterfaceType.DRV2:
                // Each DRV mode writes only its own state field, so the states chosen for the
                // other three modes are kept for when the user switches back to them.
                if (_SelectExpansionInterfaceMode == ExpansionInterfaceMode.RemoteControl)
                {
                    _NngExtendInterfaceDRVOption.RemoteControlActiveState = SelectActiveState == ActiveState.Close ? SwitchStatus.On : SwitchStatus.Off;
                }
                else if (_SelectExpansionInterfaceMode == ExpansionInterfaceMode.ManualOutput)
                {
                    _NngExtendInterfaceDRVOption.ManualActiveState = SelectActiveState == ActiveState.Close ? SwitchStatus.On : SwitchStatus.Off;
                }
                else if (_SelectExpansionInterfaceMode == ExpansionInterfaceMode.VacuumPumpControlOutput)
                {
                    _NngExtendInterfaceDRVOption.VacuumPumpActiveState = SelectActiveState == ActiveState.Close ? SwitchStatus.On : SwitchStatus.Off;
                }
                else if (_SelectExpansionInterfaceMode == ExpansionInterfaceMode.SupplySwitch)
                {
                    _NngExtendInterfaceDRVOption.PositiveSupplyActiveState = SelectActiveState == ActiveState.Close ? SwitchStatus.On : SwitchStatus.Off;
                }
                break;
            case ExtendInterfaceType.DO1:
            case ExtendInterfaceType.DO2:
            case ExtendInterfaceType.DO3:
                // In DO interfaces only StatusOutput and ManualOutput are handled; the
                // AdditionalStatusList check boxes are not cached here and are read directly by
                // SaveSetting.
                if (_SelectExpansionInterfaceMode == ExpansionInterfaceMode.StatusOutput)
                {
                    _NngExtendInterfaceDOOption.StatusModeActiveState = SelectActiveState == ActiveState.Close ? SwitchStatus.On : SwitchStatus.Off;
                }
                else if (_SelectExpansionInterfaceMode == ExpansionInterfaceMode.ManualOutput)
                {
                    _NngExtendInterfaceDOOption.ManualActiveState = SelectActiveState == ActiveState.Close ? SwitchStatus.On : SwitchStatus.Off;
                }
                break;
        }
    }
    #endregion
}
