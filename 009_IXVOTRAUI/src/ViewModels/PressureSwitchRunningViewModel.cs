/*
 * Drives a pressure-switch test run for a WPF window. On load it sets up the controller and the
 * control limits, subscribes to the controller's live-data event, and runs the test as a state
 * machine inside that handler. Starting a run resets the chart and table and vents to the lower
 * control limit (Vent). Once the reading settles there, the board is told to cycle between the
 * limits (Running). Each reported switching transition is stored in the current cycle's table row,
 * plotted as a marker and checked for repeatability; a cycle ends when the last three action
 * values in the tested direction agree, and the next cycle vents again until CycleCount cycles are
 * done. Out-of-range readings, a timeout, a user stop or a confirmed GoBack end the run, and
 * SaveData passes the results to a modal result window that either closes this window or re-arms
 * it for another run.
 */
using System.Diagnostics;
using System.Windows.Input;
using System.Windows.Threading;
using Configuration;
using Framework;
using LiveChartsCore;
using LiveChartsCore.Defaults;
using LiveChartsCore.Drawing;
using LiveChartsCore.Kernel;
using LiveChartsCore.Kernel.Sketches;
using LiveChartsCore.Measure;
using LiveChartsCore.SkiaSharpView;
using LiveChartsCore.SkiaSharpView.Painting;
using LiveChartsCore.SkiaSharpView.WPF;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngClient.API.Module;
using IXVOTRA.NngClient.Model;
using IXVOTRA.NngComm.BusinessModel.Controller;
using IXVOTRA.UI.MasterStyle;
using SkiaSharp;
using System.Collections.ObjectModel;
using Xmas12.Business;
using Xmas12.Core;
using Xmas12.Core.Switch;
using Xmas12.DotNetEx;
using Unit = Xmas12.Core.Unit;
using Application = System.Windows.Application;

namespace IXVOTRA.UI.ViewModels;

public partial class PressureSwitchRunningViewModel : WindowViewModelBase
{
    #region Command

    public ICommand ZeroCommand { get; private set; }

    public ICommand StartCommand { get; private set; }

    public ICommand StopCommand { get; private set; }

    public ICommand ShowDataCommand { get; private set; }

    public ICommand ShowChartCommand { get; private set; }

    #endregion

    #region Properties

    // 压力开关测试信息
    public PressureSwitchTestInfo TestInfo { get; set; }

    /// <summary>
    /// Lower control limit in the test unit. It starts from RunInfo's LRV and InitParameter narrows
    /// it to the controller's input range. It is then used as the venting target, as the base of
    /// the Vent tolerance and as the lower out-of-range bound.
    /// </summary>
    private double _ControlLower;
    
    private double _ControlUpper;

    /// <summary>
    /// The two limits converted to kPa; only these are passed to the board start and stop calls.
    /// </summary>
    private double _ControlLower_kPa;
    
    private double _ControlUpper_kPa;

    /// <summary>
    /// Largest allowed difference between consecutive action values in FitCondition; it is one
    /// fifth of the absolute accuracy over the test range.
    /// </summary>
    private double _CondicationValue;
    
    /// <summary>
    /// Compared against the stopwatch's total minutes on every running sample; reaching it stops
    /// the run with a timeout message.
    /// </summary>
    private int _TotalTestTimeLimit_Minute;
    
    /// <summary>
    /// One-based number of the current cycle, raised by Start_Board. The row
    /// SetpointDatas[_RunCount - 1] receives this cycle's action values, so the count must stay
    /// within CycleCount.
    /// </summary>
    private int _RunCount;
    
    /// <summary>
    /// Times the whole run from StartTest. Its elapsed time is both the chart X value and the
    /// timeout measure, and StopTest resets it to zero.
    /// </summary>
    Stopwatch _Stopwatch;
    
    /// <summary>
    /// Phase of the run: Vent while moving to the lower limit, Running while the board cycles, Stop
    /// after Stop_Board. ReceiveLiveData branches on it.
    /// </summary>
    SWTestBoardState _BoardState;

    // 从下限往上冲，每次的时候
    private List<double> _EachHighValues;
    
    // 从上限往下降，每次的时候
    private List<double> _EachLowValues;

    /// <summary>
    /// Last switching direction reported by the controller. A sample is handled as a new action
    /// only when the reported direction differs, and Start_Board sets it to Invalidity so the first
    /// report of each cycle always counts.
    /// </summary>
    private SwitchingValueType _SwitchingValueType;
    
    /// <summary>
    /// Counts Vent samples within tolerance of the lower limit. It is not reset when a sample falls
    /// outside, so six samples in total, not six in a row, start the cycle.
    /// </summary>
    private int _AroundLowerCount;
    
    /// <summary>
    /// Counts consecutive out-of-range samples while Running; any in-range sample sets it back to
    /// zero.
    /// </summary>
    private int _OverRangeCount;

    #endregion

    // 运行操作

    #region 运行

    private bool _IsRunning;
    
    /// <summary>
    /// Set by StartTest and cleared by StopTest. While false, the live-data handler only refreshes
    /// the display, and GoBack asks for confirmation only while it is true.
    /// </summary>
    public bool IsRunning
    {
        get => _IsRunning;
        set => SetProperty(ref _IsRunning, value);
    }

    #endregion

    // 数据显示

    #region 数据显示

    public bool _IsShowData;

    /// <summary>
    /// True shows the data table, false the chart; ShowData and ShowChart toggle it.
    /// </summary>
    public bool IsShowData
    {
        get => _IsShowData;
        set => SetProperty(ref _IsShowData, value);
    }

    public LiveData _LiveData;

    /// <summary>
    /// Display copy of the latest reading; ReceiveLiveData copies text fields and icon names into
    /// it instead of replacing the object.
    /// </summary>
    public LiveData LiveData
    {
        get => _LiveData;
        set => SetProperty(ref _LiveData, value);
    }

    private string _SwitchOpenValue;

    /// <summary>
    /// Open and close texts from the controller's switch info, updated on every sample that carries
    /// it, even when no test is running.
    /// </summary>
    public string SwitchOpenValue
    {
        get => _SwitchOpenValue;
        set => SetProperty(ref _SwitchOpenValue, value);
    }

    private string _SwitchCloseValue;

    public string SwitchCloseValue
    {
        get => _SwitchCloseValue;
        set => SetProperty(ref _SwitchCloseValue, value);
    }

    #endregion

    // 返回按钮

    #region Back

    public override void GoBack()
    {
        // While a test runs, leaving needs confirmation; if the dialog is declined or closed,
        // nothing happens and the test keeps running. On confirmation the board and timer are
        // stopped and the handler is unsubscribed before navigating, so no further samples reach
        // this instance; no result window is offered on this path.
        if (IsRunning)
        {
            var l = LanguageHelper.LanguageResource;
            QuestionDialog dlg = new QuestionDialog(l["Tip"], l["DiagnoseReturnTip"], "", "");
            var ret = dlg.ShowDialog();
            if (ret != null && (bool)ret)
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

    #endregion

    /// <summary>
    /// Asks the controller to zero the reading and shows its boolean outcome in an information
    /// dialog whose message pairs the zeroing text with the failed or successful text.
    /// </summary>
    private void Zero()
    {
        var l = LanguageHelper.LanguageResource;
        bool ret = ControllerAPI.SetZero();
        if (!ret)
        {
            InformationDialog dlg = new InformationDialog(l["ZeroClearing"],
                CombineMultiLanguage(new List<string>() { l["ZeroClearing"], l["Failed"] }), false);
            dlg.ShowDialog();
        }
        else
        {
            InformationDialog dlg = new InformationDialog(l["ZeroClearing"],
                CombineMultiLanguage(new List<string>() { l["ZeroClearing"], l["Successful"] }), true);
            dlg.ShowDialog();
        }
    }

    private void Start()
    {
        StartTest();
    }

    /// <summary>
    /// Stops the board and timer first so no further samples are evaluated, then offers the
    /// collected data; SaveData returns without a dialog when the first row has neither a high nor
    /// a low value.
    /// </summary>
    private void Stop()
    {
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
    
    /// <summary>
        /// 每次运行相关参数
        /// </summary>
        public PressureSwitchRunningWindow RunningWindow { get; set; }
        
        /// <summary>
        /// Running Init at load means the limits are set and samples already update the display
        /// before any Start.
        /// </summary>
        public override void OnLoaded()
        {
            Init();
        }

        /// <summary>
        /// 初始化按测试条件需要的参数
        /// </summary>
        private void InitParameter()
        {
            // 测试单位/控制下限/控制上限/转换压力单位
            var unit = TestInfo.RunInfo.GetUnit();
            // The controller's input range comes in its own unit; both ends are converted into the
            // test unit so they can be compared with the test limits.
            NngTargetInfo target = ControllerAPI.GetTargetInfo();
            Unit unitSource = Units.GetUnitById(target.UnitId);

            double minInputPoint = Units.Convert(target.LrvWithoutSetpointLimit, unitSource, unit);
            double maxInputPoint = Units.Convert(target.UrvWithouSetpointLimit, unitSource, unit);
            
            // 下限 = 测试点下限与 标准输入值中较大的(防止测试压力下限小于标准输入下限)
            _ControlLower = TestInfo.RunInfo.GetLRV();
            _ControlUpper = TestInfo.RunInfo.GetURV();

            // Clamps only when the two ranges overlap. Example: a test range of 0 to 200 against a
            // controller range of -100 to 150 gives limits of 0 to 150, while 200 to 300 against 0
            // to 150 stays 200 to 300.
            if (Xmas12.DotNetEx.XMath.IsLess(minInputPoint, _ControlUpper) &&
                Xmas12.DotNetEx.XMath.IsGreater(maxInputPoint, _ControlLower))
            {
                _ControlLower = Math.Max(minInputPoint, _ControlLower);
                _ControlUpper = Math.Min(maxInputPoint, _ControlUpper);
            }
            
            // The kPa copies go to the board start and stop calls, while SetTarget receives the
            // lower limit in the test unit.
            _ControlLower_kPa = Unit.Convert(_ControlLower, unit, PressureUnit.kPa);
            _ControlUpper_kPa = Unit.Convert(_ControlUpper, unit, PressureUnit.kPa);

            // Example: an absolute accuracy of 0.1 over the range gives a tolerance of 0.02
            // between successive action values.
            _CondicationValue = ((TAccuracy)TestInfo.RunInfo.Accuracy).GetAccuracyAbsValue(TestInfo.RunInfo.GetRange()) / 5;
        }
        
        /// <summary>
        /// 初始化参数
        /// </summary>
        private void Init()
        {
            // 修改测量压力单位、转换压力类型、参数初始化、注册所有事件
            ModuleAPI.SetCurrentRangeUnit(TestInfo.RunInfo.UnitId);
            // Puts the test's unit and pressure type on the controller before the limits are
            // derived and the handler is subscribed.
            ControllerAPI.SetPressureType(TestInfo.RunInfo.PType);
            InitParameter();
            
            // Subscription comes last, so the limits exist before the first sample can be handled.
            RegisterEvents(true);
        }
        
        /// <summary>
        /// 注册或注销事件
        /// </summary>
        /// <param name="value">状态</param>
        private void RegisterEvents(bool value)
        {
            // 注册前先清除，防止重复注册
            if (value)
            {
                // Removing before adding keeps exactly one subscription of this handler however
                // often RegisterEvents(true) runs, for example again after SaveData.
                ControllerAPI.LiveDataReceived -= ReceiveLiveData;
                ControllerAPI.LiveDataReceived += ReceiveLiveData;
            }
            else
            {
                ControllerAPI.LiveDataReceived -= ReceiveLiveData;
            }
        }

        #region 图表相关

        /// <summary>
        /// InitChart builds this as the live pressure line followed by rising and falling
        /// action-point markers, each bound to one of the private point collections.
        /// </summary>
        public ObservableCollection<ISeries>? Series { get; set;  }
        
        /// <summary>
        /// InitChart must create these arrays before ResetChart, SetChartXAxes, SetChartYAxes or
        /// RefreshTheme run, since those index element 0 directly.
        /// </summary>
        public Axis[]? XAxes { get; set; }

        public Axis[]? YAxes { get; set; }
        
        /// <summary>
        /// 图表中框架线颜色和样式
        /// </summary>
        public DrawMarginFrame Frame { get; set; }
        
        /// <summary>
        /// 图表的上下左右边高度
        /// </summary>
        public Margin DrawMargin { get; set; }
        
        /// <summary>
        /// Initial visible time span of the X axis. ReceiveLiveData doubles it whenever the elapsed
        /// time passes it: 0.5, 1, 2, 4 minutes and so on.
        /// </summary>
        private const double _XAxesMaxLimit_Minutes_Default = 0.5;

        private double _XAxesMaxLimit_Minutes;
        
        /// <summary>
        /// Initial X label spacing, doubled together with the span so the number of labels stays
        /// the same. The same 0.1 value is also used as the fraction by which the Y range is padded
        /// around action values.
        /// </summary>
        private const double _XAxesMinStep_Minutes_Default = 0.1;
        
        private double _XAxesMinStep_Minutes;

        /// <summary>
        /// 判断第一个动作点输出，本来是一插入，因更新显示范围比较麻烦，这里在第一个点赋值一下
        /// </summary>
        private bool _IsChartFirstActionPoint;
        
        /// <summary>
        /// Y range in the test unit. It starts at the test LRV and URV, is moved around the first
        /// action value, and afterwards only widens.
        /// </summary>
        private double _YAxesMinLimit;
        
        private double _YAxesMaxLimit;
        
        /// <summary>
        /// Light and dark paint pairs; RefreshTheme picks one of each pair by the configured theme.
        /// </summary>
        private LiveChartsCore.SkiaSharpView.Painting.SolidColorPaint _FrameStroke_Light;
        private LiveChartsCore.SkiaSharpView.Painting.SolidColorPaint _FrameStroke_Dark;
        
        private LiveChartsCore.SkiaSharpView.Painting.SolidColorPaint _SeparatorsPaint_Light;
        private LiveChartsCore.SkiaSharpView.Painting.SolidColorPaint _SeparatorsPaint_Dark;

        private LiveChartsCore.SkiaSharpView.Painting.SolidColorPaint _LabelPaint_Light;
        private LiveChartsCore.SkiaSharpView.Painting.SolidColorPaint _LabelPaint_Dark;

        /// <summary>
        /// Shared stroke for the live line and for the outline of both action-marker series.
        /// </summary>
        private LiveChartsCore.SkiaSharpView.Painting.SolidColorPaint _LineStroke;

        /// <summary>
        /// 实时数据数据源
        /// </summary>
        private readonly ObservableCollection<TimeSpanPoint> _LiveDataValues = new ObservableCollection<TimeSpanPoint>();
        
        /// <summary>
        /// 上升动作点数据源
        /// </summary>
        private readonly ObservableCollection<TimeSpanPoint> _HighActionValues = new ObservableCollection<TimeSpanPoint>();
        
        /// <summary>
        /// 下降动作点数据源
        /// </summary>
        private readonly ObservableCollection<TimeSpanPoint> _LowActionValues = new ObservableCollection<TimeSpanPoint>();

        /// <summary>
        /// 初始化图表
        /// </summary>
        private void InitChart()
        {
            // 表格
            Series = new ObservableCollection<ISeries>
            {
                // 实时压力的折线
                new LineSeries<TimeSpanPoint>()
                {
                    // The chart observes these collections, so adding or clearing points elsewhere
                    // updates the plot without reassigning Series.
                    Values = _LiveDataValues, //数据来源
                    Fill = null, //填充区域颜色

                    Stroke = _LineStroke,
                    GeometryFill = null,
                    GeometryStroke = null,
                    LineSmoothness = 0, //0代表直线，1代表最平滑
                    IsHoverable = false
                },
                
                // 上升动作点
                new LineSeries<TimeSpanPoint>()
                {
                    Values = _HighActionValues, //数据来源
                    Fill = null, //填充区域颜色
                    
                    Stroke = null,
                    GeometryFill = new SolidColorPaint(SKColors.Lime),
                    GeometryStroke = _LineStroke,
                    GeometrySize = 12,
                    LineSmoothness = 0, //0代表直线，1代表最平滑
                    IsHoverable = false
                },
                
                // 下降动作点
                new LineSeries<TimeSpanPoint>()
                {
                    Values = _LowActionValues, //数据来源
                    Fill = null, //填充区域颜色
                    
                    Stroke = null,
                    GeometryFill = new SolidColorPaint(SKColors.Blue),
                    GeometryStroke = _LineStroke,
                    GeometrySize = 12,
                    LineSmoothness = 0, //0代表直线，1代表最平滑
                    IsHoverable = false
                }
            };

            // X轴标签
            XAxes = new[]
            {
                new Axis()
                {
                    //标签文字内容
                    Labeler = (value) => TimeSpan.FromTicks((long)value).ToString(@"mm\:ss"),
                    
                    //标签字号
                    TextSize = 26,
                    
                    MinLimit = TimeSpan.FromMinutes(0).Ticks,
                }
            };

            // Y轴标签
            YAxes = new[]
            {
                new Axis()
                {
                    //标签字号
                    TextSize = 26
                }
            };

            // The frame must exist before RefreshTheme sets its stroke, just as the axes must
            // exist before ResetChart sets their limits.
            Frame = new DrawMarginFrame();
            
            ResetChart();
            RefreshTheme();
        }
        
        /// <summary>
        /// 重置图表
        /// </summary>
        private void ResetChart()
        {
            // The next non-NaN action value will then replace the Y range with one centred on
            // itself.
            _IsChartFirstActionPoint = true;
            
            // Clearing also drops the null separators between cycles, and StartTest calls this so
            // a new run starts at time zero.
            _LiveDataValues.Clear();
            _HighActionValues.Clear();
            _LowActionValues.Clear();
            
            // 重置X为0.5分钟
            _XAxesMaxLimit_Minutes = _XAxesMaxLimit_Minutes_Default;

            // 0.1分钟
            _XAxesMinStep_Minutes = _XAxesMinStep_Minutes_Default;
            
            SetChartXAxes();
            
            // The Y axis starts from the unclamped test LRV and URV, not from the limits narrowed
            // by InitParameter.
            _YAxesMinLimit = TestInfo.RunInfo.GetLRV();
            _YAxesMaxLimit = TestInfo.RunInfo.GetURV();
            
            SetChartYAxes();
        }

        /// <summary>
        /// Axis values are TimeSpan ticks, matching the TimeSpanPoint X values and the mm:ss
        /// labeler. For example, 0.5 minutes is 300,000,000 ticks, and 90 seconds is labelled 01:30
        /// with no hour part shown.
        /// </summary>
        private void SetChartXAxes()
        {
            XAxes[0].MaxLimit = TimeSpan.FromMinutes(_XAxesMaxLimit_Minutes).Ticks;
            XAxes[0].MinStep = TimeSpan.FromMinutes(_XAxesMinStep_Minutes).Ticks;
        }
        
        private void SetChartYAxes()
        {
            YAxes[0].MinLimit = _YAxesMinLimit;
            YAxes[0].MaxLimit = _YAxesMaxLimit;
        }

        #endregion

        #region 数据列表相关

        /// <summary>
        /// Only resets the table.
        /// </summary>
        private void InitTable()
        {
            ResetTable();
        }

        /// <summary>
        /// 重置测试数据表格
        /// </summary>
        private void ResetTable()
        {
            // Rebuilds SetpointDatas with one row per cycle: a CycleCount of 3 gives rows numbered
            // 1, 2 and 3. CycleNumber is one-based while the list index is zero-based, matching
            // the _RunCount - 1 lookup.
            TestInfo.TestData.Reset();

            for (ushort i = 0; i < TestInfo.RunInfo.CycleCount; i++)
            {
                TestInfo.TestData.SetpointDatas.Add(new PressureSwitchSetpointData() { CycleNumber = (ushort)(i + 1) });
            }
        }

        #endregion
        
        /// <summary>
        /// 重设颜色
        /// </summary>
        private void RefreshTheme()
        {
            // Any theme other than Dark uses the light paints; reassigning paints on the existing
            // axes and frame restyles the chart without rebuilding it.
            if (UserConfig.Instance.Theme == ThemeType.Dark)
            {
                Frame.Stroke = _FrameStroke_Dark;
                // 轴线颜色
                XAxes[0].SeparatorsPaint = _SeparatorsPaint_Dark;
                YAxes[0].SeparatorsPaint = _SeparatorsPaint_Dark;
                // 轴刻度颜色
                XAxes[0].LabelsPaint = _LabelPaint_Dark;
                YAxes[0].LabelsPaint = _LabelPaint_Dark;
            }
            else
            {
                Frame.Stroke = _FrameStroke_Light;
                // 轴线颜色
                XAxes[0].SeparatorsPaint = _SeparatorsPaint_Light;
                YAxes[0].SeparatorsPaint = _SeparatorsPaint_Light;
                // 轴刻度颜色
                XAxes[0].LabelsPaint = _LabelPaint_Light;
                YAxes[0].LabelsPaint = _LabelPaint_Light;
            }
        }

        #region 测试业务相关

        /// <summary>
        /// Resets the chart, the table and the cycle count, then vents to the lower limit. The
        /// board itself is started later by ReceiveLiveData once the pressure has settled.
        /// </summary>
        private void StartTest()
        {
            IsRunning = true;

            // 重设图表
            ResetChart();
            
            // 重设表格
            ResetTable();
            
            _RunCount = 0;
            
            // Restart zeroes the stopwatch, so elapsed time, chart X values and the timeout all
            // count from here.
            _Stopwatch.Restart();
            
            // 开始测试动作，第一次先下降下限压力，等稳定后再上升
            SetLower_Board();
        }
        
        /// <summary>
        /// Calls Stop_Board first so the board gets its stop call while _BoardState still says
        /// Running.
        /// </summary>
        private void StopTest()
        {
            Stop_Board();
        
            // 停止计时
            _Stopwatch.Reset();
        
            // With IsRunning cleared, later samples only refresh the display.
            IsRunning = false;
        }

        /// <summary>
        /// 监控面板开始测试
        /// </summary>
        private void Start_Board()
        {
            // Clearing the per-cycle lists means FitCondition judges only this cycle's action
            // values.
            _EachHighValues.Clear();
            _EachLowValues.Clear();
            _SwitchingValueType = SwitchingValueType.Invalidity;
            _OverRangeCount = 0;
            
            // Measure mode and the board start are sent only when the board is not already
            // running. This method is called from the Vent branch, so each cycle sends them.
            if(_BoardState != SWTestBoardState.Running)
            {
                ControllerAPI.SetMeasure();
                
                APPAPI.PressureSwitchTestStart(_ControlLower_kPa,_ControlUpper_kPa);
            }

            // The first call after StartTest makes _RunCount 1, pointing at SetpointDatas[0].
            _RunCount += 1;

            _BoardState = SWTestBoardState.Running;
        }
        
        /// <summary>
        /// 监控面板停止测试
        /// </summary>
        private void Stop_Board()
        { 
            // The stop is sent only to a running board, so calling Stop_Board again, as StopTest
            // does after the last cycle, just keeps the state at Stop.
            if (_BoardState == SWTestBoardState.Running)
            {
                APPAPI.PressureSwitchTestStop(_ControlLower_kPa, _ControlUpper_kPa);
                
                ControllerAPI.SetMeasure();
            }
        
            _BoardState = SWTestBoardState.Stop;
        }

        /// <summary>
        /// 监控面板下降到下限
        /// </summary>
        private void SetLower_Board()
        {
            // Resetting the settle counter gives each cycle a fresh count of samples near the
            // lower limit.
            _AroundLowerCount = 0;
            // 下降到下限值
            ControllerAPI.SetTarget(_ControlLower, TestInfo.RunInfo.UnitId);

            // Vent makes ReceiveLiveData wait for the reading to settle instead of evaluating
            // switch actions.
            _BoardState = SWTestBoardState.Vent;
        }

        #endregion

        #region 业务处理

        /// <summary>
        /// Handles each controller sample on the UI thread through Dispatcher.Invoke, because it
        /// changes bound properties and chart collections and opens dialogs. Invoke is synchronous,
        /// so the thread raising the event waits until this work, including any modal dialog opened
        /// here, is finished.
        /// </summary>
        private void ReceiveLiveData(IXVOTRA.NngClient.Model.LiveData liveData)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                // 1 正式界面业务

                // 1.1 固定值
                LiveData.RangeText = liveData.RangeText;
                LiveData.ValueText = liveData.ValueText;
                LiveData.UnitText = liveData.UnitText;
                LiveData.ExpansionInterfaceStatus.Switch = liveData.ExtendInterfaceStatus.Switch;

                // Other selection modes leave the previous icon in place.
                if (liveData.RangeSelectionMode == RangeSelectionMode.Manual)
                {
                    LiveData.RangeModeIconSource = "manualRange_AutoStep_DrawingImage";  
                }
                else if (liveData.RangeSelectionMode == RangeSelectionMode.Auto)
                {
                    LiveData.RangeModeIconSource = "autoRange_AutoStep_DrawingImage";  
                }

                // Non-dark themes get the Black icons and the dark theme gets the White ones. PMH
                // uses its own icon only on a liquid board and the internal-module icon on a gas
                // board; other board types and module types not listed keep the previous icon.
                switch (liveData.ControllerPMType)
                {
                    case BoardPMType.Unknown:
                    case BoardPMType.Controlling:
                        LiveData.RangeSelectIconSource = UserConfig.Instance.Theme != ThemeType.Dark ? "intModule_Black_Range_DrawingImage" : "intModule_White_Range_DrawingImage";
                        break;
                    case BoardPMType.PMH:
                        if (liveData.BoardType == ControllerBoardType.Liquid)
                        {
                            LiveData.RangeSelectIconSource = UserConfig.Instance.Theme != ThemeType.Dark ? "pmhModule_Black_Range_DrawingImage" : "pmhModule_White_Range_DrawingImage";
                        }
                        else if (liveData.BoardType == ControllerBoardType.Gas)
                        {
                            LiveData.RangeSelectIconSource = UserConfig.Instance.Theme != ThemeType.Dark ? "intModule_Black_Range_DrawingImage" : "intModule_White_Range_DrawingImage";
                        }
                        break;
                    case BoardPMType.PML:
                        LiveData.RangeSelectIconSource = UserConfig.Instance.Theme != ThemeType.Dark ? "pmlModule_Black_Range_DrawingImage" : "pmlModule_White_Range_DrawingImage";
                        break;
                    case BoardPMType.ExtA:
                    case BoardPMType.ExtB:
                        LiveData.RangeSelectIconSource = UserConfig.Instance.Theme != ThemeType.Dark ? "extModule_Black_Range_DrawingImage" : "extModule_White_Range_DrawingImage";
                        break;
                    case BoardPMType.ATM:
                    case BoardPMType.BPM:
                        LiveData.RangeSelectIconSource = UserConfig.Instance.Theme != ThemeType.Dark ? "atmModule_Black_Range_DrawingImage" : "atmModule_White_Range_DrawingImage";
                        break;
                }

                // 1.2 开始测试后才设置
                var d = liveData.RealTimeInfo?.FirstOrDefault(t => t.Type == ExtendInfoType.Switch);
                // Switch texts are shown whenever present, before the running check.
                if (d != null)
                {
                    SwitchOpenValue = d.SwitchOpenValueText;
                    SwitchCloseValue = d.SwitchCloseValueText;
                }

                // The display updates above run even when idle; everything below runs only during
                // a test.
                if(IsRunning == false) return;

                // 2 运行中
                if (_BoardState == SWTestBoardState.Running)
                {
                    // 检查是否超出量程
                    if (liveData.Value >= _ControlUpper || (_EachHighValues.Count > 0 && liveData.Value <= _ControlLower))
                    {
                        // The upper limit always counts. The lower limit counts only after this
                        // cycle has recorded a rising action value, since after venting the
                        // reading starts near the lower limit.
                        _OverRangeCount++;
                        // More than five means six consecutive out-of-range samples before the run
                        // is aborted with the setpoint-not-found message.
                        if (_OverRangeCount > 5)
                        {
                            _OverRangeCount = 0;
                            // Stopping before the modal dialog means samples handled while it is
                            // open see IsRunning false and only refresh the display.
                            StopTest();
                            
                            var l = LanguageHelper.LanguageResource;
                            InformationDialog dlg = new InformationDialog(l["Tip"].ToString(),
                                l["SetpointNotFound"].ToString(), true);
                            dlg.ShowDialog();
                            SaveData();
                            
                            return;
                        }
                    }
                    else
                    {
                        _OverRangeCount = 0;
                    }
                    
                    // 检查是否超时
                    var elapsed = _Stopwatch.Elapsed;
                    // The timeout uses the same elapsed value that becomes the chart X value
                    // below.
                    if (elapsed.TotalMinutes >= _TotalTestTimeLimit_Minute)
                    {
                        StopTest();
                                
                        var l = LanguageHelper.LanguageResource;
                        InformationDialog dlg = new InformationDialog(l["Tip"].ToString(),
                            l["TestTimeout"].ToString(), true);
                        dlg.ShowDialog();
                        SaveData();
                        
                        return;
                    }

                    // 设置图表X轴数值
                    if (elapsed.TotalMinutes > _XAxesMaxLimit_Minutes)
                    {
                        // 刚好这些刻度为倍数，2倍展开
                        _XAxesMaxLimit_Minutes = _XAxesMaxLimit_Minutes * 2;
                        // Span and step double together on the sample that passes the span; for
                        // example, at 0.51 minutes 0.5 and 0.1 become 1 and 0.2.
                        _XAxesMinStep_Minutes = _XAxesMinStep_Minutes * 2;
                        SetChartXAxes();
                    }
                    
                    // 添加实时数据点，用软件计时数据
                    _LiveDataValues.Add(new TimeSpanPoint(elapsed, new double?(liveData.Value)));
                    
                    // 获取控制器反馈
                    var d2 = liveData.RealTimeInfo?.FirstOrDefault(t => t.Type == ExtendInfoType.Switch);
                    // Samples without switch info add only the live point.
                    if (d2 == null)
                    {
                        return;
                    }

                    // Repeats of the same direction are ignored, so each transition is handled
                    // once even when several samples report it.
                    if (_SwitchingValueType == d2.SwitchingValueType)
                    {
                        return;
                    }

                    _SwitchingValueType = d2.SwitchingValueType;

                    // A NaN action value leaves the Y range alone but is still stored in the lists
                    // and the table below.
                    if (!double.IsNaN(d2.SwitchActionValue))
                    {
                        if (_IsChartFirstActionPoint)
                        {
                            _IsChartFirstActionPoint = false;
                            // Example: a first action value of 200 gives a Y range of 180 to 220,
                            // and -50 gives -55 to -45; a value of 0 gives 0 to 0.
                            _YAxesMinLimit = d2.SwitchActionValue - Math.Abs(d2.SwitchActionValue) * _XAxesMinStep_Minutes_Default;
                            _YAxesMaxLimit = d2.SwitchActionValue + Math.Abs(d2.SwitchActionValue) * _XAxesMinStep_Minutes_Default;
                            SetChartYAxes();
                        }
                        else
                        {
                            // Later values widen only the side they fall outside, with the same 10
                            // percent margin; values inside the range change nothing.
                            if (d2.SwitchActionValue > _YAxesMaxLimit)
                            {
                                _YAxesMaxLimit = d2.SwitchActionValue + Math.Abs(d2.SwitchActionValue) * _XAxesMinStep_Minutes_Default;
                                SetChartYAxes();
                            }
                            else if(d2.SwitchActionValue < _YAxesMinLimit)
                            {
                                _YAxesMinLimit = d2.SwitchActionValue - Math.Abs(d2.SwitchActionValue) * _XAxesMinStep_Minutes_Default;
                                SetChartYAxes();
                            }
                        }
                    }
                    
                    // 表格数据动态显示
                    var formatChanged = false;
                    // Table precision only grows, to the larger of the open and close decimals;
                    // when it grows, every row is reformatted below so all cells share it.
                    if(d2.SwitchOpenValueDecimals > TestInfo.TestData.Decimals)
                    {
                        formatChanged = true;
                        TestInfo.TestData.Decimals = d2.SwitchOpenValueDecimals;
                    }
                    if(d2.SwitchCloseValueDecimals > TestInfo.TestData.Decimals)
                    {
                        formatChanged = true;
                        TestInfo.TestData.Decimals = d2.SwitchCloseValueDecimals;
                    }

                    // Any direction other than Rising, including Invalidity, is stored as a low
                    // value.
                    if (_SwitchingValueType == SwitchingValueType.Rising)
                    {
                        _EachHighValues.Add(d2.SwitchActionValue);

                        // The cycle's row is overwritten on every new rising action, so it ends
                        // with the last one, while the list keeps all of them for FitCondition.
                        TestInfo.TestData.SetpointDatas[_RunCount - 1].HighSwitchingValue = d2.SwitchActionValue;
                        TestInfo.TestData.SetpointDatas[_RunCount - 1].FormatHighSwitchingValue(TestInfo.RunInfo, TestInfo.TestData);
                    }
                    else
                    {
                        _EachLowValues.Add(d2.SwitchActionValue);

                        TestInfo.TestData.SetpointDatas[_RunCount - 1].LowSwitchingValue = d2.SwitchActionValue;
                        TestInfo.TestData.SetpointDatas[_RunCount - 1].FormatLowSwitchingValue(TestInfo.RunInfo, TestInfo.TestData);
                    }

                    // Runs after the new value is stored, so earlier rows also adopt the increased
                    // decimals.
                    if (formatChanged)
                    {
                        TestInfo.TestData.FormatSetpointData(TestInfo.RunInfo);
                    }

                    // 在图表上面添加动作点
                    var dList = _SwitchingValueType == SwitchingValueType.Rising ? _HighActionValues : _LowActionValues;
                    // Walks back from the newest sample to the latest neighbouring pair that
                    // brackets the action value, where the product of the differences is zero or
                    // negative. Example: readings 100 then 104 with an action of 102 give
                    // (104-102)*(100-102) = -4, so the marker is placed at the 100 reading's time.
                    // Pairs touching a null separator are skipped, and if no pair brackets the
                    // value, no marker is added.
                    for (var i = _LiveDataValues.Count - 1; i > 0; i--)
                    {
                        // 虚点判断
                        if(_LiveDataValues[i] == null || _LiveDataValues[i - 1] == null) continue;
                        // 查找动作值所在的两点之间
                        if ((_LiveDataValues[i].Value.Value - d2.SwitchActionValue) * (_LiveDataValues[i - 1].Value.Value - d2.SwitchActionValue) <= 0)
                        {
                            // 上一个点的时间，本次设置的值
                            dList.Add(new TimeSpanPoint(_LiveDataValues[i - 1].TimeSpan, d2.SwitchActionValue));
                            break;
                        }
                    }

                    // The cycle is complete when the last three action values in the configured
                    // direction agree.
                    if (FitCondition())
                    {
                        // 次数
                        Stop_Board();
                        // Further cycles vent again; after the last one the run ends and results
                        // are offered.
                        if (_RunCount < TestInfo.RunInfo.CycleCount)
                        {
                            // Comes after Stop_Board, so the board is stopped before the new
                            // target is set. The null entry added next separates cycles in the
                            // live series and is skipped by the bracket search.
                            SetLower_Board();
                            
                            // 一个虚值
                            _LiveDataValues.Add(null);
                        }
                        else
                        {
                            // 直接结束
                            StopTest();
                            SaveData();
                        }
                    }
                }
                else if (_BoardState == SWTestBoardState.Vent)
                {
                    // 目前是1%上下
                    var tolerance = Math.Abs(_ControlUpper - _ControlLower) * 0.01;
                    // Example: limits of 0 and 150 give a tolerance of 1.5, so readings strictly
                    // between -1.5 and 1.5 count as settled.
                    var value = liveData.Value - _ControlLower;
                    if (Math.Abs(value) < tolerance)
                    {
                        _AroundLowerCount += 1;
                        // The sixth such sample starts the board; the counter is reset here, and
                        // SetLower_Board resets it again for the next cycle.
                        if (_AroundLowerCount > 5)
                        {
                            _AroundLowerCount = 0;
                            // 开始充气
                            Start_Board();
                        }
                    }
                }
            });
        }

        /// <summary>
        /// 检查是否符合条件
        /// </summary>
        /// <returns></returns>
        private bool FitCondition()
        {
            // The test's SwitchActionType picks the list: Rising judges rising actions, any other
            // value judges falling ones.
            var values = TestInfo.RunInfo.SwitchActionType == SwitchActionTypeByValue.Rising ? _EachHighValues : _EachLowValues;
            // With fewer than three values, this cycle cannot complete yet.
            if (values == null || values.Count < 3) return false;

            // 最后3次
            var startIndex = values.Count - 3;
            // Both neighbouring differences among the last three values must not exceed
            // _CondicationValue. With 0.02, the values 10.00, 10.01, 10.02 pass, while 10.00,
            // 10.01, 10.05 fail on the second difference.
            var diff1 = Math.Abs(values[startIndex + 0] - values[startIndex + 1]);
            if (Xmas12.DotNetEx.XMath.IsGreater(diff1, _CondicationValue))
            {
                return false;
            }

            var diff2 = Math.Abs(values[startIndex + 1] - values[startIndex + 2]);
            if (Xmas12.DotNetEx.XMath.IsGreater(diff2, _CondicationValue))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Shows the result window for the collected data and acts on its outcome.
        /// </summary>
        private void SaveData()
        {
            // 没有测试数据时不保存
            if (TestInfo.TestData.SetpointDatas.Count == 0 ||
                (!TestInfo.TestData.SetpointDatas[0].HighSwitchingValue.HasValue &&
                 !TestInfo.TestData.SetpointDatas[0].LowSwitchingValue.HasValue))
            { 
                // Only the first row is checked: if cycle 1 has neither a high nor a low value,
                // nothing was measured and the handler stays subscribed.
                return;
            }
            // Unsubscribes while the modal result window is open, so no samples are processed
            // meanwhile.
            RegisterEvents(false);

            // 计算结果数据，获取图表截图
            TestInfo.CalculateResultData();
            // RunningWindow must be set by this point; the image is taken of the chart as
            // currently displayed.
            TestInfo.TestData.ChartImage = RunningWindow.GetChartImage();
            var resultInfoViewModel = new PressureSwitchResultInfoViewModel(TestInfo);
            var resultInfoWindow = new PressureSwitchResultInfoWindow(resultInfoViewModel);
            var dr = resultInfoWindow.ShowDialog();
            // A null or false dialog result closes this window with false.
            if (dr != null && (bool)dr)
            {
                // Saved results close the window with true; otherwise it stays open for another
                // run.
                if (resultInfoViewModel.IsSaved)
                {
                    RaiseCloseRequest(true);
                }
                else
                {
                    // 重置ResultData，防止测试完成后，返回重新测试报错。
                    // 注册所有事件
                    TestInfo.ResultData = new PressureSwitchResultData();
                    // Re-subscribing restores the live display and lets Start begin a new test,
                    // which resets the chart and table itself.
                    RegisterEvents(true);
                }
            }
            else
            {
                RaiseCloseRequest(false);
            }
        }
        #endregion
    }
