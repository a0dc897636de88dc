/*
 * Builds the list of maintenance entries shown to the user and opens the matching modal window
 * when one is clicked. The constructor wires ClickCommand to Click and fills SystemShowSettings
 * once through RefreshShowContent, which picks the entries from ControllerAPI state. Click
 * dispatches on each entry's SettingPageCommand and, for OpenMaintenance, also on its
 * CommandParameter string. The diagnose-test and more entries first ask for a password on a
 * digital keyboard, map it to a calibration role and pass that role to the window they open.
 */
using CommunityToolkit.Mvvm.Input;
using Configuration;
using Framework;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient.API;
using IXVOTRA.UI.MasterStyle;
using IXVOTRA.UI.Models;
using IXVOTRA.UI.Views;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;

namespace IXVOTRA.UI.ViewModels
{
    public class MaintenanceViewModel : WindowViewModelBase
    {
        public ICommand ClickCommand { get; private set; }
        /// <summary>
        /// 系统显示设置集合
        /// </summary>
        public ObservableCollection<ShowSetting> SystemShowSettings
        {
            get { return _SystemShowSettings; }
            set { SetProperty(ref _SystemShowSettings, value); }
        }
        /// <summary>
        /// Starts as an empty collection so RefreshShowContent can add to it during construction;
        /// assigning a new collection through the setter raises a change notification.
        /// </summary>
        private ObservableCollection<ShowSetting> _SystemShowSettings = new ObservableCollection<ShowSetting>();

        public MaintenanceViewModel()
        {
            // RelayCommand<ShowSetting> passes its command parameter to Click as a ShowSetting.
            ClickCommand = new RelayCommand<ShowSetting>(Click);
            // Runs only here, so the entries reflect controller state at construction and are not
            // rebuilt later by this class.
            RefreshShowContent();
        }
        /// <summary>
        /// 刷新显示内容
        /// </summary>
        private void RefreshShowContent()
        {
            LanguageResource language = LanguageHelper.LanguageResource;
            // Clears any earlier entries so that a repeated refresh does not duplicate them.
            if (SystemShowSettings.Count > 0)
                SystemShowSettings.Clear();
            // With liquid control the list holds six entries, or seven when accumulator inflation
            // is enabled; otherwise it holds only pressure relief and diagnose test.
            if (ControllerAPI.IsLiquidControl)
            {
                // OpenMaintenance is shared by three entries, so each one carries a
                // CommandParameter string that Click uses to pick the window; these strings must
                // match the ones compared there.
                SystemShowSettings.Add(new ShowSetting() { Name = language["MaintenanceFluidChange"], Icon = "maintenanceFluidChange_SysSet_DrawingImage", SettingPageCommand = SettingPageCommand.OpenMaintenance, CommandParameter = "MaintenanceFluidChange" });
                SystemShowSettings.Add(new ShowSetting() { Name = language["PistonMaintenance"], Icon = "pistonMaintenance_SysSet_DrawingImage", SettingPageCommand = SettingPageCommand.PistonMaintenance });
                SystemShowSettings.Add(new ShowSetting() { Name = language["SystemPressureRelief"], Icon = "maintenancePressureRelief_SysSet_DrawingImage", SettingPageCommand = SettingPageCommand.MaintenancePressureRelief });
                // Reads live controller data at this moment, and the accumulator entry is added
                // only if AccumulatoInflationEnable is true at that point.
                if (ControllerAPI.GetLiveData().AccumulatoInflationEnable)
                {
                    SystemShowSettings.Add(new ShowSetting() { Name = language["AccumulatorMaintenance"], Icon = "accumulatorInflation_SysSet_DrawingImage", SettingPageCommand = SettingPageCommand.OpenAccumulatorInflation });
                }
                SystemShowSettings.Add(new ShowSetting() { Name = language["AuxiliaryAspiration"], Icon = "auxiliaryAspiration_SysSet_DrawingImage", SettingPageCommand = SettingPageCommand.OpenMaintenance, CommandParameter = "AuxiliaryAspiration" });
                SystemShowSettings.Add(new ShowSetting() { Name = language["LiquidCircuitExhaust"], Icon = "liquidCircuitExhaust_SysSet_DrawingImage", SettingPageCommand = SettingPageCommand.OpenMaintenance, CommandParameter = "LiquidCircuitExhaust" });
                SystemShowSettings.Add(new ShowSetting() { Name = language["DiagnoseTest"], Icon = "diagnoseTest_SysSet_DrawingImage", SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest });
            }
            else
            {
                SystemShowSettings.Add(new ShowSetting() { Name = language["SystemPressureRelief"], Icon = "maintenancePressureRelief_SysSet_DrawingImage", SettingPageCommand = SettingPageCommand.MaintenancePressureRelief });
                SystemShowSettings.Add(new ShowSetting() { Name = language["DiagnoseTest"], Icon = "diagnoseTest_SysSet_DrawingImage", SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest});
            }
        }
        private void Click(ShowSetting obj)
        {
            // A command with no matching case, or an OpenMaintenance entry whose parameter matches
            // none of the three strings, does nothing.
            switch (obj.SettingPageCommand)
            {
                case SettingPageCommand.OpenMaintenance:
                    // object.Equals compares the parameter with the literal by string value, so an
                    // entry whose CommandParameter is null falls through every branch.
                    if (Equals(obj.CommandParameter, "MaintenanceFluidChange"))
                    {
                        MaintenanceFluidChange();
                    }
                    else if (Equals(obj.CommandParameter, "AuxiliaryAspiration"))
                        AuxiliaryAspiration();
                    else if (Equals(obj.CommandParameter, "LiquidCircuitExhaust"))
                        LiquidCircuitExhaust();
                    break;
                case SettingPageCommand.MaintenancePressureRelief:
                    MaintenancePressureRelief();
                    break;
                case SettingPageCommand.OpenAccumulatorInflation:
                    OpenAccumulatorInflation();
                    break;
                case SettingPageCommand.PistonMaintenance:
                    PistonMaintenance();
                    break;
                case SettingPageCommand.OpenMaintenance_DiagnoseTest:
                    DiagnoseTest();
                    break;
                case SettingPageCommand.OpenMaintenance_More:
                    OpenMore();
                    break;
            }
        }

        private void MaintenanceFluidChange()
        {
            MaintenanceFluidChangeWindow window = new MaintenanceFluidChangeWindow();
            // ShowDialog blocks until the window closes, so each window opened here runs modally
            // and Click returns only afterwards.
            window.ShowDialog();
        }
        private void MaintenancePressureRelief()
        {
            MaintenancePressureReliefWindow window = new MaintenancePressureReliefWindow();
            window.ShowDialog();
        }
        private void OpenAccumulatorInflation()
        {
            // The front-door check decides which window opens: the inflation hint window when it
            // returns true, the door-disabled window when it returns false.
            if (SystemAPI.GetIsCheckFrontDoor())
            {
                AccumulatorInflationHintWindow accumulatorInflationHintWindow = new AccumulatorInflationHintWindow();
                accumulatorInflationHintWindow.ShowDialog();
            }
            else
            {
                AccumulatorInflationDoorDisableWindow accumulatorInflationDoorDisableWindow = new AccumulatorInflationDoorDisableWindow();
                accumulatorInflationDoorDisableWindow.ShowDialog();
            }
        }
        private void PistonMaintenance()
        {
            PistonMaintenanceWindow window = new PistonMaintenanceWindow();
            window.ShowDialog();
        }
        private void DiagnoseTest()
        {
            string password = string.Empty;
            // The entered text comes back through the ref argument. The window opens only when the
            // keyboard dialog returns true; a false or null result ends the method here.
            var res = OpenPasswordKeyboard(ref password);
            if (res.HasValue && res.Value)
            {
                // The role lookup runs on the entered text, and GetUserRole falls back to User for
                // any text it does not recognise.
                NngCalibrationRole role = GetUserRole(password);
                DiagnoseTestWindow window = new DiagnoseTestWindow(role);
                var dialogResult = window.ShowDialog();
                if (dialogResult.HasValue && dialogResult.Value)
                {

                }
            }
        }

        private void OpenMore()
        {
            string password = string.Empty;
            // Follows the same password and role flow as DiagnoseTest, but the role goes to
            // MaintenanceMoreWindow.
            var res = OpenPasswordKeyboard(ref password);
            if (res.HasValue && res.Value)
            {
                NngCalibrationRole role = GetUserRole(password);
                MaintenanceMoreWindow window = new MaintenanceMoreWindow(role);
                var dialogResult = window.ShowDialog();
                if (dialogResult.HasValue && dialogResult.Value)
                {

                }
            }
        }
        private void AuxiliaryAspiration()
        {
            AuxiliaryAspirationWindow window = new AuxiliaryAspirationWindow();
            window.ShowDialog();
        }
        private void LiquidCircuitExhaust()
        {
            LiquidCircuitExhaustWindow window = new LiquidCircuitExhaustWindow();
            window.ShowDialog();
        }
        /// <summary>
        /// Shows a modal DigitalKeyboard given the localised password hint, SystemConfig's password
        /// list and the localised error hint, then returns the dialog result.
        /// </summary>
        private bool? OpenPasswordKeyboard(ref string strReturnValue)
        {
            LanguageResource language = LanguageHelper.LanguageResource;
            string theHint = language["Password"];
            var theList = SystemConfig.Instance.Passwords;
            string thePasswordErrorHint = language["PasswordIsError"];
            DigitalKeyboard digitalKeyboard = new DigitalKeyboard(theHint, string.Empty, 0, false, true, false, false, theList, true, thePasswordErrorHint);
            var res = digitalKeyboard.ShowDialog();
            // The keyboard's ReturnValue is copied out whatever the dialog result was, so callers
            // check the returned bool before using it.
            strReturnValue = digitalKeyboard.ReturnValue;
            return res;
        }
        private NngCalibrationRole GetUserRole(string password)
        {
            // Starts at User, so a password matching none of the three configured values yields
            // User.
            NngCalibrationRole role = NngCalibrationRole.User;
            // Checks run in the order User, Manufacturer, Engineer and stop at the first match;
            // for example, if UserPassword and EngineerPassword were equal, that password would
            // give User.
            if (password == SystemConfig.Instance.UserPassword)
                role = NngCalibrationRole.User;
            else if (password == SystemConfig.Instance.ManufacturerPassword)
                role = NngCalibrationRole.Manufacturer;
            else if (password == SystemConfig.Instance.EngineerPassword)
                role = NngCalibrationRole.Engineer;
            return role;
        }
    }

}
