/*
 * Constructor of the running view model. It stores the test, starts an empty list for the points
 * recorded during the run and creates the chart paints. It then binds the commands and the theme
 * refresh action and runs the chart, table, progress and timer set-up.
 */
using CommunityToolkit.Mvvm.Input;
using LiveChartsCore.SkiaSharpView.Painting;
using SkiaSharp;
using IXVOTRA.DataCenter.Data.DB;

namespace IXVOTRA.UI.ViewModels
{
    public partial class PressureLeakRunningViewModel
    {
        /// <summary>
        /// Runs the leak test the run information describes; live data is attached when the
        /// window loads.
        /// </summary>
        public PressureLeakRunningViewModel(PressureLeakTestInfo testInfo)
        {
            TestInfo = testInfo;
            // Each run starts with no recorded points.
            _TestTimeDatas = new List<DBPressureLeakTestPointData>();
            // Frame, separator and label paints come in light and dark pairs; the line and split
            // strokes use a single paint for both themes.
            _FrameStroke_Light = new SolidColorPaint(SKColors.Gray);
            _FrameStroke_Dark = new SolidColorPaint(SKColors.DimGray);
            _SeparatorsPaint_Light = new SolidColorPaint(SKColors.LightGray);
            _SeparatorsPaint_Dark = new SolidColorPaint(SKColors.DimGray);
            _LabelPaint_Light = new SolidColorPaint(SKColors.Black);
            _LabelPaint_Dark = new SolidColorPaint(SKColors.White);
            _LineStroke = new SolidColorPaint(SKColors.DodgerBlue, 2);
            _SplitLineStroke = new SolidColorPaint(SKColors.Orange, 1);
            ZeroCommand = new RelayCommand(Zero);
            StartCommand = new RelayCommand(Start);
            StopCommand = new RelayCommand(Stop);
            ShowDataCommand = new RelayCommand(ShowData);
            ShowChartCommand = new RelayCommand(ShowChart);
            RefreshThemeAction = RefreshTheme;
            InitChart();
            InitTable();
            InitProgress();
            InitTimer();
        }
    }
}
