/*
 * Lists the calibration record categories that have stored records for the current role, opens
 * each one in a modal display window, and deletes whole categories. The constructor queries the
 * module API once per record type and adds a ShowSetting entry only where at least one record
 * exists, so the list holds zero to three entries. IsEditMode is shared by the two commands. The
 * first DeleteCommand press turns it on, after which ClickCommand toggles check marks instead of
 * opening windows. A second DeleteCommand press asks for confirmation and deletes the checked
 * categories.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Configuration;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient.API.Module;
using IXVOTRA.NngComm.BusinessModel.Module;
using IXVOTRA.UI.Helper;
using IXVOTRA.UI.MasterStyle;
using IXVOTRA.UI.Views;
using Framework;

namespace IXVOTRA.UI.ViewModels
{
    public class CalibrationRecordViewModel : WindowViewModelBase
    {
        /// <summary>
        /// Set once from the role in the constructor, true for every role except User, and sent
        /// with each record read and delete call.
        /// </summary>
        private bool isMfr = false;
        NngCalibrationRole _Role;
        private ObservableCollection<ShowSetting> _CalibrationRecordModules;

        public ObservableCollection<ShowSetting> CalibrationRecordModules
        {
            get { return _CalibrationRecordModules; }
            set { SetProperty(ref _CalibrationRecordModules, value); }
        }

        private bool _IsEditMode;

        public bool IsEditMode
        {
            get { return _IsEditMode; }
            set { SetProperty(ref _IsEditMode, value); }
        }

        public ICommand ClickCommand { get; private set; }
        public ICommand DeleteCommand { get; private set; }

        public CalibrationRecordViewModel(NngCalibrationRole Role)
        {
            _Role = Role;
            if (_Role == NngCalibrationRole.User)
                isMfr = false;
            else
                isMfr = true;

            IsEditMode = false;
            LanguageResource language = LanguageHelper.LanguageResource;

            //压力模块数据
            NngCalibrationRecordType type = new NngCalibrationRecordType();
            type.IsMfr = isMfr;
            type.Value = CalibrationRecordType.Module;
            var list = ModuleAPI.ReadCalibrationRecords(type);

            CalibrationRecordModules = new ObservableCollection<ShowSetting>();

            // An entry appears only when its category has at least one record, so an empty
            // category is not listed and cannot be opened or deleted.
            if (list.CalRecords.Count > 0)
                CalibrationRecordModules.Add(new ShowSetting() { Name = language["PressureModule"], SettingPageCommand = SettingPageCommand.OpenSystemCalibration_CalibrationRecord_PressureModule });

            //气源模块数据
            type.Value = CalibrationRecordType.PressureSource;
            list = ModuleAPI.ReadCalibrationRecords(type);

            if (list.CalRecords.Count > 0)
                CalibrationRecordModules.Add(new ShowSetting() { Name = language["LiquidSourceModule"], SettingPageCommand = SettingPageCommand.OpenSystemCalibration_CalibrationRecord_LiquidSource });

            //阀门模块数据
            type.Value = CalibrationRecordType.SelfCalibration;
            list = ModuleAPI.ReadCalibrationRecords(type);

            if (list.CalRecords.Count > 0)
                CalibrationRecordModules.Add(new ShowSetting() { Name = language["ValvesSelfCalibration"], SettingPageCommand = SettingPageCommand.OpenSystemCalibration_CalibrationRecord_SelfCalibration });

            ClickCommand = new RelayCommand<ShowSetting>(Click);
            DeleteCommand = new RelayCommand(DeleteRecords);
        }

        /// <summary>
        /// Works as a two-step toggle: the first call only enters edit mode, and a later call asks
        /// for confirmation and deletes the checked entries.
        /// </summary>
        private void DeleteRecords()
        {
            if (!IsEditMode)
            {
                IsEditMode = true;
            }
            else
            {
                var language = LanguageHelper.LanguageResource;
                QuestionDialog dialog = new QuestionDialog(language["Tip"].ToString(), language["SureDeleteSeletedItem"].ToString(), "", "");

                var dialogresult = dialog.ShowDialog();
                bool isNeedquit = false;
                if (true == dialogresult)
                {
                    // The loop runs over a copy because it removes entries from the bound
                    // collection, and changing a collection while enumerating it throws.
                    ObservableCollection<ShowSetting> showSettings = (ObservableCollection<ShowSetting>)CalibrationRecordModules.DeepClone();
                    foreach (var item in showSettings)
                    {
                        if (item.IsChecked == true)
                        {
                            isNeedquit = true;
                            // Maps the entry's page command back to a record type; any command
                            // other than liquid source or self-calibration counts as the pressure
                            // module, and the liquid source entry maps to PressureSource, matching
                            // the constructor.
                            CalibrationRecordType type = CalibrationRecordType.Module;
                            if (item.SettingPageCommand == SettingPageCommand.OpenSystemCalibration_CalibrationRecord_LiquidSource)
                            {
                                type = CalibrationRecordType.PressureSource;
                            }
                            else if (item.SettingPageCommand == SettingPageCommand.OpenSystemCalibration_CalibrationRecord_SelfCalibration)
                            {
                                type = CalibrationRecordType.SelfCalibration;
                            }

                            // Deletes every record of the category through the module API before
                            // its entry leaves the list.
                            ModuleAPI.DeleteCalibrationRecords(isMfr, type);

                            // The live entry is found by Name, so entries are told apart by their
                            // localized display name.
                            CalibrationRecordModules.Remove(CalibrationRecordModules.FirstOrDefault(a => a.Name == item.Name));
                        }
                    }
                }

                // Edit mode ends only when the dialog is declined or nothing was checked; after a
                // deletion it stays on.
                if (!isNeedquit)
                    IsEditMode = false;
            }
        }

        /// <summary>
        /// In edit mode a click only flips the entry's check mark; otherwise it opens the record
        /// window for that entry's category, and a command outside the three handled ones does
        /// nothing.
        /// </summary>
        private void Click(ShowSetting obj)
        {
            if (IsEditMode)
            {
                obj.IsChecked = !obj.IsChecked;
            }
            else
                switch (obj.SettingPageCommand)
                {
                    case SettingPageCommand.OpenSystemCalibration_CalibrationRecord_PressureModule:
                        OpenCalibrationRecord_PressureModule();
                        break;
                    case SettingPageCommand.OpenSystemCalibration_CalibrationRecord_LiquidSource:
                        OpenCalibrationRecord_LiquidSource();
                        break;
                    case SettingPageCommand.OpenSystemCalibration_CalibrationRecord_SelfCalibration:
                        OpenCalibrationRecord_SelfCalibration();
                        break;
                }
        }

        /// <summary>
        /// Each opener shows the window modally, so control returns here only after it closes; the
        /// role is passed on unchanged.
        /// </summary>
        private void OpenCalibrationRecord_SelfCalibration()
        {
            CalibrationRecordDisplayWindow calibrationRecordDisplayWindow = new CalibrationRecordDisplayWindow(CalibrationRecordType.SelfCalibration, _Role);
            calibrationRecordDisplayWindow.ShowDialog();
        }

        private void OpenCalibrationRecord_LiquidSource()
        {
            CalibrationRecordDisplayWindow calibrationRecordDisplayWindow = new CalibrationRecordDisplayWindow(CalibrationRecordType.PressureSource, _Role);
            calibrationRecordDisplayWindow.ShowDialog();
        }

        private void OpenCalibrationRecord_PressureModule()
        {
            CalibrationRecordDisplayWindow calibrationRecordDisplayWindow = new CalibrationRecordDisplayWindow(CalibrationRecordType.Module, _Role);
            calibrationRecordDisplayWindow.ShowDialog();
        }
    }
}
