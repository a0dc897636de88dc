/*
 * Runs the liquid circuit exhaust test, which drives the controller toward a target pressure and
 * reports progress until the reading is within a fixed tolerance of that target. InitData sets the
 * target to 1000 kPa expressed in the controller's current unit and sets the tolerance to 500 kPa.
 * Start records the starting distance and subscribes to live data. ReceiveLiveData turns each
 * reading into a progress percentage and, once inside the tolerance, stops the test and shows a
 * success dialog. StopTest is used by Stop, by success and by a confirmed GoBack; it unsubscribes,
 * resets the UI, and vents before returning to measure.
 */
using CommunityToolkit.Mvvm.Input;
using Configuration;
using Framework;
using MaterialDesignThemesBase;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngClient.Model;
using IXVOTRA.UI.MasterStyle;
using System;
using System.Windows;
using System.Windows.Input;
using Xmas12.Core;

namespace IXVOTRA.UI.ViewModels
{
    public class LiquidCircuitExhaustViewModel : WindowViewModelBase
    {
        private double _TargetValue = 0;
        private double _ErrorVlaue = 0;//与目标值的误差大小kPa
        /// <summary>
        /// _DVlaue is the smallest remaining distance seen so far and _SVlaue is the distance at
        /// Start, both in the current unit and both measured beyond the tolerance band.
        /// </summary>
        private double _DVlaue = 0;
        private double _SVlaue = 0;

        public ICommand StartCommand { get; private set; }
        public ICommand StopCommand { get; private set; }
        public ICommand EditUpperLimitCommand { get; private set; }

        #region TipText
        private string _TipText = string.Empty;
        public string TipText
        {
            get { return _TipText; }
            set { SetProperty(ref _TipText, value); }
        }
        #endregion

        #region IsInProgress
        private bool _IsInProgress;
        public bool IsInProgress
        {
            get { return _IsInProgress; }
            set { SetProperty(ref _IsInProgress, value); }
        }
        #endregion

        #region IsShowSettingItem
        private bool _IsShowSettingItem = true;
        public bool IsShowSettingItem
        {
            get { return _IsShowSettingItem; }
            set { SetProperty(ref _IsShowSettingItem, value); }
        }
        #endregion

        #region UpperLimit
        private string _UpperLimit = string.Empty;
        public string UpperLimit
        {
            get { return _UpperLimit; }
            set { SetProperty(ref _UpperLimit, value); }
        }
        #endregion

        #region LiveData
        private LiveData _LiveData = new LiveData();
        public LiveData LiveData
        {
            get { return _LiveData; }
            set { SetProperty(ref _LiveData, value); }
        }
        #endregion
        private PressureUnit _PressureUnit = PressureUnit.kPa;//当前控制压力单位

        public LiquidCircuitExhaustViewModel()
        {
            this.StartCommand = new RelayCommand(Start);
            this.StopCommand = new RelayCommand(Stop);
            this.EditUpperLimitCommand = new RelayCommand(EditUpperLimit);

            InitData();
        }

        private void ReceiveLiveData(IXVOTRA.NngClient.Model.LiveData liveData)
        {
            // Despite its name, targetValue holds the current reading parsed from ValueText; text
            // that is not a number makes double.Parse throw.
            double targetValue = double.Parse(liveData.ValueText);
            double dValueText = _TargetValue - targetValue;
            double controlError = PressureUnit.ConverttoKPa(Math.Abs(dValueText), _PressureUnit);//当前数值与目标数值的差在KPA的绝对值
            // Compared in kPa because _ErrorVlaue is kept in kPa, whatever unit the controller
            // shows.
            if (controlError > _ErrorVlaue)
            {
                double dDiffer = Math.Abs(dValueText) - PressureUnit.ConvertFromKPa(_ErrorVlaue, _PressureUnit);
                // Progress only moves when the reading is closer than any earlier one, so it never
                // goes backwards. For example, in kPa with target 1000, a start at 0 gives _SVlaue
                // 500; a later reading of 200 leaves dDiffer 300, so progress is 100 - 60 = 40.
                if (dDiffer < _DVlaue)
                {
                    //跨线程访问
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        LiveData.ControlExecutinngProgress = 100 - Convert.ToInt32(100 / _SVlaue * dDiffer);//压力控制接近完成限制 执行时期进度  
                    }));
                    _DVlaue = dDiffer;
                }
            }
            else
            {
                //跨线程访问
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    // Inside the tolerance the test counts as done: the bar is filled, StopTest
                    // runs and the success dialog shows, all on the UI thread.
                    LiveData.ControlExecutinngProgress = 100;//压力控制接近完成限制 执行时期进度
                    LanguageResource languageResource = LanguageHelper.LanguageResource;
                    string title = languageResource["LiquidCircuitExhaust"];
                    string contenxt = languageResource["DiagnoseSuccessTip"];
                    bool success = true;
                    StopTest();
                    InformationDialog informationDialog = new InformationDialog(title, contenxt, success);
                    informationDialog.ShowDialog();
                }));
            }
        }

        private void InitData()
        {
            IXVOTRA.NngClient.Model.LiveData local = ControllerAPI.GetLiveData();
            LiveData.UnitID = local.UnitID;
            LiveData.UnitText = local.UnitText;
            LiveData.LRV = local.LRV;
            LiveData.URV = local.URV;
            // Later conversions need this unit, so the unit ID must be read before the target is
            // computed.
            this._PressureUnit = Units.GetUnitById(this.LiveData.UnitID) as PressureUnit;

            _TargetValue = PressureUnit.ConvertFromKPa(1000f, _PressureUnit);
            _ErrorVlaue = 500;

            UpperLimit = _TargetValue.ToString() + " " + LiveData.UnitText;
        }
        private void Start()
        {
            IXVOTRA.NngClient.Model.LiveData targetData = ControllerAPI.GetLiveData();
            double dValueText = _TargetValue - double.Parse(targetData.ValueText);

            // Start distance is measured outside the tolerance band; a reading already inside it
            // gives _SVlaue 0.
            double dDiffer = Math.Abs(dValueText) - PressureUnit.ConvertFromKPa(_ErrorVlaue, _PressureUnit);//当前数值与控制的目标数值的绝对值
            if (dDiffer > 0)
                _SVlaue = dDiffer;
            else
                _SVlaue = 0;
            _DVlaue = _SVlaue;
            // The handler is attached before SetTarget is sent. _DVlaue starts at _SVlaue, so the
            // first closer reading sets progress.
            ControllerAPI.LiveDataReceived += ReceiveLiveData;
            IsInProgress = true;
            IsShowSettingItem = false;
            TipText = LanguageHelper.LanguageResource["LiquidCircuitExhaustDoingTip"];

            ControllerAPI.SetTarget(_TargetValue, LiveData.UnitID);        
        }
        private void Stop()
        {
            StopTest();
        }

        private void StopTest()
        {
            // Detaching first stops further readings from driving progress while the controller is
            // vented and set back to measure.
            ControllerAPI.LiveDataReceived -= ReceiveLiveData;
         
            LiveData.ControlExecutinngProgress = 0;
            IsInProgress = false;
            IsShowSettingItem = true;
            TipText = string.Empty;

            ControllerAPI.SetVent();
            ControllerAPI.SetMeasure();                   
        }

        private void EditUpperLimit()
        {
            LanguageResource res = LanguageHelper.LanguageResource;

            string unit = " " + LiveData.UnitText;
            ValueRangeType rangeType = new ValueRangeType(LiveData.LRV, LiveData.URV, unit, true, true);
            DigitalKeyboard dialog = new DigitalKeyboard(res["UpperLimitOfTestedRange"], rangeType, _TargetValue.ToString());
            bool? result = dialog.ShowDialog();
            if (result.Value)
            {
                // The keyboard is given LRV to URV as its range; the returned text becomes the
                // target, in the displayed unit, for the next Start.
                _TargetValue = double.Parse(dialog.ReturnValue);
                UpperLimit = dialog.ReturnValue + unit;
            }
        }

        public override void GoBack()
        {
            // While a test runs, leaving needs confirmation; declining keeps the test running and
            // the page open.
            if (IsInProgress)
            {
                LanguageResource res = LanguageHelper.LanguageResource;
                QuestionDialog dialog = new QuestionDialog(res["LiquidCircuitExhaust"], res["LiquidCircuitExhaustReturnTip"]);
                if (dialog.ShowDialog().Value)
                {
                    StopTest();
                    base.GoBack();
                }
            }
            else
            {
                base.GoBack();
            }
        }
    }
}
