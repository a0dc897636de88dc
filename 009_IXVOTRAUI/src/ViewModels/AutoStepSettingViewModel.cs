/*
 * Edits the auto-step settings in a WPF view model: cycle count, interval, dwell time, step mode,
 * trip mode, range and pressure point list. The constructor builds the mode lists, loads the
 * controller's ranges and then the stored option through APPAPI into the shared AutoStep model.
 * Each edit command opens a keyboard or window, writes the result into AutoStep and usually calls
 * GetPointList, which asks APPAPI to recalculate the points for the current mode, range and unit.
 * The private fields _StepLower and _StepUpper are recomputed by RefreshStepValueLimit and bound
 * the keyboards. Save writes AutoStep back over a freshly read option and closes the window on
 * success.
 */
using CommunityToolkit.Mvvm.Input;
using Configuration;
using Framework;
using MaterialDesignThemesBase;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngComm.BusinessModel;
using IXVOTRA.NngComm.BusinessModel.APP;
using IXVOTRA.UI.MasterStyle;
using IXVOTRA.UI.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace IXVOTRA.UI.ViewModels
{
    /// <summary>
    /// Holds the editing state for one settings window; the AutoStep instance is the single model
    /// that every edit method and SaveAutoStepInfo read and write.
    /// </summary>
    public class AutoStepSettingViewModel : WindowViewModelBase
    {
        #region ICommands
        /// <summary>
        /// Each command is a CommunityToolkit RelayCommand bound to a parameterless private method
        /// below.
        /// </summary>
        public ICommand EditCycleCountCommand { get; private set; }
        public ICommand EditCycleIntervalCommand { get; private set; }
        public ICommand EditDwellTimeCommand { get; private set; }
        public ICommand EditPointCountCommand { get; private set; }
        public ICommand EditPercentageValueCommand { get; private set; }
        public ICommand EditStepValueCommand { get; private set; }
        public ICommand EditRangeCommand { get; private set; }
        public ICommand EditSetPointsCommand { get; private set; }
        public ICommand SelectRangeCommand { get; private set; }
        #endregion

        #region 变量
        /// <summary>
        /// Upper limit on generated points, 21 until GetAutoStepInfo replaces it with
        /// option.PointCountUpper; RefreshStepValueLimit derives the step bounds from it.
        /// </summary>
        private int _PointCountMax = 21;
        /// <summary>
        /// Pressure unit id passed to the point calculation and to SetCustomAutoStepPoints; stays
        /// -1 until GetAutoStepInfo loads option.PUnitId.
        /// </summary>
        private int _PUnitId = -1;
        /// <summary>
        /// Unit text appended to step values and range descriptions, replaced by option.PUnitName
        /// when the option is loaded.
        /// </summary>
        private string _PUnit = "kPa";

        /// <summary>
        /// Divisor used by RefreshStepValueLimit, always reset there to _PointCountMax - 1 before
        /// use.
        /// </summary>
        private double _Step = 20;
        /// <summary>
        /// Bounds for the point count, percentage and step value keyboards; they only change in
        /// RefreshStepValueLimit, and for the custom mode they keep whatever the previous mode
        /// left.
        /// </summary>
        private double _StepLower = 0;
        private double _StepUpper = 0;

        /// <summary>
        /// Manual or automatic range choice, loaded from the option, changed by SelectCurrentRange,
        /// passed to every point calculation and saved.
        /// </summary>
        private RangeSelectionMode _RangeSelectionMode;
        #endregion

        #region 属性
        public AutoStepModel AutoStep
        {
            get { return _AutoStep; }
            set
            {
                SetProperty(ref _AutoStep, value, "AutoStep");
            }
        }
        private AutoStepModel _AutoStep = new AutoStepModel();

        public ObservableCollection<StepModeInfo> StepModeList
        {
            get { return _StepModeList; }
            set
            {
                SetProperty(ref _StepModeList, value, "StepModeList");
            }
        }
        private ObservableCollection<StepModeInfo> _StepModeList = new ObservableCollection<StepModeInfo>();

        /// <summary>
        /// Setting this marks the matching entry selected, recalculates points and then recomputes
        /// the step limits, so any assignment triggers a call to APPAPI.
        /// </summary>
        public StepModeInfo CurrentStepMode
        {
            get { return _CurrentStepMode; }
            set
            {
                // RefreshStepMode runs before RefreshStepValueLimit, so the point calculation uses
                // the step value as it was, before the value-mode clamp is applied.
                SetProperty(ref _CurrentStepMode, value, "CurrentStepMode");
                RefreshStepMode();
                RefreshStepValueLimit();
            }
        }
        private StepModeInfo _CurrentStepMode = new StepModeInfo();

        /// <summary>
        /// 当前参数项是否可以设置(远程配置)
        /// </summary>
        public bool IsCanSetting
        {
            get { return _IsCanSetting; }
            set
            {
                SetProperty(ref _IsCanSetting, value, "IsCanSetting");
            }
        }
        /// <summary>
        /// Every Edit method except SelectCurrentRange, and Save, return at once when this is
        /// false.
        /// </summary>
        private bool _IsCanSetting = true;

        public List<StepTripMode> TripModeList
        {
            get { return _TripModeList; }
            set
            {
                SetProperty(ref _TripModeList, value, "TripModeList");
            }
        }
        /// <summary>
        /// Filled in the constructor from StepTripMode.GetTypeList; the chosen trip mode lives in
        /// AutoStep.CurrentTripMode, not here.
        /// </summary>
        private List<StepTripMode> _TripModeList;

        /// <summary>
        /// 量程列表
        /// </summary>
        public List<StepRangeInfo> RangeList
        {
            get { return _RangeList; }
            set
            {
                SetProperty(ref _RangeList, value, "RangeList");
            }
        }
        /// <summary>
        /// Flat list of all ranges of all modules; stays null when the controller reports no range
        /// info or no modules.
        /// </summary>
        private List<StepRangeInfo> _RangeList;

        /// <summary>
        /// 所选当前量程
        /// </summary>
        public StepRangeInfo SelectRange
        {
            get { return _SelectRange; }
            set
            {
                SetProperty(ref _SelectRange, value, "SelectRange");
            }
        }
        /// <summary>
        /// Its RangeIndex goes into every point calculation and into the saved option; GetPointList
        /// does nothing while it is null.
        /// </summary>
        private StepRangeInfo _SelectRange;

        /// <summary>
        /// 量程模式图标
        /// </summary>
        public string RangeModeIconSource
        {
            get { return _RangeModeIconSource; }
            set
            {
                SetProperty(ref _RangeModeIconSource, value, "RangeModeIconSource");
            }
        }
        private string _RangeModeIconSource = "manualRange_AutoStep_DrawingImage";

        /// <summary>
        /// 量程单位图标
        /// </summary>
        public string RangeSelectIconSource
        {
            get { return _RangeSelectIconSource; }
            set
            {
                SetProperty(ref _RangeSelectIconSource, value, "RangeSelectIconSource");
            }
        }
        private string _RangeSelectIconSource = "intModule_Black_Range_DrawingImage";

        /// <summary>
        /// 自定义点数
        /// </summary>
        public int CustomPointCount
        {
            get { return _CustomPointCount; }
            set
            {
                SetProperty(ref _CustomPointCount, value, "CustomPointCount");
            }
        }
        /// <summary>
        /// Number of points in the last loaded or successfully calculated list.
        /// </summary>
        private int _CustomPointCount = 0;
        #endregion 

        #region 构造函数
        /// <summary>
        /// The order matters: RefreshSelectRange must set SelectRange before GetAutoStepInfo
        /// assigns CurrentStepMode, because that setter ends in GetPointList, which returns early
        /// without a selected range.
        /// </summary>
        public AutoStepSettingViewModel()
        {
            EditCycleCountCommand = new RelayCommand(EditCycleCount);
            EditCycleIntervalCommand = new RelayCommand(EditCycleInterval);
            EditDwellTimeCommand = new RelayCommand(EditDwellTime);
            EditPointCountCommand = new RelayCommand(EditPointCount);
            EditPercentageValueCommand = new RelayCommand(EditPercentageValue);
            EditStepValueCommand = new RelayCommand(EditStepValue);
            EditRangeCommand = new RelayCommand(EditRange);
            EditSetPointsCommand = new RelayCommand(EditSetPoints);
            SelectRangeCommand = new RelayCommand(SelectCurrentRange);

            // The switch cases 1 to 4 pick the icon pair for each mode; an entry with another Id
            // is still added but has no icons.
            List<StepMode> stepmodes = StepMode.GetTypeList();
            for (int i = 0; i < stepmodes.Count; i++)
            {
                StepModeInfo info = new StepModeInfo();
                info.StepMode = stepmodes[i];
                switch (stepmodes[i].Id)
                {
                    case 1:
                        info.IconSource = "stepPoint_AutoStep_DrawingImage";
                        info.SelectedIconSource = "stepPointWhite_AutoStep_DrawingImage";
                        break;
                    case 2:
                        info.IconSource = "percentage_AutoStep_DrawingImage";
                        info.SelectedIconSource = "percentageWhite_AutoStep_DrawingImage";
                        break;
                    case 3:
                        info.IconSource = "engineeringUnit_AutoStep_DrawingImage";
                        info.SelectedIconSource = "engineeringUnitWhite_AutoStep_DrawingImage";
                        break;
                    case 4:
                        info.IconSource = "custom_AutoStep_DrawingImage";
                        info.SelectedIconSource = "customWhite_AutoStep_DrawingImage";
                        break;
                    default:
                        break;
                }
                // GetAutoStepInfo indexes this list as 0 Point, 1 Percent, 2 Value, 3 Custom, so
                // the order returned by GetTypeList must match those positions.
                StepModeList.Add(info);
            }

            TripModeList = StepTripMode.GetTypeList();

            RefreshSelectRange();
            GetAutoStepInfo();
        }
        #endregion 

        #region 函数
        /// <summary>
        /// 刷新所选量程
        /// </summary>
        private void RefreshSelectRange()
        {
            // Rebuilds RangeList from every module's ranges and picks the controller-selected one;
            // afterwards sets the range icon from the live board type and theme.
            NngControlRangeInfo range = ControllerAPI.GetRangeInfo();
            // With no range info or no modules, RangeList and SelectRange keep their previous
            // values.
            if (null != range && range.Modules.Count > 0)
            {
                RangeList = new List<StepRangeInfo>();
                for (int i = 0; i < range.Modules.Count; i++)
                {
                    for (int j = 0; j < range.Modules[i].Ranges.Count; j++)
                    {
                        StepRangeInfo item = new StepRangeInfo();
                        item.RangeIndex = range.Modules[i].Ranges[j].ControlRangeIndex;
                        item.RangeText = range.Modules[i].Ranges[j].RangeText;
                        RangeList.Add(item);
                        // If several ranges report IsSelected, the last one in module order wins;
                        // if none does, SelectRange is left unchanged.
                        if (range.Modules[i].Ranges[j].IsSelected)
                            SelectRange = item;
                    }
                }
            }

            // The black theme gets the white icon variant; board types not listed keep the
            // previous icon.
            var live = ControllerAPI.GetLiveData();
            switch (live.ControllerPMType)
            {
                case BoardPMType.Unknown:
                case BoardPMType.Controlling:
                    RangeSelectIconSource = UserConfig.Instance.Theme == ThemeType.Black ? "intModule_White_Range_DrawingImage" : "intModule_Range_DrawingImage";
                    break;
                // For a PMH board the icon also depends on the board medium; a board that is
                // neither liquid nor gas leaves the icon unchanged.
                case BoardPMType.PMH:
                    if (live.BoardType == ControllerBoardType.Liquid)
                    {
                        RangeSelectIconSource = UserConfig.Instance.Theme == ThemeType.Black ? "pmhModule_White_Range_DrawingImage" : "pmhModule_Range_DrawingImage";
                    }
                    else if (live.BoardType == ControllerBoardType.Gas)
                    {
                        RangeSelectIconSource = UserConfig.Instance.Theme == ThemeType.Black ? "intModule_White_Range_DrawingImage" : "intModule_Range_DrawingImage";
                    }
                    break;
                case BoardPMType.PML:
                    RangeSelectIconSource = UserConfig.Instance.Theme == ThemeType.Black ? "pmlModule_White_Range_DrawingImage" : "pmlModule_Range_DrawingImage";
                    break;
                case BoardPMType.ExtA:
                case BoardPMType.ExtB:
                    RangeSelectIconSource = UserConfig.Instance.Theme == ThemeType.Black ? "extModule_White_Range_DrawingImage" : "extModule_Range_DrawingImage";
                    break;
                case BoardPMType.ATM:
                case BoardPMType.BPM:
                    RangeSelectIconSource = UserConfig.Instance.Theme == ThemeType.Black ? "atmModule_White_Range_DrawingImage" : "atmModule_Range_DrawingImage";
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 刷新所选步进模式
        /// </summary>
        private void RefreshStepMode()
        {
            // Exactly the entries whose Id equals the current mode's Id are marked selected, and
            // the matched one becomes AutoStep.StepModeInfo, which GetPointValueColor reads.
            for (int i = 0; i < StepModeList.Count; i++)
            {
                if (StepModeList[i].StepMode.Id == CurrentStepMode.StepMode.Id)
                {
                    StepModeList[i].IsSelected = true;
                    AutoStep.StepModeInfo = StepModeList[i];
                }
                else
                {
                    StepModeList[i].IsSelected = false;
                }
            }

            // Runs after StepModeInfo is updated so the colors of the recalculated points follow
            // the new mode.
            GetPointList();
        }

        /// <summary>
        /// 获取步进设置信息
        /// </summary>
        private void GetAutoStepInfo()
        {
            // Loads the stored option and points and copies them into AutoStep and the private
            // fields.
            NngAutoStepSettting autoStep = APPAPI.GetAutoStepOption();
            NngAutoStepOption option = autoStep.AutoStepOption;
            NngAutoStepPointCollections points = autoStep.AutoStepPoints;
            LanguageResource lang = LanguageHelper.LanguageResource;

            AutoStep.PType = option.PType;

            // Assigning CurrentStepMode here already runs GetPointList and RefreshStepValueLimit,
            // but with the default _PUnitId, _PointCountMax and _RangeSelectionMode and before
            // AutoStep.Range is loaded; the assignments below then overwrite the point list and
            // limits.
            switch (option.StepMode)
            {
                case IXVOTRA.Common.Enum.StepMode.Point:
                    CurrentStepMode = StepModeList[0];
                    break;
                case IXVOTRA.Common.Enum.StepMode.Percent:
                    CurrentStepMode = StepModeList[1];
                    break;
                case IXVOTRA.Common.Enum.StepMode.Value:
                    CurrentStepMode = StepModeList[2];
                    break;
                case IXVOTRA.Common.Enum.StepMode.Custom:
                    CurrentStepMode = StepModeList[3];
                    break;
                default:
                    break;
            }

            // An unknown travel mode leaves CurrentTripMode and TripModeText as they were.
            switch (option.TravelMode)
            {
                case TravelMode.RoundTrip:
                    AutoStep.CurrentTripMode = StepTripMode.Round;
                    AutoStep.TripModeText = lang["RoundTrip"];
                    break;
                case TravelMode.OneWay:
                    AutoStep.CurrentTripMode = StepTripMode.Single;
                    AutoStep.TripModeText = lang["OneWay"];
                    break;
                default:
                    break;
            }

            AutoStep.CycleCount = option.Cycles;
            // Zero cycles is shown as "+∞", the same rule EditCycleCount applies.
            AutoStep.CycleCountText = option.Cycles == 0 ? "+∞" : option.Cycles.ToString();
            AutoStep.CycleInterval = option.CyclesIntervalTimeSeconds;
            AutoStep.CycleIntervalText = option.CyclesIntervalTimeSeconds.ToString() + " s";
            AutoStep.DwellTime = option.DwellTimeSeconds;
            AutoStep.DwellTimeText = option.DwellTimeSeconds.ToString() + " s";
            AutoStep.PointCount = option.PointCount;
            AutoStep.PercentageValue = option.PercentValue;
            AutoStep.PercentageValueText = option.PercentValue.ToString() + " %";
            AutoStep.StepValue = option.StepValue;
            // The unit is appended without a space here, while EditStepValue inserts one.
            AutoStep.StepValueText = option.StepValue.ToString() + option.PUnitName;
            AutoStep.Range.Lower = option.RangeLower;
            AutoStep.Range.Upper = option.RangeUpper;
            AutoStep.Range.Symbol = option.PUnitName;
            AutoStep.Range.RefreshDesc();
            AutoStep.CustomPointLower = option.ControlRangeLower;
            AutoStep.CustomPointUpper = option.ControlRangeUpper;

            // Rebuilds the list from the stored points, replacing whatever the earlier
            // GetPointList produced; numbering is one-based, so three points become "1", "2", "3",
            // and the text is joined like "0; 50; 100".
            AutoStep.PointList = new ObservableCollection<StepPointInformation>();
            List<string> pointListInfo = new List<string>();
            for (int i = 0; i < points.Points.Count; i++)
            {
                AutoStep.PointList.Add
                (
                    new StepPointInformation()
                    {
                        PointIndex = (i + 1).ToString(),
                        PointValue = points.Points[i].PointValue.ToString(),
                        PointValueColor = GetPointValueColor(points.Points[i].IsEnable)
                    }
                );
                pointListInfo.Add(points.Points[i].PointValue.ToString());
            }

            CustomPointCount = AutoStep.PointList.Count;

            AutoStep.PointListText = string.Join("; ", pointListInfo.ToArray());

            _PointCountMax = option.PointCountUpper;
            _PUnit = option.PUnitName;
            _PUnitId = option.PUnitId;

            // Runs again now that _PointCountMax and AutoStep.Range hold the stored values, so the
            // bounds and any value-mode clamp use the real data.
            RefreshStepValueLimit();

            // The icon is only set for Manual or Auto; any other value keeps the default manual
            // icon.
            _RangeSelectionMode = option.RangeSelectionMode;
            if (_RangeSelectionMode == RangeSelectionMode.Manual)
            {
                RangeModeIconSource = "manualRange_AutoStep_DrawingImage";
            }
            else if (_RangeSelectionMode == RangeSelectionMode.Auto)
            {
                RangeModeIconSource = "autoRange_AutoStep_DrawingImage";
            }
        }

        /// <summary>
        /// 刷新当前步进值限制
        /// </summary>
        private void RefreshStepValueLimit()
        {
            // Example with _PointCountMax 21: _Step is 20, so point mode allows 2 to 21 points and
            // percent mode allows 100 / 20 = 5 to 100 percent.
            _Step = _PointCountMax - 1;

            // Mode 4 (custom) has no case, so the bounds keep the previous mode's values.
            switch (CurrentStepMode.StepMode.Id)
            {
                case 1:
                    _StepUpper = _PointCountMax;
                    _StepLower = 2;
                    break;
                case 2:
                    _StepUpper = 100;
                    _StepLower = _StepUpper / _Step;
                    break;
                // Value mode uses the current range span: a range of 0 to 200 gives bounds 10 to
                // 200, and a stored step of 5 is raised to 10 with its text rebuilt.
                case 3:
                    _StepUpper = AutoStep.Range.Upper - AutoStep.Range.Lower;
                    _StepLower = _StepUpper / _Step;

                    if (AutoStep.StepValue < _StepLower)
                    {
                        AutoStep.StepValue = _StepLower;
                        AutoStep.StepValueText = AutoStep.StepValue.ToString() + _PUnit;
                    }
                    else if (AutoStep.StepValue > _StepUpper)
                    {
                        AutoStep.StepValue = _StepUpper;
                        AutoStep.StepValueText = AutoStep.StepValue.ToString() + _PUnit;
                    }
                    break;
            }
        }

        /// <summary>
        /// 保存步进设置
        /// </summary>
        private bool SaveAutoStepInfo()
        {
            // Starts from a freshly read option so fields not assigned below keep their stored
            // values; returns whatever SetAutoStepOption reports.
            NngAutoStepOption option = APPAPI.GetAutoStepOption().AutoStepOption;

            // An unexpected mode Id leaves the stored StepMode unchanged; the same holds for trip
            // mode Ids other than 1 and 2.
            switch (CurrentStepMode.StepMode.Id)
            {
                case 1:
                    option.StepMode = IXVOTRA.Common.Enum.StepMode.Point;
                    break;
                case 2:
                    option.StepMode = IXVOTRA.Common.Enum.StepMode.Percent;
                    break;
                case 3:
                    option.StepMode = IXVOTRA.Common.Enum.StepMode.Value;
                    break;
                case 4:
                    option.StepMode = IXVOTRA.Common.Enum.StepMode.Custom;
                    break;
                default:
                    break;
            }

            switch (AutoStep.CurrentTripMode.Id)
            {
                case 1:
                    option.TravelMode = TravelMode.RoundTrip;
                    break;
                case 2:
                    option.TravelMode = TravelMode.OneWay;
                    break;
                default:
                    break;

            }

            // Cycle count 0 is saved as is and means unlimited cycles in the display.
            option.Cycles = AutoStep.CycleCount;
            option.CyclesIntervalTimeSeconds = AutoStep.CycleInterval;
            option.DwellTimeSeconds = AutoStep.DwellTime;
            // The custom point list is not part of this option; EditSetPoints already sends it
            // through SetCustomAutoStepPoints when the window is confirmed.
            option.PointCount = AutoStep.PointCount;
            option.PercentValue = AutoStep.PercentageValue;
            option.StepValue = AutoStep.StepValue;
            option.RangeLower = AutoStep.Range.Lower;
            option.RangeUpper = AutoStep.Range.Upper;
            option.RangeSelectionMode = _RangeSelectionMode;
            // Needs a selected range; SelectRange is dereferenced without a null check.
            option.SelectedRangeLogicalId = SelectRange.RangeIndex;

            return APPAPI.SetAutoStepOption(option);
        }

        /// <summary>
        /// 获取压力点序列
        /// </summary>
        private void GetPointList()
        {
            // Picks the calculation mode and its parameter from the current mode: point count,
            // percentage or step value; custom mode sends the default 1.
            IXVOTRA.Common.Enum.StepMode mode = IXVOTRA.Common.Enum.StepMode.Point;
            double stepValue = 1;
            switch (CurrentStepMode.StepMode.Id)
            {
                case 1:
                    mode = IXVOTRA.Common.Enum.StepMode.Point;
                    stepValue = AutoStep.PointCount;
                    break;
                case 2:
                    mode = IXVOTRA.Common.Enum.StepMode.Percent;
                    stepValue = AutoStep.PercentageValue;
                    break;
                case 3:
                    mode = IXVOTRA.Common.Enum.StepMode.Value;
                    stepValue = AutoStep.StepValue;
                    break;
                case 4:
                    mode = IXVOTRA.Common.Enum.StepMode.Custom;
                    break;
                default:
                    break;
            }
            // Without a selected range nothing is recalculated and the existing point list stays
            // as it is.
            if (SelectRange == null) return;
            // The range bounds passed in may come back changed, so AutoStep.Range is refreshed
            // from the result below.
            NngCalculateAutoStepPointsResult rs = APPAPI.GetCalculateAutoStepPoints(_RangeSelectionMode, SelectRange.RangeIndex, mode, stepValue, AutoStep.Range.Lower, AutoStep.Range.Upper, _PUnitId);
            NngAutoStepPointCollections pointList = null;
            // On success the control range limits are stored as well; EditRange uses them as the
            // keyboard bounds.
            if (rs.IsSuccess)
            {
                pointList = rs.StepPoints;
                AutoStep.Range.Lower = rs.RangeLower;
                AutoStep.Range.Upper = rs.RangeUpper;
                AutoStep.Range.Symbol = _PUnit;
                AutoStep.Range.RefreshDesc();
                AutoStep.CustomPointLower = rs.ControlRangeLower;
                AutoStep.CustomPointUpper = rs.ControlRangeUpper;
            }

            // The list is always replaced; on a failed calculation it stays empty while
            // PointListText and CustomPointCount keep their previous values.
            AutoStep.PointList = new ObservableCollection<StepPointInformation>();
            List<string> pointListInfo = new List<string>();
            if (pointList != null)
            {
                for (int i = 0; i < pointList.Points.Count; i++)
                {
                    AutoStep.PointList.Add
                    (
                        new StepPointInformation()
                        {
                            PointIndex = (i + 1).ToString(),
                            PointValue = pointList.Points[i].PointValue.ToString(),
                            PointValueColor = GetPointValueColor(pointList.Points[i].IsEnable)
                        }
                    );
                    pointListInfo.Add(pointList.Points[i].PointValue.ToString());
                }

                CustomPointCount = AutoStep.PointList.Count;

                AutoStep.PointListText = string.Join("; ", pointListInfo.ToArray());
            }
        }

        /// <summary>
        /// Precedence from low to high: theme grey, blue for custom mode, red for a disabled point;
        /// for example a disabled point in custom mode is red.
        /// </summary>
        private string GetPointValueColor(bool isEnable = true)
        {
            string color = UserConfig.Instance.Theme == ThemeType.White ? "#666666" : "#999999";
            // Reads AutoStep.StepModeInfo, so the color follows the mode that RefreshStepMode last
            // set.
            if (this.AutoStep.StepModeInfo.StepMode == StepMode.Custom) color = "#0076FF";
            if (!isEnable) color = "#FF0000";

            return color;
        }
        #endregion

        #region 方法
        /// <summary>
        /// Cycles are limited to 0 to 1000 on the keyboard; a stored int.MaxValue is shown there as
        /// "0", the unlimited value.
        /// </summary>
        private void EditCycleCount()
        {
            if (!IsCanSetting) return;

            ValueRangeType valueRange = new ValueRangeType(0, 1000, string.Empty, true);
            DigitalKeyboard kb = new DigitalKeyboard(LanguageHelper.LanguageResource["CycleCount"], valueRange, AutoStep.CycleCount == int.MaxValue ? "0" : AutoStep.CycleCount.ToString());
            if (kb.ShowDialog().Value)
            {
                // ReturnValue is parsed as an integer, so the keyboard must return whole numbers
                // for this field.
                AutoStep.CycleCount = int.Parse(kb.ReturnValue);
                AutoStep.CycleCountText = AutoStep.CycleCount == 0 ? "+∞" : AutoStep.CycleCount.ToString();
            }
        }

        private void EditCycleInterval()
        {
            if (!IsCanSetting) return;

            // Interval and dwell time share the 0 to 3600 second range.
            DigitalKeyboard kb = new DigitalKeyboard(LanguageHelper.LanguageResource["CycleInterval"], new ValueRangeType(0, 3600, " s", true), AutoStep.CycleInterval.ToString());
            if (kb.ShowDialog().Value)
            {
                AutoStep.CycleInterval = int.Parse(kb.ReturnValue);
                AutoStep.CycleIntervalText = AutoStep.CycleInterval.ToString() + " s";
            }
        }

        private void EditDwellTime()
        {
            if (!IsCanSetting) return;

            DigitalKeyboard kb = new DigitalKeyboard(LanguageHelper.LanguageResource["DwellTime"], new ValueRangeType(0, 3600, " s", true), AutoStep.DwellTime.ToString());
            if (kb.ShowDialog().Value)
            {
                AutoStep.DwellTime = int.Parse(kb.ReturnValue);
                AutoStep.DwellTimeText = AutoStep.DwellTime.ToString() + " s";
            }
        }

        private void EditPointCount()
        {
            if (!IsCanSetting) return;

            // Bounds come from RefreshStepValueLimit; in point mode with 21 maximum points that is
            // 2 to 21.
            DigitalKeyboard kb = new DigitalKeyboard(LanguageHelper.LanguageResource["StepPointCount"], new ValueRangeType(_StepLower, _StepUpper, string.Empty, true), AutoStep.PointCount.ToString());
            if (kb.ShowDialog().Value)
            {
                // The new count is applied immediately by recalculating the points.
                AutoStep.PointCount = int.Parse(kb.ReturnValue);
                GetPointList();
            }
        }

        private void EditPercentageValue()
        {
            if (!IsCanSetting) return;

            // Bounds come from RefreshStepValueLimit, 5 to 100 with the default point maximum.
            DigitalKeyboard kb = new DigitalKeyboard(LanguageHelper.LanguageResource["StepValue"], new ValueRangeType(_StepLower, _StepUpper, " %", true), AutoStep.PercentageValue.ToString(), -1);
            if (kb.ShowDialog().Value)
            {
                AutoStep.PercentageValue = double.Parse(kb.ReturnValue);
                AutoStep.PercentageValueText = AutoStep.PercentageValue.ToString() + " %";
                GetPointList();
            }
        }

        private void EditStepValue()
        {
            if (!IsCanSetting) return;

            // In value mode the bounds are a twentieth of the range span up to the full span when
            // the point maximum is 21.
            DigitalKeyboard kb = new DigitalKeyboard(LanguageHelper.LanguageResource["StepValue"], new ValueRangeType(_StepLower, _StepUpper, " " + _PUnit, true), AutoStep.StepValue.ToString(), -1);
            if (kb.ShowDialog().Value)
            {
                AutoStep.StepValue = double.Parse(kb.ReturnValue);
                AutoStep.StepValueText = AutoStep.StepValue.ToString() + " " + _PUnit;
                GetPointList();
            }
        }

        private void EditRange()
        {
            if (!IsCanSetting) return;

            // The keyboard edits AutoStep.Range within the control range limits returned by the
            // last successful calculation or the loaded option.
            DigitalKeyboard kb = new DigitalKeyboard(LanguageHelper.LanguageResource["DUTRange"], AutoStep.Range, new ValueRangeType(AutoStep.CustomPointLower, AutoStep.CustomPointUpper, " " + _PUnit, true), -1);

            if (kb.ShowDialog().Value)
            {
                AutoStep.Range.Lower = kb.RangeUnitKeyBoardReturnValue.Lower;
                AutoStep.Range.Upper = kb.RangeUnitKeyBoardReturnValue.Upper;
                AutoStep.Range.Symbol = _PUnit;
                AutoStep.Range.RefreshDesc();
                // Limits are recomputed before the recalculation so a value-mode step outside the
                // new span is clamped first.
                RefreshStepValueLimit();
                GetPointList();
            }
        }

        private void EditSetPoints()
        {
            if (!IsCanSetting) return;

            // Passes the current point values as strings so the window starts from the displayed
            // list.
            List<string> dataInfo = new List<string>();
            foreach (var item in AutoStep.PointList)
            {
                dataInfo.Add(item.PointValue);
            }

            SetPointsWindow spWin = new SetPointsWindow(dataInfo, AutoStep.Range.Lower, AutoStep.Range.Upper, _PUnit);
            if (spWin.ShowDialog().Value)
            {
                List<string> points = (spWin.DataContext as SetPointsViewModel)._DataInfos;
                // The edited points are stored on the device right away, not at Save, and
                // GetPointList then rereads the calculated list.
                APPAPI.SetCustomAutoStepPoints(AutoStep.PType, _PUnitId, points);
                GetPointList();
            }
        }

        /// <summary>
        /// Opens the range picker even when IsCanSetting is false, since it has no such check.
        /// </summary>
        private void SelectCurrentRange()
        {
            ControllerBoardType boardType = ControllerAPI.GetLiveData().BoardType;
            AutoStepSelectRangeWindow sw = new AutoStepSelectRangeWindow();
            sw.MenuItemList.Clear();

            sw.CurrentRangeSelectionMode = _RangeSelectionMode;
            sw.CurrentSelectRange = SelectRange;

            NngControlRangeInfo controlRange = ControllerAPI.GetRangeInfo();
            // With no modules the method returns before showing the window, leaving mode, range
            // and points unchanged.
            if (controlRange.Modules.Count == 0) return;

            for (int i = 0; i < controlRange.Modules.Count; i++)
            {
                ModuleMenuItem item = new ModuleMenuItem();
                for (int j = 0; j < controlRange.Modules[i].Ranges.Count; j++)
                {
                    RangeMenuItem range = new RangeMenuItem();
                    range.Unit = controlRange.Modules[i].Ranges[j].UnitText;
                    range.Range = controlRange.Modules[i].Ranges[j].RangeTextWithoutUnit;
                    range.RangeTag = controlRange.Modules[i].Ranges[j].RangeIndexName;
                    // Only the range whose index matches the current selection is checked;
                    // SelectRange must not be null here.
                    range.IsChecked = object.Equals(SelectRange.RangeIndex, controlRange.Modules[i].Ranges[j].ControlRangeIndex);
                    range.CommandParameter = controlRange.Modules[i].Ranges[j].ControlRangeIndex.ToString();
                    // Every range starts tagged "Manual"; in automatic controller mode a module
                    // that holds the checked range has all its ranges retagged "Auto".
                    range.Tag = "Manual";

                    switch (controlRange.Modules[i].BoardPMType)
                    {
                        // Unknown modules get no icons.
                        case BoardPMType.Unknown:
                            break;
                        case BoardPMType.Controlling:
                            range.IconSource = "intModule_Range_DrawingImage";
                            range.SelectedIconSource = "intModule_White_Range_DrawingImage";
                            break;
                        case BoardPMType.PMH:
                            if (boardType == ControllerBoardType.Liquid)
                            {
                                range.IconSource = "pmhModule_Range_DrawingImage";
                                range.SelectedIconSource = "pmhModule_White_Range_DrawingImage";
                            }
                            else if (boardType == ControllerBoardType.Gas)
                            {
                                range.IconSource = "intModule_Range_DrawingImage";
                                range.SelectedIconSource = "intModule_White_Range_DrawingImage";
                            }
                            break;
                        case BoardPMType.PML:
                            range.IconSource = "pmlModule_Range_DrawingImage";
                            range.SelectedIconSource = "pmlModule_White_Range_DrawingImage";
                            break;
                        case BoardPMType.ExtA:
                        case BoardPMType.ExtB:
                            range.IconSource = "extModule_Range_DrawingImage";
                            range.SelectedIconSource = "extModule_White_Range_DrawingImage";
                            break;
                        case BoardPMType.ATM:
                        case BoardPMType.BPM:
                            range.IconSource = "atmModule_Range_DrawingImage";
                            range.SelectedIconSource = "atmModule_White_Range_DrawingImage";
                            break;
                        default:
                            break;
                    }

                    item.RangeList.Add(range);
                }

                if (controlRange.Mode == RangeSelectionMode.Auto)
                {
                    if (item.RangeList.Where(x => x.IsChecked == true).Count() > 0)
                    {
                        foreach (var range in item.RangeList)
                        {
                            range.Tag = "Auto";
                        }
                    }

                }

                sw.MenuItemList.Add(item);
            }

            // The dialog result is ignored; mode and range are read back however the window
            // closes.
            sw.ShowDialog();

            // The chosen mode and range replace the current ones, the icon follows the mode, and
            // the points are recalculated.
            _RangeSelectionMode = sw.CurrentRangeSelectionMode;
            SelectRange = sw.CurrentSelectRange;
            if (_RangeSelectionMode == RangeSelectionMode.Manual)
            {
                RangeModeIconSource = "manualRange_AutoStep_DrawingImage";
            }
            else if (_RangeSelectionMode == RangeSelectionMode.Auto)
            {
                RangeModeIconSource = "autoRange_AutoStep_DrawingImage";
            }

            GetPointList();
        }

        /// <summary>
        /// 保存设置
        /// </summary>
        public override void Save()
        {
            // Refuses to save when settings are read-only; otherwise saves, shows a failure dialog
            // that keeps the window open, or requests close with true on success.
            if (!IsCanSetting) return;

            var lang = LanguageHelper.LanguageResource;
            bool ret = SaveAutoStepInfo();
            if (!ret)
            {
                // The message joins the localized "Save" and "Failed" words; the title key is used
                // as it stands.
                InformationDialog fail = new InformationDialog(lang["ZeroClearing"], CombineMultiLanguage(new List<string> { lang["Save"], lang["Failed"] }));
                fail.ShowDialog();
            }
            else
            {
                RaiseCloseRequest(true);
            }
        }
        #endregion 
    }
}
