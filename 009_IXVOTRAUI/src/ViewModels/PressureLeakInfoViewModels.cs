/*
 * Two dialogs around a PressureLeakTestInfo. PressureLeakTestInfoViewModel pages through four
 * fixed pages with wrap-around flipping. It closes with true to ask for a rerun and opens a browse
 * dialog for the stored points. PressureLeakSaveInfoViewModel edits a copy of the save info with
 * the temperature in the current unit. Its Save stores the test, then the summary row, then moves
 * the points, and closes with true only when each step succeeds.
 */
using CommunityToolkit.Mvvm.Input;
using Configuration;
using Framework;
using IXVOTRA.DataCenter.Data.DB;
using IXVOTRA.NngClient.API.Module;
using IXVOTRA.UI.MasterStyle;
using MaterialDesignThemesBase;
using System;
using System.Windows.Input;
using Xmas12.Core;

namespace IXVOTRA.UI.ViewModels
{
    /// <summary>
    /// Shows a saved leak test over four pages; StartTest closes with true so the caller runs it
    /// again with the same settings, Browse lists the test's points stored under its id.
    /// </summary>
    public class PressureLeakTestInfoViewModel : WindowViewModelBase
    {
        public PressureLeakTestInfo TestInfo { get; set; }

        private PagingConfig _PagingConfig;
        public PagingConfig PagingConfig { get => _PagingConfig; set => SetProperty(ref _PagingConfig, value); }

        public ICommand StartTestCommand { get; private set; }
        public ICommand BrowseCommand { get; private set; }
        public ICommand SlideFlipUpCommand { get; private set; }
        public ICommand SlideFlipDownCommand { get; private set; }

        public PressureLeakTestInfoViewModel(PressureLeakTestInfo testInfo, string id)
        {
            TestInfo = testInfo;
            // ShowTestInfoWindow reads a true result as a request to run again with this test's
            // settings.
            StartTestCommand = new RelayCommand(() => RaiseCloseRequest(true));
            BrowseCommand = new RelayCommand(() => new PressureLeakBrowseWindow(new PressureLeakBrowseViewModel(TestInfo, id)).ShowDialog());
            // Wraps around, so going up from page 1 lands on page 4.
            SlideFlipUpCommand = new RelayCommand(() => PagingConfig.PageNumber = PagingConfig.PageNumber <= 1 ? PagingConfig.PageCount : PagingConfig.PageNumber - 1);
            // Wraps around, so going down from page 4 lands on page 1.
            SlideFlipDownCommand = new RelayCommand(() => PagingConfig.PageNumber = PagingConfig.PageNumber >= PagingConfig.PageCount ? 1 : PagingConfig.PageNumber + 1);
            // The commands above read PagingConfig only when run, so creating it after them is
            // fine. The callback writes the page the pager picks back into PageNumber.
            PagingConfig = new PagingConfig(1, 1, (pageNumber) => PagingConfig.PageNumber = pageNumber);
            PagingConfig.PageCount = 4;
        }
    }

    /// <summary>
    /// Names and describes a finished leak test, then stores it: the test as JSON, its summary
    /// row, and its recorded points under the test's id.
    /// </summary>
    public class PressureLeakSaveInfoViewModel : WindowViewModelBase
    {
        public ICommand EditNameCommand { get; private set; }
        public ICommand EditOperatorCommand { get; private set; }
        public ICommand EditModelCommand { get; private set; }
        public ICommand EditSNCommand { get; private set; }
        public ICommand EditTemperatureCommand { get; private set; }
        public ICommand EditHumidityCommand { get; private set; }
        public ICommand EditRemarkCommand { get; private set; }

        public PressureLeakTestInfo TestInfo { get; set; }
        public PressureLeakSaveInfo SaveInfo { get; set; }

        private readonly double _TemperatureValueLowwerLimit;
        private readonly double _TemperatureValueUpperLimit;

        public PressureLeakSaveInfoViewModel(PressureLeakTestInfo testInfo)
        {
            TestInfo = testInfo;
            // The clone keeps dialog edits away from TestInfo.SaveInfo until Save assigns it. The
            // stored last info is used when the test has none.
            SaveInfo = (TestInfo.SaveInfo ?? PressureLeakSaveInfo.LoadFromLast()).Clone();
            // The temperature is shown in the current temperature unit, limited to 0..50 °C.
            var tUnits = ModuleAPI.GetTUnits();
            var currentUnit = Units.GetUnitById(tUnits.SelectedUnitId);
            // Converts the stored value from its own unit into the selected one, so 25 stored in
            // °C becomes 77 when °F is selected.
            SaveInfo.Temperature = Unit.Convert(SaveInfo.Temperature, Units.GetUnitById(SaveInfo.TemperatureUnitId), currentUnit);
            SaveInfo.TemperatureUnitId = tUnits.SelectedUnitId;
            SaveInfo.Format();
            // The 0 to 50 °C range is expressed in the current unit, which gives 32 to 122 with
            // °F.
            _TemperatureValueLowwerLimit = Unit.Convert(0, TemperatureUnit.C, currentUnit);
            _TemperatureValueUpperLimit = Unit.Convert(50, TemperatureUnit.C, currentUnit);

            // Each text keyboard opens empty with a length cap (32, or 255 for the remark).
            // Confirming replaces the field, and cancelling leaves it unchanged.
            EditNameCommand = new RelayCommand(() => EditText("ConfigName", 32, v => SaveInfo.Name = v));
            EditOperatorCommand = new RelayCommand(() => EditText("Operator", 32, v => SaveInfo.Operator = v));
            EditModelCommand = new RelayCommand(() => EditText("ProductInfo_Model", 32, v => SaveInfo.Model = v));
            EditSNCommand = new RelayCommand(() => EditText("ProductInfo_SN", 32, v => SaveInfo.SN = v));
            EditRemarkCommand = new RelayCommand(() => EditText("Remark", 255, v => SaveInfo.Remark = v));
            EditTemperatureCommand = new RelayCommand(EditTemperature);
            EditHumidityCommand = new RelayCommand(EditHumidity);
        }

        public override void Save()
        {
            var lang = LanguageHelper.LanguageResource;
            // An empty name stops the save before anything is stored.
            if (string.IsNullOrEmpty(SaveInfo.Name))
            {
                new InformationDialog(lang["Tip"], lang["NameCannotBeEmpty"], true).ShowDialog();
                return;
            }
            // The edited save info is attached before ConvertToDB, so the converted test carries
            // it.
            TestInfo.SaveInfo = SaveInfo;
            // This runs before the inserts, so it is remembered as the last info even when a later
            // step fails.
            SaveInfo.SaveToLast();
            var dbTestInfo = TestInfo.ConvertToDB();
            // A null conversion or an insert count of zero or less counts as failure.
            if (dbTestInfo != null && dbTestInfo.Insert() > 0)
            {
                var simpleInfo = PressureLeakTestSimpleInfo.GetDBTestSimpleInfo(dbTestInfo.ID, SaveInfo);
                if (simpleInfo != null && simpleInfo.Insert() > 0)
                {
                    // The points recorded while running move to the saved test's table.
                    DBPressureLeakTestPointData.SaveAs(dbTestInfo.ID.Replace("-", ""));
                    RaiseCloseRequest(true);
                    return;
                }
            }
            // Reached when any step fails; a test row that was already inserted stays stored.
            new InformationDialog(lang["Tip"], lang["SaveFailed"], true).ShowDialog();
        }

        private static void EditText(string titleKey, int maxLength, Action<string> apply)
        {
            var view = new AlphabetKeyBoard(LanguageHelper.LanguageResource[titleKey], string.Empty, maxLength);
            if (view.ShowDialog() == true)
            {
                apply(view.Result);
            }
        }

        private void EditTemperature()
        {
            // The allowed range is the constructor's limits, shown in the current temperature
            // unit.
            var view = new DigitalKeyboard(LanguageHelper.LanguageResource["EnvironmentTemperature"], new ValueRangeType(_TemperatureValueLowwerLimit, _TemperatureValueUpperLimit, SaveInfo.GetTemperatureUnitName(), true), SaveInfo.GetTemperatureStr(), 2);
            // Cancelling or entering text that does not parse leaves the temperature unchanged.
            if (view.ShowDialog() == true && double.TryParse(view.ReturnValue, out var temperature))
            {
                // The value stays in the current unit, because the constructor already set
                // TemperatureUnitId to it.
                SaveInfo.Temperature = temperature;
                SaveInfo.FormatTemperatureStr_WithUnit();
            }
        }

        private void EditHumidity()
        {
            // Humidity is always 0 to 100 %RH, whatever the temperature unit.
            var view = new DigitalKeyboard(LanguageHelper.LanguageResource["EnvironmentHumidity"], new ValueRangeType(0, 100, HumidityUnit.RH.Name, true), SaveInfo.GetHumidityStr(), 2);
            if (view.ShowDialog() == true && double.TryParse(view.ReturnValue, out var humidity))
            {
                SaveInfo.Humidity = humidity;
                SaveInfo.FormatHumidityStr_WithUnit();
            }
        }
    }
}
