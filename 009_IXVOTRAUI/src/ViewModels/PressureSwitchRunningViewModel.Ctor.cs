/*
 * Sets up a running pressure switch test. It stores the test, creates its stopwatch, its lists of
 * per-cycle high and low values and its live data, and builds separate light and dark paints for
 * the chart. It then wires the five commands and the theme refresh, and only after that
 * initializes the chart and the table.
 */
using CommunityToolkit.Mvvm.Input;
using LiveChartsCore.SkiaSharpView.Painting;
using SkiaSharp;
using System.Diagnostics;

namespace IXVOTRA.UI.ViewModels;

public partial class PressureSwitchRunningViewModel
{
    /// <summary>
    /// Runs the test the run information describes; live data is attached when the window loads.
    /// </summary>
    public PressureSwitchRunningViewModel(PressureSwitchTestInfo testInfo)
    {
        TestInfo = testInfo;
        _Stopwatch = new Stopwatch();
        _EachHighValues = new List<double>();
        _EachLowValues = new List<double>();
        _LiveData = new LiveData();
        // Set to 30; the field name marks the unit as minutes.
        _TotalTestTimeLimit_Minute = 30;
        _FrameStroke_Light = new SolidColorPaint(SKColors.Gray);
        _FrameStroke_Dark = new SolidColorPaint(SKColors.DimGray);
        _SeparatorsPaint_Light = new SolidColorPaint(SKColors.LightGray);
        _SeparatorsPaint_Dark = new SolidColorPaint(SKColors.DimGray);
        _LabelPaint_Light = new SolidColorPaint(SKColors.Black);
        _LabelPaint_Dark = new SolidColorPaint(SKColors.White);
        _LineStroke = new SolidColorPaint(SKColors.DodgerBlue, 2);
        ZeroCommand = new RelayCommand(Zero);
        StartCommand = new RelayCommand(Start);
        StopCommand = new RelayCommand(Stop);
        ShowDataCommand = new RelayCommand(ShowData);
        ShowChartCommand = new RelayCommand(ShowChart);
        RefreshThemeAction = RefreshTheme;
        // Called only after every field above has been assigned.
        InitChart();
        InitTable();
    }
}
