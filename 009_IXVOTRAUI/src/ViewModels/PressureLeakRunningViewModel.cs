/*
 * Runs a timed pressure leak test and shows it as a live chart, a data table and two countdown
 * progress bars. Readings from ControllerAPI.LiveDataReceived reach ReceiveLiveData, which updates
 * the display fields and stores the latest value. A one-second timer then samples that value in
 * Timer_Elapsed, plots it and moves a state machine through its phases: Prepare (target set,
 * waiting for a stable reading), Waiting (settle countdown), Testing (test countdown, with end
 * pressure and leak figures recalculated each tick) and Complete. Test-phase points are buffered
 * and written to the database in batches. Once a test is stopped during Testing or finishes,
 * SaveData opens the result window and decides whether this window closes.
 */
using Configuration;
using Framework;
using LiveChartsCore;
using LiveChartsCore.Defaults;
using LiveChartsCore.Measure;
using LiveChartsCore.SkiaSharpView;
using LiveChartsCore.SkiaSharpView.Painting;
using IXVOTRA.Common.Enum;
using IXVOTRA.DataCenter.Data.DB;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngClient.API.Module;
using IXVOTRA.NngClient.Model;
using IXVOTRA.UI.MasterStyle;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Timers;
using Timer = System.Timers.Timer;
using System.Windows;
using System.Windows.Input;
using System.Xml.Linq;

namespace IXVOTRA.UI.ViewModels
{
    public partial class PressureLeakRunningViewModel : WindowViewModelBase
    {
        #region 属性/字段

        /// <summary>
        /// Tick length used for every countdown decrement and every chart X step; InitTimer builds
        /// its timer with a literal 1000 ms, so the two must stay equal or countdowns and chart
        /// time stop matching elapsed time.
        /// </summary>
        private const double TIMER_INTERVAL_SECONDS = 1;
        private readonly TimeSpan _TimerInterval = TimeSpan.FromSeconds(TIMER_INTERVAL_SECONDS);
        /// <summary>
        /// Raises Timer_Elapsed on a thread-pool thread once per second while a test runs; started
        /// in StartTest and stopped in StopTest.
        /// </summary>
        private Timer _Timer;

        /// <summary>
        /// Remaining settle time, copied from RunInfo.WaitTimeSpan in ResetProgress and reduced by
        /// one tick on each Waiting tick until it reaches zero or below.
        /// </summary>
        private TimeSpan _WaitTimeSpan;

        /// <summary>
        /// Remaining test time, counted down the same way on each Testing tick.
        /// </summary>
        private TimeSpan _TestTimeSpan;
        /// <summary>
        /// Test-phase readings waiting to be written: one added when Testing starts and one per
        /// Testing tick, flushed by SaveTestTimeDatas at 3600 entries, at the timed end or on a
        /// manual stop.
        /// </summary>
        private List<DBPressureLeakTestPointData> _TestTimeDatas;
        /// <summary>
        /// 图表X轴限制最大值(分钟)
        /// </summary>
        private const double _XAxesMaxLimit_Minutes_Default = 0.5;
        /// <summary>
        /// Current X range threshold in minutes; when chart time passes it, Timer_Elapsed doubles
        /// both it and the label step, giving 0.5, 1, 2, 4 minutes and so on.
        /// </summary>
        private double _XAxesMaxLimit_Minutes = _XAxesMaxLimit_Minutes_Default;
        private const double _XAxesMinStep_Minutes_Default = 0.1;
        /// <summary>
        /// Minimum X label spacing in minutes, doubled together with the threshold: 0.1, 0.2, 0.4
        /// and so on. Its default constant also serves as the 10 percent padding factor in
        /// SetYAxesLimit.
        /// </summary>
        private double _XAxesMinStep_Minutes = _XAxesMinStep_Minutes_Default;

        /// <summary>
        /// 图表Y轴最小值限制
        /// </summary>
        private double? _YAxesMinLimit;
        /// <summary>
        /// 图表Y轴最大值限制
        /// </summary>
        private double? _YAxesMaxLimit;

        /// <summary>
        /// 绘图区边框-颜色(浅色样式)
        /// </summary>
        private SolidColorPaint _FrameStroke_Light;
        /// <summary>
        /// 绘图区边框-颜色(深色样式)
        /// </summary>
        private SolidColorPaint _FrameStroke_Dark;

        /// <summary>
        /// X/Y轴-辅助线-颜色(浅色样式)
        /// </summary>
        private SolidColorPaint _SeparatorsPaint_Light;
        /// <summary>
        /// X/Y轴-辅助线-颜色(深色样式)
        /// </summary>
        private SolidColorPaint _SeparatorsPaint_Dark;

        /// <summary>
        /// X/Y轴-标签-颜色(浅色样式)
        /// </summary>
        private SolidColorPaint _LabelPaint_Light;
        /// <summary>
        /// X/Y轴-标签-颜色(深色样式)
        /// </summary>
        private SolidColorPaint _LabelPaint_Dark;

        /// <summary>
        /// 活数据折线颜色
        /// </summary>
        private SolidColorPaint _LineStroke;

        /// <summary>
        /// 倒计时分隔线颜色
        /// </summary>
        private SolidColorPaint _SplitLineStroke;

        /// <summary>
        /// 图表X轴
        /// </summary>
        private TimeSpan _ChartTimeSpan = TimeSpan.Zero;
        /// <summary>
        /// 活数据数值
        /// </summary>
        private double _LiveDataValue = double.NaN;
        /// <summary>
        /// 活数据-最小值
        /// </summary>
        private double? _LiveDataValueMin;
        /// <summary>
        /// 活数据-最大值
        /// </summary>
        private double? _LiveDataValueMax;
        /// <summary>
        /// 活数据-数值集合
        /// </summary>
        private readonly ObservableCollection<TimeSpanPoint> _LiveDataValues = new ObservableCollection<TimeSpanPoint>();
        /// <summary>
        /// 等待时间-分隔线（等待时间和测试时间的分界线）-值集合
        /// </summary>
        private readonly ObservableCollection<TimeSpanPoint> _WaitTimeSplitLineValues = new ObservableCollection<TimeSpanPoint>();
        /// <summary>
        /// 测试时间-分隔线（测试时间结束位置）-值集合
        /// </summary>
        private readonly ObservableCollection<TimeSpanPoint> _TestTimeSplitLineValues = new ObservableCollection<TimeSpanPoint>();


        /// <summary>
        /// Phase of the test; Timer_Elapsed ignores ticks in Stop and Complete, and SaveData
        /// proceeds only outside Stop, Prepare and Waiting.
        /// </summary>
        private PressureLeakTestRunningState _RunningState;
        /// <summary>
        /// 状态
        /// </summary>
        public PressureLeakTestRunningState RunningState
        {
            get { return _RunningState; }
            set { SetProperty(ref _RunningState, value); }
        }
        private bool _IsRunning;
        /// <summary>
        /// 压力泄漏测试是否正在运行
        /// true-正在运行
        /// false-已停止
        /// </summary>
        public bool IsRunning
        {
            get { return _IsRunning; }
            set { SetProperty(ref _IsRunning, value); }
        }
        /// <summary>
        /// Toggled by ShowData and ShowChart.
        /// </summary>
        public bool _IsShowData = false;
        /// <summary>
        /// TRUE-显示数据+图表
        /// FALSE-显示图表
        /// </summary>
        public bool IsShowData
        {
            get { return _IsShowData; }
            set { SetProperty(ref _IsShowData, value); }
        }
        public ICommand ZeroCommand { get; private set; }
        public ICommand StartCommand { get; private set; }
        public ICommand StopCommand { get; private set; }
        public ICommand ShowDataCommand { get; private set; }
        public ICommand ShowChartCommand { get; private set; }

        /// <summary>
        /// Display copy of the latest reading; ReceiveLiveData updates its fields in place rather
        /// than replacing the object, and Timer_Elapsed reads IsStabled from it to leave Prepare.
        /// </summary>
        public LiveData _LiveData = new LiveData();
        /// <summary>
        /// 活数据
        /// </summary>
        public LiveData LiveData
        {
            get { return _LiveData; }
            set { SetProperty(ref _LiveData, value); }
        }

        /// <summary>
        /// 测试信息
        /// </summary>
        public PressureLeakTestInfo TestInfo { get; set; }

        /// <summary>
        /// Fraction of the settle time elapsed, from 0 to 1, recomputed on each Waiting tick.
        /// </summary>
        public double _WaitTimeProgress;
        public double WaitTimeProgress
        {
            get { return _WaitTimeProgress; }
            set { SetProperty(ref _WaitTimeProgress, value); }
        }
        public string _WaitTimeCountDownStr;
        public string WaitTimeCountDownStr
        {
            get { return _WaitTimeCountDownStr; }
            set { SetProperty(ref _WaitTimeCountDownStr, value); }
        }

        /// <summary>
        /// Fraction of the test time elapsed, from 0 to 1, recomputed on each Testing tick.
        /// </summary>
        public double _TestTimeProgress;
        public double TestTimeProgress
        {
            get { return _TestTimeProgress; }
            set { SetProperty(ref _TestTimeProgress, value); }
        }
        public string _TestTimeCountDownStr;
        public string TestTimeCountDownStr
        {
            get { return _TestTimeCountDownStr; }
            set { SetProperty(ref _TestTimeCountDownStr, value); }
        }

        /// <summary>
        /// 压力泄漏测试运行
        /// </summary>
        public PressureLeakRunningWindow RunningWindow { get; set; }
        #endregion

        #region 图表

        /// <summary>
        /// Three line series built in InitChart: live readings, then the settle-start marker, then
        /// the test-start marker.
        /// </summary>
        public ObservableCollection<ISeries> Series { get; set; }
        /// <summary>
        /// Single-element arrays; the rest of the class uses index 0 only.
        /// </summary>
        public Axis[] XAxes { get; set; }
        public Axis[] YAxes { get; set; }
        public DrawMarginFrame Frame { get; set; }
        public Margin DrawMargin { get; set; }

        #endregion

        /// <summary>
        /// While a test runs, leaving needs confirmation. On confirm the test is stopped without
        /// SaveData, so no results are calculated or shown; declining keeps the test running. On
        /// both leaving paths the reading handler is removed before base.GoBack.
        /// </summary>
        public override void GoBack()
        {
            if (IsRunning)
            {
                var message = LanguageHelper.LanguageResource;
                QuestionDialog dialog = new QuestionDialog(message["Tip"], message["DiagnoseReturnTip"], "", "");
                var result = dialog.ShowDialog();
                if (result != null && result.Value)
                {
                    StopTest();

                    RegisterEvents(false);

                    base.GoBack();
                }
            }
            else
            {
                RegisterEvents(false);

                base.GoBack();
            }
        }

        #region 方法

        /// <summary>
        /// Asks the controller to zero and shows a success or failure dialog based on the returned
        /// flag; no state in this class changes.
        /// </summary>
        private void Zero()
        {
            var message = LanguageHelper.LanguageResource;
            bool result = ControllerAPI.SetZero();
            if (result == false)
            {
                var failDialog = new InformationDialog(message["ZeroClearing"], CombineMultiLanguage(new List<string> { message["ZeroClearing"], message["Failed"] }), false);
                failDialog.ShowDialog();
            }
            else
            {
                var successDialog = new InformationDialog(message["ZeroClearing"], CombineMultiLanguage(new List<string> { message["ZeroClearing"], message["Successful"] }), true);
                successDialog.ShowDialog();
            }
        }
        private void Start()
        {
            StartTest();
        }
        /// <summary>
        /// StopTest leaves RunningState as it was, so SaveData opens results only if the test had
        /// reached Testing; a stop during Prepare or Waiting just ends the run.
        /// </summary>
        private void Stop()
        {
            // The points gathered since the last write are kept, as the timed end keeps them.
            if (IsRunning) SaveTestTimeDatas();

            StopTest();

            SaveData();
        }
        private void ShowData()
        {
            IsShowData = true;
        }
        private void ShowChart()
        {
            IsShowData = false;
        }

        public override void OnLoaded()
        {
            Init();
        }

        /// <summary>
        /// 初始化参数
        /// </summary>
        private void InitParameter()
        {

        }

        /// <summary>
        /// 初始化
        /// </summary>
        private void Init()
        {
            // Pushes the run's unit and pressure type to the controller before subscribing to
            // readings.
            ModuleAPI.SetCurrentRangeUnit(TestInfo.RunInfo.UnitId);
            ControllerAPI.SetPressureType(TestInfo.RunInfo.PType);

            InitParameter();

            RegisterEvents(true);
        }

        private void RegisterEvents(bool value)
        {
            if (value)
            {
                // Removing before adding keeps a single subscription even when this is called with
                // true twice, as happens when SaveData re-registers after an unsaved result; a
                // second handler would process each reading twice.
                ControllerAPI.LiveDataReceived -= ReceiveLiveData;
                ControllerAPI.LiveDataReceived += ReceiveLiveData;
            }
            else
            {
                ControllerAPI.LiveDataReceived -= ReceiveLiveData;
            }
        }

        /// <summary>
        /// 初始化图表
        /// </summary>
        private void InitChart()
        {
            // Straight-segment lines with no fill, no point markers and no hover; each marker
            // series holds two points at one X, which draws a vertical line.
            Series = new ObservableCollection<ISeries>
            {
                new LineSeries<TimeSpanPoint>
                {
                    Values = _LiveDataValues,
                    Fill = null,
                    Stroke = _LineStroke,
                    GeometryFill=null,
                    GeometryStroke=null,
                    LineSmoothness=0,
                    IsHoverable=false,
                },
                 new LineSeries<TimeSpanPoint>
                {
                    Values = _WaitTimeSplitLineValues,
                    Fill = null,
                    Stroke = _SplitLineStroke,
                    GeometryFill=null,
                    GeometryStroke=null,
                    LineSmoothness=0,
                    IsHoverable=false,
                },
                new LineSeries<TimeSpanPoint>
                {
                    Values = _TestTimeSplitLineValues,
                    Fill = null,
                    Stroke = _SplitLineStroke,
                    GeometryFill=null,
                    GeometryStroke=null,
                    LineSmoothness=0,
                    IsHoverable=false,
                },
            };
            // X values are TimeSpan ticks, so the labeler turns them back into a TimeSpan string,
            // and MinLimit 0 pins the axis to the test start while the maximum is left to follow
            // the data.
            XAxes = new Axis[]
             {
                 new Axis
                 {
                     Labeler = value =>new TimeSpan((long)value).ToString(),
                     TextSize=26,
                     MinLimit=TimeSpan.FromMinutes(0).Ticks,
                 }
             };
            YAxes = new Axis[]
            {
                new Axis
                {
                    TextSize=26,
                }
            };
            // Frame border paint is set later by RefreshTheme.
            Frame = new DrawMarginFrame();

            // ResetChart and RefreshTheme both index XAxes[0] and YAxes[0], so they must run after
            // the axes are created.
            ResetChart();

            RefreshTheme();
        }

        /// <summary>
        /// 重置图表
        /// </summary>
        private void ResetChart()
        {
            // Clears chart time, the sampled value and the observed range, so the next tick starts
            // a fresh trace at time zero.
            _ChartTimeSpan = default;
            _LiveDataValue = double.NaN;
            _LiveDataValueMin = default;
            _LiveDataValueMax = default;

            _LiveDataValues.Clear();
            _WaitTimeSplitLineValues.Clear();
            _TestTimeSplitLineValues.Clear();

            // Returns the X threshold and step to 0.5 and 0.1 minutes; null Y limits hand the Y
            // range back to automatic scaling until two different readings are seen.
            _XAxesMaxLimit_Minutes = _XAxesMaxLimit_Minutes_Default;
            _XAxesMinStep_Minutes = _XAxesMinStep_Minutes_Default;
            SetChartXAxes();
            _YAxesMinLimit = default;
            _YAxesMaxLimit = default;
            SetChartYAxes();
        }

        /// <summary>
        /// 设置Y轴的值限制
        /// </summary>
        private void SetYAxesLimit()
        {
            // Needs two distinct readings; before that there is no range to pad.
            if (_LiveDataValueMin == null || _LiveDataValueMax == null) return;

            //图表显示Y轴限制值
            var offsetValue = Math.Abs(_LiveDataValueMax.Value - _LiveDataValueMin.Value) * _XAxesMinStep_Minutes_Default;
            // Pads the observed range by 10 percent on each side. Example: a min of 100 and a max
            // of 110 give an offset of 1 and limits of 99 to 111.
            _YAxesMinLimit = _LiveDataValueMin.Value - offsetValue;
            _YAxesMaxLimit = _LiveDataValueMax.Value + offsetValue;

            SetChartYAxes();

            // The marker points are moved so the vertical lines keep spanning the full Y range
            // after it changes, including markers placed while the limits were still null.
            if (_WaitTimeSplitLineValues.Count > 1)
            {
                _WaitTimeSplitLineValues[0].Value = _YAxesMinLimit;
                _WaitTimeSplitLineValues[1].Value = _YAxesMaxLimit;
            }
            if (_TestTimeSplitLineValues.Count > 1)
            {
                _TestTimeSplitLineValues[0].Value = _YAxesMinLimit;
                _TestTimeSplitLineValues[1].Value = _YAxesMaxLimit;
            }
        }

        /// <summary>
        /// 设置图表X轴
        /// </summary>
        private void SetChartXAxes()
        {
            // The X axis is measured in ticks, so minutes are converted; 0.1 minutes is 6 seconds
            // between labels.
            XAxes[0].MinStep = TimeSpan.FromMinutes(_XAxesMinStep_Minutes).Ticks;
        }
        /// <summary>
        /// 设置图表Y轴
        /// </summary>
        private void SetChartYAxes()
        {
            // Null limits let the axis scale itself.
            YAxes[0].MinLimit = _YAxesMinLimit;
            YAxes[0].MaxLimit = _YAxesMaxLimit;
        }

        /// <summary>
        /// 初始化表格
        /// </summary>
        private void InitTable()
        {
            ResetTable();
        }

        /// <summary>
        /// 重置表格
        /// </summary>
        private void ResetTable()
        {
            // Clears the previous run's table values held in TestInfo.TestData.
            TestInfo.TestData.Reset();
        }

        /// <summary>
        /// 初始化进度条
        /// </summary>
        private void InitProgress()
        {
            ResetProgress();
        }

        /// <summary>
        /// 重置进度条
        /// </summary>
        private void ResetProgress()
        {
            // Restarts both countdowns from the configured settle and test times, showing them in
            // full with zero progress.
            _WaitTimeSpan = TestInfo.RunInfo.WaitTimeSpan;
            _TestTimeSpan = TestInfo.RunInfo.TestTimeSpan;

            WaitTimeProgress = 0;
            WaitTimeCountDownStr = _WaitTimeSpan.ToString();

            TestTimeProgress = 0;
            TestTimeCountDownStr = _TestTimeSpan.ToString();
        }

        /// <summary>
        /// 初始化计时器
        /// </summary>
        private void InitTimer()
        {
            // One-second interval matching _TimerInterval; AutoReset keeps it firing until
            // StopTest.
            _Timer = new Timer(1000);
            _Timer.AutoReset = true;
            _Timer.Elapsed += Timer_Elapsed;
        }

        /// <summary>
        /// 刷新主题
        /// </summary>
        private void RefreshTheme()
        {
            // Picks dark or light paints for the frame, grid lines and labels from the user's
            // theme; any theme other than Dark gets the light set.
            if (Configuration.UserConfig.Instance.Theme == Configuration.ThemeType.Dark)
            {
                Frame.Stroke = _FrameStroke_Dark;

                XAxes[0].SeparatorsPaint = _SeparatorsPaint_Dark;
                YAxes[0].SeparatorsPaint = _SeparatorsPaint_Dark;

                XAxes[0].LabelsPaint = _LabelPaint_Dark;
                YAxes[0].LabelsPaint = _LabelPaint_Dark;
            }
            else
            {
                Frame.Stroke = _FrameStroke_Light;

                XAxes[0].SeparatorsPaint = _SeparatorsPaint_Light;
                YAxes[0].SeparatorsPaint = _SeparatorsPaint_Light;

                XAxes[0].LabelsPaint = _LabelPaint_Light;
                YAxes[0].LabelsPaint = _LabelPaint_Light;
            }
        }
        #endregion

        #region 启动/暂停/继续/快进/停止/重置

        /// <summary>
        /// 开始测试
        /// </summary>
        private void StartTest()
        {
            // The timer starts before StartRunning sets Prepare, so any tick that reads the state
            // in between sees Stop and returns. The buffer is cleared so points from an earlier
            // run are not written with this one.
            IsRunning = true;
            RunningState = PressureLeakTestRunningState.Stop;
            ResetChart();
            ResetTable();
            ResetProgress();
            _TestTimeDatas.Clear();
            _Timer.Start();
            StartRunning();
        }
        /// <summary>
        /// 停止测试
        /// </summary>
        private void StopTest()
        {
            // Does not change RunningState, so a later SaveData sees the phase the test was in.
            StopRunning();
            _Timer.Stop();
            IsRunning = false;
        }
        /// <summary>
        /// 开始运行(设置目标压力)
        /// </summary>
        private void StartRunning()
        {
            // Sends the test pressure in the run's unit as the controller target; Prepare then
            // holds until LiveData.IsStabled, which is checked on each tick.
            ControllerAPI.SetTarget(TestInfo.RunInfo.GetTestPressureValue(), TestInfo.RunInfo.UnitId);
            RunningState = PressureLeakTestRunningState.Prepare;
        }

        /// <summary>
        /// 开始等待
        /// </summary>
        private void StartWaitTime()
        {
            // Calls SetMeasure, the same call StopRunning makes, and starts the settle countdown.
            ControllerAPI.SetMeasure();
            RunningState = PressureLeakTestRunningState.Waiting;
        }

        /// <summary>
        /// 开始测试时间
        /// </summary>
        private void StartTestTime(double liveDataValue)
        {
            // The reading on the tick the settle countdown ends becomes the start pressure,
            // stamped with the current UTC time; later end pressures are stamped one tick after
            // each other from there.
            TestInfo.TestData.InitPressure(liveDataValue, DateTime.UtcNow);

            // Empties the point table so it holds only this run's points, then buffers the start
            // reading as the first point.
            DBPressureLeakTestPointData.CreatOrClearTable();
            _TestTimeDatas.Add(new DBPressureLeakTestPointData(liveDataValue));

            RunningState = PressureLeakTestRunningState.Testing;
        }
        /// <summary>
        /// 停止运行
        /// </summary>
        private void StopRunning()
        {
            ControllerAPI.SetMeasure();
        }

        /// <summary>
        /// 计时器-触发
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Checked on the timer thread before marshalling, so idle and finished states cost no
            // dispatcher call.
            if (RunningState == PressureLeakTestRunningState.Stop || RunningState == PressureLeakTestRunningState.Complete)
            {
                return;
            }

            // Invoke blocks the timer thread until the UI thread has run the body, so chart
            // collections and bound properties are touched only on the UI thread.
            Application.Current.Dispatcher.Invoke(() =>
            {
                // Samples the last value stored by ReceiveLiveData; only one reading per second is
                // plotted, whatever arrived in between.
                var liveDataValue = _LiveDataValue;

                //1，X轴设置
                if (_ChartTimeSpan.TotalMinutes > _XAxesMaxLimit_Minutes)
                {
                    // Example: on the tick where chart time is 31 s, 0.517 minutes exceeds 0.5, so
                    // the threshold becomes 1 minute and the step 0.2 minutes; the next doubling
                    // comes at 61 s.
                    _XAxesMaxLimit_Minutes *= 2;
                    _XAxesMinStep_Minutes *= 2;
                    SetChartXAxes();
                }
                //2，Y轴设置(限制-上下限)
                if (_LiveDataValueMin == null) _LiveDataValueMin = liveDataValue;
                else if (_LiveDataValueMax == null)
                {
                    // The first tick only records a minimum. A reading equal to it is ignored, and
                    // the first different reading becomes the maximum (swapping if it is lower);
                    // that is when the Y limits are first set.
                    if (liveDataValue > _LiveDataValueMin.Value)
                    {
                        _LiveDataValueMax = liveDataValue;
                        SetYAxesLimit();
                    }
                    else if (liveDataValue < _LiveDataValueMin.Value)
                    {
                        //交换-位置
                        _LiveDataValueMax = _LiveDataValueMin;
                        _LiveDataValueMin = liveDataValue;
                        SetYAxesLimit();
                    }
                }
                else
                {
                    // Once both are known, the observed range widens with each new extreme, but
                    // the limits are recomputed only when a reading passes a padded limit.
                    // Example: with limits 99 to 111, a reading of 110.5 raises the max without
                    // rescaling, while 112 gives an offset of 1.2 and limits of 98.8 to 113.2.
                    if (liveDataValue > _LiveDataValueMax.Value)
                    {
                        _LiveDataValueMax = liveDataValue;
                        if (_LiveDataValueMax > _YAxesMaxLimit)
                        {
                            SetYAxesLimit();
                        }
                    }
                    else if (liveDataValue < _LiveDataValueMin.Value)
                    {
                        _LiveDataValueMin = liveDataValue;
                        if (_LiveDataValueMin < _YAxesMinLimit)
                        {
                            SetYAxesLimit();
                        }
                    }
                }

                // Each tick that gets past the state check plots one point, whichever phase is
                // active.
                _LiveDataValues.Add(new TimeSpanPoint(_ChartTimeSpan, liveDataValue));

                if (RunningState == PressureLeakTestRunningState.Prepare)
                {
                    // The first stable reading in Prepare marks the chart with a vertical line at
                    // the current time and starts the settle countdown; until then Prepare has no
                    // time limit.
                    if (LiveData.IsStabled)
                    {
                        _WaitTimeSplitLineValues.Add(new TimeSpanPoint(_ChartTimeSpan, _YAxesMinLimit));
                        _WaitTimeSplitLineValues.Add(new TimeSpanPoint(_ChartTimeSpan, _YAxesMaxLimit));

                        StartWaitTime();
                    }
                }
                else if (RunningState == PressureLeakTestRunningState.Waiting)
                {
                    // Example: with a 60 s settle time, after 15 ticks 45 s remain and progress is
                    // 15/60 = 0.25. The countdown counts ticks, not wall-clock time.
                    _WaitTimeSpan = _WaitTimeSpan.Subtract(_TimerInterval);
                    var waitTimeProgress = (TestInfo.RunInfo.WaitTimeSpan - _WaitTimeSpan) / TestInfo.RunInfo.WaitTimeSpan;
                    WaitTimeProgress = waitTimeProgress;
                    WaitTimeCountDownStr = _WaitTimeSpan.ToString();

                    // On the tick the countdown reaches zero, the test-start line is drawn and the
                    // current reading becomes the start pressure, so the Testing branch first runs
                    // on the next tick.
                    if (_WaitTimeSpan.TotalSeconds <= 0)
                    {
                        _TestTimeSplitLineValues.Add(new TimeSpanPoint(_ChartTimeSpan, _YAxesMinLimit));
                        _TestTimeSplitLineValues.Add(new TimeSpanPoint(_ChartTimeSpan, _YAxesMaxLimit));

                        StartTestTime(liveDataValue);
                    }
                }
                else if (RunningState == PressureLeakTestRunningState.Testing)
                {
                    // Each Testing tick consumes one second of test time.
                    _TestTimeSpan = _TestTimeSpan.Subtract(_TimerInterval);

                    var testTimeProgress = (TestInfo.RunInfo.TestTimeSpan - _TestTimeSpan) / TestInfo.RunInfo.TestTimeSpan;

                    TestTimeProgress = testTimeProgress;
                    TestTimeCountDownStr = _TestTimeSpan.ToString();

                    // The end pressure timestamp is one tick past the previous one rather than
                    // read from the clock, so the stored times advance in exact one-second steps.
                    var nextValueTime = TestInfo.TestData.EndPressure.DateTime.Add(_TimerInterval);
                    TestInfo.TestData.SetEndPressure(liveDataValue, nextValueTime);
                    // Leak figures are recalculated on each tick, so the table follows the test
                    // live.
                    TestInfo.TestData.CalculateData(TestInfo.RunInfo);

                    _TestTimeDatas.Add(new DBPressureLeakTestPointData(liveDataValue));

                    // Order matters: StopTest stops the timer first, the remaining points are
                    // written, then Complete makes later ticks return and lets SaveData open the
                    // results.
                    if (_TestTimeSpan.TotalSeconds <= 0)
                    {
                        StopTest();

                        SaveTestTimeDatas();

                        RunningState = PressureLeakTestRunningState.Complete;

                        SaveData();
                    }
                    else
                    {
                        //测试点达到3600个时存储
                        if (_TestTimeDatas.Count >= 3600)
                        {
                            // At one point per second this writes about once an hour, which keeps
                            // the buffer bounded on long tests; the start point counts toward the
                            // 3600.
                            SaveTestTimeDatas();
                        }
                    }
                }

                // Advanced after plotting, so the first point sits at zero and each later one 1 s
                // further on.
                _ChartTimeSpan = _ChartTimeSpan.Add(_TimerInterval);
            });
        }

        /// <summary>
        /// 接收下位机传递的参数
        /// </summary>
        /// <param name="liveData"></param>
        private void ReceiveLiveData(IXVOTRA.NngClient.Model.LiveData liveData)
        {
            // Called by ControllerAPI for each reading, on whatever thread raises the event; the
            // body is marshalled to the UI thread because it sets bound properties and the value
            // the timer samples.
            Application.Current.Dispatcher.Invoke(() =>
            {
                LiveData.RangeText = liveData.RangeText;
                LiveData.ValueText = liveData.ValueText;
                LiveData.UnitText = liveData.UnitText;
                // Only stored here; the chart sees it on the next timer tick.
                _LiveDataValue = liveData.Value;
                // Timer_Elapsed checks this flag to leave Prepare.
                LiveData.IsStabled = liveData.IsStabled;

                // Any other mode leaves the previous icon in place.
                if (liveData.RangeSelectionMode == RangeSelectionMode.Manual)
                {
                    LiveData.RangeModeIconSource = "manualRange_AutoStep_DrawingImage";
                }
                else if (liveData.RangeSelectionMode == RangeSelectionMode.Auto)
                {
                    LiveData.RangeModeIconSource = "autoRange_AutoStep_DrawingImage";
                }

                // The icon is chosen by module type, black for any theme but Dark and white for
                // Dark; a PMH board that is neither Liquid nor Gas, or a type not listed, leaves
                // the icon unchanged.
                switch (liveData.ControllerPMType)
                {
                    case BoardPMType.Unknown:
                    case BoardPMType.Controlling:
                        {
                            LiveData.RangeSelectIconSource = Configuration.UserConfig.Instance.Theme != Configuration.ThemeType.Dark ? "intModule_Black_Range_DrawingImage" : "intModule_White_Range_DrawingImage";
                            break;
                        }
                    case BoardPMType.PMH:
                        {
                            if (liveData.BoardType == ControllerBoardType.Liquid)
                            {
                                LiveData.RangeSelectIconSource = Configuration.UserConfig.Instance.Theme != Configuration.ThemeType.Dark ? "pmhModule_Black_Range_DrawingImage" : "pmhModule_White_Range_DrawingImage";
                            }
                            else if (liveData.BoardType == ControllerBoardType.Gas)
                            {
                                LiveData.RangeSelectIconSource = Configuration.UserConfig.Instance.Theme != Configuration.ThemeType.Dark ? "intModule_Black_Range_DrawingImage" : "intModule_White_Range_DrawingImage";
                            }
                            break;
                        }
                    case BoardPMType.PML:
                        {
                            LiveData.RangeSelectIconSource = Configuration.UserConfig.Instance.Theme != Configuration.ThemeType.Dark ? "pmlModule_Black_Range_DrawingImage" : "pmlModule_White_Range_DrawingImage";
                            break;
                        }
                    case BoardPMType.ExtA:
                    case BoardPMType.ExtB:
                        {
                            LiveData.RangeSelectIconSource = Configuration.UserConfig.Instance.Theme != Configuration.ThemeType.Dark ? "extModule_Black_Range_DrawingImage" : "extModule_White_Range_DrawingImage";
                            break;
                        }
                    case BoardPMType.ATM:
                    case BoardPMType.BPM:
                        {
                            LiveData.RangeSelectIconSource = Configuration.UserConfig.Instance.Theme != Configuration.ThemeType.Dark ? "atmModule_Black_Range_DrawingImage" : "atmModule_White_Range_DrawingImage";
                            break;
                        }
                }

                // Display updates happen even when idle; the precision check below runs only while
                // a test runs.
                if (IsRunning == false) return;

                //ATM的设置
                if (liveData.Decimals > this.TestInfo.TestData.Decimals)
                {
                    // Precision only rises, and only during Testing: the table is reformatted and
                    // recalculated at the finer precision, while a higher Decimals seen in other
                    // phases is not applied.
                    if (RunningState == PressureLeakTestRunningState.Testing)
                    {
                        this.TestInfo.TestData.Decimals = liveData.Decimals;
                        this.TestInfo.TestData.Format();
                        this.TestInfo.TestData.CalculateData(this.TestInfo.RunInfo);
                    }
                }
            });
        }
        #region 保存数据

        /// <summary>
        /// 保存测试时间的数据
        /// </summary>
        private void SaveTestTimeDatas()
        {
            // An empty buffer does nothing, so a second call in a row writes nothing.
            if (_TestTimeDatas.Count > 0)
            {
                DBPressureLeakTestPointData.Insert(_TestTimeDatas);
                _TestTimeDatas.Clear();
            }
        }

        private void SaveData()
        {
            // Only a test that reached Testing or Complete has results to show.
            if (RunningState == PressureLeakTestRunningState.Stop || RunningState == PressureLeakTestRunningState.Prepare || RunningState == PressureLeakTestRunningState.Waiting)
            {
                return;
            }

            //注销程序事件
            RegisterEvents(false);

            //保存表格图表等数据
            TestInfo.CalculateResultData();
            // Events are unregistered before the modal result window opens, so readings stop
            // updating the display while it is shown; the chart image comes from RunningWindow,
            // which must be set by now.
            TestInfo.TestData.ChartImage = RunningWindow.GetChartImage();

            // ShowDialog blocks until the result window closes.
            PressureLeakResultInfoViewModel vm = new PressureLeakResultInfoViewModel(TestInfo);
            var window = new PressureLeakResultInfoWindow(vm);
            var result = window.ShowDialog();

            if (result != null && result.Value)
            {
                if (vm.IsSaved)
                {
                    // Saved results close this window with a true result.
                    RaiseCloseRequest(true);
                }
                else
                {
                    // Accepted but not saved: the computed result is discarded and readings are
                    // received again, leaving the window open for another run.
                    TestInfo.ResultData = new PressureLeakResultData();

                    //未保存，重新注册事件
                    RegisterEvents(true);
                }
            }
            else
            {
                // A cancelled or closed result window closes this window with false, without
                // saving.
                RaiseCloseRequest(false);
            }
        }

        #endregion
        #endregion
    }
}
