/*
 * Edits the vent rate limit in the ControlSetupInfo loaded by the constructor. A toggle turns the
 * limit on or off, and a numeric keyboard sets the rate. Each change also rebuilds the display
 * text shown for the rate.
 */
using CommunityToolkit.Mvvm.Input;
using MaterialDesignThemesBase;
using IXVOTRA.UI.MasterStyle;
using System.Windows.Input;

namespace IXVOTRA.UI.ViewModels
{
    internal class VentRateViewModel : WindowViewModelBase
    {
        private ControlSetupInfo _ControlSetupInfo;
        public ICommand ChangeVentRateLimitCommand { get; private set; }
        public ICommand EditVentRateCommand { get; private set; }

        public ControlSetupInfo ControlSetupInfo
        {
            get => _ControlSetupInfo; set => SetProperty(ref _ControlSetupInfo, value);
        }

        public VentRateViewModel()
        {
            ChangeVentRateLimitCommand = new RelayCommand(ChangeVentRateLimit);
            EditVentRateCommand = new RelayCommand(EditVentRate);

            this.ControlSetupInfo = CommonData.GetControlSetupInfo();
        }

        private void ChangeVentRateLimit()
        {
            // Disabling keeps the stored rate and only swaps the text to the localized "Closed".
            // Turning the limit back on shows the earlier rate and unit again.
            this.ControlSetupInfo.VentRate.Enabled = !this.ControlSetupInfo.VentRate.Enabled;
            if(this.ControlSetupInfo.VentRate.Enabled)
            {
                this.ControlSetupInfo.VentRate.SlewRatePerSecondsText = this.ControlSetupInfo.VentRate.SlewRatePerSeconds + " " + this.ControlSetupInfo.VentRate.UnitText;
            }
            else
            {
                var lh = Configuration.LanguageHelper.LanguageResource;
                this.ControlSetupInfo.VentRate.SlewRatePerSecondsText = lh["Closed"];
            }
        }

        private void EditVentRate()
        {
            var lh = Configuration.LanguageHelper.LanguageResource;
            string unit = " " + this.ControlSetupInfo.VentRate.UnitText;

            // The keyboard is bounded by SlewRateLower and SlewRateUpper and starts at the current
            // rate.
            var dialog = new Framework.DigitalKeyboard(lh["VentRate"], new ValueRangeType(this.ControlSetupInfo.VentRate.SlewRateLower, this.ControlSetupInfo.VentRate.SlewRateUpper, unit, true, true), this.ControlSetupInfo.VentRate.SlewRatePerSeconds.ToString());
            if (dialog.ShowDialog() == true)
            {
                this.ControlSetupInfo.VentRate.SlewRatePerSeconds = double.Parse(dialog.ReturnValue);
                // The text is built from the typed string, so it keeps the user's exact
                // formatting, while the stored rate is the parsed double.
                this.ControlSetupInfo.VentRate.SlewRatePerSecondsText = dialog.ReturnValue + unit;
            }
        }

        public override void GoBack()
        {
            // Closes with false and, unlike the stability view, calls no save first.
            RaiseCloseRequest(false);
        }
    }
}
