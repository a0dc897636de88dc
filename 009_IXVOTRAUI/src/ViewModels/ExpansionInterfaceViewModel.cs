/*
 * Shows the live state and output mode of each expansion interface and opens the setting, test and
 * switch-type windows or resets the outputs. The constructor subscribes ReceiveLiveData to
 * ControllerAPI.LiveDataReceived. Each event copies the received output states into the bound
 * LiveData, maps each raw output mode to an ExpansionInterfaceMode, and refreshes the switch-type
 * text, the CPS text and the text color. The setting and test commands detach that handler before
 * their modal window opens and reattach it after the window closes. GoBack and GoHomepage detach
 * it without reattaching it.
 */
using CommunityToolkit.Mvvm.Input;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient.API;
using IXVOTRA.UI.MasterStyle;
using Xmas12.Core.Switch;
using System.Windows.Input;
using IXVOTRA.UI.Views;

namespace IXVOTRA.UI.ViewModels
{
    public class ExpansionInterfaceViewModel : WindowViewModelBase
    {
        public ICommand OnLoadedCommand { get; private set; }

        private string _Title;

        public string Title
        {
            get => _Title;
            set => SetProperty(ref _Title, value);
        }

        private string _SwitchStatusText = string.Empty;

        public string SwitchStatusText
        {
            get => _SwitchStatusText;
            set => SetProperty(ref _SwitchStatusText, value);
        }

        /// <summary>
        /// Created once and never replaced by ReceiveLiveData. Updates are written into its nested
        /// ExpansionInterfaceStatus in place, so live data never raises this property's own change
        /// notification.
        /// </summary>
        private LiveData _LiveData = new LiveData();
        public LiveData LiveData
        {
            get => _LiveData;
            set => SetProperty(ref _LiveData, value);
        }

        /// <summary>
        /// Starts as the light-theme color. ReceiveLiveData overwrites it on every update:
        /// "#F7F7F7" for the dark theme, "#333333" otherwise.
        /// </summary>
        private string _SwitchTextColor = "#333333";
        public string SwitchTextColor
        {
            get => _SwitchTextColor;
            set => SetProperty(ref _SwitchTextColor, value);
        }

        private string _CPSModeText = string.Empty;
        public string CPSModeText
        {
            get => _CPSModeText;
            set => SetProperty(ref _CPSModeText, value);
        }

        /// <summary>
        /// 打开对应扩展接口设置
        /// </summary>
        public IRelayCommand<string> OpenInterfaceSettingCommand { get; private set; }
        /// <summary>
        /// 复位
        /// </summary>
        public IRelayCommand ResetCommand{ get; private set; }
        /// <summary>
        /// 测试
        /// </summary>
        public IRelayCommand TestCommand { get; private set; }
        /// <summary>
        /// 打开输出机构输出状态轮询选择窗口
        /// </summary>
        public IRelayCommand OpenSwitchTypeCommand { get; private set; }
        public ExpansionInterfaceViewModel()
        {
            OpenInterfaceSettingCommand = new RelayCommand<string>(OpenInterfaceSetting);
            ResetCommand = new RelayCommand(Reset);
            TestCommand = new RelayCommand(Test);
            OpenSwitchTypeCommand = new RelayCommand(OpenSwitchType);
            // Stays subscribed until a navigation override or a window-opening command removes it.
            // While subscribed, the event's delegate list holds a reference to this instance.
            ControllerAPI.LiveDataReceived += ReceiveLiveData;
        }

        /// <summary>
        /// 接收实时数据
        /// </summary>
        private void ReceiveLiveData(NngClient.Model.LiveData liveData)
        {
            // Each status field is copied one by one into the existing object, so only the fields
            // listed here reach the view.
            LiveData.ExpansionInterfaceStatus.Vent = liveData.ExtendInterfaceStatus.Vent;
            LiveData.ExpansionInterfaceStatus.DRV1 = liveData.ExtendInterfaceStatus.DRV1;
            LiveData.ExpansionInterfaceStatus.DRV2 = liveData.ExtendInterfaceStatus.DRV2;
            LiveData.ExpansionInterfaceStatus.DO1 = liveData.ExtendInterfaceStatus.DO1;
            LiveData.ExpansionInterfaceStatus.DO2 = liveData.ExtendInterfaceStatus.DO2;
            LiveData.ExpansionInterfaceStatus.DO3 = liveData.ExtendInterfaceStatus.DO3;
            LiveData.ExpansionInterfaceStatus.DC24V = liveData.ExtendInterfaceStatus.DC24V;
            LiveData.ExpansionInterfaceStatus.Switch = liveData.ExtendInterfaceStatus.Switch;
            // Runs on every update, so the switch-type text follows the controller even when the
            // selection window is never opened.
            RefreshSwitchType(liveData);

            // Only the vent output's mode feeds this text. CPSOutput shows the localized "Enable"
            // string, and any other mode shows "ProductInfo_Disable".
            CPSModeText = liveData.ExtendInterfaceStatus.VentMode == Common.Enum.ExtendInterfaceOutputMode.CPSOutput ? Configuration.LanguageHelper.LanguageResource["Enable"] : Configuration.LanguageHelper.LanguageResource["ProductInfo_Disable"];
            LiveData.ExpansionInterfaceStatus.DRV1Mode = GetInterfaceMode(liveData.ExtendInterfaceStatus.DRV1Mode);
            LiveData.ExpansionInterfaceStatus.DRV2Mode = GetInterfaceMode(liveData.ExtendInterfaceStatus.DRV2Mode);
            LiveData.ExpansionInterfaceStatus.DO1Mode = GetInterfaceMode(liveData.ExtendInterfaceStatus.DO1Mode);
            LiveData.ExpansionInterfaceStatus.DO2Mode = GetInterfaceMode(liveData.ExtendInterfaceStatus.DO2Mode);
            LiveData.ExpansionInterfaceStatus.DO3Mode = GetInterfaceMode(liveData.ExtendInterfaceStatus.DO3Mode);

            SwitchTextColor = Configuration.UserConfig.Instance.Theme == Configuration.ThemeType.Dark ? "#F7F7F7" : "#333333";
        }

        private ExpansionInterfaceMode GetInterfaceMode(ExtendInterfaceOutputMode mode)
        {
            // RefreshList runs on every mapping, which is five times per live-data event.
            ExpansionInterfaceMode.RefreshList();
            // Any mode that matches none of the cases below is shown as Unknown.
            ExpansionInterfaceMode interfaceMode = ExpansionInterfaceMode.Unknown;
            switch (mode)
            {
                case ExtendInterfaceOutputMode.Manual: interfaceMode = ExpansionInterfaceMode.ManualOutput; break;
                case ExtendInterfaceOutputMode.VacuumPump: interfaceMode = ExpansionInterfaceMode.VacuumPumpControlOutput; break;
                case ExtendInterfaceOutputMode.CPSOutput: interfaceMode = ExpansionInterfaceMode.CPSControlOutput; break;
                case ExtendInterfaceOutputMode.Switch: interfaceMode = ExpansionInterfaceMode.StatusOutput; break;
                case ExtendInterfaceOutputMode.RemoteControl: interfaceMode = ExpansionInterfaceMode.RemoteControl; break;
                case ExtendInterfaceOutputMode.PositiveSupply: interfaceMode = ExpansionInterfaceMode.SupplySwitch; break;
                case ExtendInterfaceOutputMode.ReciprocationControl: interfaceMode = ExpansionInterfaceMode.ReciprocationControl; break;
                default: break;
            }
            return interfaceMode;
        }

        public override void ControlCenter()
        {
            // Detaches the handler while the base navigation runs and attaches it again
            // afterwards. This view keeps updating after the control center returns, and the
            // subscription count is the same as before.
            ControllerAPI.LiveDataReceived -= ReceiveLiveData;
            base.ControlCenter();
            ControllerAPI.LiveDataReceived += ReceiveLiveData;
        }

        public override void GoHomepage()
        {
            // Detaches without reattaching, so no further live data reaches this instance after
            // leaving.
            ControllerAPI.LiveDataReceived -= ReceiveLiveData;
            base.GoHomepage();
        }

        public override void GoBack()
        {
            ControllerAPI.LiveDataReceived -= ReceiveLiveData;
            base.GoBack();
        }

        /// <summary>
        /// 打开对应接口设置窗口
        /// </summary>
        private void OpenInterfaceSetting(string strInterfaceType)
        {
            ControllerAPI.LiveDataReceived -= ReceiveLiveData;
            // Enum.Parse is case-sensitive here and throws for a name that is not an
            // ExtendInterfaceType member. For example, "DRV1" parses but "drv1" throws.
            var interfaceType = (ExtendInterfaceType)Enum.Parse(typeof(ExtendInterfaceType), strInterfaceType);
            switch (interfaceType)
            {
                // DRV1, DRV2 and DC24V get the full settings window. Every other interface type
                // uses the simpler window.
                case ExtendInterfaceType.DRV1:
                case ExtendInterfaceType.DRV2:
                case ExtendInterfaceType.DC24V:
                    var interfaceSettingWindow = new InterfaceSettingWindow(interfaceType);
                    // ShowDialog blocks until the window closes, so live updates stay suspended
                    // the whole time the window is open.
                    interfaceSettingWindow.ShowDialog();
                    break;
                default:
                    var simpleInterfaceSettingWindow = new SimpleInterfaceSettingWindow(interfaceType);
                    simpleInterfaceSettingWindow.ShowDialog();
                    break;
            }
            ControllerAPI.LiveDataReceived += ReceiveLiveData;
        }

        /// <summary>
        /// 打开扩展接口测试窗口
        /// </summary>
        private void Test()
        {
            ControllerAPI.LiveDataReceived -= ReceiveLiveData;
            var interfaceTestWindow = new InterfaceTestWindow();
            interfaceTestWindow.ShowDialog();
            ControllerAPI.LiveDataReceived += ReceiveLiveData;
        }

        /// <summary>
        /// 重置扩展接口输出
        /// </summary>
        private void Reset()
        {
            // Returns whether the reset succeeded. Only a failure is reported, through a dialog
            // built from the localized "Reset" and "Failed" strings; success gives no feedback.
            var success = SystemAPI.SetExtendInterfaceOptionReset();
            if (!success)
            {
                var lh = Configuration.LanguageHelper.LanguageResource;
                var dialog = new Framework.InformationDialog(lh["Reset"],
                    CombineMultiLanguage(new List<string> { lh["Reset"], lh["Failed"] }), false);
                dialog.ShowDialog();
            }
        }

        /// <summary>
        /// 打开选择输出机构输出状态参数类型窗口
        /// </summary>
        private void OpenSwitchType()
        {
            // Unlike the setting and test windows, this one leaves the live-data handler attached
            // while it is open.
            var selectSwitchTypeWindow = new SelectSwitchTypeWindow();
            selectSwitchTypeWindow.ShowDialog();
            // Fetches a fresh snapshot as soon as the window closes, so the new selection shows at
            // once rather than on the next live-data event.
            RefreshSwitchType(ControllerAPI.GetLiveData());
        }

        /// <summary>
        /// 刷新输出机构状态参数类型
        /// </summary>
        private void RefreshSwitchType(NngClient.Model.LiveData liveData)
        {
            var status = liveData.PressureSwitchCategory;
            // None is shown as a mechanical switch. A category other than None, NPN or PNP leaves
            // the previous text in place, and that text starts as an empty string.
            switch (status)
            {
                case SwitchCategory.None:
                    SwitchStatusText = Configuration.LanguageHelper.LanguageResource["MechanicalSwitch"];
                    break;
                case SwitchCategory.NPN:
                    SwitchStatusText = Configuration.LanguageHelper.LanguageResource["ElectronicSwitchNPN"];
                    break;
                case SwitchCategory.PNP:
                    SwitchStatusText = Configuration.LanguageHelper.LanguageResource["ElectronicSwitchPNP"];
                    break;
                default: break;
            }
        }
    }
}
