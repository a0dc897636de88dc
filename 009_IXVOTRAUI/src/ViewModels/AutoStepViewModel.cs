/*
 * Runs the auto-step page. The constructor registers through APPAPI.EnterAutoStep and subscribes
 * to ControllerAPI.LiveDataReceived, then loads the stored settings into AutoStep and builds the
 * summary text. Each live-data message updates LiveData, the pause and stop flags, the counters
 * and the extend info list. The commands send requests and only report the outcome in dialogs; run
 * state changes come back through live data. Leaving the page requires the stopped state or a
 * confirmed stop, followed by ExitAutoStep and removing the handler.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Configuration;
using Framework;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngClient.API.Module;
using IXVOTRA.NngComm.BusinessModel.APP;
using IXVOTRA.UI.MasterStyle;
using IXVOTRA.UI.Views;


namespace IXVOTRA.UI.ViewModels
{
    public class AutoStepViewModel : WindowViewModelBase
    {
        #region 字段属性
        private LiveData _LiveData = new LiveData();
        public LiveData LiveData
        {
            get { return _LiveData; }
            set { SetProperty(ref _LiveData, value); }
        }

        private AutoStepModel _AutoStep = new AutoStepModel();
        public AutoStepModel AutoStep
        {
            get { return _AutoStep; }
            set { SetProperty(ref _AutoStep, value); }
        }

        /// <summary>
        /// Set only by ReceiveLiveData. Start reads it to choose between continuing a paused run
        /// and starting a new one.
        /// </summary>
        private bool _IsInPause = false;
        /// <summary>
        /// 是否处于暂停状态
        /// </summary>
        public bool IsInPause
        {
            get { return _IsInPause; }
            set { SetProperty(ref _IsInPause, value); }
        }

        /// <summary>
        /// Starts true, so SelectUnit and the navigation overrides treat the page as stopped before
        /// any live data arrives. Running clears it and Stopped sets it; Pausing leaves it as it
        /// was.
        /// </summary>
        private bool _IsInStop = true;
        /// <summary>
        /// 是否处于停止状态
        /// </summary>
        public bool IsInStop
        {
            get { return _IsInStop; }
            set { SetProperty(ref _IsInStop, value); }
        }

        /// <summary>
        /// Overwritten from AutoStepInfo.CyclesIndex on every message that carries step info.
        /// </summary>
        private int _CurrentCycleNum = 1;
        /// <summary>
        /// 当前循环序号
        /// </summary>
        public int CurrentCycleNum
        {
            get { return _CurrentCycleNum; }
            set { SetProperty(ref _CurrentCycleNum, value); }
        }

        private int _CurrentPointNum = 1;
        /// <summary>
        /// 当前点位
        /// </summary>
        public int CurrentPointNum
        {
            get { return _CurrentPointNum; }
            set { SetProperty(ref _CurrentPointNum, value); }
        }

        /// <summary>
        /// Zero stands for unlimited cycles and is shown as "+∞" in CycleCountText.
        /// </summary>
        private int _CycleCount = 1;
        /// <summary>
        /// 总循环次数
        /// </summary>
        public int CycleCount
        {
            get { return _CycleCount; }
            set { SetProperty(ref _CycleCount, value); }
        }

        private string _CycleCountText = "1";
        /// <summary>
        /// 总循环次数
        /// </summary>
        public string CycleCountText
        {
            get { return _CycleCountText; }
            set { SetProperty(ref _CycleCountText, value); }
        }

        private int _PointCount = 1;
        /// <summary>
        /// 总点位数(只有阶跃模式）
        /// </summary>
        public int PointCount
        {
            get { return _PointCount; }
            set { SetProperty(ref _PointCount, value); }
        }

        /// <summary>
        /// Holds the inverse of AutoStepInfo.IsUpProcess, so it is true whenever that flag is
        /// false.
        /// </summary>
        private bool _IsShowDownArrow = false;

        public bool IsShowDownArrow
        {
            get
            {
                return _IsShowDownArrow;
            }
            set
            {
                SetProperty(ref _IsShowDownArrow, value);
            }
        }

        /// <summary>
        /// 自动阶跃参数设置摘要
        /// </summary>
        private string _AutoStepSettingText = string.Empty;
        /// <summary>
        /// Rebuilt by RefreshAutoStep each time the settings are reloaded.
        /// </summary>
        public string AutoStepSettingText
        {
            get { return _AutoStepSettingText; }
            set { SetProperty(ref _AutoStepSettingText, value); }
        }

        /// <summary>
        /// 上一点值
        /// </summary>
        private string _PreviousPointText = string.Empty;
        /// <summary>
        /// Copied unchanged from AutoStepInfo.PreviousPoint; no formatting is applied here.
        /// </summary>
        public string PreviousPointText
        {
            get { return _PreviousPointText; }
            set { SetProperty(ref _PreviousPointText, value); }
        }

        /// <summary>
        /// 下一点值
        /// </summary>
        private string _NextPointText = string.Empty;
        public string NextPointText
        {
            get { return _NextPointText; }
            set { SetProperty(ref _NextPointText, value); }
        }

        /// <summary>
        /// Passed to NngClientHelper.GetExtendInfoList inside
        /// Application.Current.Dispatcher.Invoke, so that call runs on the UI thread.
        /// </summary>
        private ObservableCollection<ExtendInfo> _ExtendInfoList = new ObservableCollection<ExtendInfo>();
        public ObservableCollection<ExtendInfo> ExtendInfoList
        {
            get { return _ExtendInfoList; }
            set { SetProperty(ref _ExtendInfoList, value); }
        }

        public ICommand SettingCommand { get; set; }
        public ICommand VentCommand { get; set; }
        public ICommand ZeroCommand { get; set; }
        /// <summary>
        /// 开始
        /// </summary>
        public ICommand StartCommand { get; set; }
        /// <summary>
        /// 暂停
        /// </summary>
        public ICommand PauseCommand { get; set; }
        /// <summary>
        /// 停止
        /// </summary>
        public ICommand StopCommand { get; set; }
        /// <summary>
        /// 上一点
        /// </summary>
        public ICommand PreviousPointCommand { get; set; }
        /// <summary>
        /// 下一点
        /// </summary>
        public ICommand NextPointCommand { get; set; }
        public ICommand EditExtendInfoCommand { get; set; }
        public ICommand SelectUnitCommand { get; set; }

        #endregion

        #region 构造函数
        public AutoStepViewModel()
        {
            // This command takes a string parameter, which Setting compares with "False".
            SettingCommand = new RelayCommand<string>(Setting);
            VentCommand = new RelayCommand(Vent);
            ZeroCommand = new RelayCommand(Zero);
            StartCommand = new RelayCommand(Start);
            PauseCommand = new RelayCommand(Pause);
            StopCommand = new RelayCommand(Stop);
            PreviousPointCommand = new RelayCommand(PreviousPoint);
            NextPointCommand = new RelayCommand(NextPoint);
            EditExtendInfoCommand = new RelayCommand(EditExtendInfo);
            SelectUnitCommand = new RelayCommand(SelectUnit);

            // Registers the auto-step mode before live data is subscribed and the settings are
            // read. SelectUnit repeats this call after a successful unit change.
            APPAPI.EnterAutoStep();
            // Removed only in GoBack and GoHomepage when the page is left, so the handler stays
            // attached while the page is shown.
            ControllerAPI.LiveDataReceived += ReceiveLiveData;
            // Must run before RefreshAutoStep, which only reads what this method stores in
            // AutoStep.
            GetAutoStepInfo();
            RefreshAutoStep();
        }
        #endregion

        #region 方法
        /// <summary>
        /// Reads the stored settings and point list from APPAPI and copies them into AutoStep. It
        /// converts the backend step and travel enums to the UI types and formats each number for
        /// display. An enum value that matches no case leaves the previous StepMode or
        /// CurrentTripMode in place.
        /// </summary>
        private void GetAutoStepInfo()
        {
            NngAutoStepSettting autoSettting = APPAPI.GetAutoStepOption();
            NngAutoStepOption option = autoSettting.AutoStepOption;
            NngAutoStepPointCollections pointColl = autoSettting.AutoStepPoints;

            switch (option.StepMode)
            {
                case IXVOTRA.Common.Enum.StepMode.Point:
                    AutoStep.StepModeInfo.StepMode = StepMode.StepPoint;
                    break;
                case IXVOTRA.Common.Enum.StepMode.Percent:
                    AutoStep.StepModeInfo.StepMode = StepMode.Percentage;
                    break;
                case IXVOTRA.Common.Enum.StepMode.Value:
                    AutoStep.StepModeInfo.StepMode = StepMode.EngineeringUnit;
                    break;
                case IXVOTRA.Common.Enum.StepMode.Custom:
                    AutoStep.StepModeInfo.StepMode = StepMode.Custom;
                    break;
            }
            switch (option.TravelMode)
            {
                case IXVOTRA.Common.Enum.TravelMode.RoundTrip:
                    AutoStep.CurrentTripMode = StepTripMode.Round;
                    break;
                case IXVOTRA.Common.Enum.TravelMode.OneWay:
                    AutoStep.CurrentTripMode = StepTripMode.Single;
                    break;
            }
            AutoStep.CycleCount = option.Cycles;
            // A value of 0 becomes "+∞"; any other count is shown as its number, for example 3
            // gives "3".
            AutoStep.CycleCountText = option.Cycles == 0 ? "+∞" : option.Cycles.ToString();
            AutoStep.CycleInterval = option.CyclesIntervalTimeSeconds;
            AutoStep.CycleIntervalText = option.CyclesIntervalTimeSeconds.ToString() + " s";
            AutoStep.DwellTime = option.DwellTimeSeconds;
            AutoStep.DwellTimeText = option.DwellTimeSeconds.ToString() + " s";
            AutoStep.PointCount = option.PointCount;
            AutoStep.PercentageValue = option.PercentValue;
            AutoStep.PercentageValueText = option.PercentValue.ToString() + " %";
            AutoStep.StepValue = option.StepValue;
            // No space is put before the unit name, so 2.5 with "bar" gives "2.5bar".
            AutoStep.StepValueText = option.StepValue.ToString() + option.PUnitName;
            // The existing Range object is changed in place. RefreshDesc is called afterwards so
            // it runs before RefreshAutoStep reads Range.UnitRangDesc.
            AutoStep.Range.Lower = option.RangeLower;
            AutoStep.Range.Upper = option.RangeUpper;
            AutoStep.Range.Symbol = option.PUnitName;
            AutoStep.Range.RefreshDesc();

            // A new collection replaces the old one on every reload, so points from earlier
            // settings are not carried over.
            AutoStep.PointList = new ObservableCollection<StepPointInformation>();
            var pointlList = new System.Collections.Generic.List<string>();
            for (int i = 0; i < pointColl.Points.Count; i++)
            {
                var point = pointColl.Points[i];
                // Disabled points are skipped, but i keeps counting. PointIndex therefore keeps
                // the 1-based position in the full list: enabled, disabled, enabled gives the
                // indexes "1" and "3".
                if (!point.IsEnable) { continue; }
                AutoStep.PointList.Add(new StepPointInformation()
                {
                    PointIndex = (i + 1).ToString(),
                    PointValue = point.PointValue.ToString(),
                });
                pointlList.Add(point.PointValue.ToString());
            }
            // With values 10 and 30 this gives "10; 30"; with no enabled points the text is empty.
            AutoStep.PointListText = string.Join("; ", pointlList.ToArray());
        }

        /// <summary>
        /// Builds AutoStepSettingText from localized names and the text forms in AutoStep. The
        /// parts are the trip mode, the step mode, cycle count, interval, dwell time, one
        /// mode-specific value and the range description. For Ids 1 to 4 that value is PointCount,
        /// the percentage text, the step value text or the number of listed points. A round trip in
        /// percentage mode gives: round-trip name, percentage name, "3", "10 s", "5 s", "20 %",
        /// range text, then the point list.
        /// </summary>
        private void RefreshAutoStep()
        {
            AutoStepSettingText = string.Empty;
            var data = new System.Collections.Generic.List<string>();

            var language = LanguageHelper.LanguageResource;
            if (AutoStep.CurrentTripMode == StepTripMode.Round)
            {
                data.Add(language["RoundTrip"]);
            }
            else if (AutoStep.CurrentTripMode == StepTripMode.Single)
            {
                data.Add(language["OneWay"]);
            }

            // An Id outside 1 to 4 adds nothing, which leaves only the trip mode text before the
            // point list.
            switch (AutoStep.StepModeInfo.StepMode.Id)
            {
                case 1:  //阶跃模式
                    data.Add(language["StepPoint"]);
                    data.Add(AutoStep.CycleCountText);
                    data.Add(AutoStep.CycleIntervalText);
                    data.Add(AutoStep.DwellTimeText);
                    data.Add(AutoStep.PointCount.ToString());
                    data.Add(AutoStep.Range.UnitRangDesc);
                    break;
                case 2:  //百分比模式
                    data.Add(language["Percentage"]);
                    data.Add(AutoStep.CycleCountText);
                    data.Add(AutoStep.CycleIntervalText);
                    data.Add(AutoStep.DwellTimeText);
                    data.Add(AutoStep.PercentageValueText);
                    data.Add(AutoStep.Range.UnitRangDesc);
                    break;
                case 3:  //工程单位模式
                    data.Add(language["EngineeringUnit"]);
                    data.Add(AutoStep.CycleCountText);
                    data.Add(AutoStep.CycleIntervalText);
                    data.Add(AutoStep.DwellTimeText);
                    data.Add(AutoStep.StepValueText);
                    data.Add(AutoStep.Range.UnitRangDesc);
                    break;
                case 4:  //自定义
                    data.Add(language["Custom"]);
                    data.Add(AutoStep.CycleCountText);
                    data.Add(AutoStep.CycleIntervalText);
                    data.Add(AutoStep.DwellTimeText);
                    // Custom mode counts the enabled points kept in PointList, not the PointCount
                    // setting.
                    data.Add(AutoStep.PointList.Count.ToString());
                    data.Add(AutoStep.Range.UnitRangDesc);
                    break;
            }

            // The parts are joined with a full-width comma and a space, and PointListText is
            // always appended. An empty point list therefore leaves the text ending in "， ".
            AutoStepSettingText = string.Join("， ", data.ToArray()) + "， " + AutoStep.PointListText;
        }

        /// <summary>
        /// Opens the settings dialog modally and reloads the settings and summary after it closes,
        /// whether or not anything changed.
        /// </summary>
        private void Setting(string strIsInProgress)
        {
            //升级时不能设置
            bool isCanSetting = strIsInProgress == "False";
            // The dialog's IsCanSetting gets true for any parameter other than the exact string
            // "False", including null.
            var win = new AutoStepSettingWindow();
            (win._ViewModel as AutoStepSettingViewModel).IsCanSetting = !isCanSetting;
            win.ShowDialog();

            //设置后重新获取自动阶跃信息
            GetAutoStepInfo();
            RefreshAutoStep();
        }

        /// <summary>
        /// Handles each live-data message. It copies the display fields onto LiveData and picks
        /// icons and the value color from the modes and the theme. It updates the run flags and
        /// counters when step info is present, then refreshes the extend info list. Only that last
        /// step goes through the dispatcher; the other assignments run on the thread that raises
        /// the event.
        /// </summary>
        private void ReceiveLiveData(NngClient.Model.LiveData liveData)
        {
            LiveData.RangeText = liveData.RangeText;
            LiveData.SetPoint = liveData.TargetValue;
            LiveData.SetPointText = liveData.TargetValueText;
            LiveData.UnitID = liveData.UnitID;
            LiveData.UnitText = liveData.UnitText;
            LiveData.ValueText = liveData.ValueText;
            LiveData.ControlStatus = liveData.ControlStatus;
            LiveData.IsStabled = liveData.IsStabled;
            LiveData.ZeroEnable = liveData.ZeroEnable;

            // A selection mode other than Manual or Auto leaves the previous range mode icon.
            if (liveData.RangeSelectionMode == Common.Enum.RangeSelectionMode.Manual)
            {
                LiveData.RangeModeIconSource = "manualRange_AutoStep_DrawingImage";
            }
            else if (liveData.RangeSelectionMode == Common.Enum.RangeSelectionMode.Auto)
            {
                LiveData.RangeModeIconSource = "autoRange_AutoStep_DrawingImage";
            }

            LiveData.AutoZeroEnable = liveData.AutoZeroEnable;

            // The controller type picks the range icon family, and the theme picks its White or
            // Black variant. For type 2 the family depends on the board type. Any unlisted type or
            // board keeps the previous icon.
            switch ((int)liveData.ControllerPMType)
            {
                case 1:
                case -1:
                    LiveData.RangeSelectIconSource = UserConfig.Instance.Theme == ThemeType.BlackTheme ? "intModule_White_Range_DrawingImage" : "intModule_Black_Range_DrawingImage";
                    break;
                case 2:
                    if (liveData.BoardType == Common.Enum.ControllerBoardType.Liquid)
                    {
                        LiveData.RangeSelectIconSource = UserConfig.Instance.Theme == ThemeType.BlackTheme ? "pmhModule_White_Range_DrawingImage" : "pmhModule_Black_Range_DrawingImage";
                    }
                    else if (liveData.BoardType == Common.Enum.ControllerBoardType.Gas)
                        LiveData.RangeSelectIconSource = UserConfig.Instance.Theme == ThemeType.BlackTheme ? "intModule_White_Range_DrawingImage" : "intModule_Black_Range_DrawingImage";
                    break;
                case 3:
                    LiveData.RangeSelectIconSource = UserConfig.Instance.Theme == ThemeType.BlackTheme ? "pmlModule_White_Range_DrawingImage" : "pmlModule_Black_Range_DrawingImage";
                    break;
                case 4:
                case 5:
                    LiveData.RangeSelectIconSource = UserConfig.Instance.Theme == ThemeType.BlackTheme ? "extModule_White_Range_DrawingImage" : "extModule_Black_Range_DrawingImage";
                    break;
                case 6:
                case 7:
                    LiveData.RangeSelectIconSource = UserConfig.Instance.Theme == ThemeType.BlackTheme ? "atmModule_White_Range_DrawingImage" : "atmModule_Black_Range_DrawingImage";
                    break;
            }

            // Over-range takes precedence and gives red. Otherwise the value is a theme-dependent
            // green when stable, else white on the black theme and near-black on the other.
            if (liveData.IsOverRange)
            {
                LiveData.ValueTextColor = "#FF0000";
            }
            else
            {
                if (liveData.IsStabled)
                {
                    LiveData.ValueTextColor = UserConfig.Instance.Theme == ThemeType.BlackTheme ? "#009143" : "#02803C";
                }
                else
                {
                    LiveData.ValueTextColor = UserConfig.Instance.Theme == ThemeType.BlackTheme ? "#FFFFFF" : "#111111";
                }
            }

            // Without step info, the run flags and counters keep their last values.
            if (liveData.AutoStepInfo != null)
            {
                switch (liveData.AutoStepInfo.RunningState)
                {
                    case Common.Enum.AutoStepRunningState.Running:
                        IsInStop = false;
                        IsInPause = false;
                        break;
                    // Pausing sets only IsInPause; IsInStop keeps its previous value.
                    case Common.Enum.AutoStepRunningState.Pausing:
                        IsInPause = true;
                        break;
                    case Common.Enum.AutoStepRunningState.Stopped:
                        IsInPause = false;
                        IsInStop = true;
                        IsShowDownArrow = false;
                        CurrentCycleNum = 1;
                        CurrentPointNum = 1;
                        break;
                }
                // These are applied after the switch in every state, so the counters always show
                // the indexes in the message.
                CurrentPointNum = liveData.AutoStepInfo.PointIndex;
                CurrentCycleNum = liveData.AutoStepInfo.CyclesIndex;
                PointCount = liveData.AutoStepInfo.PointCount;
                CycleCount = liveData.AutoStepInfo.CyclesCount;
                // Follows the same rule as the stored settings: zero cycles is shown as "+∞".
                CycleCountText = CycleCount == 0 ? "+∞" : CycleCount.ToString();
                IsShowDownArrow = !liveData.AutoStepInfo.IsUpProcess;
                PreviousPointText = liveData.AutoStepInfo.PreviousPoint;
                NextPointText = liveData.AutoStepInfo.NextPoint;
            }

            // Dispatcher.Invoke runs this synchronously on the UI thread, so the bound collection
            // is changed there even when the event comes from another thread.
            Application.Current.Dispatcher.Invoke(() =>
            {
                Helper.NngClientHelper.GetExtendInfoList(ExtendInfoList, liveData.StatisticsInfo, liveData.RealTimeInfo);
            });
        }

        /// <summary>
        /// 放空
        /// </summary>
        private void Vent()
        {
            // Only a failure is reported, in a dialog titled with the "Evacuate" text; a
            // successful vent shows nothing.
            bool isSetSuccess = ControllerAPI.SetVent();
            if (!isSetSuccess)
            {
                var language = LanguageHelper.LanguageResource;
                var dialog = new InformationDialog(language["Evacuate"], CombineMultiLanguage(new System.Collections.Generic.List<string>() { language["Evacuate"], language["Failed"] }), false);
                    dialog.ShowDialog();
                return;
            }
        }

        /// <summary>
        /// 清零
        /// </summary>
        private void Zero()
        {
            var language = LanguageHelper.LanguageResource;
            // Unlike Vent, both outcomes are reported. The last dialog argument is false for the
            // failure dialog and true for the success dialog.
            bool isSetSuccess = ControllerAPI.SetZero();
            if (!isSetSuccess)
            {
                var dialog = new InformationDialog(language["ZeroClearing"], CombineMultiLanguage(new System.Collections.Generic.List<string>() { language["ZeroClearing"], language["Failed"] }), false);
                dialog.ShowDialog();
            }
            else
            {
                var dialog = new InformationDialog(language["ZeroClearing"], CombineMultiLanguage(new System.Collections.Generic.List<string>() { language["ZeroClearing"], language["Successful"] }), true);
                dialog.ShowDialog();
            }
        }

        /// <summary>
        /// 开始
        /// </summary>
        private void Start()
        {
            // Continues a paused run instead of starting a new one, based on IsInPause from the
            // latest live data. The run flags are not changed here; the next live-data message
            // updates them.
            NngComm.BusinessModel.NngResultModel result = null;
            if (IsInPause)
            {
                result = APPAPI.AutoStepContinue();
            }
            else
            {
                result = APPAPI.AutoStepStart();
            }
            // A null result gets a generic start-failed dialog. A result with IsSuccess false
            // shows the system error text looked up from its Code.
            if (result == null || !result.IsSuccess)
            {
                var language = LanguageHelper.LanguageResource;
                if (result == null)
                {
                    var dialog = new InformationDialog(language["Start"], CombineMultiLanguage(new System.Collections.Generic.List<string>() { language["Start"], language["Failed"] }), false);
                    dialog.ShowDialog();
                    return;
                }
                var error = new ErrorInfoDialog(language["Start"], NngMutualInfoHelper.GetSystemErrorMessage(result.Code));
                error.ShowDialog();
            }
        }

        /// <summary>
        /// 暂停
        /// </summary>
        private void Pause()
        {
            var result = false;
            // IsInPause is set only when live data reports Pausing, not here. A failure shows an
            // execute-failed dialog titled with the pause text.
            result = APPAPI.AutoStepPause();
            if (!result)
            {
                var language = LanguageHelper.LanguageResource;
                var dialog = new InformationDialog(language["Pause"], CombineMultiLanguage(new System.Collections.Generic.List<string>() { language["Execute"], language["Failed"] }), false);
                dialog.ShowDialog();
                return;
            }
        }

        /// <summary>
        /// 停止
        /// </summary>
        private void Stop()
        {
            var language = LanguageHelper.LanguageResource;
            // Asks for confirmation first, and declining sends nothing. The stop flags are updated
            // later by live data.
            var dialog = new QuestionDialog(language["Tip"], language["StopOrNot"], string.Empty, string.Empty);
            if (dialog.ShowDialog().Value)
            {
                var result = false;
                result = APPAPI.AutoStepStop();
                if (!result)
                {
                    var wrongDialog = new InformationDialog(language["Stop"], CombineMultiLanguage(new System.Collections.Generic.List<string>() { language["Execute"], language["Failed"] }), false);
                    wrongDialog.ShowDialog();
                    return;
                }
            }
        }

        /// <summary>
        /// 上一点
        /// </summary>
        private void PreviousPoint()
        {
            var result = false;
            // Only a failure is reported, with a generic execute-failed message.
            result = APPAPI.AutoStepPrevious();
            if (!result)
            {
                var language = LanguageHelper.LanguageResource;
                var dialog = new InformationDialog(language["Tip"], CombineMultiLanguage(new System.Collections.Generic.List<string>() { language["Execute"], language["Failed"] }), false);
                dialog.ShowDialog();
                return;
            }
        }

        /// <summary>
        /// 下一点
        /// </summary>
        private void NextPoint()
        {
            var result = false;
            // Works like PreviousPoint: only a failed request is reported.
            result = APPAPI.AutoStepNext();
            if (!result)
            {
                var language = LanguageHelper.LanguageResource;
                var dialog = new InformationDialog(language["Tip"], CombineMultiLanguage(new System.Collections.Generic.List<string>() { language["Execute"], language["Failed"] }), false);
                dialog.ShowDialog();
                return;
            }
        }

        /// <summary>
        /// 显示选择扩展信息弹窗
        /// </summary>
        private void EditExtendInfo()
        {
            // Shows the selection window modally; nothing is reloaded here after it closes.
            var win = new SelectExtendInfoWindow();
            win.ShowDialog();
        }
        /// <summary>
        /// Changes the unit only while stopped; otherwise it returns without showing anything.
        /// After a confirmed choice, the selected unit ID is sent through ModuleAPI. On success the
        /// page re-registers with EnterAutoStep and reloads the settings and summary.
        /// </summary>
        private void SelectUnit()
        {
            //暂停/运行期间不能换单位
            if (!IsInStop) { return; }

            var win = new SelectUnitWindow("", int.MinValue, true);
            bool isSelect = win.ShowDialog().Value;
            if (isSelect)
            {
                // The unit ID is read from the dialog's DataContext, which is cast to
                // SelectUnitViewModel.
                bool isSetSuccess = ModuleAPI.SetCurrentRangeUnit((win.DataContext as SelectUnitViewModel).SelectUnitID);
                if (!isSetSuccess)
                {
                    var language = LanguageHelper.LanguageResource;
                    var dialog = new InformationDialog(language["Setting"], CombineMultiLanguage(new System.Collections.Generic.List<string>() { language["Setting"], language["Failed"] }), false);
                    dialog.ShowDialog();
                }
                else
                {
                    //注册下位机
                    APPAPI.EnterAutoStep();
                    //获取数据
                    GetAutoStepInfo();
                    RefreshAutoStep();
                }
            }
        }
        #endregion

        #region 父类方法
        /// <summary>
        /// When stopped, the page is left at once. Otherwise the user is asked whether to stop. On
        /// confirmation the stop result is ignored, and ExitAutoStep and removing the handler run
        /// before navigating. Declining keeps the page, its registration and the live-data handler.
        /// </summary>
        public override void GoBack()
        {
            if (IsInStop)
            {
                APPAPI.ExitAutoStep();
                ControllerAPI.LiveDataReceived -= ReceiveLiveData;
                base.GoBack();
            }
            else
            {
                var language = LanguageHelper.LanguageResource;
                var dialog = new QuestionDialog(language["Tip"], language["StopOrNot"], string.Empty, string.Empty);
                if (dialog.ShowDialog().Value)
                {
                    var _ = APPAPI.AutoStepStop();
                    APPAPI.ExitAutoStep();
                    ControllerAPI.LiveDataReceived -= ReceiveLiveData;
                    base.GoBack();
                }
            }
        }

        /// <summary>
        /// Follows the same rules as GoBack but ends on the home page.
        /// </summary>
        public override void GoHomepage()
        {
            if (IsInStop)
            {
                APPAPI.ExitAutoStep();
                ControllerAPI.LiveDataReceived -= ReceiveLiveData;
                base.GoHomepage();
            }
            else
            {
                var language = LanguageHelper.LanguageResource;
                var dialog = new QuestionDialog(language["Tip"], language["StopOrNot"], string.Empty, string.Empty);
                if (dialog.ShowDialog().Value)
                {
                    var _ = APPAPI.AutoStepStop();
                    APPAPI.ExitAutoStep();
                    ControllerAPI.LiveDataReceived -= ReceiveLiveData;
                    base.GoHomepage();
                }
            }
        }

        /// <summary>
        /// The dialog opens in any run state. The auto-step settings and summary are reloaded after
        /// it closes.
        /// </summary>
        public override void SystemSettings()
        {
            SystemSettingWindow settingWindow = new SystemSettingWindow();
            settingWindow.ShowDialog();

            //获取自动阶跃
            GetAutoStepInfo();
            RefreshAutoStep();
        }
        #endregion
    }
}
