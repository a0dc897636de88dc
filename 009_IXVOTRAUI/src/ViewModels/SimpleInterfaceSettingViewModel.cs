/*
 * Lets the user choose the output mode of one expansion interface (CPS, DRV1 or DRV2) and writes
 * it to the device when the window is left. The constructor loads the current option through
 * SystemAPI and fills InterfaceOptionList, each of whose modes
 * InterfaceOutputModeToLanguageConverter can turn into display text. SelectInterfaceOption and
 * ChangeCPSEnabled only change the pending mode held in _CurrentInterfaceOutputMode. SaveSetting,
 * called from GoBack and GoHomepage, sends that pending mode. ExtendInterfaceOption is a bindable
 * pair of a mode and a checked flag.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Configuration;
using Framework;
using IXVOTRA.Common;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngComm.BusinessModel.ExtensionInterface;
using System.Collections.ObjectModel;
using System.Windows;

namespace IXVOTRA.UI.ViewModels
{
    /// <summary>
    /// 接口选项
    /// </summary>
    public class ExtendInterfaceOption:ObservableObject
    {
        public ExtendInterfaceOutputMode OutputMode
        {
            get { return _OutputMode; }
            set { SetProperty(ref _OutputMode, value); }
        }
        private ExtendInterfaceOutputMode _OutputMode;

        public bool IsChecked
        {
            get { return _IsChecked; }
            set { SetProperty(ref _IsChecked, value); }
        }
        private bool _IsChecked;
    }

    /// <summary>
    /// 扩展接口输出模式转输出模式显示文本转换类
    /// </summary>
    public class InterfaceOutputModeToLanguageConverter : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// The bound value is unboxed directly, so it must be an ExtendInterfaceOutputMode. A mode
        /// without a case returns an empty string instead of throwing; for example, PositiveSupply
        /// yields the SupplySwitch resource text.
        /// </summary>
        public object Convert(object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            ExtendInterfaceOutputMode outputMode = (ExtendInterfaceOutputMode)value;
            LanguageResource res = LanguageHelper.LanguageResource;
            string languageResult = string.Empty;
            switch (outputMode)
            {
                case ExtendInterfaceOutputMode.Manual:
                    languageResult = res["ManualOutput"];
                    break;
                case ExtendInterfaceOutputMode.CPSOutput:
                    languageResult = res["CPSControlOutput"];
                    break;
                case ExtendInterfaceOutputMode.VacuumPump:
                    languageResult = res["VacuumPumpControlOutput"];
                    break;
                case ExtendInterfaceOutputMode.PositiveSupply:
                    languageResult = res["SupplySwitch"];
                    break;
                case ExtendInterfaceOutputMode.RemoteControl:
                    languageResult = res["RemoteControl"];
                    break;
                case ExtendInterfaceOutputMode.Status:
                    languageResult = res["StatusOutput"];
                    break;
                case ExtendInterfaceOutputMode.ReciprocationControl:
                    languageResult = res["ReciprocatingPressureControl"];
                    break;
            }
            return languageResult;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The conversion is one way only, so any binding that writes back through this
            // converter gets this exception.
            throw new NotSupportedException();
        }
    }

    public class SimpleInterfaceSettingViewModel : WindowViewModelMainBase
    {
        private ExtendInterfaceType _ExtendInterfaceType;
        /// <summary>
        /// Pending output mode: read from the device on load, changed by the commands, and sent by
        /// SaveSetting on exit.
        /// </summary>
        private ExtendInterfaceOutputMode _CurrentInterfaceOutputMode;   // 当前输出模式
        public string Title
        {
            get { return _Title; }
            set { SetProperty(ref _Title, value); }
        }
        private string _Title;
        public ObservableCollection<ExtendInterfaceOption> InterfaceOptionList
        {
            get { return _InterfaceOptionList; }
            set { SetProperty(ref _InterfaceOptionList, value); }
        }
        private ObservableCollection<ExtendInterfaceOption> _InterfaceOptionList = new ObservableCollection<ExtendInterfaceOption>();
        public bool IsCPSType
        {
            get { return _IsCPSType; }
            set { SetProperty(ref _IsCPSType, value); }
        }
        private bool _IsCPSType;
        public bool IsCPSEnabled
        {
            get { return _IsCPSEnabled; }
            set { SetProperty(ref _IsCPSEnabled, value); }
        }
        /// <summary>
        /// Tracks whether the pending CPS mode is CPSOutput; ChangeCPSEnabled keeps it in step with
        /// _CurrentInterfaceOutputMode.
        /// </summary>
        private bool _IsCPSEnabled;
        public IRelayCommand<ExtendInterfaceOption> SelectInterfaceOptionCommand { get; private set; }
        public IRelayCommand ChangeCPSEnabledCommand { get; private set; }

        public SimpleInterfaceSettingViewModel(ExtendInterfaceType type)
        {
            SelectInterfaceOptionCommand = new RelayCommand<ExtendInterfaceOption>(SelectInterfaceOption);
            ChangeCPSEnabledCommand = new RelayCommand(ChangeCPSEnabled);
            _ExtendInterfaceType = type;
            // CPS gets a fixed title, and every other type uses its enum member name.
            Title = type == ExtendInterfaceType.CPS ? "CPS" : type.ToString();
            IsCPSType = type == ExtendInterfaceType.CPS;
            GetInterfaceSettingOption(type);
        }

        private void GetInterfaceSettingOption(ExtendInterfaceType type)
        {
            // Types other than CPS, DRV1 and DRV2 add no options and leave the pending mode at the
            // enum's default value.
            switch (type)
            {
                // CPS offers exactly Manual and CPSOutput, each checked according to the device's
                // current mode.
                case ExtendInterfaceType.CPS:
                    NngExtendInterfaceCPSOption cpsOption = SystemAPI.GetExtendInterfaceCPSOption();
                    InterfaceOptionList.Add(new ExtendInterfaceOption { OutputMode = ExtendInterfaceOutputMode.Manual, IsChecked = cpsOption.OutputMode == ExtendInterfaceOutputMode.Manual });  // 手动输出
                    InterfaceOptionList.Add(new ExtendInterfaceOption { OutputMode = ExtendInterfaceOutputMode.CPSOutput, IsChecked = cpsOption.OutputMode == ExtendInterfaceOutputMode.CPSOutput });  // cps控制输出
                    _CurrentInterfaceOutputMode = cpsOption.OutputMode;
                    IsCPSEnabled = cpsOption.OutputMode == ExtendInterfaceOutputMode.CPSOutput;
                    break;
                case ExtendInterfaceType.DRV1:
                case ExtendInterfaceType.DRV2:
                    NngExtendInterfaceDRVOption drvOption = SystemAPI.GetExtendInterfaceDRVOption(type);
                    // DRV1 and DRV2 take their options from the device: one option per reported
                    // mode, in the reported order. An empty list adds no options but still records
                    // the current mode.
                    foreach (ExtendInterfaceOutputMode mode in drvOption.OutputModeList)
                    {
                        InterfaceOptionList.Add(new ExtendInterfaceOption { OutputMode = mode, IsChecked = drvOption.OutputMode == mode });
                    }
                    _CurrentInterfaceOutputMode = drvOption.OutputMode;
                    break;
            }
        }

        private void SelectInterfaceOption(ExtendInterfaceOption option)
        {
            // IsChecked is read as it stands when the command runs, and an unchecked option leaves
            // the pending mode unchanged. The other options' IsChecked flags are not touched here.
            if(option.IsChecked)
            {
                _CurrentInterfaceOutputMode = option.OutputMode;
            }
        }

        private void ChangeCPSEnabled()
        {
            // Toggles only between Manual and CPSOutput. Switching CPS output on needs the user's
            // confirmation, switching it off does not, and any other pending mode makes the
            // command do nothing.
            if(_CurrentInterfaceOutputMode == ExtendInterfaceOutputMode.Manual)
            {
                // "是否要启用CPS的压力控制信号输出？启用输出后，设备内置了3秒的采样时间。另外，设备压力自动控制时，CPS控制输出端将无效。";
                LanguageResource languageResource = LanguageHelper.LanguageResource;
                string tipString = languageResource["CPSOutputEnableTip"];
                var confirmDialog = new QuestionDialog(languageResource["Tip"], tipString, languageResource["Yes"], languageResource["No"]);
                // ShowDialog returns bool?, and .Value throws InvalidOperationException when it is
                // null; a false answer leaves the mode at Manual.
                if (confirmDialog.ShowDialog().Value)
                {
                    _CurrentInterfaceOutputMode = ExtendInterfaceOutputMode.CPSOutput;
                    IsCPSEnabled = true;
                }
            }
            else if(_CurrentInterfaceOutputMode == ExtendInterfaceOutputMode.CPSOutput)
            {
                _CurrentInterfaceOutputMode = ExtendInterfaceOutputMode.Manual;
                IsCPSEnabled = false;
            }
        }

        /// <summary>
        /// Builds a new option holding only the type and the pending mode, and sends it. Types
        /// other than CPS, DRV1 and DRV2 return false without calling SystemAPI, which makes both
        /// exit paths show the save-failed dialog.
        /// </summary>
        private bool SaveSetting()
        {
            bool result = false;
            switch (_ExtendInterfaceType)
            {
                case ExtendInterfaceType.CPS:
                    NngExtendInterfaceCPSOption cpsOption = new NngExtendInterfaceCPSOption();
                    cpsOption.Type = _ExtendInterfaceType;
                    cpsOption.OutputMode = _CurrentInterfaceOutputMode;
                    result = SystemAPI.SetExtendInterfaceCPSOption(cpsOption);
                    break;
                case ExtendInterfaceType.DRV1:
                case ExtendInterfaceType.DRV2:
                    NngExtendInterfaceDRVOption drvOption = new NngExtendInterfaceDRVOption();
                    drvOption.Type = _ExtendInterfaceType;
                    drvOption.OutputMode = _CurrentInterfaceOutputMode;
                    result = SystemAPI.SetExtendInterfaceDRVOption(drvOption);
                    break;
            }
            return result;
        }

        public override void GoBack()
        {
            // The window closes whether or not the save succeeded; a failure only shows the dialog
            // first.
            if (SaveSetting() == false)
            {
                // "保存失败"
                LanguageResource languageResource = LanguageHelper.LanguageResource;
                var ToastDialog = new InformationDialog(languageResource["Save"], CombineMultiLanguage(new List<string>() { languageResource["Save"], languageResource["Failed"] }), false);
                ToastDialog.ShowDialog();
            }
            RaiseCloseRequest(true);   // 因为本窗口是模态弹出,所以不调用GoBack(), 不然会回到主页
        }

        public override void GoHomepage()
        {
            // Saves the same way as GoBack, but then leaves through the base homepage navigation
            // instead of closing the modal window.
            if (SaveSetting() == false)
            {
                // "保存失败"
                LanguageResource languageResource = LanguageHelper.LanguageResource;
                var ToastDialog = new InformationDialog(languageResource["Save"], CombineMultiLanguage(new List<string>() { languageResource["Save"], languageResource["Failed"] }), false);
                ToastDialog.ShowDialog();
            }
            base.GoHomepage();
        }
    }
}
