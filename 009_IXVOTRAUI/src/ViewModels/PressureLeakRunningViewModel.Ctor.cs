using CommunityToolkit.Mvvm.Input;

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
