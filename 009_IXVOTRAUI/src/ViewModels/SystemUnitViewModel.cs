/*
 * Offers the system-unit tiles and opens a dialog for each one. Click maps each command to a
 * window: the pressure-unit set window, the custom unit window, or a shared unit picker used for
 * both rate and temperature units. Rate and temperature follow the same path. They read the
 * current units from ModuleAPI, fill the SelectUnitWindow's view model, show it modally, and write
 * back the selection only if it changed, reporting a failed save in a dialog. The tile list is
 * rebuilt on theme refresh and on ControlCenter, so localized names are read again each time.
 */
using CommunityToolkit.Mvvm.Input;
using Configuration;
using Framework;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient.API.Module;
using IXVOTRA.UI.MasterStyle;
using IXVOTRA.UI.Views;
using System.Collections.Generic;
using System.Windows.Input;

namespace IXVOTRA.UI.ViewModels
{
    public class SystemUnitViewModel : WindowViewModelBase
    {
        /// <summary>
        /// The list is replaced as a whole on each rebuild, never edited in place.
        /// </summary>
        private List<ShowSetting>? _SystemShowSettings;
        public List<ShowSetting>? SystemShowSettings
        {
            get => _SystemShowSettings;
            set => SetProperty(ref _SystemShowSettings, value);
        }
        public ICommand ClickCommand { get; private set; }


        public SystemUnitViewModel()
        {
            ClickCommand = new RelayCommand<ShowSetting>(Click);
            // A theme refresh rebuilds the tile list, so names are read again from the current
            // language resource.
            RefreshThemeAction = () => RefreshTheme();
            RefreshShowContent();
        }

        private void Click(ShowSetting obj)
        {
            // A command that has no case here does nothing.
            switch (obj.SettingPageCommand)
            {
                case SettingPageCommand.CustomPressureUnit:
                    OpenCustomPressureUnit();
                    break;
                case SettingPageCommand.UnitCollectionConfig:
                    OpenSetOfPressureUnits();
                    break;
                case SettingPageCommand.VelocityUnit:
                    OpenVelocityUnit();
                    break;
                case SettingPageCommand.TemperatureUnit:
                    OpenTemperatureUnit();
                    break;
            }
        }

        private void OpenCustomPressureUnit()
        {
            CustomUnitWindow customUnitWindow = new CustomUnitWindow();
            // The title is set before ShowDialog, so the dialog opens with the localized name.
            customUnitWindow.Title = LanguageHelper.LanguageResource["CustomPressureUnit"];
            customUnitWindow.ShowDialog();
        }

        private void OpenSetOfPressureUnits()
        {
            UnitCollectionConfigWindow unitCollectionConfigWindow = new UnitCollectionConfigWindow();
            unitCollectionConfigWindow.ShowDialog();
        }

        private void OpenVelocityUnit()
        {
            var rateUnits = ModuleAPI.GetRateUnits();
            // A null reply from GetRateUnits ends the method without showing a dialog.
            if (rateUnits == null)
                return;
            SelectUnitWindow? selectUnitWindow = new SelectUnitWindow(string.Empty, int.MinValue, true);
            // The view model is taken from the window's _ViewModel, so it can be filled before the
            // dialog is shown.
            SelectUnitViewModel selectUnitViewModel = selectUnitWindow._ViewModel as SelectUnitViewModel;
            List<UnitDataInfo> unitDataInfos = new List<UnitDataInfo>();
            for (int i = 0; i < rateUnits.Units.Count; i++)
            {
                // Only the unit whose Id equals SelectedUnitId starts checked. For example, with
                // SelectedUnitId 3, only the unit with Id 3 is marked.
                unitDataInfos.Add(new UnitDataInfo()
                {
                    Id = rateUnits.Units[i].Id,
                    Unit = rateUnits.Units[i].Name,
                    IsChecked = rateUnits.SelectedUnitId == rateUnits.Units[i].Id,
                    IsEnabled = rateUnits.Units[i].Enable,
                    IsCustom = rateUnits.Units[i].IsCustomized,
                    Color = selectUnitViewModel.GetUnitColor(rateUnits.Units[i].IsCustomized)
                });
            }
            // Hides the custom-unit and paging buttons for this list.
            selectUnitViewModel.IsShowCustomUnitButton = false;
            selectUnitViewModel.IsShowPagingButton = false;
            selectUnitViewModel.ShowDatas = new System.Collections.ObjectModel.ObservableCollection<UnitDataInfo>(unitDataInfos);
            selectUnitWindow.Title = LanguageHelper.LanguageResource["VelocityUnit"];
            // Only a true dialog result applies the selection. Any other result leaves the units
            // untouched.
            if (selectUnitWindow.ShowDialog() == true)
            {
                int selectUnitID = selectUnitViewModel.SelectUnitID;
                // If the chosen id equals the current one, nothing is sent, so confirming without
                // a change makes no API call.
                if (selectUnitID != rateUnits.SelectedUnitId)
                {
                    // The id is sent as a string. If the call returns false, a tip dialog shows
                    // the "Save" and "Failed" texts combined by CombineMultiLanguage.
                    if (!ModuleAPI.SetRateUnits(selectUnitID.ToString()))
                    {
                        InformationDialog? informationDialog = new InformationDialog(LanguageHelper.LanguageResource["Tip"], CombineMultiLanguage(new List<string>() { LanguageHelper.LanguageResource["Save"], LanguageHelper.LanguageResource["Failed"] }), true);
                        informationDialog.ShowDialog();
                    }
                }
            }
        }

        private void OpenTemperatureUnit()
        {
            // Same flow as OpenVelocityUnit, but it uses GetTUnits and SetTUnits and the
            // temperature title.
            var tunits = ModuleAPI.GetTUnits();
            if (tunits == null)
                return;
            SelectUnitWindow? selectUnitWindow = new SelectUnitWindow(string.Empty, int.MinValue, true);
            SelectUnitViewModel selectUnitViewModel = selectUnitWindow._ViewModel as SelectUnitViewModel;
            List<UnitDataInfo> unitDataInfos = new List<UnitDataInfo>();
            for (int i = 0; i < tunits.Units.Count; i++)
            {
                unitDataInfos.Add(new UnitDataInfo()
                {
                    Id = tunits.Units[i].Id,
                    Unit = tunits.Units[i].Name,
                    IsChecked = tunits.SelectedUnitId == tunits.Units[i].Id,
                    IsEnabled = tunits.Units[i].Enable,
                    IsCustom = tunits.Units[i].IsCustomized,
                    Color = selectUnitViewModel.GetUnitColor(tunits.Units[i].IsCustomized)
                });
            }
            selectUnitViewModel.IsShowCustomUnitButton = false;
            selectUnitViewModel.IsShowPagingButton = false;
            selectUnitViewModel.ShowDatas = new System.Collections.ObjectModel.ObservableCollection<UnitDataInfo>(unitDataInfos);
            selectUnitWindow.Title = LanguageHelper.LanguageResource["TemperatureUnit"];
            if (selectUnitWindow.ShowDialog() == true)
            {
                int selectUnitID = selectUnitViewModel.SelectUnitID;
                if (selectUnitID != tunits.SelectedUnitId)
                {
                    if (!ModuleAPI.SetTUnits(selectUnitID.ToString()))
                    {
                        InformationDialog? informationDialog = new InformationDialog(LanguageHelper.LanguageResource["Tip"], CombineMultiLanguage(new List<string>() { LanguageHelper.LanguageResource["Save"], LanguageHelper.LanguageResource["Failed"] }), true);
                        informationDialog.ShowDialog();
                    }
                }
            }
        }

        /// <summary>
        /// Builds three tiles. Each rebuild creates new ShowSetting objects with names from the
        /// current language resource.
        /// </summary>
        private void RefreshShowContent()
        {
            LanguageResource languageResource = LanguageHelper.LanguageResource;
            SystemShowSettings = new List<ShowSetting>()
            {
                new ShowSetting(){
                    Name =languageResource["UnitCollectionConfig"],
                    Icon="setOfPressureUnits_SysSet_DrawingImage",
                    SettingPageCommand = SettingPageCommand.UnitCollectionConfig
                },
                new ShowSetting(){
                    Name =languageResource["VelocityUnit"],
                    Icon="rateUnitSet_SysSet_DrawingImage",
                    SettingPageCommand = SettingPageCommand.VelocityUnit
                },
                new ShowSetting(){
                    Name =languageResource["TemperatureUnit"],
                    Icon="temperatureUnitSet_SysSet_DrawingImage",
                    SettingPageCommand = SettingPageCommand.TemperatureUnit
                }
            };
        }

        private void RefreshTheme()
        {
            RefreshShowContent();
        }

        /// <summary>
        /// Calls the base implementation first, then rebuilds the tile list.
        /// </summary>
        public override void ControlCenter()
        {
            base.ControlCenter();
            RefreshShowContent();
        }
    }
}
