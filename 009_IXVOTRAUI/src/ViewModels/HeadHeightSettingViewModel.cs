/*
 * Edits the controller's height correction settings (enable flag, unit system, height difference,
 * medium density, gravitational acceleration and temperature) and shows the live corrected value.
 * The constructor subscribes to ControllerAPI.LiveDataReceived and loads a ControlSetupInfo, and
 * every command edits its HeightCorrection object in place. SaveHeadHeightParam pushes each
 * accepted edit to ControllerAPI.SetHeightCorrection at once and does not check the result.
 * SaveData and Save send the same values again and report a false result with a dialog. The
 * private _HeadHeight, _Density and _Gravity fields keep unrounded copies, so a unit switch
 * converts from them rather than from the rounded figures shown.
 */
using Configuration;
using Framework;
using MaterialDesignThemesBase;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngClient.Model;
using IXVOTRA.UI.MasterStyle;
using IXVOTRA.UI.Views;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Xmas12.Business.Config;

namespace IXVOTRA.UI.ViewModels
{
    public class HeadHeightSettingViewModel : WindowViewModelBase
    {
        #region Command
        public ICommand ChangeEnabledCommand { get; private set; }
        public CommunityToolkit.Mvvm.Input.IRelayCommand<string> EditSystemOfUnitCommand { get; private set; }
        public ICommand EditHeightDifferenceCommand { get; private set; }
        public ICommand EditStandardDensityOfMediumCommand { get; private set; }
        public ICommand EditGravitationalAccelerationCommand { get; private set; }
        public ICommand EditTemperatureCommand { get; private set; }
        #endregion

        #region Property
        /// <summary>
        /// Holds the ControlSetupInfo despite its name; its HeightCorrection member is the model
        /// every command edits and every save reads from.
        /// </summary>
        private ControlSetupInfo _MeasureSetupInfo;
        public ControlSetupInfo MeasureSetupInfo
        {
            get { return _MeasureSetupInfo; }
            set { SetProperty(ref _MeasureSetupInfo, value); }
        }

        /// <summary>
        /// Unit system the values are currently expressed in. EditSystemOfUnit compares against it
        /// to choose a conversion, and every save derives IsMetric from it.
        /// </summary>
        private SystemOfUnit _CurrentSystemOfUnit;
        public SystemOfUnit CurrentSystemOfUnit
        {
            get { return _CurrentSystemOfUnit; }
            set { SetProperty(ref _CurrentSystemOfUnit, value); }
        }

        /// <summary>
        /// Filled only by live-data events, never from the loaded settings.
        /// </summary>
        private string _CorrectedValueText;
        public string CorrectedValueText
        {
            get { return _CorrectedValueText; }
            set { SetProperty(ref _CorrectedValueText, value); }
        }
        #endregion

        /// <summary>
        /// Unrounded working values in the current unit system. After a unit switch the model gets
        /// copies rounded to 4, 3 and 2 decimals, while these keep full precision, so switching
        /// back and forth converts from the unrounded values. Temperature has no such copy.
        /// </summary>
        private double _HeadHeight = 0;
        private double _Density = 0;
        private double _Gravity = 0;

        public HeadHeightSettingViewModel()
        {
            ChangeEnabledCommand = new CommunityToolkit.Mvvm.Input.RelayCommand(ChangeEnabled);
            EditSystemOfUnitCommand = new CommunityToolkit.Mvvm.Input.RelayCommand<string>(EditSystemOfUnit);
            EditHeightDifferenceCommand = new CommunityToolkit.Mvvm.Input.RelayCommand(EditHeightDifference);
            EditStandardDensityOfMediumCommand = new CommunityToolkit.Mvvm.Input.RelayCommand(EditStandardDensityOfMedium);
            EditGravitationalAccelerationCommand = new CommunityToolkit.Mvvm.Input.RelayCommand(EditGravitationalAcceleration);
            EditTemperatureCommand = new CommunityToolkit.Mvvm.Input.RelayCommand(EditTemperature);
            // The handler is removed only in GoBack, GoHomepage and a successful Save.
            ControllerAPI.LiveDataReceived += ReceiveLiveData;
            MeasureSetupInfo = CommonData.GetControlSetupInfo();
            // If no settings are returned, the unit system keeps its enum default and the three
            // working values stay 0.
            if (MeasureSetupInfo != null)
            {
                CurrentSystemOfUnit = MeasureSetupInfo.HeightCorrection.IsMetric ? SystemOfUnit.MetricSystem : SystemOfUnit.ImperialSystem;
                _HeadHeight = MeasureSetupInfo.HeightCorrection.Height;
                // Density passes through GetRealValue, so a stored three-decimal preset value is
                // replaced by its longer form before any conversion uses it.
                _Density = GetRealValue(MeasureSetupInfo.HeightCorrection.Density);
                _Gravity = MeasureSetupInfo.HeightCorrection.Gravity;
            }
        }

        private void ReceiveLiveData(IXVOTRA.NngClient.Model.LiveData liveData)
        {
            // Runs for every live-data event and rebuilds the text from the value and its unit
            // text, joined by a space.
            CorrectedValueText = liveData.HeightCorrectionValue.ToString() + " " + liveData.HeightCorrectionUnitText;
        }

        /// <summary>
        /// Maps four exact density values to longer-precision forms and returns any other value
        /// unchanged. The four keys are the numbers that EditStandardDensityOfMedium matches in
        /// imperial units. A preset stored at three decimals, for example 0.081, therefore becomes
        /// 0.080711610486462 in _Density, while the model still shows 0.081. Matching uses exact
        /// double equality, so only a value equal to a key is replaced.
        /// </summary>
        private double GetRealValue(double value)
        {
            double result = value;
            switch (value)
            {
                case 0.081:
                    result = 0.080711610486462;
                    break;
                case 0.078:
                    result = 0.078089887640034;
                    break;
                case 62.422:
                    result = 62.421972534000005;
                    break;
                case 57.116:
                    result = 57.11610486861;
                    break;
                default:
                    break;
            }
            return result;
        }

        private void ChangeEnabled()
        {
            // Flips the flag, then writes all height-correction values at once, not just the flag.
            this.MeasureSetupInfo.HeightCorrection.Enabled = !this.MeasureSetupInfo.HeightCorrection.Enabled;

            SaveHeadHeightParam();
        }

        private void EditSystemOfUnit(string strSystemOfUnit)
        {
            // The parameter must be a SystemOfUnit member name; Enum.Parse throws for anything
            // else.
            SystemOfUnit systemOfUnit = (SystemOfUnit)Enum.Parse(typeof(SystemOfUnit), strSystemOfUnit);
            // Conversion runs only on a real change between the two systems. Choosing the system
            // already active skips both branches and just re-saves the current values.
            if (CurrentSystemOfUnit == SystemOfUnit.ImperialSystem && systemOfUnit == SystemOfUnit.MetricSystem)
            {
                // Each value is converted from its unrounded field, and the field keeps the new
                // unrounded result. Only the rounded copy goes to the model and its text: height
                // to 4 decimals, density to 3 and gravity to 2.
                _HeadHeight = UnitsConverter.ToSIHeight(_HeadHeight);
                double headHeight = Math.Round(_HeadHeight, 4);
                this.MeasureSetupInfo.HeightCorrection.Height = headHeight;
                this.MeasureSetupInfo.HeightCorrection.HeightText = headHeight.ToString() + " cm";

                _Density = UnitsConverter.ToSIDensity(_Density);
                double density = Math.Round(_Density, 3);
                this.MeasureSetupInfo.HeightCorrection.Density = density;
                this.MeasureSetupInfo.HeightCorrection.DensityText = density.ToString() + " kg/m³";

                _Gravity = UnitsConverter.ToSIGravity(_Gravity);
                double gravity = Math.Round(_Gravity, 2);
                this.MeasureSetupInfo.HeightCorrection.Gravity = gravity;
                this.MeasureSetupInfo.HeightCorrection.GravityText = gravity.ToString() + " m/s²";
            }
            else if (CurrentSystemOfUnit == SystemOfUnit.MetricSystem && systemOfUnit == SystemOfUnit.ImperialSystem)
            {
                // Same steps as the branch above in the other direction, with inch, pound per
                // cubic foot and foot per second squared suffixes.
                _HeadHeight = UnitsConverter.ToBIHeight(_HeadHeight);
                double headHeight = Math.Round(_HeadHeight, 4);
                this.MeasureSetupInfo.HeightCorrection.Height = headHeight;
                this.MeasureSetupInfo.HeightCorrection.HeightText = headHeight.ToString() + " in";

                _Density = UnitsConverter.ToBIDensity(_Density);
                double density = Math.Round(_Density, 3);
                this.MeasureSetupInfo.HeightCorrection.Density = density;
                this.MeasureSetupInfo.HeightCorrection.DensityText = density.ToString() + " lb/ft³";

                _Gravity = UnitsConverter.ToBIGravity(_Gravity);
                double gravity = Math.Round(_Gravity, 2);
                this.MeasureSetupInfo.HeightCorrection.Gravity = gravity;
                this.MeasureSetupInfo.HeightCorrection.GravityText = gravity.ToString() + " ft/s²";
            }
            // Set only after the conversion, because both branches test the previous system.
            CurrentSystemOfUnit = systemOfUnit;

            SaveHeadHeightParam();
        }

        private void EditHeightDifference()
        {
            LanguageResource languageResource = LanguageHelper.LanguageResource;
            string unit = "";
            string viewTitle = languageResource["HeightDifference"].ToString();
            ValueRangeType range = new ValueRangeType();
            // A unit system that matches neither branch keeps the default range and an empty unit
            // suffix.
            if (CurrentSystemOfUnit == SystemOfUnit.MetricSystem)
            {
                unit = " cm";
                range = new ValueRangeType(-1000, 1000, unit, true, true);
            }
            else if (CurrentSystemOfUnit == SystemOfUnit.ImperialSystem)
            {
                unit = " in";
                // The imperial limits are ±1000 cm converted and widened outward to whole numbers
                // (Floor on the lower bound, Ceiling on the upper), so the whole metric range fits
                // inside.
                range = new ValueRangeType(Math.Floor(UnitsConverter.ToBIHeight(-1000)), Math.Ceiling(UnitsConverter.ToBIHeight(1000)), unit, true, true);
            }

            DigitalKeyboard digitalKeyboard = new DigitalKeyboard(viewTitle, range, MeasureSetupInfo.HeightCorrection.Height.ToString(),
                isSign: true, altitudeTipInfoType: AltitudeTipInfoType.AltitudeDiff);
            bool? result = digitalKeyboard.ShowDialog();
            if (result.HasValue && result.Value)
            {
                // The typed value goes unrounded into both the working field and the model, and is
                // written to the controller at once.
                _HeadHeight = double.Parse(digitalKeyboard.ReturnValue);
                this.MeasureSetupInfo.HeightCorrection.Height = _HeadHeight;
                this.MeasureSetupInfo.HeightCorrection.HeightText = _HeadHeight.ToString() + unit;

                SaveHeadHeightParam();
            }
        }

        private void EditStandardDensityOfMedium()
        {
            LanguageResource languageResource = LanguageHelper.LanguageResource;
            string unit = "";
            string viewTitle = languageResource["StandardDensityOfMedium"].ToString();
            ValueRangeType range = new ValueRangeType();
            // Preset values handed to the keyboard; the pair the chosen branch does not set stays
            // 0.
            double gasDensityKeepRatio = 0;
            double liquidDensityCompensationFactor = 0;
            double dutpDensityKeepRatio = 0;
            double dutpDensityCompensationFactor = 0;
            // The flag is the negation of ControllerAPI.IsLiquidControl. Its true branch supplies
            // the presets the name lookup below calls Air and Nitrogen, and its false branch the
            // ones called DeionizedWater and DiethylhexylSebacateOil.
            bool isLiquidControl = !ControllerAPI.IsLiquidControl;
            if (isLiquidControl)
            {
                if (CurrentSystemOfUnit == SystemOfUnit.MetricSystem)
                {
                    unit = " kg/m³";
                    range = new ValueRangeType(0.01, 2000, unit, true, true);
                    gasDensityKeepRatio = 1.293;
                    liquidDensityCompensationFactor = 1.251;
                }
                else if (CurrentSystemOfUnit == SystemOfUnit.ImperialSystem)
                {
                    unit = " lb/ft³";
                    // Imperial limits and presets are the metric figures converted and rounded to
                    // 3 decimals, the same precision the imperial name lookup compares against.
                    range = new ValueRangeType(Math.Round(UnitsConverter.ToBIDensity(0.01), 3), Math.Round(UnitsConverter.ToBIDensity(2000), 3), unit, true, true);
                    gasDensityKeepRatio = Math.Round(UnitsConverter.ToBIDensity(1.293), 3);
                    liquidDensityCompensationFactor = Math.Round(UnitsConverter.ToBIDensity(1.251), 3);
                }
            }
            else
            {
                if (CurrentSystemOfUnit == SystemOfUnit.MetricSystem)
                {
                    unit = " kg/m³";
                    range = new ValueRangeType(0.01, 2000, unit, true, true);
                    dutpDensityKeepRatio = 1000;
                    dutpDensityCompensationFactor = 915;
                }
                else if (CurrentSystemOfUnit == SystemOfUnit.ImperialSystem)
                {
                    unit = " lb/ft³";
                    range = new ValueRangeType(Math.Round(UnitsConverter.ToBIDensity(0.01), 3), Math.Round(UnitsConverter.ToBIDensity(2000), 3), unit, true, true);
                    dutpDensityKeepRatio = Math.Round(UnitsConverter.ToBIDensity(1000), 3);
                    dutpDensityCompensationFactor = Math.Round(UnitsConverter.ToBIDensity(915), 3);
                }
            }
            
            GasDensityDigitalKeyboard digitalKeyboard = new GasDensityDigitalKeyboard(viewTitle, range, MeasureSetupInfo.HeightCorrection.Density.ToString(),
                gasDensityKeepRatio, liquidDensityCompensationFactor, dutpDensityKeepRatio, dutpDensityCompensationFactor, isLiquidControl);
            bool? result = digitalKeyboard.ShowDialog();
            if (result.HasValue && result.Value)
            {
                // The name lookup uses exact double equality against the preset figures for the
                // current unit system and branch. Any other value is labelled Custom, and a unit
                // system matching neither branch leaves the old name in place.
                double val = Convert.ToDouble(digitalKeyboard.ReturnValue);
                if (CurrentSystemOfUnit == SystemOfUnit.MetricSystem)
                {
                    if (isLiquidControl)
                    {
                        switch (val)
                        {
                            case 1.293:
                                this.MeasureSetupInfo.HeightCorrection.DensityName = languageResource["Air"];
                                break;
                            case 1.251:
                                this.MeasureSetupInfo.HeightCorrection.DensityName = languageResource["Nitrogen"];
                                break;
                            default:
                                this.MeasureSetupInfo.HeightCorrection.DensityName = languageResource["Custom"];
                                break;
                        }
                    }
                    else
                    {
                        switch (val)
                        {
                            case 1000:
                                this.MeasureSetupInfo.HeightCorrection.DensityName = languageResource["DeionizedWater"];
                                break;
                            case 915:
                                this.MeasureSetupInfo.HeightCorrection.DensityName = languageResource["DiethylhexylSebacateOil"];
                                break;
                            default:
                                this.MeasureSetupInfo.HeightCorrection.DensityName = languageResource["Custom"];
                                break;
                        }
                    }
                }
                else if (CurrentSystemOfUnit == SystemOfUnit.ImperialSystem)
                {
                    if (isLiquidControl)
                    {
                        switch (val)
                        {
                            // These three-decimal keys are the values GetRealValue expands when
                            // the page loads.
                            case 0.081:
                                this.MeasureSetupInfo.HeightCorrection.DensityName = languageResource["Air"];
                                break;
                            case 0.078:
                                this.MeasureSetupInfo.HeightCorrection.DensityName = languageResource["Nitrogen"];
                                break;
                            default:
                                this.MeasureSetupInfo.HeightCorrection.DensityName = languageResource["Custom"];
                                break;
                        }
                    }
                    else
                    {
                        switch (val)
                        {
                            case 62.422:
                                this.MeasureSetupInfo.HeightCorrection.DensityName = languageResource["DeionizedWater"];
                                break;
                            case 57.116:
                                this.MeasureSetupInfo.HeightCorrection.DensityName = languageResource["DiethylhexylSebacateOil"];
                                break;
                            default:
                                this.MeasureSetupInfo.HeightCorrection.DensityName = languageResource["Custom"];
                                break;
                        }
                    }
                }

                // The value is stored as typed, so an imperial preset stays at three decimals
                // here; only a later reload passes it through GetRealValue.
                _Density = double.Parse(digitalKeyboard.ReturnValue);
                this.MeasureSetupInfo.HeightCorrection.Density = _Density;
                this.MeasureSetupInfo.HeightCorrection.DensityText = _Density.ToString() + unit;

                SaveHeadHeightParam();
            }
        }

        private void EditGravitationalAcceleration()
        {
            LanguageResource languageResource = LanguageHelper.LanguageResource;
            string unit = "";
            string viewTitle = languageResource["GravitationalAcceleration"].ToString();
            ValueRangeType range = new ValueRangeType();
            if (CurrentSystemOfUnit == SystemOfUnit.MetricSystem)
            {
                unit = " m/s²";
                // Metric gravity is limited to 9 to 10 m/s². The imperial limits are the same
                // bounds converted and widened outward to whole numbers.
                range = new ValueRangeType(9, 10, unit, true, true);
            }
            else if (CurrentSystemOfUnit == SystemOfUnit.ImperialSystem)
            {
                unit = " ft/s²";
                range = new ValueRangeType(Math.Floor(UnitsConverter.ToBIGravity(9)), Math.Ceiling(UnitsConverter.ToBIGravity(10)), unit, true, true);
            }

            DigitalKeyboard digitalKeyboard = new DigitalKeyboard(viewTitle, range, MeasureSetupInfo.HeightCorrection.Gravity.ToString());
            bool? result = digitalKeyboard.ShowDialog();
            if (result.HasValue && result.Value)
            {
                _Gravity = double.Parse(digitalKeyboard.ReturnValue);
                this.MeasureSetupInfo.HeightCorrection.Gravity = _Gravity;
                this.MeasureSetupInfo.HeightCorrection.GravityText = _Gravity.ToString() + unit;

                SaveHeadHeightParam();
            }
        }

        private void EditTemperature()
        {
            LanguageResource languageResource = LanguageHelper.LanguageResource;
            // Range and unit come from the model, not from CurrentSystemOfUnit, so a unit-system
            // switch neither converts nor re-ranges the temperature.
            string unit = " " + this.MeasureSetupInfo.HeightCorrection.TemperatureUnitText;
            string viewTitle = languageResource["Temperature"].ToString();
            ValueRangeType range = new ValueRangeType(this.MeasureSetupInfo.HeightCorrection.TemperatureLowerLimit, this.MeasureSetupInfo.HeightCorrection.TemperatureUpperLimit, unit, true, true);

            DigitalKeyboard digitalKeyboard = new DigitalKeyboard(viewTitle, range, MeasureSetupInfo.HeightCorrection.Temperature.ToString());
            bool? result = digitalKeyboard.ShowDialog();
            if (result.HasValue && result.Value)
            {
                this.MeasureSetupInfo.HeightCorrection.Temperature = double.Parse(digitalKeyboard.ReturnValue);
                // The display text is rebuilt from the parsed number rather than the typed string.
                this.MeasureSetupInfo.HeightCorrection.TemperatureText = this.MeasureSetupInfo.HeightCorrection.Temperature.ToString() + unit;
                SaveHeadHeightParam();
            }
        }

        public override void GoBack()
        {
            // Saves with failure reporting, then removes the handler and closes regardless of the
            // save result.
            SaveData();
            ControllerAPI.LiveDataReceived -= ReceiveLiveData;
            RaiseCloseRequest(true);
        }

        public override void GoHomepage()
        {
            SaveData();
            ControllerAPI.LiveDataReceived -= ReceiveLiveData;
            base.GoHomepage();
        }

        private void SaveData()
        {
            // SetHeightCorrection receives the model's IsMetric, which a unit switch does not
            // update, so it is refreshed from CurrentSystemOfUnit first.
            this.MeasureSetupInfo.HeightCorrection.IsMetric = CurrentSystemOfUnit == SystemOfUnit.MetricSystem;
            // Sends all seven height-correction values in one call, including the temperature unit
            // id.
            bool result = ControllerAPI.SetHeightCorrection(MeasureSetupInfo.HeightCorrection.Enabled, MeasureSetupInfo.HeightCorrection.IsMetric,
                MeasureSetupInfo.HeightCorrection.Height, MeasureSetupInfo.HeightCorrection.Density, MeasureSetupInfo.HeightCorrection.Gravity,
                MeasureSetupInfo.HeightCorrection.Temperature, MeasureSetupInfo.HeightCorrection.TemperatureUnitId);
            if (!result)
            {
                LanguageResource languageResource = LanguageHelper.LanguageResource;
                InformationDialog informationDialog = new InformationDialog(languageResource["Tip"],
                    CombineMultiLanguage(new List<string>() { languageResource["Save"], languageResource["Failed"] }));
                informationDialog.ShowDialog();
            }
        }


        /// <summary>
        /// Removes the handler and closes only on success; after a failure the page stays open and
        /// keeps receiving live data.
        /// </summary>
        public override void Save()
        {
            this.MeasureSetupInfo.HeightCorrection.IsMetric = CurrentSystemOfUnit == SystemOfUnit.MetricSystem;
            bool result = ControllerAPI.SetHeightCorrection(MeasureSetupInfo.HeightCorrection.Enabled, MeasureSetupInfo.HeightCorrection.IsMetric,
                MeasureSetupInfo.HeightCorrection.Height, MeasureSetupInfo.HeightCorrection.Density, MeasureSetupInfo.HeightCorrection.Gravity,
                MeasureSetupInfo.HeightCorrection.Temperature, MeasureSetupInfo.HeightCorrection.TemperatureUnitId);
            if (!result)
            {
                LanguageResource languageResource = LanguageHelper.LanguageResource;
                InformationDialog informationDialog = new InformationDialog(languageResource["Tip"],
                    CombineMultiLanguage(new List<string>() { languageResource["Save"], languageResource["Failed"] }));
                informationDialog.ShowDialog();
            }
            else
            {
                ControllerAPI.LiveDataReceived -= ReceiveLiveData;
                RaiseCloseRequest(true);
            }
        }

        /// <summary>
        /// Called after every accepted edit so the controller gets changes immediately. The result
        /// is discarded, so a failure here shows nothing until SaveData or Save runs.
        /// </summary>
        private void SaveHeadHeightParam()
        {
            this.MeasureSetupInfo.HeightCorrection.IsMetric = CurrentSystemOfUnit == SystemOfUnit.MetricSystem;
            ControllerAPI.SetHeightCorrection(MeasureSetupInfo.HeightCorrection.Enabled, MeasureSetupInfo.HeightCorrection.IsMetric,
                MeasureSetupInfo.HeightCorrection.Height, MeasureSetupInfo.HeightCorrection.Density, MeasureSetupInfo.HeightCorrection.Gravity,
                MeasureSetupInfo.HeightCorrection.Temperature, MeasureSetupInfo.HeightCorrection.TemperatureUnitId);
        }
    }
}
