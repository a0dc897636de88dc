/*
 * Edits the stability criterion and sends it to the controller: the allowed error, either as a
 * percent of full scale or as an absolute fluctuation with a unit, plus a stability time. The
 * constructor loads ControlSetupInfo and picks the current mode from its percent flag. The edit
 * commands change only that local copy and its display texts, through numeric keyboard dialogs.
 * Nothing reaches the controller until SaveData or Save passes all five stability values to
 * ControllerAPI.SetStability.
 */
using CommunityToolkit.Mvvm.Input;
using MaterialDesignThemesBase;
using IXVOTRA.NngClient.API;
using IXVOTRA.UI.MasterStyle;
using System.Windows.Input;

namespace IXVOTRA.UI.ViewModels
{
    public class StabilityJudgmentViewModel : WindowViewModelBase
    {
        private ControlSetupInfo _ControlSetupInfo;
        public ICommand EditStabilityTimeCommand { get; private set; }
        public IRelayCommand<string> EditStabilitySettingCommand { get; private set; }
        public ICommand EditStabilityCommand { get; private set; }
        private StabilitySetting _CurrentStabilitySetting;

        public ControlSetupInfo ControlSetupInfo
        {
            get => _ControlSetupInfo; set => SetProperty(ref _ControlSetupInfo, value);
        }

        public StabilitySetting CurrentStabilitySetting
        {
            get => _CurrentStabilitySetting; set => SetProperty(ref _CurrentStabilitySetting, value);
        }

        public StabilityJudgmentViewModel()
        {
            EditStabilityTimeCommand = new RelayCommand(EditStabilityTime);
            EditStabilitySettingCommand = new RelayCommand<string>(EditStabilitySetting);
            EditStabilityCommand = new RelayCommand(EditStability);

            ControlSetupInfo = CommonData.GetControlSetupInfo();
            // The stored percent flag sets the initial mode: true selects RelativeError, false
            // selects FluctuationValue.
            CurrentStabilitySetting = ControlSetupInfo.Stability.IsStabilityValueInPercent ? StabilitySetting.RelativeError : StabilitySetting.FluctuationValue;
        }

        private void EditStabilityTime()
        {
            var lh = Configuration.LanguageHelper.LanguageResource;
            string unit = " s";
            var dialog = new Framework.DigitalKeyboard(lh["StabilityTime"], new ValueRangeType(ControlSetupInfo.Stability.StabilitySecondLower, ControlSetupInfo.Stability.StabilitySecondUpper, unit, true, true), ControlSetupInfo.Stability.StabilityTime.ToString(), 0, false);
            if (dialog.ShowDialog() == true)
            {
                // int.Parse accepts only whole numbers, so the keyboard must return an integer
                // string. For example, "5" stores 5 and shows "5 s".
                ControlSetupInfo.Stability.StabilityTime = int.Parse(dialog.ReturnValue);
                ControlSetupInfo.Stability.StabilityTimeText = dialog.ReturnValue + unit;
            }
        }

        private void EditStabilitySetting(string stabilitySetting)
        {
            // The command parameter must be an exact StabilitySetting member name, or Enum.Parse
            // throws.
            CurrentStabilitySetting = (StabilitySetting)Enum.Parse(typeof(StabilitySetting), stabilitySetting);

            if (CurrentStabilitySetting == StabilitySetting.RelativeError)
            {
                ControlSetupInfo.Stability.IsStabilityValueInPercent = true;
                // Rebuilds the text from the stored number, so StabilityValueInPercent 0.5 gives
                // "±0.5 %FS". The percent value and the absolute value are both kept, so switching
                // modes back and forth loses neither.
                ControlSetupInfo.Stability.StabilityText = "±" + ControlSetupInfo.Stability.StabilityValueInPercent + " %FS";
            }
            else if (CurrentStabilitySetting == StabilitySetting.FluctuationValue)
            {
                ControlSetupInfo.Stability.IsStabilityValueInPercent = false;
                ControlSetupInfo.Stability.StabilityText = ControlSetupInfo.Stability.StabilityValue + " " + ControlSetupInfo.Stability.StabilityUnitText;
            }
        }

        private void EditStability()
        {
            var lh = Configuration.LanguageHelper.LanguageResource;
            string symbol = "±";
            string unit = " %FS";
            double lower = 0;
            double upper = 0;
            double currentValue = 0;
            // The range, unit and starting value come from the mode: the percent limits with "
            // %FS", or the absolute limits with the stored unit text.
            if (CurrentStabilitySetting == StabilitySetting.RelativeError)
            {
                unit = " %FS";
                lower = ControlSetupInfo.Stability.StabilityValueInPercentLower;
                upper = ControlSetupInfo.Stability.StabilityValueInPercentUpper;
                currentValue = ControlSetupInfo.Stability.StabilityValueInPercent;
            }
            else if (CurrentStabilitySetting == StabilitySetting.FluctuationValue)
            {
                unit = " " + ControlSetupInfo.Stability.StabilityUnitText;
                lower = ControlSetupInfo.Stability.StabilityValueLower;
                upper = ControlSetupInfo.Stability.StabilityValueUpper;
                currentValue = ControlSetupInfo.Stability.StabilityValue;
            }

            var valueRange = new ValueRangeType(lower, upper, unit, true, true);
            var dialog = new Framework.DigitalKeyboard(lh["Stability"].ToString(), valueRange, currentValue.ToString());
            if (dialog.ShowDialog() == true)
            {
                currentValue = double.Parse(dialog.ReturnValue);

                if (CurrentStabilitySetting == StabilitySetting.RelativeError)
                {
                    ControlSetupInfo.Stability.StabilityValueInPercent = currentValue;
                    // The text uses the typed string, not the parsed double. Entering "0.50"
                    // stores 0.5 but shows "±0.50 %FS", and a later mode switch rebuilds it as
                    // "±0.5 %FS".
                    ControlSetupInfo.Stability.StabilityText = symbol + dialog.ReturnValue + unit;
                }
                else if (CurrentStabilitySetting == StabilitySetting.FluctuationValue)
                {
                    ControlSetupInfo.Stability.StabilityValue = currentValue;
                    // The absolute value gets no "±" prefix, only a space and the unit text after
                    // it.
                    ControlSetupInfo.Stability.StabilityText = dialog.ReturnValue + unit;
                }
            }
        }

        public override void GoBack()
        {
            // Closes whether or not the save succeeded; a failure is reported only by the dialog
            // inside SaveData.
            SaveData();
            RaiseCloseRequest(true);
        }

        public override void GoHomepage()
        {
            // Saves first, so edits are sent before the base class moves to the homepage.
            SaveData();
            base.GoHomepage();
        }

        private void SaveData()
        {
            // The percent value and the absolute value are both sent every time, together with the
            // flag that records the chosen mode.
            var success = ControllerAPI.SetStability(
                ControlSetupInfo.Stability.IsStabilityValueInPercent,
                ControlSetupInfo.Stability.StabilityValueInPercent,
                ControlSetupInfo.Stability.StabilityValue,
                ControlSetupInfo.Stability.StabilityUnitId,
                ControlSetupInfo.Stability.StabilityTime
            );

            if (!success)
            {
                var lh = Configuration.LanguageHelper.LanguageResource;
                var dialog = new Framework.InformationDialog(lh["Tip"],
                    CombineMultiLanguage(new List<string> { lh["Save"], lh["Failed"] }), false);
                dialog.ShowDialog();
            }
        }

        public override void Save()
        {
            // Makes the same call as SaveData, but the window closes only when the call succeeds.
            // A failed save keeps the page open for another try.
            var success = ControllerAPI.SetStability(
                ControlSetupInfo.Stability.IsStabilityValueInPercent,
                ControlSetupInfo.Stability.StabilityValueInPercent,
                ControlSetupInfo.Stability.StabilityValue,
                ControlSetupInfo.Stability.StabilityUnitId,
                ControlSetupInfo.Stability.StabilityTime
            );

            if (!success)
            {
                var lh = Configuration.LanguageHelper.LanguageResource;
                var dialog = new Framework.InformationDialog(lh["Tip"],
                    CombineMultiLanguage(new List<string> { lh["Save"], lh["Failed"] }), false);
                dialog.ShowDialog();
            }
            else
            {
                RaiseCloseRequest(true);
            }
        }
    }
}
