/*
 * Drives the interface test page: it mirrors the live expansion-interface states sent by the
 * controller and lets the operator flip one output at a time. The constructor subscribes
 * ReceiveLiveData to ControllerAPI.LiveDataReceived, and GoBack removes that handler. Each live
 * update copies the flags into LiveData and turns six of them into localized open or closed texts.
 * ClickInterface reads the last received flag for the clicked interface and asks SystemAPI to set
 * the opposite state.
 */
using CommunityToolkit.Mvvm.Input;
using Configuration;
using System;
using System.Collections.Generic;
using Framework;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngComm.BusinessModel.ExtensionInterface;
using IXVOTRA.UI.MasterStyle;

namespace IXVOTRA.UI.ViewModels.Backup;

public class InterfaceTestViewModel : WindowViewModelBase
{
    string _Title;
    public string Title
    {
        get { return _Title; }
        set
        {
            SetProperty(ref _Title, value);
        }
    }

    /// <summary>
    /// Display text for each output: the CloseSwitch resource when its flag is true, OpenSwitch
    /// when false, and empty until the first live update.
    /// </summary>
    string _VENTStatusText = string.Empty;
    public string VENTStatusText
    {
        get { return _VENTStatusText; }
        set
        {
            SetProperty(ref _VENTStatusText, value);
        }
    }
    string _DRV1StatusText = string.Empty;
    public string DRV1StatusText
    {
        get { return _DRV1StatusText; }
        set
        {
            SetProperty(ref _DRV1StatusText, value);
        }
    }
    string _DRV2StatusText = string.Empty;
    public string DRV2StatusText
    {
        get { return _DRV2StatusText; }
        set
        {
            SetProperty(ref _DRV2StatusText, value);
        }
    }
    string _DO1StatusText = string.Empty;
    public string DO1StatusText
    {
        get { return _DO1StatusText; }
        set
        {
            SetProperty(ref _DO1StatusText, value);
        }
    }
    string _DO2StatusText = string.Empty;
    public string DO2StatusText
    {
        get { return _DO2StatusText; }
        set
        {
            SetProperty(ref _DO2StatusText, value);
        }
    }
    string _DO3StatusText = string.Empty;
    public string DO3StatusText
    {
        get { return _DO3StatusText; }
        set
        {
            SetProperty(ref _DO3StatusText, value);
        }
    }
    /// <summary>
    /// Local copy of the last received states. ClickInterface decides the new state from this copy
    /// rather than from a fresh read.
    /// </summary>
    LiveData _LiveData = new LiveData();
    public LiveData LiveData
    {
        get { return _LiveData; }
        set
        {
            SetProperty(ref _LiveData, value);
        }
    }

    /// <summary>
    /// The parameter is an ExtendInterfaceType member name, such as "DO1".
    /// </summary>
    public IRelayCommand<string> ClickInterfaceCommand { get; private set; }


    public InterfaceTestViewModel()
    {
        ClickInterfaceCommand = new RelayCommand<string>(ClickInterface);

        // Subscribing to the static event keeps this instance reachable and updating until GoBack
        // removes the handler.
        ControllerAPI.LiveDataReceived += ReceiveLiveData;
    }

    /// <summary>
    /// All eight flags are copied, but DC24V and Switch get no status text.
    /// </summary>
    private void ReceiveLiveData(NngClient.Model.LiveData liveData)
    {
        LiveData.ExpansionInterfaceStatus.Vent = liveData.ExtendInterfaceStatus.Vent;
        LiveData.ExpansionInterfaceStatus.DRV1 = liveData.ExtendInterfaceStatus.DRV1;
        LiveData.ExpansionInterfaceStatus.DRV2 = liveData.ExtendInterfaceStatus.DRV2;
        LiveData.ExpansionInterfaceStatus.DO1 = liveData.ExtendInterfaceStatus.DO1;
        LiveData.ExpansionInterfaceStatus.DO2 = liveData.ExtendInterfaceStatus.DO2;
        LiveData.ExpansionInterfaceStatus.DO3 = liveData.ExtendInterfaceStatus.DO3;
        LiveData.ExpansionInterfaceStatus.DC24V = liveData.ExtendInterfaceStatus.DC24V;
        LiveData.ExpansionInterfaceStatus.Switch = liveData.ExtendInterfaceStatus.Switch;

        var _multilingual = LanguageHelper.LanguageResource;
        VENTStatusText = LiveData.ExpansionInterfaceStatus.Vent ? _multilingual["CloseSwitch"] : _multilingual["OpenSwitch"];
        DRV1StatusText = LiveData.ExpansionInterfaceStatus.DRV1 ? _multilingual["CloseSwitch"] : _multilingual["OpenSwitch"];
        DRV2StatusText = LiveData.ExpansionInterfaceStatus.DRV2 ? _multilingual["CloseSwitch"] : _multilingual["OpenSwitch"];
        DO1StatusText = LiveData.ExpansionInterfaceStatus.DO1 ? _multilingual["CloseSwitch"] : _multilingual["OpenSwitch"];
        DO2StatusText = LiveData.ExpansionInterfaceStatus.DO2 ? _multilingual["CloseSwitch"] : _multilingual["OpenSwitch"];
        DO3StatusText = LiveData.ExpansionInterfaceStatus.DO3 ? _multilingual["CloseSwitch"] : _multilingual["OpenSwitch"];
    }

    public override void GoBack()
    {
        // The handler is removed before the base navigation runs.
        ControllerAPI.LiveDataReceived -= ReceiveLiveData;
        base.GoBack();
    }

    /// <summary>
    /// Enum.Parse matches the name case-sensitively and throws on an unknown name. For example,
    /// DRV1 last reported true is sent false. A type with no case here keeps isOn false and is sent
    /// true. Only a failure shows a dialog; after a success, the texts change only when the next
    /// live update arrives.
    /// </summary>
    private void ClickInterface(string strInterfaceType)
    {
        var interfaceType = (ExtendInterfaceType)Enum.Parse(typeof(ExtendInterfaceType), strInterfaceType);
        var isSetScuessful = false;
        bool isOn = false;
        switch (interfaceType)
        {
            case ExtendInterfaceType.VENT:
                isOn = LiveData.ExpansionInterfaceStatus.Vent;
                break;
            case ExtendInterfaceType.DRV1:
                isOn = LiveData.ExpansionInterfaceStatus.DRV1;
                break;
            case ExtendInterfaceType.DRV2:
                isOn = LiveData.ExpansionInterfaceStatus.DRV2;
                break;
            case ExtendInterfaceType.DO1:
                isOn = LiveData.ExpansionInterfaceStatus.DO1;
                break;
            case ExtendInterfaceType.DO2:
                isOn = LiveData.ExpansionInterfaceStatus.DO2;
                break;
            case ExtendInterfaceType.DO3:
                isOn = LiveData.ExpansionInterfaceStatus.DO3;
                break;
        }
        isSetScuessful = SystemAPI.SetExtendInterfaceDOIsOn(interfaceType, !isOn);
        if (!isSetScuessful)
        {
            var _multilingual = LanguageHelper.LanguageResource;
            var informationDialog = new InformationDialog(_multilingual["Setting"], CombineMultiLanguage(new List<string> { _multilingual["Setting"], _multilingual["Failed"] }), false);
            informationDialog.ShowDialog();
        }
    }
}
