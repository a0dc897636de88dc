/*
 * Edits the first-order filter settings of one measurement range and writes them to the module
 * when the page is left. The constructor loads a MeasureSetupInfo from CommonData. Each command
 * changes its Filter object only in memory, and two of them take input through a DigitalKeyboard
 * dialog that limits the range. GoBack, GoHomepage and Save each send the whole Filter to
 * ModuleAPI.SetRangeFilter and show a localized Save/Failed dialog on a false result. GoBack and
 * GoHomepage leave the page even then, while Save closes only on success.
 */
using Configuration;
using Framework;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient.API.Module;
using IXVOTRA.NngClient.Model;
using IXVOTRA.UI.MasterStyle;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace IXVOTRA.UI.ViewModels
{
    public class FilteringSettingViewModel : WindowViewModelBase
    {
        #region Command

        public ICommand ChangeEnabledCommand { get; private set; }
        public CommunityToolkit.Mvvm.Input.IRelayCommand<string> EditFilteringTypeCommand { get; private set; }
        public ICommand EditFilterCoefficientCommand { get; private set; }
        public ICommand EditFilterSamplingTimeCommand { get; private set; }

        #endregion

        #region Property

        private MeasureSetupInfo _MeasureSetupInfo;
        public MeasureSetupInfo MeasureSetupInfo
        {
            get { return _MeasureSetupInfo; }
            set { SetProperty(ref _MeasureSetupInfo, value); }
        }

        #endregion

        public FilteringSettingViewModel()
        {
            ChangeEnabledCommand = new CommunityToolkit.Mvvm.Input.RelayCommand(ChangeEnabled);
            EditFilteringTypeCommand = new CommunityToolkit.Mvvm.Input.RelayCommand<string>(EditFilteringType);
            EditFilterCoefficientCommand = new CommunityToolkit.Mvvm.Input.RelayCommand(EditFilterCoefficient);
            EditFilterSamplingTimeCommand = new CommunityToolkit.Mvvm.Input.RelayCommand(EditFilterSamplingTime);
            // Every command edits the Filter of this object and every save reads it, so the
            // commands expect it to be set.
            MeasureSetupInfo = CommonData.GetMeasureSetupInfo(string.Empty);
        }

        private void ChangeEnabled()
        {
            // Toggles only the in-memory flag; the module receives it when SetRangeFilter runs on
            // leaving or saving.
            MeasureSetupInfo.Filter.Enabled = !MeasureSetupInfo.Filter.Enabled;
        }

        private void EditFilteringType(string strFilteringType)
        {
            // The command parameter must be an exact NngFilterType member name; Enum.Parse throws
            // for any other string, including null.
            MeasureSetupInfo.Filter.FilterType = (NngFilterType)System.Enum.Parse(typeof(NngFilterType), strFilteringType);
        }

        private void EditFilterCoefficient()
        {
            LanguageResource languageResource = LanguageHelper.LanguageResource;
            // Accepted coefficients lie from 0.01 to 1, and the keyboard starts from the current
            // factor.
            MaterialDesignThemesBase.ValueRangeType range = new MaterialDesignThemesBase.ValueRangeType(0.01, 1, string.Empty, true, true);

            DigitalKeyboard digitalKeyboard = new DigitalKeyboard(languageResource["FilterCoefficient"].ToString(), range, MeasureSetupInfo.Filter.FirstOrderFilterFactor.ToString());
            bool? result = digitalKeyboard.ShowDialog();
            // ShowDialog returns a nullable bool, so only an explicit true commits; a cancelled or
            // closed dialog leaves the factor unchanged.
            if (result.HasValue && result.Value)
            {
                MeasureSetupInfo.Filter.FirstOrderFilterFactor = double.Parse(digitalKeyboard.ReturnValue);
            }
        }

        private void EditFilterSamplingTime()
        {
            LanguageResource languageResource = LanguageHelper.LanguageResource;
            string unit = " s";
            // Sampling time is limited to 1 to 20 seconds.
            MaterialDesignThemesBase.ValueRangeType range = new MaterialDesignThemesBase.ValueRangeType(1, 20, unit, true, true);

            DigitalKeyboard digitalKeyboard = new DigitalKeyboard(languageResource["FilterSamplingTime"].ToString(), range, MeasureSetupInfo.Filter.FilterTime.ToString(), 0);
            bool? result = digitalKeyboard.ShowDialog();
            if (result.HasValue && result.Value)
            {
                // int.Parse needs a whole-number string. The display text is the raw returned
                // string plus the unit, so an entry of 5 gives FilterTime 5 and FilterTimeText "5
                // s".
                MeasureSetupInfo.Filter.FilterTime = int.Parse(digitalKeyboard.ReturnValue);
                MeasureSetupInfo.Filter.FilterTimeText = digitalKeyboard.ReturnValue + unit;
            }
        }

        public override void GoBack()
        {
            // The save result does not stop the close: on failure the dialog is shown first, and
            // then the page closes anyway.
            SaveData();

            RaiseCloseRequest(true);
        }

        public override void GoHomepage()
        {
            SaveData();
            base.GoHomepage();
        }

        /// <summary>
        /// Sends the range id, enabled flag, type, coefficient and sampling time in one call; a
        /// false result only shows the dialog and leaves closing to the caller.
        /// </summary>
        private void SaveData()
        {
            bool result = ModuleAPI.SetRangeFilter(MeasureSetupInfo.Filter.RangeId, MeasureSetupInfo.Filter.Enabled, MeasureSetupInfo.Filter.FilterType, MeasureSetupInfo.Filter.FirstOrderFilterFactor, MeasureSetupInfo.Filter.FilterTime);
            if (!result)
            {
                LanguageResource languageResource = LanguageHelper.LanguageResource;
                InformationDialog informationDialog = new InformationDialog(languageResource["Tip"],
                    CombineMultiLanguage(new List<string>() { languageResource["Save"], languageResource["Failed"] }));
                informationDialog.ShowDialog();
            }
        }


        /// <summary>
        /// Closes the page only when the module accepts the settings, so after a failed save the
        /// user stays on the page with the edits intact.
        /// </summary>
        public override void Save()
        {
            bool result = ModuleAPI.SetRangeFilter(MeasureSetupInfo.Filter.RangeId, MeasureSetupInfo.Filter.Enabled, MeasureSetupInfo.Filter.FilterType, MeasureSetupInfo.Filter.FirstOrderFilterFactor, MeasureSetupInfo.Filter.FilterTime);
            if (!result)
            {
                LanguageResource languageResource = LanguageHelper.LanguageResource;
                InformationDialog informationDialog = new InformationDialog(languageResource["Tip"],
                    CombineMultiLanguage(new List<string>() { languageResource["Save"], languageResource["Failed"] }));
                informationDialog.ShowDialog();
            }
            else
            {
                RaiseCloseRequest(true);
            }
        }
    }
    
}
