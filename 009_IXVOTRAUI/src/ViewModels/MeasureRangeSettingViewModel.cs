/*
 * Backs a settings window for one instrument range. It keeps the NngControlPMRange it was built
 * from and loads that range's MeasureSetupInfo through CommonData. It exposes commands that change
 * the unit, resolution, probe height correction, filtering, tare and stability. Unit and
 * resolution changes go straight to ModuleAPI, and a localized failure dialog appears when the
 * call returns false; the other four open their own settings window. After any successful change,
 * MeasureSetupInfo is reloaded by the same RangeId and Title is rebuilt from the fresh RangeText.
 */
namespace IXVOTRA.UI.ViewModels
{
    using CommunityToolkit.Mvvm.Input;
    using Configuration;
    using Framework;
    using IXVOTRA.Common.Enum;
    using IXVOTRA.NngClient.API.Module;
    using IXVOTRA.NngComm.BusinessModel;
    using IXVOTRA.NngComm.BusinessModel.Module;
    using IXVOTRA.UI.MasterStyle;
    using IXVOTRA.UI.Views;
    using SkiaSharp;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Windows.Input;
    using Xmas12.Core.Switch;

    /// <summary>
    /// 控制器测量设置View模型
    /// </summary>
    public class MeasureRangeSettingViewModel : WindowViewModelBase
    {

        #region 模块字段及属性

        /// <summary>
        /// Empty until the constructor joins the localized "InstrumentRange" and "Colon" texts with
        /// the range text.
        /// </summary>
        private string _Title = string.Empty;
        /// <summary>
        /// The range passed to the constructor; every later reload and module call uses its
        /// RangeId, so it must be set before any command can run.
        /// </summary>
        private NngControlPMRange _Range;

        private MeasureSetupInfo _MeasureSetupInfo;
        /// <summary>
        /// 测量设置信息
        /// </summary>
        public MeasureSetupInfo MeasureSetupInfo
        {
            get { return _MeasureSetupInfo; }
            set { this.SetProperty(ref _MeasureSetupInfo, value); }
        }

        /// <summary>
        /// Holds the ints 5, 6 and 7, the same type EditResolvingCommand takes as its parameter.
        /// </summary>
        private ObservableCollection<int> _DigitsList;
        /// <summary>
        /// 设置数据位数的数据源
        /// </summary>
        public ObservableCollection<int> DigitsList
        {
            get { return _DigitsList; }
            set { this.SetProperty(ref _DigitsList, value); }
        }

        public string Title
        {
            get { return _Title; }
            set { this.SetProperty(ref _Title, value); }
        }
        #endregion

        /// <summary>
        /// 从NngControlPMRange初始化
        /// </summary>
        /// <param name="range"></param>
        public MeasureRangeSettingViewModel(NngControlPMRange range)
        {
            // EditResolvingCommand receives the chosen digit count as an int; the other five
            // commands take no parameter.
            EditUnitCommand = new RelayCommand(EditUnit);
            EditResolvingCommand = new RelayCommand<int>(EditResolving);
            EditHeadHeightCorrectionCommand = new RelayCommand(EditHeadHeightCorrection);
            EditFilteringCommand = new RelayCommand(EditFiltering);
            EditTareCommand = new RelayCommand(EditTare);
            EditStabilityCommand = new RelayCommand(EditStability);

            LanguageResource languageResource = LanguageHelper.LanguageResource;
            // Built from the argument's RangeText before _Range is assigned; every later refresh
            // builds Title from MeasureSetupInfo.RangeText instead, since _Range itself is never
            // reloaded.
            Title = CombineMultiLanguage(new List<string>() { languageResource["InstrumentRange"], languageResource["Colon"], range.RangeText });
            // Must come before the MeasureSetupInfo load below, which reads _Range.RangeId and
            // would throw a NullReferenceException while _Range is still null.
            this._Range = range;
            // 获取当前测量信息
            this.MeasureSetupInfo = CommonData.GetMeasureSetupInfo(_Range.RangeId);
            // 设置数据位数的数据源
            DigitsList = new ObservableCollection<int>() { 5, 6, 7 };
        }

        #region 命令实现

        /// <summary>
        /// 设置范围单位
        /// </summary>
        private void EditUnit()
        {
            // ShowDialog returns bool?, so a window closed with false or null changes nothing;
            // only an explicit true goes on to the module call.
            SelectUnitWindow window = new SelectUnitWindow(_Range.RangeId, int.MinValue, true);
            // On confirmation the unit id is read from the dialog's DataContext through an "as"
            // cast to SelectUnitViewModel; any other DataContext type yields null and the property
            // read throws.
            if (window.ShowDialog() == true)
            {
                // 设置模块单位
                bool result = ModuleAPI.SetRangeUnit(_Range.RangeId, (window.DataContext as SelectUnitViewModel).SelectUnitID);
                // 设置失败弹窗
                if (result == false)
                {
                    LanguageResource languageResource = LanguageHelper.LanguageResource;
                    // The message joins the localized "Setting" and "Failed" strings;
                    // MeasureSetupInfo and Title keep their previous values on this path.
                    InformationDialog dialog = new InformationDialog(languageResource["Setting"], CombineMultiLanguage(new List<string>() { languageResource["Setting"], languageResource["Failed"] }), false);
                    dialog.ShowDialog();
                }
                else
                {
                    // 刷新测量设置信息
                    this.MeasureSetupInfo = CommonData.GetMeasureSetupInfo(_Range.RangeId);
                    // Rebuilt from the reloaded info rather than from _Range, whose RangeText is
                    // not updated after construction.
                    Title = CombineMultiLanguage(new List<string>() { LanguageHelper.LanguageResource["InstrumentRange"], LanguageHelper.LanguageResource["Colon"], MeasureSetupInfo.RangeText });
                }

            }
        }
        /// <summary>
        /// 设置测量分辨率
        /// </summary>
        public IRelayCommand<int> EditResolvingCommand { get; set; }

        /// <summary>
        /// 设置测量分辨率
        /// </summary>
        private void EditResolving(int resolving)
        {
            // 设置模块分辨率
            bool result = ModuleAPI.SetRangeResolution(_Range.RangeId, resolving);
            // 设置失败弹窗
            if (result == false)
            {
                // Same failure dialog as EditUnit; the resolution value was sent to the module as
                // the raw command parameter, with no range check here.
                LanguageResource languageResource = LanguageHelper.LanguageResource;
                InformationDialog dialog = new InformationDialog(languageResource["Setting"], CombineMultiLanguage(new List<string>() { languageResource["Setting"], languageResource["Failed"] }), false);
                dialog.ShowDialog();
            }
            else
            {
                // 刷新测量设置信息
                this.MeasureSetupInfo = CommonData.GetMeasureSetupInfo(_Range.RangeId);
                // Reloading after a successful set makes the bound MeasureSetupInfo reflect the
                // resolution the module now reports.
                Title = CombineMultiLanguage(new List<string>() { LanguageHelper.LanguageResource["InstrumentRange"], LanguageHelper.LanguageResource["Colon"], MeasureSetupInfo.RangeText });
            }

        }
        /// <summary>
        /// 设置探头高度修正
        /// </summary>
        private void EditHeadHeightCorrection()
        {
            // This window gets no range id; this method only reloads by _Range.RangeId when the
            // dialog returns true, and does nothing on false or null.
            HeadHeightSettingWindow window = new HeadHeightSettingWindow();
            if (window.ShowDialog() == true)
            {
                // 刷新测量设置信息
                this.MeasureSetupInfo = CommonData.GetMeasureSetupInfo(_Range.RangeId);
                Title = CombineMultiLanguage(new List<string>() { LanguageHelper.LanguageResource["InstrumentRange"], LanguageHelper.LanguageResource["Colon"], MeasureSetupInfo.RangeText });
            }
        }

        /// <summary>
        /// 设置滤波
        /// </summary>
        private void EditFiltering()
        {
            // Same pattern as EditHeadHeightCorrection: no module call here, only a reload after a
            // true dialog result.
            FilteringSettingWindow window = new FilteringSettingWindow();
            if (window.ShowDialog() == true)
            {
                // 刷新测量设置信息
                this.MeasureSetupInfo = CommonData.GetMeasureSetupInfo(_Range.RangeId);
                Title = CombineMultiLanguage(new List<string>() { LanguageHelper.LanguageResource["InstrumentRange"], LanguageHelper.LanguageResource["Colon"], MeasureSetupInfo.RangeText });
            }
        }
        /// <summary>
        /// 设置去皮
        /// </summary>
        private void EditTare()
        {
            // The tare window does its own work; a true result triggers the same reload of
            // MeasureSetupInfo and Title.
            TareSettingWindow window = new TareSettingWindow();
            if (window.ShowDialog() == true)
            {
                // 刷新测量设置信息
                this.MeasureSetupInfo = CommonData.GetMeasureSetupInfo(_Range.RangeId);
                Title = CombineMultiLanguage(new List<string>() { LanguageHelper.LanguageResource["InstrumentRange"], LanguageHelper.LanguageResource["Colon"], MeasureSetupInfo.RangeText });
            }
        }

        /// <summary>
        /// 设置稳定性
        /// </summary>
        private void EditStability()
        {
            // A false or null dialog result leaves MeasureSetupInfo and Title untouched.
            MeasureStabilityWindow window = new MeasureStabilityWindow();
            if (window.ShowDialog() == true)
            {
                // 刷新测量设置信息
                this.MeasureSetupInfo = CommonData.GetMeasureSetupInfo(_Range.RangeId);
                Title = CombineMultiLanguage(new List<string>() { LanguageHelper.LanguageResource["InstrumentRange"], LanguageHelper.LanguageResource["Colon"], MeasureSetupInfo.RangeText });
            }
        }

        #region 命令属性

        /// <summary>
        /// 设置测量范围单位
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
