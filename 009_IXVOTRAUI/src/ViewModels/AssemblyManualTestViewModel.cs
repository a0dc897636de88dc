/*
 * Lists diagnostic tests and opens a modal start window for the one the user clicks. The
 * constructor creates the click command first, then fills SystemShowSettings. Entries are added
 * only when ControllerAPI.IsLiquidControl is true; otherwise the list stays empty. Each entry's
 * display name is read from the language resources. The entry's CommandParameter uses the same
 * string as its resource key, and Click passes that string to DiagnoseStartWindow.
 */
using CommunityToolkit.Mvvm.Input;
using Configuration;
using Framework;
using IXVOTRA.NngClient.API;
using IXVOTRA.UI.MasterStyle;
using IXVOTRA.UI.Views;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace IXVOTRA.UI.ViewModels
{
    public class AssemblyManualTestViewModel : WindowViewModelBase
    {
        #region 命令
        /// <summary>
        /// Built as RelayCommand&lt;ShowSetting&gt;, so the bound parameter must be one of the
        /// ShowSetting entries.
        /// </summary>
        public ICommand ClickCommand
        {
            get;
            private set;
        }
        #endregion

        #region 属性
        /// <summary>
        /// 系统展示集合
        /// </summary>
        public ObservableCollection<ShowSetting> SystemShowSettings
        {
            get => _SystemShowSettings;
            set => SetProperty(ref _SystemShowSettings, value);
        }
        private ObservableCollection<ShowSetting> _SystemShowSettings = new ObservableCollection<ShowSetting>();
        #endregion

        public AssemblyManualTestViewModel()
        {
            ClickCommand = new RelayCommand<ShowSetting>(Click);
            // RefreshShowContent is called only here, so the list reflects the language resources
            // and IsLiquidControl as they are at construction.
            RefreshShowContent();
        }

        #region 方法
        /// <summary>
        /// 刷新展示内容
        /// </summary>
        private void RefreshShowContent()
        {
            var strResource = LanguageHelper.LanguageResource;
            // Clearing first means a repeated call replaces the entries instead of appending
            // duplicates.
            if (SystemShowSettings.Count > 0) SystemShowSettings.Clear();

            // When this is false, the list stays empty and there is nothing to click.
            if (ControllerAPI.IsLiquidControl)
            {
                // All thirteen entries use OpenMaintenance_DiagnoseTest, and each one differs only
                // in its resource key, which is repeated as CommandParameter.
                SystemShowSettings.Add(new ShowSetting() { Name = strResource["SensorZeroDetection"], SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest, CommandParameter = "SensorZeroDetection" });
                SystemShowSettings.Add(new ShowSetting() { Name = strResource["SpeedRegulationTestOfLiquidPumpMotor"], SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest, CommandParameter = "SpeedRegulationTestOfLiquidPumpMotor" });
                SystemShowSettings.Add(new ShowSetting() { Name = strResource["BoosterCylinderMotorSpeedTest"], SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest, CommandParameter = "BoosterCylinderMotorSpeedTest" });
                SystemShowSettings.Add(new ShowSetting() { Name = strResource["AccumulatorChargingPressureTest"], SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest, CommandParameter = "AccumulatorChargingPressureTest" });
                SystemShowSettings.Add(new ShowSetting() { Name = strResource["LiquidPumpEfficiencyTest"], SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest, CommandParameter = "LiquidPumpEfficiencyTest" });
                SystemShowSettings.Add(new ShowSetting() { Name = strResource["InitialInspectionOfComponents"], SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest, CommandParameter = "InitialInspectionOfComponents" });
                SystemShowSettings.Add(new ShowSetting() { Name = strResource["CapacitanceDeletionRulerMeasurement"], SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest, CommandParameter = "CapacitanceDeletionRulerMeasurement" });
                SystemShowSettings.Add(new ShowSetting() { Name = strResource["PumpTest"], SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest, CommandParameter = "PumpTest" });
                SystemShowSettings.Add(new ShowSetting() { Name = strResource["LowPressureModulePressureLeakAndDrainTest"], SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest, CommandParameter = "LowPressureModulePressureLeakAndDrainTest" });
                SystemShowSettings.Add(new ShowSetting() { Name = strResource["HighPressureModulePressureLeakAndDrainTest"], SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest, CommandParameter = "HighPressureModulePressureLeakAndDrainTest" });
                SystemShowSettings.Add(new ShowSetting() { Name = strResource["HydraulicPlateSelfDiagnosis"], SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest, CommandParameter = "HydraulicPlateSelfDiagnosis" });
                SystemShowSettings.Add(new ShowSetting() { Name = strResource["RunningInOfBoosterCylinderPiston"], SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest, CommandParameter = "RunningInOfBoosterCylinderPiston" });
                SystemShowSettings.Add(new ShowSetting() { Name = strResource["PressureControl"], SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest, CommandParameter = "PressureControl" });
            }
        }

        private void Click(ShowSetting obj)
        {
            // Casts CommandParameter to string; every entry added in RefreshShowContent stores a
            // string there.
            OpenDiagnoseTest((string)obj.CommandParameter);
        }

        /// <summary>
        /// 打开诊断试验
        /// </summary>
        private void OpenDiagnoseTest(string param)
        {
            var win = new DiagnoseStartWindow(param);
            // ShowDialog blocks this command until the diagnose window closes.
            win.ShowDialog();
        }
        #endregion
    }

}
