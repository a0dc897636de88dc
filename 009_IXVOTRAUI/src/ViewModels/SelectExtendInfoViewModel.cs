/*
 * Backs a page where the user chooses which statistics and real-time values to show. The
 * constructor subscribes ReceiveLiveData to ControllerAPI.LiveDataReceived, and each packet is
 * handled on the UI dispatcher. The first packet carrying data builds StatisticsInfoList and
 * RunningInfoList through GetExtendInfo. Later packets only refresh value text, colour and switch
 * state in place, matched by Type. Entries of type Ext are kept out of RunningInfoList and shown
 * through ExtModuleInfo. SelectItem caps how many entries can be checked, and GoBack or GoHomepage
 * sends the checked types to the controller with SetOperationInfo and detaches the handler.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

using CommunityToolkit.Mvvm.Input;

using Configuration;

using Framework;

using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngClient.Model;

using Xmas12.Core;

namespace IXVOTRA.UI.ViewModels
{
    public class SelectExtendInfoViewModel : WindowViewModelMainBase
    {
        /// <summary>
        /// 统计值
        /// </summary>
        private ObservableCollection<ExtendInfo> _StatisticsInfoList = new ObservableCollection<ExtendInfo>();

        public ObservableCollection<ExtendInfo> StatisticsInfoList
        {
            get
            {
                return _StatisticsInfoList;
            }

            set
            {
                SetProperty(ref _StatisticsInfoList, value);
            }
        }


        /// <summary>
        /// 实时值
        /// </summary>
        private ObservableCollection<ExtendInfo> _RunningInfoList = new ObservableCollection<ExtendInfo>();

        public ObservableCollection<ExtendInfo> RunningInfoList
        {
            get
            {
                return _RunningInfoList;
            }

            set
            {
                SetProperty(ref _RunningInfoList, value);
            }
        }

        /// <summary>
        /// 扩展模块信息是否显示
        /// </summary>
        private bool _IsShowExtModuleInfo = false;

        public bool IsShowExtModuleInfo
        {
            get
            {
                return _IsShowExtModuleInfo;
            }

            set
            {
                SetProperty(ref _IsShowExtModuleInfo, value);
            }
        }

        /// <summary>
        /// 扩展模块信息
        /// </summary>
        private ExtendInfo _ExtModuleInfo = new ExtendInfo();

        public ExtendInfo ExtModuleInfo
        {
            get
            {
                return _ExtModuleInfo;
            }

            set
            {
                SetProperty(ref _ExtModuleInfo, value);
            }
        }

        /// <summary>
        /// 扩展模块压力显示选项
        /// </summary>
        private bool _ExtZeroEnabled = true;

        /// <summary>
        /// Recomputed on every packet. It is false while the pressure type is Absolute, and then
        /// ExtZero returns without calling the controller.
        /// </summary>
        public bool ExtZeroEnabled
        {
            get
            {
                return _ExtZeroEnabled;
            }

            set
            {
                SetProperty(ref _ExtZeroEnabled, value);
            }
        }

        /// <summary>
        /// 选择压力列表元素
        /// </summary>
        public IRelayCommand SelectItemCommand { get; set; }

        /// <summary>
        /// 恢复出厂值
        /// </summary>
        public IRelayCommand ResetExtendInfoCommand { get; set; }

        /// <summary>
        /// 清扫
        /// </summary>
        public IRelayCommand CleanupCommand { get; set; }

        /// <summary>
        /// 扩展模块清零
        /// </summary>
        public IRelayCommand ExtZeroCommand { get; set; }

        /// <summary>
        /// The handler attached here is detached in SaveInfo, which GoBack and GoHomepage both
        /// call.
        /// </summary>
        public SelectExtendInfoViewModel()
        {
            SelectItemCommand = new RelayCommand<ExtendInfo>(SelectItem);
            ResetExtendInfoCommand = new RelayCommand(ResetExtendInfo);
            CleanupCommand = new RelayCommand(Cleanup);
            ExtZeroCommand = new RelayCommand(ExtZero);

            IXVOTRA.NngClient.API.ControllerAPI.LiveDataReceived += ReceiveLiveData;
        }

        /// <summary>
        /// 接收设备发送的数据
        /// </summary>
        private void ReceiveLiveData(IXVOTRA.NngClient.Model.LiveData liveData)
        {
            // Dispatcher.Invoke runs the whole update synchronously on the UI thread. WPF requires
            // changes to collections bound to the view to happen on that thread.
            Application.Current.Dispatcher.Invoke(() =>
            {
                ExtZeroEnabled = liveData.PType != PressureType.Absolute;

                // An empty list counts as not yet built. The first packet with statistics adds one
                // entry per item, in the order received. If that packet's list is empty, the build
                // is tried again on the next packet.
                if (StatisticsInfoList.Count == 0)
                {

                    if (liveData.StatisticsInfo != null)
                    {
                        for (var i = 0; i < liveData.StatisticsInfo.Count; i++)
                        {
                            StatisticsInfoList.Add(GetExtendInfo(liveData.StatisticsInfo[i]));
                        }
                    }
                }
                else if (liveData.StatisticsInfo != null)
                {
                    UpdateStatisticsInfo(liveData.StatisticsInfo);
                }

                if (RunningInfoList.Count == 0)
                {

                    if (liveData.RealTimeInfo != null)
                    {

                        // In liquid control mode the extension module panel stays hidden even when
                        // an Ext entry is present.
                        if (!ControllerAPI.IsLiquidControl)
                        {
                            var extModuleInfo = liveData.RealTimeInfo.FirstOrDefault(o => o.Type == ExtendInfoType.Ext);
                            if (extModuleInfo != null)
                            {
                                IsShowExtModuleInfo = true;
                                ExtModuleInfo = GetExtendInfo(extModuleInfo);
                            }
                            else
                            {
                                IsShowExtModuleInfo = false;
                            }
                        }
                        else
                        {
                            IsShowExtModuleInfo = false;
                        }

                        // Ext entries are skipped so they appear only in the ExtModuleInfo panel.
                        // Every other entry gets the packet's PressureSwitchCategory, which only
                        // affects the label of a Switch entry.
                        for (var i = 0; i < liveData.RealTimeInfo.Count; i++)
                        {
                            if (liveData.RealTimeInfo[i].Type == ExtendInfoType.Ext)
                            {
                                continue;
                            }

                            RunningInfoList.Add(GetExtendInfo(liveData.RealTimeInfo[i], liveData.PressureSwitchCategory));
                        }
                    }
                }
                else if (liveData.RealTimeInfo != null)
                {
                    // Once the lists are built, entries are updated in place. The Ext entry
                    // updates only Value and ValueColor of the existing ExtModuleInfo, so its
                    // name, unit and checked state stay as they were. The panel is hidden again
                    // for any packet that lacks Ext or arrives while liquid control is on.
                    UpdateRealTimeInfo(liveData.RealTimeInfo, liveData.PressureSwitchCategory);

                    var extModuleInfo = liveData.RealTimeInfo.FirstOrDefault(o => o.Type == ExtendInfoType.Ext);
                    if (extModuleInfo != null && !ControllerAPI.IsLiquidControl)
                    {
                        IsShowExtModuleInfo = true;
                        ExtModuleInfo.Value = extModuleInfo.ValueText;

                        // Alarm values are red in both themes. Otherwise values are near-white on
                        // the dark theme and dark grey on the light one, the same palette used for
                        // list entries.
                        if (UserConfig.Instance.Theme == ThemeType.Dark)
                        {
                            ExtModuleInfo.ValueColor = extModuleInfo.IsAlarm ? "#FF0000" : "#F7F7F7";
                        }
                        else
                        {
                            ExtModuleInfo.ValueColor = extModuleInfo.IsAlarm ? "#FF0000" : "#333333";
                        }
                    }
                    else
                    {
                        IsShowExtModuleInfo = false;
                    }
                }
            });
        }

        /// <summary>
        /// Converts one controller entry into a bindable ExtendInfo. Name is a short fixed label,
        /// and FullName appends a localized description in parentheses. For example, MaxValue gives
        /// Name "Max" and FullName "Max (" plus the RunningInfo_Max text plus ")". switchCategory
        /// matters only for Switch: PnpSwitch and NpnSwitch pick their electronic-switch text, and
        /// any other value, including the default, gives MechanicalSwitch. A type with no case
        /// leaves Name and FullName empty. Statistics entries are built without a category.
        /// </summary>
        private ExtendInfo GetExtendInfo(IXVOTRA.NngClient.Model.ExtendInfo nngExtendInfo, Xmas12.Core.Switch.SwitchCategory switchCategory = default)
        {
            ExtendInfo extInfo = new ExtendInfo();
            extInfo.Type = nngExtendInfo.Type;

            string name = string.Empty, fullName = string.Empty;
            LanguageResource languageResource = LanguageHelper.LanguageResource;
            switch (nngExtendInfo.Type)
            {
                case ExtendInfoType.MaxValue:
                    name = "Max";
                    fullName = name + " (" + languageResource["RunningInfo_Max"] + ")";
                    break;
                case ExtendInfoType.MinValue:
                    name = "Min";
                    fullName = name + " (" + languageResource["RunningInfo_Min"] + ")";
                    break;
                case ExtendInfoType.Average:
                    name = "Avg";
                    fullName = name + " (" + languageResource["RunningInfo_Avg"] + ")";
                    break;
                case ExtendInfoType.ChangeRate:
                    name = "Rate";
                    fullName = name + " (" + languageResource["RunningInfo_Rate"] + ")";
                    break;
                case ExtendInfoType.PeakToPeak:
                    name = "P-P";
                    fullName = name + " (" + languageResource["RunningInfo_PP"] + ")";
                    break;
                case ExtendInfoType.Accumulator:
                    name = "Ac";
                    fullName = name + " (" + languageResource["RunningInfo_Ac"] + ")";
                    break;
                case ExtendInfoType.Int:
                    name = "Int";
                    fullName = name + " (" + languageResource["RunningInfo_Int"] + ")";
                    break;
                case ExtendInfoType.S1:
                    name = "S1";
                    fullName = name + " (" + languageResource["RunningInfo_S1"] + ")";
                    break;
                case ExtendInfoType.S2:
                    name = "S2";
                    fullName = name + " (" + languageResource["RunningInfo_S2"] + ")";
                    break;
                case ExtendInfoType.Pin:
                    name = "Pin";
                    fullName = name + " (" + languageResource["RunningInfo_Pin"] + ")";
                    break;
                case ExtendInfoType.Pctl:
                    name = "Pctl";
                    fullName = name + " (" + languageResource["RunningInfo_Pctl"] + ")";
                    break;
                case ExtendInfoType.IPMH:
                    name = "HPM";
                    fullName = name + " (" + languageResource["RunningInfo_IPMH"] + ")";
                    break;
                case ExtendInfoType.IPML:
                    name = "LPM";
                    fullName = name + " (" + languageResource["RunningInfo_IPML"] + ")";
                    break;
                case ExtendInfoType.PistonPosition:
                    name = "Piston";
                    fullName = name + " (" + languageResource["RunningInfo_Piston"] + ")";
                    break;
                case ExtendInfoType.Ext:
                    name = "Ext";
                    fullName = name + " (" + languageResource["RunningInfo_Ext"] + ")";
                    break;
                case ExtendInfoType.Baro:
                    name = "Baro";
                    fullName = name + " (" + languageResource["RunningInfo_Baro"] + ")";
                    break;
                case ExtendInfoType.Switch:
                    name = "Switch";
                    string str = switchCategory switch
                    {
                        Xmas12.Core.Switch.SwitchCategory.PnpSwitch => languageResource["ElectronicSwitchPNP"],
                        Xmas12.Core.Switch.SwitchCategory.NpnSwitch => languageResource["ElectronicSwitchNPN"],
                        _ => languageResource["MechanicalSwitch"],
                    };
                    fullName = name + " (" + str + ")";
                    break;
            }

            extInfo.Name = name;
            extInfo.FullName = fullName;
            extInfo.Value = nngExtendInfo.ValueText;
            extInfo.Unit = nngExtendInfo.UnitText;
            // Copies the checked state, the icon flag as IsHaveSwitch, the on state and the
            // open/close threshold texts, so a newly built entry starts out matching the
            // controller.
            extInfo.IsChecked = nngExtendInfo.IsChecked;
            extInfo.IsHaveSwitch = nngExtendInfo.VisibleIcon;
            extInfo.IsOpen = nngExtendInfo.IsOn;
            extInfo.SwitchOpenValue = nngExtendInfo.SwitchOpenValueText;
            extInfo.SwitchCloseValue = nngExtendInfo.SwitchCloseValueText;

            if (UserConfig.Instance.Theme == ThemeType.Dark)
            {
                extInfo.ValueColor = nngExtendInfo.IsAlarm ? "#FF0000" : "#F7F7F7";
            }
            else
            {
                extInfo.ValueColor = nngExtendInfo.IsAlarm ? "#FF0000" : "#333333";
            }

            return extInfo;
        }

        /// <summary>
        /// For each incoming entry, the first displayed entry with the same Type gets its value and
        /// colour updated. Incoming types with no match are dropped, and displayed entries missing
        /// from the packet keep their last values.
        /// </summary>
        private void UpdateStatisticsInfo(List<IXVOTRA.NngClient.Model.ExtendInfo> nngExtendInfoList)
        {
            foreach (var nngExtendInfo in nngExtendInfoList)
            {
                var extInfo = StatisticsInfoList.FirstOrDefault(o => o.Type == nngExtendInfo.Type);
                if (extInfo != null)
                {
                    extInfo.Value = nngExtendInfo.ValueText;

                    if (UserConfig.Instance.Theme == ThemeType.Dark)
                    {
                        extInfo.ValueColor = nngExtendInfo.IsAlarm ? "#FF0000" : "#F7F7F7";
                    }
                    else
                    {
                        extInfo.ValueColor = nngExtendInfo.IsAlarm ? "#FF0000" : "#333333";
                    }
                }
            }
        }

        /// <summary>
        /// Works like UpdateStatisticsInfo on RunningInfoList. Switch entries also refresh their on
        /// state, thresholds and FullName, so a change of PressureSwitchCategory between packets
        /// relabels the switch. Ext entries find no match here because they never enter
        /// RunningInfoList.
        /// </summary>
        private void UpdateRealTimeInfo(List<IXVOTRA.NngClient.Model.ExtendInfo> nngExtendInfoList, Xmas12.Core.Switch.SwitchCategory switchCategory)
        {
            foreach (var nngExtendInfo in nngExtendInfoList)
            {
                var extInfo = RunningInfoList.FirstOrDefault(o => o.Type == nngExtendInfo.Type);
                if (extInfo != null)
                {
                    extInfo.Value = nngExtendInfo.ValueText;

                    if (nngExtendInfo.Type == ExtendInfoType.Switch)
                    {
                        extInfo.IsOpen = nngExtendInfo.IsOn;

                        extInfo.SwitchOpenValue = nngExtendInfo.SwitchOpenValueText;
                        extInfo.SwitchCloseValue = nngExtendInfo.SwitchCloseValueText;

                        LanguageResource lang = LanguageHelper.LanguageResource;
                        string s = switchCategory switch
                        {
                            Xmas12.Core.Switch.SwitchCategory.PnpSwitch => lang["ElectronicSwitchPNP"],
                            Xmas12.Core.Switch.SwitchCategory.NpnSwitch => lang["ElectronicSwitchNPN"],
                            _ => lang["MechanicalSwitch"],
                        };
                        extInfo.FullName = "Switch (" + s + ")";
                    }

                    if (UserConfig.Instance.Theme == ThemeType.Dark)
                    {
                        extInfo.ValueColor = nngExtendInfo.IsAlarm ? "#FF0000" : "#F7F7F7";
                    }
                    else
                    {
                        extInfo.ValueColor = nngExtendInfo.IsAlarm ? "#FF0000" : "#333333";
                    }
                }
            }
        }

        /// <summary>
        /// Collects the enum names of every checked entry: statistics first, then running values,
        /// then Ext if ExtModuleInfo is checked. For example, checked MaxValue and Switch plus Ext
        /// send ["MaxValue", "Switch", "Ext"]. It then detaches the live data handler, so this
        /// instance receives no more packets.
        /// </summary>
        private void SaveInfo()
        {
            List<string> typeList = new List<string>();
            foreach (var extInfo in StatisticsInfoList)
            {
                if (extInfo.IsChecked)
                    typeList.Add(extInfo.Type.ToString());
            }

            foreach (var extInfo in RunningInfoList)
            {
                if (extInfo.IsChecked)
                    typeList.Add(extInfo.Type.ToString());
            }

            if (ExtModuleInfo.IsChecked)
                typeList.Add(ExtendInfoType.Ext.ToString());

            IXVOTRA.NngClient.API.ControllerAPI.SetOperationInfo(typeList);

            IXVOTRA.NngClient.API.ControllerAPI.LiveDataReceived -= ReceiveLiveData;
        }

        /// <summary>
        /// Saves before raising the close request, so the selection reaches the controller before
        /// the window closes.
        /// </summary>
        public override void GoBack()
        {
            SaveInfo();
            RaiseCloseRequest(true);
        }

        /// <summary>
        /// Saves first, for the same reason as GoBack, before the base class navigates home.
        /// </summary>
        public override void GoHomepage()
        {
            SaveInfo();
            base.GoHomepage();
        }

        /// <summary>
        /// 选择元素
        /// </summary>
        private void SelectItem(ExtendInfo extendInfo)
        {
            // Unchecking is always allowed and skips the limit check.
            if (extendInfo.IsChecked)
            {
                extendInfo.IsChecked = false;

                return;
            }

            // At most four list entries may be checked, or three while ExtModuleInfo is checked,
            // so the Ext panel takes one of the four slots. For example, with Ext checked and Max,
            // Min and Avg checked, the count is 3 and 3 >= 3, so a fourth is refused. Without Ext
            // the count is 3 < 4, so it would be accepted.
            if ((StatisticsInfoList.Where(x => x.IsChecked).Count() + RunningInfoList.Where(x => x.IsChecked).Count()) >= (ExtModuleInfo.IsChecked ? 3 : 4))
            {
                // The refused item ends unchecked; IsShowTip is set and cleared within this same
                // call.
                extendInfo.IsShowTip = true;

                extendInfo.IsChecked = false;

                extendInfo.IsShowTip = false;
            }
            else
            {
                extendInfo.IsShowTip = false;

                extendInfo.IsChecked = true;
            }
        }

        /// <summary>
        /// 恢复出厂值
        /// </summary>
        private void ResetExtendInfo()
        {
            // Cancelling the confirmation returns before anything is sent to the controller.
            LanguageResource languageResource = LanguageHelper.LanguageResource;
            QuestionDialog qDialog = new QuestionDialog(languageResource["Tip"], languageResource["ResetStatisticsInfoTip"], "", "");
            if (!qDialog.ShowDialog().Value)
                return;

            // Only a false result shows a message, built by combining the Reset and Failed texts;
            // success shows nothing.
            var result = IXVOTRA.NngClient.API.ControllerAPI.SetOperationInfoReset();
            if (!result)
            {
                InformationDialog d = new InformationDialog(languageResource["Tip"], CombineMultiLanguage(new() { languageResource["Reset"], languageResource["Failed"] }), false);
                d.ShowDialog();
            }
        }

        /// <summary>
        /// 清扫
        /// </summary>
        private void Cleanup()
        {
            // Clears every selection, including the Ext panel. Nothing is sent until SaveInfo runs
            // when the page is left.
            foreach (var extInfo in StatisticsInfoList)
            {
                extInfo.IsChecked = false;
            }

            foreach (var extInfo in RunningInfoList)
            {
                extInfo.IsChecked = false;
            }

            ExtModuleInfo.IsChecked = false;
        }

        /// <summary>
        /// 扩展模块清零
        /// </summary>
        private void ExtZero()
        {
            // Repeats the ExtZeroEnabled rule, so the command does nothing while the pressure type
            // is Absolute.
            if (!ExtZeroEnabled)
                return;

            // A false result from SetGasExtPMZero shows a dialog titled with the ZeroClearing
            // text.
            var result = IXVOTRA.NngClient.API.ControllerAPI.SetGasExtPMZero();
            if (!result)
            {
                LanguageResource languageResource = LanguageHelper.LanguageResource;
                InformationDialog d = new InformationDialog(languageResource["ZeroClearing"],
                    CombineMultiLanguage(new() { languageResource["ZeroClearing"], languageResource["Failed"] }), false);
                d.ShowDialog();
            }
        }
    }
}
