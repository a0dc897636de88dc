using CommunityToolkit.Mvvm.Input;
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
        _TotalTestTimeLimit_Minute = 30;
        ZeroCommand = new RelayCommand(Zero);
        StartCommand = new RelayCommand(Start);
        StopCommand = new RelayCommand(Stop);
        ShowDataCommand = new RelayCommand(ShowData);
        ShowChartCommand = new RelayCommand(ShowChart);
        RefreshThemeAction = RefreshTheme;
        InitChart();
        InitTable();
    }
}
