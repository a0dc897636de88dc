/*
 * Edits the run settings of a leak test before it starts. The constructor works on a clone of the
 * test's existing run info, or of the last saved run info when the test has none, so edits do not
 * touch the source until NextStep. Each edit command opens a dialog and, only on confirmation,
 * writes the new value and refreshes the matching display string. NextStep attaches the edited run
 * info to the test, stores it as the last-used settings, then opens range selection. The window
 * closes only if range selection is confirmed. The offered pressure types depend on what the
 * controller reports.
 */
using Configuration;
using MaterialDesignThemes.Wpf;
using MaterialDesignThemesBase;
using IXVOTRA.NngClient.API;
using IXVOTRA.UI.MasterStyle;
using IXVOTRA.UI.Views;
using Xmas12.Core;
using Framework;
using CommunityToolkit.Mvvm.Input;
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace IXVOTRA.UI.ViewModels
{
    public class PressureLeakRunInfoViewModel: WindowViewModelBase
    {
        public ICommand EditUnitCommand { get; private set; }
        
        public ICommand EditTestPressureValueCommand { get; private set; }
        
        public ICommand EditWaitTimeSpanCommand { get; private set; }
        
        public ICommand EditTestTimeSpanCommand { get; private set; }
        
        public ICommand NextStepCommand { get; private set; }

        public PressureLeakTestInfo TestInfo { get; set; }
        
        public PressureLeakRunInfo RunInfo { get; set; }

        public List<PressureType> PTypeList { get; set; }

        public PressureLeakRunInfoViewModel(PressureLeakTestInfo testInfo)
        {
            TestInfo = testInfo;
            if (TestInfo.RunInfo == null)
            {
                // Cloning keeps the saved last settings unchanged if the window is abandoned.
                RunInfo = PressureLeakRunInfo.LoadFromLast().Clone();
            }
            else
            {
                RunInfo=testInfo.RunInfo.Clone();
            }

            // Fills the display strings before the view binds to them.
            RunInfo.Format();
            
            EditUnitCommand=new RelayCommand(EditUnit);
            EditTestPressureValueCommand=new RelayCommand(EditTestPressureValue);
            EditWaitTimeSpanCommand=new RelayCommand(EditWaitTimeSpan);
            EditTestTimeSpanCommand=new RelayCommand(EditTestTimeSpan);
            NextStepCommand=new RelayCommand(NextStep);

            Init();
        }

        private void EditUnit()
        {
            var selectUnitWindow = new SelectUnitWindow("", RunInfo.UnitId, true);
            var dialogResult= selectUnitWindow.ShowDialog();
            if(dialogResult.HasValue && dialogResult.Value)
            {
                // The selected unit is read back from the dialog's view model. Both the unit text
                // and the pressure-with-unit text are refreshed, because the latter shows the unit
                // name.
                RunInfo.UnitId = (selectUnitWindow.DataContext as SelectUnitViewModel).SelectUnitID;
                RunInfo.FormatUnitStr();
                RunInfo.FormatTestPressureValueStr_WithUnit();
            }
        }

        private void EditTestPressureValue()
        {
            // The unit name is shown after the number on the keypad, with a leading space as a
            // separator.
            string suffix = " " + RunInfo.GetUnitName();
            DigitalKeyboard otherParamDialog = new DigitalKeyboard(LanguageHelper.LanguageResource["TestPressureValue"], 
                new ValueRangeType(suffix, false, true), RunInfo.TestPressureValueStr, -1, false,false,
                Common.Enum.AltitudeTipInfoType.Unknow
            );
            var dialogResult2 = otherParamDialog.ShowDialog();
            if (dialogResult2.HasValue && dialogResult2.Value)
            {
                double val;
                // Only input that parses as a double is kept. The raw returned text is stored
                // rather than the parsed number, and rejected input leaves the old value in place.
                if (Double.TryParse(otherParamDialog.ReturnValue, out val))
                {
                    RunInfo.TestPressureValueStr = otherParamDialog.ReturnValue;
                    RunInfo.FormatTestPressureValueStr_WithUnit();
                }
            }
        }
        
        private void EditWaitTimeSpan()
        {
            TimePickerDialog dialog=new TimePickerDialog();
            dialog.Is24Hours = true;
            // The span is carried as a DateTime with the same ticks so the time picker can show
            // it. For example, 90 seconds appears as 00:01:30, and reading SelectTime.Ticks back
            // gives the span again.
            dialog.SelectTime = new DateTime(RunInfo.WaitTimeSpan.Ticks);
            dialog.InitTimeList();
            if ((dialog.ShowDialog())==true)
            {
                RunInfo.WaitTimeSpan = TimeSpan.FromTicks(dialog.SelectTime.Ticks);
                RunInfo.FormatWaitTimeSpanStr();
            }
        }
        
        private void EditTestTimeSpan()
        {
            TimePickerDialog dialog=new TimePickerDialog();
            dialog.Is24Hours = true;
            // Same tick round trip as the wait time, applied to the test duration.
            dialog.SelectTime = new DateTime(RunInfo.TestTimeSpan.Ticks);
            dialog.InitTimeList();
            if ((dialog.ShowDialog())==true)
            {
                RunInfo.TestTimeSpan = TimeSpan.FromTicks(dialog.SelectTime.Ticks);
                RunInfo.FormatTestTimeSpanStr();
            }
        }

        private void NextStep()
        {
            // The run info is attached and saved as last before range selection. A cancelled range
            // dialog therefore keeps these changes but leaves the window open.
            TestInfo.RunInfo = RunInfo;
            RunInfo.SaveToLast();
            if (SelectRange())
            {
                RaiseCloseRequest(true);
            }
        }

        private void Init()
        {
            // The External pressure type is offered only when the controller reports that the
            // pressure type can be set. Internal and Differential are always listed.
            if (ControllerAPI.GetEnableSetPType())
            {
                PTypeList = new List<PressureType> { PressureType.Internal, PressureType.External ,PressureType.Differential};
            }
            else
            {
                PTypeList = new List<PressureType> { PressureType.Internal,  PressureType.Differential };
            }
        }

        private bool SelectRange()
        {
            // Returns true only when the range dialog returns true; a closed dialog (null) counts
            // as false.
            SelectRangeViewModel vm = new SelectRangeViewModel();
            SelectRangeWindow window = new SelectRangeWindow(vm);
            var dialogResult = window.ShowDialog();
            if (dialogResult.HasValue && dialogResult.Value)
            {
                return true;
            }

            return false;
        }
    }
}
