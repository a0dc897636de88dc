/*
 * Drives the measurement settings page. It lists the ranges reported by ModuleAPI as RangeInfo
 * items and tracks one current range in _RangeId. Through it the user changes that range's unit,
 * resolution, probe height correction, filtering, tare and stability, or picks a pressure switch
 * type. GetRangeInfo rebuilds RangeInfoList from the controller's live range or a given id, picks
 * icons by module and board type, sets corner radii and loads MeasureSetupInfo through CommonData;
 * each successful edit calls it again with _RangeId. Switch types live in a separate, fixed
 * three-item SwitchInfoList, whose text colours follow the checked state and the current theme.
 */
namespace IXVOTRA.UI.ViewModels
{
    using CommunityToolkit.Mvvm.ComponentModel;
    using CommunityToolkit.Mvvm.Input;
    using Configuration;
    using Framework;
    using Microsoft.VisualBasic.Devices;
    using IXVOTRA.Common.Enum;
    using IXVOTRA.NngClient.API;
    using IXVOTRA.NngClient.API.Module;
    using IXVOTRA.NngComm.BusinessModel.Controller;
    using IXVOTRA.NngComm.BusinessModel.Module;
    using IXVOTRA.UI.Helper;
    using IXVOTRA.UI.MasterStyle;
    using IXVOTRA.UI.Views;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using Xmas12.Core.Switch;

    public class MeasureSettingViewModel : WindowViewModelBase
    {
        #region 辅助类

        /// <summary>
        /// 量程设定信息类
        /// </summary>
        public class RangeInfo : ObservableObject
        {
            /// <summary>
            /// Compared with the id passed to SelectRangeInfo to decide IsSelected; the value
            /// "switch" is handled as the pressure switch entry rather than a range.
            /// </summary>
            public string RangeId { get; set; }

            /// <summary>
            /// Decides the icon pair in GetRangeInfo; types without a case there keep the default
            /// int-module icons below.
            /// </summary>
            private BoardPMType _PMType;
            public BoardPMType PMType
            {
                get { return _PMType; }
                set { this.SetProperty(ref _PMType, value); }
            }

            private string _RangeUnit = string.Empty;
            public string RangeUnit
            {
                get { return _RangeUnit; }
                set { this.SetProperty(ref _RangeUnit, value); }
            }

            private string _RangeText = string.Empty;
            public string RangeText
            {
                get { return _RangeText; }
                set { this.SetProperty(ref _RangeText, value); }
            }

            /// <summary>
            /// Four comma-separated radii; GetRangeInfo overrides only the first and last items, so
            /// middle items keep "0,0,0,0".
            /// </summary>
            private string _StrCornerRadius = "0,0,0,0";
            public string StrCornerRadius
            {
                get { return _StrCornerRadius; }
                set { this.SetProperty(ref _StrCornerRadius, value); }
            }

            private bool _IsSelected = false;
            public bool IsSelected
            {
                get { return _IsSelected; }
                set { this.SetProperty(ref _IsSelected, value); }
            }

            /// <summary>
            /// The defaults equal the Controlling icon pair, so items whose type GetRangeInfo
            /// leaves alone still show int-module icons.
            /// </summary>
            private string _IconSource = "intModule_Range_DrawingImage";
            public string IconSource
            {
                get { return _IconSource; }
                set { this.SetProperty(ref _IconSource, value); }
            }

            private string _SelectedIconSource = "intModule_White_Range_DrawingImage";
            public string SelectedIconSource
            {
                get { return _SelectedIconSource; }
                set { this.SetProperty(ref _SelectedIconSource, value); }
            }
        }

        /// <summary>
        /// 开关信息类
        /// </summary>
        public class SwitchInfo : ObservableObject
        {
            /// <summary>
            /// 开关类型
            /// 1:机械开关
            /// 2：电子开关PNP
            /// 3：电子开关NPN
            /// </summary>
            private string _Tag = "1";
            /// <summary>
            /// Matched as a string against the SelectSwitchTypeCommand parameter; SelectSwitchType
            /// maps "3" to Electronic_NPN, "2" to Electronic_PNP and any other tag to Machine.
            /// </summary>
            public string Tag
            {
                get { return _Tag; }
                set { this.SetProperty(ref _Tag, value); }
            }

            private bool _IsChecked = false;
            public bool IsChecked
            {
                get { return _IsChecked; }
                set { this.SetProperty(ref _IsChecked, value); }
            }

            private string _SwitchText = string.Empty;
            public string SwitchText
            {
                get { return _SwitchText; }
                set { this.SetProperty(ref _SwitchText, value); }
            }

            /// <summary>
            /// Overwritten whenever the selection or the theme changes: "#0053DE" when checked,
            /// otherwise "#F7F7F7" on the dark theme and "#111111" on any other.
            /// </summary>
            private string _SwitchTextColor = "#111111";
            public string SwitchTextColor
            {
                get { return _SwitchTextColor; }
                set { this.SetProperty(ref _SwitchTextColor, value); }
            }

            private string _SwitchImageSource = "mechanicalSwitch_MeasureSetting_DrawingImage";
            public string SwitchImageSource
            {
                get { return _SwitchImageSource; }
                set { this.SetProperty(ref _SwitchImageSource, value); }
            }

            /// <summary>
            /// GetSwitchInfoList rounds the top of the first item and the bottom of the last, so
            /// the three items read as one stacked group.
            /// </summary>
            private string _StrCornerRadius = "8,8,0,0";
            public string StrCornerRadius
            {
                get { return _StrCornerRadius; }
                set { this.SetProperty(ref _StrCornerRadius, value); }
            }

            /// <summary>
            /// Turned off only for the last of the three items, which has no item below it.
            /// </summary>
            private bool _IsShowSplitLine = true;
            public bool IsShowSplitLine
            {
                get { return _IsShowSplitLine; }
                set { this.SetProperty(ref _IsShowSplitLine, value); }
            }
        }
        #endregion

        #region 属性及其设置器
        /// <summary>
        /// The range that unit, resolution and window edits apply to; GetRangeInfo and
        /// SelectRangeInfo set it, but picking the "switch" entry does not, so later edits still
        /// target the last real range.
        /// </summary>
        private string _RangeId = string.Empty;

        private ObservableCollection<RangeInfo> _RangeInfoList = new ObservableCollection<RangeInfo>();
        /// <summary>
        /// 量程设定项信息列表
        /// </summary>
        public ObservableCollection<RangeInfo> RangeInfoList
        {
            get { return _RangeInfoList; }
            set { this.SetProperty(ref _RangeInfoList, value); }
        }

        /// <summary>
        /// 测量信息
        /// </summary>
        private MeasureSetupInfo _MeasureSetupInfo;

        /// <summary>
        /// 量程信息
        /// </summary>
        public MeasureSetupInfo MeasureSetupInfo
        {
            get { return _MeasureSetupInfo; }
            set { this.SetProperty(ref _MeasureSetupInfo, value); }
        }

        /// <summary>
        /// 量程信号数显位数
        /// </summary>
        private List<string> _DigitsList;

        /// <summary>
        /// Holds the strings "5", "6" and "7"; EditResolving converts the chosen one with
        /// int.Parse, which throws on null or non-numeric text.
        /// </summary>
        public List<string> DigitsList
        {
            get { return _DigitsList; }
            set { this.SetProperty(ref _DigitsList, value); }
        }

        /// <summary>
        /// True while the pressure switch panel is shown in place of the range settings.
        /// </summary>
        private bool _IsShowSwitchType = false;
        public bool IsShowSwitchType
        {
            get { return _IsShowSwitchType; }
            set { this.SetProperty(ref _IsShowSwitchType, value); }
        }

        private ObservableCollection<SwitchInfo> _SwitchInfoList = new ObservableCollection<SwitchInfo>();
        /// <summary>
        /// 压力开关列表
        /// </summary>
        public ObservableCollection<SwitchInfo> SwitchInfoList
        {
            get { return _SwitchInfoList; }
            set { this.SetProperty(ref _SwitchInfoList, value); }
        }
        #endregion
        #region 构造函数

        /// <summary>
        /// 构造函数
        /// </summary>
        public MeasureSettingViewModel()
        {
            // SelectRangeInfoCommand, EditResolvingCommand and SelectSwitchTypeCommand take string
            // parameters; the other commands take none.
            SelectRangeInfoCommand = new RelayCommand<string>(SelectRangeInfo);
            EditUnitCommand = new RelayCommand(EditUnit);
            EditResolvingCommand = new RelayCommand<string>(EditResolving);
            EditHeadHeightCorrectionCommand = new RelayCommand(EditHeadHeightCorrection);
            EditFilteringCommand = new RelayCommand(EditFiltering);
            EditTareCommand = new RelayCommand(EditTare);
            EditStabilityCommand = new RelayCommand(EditStability);
            SelectSwitchTypeCommand = new RelayCommand<string>(SelectSwitchType);

            // 获取测量信息
            GetRangeInfo();
            // 加载数据位数项
            DigitsList = new List<string>() { "5", "6", "7" };
            // 加载压力开关选项
            GetSwitchInfoList();

            // Assigns RefreshTheme to the inherited RefreshThemeAction, so a theme change can
            // recolour the switch texts that were fixed when the list was built.
            RefreshThemeAction = RefreshTheme;
        }
        #endregion

        #region 命令实现
        /// <summary>
        /// 选中项
        /// </summary>
        /// <param name="rangeId">量程Id</param>
        private void SelectRangeInfo(string rangeId)
        {
            // The "switch" id only shows the switch panel; _RangeId and MeasureSetupInfo keep
            // their values, and the selection loop below still runs.
            if (string.Equals(rangeId, "switch"))
            {
                IsShowSwitchType = true;
            }
            else
            {
                // Loaded before _RangeId changes, so if this call throws, _RangeId still names the
                // previous range.
                MeasureSetupInfo = CommonData.GetMeasureSetupInfo(rangeId);
                _RangeId = rangeId;
                IsShowSwitchType = false;
            }

            // 选中项设置UI相关字段、初始化界面
            foreach (var item in RangeInfoList)
            {
                // Each item is reassigned, so the old selection clears without being tracked; if
                // no item carries this id, nothing remains selected.
                item.IsSelected = item.RangeId == rangeId;
            }
        }

        /// <summary>
        /// 获取模块、压力开关设定项信息列表
        /// </summary>
        /// <param name="rangeId">量程ID</param>
        private void GetRangeInfo(string rangeId = "")
        {
            // A null or empty argument falls back to the controller's live RangeId, as in the
            // constructor; the edit methods pass _RangeId so the same range stays current.
            _RangeId = !string.IsNullOrEmpty(rangeId) ? rangeId : ControllerAPI.GetLiveData().RangeId;

            // 获取量程总览
            var rangeOverview = ModuleAPI.GetMeasureSetupInfo(_RangeId);

            // Board type matters only for PMH modules below; it comes from a second GetLiveData
            // call.
            var boardType = ControllerAPI.GetLiveData().BoardType;

            // 新增之前先清空
            RangeInfoList.Clear();
            // With a null overview the "?." gives null, and null > 0 is false, so the cleared list
            // stays empty; the corner radius steps then do nothing.
            if (rangeOverview?.Modules.Count > 0)
            {
                for (int i = 0; i < rangeOverview.Modules.Count; i++)
                {
                    // RangeText brackets the module's lower and upper range values: for example,
                    // LRV 0 and URV 100 give "(0~100)". IsSelected comes from the module's own
                    // Selected flag, not from _RangeId.
                    var rangeItem = new RangeInfo()
                    {
                        RangeId = rangeOverview.Modules[i].RangeId,
                        RangeText = $"({rangeOverview.Modules[i].ModuleLRV.ToString()}~{rangeOverview.Modules[i].ModuleURV.ToString()})",
                        RangeUnit = rangeOverview.Modules[i].UnitTex,
                        IsSelected = rangeOverview.Modules[i].Selected,
                        PMType = rangeOverview.Modules[i].PMType
                    };

                    // 模块分类类型，不同类型UI不同
                    switch (rangeItem.PMType)
                    {
                        // Value 0 and Unknown keep the default int-module icons set in RangeInfo.
                        case (BoardPMType)0:
                            break;
                        case BoardPMType.Unknown:
                            break;
                        case BoardPMType.Controlling:
                            rangeItem.IconSource = "intModule_Range_DrawingImage";
                            rangeItem.SelectedIconSource = "intModule_White_Range_DrawingImage";
                            break;
                        case BoardPMType.PMH:
                            // PMH gets its own icons only on Liquid boards; Gas boards get the
                            // int-module pair, and any other board type keeps the defaults.
                            if (boardType == ControllerBoardType.Liquid)
                            {
                                rangeItem.IconSource = $"pmhModule_Range_DrawingImage";
                                rangeItem.SelectedIconSource = $"pmhModule_White_Range_DrawingImage";
                            }
                            else if (boardType == ControllerBoardType.Gas)
                            {
                                rangeItem.IconSource = $"intModule_Range_DrawingImage";
                                rangeItem.SelectedIconSource = $"intModule_White_Range_DrawingImage";
                            }
                            break;
                        case BoardPMType.PML:
                            rangeItem.IconSource = $"pmlModule_Range_DrawingImage";
                            rangeItem.SelectedIconSource = $"pmlModule_White_Range_DrawingImage";
                            break;
                        case BoardPMType.ExtA:
                        case BoardPMType.ExtB:
                            rangeItem.IconSource = $"extModule_Range_DrawingImage";
                            rangeItem.SelectedIconSource = $"extModule_White_Range_DrawingImage";
                            break;
                        case BoardPMType.ATM:
                        case BoardPMType.BPM:
                            rangeItem.IconSource = $"atmModule_Range_DrawingImage";
                            rangeItem.SelectedIconSource = $"atmModule_White_Range_DrawingImage";
                            break;
                    }
                    // Each item is added after its icons are set, so the list never shows an item
                    // with a half-set icon pair.
                    RangeInfoList.Add(rangeItem);
                }
            }

            // 只有1个项时圆角设置为4,4,4,4 多项时首项设置为4,4,0,0 最后一项设置为0,0,4,4
            if (RangeInfoList.Count == 1)
            {
                // A single item rounds all four corners.
                RangeInfoList[0].StrCornerRadius = "4,4,4,4";
            }
            else if (RangeInfoList.Count > 1)
            {
                // With three items, the first gets "4,4,0,0", the middle keeps "0,0,0,0" and the
                // last gets "0,0,4,4"; with two items, each gets one rounded end.
                RangeInfoList[0].StrCornerRadius = "4,4,0,0";
                RangeInfoList[RangeInfoList.Count - 1].StrCornerRadius = "0,0,4,4";
                // Only the multi-item case hides the switch panel; with zero or one item,
                // IsShowSwitchType keeps its current value.
                IsShowSwitchType = false;
            }

            // 获取当前测量信息
            MeasureSetupInfo = CommonData.GetMeasureSetupInfo(_RangeId);
        }

        /// <summary>
        /// 获取压力开关类型文字
        /// </summary>
        /// <returns></returns>
        private string GetSwitchTypeText(SwitchCategory category)
        {
            // Any category other than the three handled cases reaches default and returns an empty
            // string.
            string strContent = string.Empty;
            switch (category)
            {
                case SwitchCategory.Machine:
                    strContent = LanguageHelper.LanguageResource["MechanicalSwitch"];
                    break;
                case SwitchCategory.Electronic_NPN:
                    strContent = LanguageHelper.LanguageResource["ElectronicSwitchNPN"];
                    break;
                case SwitchCategory.Electronic_PNP:
                    strContent = LanguageHelper.LanguageResource["ElectronicSwitchPNP"];
                    break;
                default:
                    break;
            }
            return strContent;
        }
        /// <summary>
        /// 设置单位
        /// </summary>
        private void EditUnit()
        {
            // Same flow as the range window's unit edit, but bound to _RangeId; only a true dialog
            // result leads to the module call.
            SelectUnitWindow window = new SelectUnitWindow(_RangeId, int.MinValue, true);
            if (window.ShowDialog() == true)
            {
                // 设置模块单位
                bool result = ModuleAPI.SetRangeUnit(_RangeId, (window.DataContext as SelectUnitViewModel).SelectUnitID);
                // 设置失败弹窗
                if (result == false)
                {
                    LanguageResource languageResource = LanguageHelper.LanguageResource;
                    InformationDialog dialog = new InformationDialog(languageResource["Setting"], CombineMultiLanguage(new List<string>() { languageResource["Setting"], languageResource["Failed"] }), false);
                    // A failed set leaves RangeInfoList and MeasureSetupInfo as they were; a
                    // success rebuilds the whole list, with selection taken again from the
                    // modules' Selected flags.
                    dialog.ShowDialog();
                }
                else
                {
                    // 更新
                    GetRangeInfo(_RangeId);
                }
            }
        }
        /// <summary>
        /// Has a public setter, unlike the other command properties, which are only assigned in the
        /// constructor.
        /// </summary>
        public IRelayCommand<string> EditResolvingCommand { get; set; }

        /// <summary>
        /// 设置分辨率
        /// </summary>
        /// <param name="resolving">分辨率</param>
        private void EditResolving(string resolving)
        {
            // 设置模块分辨率
            bool result = ModuleAPI.SetRangeResolution(_RangeId, int.Parse(resolving));
            // 设置失败弹窗
            if (result == false)
            {
                // Shown when SetRangeResolution returns false; int.Parse has already run, so a
                // non-numeric parameter throws before reaching this point.
                LanguageResource languageResource = LanguageHelper.LanguageResource;
                InformationDialog dialog = new InformationDialog(languageResource["Setting"], CombineMultiLanguage(new List<string>() { languageResource["Setting"], languageResource["Failed"] }), false);
                dialog.ShowDialog();
            }
            else
            {
                // 更新
                GetRangeInfo(_RangeId);
            }
        }

        /// <summary>
        /// 设置探头高度修正
        /// </summary>
        private void EditHeadHeightCorrection()
        {
            // This window gets no range id; a true result reloads RangeInfoList and
            // MeasureSetupInfo for _RangeId.
            HeadHeightSettingWindow window = new HeadHeightSettingWindow();
            if (window.ShowDialog() == true)
            {
                // 更新
                GetRangeInfo(_RangeId);
            }
        }

        /// <summary>
        /// 设置滤波
        /// </summary>
        private void EditFiltering()
        {
            // Same as EditHeadHeightCorrection: no module call here, only a full reload after a
            // true dialog result.
            FilteringSettingWindow window = new FilteringSettingWindow();
            if (window.ShowDialog() == true)
            {
                // 更新
                GetRangeInfo(_RangeId);
            }
        }

        /// <summary>
        /// 设置去皮
        /// </summary>
        private void EditTare()
        {
            // A false or null dialog result skips the reload entirely.
            TareSettingWindow window = new TareSettingWindow();
            if (window.ShowDialog() == true)
            {
                // 更新
                GetRangeInfo(_RangeId);
            }
        }

        /// <summary>
        /// 设置稳定性
        /// </summary>
        private void EditStability()
        {
            // After a true result, GetRangeInfo rebuilds the list, so item icons, radii and
            // selection are all recomputed.
            MeasureStabilityWindow window = new MeasureStabilityWindow();
            if (window.ShowDialog() == true)
            {
                // 更新
                GetRangeInfo(_RangeId);
            }
        }

        /// <summary>
        /// The parameter must equal one of the tags "1", "2" or "3" to match an item; any other
        /// value leaves every item unchecked and makes no service call.
        /// </summary>
        public IRelayCommand<string> SelectSwitchTypeCommand { get; private set; }
        /// <summary>
        /// 选择压力开关类型
        /// </summary>
        /// <param name="type">类型1，机械，2，电子PNP 3电子NPN</param>
        private void SelectSwitchType(string type)
        {
            //设置压力开关类型
            foreach (var item in SwitchInfoList)
            {
                // Non-matching items fall to the else branch and are unchecked whatever the
                // service call returns, so after a failed call no item may be checked.
                if (string.Equals(type, item.Tag))
                {
                    // For example, parameter "2" matches the PNP item and sends Electronic_PNP; a
                    // tag other than "2" or "3" sends Machine.
                    var switchType = string.Equals("3", item.Tag) ? SwitchCategory.Electronic_NPN : string.Equals("2", item.Tag) ? SwitchCategory.Electronic_PNP : SwitchCategory.Machine;
                    // The item is checked and highlighted only when this returns true; on false
                    // the failure dialog uses the "Tip" title.
                    var result = ServiceAPI.SetPressureSwitchCategory(switchType);
                    if (!result)
                    {
                        LanguageResource languageResource = LanguageHelper.LanguageResource;
                        InformationDialog dialog = new InformationDialog(languageResource["Tip"], CombineMultiLanguage(new List<string>() { languageResource["Setting"], languageResource["Failed"] }), false);
                        dialog.ShowDialog();
                    }
                    else
                    {
                        item.IsChecked = true;
                        item.SwitchTextColor = "#0053DE";
                        // The range entry with id "switch", if present, shows the localized switch
                        // type name as its RangeText; without such an entry this step is skipped.
                        var rangeInfo = RangeInfoList.FirstOrDefault(o => o.RangeId == "switch");
                        if (rangeInfo != null) rangeInfo.RangeText = GetSwitchTypeText(switchType);
                    }
                }
                else
                {
                    item.IsChecked = false;
                    // Unchecked text follows the current theme so it stays readable on dark and
                    // light backgrounds.
                    item.SwitchTextColor = UserConfig.Instance.Theme == ThemeType.ThemeDark ? "#F7F7F7" : "#111111";
                }
            }
        }

        /// <summary>
        /// 获取压力开关列表
        /// </summary>
        private void GetSwitchInfoList()
        {
            #region 设置上边框半径及图片路径
            var languageResource = LanguageHelper.LanguageResource;
            // The initially checked item comes from the controller's live PressureSwitchCategory;
            // a category other than the three listed leaves all items unchecked.
            var switchCategory = ControllerAPI.GetLiveData().PressureSwitchCategory;
            // Clearing first keeps the list at exactly three items if this method runs again.
            SwitchInfoList.Clear();
            // 机械开关
            SwitchInfoList.Add(new SwitchInfo()
            {
                Tag = "1",
                SwitchText = languageResource["MechanicalSwitch"],
                SwitchTextColor = switchCategory == SwitchCategory.Machine ? "#0053DE" : UserConfig.Instance.Theme == ThemeType.ThemeDark ? "#F7F7F7" : "#111111",
                IsChecked = switchCategory == SwitchCategory.Machine,
                SwitchImageSource = "mechanicalSwitch_MeasureSetting_DrawingImage",
                StrCornerRadius = "8,8,0,0",
                IsShowSplitLine = true
            });
            // PNP电子开关
            SwitchInfoList.Add(new SwitchInfo()
            {
                Tag = "2",
                SwitchText = languageResource["ElectronicSwitchPNP"],
                SwitchTextColor = switchCategory == SwitchCategory.Electronic_PNP ? "#0053DE" : UserConfig.Instance.Theme == ThemeType.ThemeDark ? "#F7F7F7" : "#111111",
                IsChecked = switchCategory == SwitchCategory.Electronic_PNP,
                SwitchImageSource = "electronicSwitchPNP_MeasureSetting_DrawingImage",
                StrCornerRadius = "0,0,0,0",
                IsShowSplitLine = true
            });
            // NPN电子开关
            SwitchInfoList.Add(new SwitchInfo()
            {
                Tag = "3",
                SwitchText = languageResource["ElectronicSwitchNPN"],
                SwitchTextColor = switchCategory == SwitchCategory.Electronic_NPN ? "#0053DE" : UserConfig.Instance.Theme == ThemeType.ThemeDark ? "#F7F7F7" : "#111111",
                IsChecked = switchCategory == SwitchCategory.Electronic_NPN,
                SwitchImageSource = "electronicSwitchNPN_MeasureSetting_DrawingImage",
                StrCornerRadius = "0,0,8,8",
                IsShowSplitLine = false
            });
            #endregion
        }
        /// <summary>
        /// 刷新主题
        /// </summary>
        private void RefreshTheme()
        {
            // The items are taken from the DeepClone result cast back to
            // ObservableCollection<SwitchInfo>; the collection is then emptied and refilled, so
            // afterwards it holds those items rather than the previous instances.
            var tempList = ((ObservableCollection<SwitchInfo>)SwitchInfoList.DeepClone()).ToList();
            SwitchInfoList.Clear();
            foreach (var item in tempList)
            {
                // The checked state is kept as is; only the text colour is recomputed for the
                // current theme.
                if (item.IsChecked)
                    item.SwitchTextColor = "#0053DE";
                else
                    item.SwitchTextColor = UserConfig.Instance.Theme == ThemeType.ThemeDark ? "#F7F7F7" : "#111111";
                SwitchInfoList.Add(item);
            }
        }
        #region 命令属性
        /// <summary>
        /// 选择配置信息
        /// </summary>
        public IRelayCommand<string> SelectRangeInfoCommand { get; private set; }
        /// <summary>
        /// 设置单位
        /// </summary>
        public ICommand EditUnitCommand { get; private set; }
   

        /// <summary>
        /// 设置探头高度修正
        /// </summary>
        public ICommand EditHeadHeightCorrectionCommand { get; private set; }
        /// <summary>
        /// 设置滤波
        /// </summary>
        public ICommand EditFilteringCommand { get; private set; }
        /// <summary>
        /// 设置去皮
        /// </summary>
        public ICommand EditTareCommand { get; private set; }
        /// <summary>
        /// 设置稳定性
        /// </summary>
        public ICommand EditStabilityCommand { get; private set; }
        #endregion
        #endregion
    }
}
