/*
 * Shows one pressure value converted into each unit of the controller's current range. The
 * constructor reads the range's units and its selected unit. Every change of value or unit calls
 * Convert, which sends the input as the reference coefficient, together with the target unit IDs,
 * to the back end. It then shows the coefficients that come back. The input value starts at 1.
 */
using CommunityToolkit.Mvvm.Input;
using Configuration;
using Framework;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngClient.API.Module;
using IXVOTRA.NngComm.BusinessModel.APP;
using IXVOTRA.UI.MasterStyle;
using IXVOTRA.UI.Views;
using MaterialDesignThemesBase;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Xmas12.DotNetEx;

namespace IXVOTRA.UI.ViewModels
{
    /// <summary>
    /// 压力单位换算: a value in one pressure unit shown in every unit of the current range; the
    /// back end computes the coefficients.
    /// </summary>
    public class PressureUnitConversionViewModel : WindowViewModelBase
    {
        private double _InputValue = 1;
        private int _InputUnitId;
        private List<int> _UnitIds = new List<int>();

        private string _InputValueText;
        public string InputValueText { get => _InputValueText; set => SetProperty(ref _InputValueText, value); }

        private string _InputUnitText;
        public string InputUnitText { get => _InputUnitText; set => SetProperty(ref _InputUnitText, value); }

        private List<PressureUnitConversionItem> _ConversionList = new List<PressureUnitConversionItem>();
        public List<PressureUnitConversionItem> ConversionList { get => _ConversionList; set => SetProperty(ref _ConversionList, value); }

        public ICommand EditValueCommand { get; }
        public ICommand SelectUnitCommand { get; }

        public PressureUnitConversionViewModel()
        {
            EditValueCommand = new RelayCommand(EditValue);
            SelectUnitCommand = new RelayCommand(SelectUnit);
            // When no range units come back, the input unit stays 0 and the target list stays
            // empty, yet Convert still runs.
            var units = ModuleAPI.GetCurrentRangeUnits();
            if (units != null)
            {
                _InputUnitId = units.SelectedUnitId;
                _UnitIds = units.Units.Select(u => u.Id).ToList();
            }
            Convert();
        }

        private void EditValue()
        {
            var keyboard = new DigitalKeyboard(LanguageHelper.LanguageResource["PressureUnitConversion"], new ValueRangeType(InputUnitText, true, true), InputValueText, -1, true);
            // Only a confirmed keyboard whose text parses in the current culture changes the
            // value; otherwise nothing is recomputed.
            if (keyboard.ShowDialog() == true && double.TryParse(keyboard.ReturnValue, out double value))
            {
                _InputValue = value;
                Convert();
            }
        }

        private void SelectUnit()
        {
            var window = new SelectUnitWindow("", _InputUnitId, true);
            if (window.ShowDialog() == true)
            {
                _InputUnitId = (window.DataContext as SelectUnitViewModel).SelectUnitID;
                Convert();
            }
        }

        private void Convert()
        {
            // The reference carries the input value as its coefficient. Each target unit is sent
            // with only its ID, and the back end fills in the coefficients.
            var request = new NngPressureUnitConvert()
            {
                RefUnit = new NngPressureUnitCoefficient() { UnitId = _InputUnitId, Coefficient = _InputValue },
                Units = _UnitIds.Select(id => new NngPressureUnitCoefficient() { UnitId = id }).ToList(),
            };
            var result = APPAPI.GetNngPressureUnitConvert(request);
            // The input text is refreshed even when the back end returns nothing. 6 is the
            // decimals argument.
            InputValueText = XConvert.ToString(_InputValue, 6, false);
            InputUnitText = result?.RefUnit.UnitName ?? string.Empty;
            // Shows each returned coefficient with 6 as the decimals argument, next to its unit
            // name. A null result leaves an empty list and an empty input unit text.
            ConversionList = result?.Units.Select(u => new PressureUnitConversionItem(XConvert.ToString(u.Coefficient, 6, false), u.UnitName)).ToList()
                ?? new List<PressureUnitConversionItem>();
        }
    }

    /// <summary>
    /// Immutable display pair of a converted value and its unit name.
    /// </summary>
    public record PressureUnitConversionItem(string ValueText, string UnitText);
}
