/*
 * Mirrors the expansion-interface state from controller live data and lets the user toggle each
 * output by hand. ReceiveLiveData is subscribed in the constructor. It copies the status flags
 * into the bound LiveData object and derives each output's localized status text, text color and
 * enabled flag from them. ClickInterface reads the same cached flags to pick the new state, asks
 * SystemAPI to set the inverse, and shows a failure dialog if that call returns false. The cached
 * flags change only when a live-data event arrives, not from a click, and GoBack removes the
 * handler before navigating away.
 */
using CommunityToolkit.Mvvm.Input;
using Configuration;
using Framework;
using IXVOTRA.Common;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngClient.Model;
using IXVOTRA.UI.MasterStyle;
using System.Windows;

namespace IXVOTRA.UI.ViewModels;

public class InterfaceTestViewModel : WindowViewModelBase
{
    private string _Title = string.Empty;
    public string Title
    {
        get { return _Title; }
        set { SetProperty(ref _Title, value); }
    }

    /// <summary>
    /// Localized VENT status text, rewritten on every live-data event; it stays empty until the
    /// first event arrives.
    /// </summary>
    public string VENTStatusText
    {
        get { return _VENTStatusText; }
        set { SetProperty(ref _VENTStatusText, value); }
    }
    private string _VENTStatusText = string.Empty;

    public string DRV1StatusText
    {
        get { return _DRV1StatusText; }
        set { SetProperty(ref _DRV1StatusText, value); }
    }
    private string _DRV1StatusText = string.Empty;

    public string DRV2StatusText
    {
        get { return _DRV2StatusText; }
        set { SetProperty(ref _DRV2StatusText, value); }
    }
    private string _DRV2StatusText = string.Empty;

    /// <summary>
    /// Digital outputs use the CloseSwitch/OpenSwitch resource keys rather than On/Off for their
    /// status text.
    /// </summary>
    public string DO1StatusText
    {
        get { return _DO1StatusText; }
        set { SetProperty(ref _DO1StatusText, value); }
    }
    private string _DO1StatusText = string.Empty;

    public string DO2StatusText
    {
        get { return _DO2StatusText; }
        set { SetProperty(ref _DO2StatusText, value); }
    }
    private string _DO2StatusText = string.Empty;

    public string DO3StatusText
    {
        get { return _DO3StatusText; }
        set { SetProperty(ref _DO3StatusText, value); }
    }
    private string _DO3StatusText = string.Empty;

    /// <summary>
    /// Local cache of the latest interface flags: ReceiveLiveData fills its
    /// ExpansionInterfaceStatus and ClickInterface reads it to pick the toggle direction; the
    /// handler updates this instance's members and never replaces it.
    /// </summary>
    public LiveData LiveData
    {
        get { return _LiveData; }
        set { SetProperty(ref _LiveData, value); }
    }
    private LiveData _LiveData = new LiveData();

    public string VENTTextColor
    {
        get { return _VENTTextColor; }
        set { SetProperty(ref _VENTTextColor, value); }
    }
    /// <summary>
    /// Starts at the same value ReceiveLiveData assigns to an output that is off, so an off output
    /// looks the same before and after the first event.
    /// </summary>
    private string _VENTTextColor = "#788AAE";

    public string DRV1TextColor
    {
        get { return _DRV1TextColor; }
        set { SetProperty(ref _DRV1TextColor, value); }
    }
    private string _DRV1TextColor = "#788AAE";

    public string DRV2TextColor
    {
        get { return _DRV2TextColor; }
        set { SetProperty(ref _DRV2TextColor, value); }
    }
    private string _DRV2TextColor = "#788AAE";

    public string DO1TextColor
    {
        get { return _DO1TextColor; }
        set { SetProperty(ref _DO1TextColor, value); }
    }
    private string _DO1TextColor = "#788AAE";

    public string DO2TextColor
    {
        get { return _DO2TextColor; }
        set { SetProperty(ref _DO2TextColor, value); }
    }
    private string _DO2TextColor = "#788AAE";

    public string DO3TextColor
    {
        get { return _DO3TextColor; }
        set { SetProperty(ref _DO3TextColor, value); }
    }
    private string _DO3TextColor = "#788AAE";

    /// <summary>
    /// 设置扩展接口VENT是否可用
    /// </summary>
    public bool VENTIsEnable
    {
        get { return _VENTIsEnable; }
        set { SetProperty(ref _VENTIsEnable, value); }
    }
    /// <summary>
    /// All six outputs start enabled; the first live-data event disables any whose mode isn't
    /// Manual.
    /// </summary>
    private bool _VENTIsEnable = true;

    /// <summary>
    /// 设置扩展接口DRV1是否可用
    /// </summary>
    public bool DRV1IsEnable
    {
        get { return _DRV1IsEnable; }
        set { SetProperty(ref _DRV1IsEnable, value); }
    }
    private bool _DRV1IsEnable = true;

    /// <summary>
    /// 设置扩展接口DRV2是否可用
    /// </summary>
    public bool DRV2IsEnable
    {
        get { return _DRV2IsEnable; }
        set { SetProperty(ref _DRV2IsEnable, value); }
    }
    private bool _DRV2IsEnable = true;

    /// <summary>
    /// 设置扩展接口DO1是否可用
    /// </summary>
    public bool DO1IsEnable
    {
        get { return _DO1IsEnable; }
        set { SetProperty(ref _DO1IsEnable, value); }
    }
    private bool _DO1IsEnable = true;

    /// <summary>
    /// 设置扩展接口DO2是否可用
    /// </summary>
    public bool DO2IsEnable
    {
        get { return _DO2IsEnable; }
        set { SetProperty(ref _DO2IsEnable, value); }
    }
    private bool _DO2IsEnable = true;

    /// <summary>
    /// 设置扩展接口DO3是否可用
    /// </summary>
    public bool DO3IsEnable
    {
        get { return _DO3IsEnable; }
        set { SetProperty(ref _DO3IsEnable, value); }
    }
    private bool _DO3IsEnable = true;

    /// <summary>
    /// The command parameter goes straight to Enum.Parse, so it must be an ExtendInterfaceType
    /// member name.
    /// </summary>
    public IRelayCommand<string> ClickInterfaceCommand { get; private set; }

    public InterfaceTestViewModel()
    {
        ClickInterfaceCommand = new RelayCommand<string>(ClickInterface);
        // The handler stays attached until GoBack, and while attached every live-data event keeps
        // updating this instance.
        ControllerAPI.LiveDataReceived += ReceiveLiveData;
    }

    private void ReceiveLiveData(IXVOTRA.NngClient.Model.LiveData liveData)
    {
        // The incoming ExtendInterfaceStatus maps to the local ExpansionInterfaceStatus. DC24V and
        // Switch are copied as well, though nothing in this view model derives text, color or
        // enabled state from them.
        LiveData.ExpansionInterfaceStatus.Vent = liveData.ExtendInterfaceStatus.Vent;
        LiveData.ExpansionInterfaceStatus.DRV1 = liveData.ExtendInterfaceStatus.DRV1;
        LiveData.ExpansionInterfaceStatus.DRV2 = liveData.ExtendInterfaceStatus.DRV2;
        LiveData.ExpansionInterfaceStatus.DO1 = liveData.ExtendInterfaceStatus.DO1;
        LiveData.ExpansionInterfaceStatus.DO2 = liveData.ExtendInterfaceStatus.DO2;
        LiveData.ExpansionInterfaceStatus.DO3 = liveData.ExtendInterfaceStatus.DO3;
        LiveData.ExpansionInterfaceStatus.DC24V = liveData.ExtendInterfaceStatus.DC24V;
        LiveData.ExpansionInterfaceStatus.Switch = liveData.ExtendInterfaceStatus.Switch;

        LanguageResource languageResource = LanguageHelper.LanguageResource;
        VENTStatusText = LiveData.ExpansionInterfaceStatus.Vent ? languageResource["On"] : languageResource["Off"];
        DRV1StatusText = LiveData.ExpansionInterfaceStatus.DRV1 ? languageResource["On"] : languageResource["Off"];
        DRV2StatusText = LiveData.ExpansionInterfaceStatus.DRV2 ? languageResource["On"] : languageResource["Off"];
        DO1StatusText = LiveData.ExpansionInterfaceStatus.DO1 ? languageResource["CloseSwitch"] : languageResource["OpenSwitch"];
        DO2StatusText = LiveData.ExpansionInterfaceStatus.DO2 ? languageResource["CloseSwitch"] : languageResource["OpenSwitch"];
        DO3StatusText = LiveData.ExpansionInterfaceStatus.DO3 ? languageResource["CloseSwitch"] : languageResource["OpenSwitch"];

        // An output that is on gets the highlight color; one that is off gets the same default the
        // color fields start with.
        VENTTextColor = LiveData.ExpansionInterfaceStatus.Vent ? "#008F42" : "#788AAE";
        DRV1TextColor = LiveData.ExpansionInterfaceStatus.DRV1 ? "#008F42" : "#788AAE";
        DRV2TextColor = LiveData.ExpansionInterfaceStatus.DRV2 ? "#008F42" : "#788AAE";
        DO1TextColor = LiveData.ExpansionInterfaceStatus.DO1 ? "#008F42" : "#788AAE";
        DO2TextColor = LiveData.ExpansionInterfaceStatus.DO2 ? "#008F42" : "#788AAE";
        DO3TextColor = LiveData.ExpansionInterfaceStatus.DO3 ? "#008F42" : "#788AAE";

        // A button is enabled only while its output mode is Manual; for example, a VentMode of
        // CPSOutput gives VENTIsEnable = false.
        VENTIsEnable = liveData.ExtendInterfaceStatus.VentMode == ExtendInterfaceOutputMode.Manual ? true : false;
        DRV1IsEnable = liveData.ExtendInterfaceStatus.DRV1Mode == ExtendInterfaceOutputMode.Manual ? true : false;
        DRV2IsEnable = liveData.ExtendInterfaceStatus.DRV2Mode == ExtendInterfaceOutputMode.Manual ? true : false;
        DO1IsEnable = liveData.ExtendInterfaceStatus.DO1Mode == ExtendInterfaceOutputMode.Manual ? true : false;
        DO2IsEnable = liveData.ExtendInterfaceStatus.DO2Mode == ExtendInterfaceOutputMode.Manual ? true : false;
        DO3IsEnable = liveData.ExtendInterfaceStatus.DO3Mode == ExtendInterfaceOutputMode.Manual ? true : false;
    }

    public override void GoBack()
    {
        // Detaching before the base navigation stops the event from reaching this instance once
        // the page is left.
        ControllerAPI.LiveDataReceived -= ReceiveLiveData;
        base.GoBack();
    }

    /// <summary>
    /// 点击接口
    /// </summary>
    /// <param name="strInterfaceType"></param>
    private void ClickInterface(string strInterfaceType)
    {
        // Enum.Parse(Type, string) matches names case-sensitively and throws ArgumentException for
        // an unknown name, so an unrecognized parameter raises an exception rather than being
        // ignored.
        ExtendInterfaceType interfaceType = (ExtendInterfaceType)Enum.Parse(typeof(ExtendInterfaceType), strInterfaceType);
        bool result = false;
        bool isOn = false;
        // A type without a case here leaves isOn false, so the call below asks to switch that
        // interface on.
        switch (interfaceType)
        {
            // The VENT output corresponds to the CPS member, and its state is read from the Vent
            // flag.
            case ExtendInterfaceType.CPS:     // VENT
                isOn = LiveData.ExpansionInterfaceStatus.Vent;
                break;
            case ExtendInterfaceType.DRV1:     // DRV1
                isOn = LiveData.ExpansionInterfaceStatus.DRV1;
                break;
            case ExtendInterfaceType.DRV2:     // DRV2
                isOn = LiveData.ExpansionInterfaceStatus.DRV2;
                break;
            case ExtendInterfaceType.DO1:      // DO1
                isOn = LiveData.ExpansionInterfaceStatus.DO1;
                break;
            case ExtendInterfaceType.DO2:      // DO2
                isOn = LiveData.ExpansionInterfaceStatus.DO2;
                break;
            case ExtendInterfaceType.DO3:      // DO3
                isOn = LiveData.ExpansionInterfaceStatus.DO3;
                break;
        }
        // Sends the inverse of the cached state: a DO2 cached as true requests false. Success
        // updates nothing locally; the new state appears only when a later live-data event reports
        // it.
        result = SystemAPI.SetExtendInterfaceDOIsOn(interfaceType, !isOn);
        if (result == false)
        {
            // "操作失败"
            LanguageResource languageResource = LanguageHelper.LanguageResource;
            // The dialog title and message both come from language resources, and the message
            // combines the Setting and Failed strings.
            var ToastDialog = new InformationDialog(languageResource["Setting"], CombineMultiLanguage(new List<string>() { languageResource["Setting"], languageResource["Failed"] }), false);
            ToastDialog.ShowDialog();
        }
    }
}
