/*
 * Builds the diagnose-and-test menu as a list of tiles, picks which tiles exist from the user's
 * role and from whether the controller reports liquid control, and shows them a page at a time.
 * The constructor stores the role, builds the full list, creates the paging settings, and then
 * copies the list into AllDatas, from which the current page is cut into ShowDatas. Page changes
 * come from the paging callback or from the two flip commands, and each one calls
 * RefreshShowDataList again. Clicking a tile sends its CommandParameter string to Click, which
 * opens the matching modal window, starts the screen check, or exits to the desktop.
 */
using CommunityToolkit.Mvvm.Input;
using Configuration;
using IXVOTRA.Common.Enum;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media.Effects;

namespace IXVOTRA.UI.ViewModels
{
    /// <summary>
    /// View model behind the diagnose/test menu; its state is the role, the full tile list, the
    /// visible page of tiles and the paging settings shared by all paging methods.
    /// </summary>
    public class DiagnoseTestViewModel : MasterStyle.WindowViewModelBase
    {

        /// <summary>
        /// Set once in the constructor before InitDatas runs; it chooses the tile set and is also
        /// passed to the system log and maintenance windows opened from Click.
        /// </summary>
        private IXVOTRA.Common.Enum.NngCalibrationRole _Role;
        /// <summary>
        /// ClickCommand takes the clicked ShowSetting; the two slide commands take no parameter and
        /// step the page backward or forward with wrap-around.
        /// </summary>
        public ICommand ClickCommand { get; private set; }
        public ICommand SlideFlipUpCommand { get; private set; }
        public ICommand SlideFlipDownCommand { get; private set; }

        /// <summary>
        /// Holds PageNumber, PageCount and ItemsCountPerPage, which RefreshData,
        /// RefreshShowDataList and both flip methods read and write.
        /// </summary>
        private Framework.PagingConfig _PagingConfig;

        public Framework.PagingConfig PagingConfig
        {
            get { return _PagingConfig; }
            set { SetProperty(ref _PagingConfig, value); }
        }

        /// <summary>
        /// Every tile for the current role, in display order; pages are cut from this list by
        /// index.
        /// </summary>
        private ObservableCollection<ShowSetting> _AllDatas;
        public ObservableCollection<ShowSetting> AllDatas
        {
            get { return _AllDatas; }
            set { SetProperty(ref _AllDatas, value); }
        }

        /// <summary>
        /// Only the tiles of the current page; RefreshShowDataList replaces it with a new
        /// collection each time rather than editing it in place.
        /// </summary>
        private ObservableCollection<ShowSetting> _ShowDatas;
        public ObservableCollection<ShowSetting> ShowDatas
        {
            get { return _ShowDatas; }
            set { SetProperty(ref _ShowDatas, value); }
        }

        /// <summary>
        /// The order of steps matters: _Role must be set before InitDatas reads it, and
        /// PagingConfig must exist before RefreshData, because RefreshData reads ItemsCountPerPage
        /// and writes PageCount and PageNumber.
        /// </summary>
        public DiagnoseTestViewModel(Common.Enum.NngCalibrationRole role)
        {
            ClickCommand = new RelayCommand<ShowSetting>(Click);
            SlideFlipUpCommand = new RelayCommand(SlideFlipUp);
            SlideFlipDownCommand = new RelayCommand(SlideFlipDown);
            _Role = role;
            var settings = InitDatas();
            // The callback reads this.PagingConfig when it runs, not when it is created, so it
            // works even though the property is only assigned by this same statement.
            PagingConfig = new Framework.PagingConfig(1, 6, (pageIndex) =>
            {
                this.PagingConfig.PageNumber = pageIndex;
                this.RefreshShowDataList();
            });
            // Fills AllDatas, computes PageCount and shows the first page; before this call
            // ShowDatas is still null.
            RefreshData(settings);
        }
        /// <summary>
        /// Builds a new list on each call; every entry uses the same SettingPageCommand, and only
        /// CommandParameter tells Click which action to take.
        /// </summary>
        private List<ShowSetting> InitDatas()
        {
            LanguageResource lrm = LanguageHelper.LanguageResource;
            List<ShowSetting> showSettings = new List<ShowSetting>();
            // The liquid branch and the gas branch are the same except that the first tile is
            // fluid-circuit debugging here and gas-circuit debugging in the other branch.
            if (IXVOTRA.NngClient.API.ControllerAPI.IsLiquidControl)
            {
                // A role not listed in this switch adds nothing, so the list stays empty;
                // RefreshData then gives PageCount 0 and PageNumber 0, and no tiles are shown.
                switch (_Role)
                {
                    case IXVOTRA.Common.Enum.NngCalibrationRole.Manufacturer:
                        showSettings.Add(new ShowSetting() { Name = lrm["FluidCircuitDebugging"], Icon = "fluidCircuitRouteMap_Diagnosis_DrawingImage", SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest, CommandParameter = "FluidCircuitDebugging" });
                        showSettings.Add(new ShowSetting() { Name = lrm["OvervoltageRecord"], Icon = "overvoltageRecord_Diagnosis_DrawingImage", SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest, CommandParameter = "OvervoltageRecord" });
                        // The shown name and CommandParameter differ here, so Click must match on
                        // "RealTimeControlStatus" and not on the resource key.
                        showSettings.Add(new ShowSetting() { Name = lrm["RealTimeParameters"], Icon = "realTimeParameters_Diagnosis_DrawingImage", SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest, CommandParameter = "RealTimeControlStatus" });
                        showSettings.Add(new ShowSetting() { Name = lrm["SystemOperationStatistics"], Icon = "operationStatistics_Diagnosis_DrawingImage", SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest, CommandParameter = "SystemOperationStatistics" });
                        showSettings.Add(new ShowSetting() { Name = lrm["WarningLog"], Icon = "warningLog_Diagnosis_DrawingImage", SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest, CommandParameter = "SystemOperationLog" });
                        // This tile's CommandParameter is "AssemblyManualTest", so clicking it
                        // opens the assembly manual test window.
                        showSettings.Add(new ShowSetting() { Name = lrm["SystemDebugging"], Icon = "debuggingTool_Diagnosis_DrawingImage", SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest, CommandParameter = "AssemblyManualTest" });
                        showSettings.Add(new ShowSetting() { Name = lrm["ElectromagneticValveAgingTest"], Icon = "electromagneticValve_SysSet_DrawingImage", SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest, CommandParameter = "ElectromagneticValveAgingTest" });
                        break;
                    // The User role gets a single tile, which makes exactly one page.
                    case IXVOTRA.Common.Enum.NngCalibrationRole.User:
                        showSettings.Add(new ShowSetting() { Name = lrm["FluidCircuitDebugging"], Icon = "fluidCircuitRouteMap_Diagnosis_DrawingImage", SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest, CommandParameter = "FluidCircuitDebugging" });
                        break;
                    // The Engineer role gets the seven Manufacturer tiles plus seven more, 14 in
                    // all; if ItemsCountPerPage is 6 that makes three pages, the last holding two
                    // tiles.
                    case IXVOTRA.Common.Enum.NngCalibrationRole.Engineer:
                        showSettings.Add(new ShowSetting() { Name = lrm["FluidCircuitDebugging"], Icon = "fluidCircuitRouteMap_Diagnosis_DrawingImage", SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest, CommandParameter = "FluidCircuitDebugging" });
                        showSettings.Add(new ShowSetting() { Name = lrm["OvervoltageRecord"], Icon = "overvoltageRecord_Diagnosis_DrawingImage", SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest, CommandParameter = "OvervoltageRecord" });
                        showSettings.Add(new ShowSetting() { Name = lrm["RealTimeParameters"], Icon = "realTimeParameters_Diagnosis_DrawingImage", SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest, CommandParameter = "RealTimeControlStatus" });
                        showSettings.Add(new ShowSetting() { Name = lrm["SystemOperationStatistics"], Icon = "operationStatistics_Diagnosis_DrawingImage", SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest, CommandParameter = "SystemOperationStatistics" });
                        showSettings.Add(new ShowSetting() { Name = lrm["WarningLog"], Icon = "warningLog_Diagnosis_DrawingImage", SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest, CommandParameter = "SystemOperationLog" });
                        showSettings.Add(new ShowSetting() { Name = lrm["SystemDebugging"], Icon = "debuggingTool_Diagnosis_DrawingImage", SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest, CommandParameter = "AssemblyManualTest" });
                        showSettings.Add(new ShowSetting() { Name = lrm["ElectromagneticValveAgingTest"], Icon = "electromagneticValve_SysSet_DrawingImage", SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest, CommandParameter = "ElectromagneticValveAgingTest" });
                        showSettings.Add(new ShowSetting() { Name = lrm["ReturnToTheSystemDesktop"], Icon = "returnToDesktop_Diagnosis_DrawingImage", SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest, CommandParameter = "ReturnToTheSystemDesktop" });
                        showSettings.Add(new ShowSetting() { Name = lrm["ProgramLog_UI"], Icon = "programLog_UI_Diagnosis_DrawingImage", SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest, CommandParameter = "ProgramLog_UI" });
                        showSettings.Add(new ShowSetting() { Name = lrm["ProgramLog_BLL"], Icon = "programLog_BLL_Diagnosis_DrawingImage", SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest, CommandParameter = "ProgramLog_BLL" });
                        showSettings.Add(new ShowSetting() { Name = lrm["ProgramLog_Remote"], Icon = "programLog_Remote_Diagnosis_DrawingImage", SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest, CommandParameter = "ProgramLog_Remote" });
                        showSettings.Add(new ShowSetting() { Name = lrm["IconPreview"], Icon = "iconPreview_Diagnosis_DrawingImage", SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest, CommandParameter = "IconPreview" });
                        showSettings.Add(new ShowSetting() { Name = lrm["ScreenTest"], Icon = "screenTest_Diagnosis_DrawingImage", SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest, CommandParameter = "ScreenTest" });
                        // The name is a fixed English string, not a language resource, so it does
                        // not change when the language changes; the icon is the same one used by
                        // Screen Test.
                        showSettings.Add(new ShowSetting() { Name = "Touch Test", Icon = "screenTest_Diagnosis_DrawingImage", SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest, CommandParameter = "TouchTest" });
                        break;
                }
            }
            else
            {
                // Controllers without liquid control get the gas-circuit tile sets, which keep the
                // same role split: 7 tiles for Manufacturer, 1 for User, 14 for Engineer.
                switch (_Role)
                {
                    case IXVOTRA.Common.Enum.NngCalibrationRole.Manufacturer:
                        // The gas tile reuses the fluid-circuit icon but sends
                        // "GasCircuitDebugging", which opens the gas circuit window instead.
                        showSettings.Add(new ShowSetting() { Name = lrm["GasCircuitDebugging"], Icon = "fluidCircuitRouteMap_Diagnosis_DrawingImage", SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest, CommandParameter = "GasCircuitDebugging" });
                        showSettings.Add(new ShowSetting() { Name = lrm["OvervoltageRecord"], Icon = "overvoltageRecord_Diagnosis_DrawingImage", SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest, CommandParameter = "OvervoltageRecord" });
                        showSettings.Add(new ShowSetting() { Name = lrm["RealTimeParameters"], Icon = "realTimeParameters_Diagnosis_DrawingImage", SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest, CommandParameter = "RealTimeControlStatus" });
                        showSettings.Add(new ShowSetting() { Name = lrm["SystemOperationStatistics"], Icon = "operationStatistics_Diagnosis_DrawingImage", SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest, CommandParameter = "SystemOperationStatistics" });
                        showSettings.Add(new ShowSetting() { Name = lrm["WarningLog"], Icon = "warningLog_Diagnosis_DrawingImage", SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest, CommandParameter = "SystemOperationLog" });
                        showSettings.Add(new ShowSetting() { Name = lrm["SystemDebugging"], Icon = "debuggingTool_Diagnosis_DrawingImage", SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest, CommandParameter = "AssemblyManualTest" });
                        showSettings.Add(new ShowSetting() { Name = lrm["ElectromagneticValveAgingTest"], Icon = "electromagneticValve_SysSet_DrawingImage", SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest, CommandParameter = "ElectromagneticValveAgingTest" });
                        break;
                    case IXVOTRA.Common.Enum.NngCalibrationRole.User:
                        showSettings.Add(new ShowSetting() { Name = lrm["GasCircuitDebugging"], Icon = "fluidCircuitRouteMap_Diagnosis_DrawingImage", SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest, CommandParameter = "GasCircuitDebugging" });
                        break;
                    case IXVOTRA.Common.Enum.NngCalibrationRole.Engineer:
                        showSettings.Add(new ShowSetting() { Name = lrm["GasCircuitDebugging"], Icon = "fluidCircuitRouteMap_Diagnosis_DrawingImage", SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest, CommandParameter = "GasCircuitDebugging" });
                        showSettings.Add(new ShowSetting() { Name = lrm["OvervoltageRecord"], Icon = "overvoltageRecord_Diagnosis_DrawingImage", SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest, CommandParameter = "OvervoltageRecord" });
                        showSettings.Add(new ShowSetting() { Name = lrm["RealTimeParameters"], Icon = "realTimeParameters_Diagnosis_DrawingImage", SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest, CommandParameter = "RealTimeControlStatus" });
                        showSettings.Add(new ShowSetting() { Name = lrm["SystemOperationStatistics"], Icon = "operationStatistics_Diagnosis_DrawingImage", SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest, CommandParameter = "SystemOperationStatistics" });
                        showSettings.Add(new ShowSetting() { Name = lrm["WarningLog"], Icon = "warningLog_Diagnosis_DrawingImage", SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest, CommandParameter = "SystemOperationLog" });
                        showSettings.Add(new ShowSetting() { Name = lrm["SystemDebugging"], Icon = "debuggingTool_Diagnosis_DrawingImage", SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest, CommandParameter = "AssemblyManualTest" });
                        showSettings.Add(new ShowSetting() { Name = lrm["ElectromagneticValveAgingTest"], Icon = "electromagneticValve_SysSet_DrawingImage", SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest, CommandParameter = "ElectromagneticValveAgingTest" });
                        showSettings.Add(new ShowSetting() { Name = lrm["ReturnToTheSystemDesktop"], Icon = "returnToDesktop_Diagnosis_DrawingImage", SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest, CommandParameter = "ReturnToTheSystemDesktop" });
                        showSettings.Add(new ShowSetting() { Name = lrm["ProgramLog_UI"], Icon = "programLog_UI_Diagnosis_DrawingImage", SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest, CommandParameter = "ProgramLog_UI" });
                        showSettings.Add(new ShowSetting() { Name = lrm["ProgramLog_BLL"], Icon = "programLog_BLL_Diagnosis_DrawingImage", SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest, CommandParameter = "ProgramLog_BLL" });
                        showSettings.Add(new ShowSetting() { Name = lrm["ProgramLog_Remote"], Icon = "programLog_Remote_Diagnosis_DrawingImage", SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest, CommandParameter = "ProgramLog_Remote" });
                        showSettings.Add(new ShowSetting() { Name = lrm["IconPreview"], Icon = "iconPreview_Diagnosis_DrawingImage", SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest, CommandParameter = "IconPreview" });
                        showSettings.Add(new ShowSetting() { Name = lrm["ScreenTest"], Icon = "screenTest_Diagnosis_DrawingImage", SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest, CommandParameter = "ScreenTest" });
                        showSettings.Add(new ShowSetting() { Name = "Touch Test", Icon = "screenTest_Diagnosis_DrawingImage", SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest, CommandParameter = "TouchTest" });
                        break;
                }
            }
            // The caller puts this list into AllDatas through RefreshData.
            return showSettings;
        }


        /// <summary>
        /// Matches on the tile's CommandParameter text; a value with no case falls out of the
        /// switch and does nothing.
        /// </summary>
        private void Click(ShowSetting obj)
        {
            // Most cases open a window with ShowDialog, which blocks until that window closes, so
            // one dialog at a time is open on top of this menu.
            switch (obj.CommandParameter.ToString())
            {
                case "PumpUnitTest":
                    OpenDiagnoseTest("PumpTest");
                    break;
                case "ValveUnitTest":
                    break;
                case "GasCircuitDebugging":
                    // A new window is created on each click, so no state carries over from an
                    // earlier opening.
                    IXVOTRA.UI.Views.GasCircuitInfoWindow gasWindow1 = new();
                    gasWindow1.ShowDialog();
                    break;
                case "FluidCircuitDebugging":
                    IXVOTRA.UI.Views.FluidCircuitInfoWindow fluidWindow = new();
                    fluidWindow.ShowDialog();
                    break;
                case "OvervoltageRecord":
                    break;
                case "RealTimeControlStatus":
                    IXVOTRA.UI.Views.ControlRealTimeStatusWindow window = new();
                    window.ShowDialog();
                    break;
                case "SystemOperationStatistics":
                    break;
                case "SystemOperationLog":
                    // The system log window gets the current role, as does the maintenance window
                    // below.
                    IXVOTRA.UI.Views.SystemLogWindow systemLogWindow = new(_Role);
                    systemLogWindow.ShowDialog();
                    break;
                case "SystemDebugging":
                    IXVOTRA.UI.Views.MaintenanceMoreWindow window1 = new(_Role);
                    window1.ShowDialog();
                    break;
                case "AssemblyManualTest":
                    IXVOTRA.UI.Views.AssemblyManualTestWindow assemblyManualTestWindow = new();
                    assemblyManualTestWindow.ShowDialog();
                    break;
                case "ElectromagneticValveAgingTest":
                    IXVOTRA.UI.Views.ElectromagneticValveAgingTestWindow electromagneticValveAgingTestWindow = new();
                    electromagneticValveAgingTestWindow.ShowDialog();
                    break;
                case "ReturnToTheSystemDesktop":
                    LanguageResource lrm = LanguageHelper.LanguageResource;
                    // Asks for confirmation first; the title and message come from the
                    // ExitToDesktop and ExitToDesktopTip resources.
                    Framework.QuestionDialog dialog = new(lrm["ExitToDesktop"].ToString(), lrm["ExitToDesktopTip"].ToString(), "", "");
                    // Only a true dialog result goes on to the exit steps; any other result leaves
                    // everything running.
                    if (dialog.ShowDialog().Value)
                    {
                        // Explorer is started on the C: drive before any process is ended, so the
                        // desktop is up before the program closes.
                        Process.Start("explorer.exe", "C:\\");//打开系统目录
                        // The processes are ended in this order: Remote, then BLL, then any name
                        // containing MPC, and last MPC.UI; since matching is by substring, the
                        // "MPC" call already takes in every name that contains those letters.
                        KillProcess("MPC.Remote");
                        KillProcess("MPC.BLL");
                        KillProcess("MPC");
                        KillProcess("MPC.UI");
                    }
                    break;
                case "ProgramLog_UI":
                    // Each program-log tile opens the same DebugLogWindow; its view model gets a
                    // title and a log type before ShowDialog, because the log type decides which
                    // log the window shows.
                    IXVOTRA.UI.Views.DebugLogWindow window2 = new();
                    (window2._ViewModel as ViewModels.DebugLogViewModel).Title = LanguageHelper.LanguageResource["ProgramLog_UI"];
                    (window2._ViewModel as ViewModels.DebugLogViewModel).SetProgramLogType("ProgramLog_UI");
                    // Called after the setup above, since ShowDialog does not return until the
                    // window is closed.
                    window2.ShowDialog();
                    break;
                case "ProgramLog_BLL":
                    IXVOTRA.UI.Views.DebugLogWindow window3 = new();
                    (window3._ViewModel as ViewModels.DebugLogViewModel).Title = LanguageHelper.LanguageResource["ProgramLog_BLL"];
                    (window3._ViewModel as ViewModels.DebugLogViewModel).SetProgramLogType("ProgramLog_BLL");

                    window3.ShowDialog();
                    break;
                case "ProgramLog_Remote":
                    IXVOTRA.UI.Views.DebugLogWindow window4 = new();
                    (window4._ViewModel as ViewModels.DebugLogViewModel).Title = LanguageHelper.LanguageResource["ProgramLog_Remote"];
                    (window4._ViewModel as ViewModels.DebugLogViewModel).SetProgramLogType("ProgramLog_Remote");

                    window4.ShowDialog();
                    break;
                case "IconPreview":
                    IXVOTRA.UI.Views.IconPreviewWindow window5 = new();
                    window5.ShowDialog();
                    break;
                case "ScreenTest":
                    // Screen Test opens no window here; it calls the screen check API and returns
                    // at once.
                    IXVOTRA.NngClient.ScreenCheckAPI.StartUpScreenCheck();
                    break;
                case "TouchTest":
                    IXVOTRA.UI.Views.TouchTestWindow window6 = new();
                    window6.ShowDialog();
                    break;
            }

        }

        /// <summary>
        /// Steps back one page and wraps from the first page to the last. With PageCount 3: page 1
        /// goes to 3, and page 3 goes to 2.
        /// </summary>
        private void SlideFlipUp()
        {
            // With a single page, this sets PageNumber back to 1 and refreshes the same tiles.
            if (PagingConfig.PageNumber == 1)
            {
                PagingConfig.PageNumber = PagingConfig.PageCount;
                RefreshShowDataList();
            }
            else if (PagingConfig.PageNumber > 1)
            {
                PagingConfig.PageNumber--;
                RefreshShowDataList();
            }
        }

        /// <summary>
        /// Steps forward one page and wraps from the last page to the first. With PageCount 3: page
        /// 3 goes to 1, and page 1 goes to 2.
        /// </summary>
        private void SlideFlipDown()
        {
            // With an empty list PageCount and PageNumber are both 0, so this sets PageNumber to
            // 1; the refresh still finds no tiles.
            if (PagingConfig.PageNumber == PagingConfig.PageCount)
            {
                PagingConfig.PageNumber = 1;
                RefreshShowDataList();
            }
            else if (PagingConfig.PageNumber < PagingConfig.PageCount)
            {
                PagingConfig.PageNumber++;
                RefreshShowDataList();
            }
        }

        /// <summary>
        /// Cuts the current page out of AllDatas by index and puts it in ShowDatas; this is called
        /// after every change to PageNumber.
        /// </summary>
        private void RefreshShowDataList()
        {
            List<ShowSetting> showSettings = new List<ShowSetting>();
            // The page holds indexes from startIndex up to but not including endIndex. With 6 per
            // page, page 3 gives 12 to 18, so a 14-tile list shows indexes 12 and 13.
            int startIndex = (PagingConfig.PageNumber - 1) * PagingConfig.ItemsCountPerPage;
            int endIndex = PagingConfig.PageNumber * PagingConfig.ItemsCountPerPage;

            // Walks the whole list and keeps only the indexes in range, so an end past the list,
            // or a start below 0 when PageNumber is 0, just selects fewer tiles.
            for (int i = 0; i < AllDatas.Count; i++)
            {
                if (i >= startIndex && i < endIndex)
                {
                    showSettings.Add(AllDatas[i]);
                }
            }
            // A new collection is assigned through the property setter rather than the old one
            // being cleared and refilled.
            ShowDatas = new ObservableCollection<ShowSetting>(showSettings);
        }

        /// <summary>
        /// Replaces the full list, recomputes the page count by rounding up, and clamps the current
        /// page. 14 tiles at 6 per page gives ceil(2.33) = 3.
        /// </summary>
        private void RefreshData(List<ShowSetting> showSettings)
        {
            AllDatas = new ObservableCollection<ShowSetting>(showSettings);
            // 计算总页数
            PagingConfig.PageCount = (int)Math.Ceiling((double)AllDatas.Count / (double)PagingConfig.ItemsCountPerPage);
            // This keeps PageNumber within range when the list gets shorter; with an empty list
            // PageCount is 0, so PageNumber becomes 0.
            if (PagingConfig.PageNumber > PagingConfig.PageCount)
            {
                PagingConfig.PageNumber = PagingConfig.PageCount;
            }
            // Rebuilds the visible page from the new list and the clamped page number.
            RefreshShowDataList();
        }

        /// <summary>
        /// Opens the diagnose start window for the given test name and blocks until it closes;
        /// Click uses it for "PumpUnitTest" with "PumpTest".
        /// </summary>
        private void OpenDiagnoseTest(string param)
        {
            IXVOTRA.UI.Views.DiagnoseStartWindow diagnoseStartWindow = new(param);
            diagnoseStartWindow.ShowDialog();
        }

        /// <summary>
        /// Ends every running process whose name contains the given text, ignoring case, and waits
        /// for each one to exit before going on to the next.
        /// </summary>
        private void KillProcess(string strProcessesByName)
        {
            //根据进程名字，查找进程，并进行关闭
            foreach (Process p in Process.GetProcesses())
            {
                // Both names are upper-cased, so "mpc" and "MPC" match alike; Contains makes this
                // a substring test, not an exact name test.
                if (p.ProcessName.ToUpper().Contains(strProcessesByName.ToUpper()))
                {
                    // Kill and WaitForExit sit inside the loop's try, so a process that cannot be
                    // ended, or has already exited, does not stop the loop over the rest.
                    try
                    {
                        p.Kill();
                        p.WaitForExit();
                    }
                    catch (Exception ex)
                    {
                        // The failure is logged and the loop goes on to the next process; nothing
                        // is rethrown to Click.
                        Xmas12.Log.LogHelper.Error(ex);
                    }
                }
            }
        }
    }
}
