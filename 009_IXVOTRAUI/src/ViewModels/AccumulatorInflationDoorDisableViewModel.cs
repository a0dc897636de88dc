/*
 * Displays the accumulator value, pressure unit and last check date and time, and launches the
 * inflation procedure. The constructor and the Start command both reload the four bound properties
 * from SystemAPI.GetAccumulatoInfo, so the screen shows fresh values after the pressure relief
 * dialog closes.
 */
using CommunityToolkit.Mvvm.Input;
using Configuration;
using Framework;
using IXVOTRA.NngClient.API;
using IXVOTRA.UI.MasterStyle;
using IXVOTRA.UI.Views;
using System.Windows.Input;

namespace IXVOTRA.UI.ViewModels
{
    public class AccumulatorInflationDoorDisableViewModel : WindowViewModelBase
    {
        #region 命令
        public ICommand StartCommand { get; private set; }

        #endregion

        private double _AccumulatorValue = 0;
        private string _PUnitText = string.Empty;
        /// <summary>
        /// Dash placeholders for date and time; the constructor replaces them right away through
        /// UpdateShowData.
        /// </summary>
        private string _UpdateDate = "----/--/--";
        private string _UpdateTime = "--:--:--";

        #region 属性
        public double AccumulatorValue
        {
            get { return _AccumulatorValue; }
            set { SetProperty(ref _AccumulatorValue, value); }
        }

        public string PUnitText
        {
            get { return _PUnitText; }
            set { SetProperty(ref _PUnitText, value); }
        }

        public string UpdateDate
        {
            get { return _UpdateDate; }
            set { SetProperty(ref _UpdateDate, value); }
        }

        public string UpdateTime
        {
            get { return _UpdateTime; }
            set { SetProperty(ref _UpdateTime, value); }
        }
        #endregion

        public AccumulatorInflationDoorDisableViewModel()
        {
            StartCommand = new RelayCommand(Start);
            UpdateShowData();
        }

        private void Start()
        {
            AccumulatorInflationPressureReliefWindow window = new AccumulatorInflationPressureReliefWindow();
            // ShowDialog blocks until the relief window closes; its result is not checked, so the
            // data is reloaded whether the procedure finished or was cancelled.
            var result = window.ShowDialog();
            UpdateShowData();
        }

        private void UpdateShowData()
        {
            var info = SystemAPI.GetAccumulatoInfo();
            AccumulatorValue = info.AccumulatoValue;
            PUnitText = info.PUnitText;
            UpdateDate = info.CheckDate;
            UpdateTime = info.CheckTime;
        }
    }
}
