/*
 * Edits the run parameters of a pressure-switch test on a working object and then hands that
 * object to the shared test info. The constructor takes the result of Clone on either the last
 * saved parameters or those already attached to the test, and TestInfo.RunInfo is only reassigned
 * in NextStep. Each edit command opens a keyboard or picker dialog. On confirmation it writes
 * string fields and reruns the matching Format methods so the display text stays consistent.
 * NextStep stores the parameters as the last-used set, then opens range selection and closes with
 * true only if that dialog is confirmed.
 */
using CommunityToolkit.Mvvm.Input;
using Configuration;
using Framework;
using MaterialDesignThemes.Wpf;
using IXVOTRA.UI.MasterStyle;
using IXVOTRA.UI.Views;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Xmas12.Core;
using Xmas12.Core.Switch;
using MaterialDesignThemesBase;

namespace IXVOTRA.UI.ViewModels
{
    /// <summary>
    /// 压力开关运行参数界面的视图模型
    /// </summary>
    public class PressureSwitchRunInfoViewModel : WindowViewModelBase
    {
        #region private field

        public ICommand EditRangeCommand { get; private set; }
        public ICommand EditSetpointCommand { get; private set; }
        public ICommand EditDifferentialGapRangeCommand { get; private set; }
        public ICommand EditAccuracyCommand { get; private set; }
        public ICommand NextStepCommand { get; private set; }
        #endregion

        #region property

        public PressureSwitchTestInfo TestInfo { get; set; }
        public PressureSwitchRunInfo RunInfo { get; set; }
        public List<PressureType> PTypeList { get; set; }
        public List<SwitchCategory> SwitchCategoryList { get; set; }
        public List<SwitchActionTypeByValue> SwitchActionTypeList { get; set; }
        public List<ushort> CycleCountList { get; set; }

        #endregion

        #region action

        public PressureSwitchRunInfoViewModel(PressureSwitchTestInfo testInfo)
        {
            TestInfo = testInfo;
            // A test without run parameters starts from the last saved set.
            if (TestInfo.RunInfo == null)
            {
                RunInfo = PressureSwitchRunInfo.LoadFromLast().Clone();
            }
            else
            {
                RunInfo = testInfo.RunInfo.Clone();
            }
            // Builds the display strings before any dialog or binding reads them.
            RunInfo.Format();
            EditRangeCommand = new RelayCommand(EditRange);
            EditSetpointCommand = new RelayCommand(EditSetpoint);
            EditDifferentialGapRangeCommand = new RelayCommand(EditDifferentialGapRange);
            EditAccuracyCommand = new RelayCommand(EditAccuracy);
            NextStepCommand = new RelayCommand(NextStep);
            Init();
        }

        #region private method

        /// <summary>
        /// 编辑量程
        /// </summary>
        private void EditRange()
        {
            KeyboardUnitRange keyboardType = new KeyboardUnitRange()
            {
                Lower = RunInfo.GetLRV(),
                Upper = RunInfo.GetURV(),
                Symbol = RunInfo.GetUnitName()
            };
            SwitchRangeKeyboard windowDigital = new SwitchRangeKeyboard(
                LanguageHelper.LanguageResource["InstrumentRange"],
                keyboardType,
                RunInfo.UnitId,
                RunInfo.GetUnitName(),
                RunInfo.PType != PressureType.Vacuum, -1);
            bool? result = windowDigital.ShowDialog();
            if (result == true && result.Value)
            {
                RunInfo.LRVStr = windowDigital.RangeUnitKeyBoardReturnValue.Lower.ToString();
                RunInfo.URVStr = windowDigital.RangeUnitKeyBoardReturnValue.Upper.ToString(); ;
                RunInfo.UnitId = windowDigital.UnitId;
                // A new range or unit changes the text of the unit, setpoint and gap, so all four
                // are reformatted. The setpoint value itself is not checked against the new range
                // here.
                RunInfo.FormatRangeStr();
                RunInfo.FormatUnitStr();
                RunInfo.FormatSetpointStr_WithUnit();
                RunInfo.FormatDifferentialGapRangeStr();
            }
        }

        /// <summary>
        /// 编辑设定点
        /// </summary>
        private void EditSetpoint()
        {
            // The leading space separates the number from the unit symbol on the keyboard.
            string unit = " " + RunInfo.GetUnitName();
            DigitalKeyboard windowDigital = new DigitalKeyboard(
                LanguageHelper.LanguageResource["SetPoint"],
                new ValueRangeType(RunInfo.GetLRV(), RunInfo.GetURV(), unit),
                RunInfo.SetpointStr);

            bool? result = windowDigital.ShowDialog();
            if (result == true && result.Value)
            {
                // The parse check only rejects unusable text; the original returned string, not
                // the parsed number, is what gets stored.
                if (double.TryParse(windowDigital.ReturnValue, out double val))
                {
                    RunInfo.SetpointStr = windowDigital.ReturnValue;
                    RunInfo.FormatSetpointStr_WithUnit();
                }
            }
        }

        /// <summary>
        /// 编辑动作差范围
        /// </summary>
        private void EditDifferentialGapRange()
        {
            KeyboardUnitRange keyboardType = new KeyboardUnitRange()
            {
                Lower = RunInfo.GetDifferentialGapLower(),
                Upper = RunInfo.GetDifferentialGapUpper(),
                Symbol = RunInfo.GetUnitName()
            };

            // The allowed gap runs from 0 up to the current upper range value, in the current
            // unit.
            var range = new ValueRangeType(0, RunInfo.GetURV(), RunInfo.GetUnitName());

            DigitalKeyboard windowDigital = new DigitalKeyboard(
                LanguageHelper.LanguageResource["DifferentialGapRange"],
                keyboardType,
                range);

            bool? result = windowDigital.ShowDialog();
            if (result == true && result.Value)
            {
                RunInfo.DifferentialGapLowerStr = windowDigital.RangeUnitKeyBoardReturnValue.Lower.ToString();
                RunInfo.DifferentialGapUpperStr = windowDigital.RangeUnitKeyBoardReturnValue.Upper.ToString();
                RunInfo.FormatDifferentialGapRangeStr();
            }
        }

        /// <summary>
        /// 编辑开关精度
        /// </summary>
        private void EditAccuracy()
        {
            var viewModel = new PressureSwitchAccuracyViewModel();
            var window = new PressureSwitchAccuracyWindow(viewModel);
            bool? result = window.ShowDialog();
            if (result == true && result.Value)
            {
                // The picker works in percent, while RunInfo stores a fraction; for example, 0.25
                // % becomes 0.0025.
                RunInfo.AccuracyValue = viewModel.SelectedAccuracy.Accuracy / 100.0f;
                RunInfo.FormatAccuracy();
            }
        }

        /// <summary>
        /// 进入下一步，选择量程
        /// </summary>
        private void NextStep()
        {
            // The assignment and save happen before range selection, so they remain in effect even
            // if that dialog is cancelled and this window stays open.
            TestInfo.RunInfo = RunInfo;
            RunInfo.SaveToLast();
            if (SelectRange() == true)
            {
                RaiseCloseRequest(true);
            }
        }

        /// <summary>
        /// 界面中下拉选项框的一些初始化
        /// </summary>
        private void Init()
        {
            //压力类型
            if (IXVOTRA.NngClient.API.ControllerAPI.GetEnableSetPType() == true)
            {
                // Vacuum is offered only when the controller reports that the pressure type can be
                // set.
                PTypeList = new List<PressureType>() { PressureType.Gauge, PressureType.Vacuum, PressureType.Absolute };
            }
            else
            {
                PTypeList = new List<PressureType>() { PressureType.Gauge, PressureType.Absolute };
            }
            //开关类型
            SwitchCategoryList = new List<SwitchCategory>() { SwitchCategory.NC, SwitchCategory.NO, SwitchCategory.CT };
            //动作类型
            SwitchActionTypeList = new List<SwitchActionTypeByValue>() { SwitchActionTypeByValue.OnAtSetpointByIncreasing, SwitchActionTypeByValue.OnAtSetpointByDecreasing };
            //循环次数
            CycleCountList = new List<ushort>() { 1, 2, 3 };
        }

        /// <summary>
        /// 进入选择量程界面
        /// </summary>
        /// <returns></returns>
        private bool SelectRange()
        {
            // This returns true only when the range window closes with a confirmed result.
            var viewModel = new SelectRangeViewModel();
            var window = new SelectRangeWindow(viewModel);
            bool? result = window.ShowDialog();
            if (result == true && result.Value)
            {
                return true;
            }

            return false;
        }
        #endregion
        #endregion
    }
}
