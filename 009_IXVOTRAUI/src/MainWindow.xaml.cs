/*
 * Main tool window of the UI. Construction creates the view model and may keep a self-test window,
 * which stays open until this window has loaded. On load the window forces itself to the
 * foreground, closes that self-test window and then runs the calibration reminder check. Clicking
 * the range switch builds a module-by-module range menu from the controller's current range info
 * and shows it modally. The calibration check gathers modules whose calibration is due and shows a
 * warning dialog. That dialog's remind button opens the calibration reminder window only after the
 * password keyboard accepts a password.
 */
using Framework;
using MaterialDesignThemesBase;
using Configuration;
using Newtonsoft.Json.Linq;
using Xmas12.Log;
using Xmas12.OS.Native;
using IXVOTRA.UI.Views;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngComm;
using IXVOTRA.NngComm.BusinessModel;
using IXVOTRA.NngClient.API.Module;
using IXVOTRA.NngClient.API;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;

namespace IXVOTRA.UI;

/// <summary>
/// Interaction logic for MainWindow.xaml
/// </summary>
public partial class MainWindow : ToolWindow
{
	

    
    /// <summary>
    /// The optional self-test window is not closed here; it is held until Loaded, so it stays on
    /// screen while this window initializes.
    /// </summary>
    public MainWindow(SelfTestWindow? selfTestWindow = null)
    {
        InitializeComponent();
        _ViewModel = new MainViewModel(this);
        if (selfTestWindow != null)
            _SelfTestWindow = selfTestWindow;
        // The rest of the start-up work runs in MainWindow_Loaded, because it needs a native
        // window handle and shows modal dialogs.
        this.Loaded += MainWindow_Loaded;
    }
    
    private SelfTestWindow? _SelfTestWindow = null;

    private void MainWindow_Loaded(object sender, RoutedEventArgs e)
    {
        WindowInteropHelper mainWinPid = new WindowInteropHelper(this);
        // The handle is only available once the window has been created, which is why this step
        // runs in Loaded and not in the constructor.
        NativeMethods.ForceForegroundWindow(mainWinPid.Handle);

        if(_SelfTestWindow != null)
        {
            _SelfTestWindow.Close();
            // The field is cleared so a later Loaded event cannot try to close the window a second
            // time.
            _SelfTestWindow = null;
        }

        ///确认是否提示校准
        checkCalibrationRemind();

    }

    /// <summary>
    /// Plays the key tone if enabled, then builds one ModuleMenuItem per module with one
    /// RangeMenuItem per range and shows them in a modal popup. The board type is read once, before
    /// the loop, and is used only to choose the PMH icon.
    /// </summary>
    void bdSwitchRange_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        if (UserConfig.Instance.IsEnableButtonTone)
            SoundHelper.PlayKeyTone();

        var boardType = NngClient.API.ControllerAPI.GetLiveData().BoardType;

        SelectRangeMenuWindow selectRangeMenuWindow = new SelectRangeMenuWindow();
        // The popup is offset by the identify bar's height and its items take the range button's
        // width, so the menu lines up under the button.
        selectRangeMenuWindow.TopMargin = gdIdentifyBar.ActualHeight;
        selectRangeMenuWindow.RangeItemWidth = bdSwitchRange.ActualWidth;
        selectRangeMenuWindow.MenuItemList.Clear();

        var rangeInfo = NngClient.API.ControllerAPI.GetRangeInfo();

        // With no modules the method returns early and no menu is shown.
        if (rangeInfo.Modules.Count == 0)
            return;

        for (int i = 0; i < rangeInfo.Modules.Count; i++)
        {
            ModuleMenuItem moduleMenu = new ModuleMenuItem();
            for (int j = 0; j < rangeInfo.Modules[i].Ranges.Count; j++)
            {
                RangeMenuItem rangeMenuItem = new RangeMenuItem();
                rangeMenuItem.Unit = rangeInfo.Modules[i].Ranges[j].UnitText;
                rangeMenuItem.Range = rangeInfo.Modules[i].Ranges[j].RangeTextWithoutUnit;
                rangeMenuItem.RangeTag = rangeInfo.Modules[i].Ranges[j].RangeIndexName;
                rangeMenuItem.IsChecked = rangeInfo.Modules[i].Ranges[j].IsSelected;
                // The control range index is passed as a string so the menu item can hand it back
                // when chosen.
                rangeMenuItem.CommandParameter = rangeInfo.Modules[i].Ranges[j].ControlRangeIndex.ToString();
                // Every item starts as "Manual"; the block after the inner loop retags a module's
                // items "Auto" when auto selection applies.
                rangeMenuItem.Tag = "Manual";
                // Unknown leaves both icons unset. PMH takes the pmh icon on a liquid board and
                // the int icon on a gas board; any other board type also leaves its icons unset.
                switch (rangeInfo.Modules[i].BoardPMType)
                {
                    case BoardPMType.Unknown:
                        break;
                    case BoardPMType.Controlling:
                        rangeMenuItem.IconSource = "intModule_Range_DrawingImage";
                        rangeMenuItem.SelectedIconSource = "intModule_White_Range_DrawingImage";
                        break;
                    case BoardPMType.PMH:
                        if (boardType == ControllerBoardType.Liquid)
                        {
                            rangeMenuItem.IconSource = "pmhModule_Range_DrawingImage";
                            rangeMenuItem.SelectedIconSource = "pmhModule_White_Range_DrawingImage";
                        }
                        else if(boardType == ControllerBoardType.Gas)
                        {
                            rangeMenuItem.IconSource = "intModule_Range_DrawingImage";
                            rangeMenuItem.SelectedIconSource = "intModule_White_Range_DrawingImage";
                        }
                        break;
                    case BoardPMType.PML:
                        rangeMenuItem.IconSource = "pmlModule_Range_DrawingImage";
                        rangeMenuItem.SelectedIconSource = "pmlModule_White_Range_DrawingImage";
                        break;
                    case BoardPMType.ExtB:
                    case BoardPMType.ExtA:
                        rangeMenuItem.IconSource = "extModule_Range_DrawingImage";
                        rangeMenuItem.SelectedIconSource = "extModule_White_Range_DrawingImage";
                        break;
                    case BoardPMType.BPM:
                    case BoardPMType.ATM:
                        rangeMenuItem.IconSource = "atmModule_Range_DrawingImage";
                        rangeMenuItem.SelectedIconSource = "atmModule_White_Range_DrawingImage";
                        break;
                }
                moduleMenu.RangeList.Add(rangeMenuItem);
            }

            // Under liquid control, Auto mode retags only modules that contain the selected range.
            // For example, with two modules where only the second holds the checked range, only
            // the second module's items become "Auto". Otherwise Auto mode retags every module.
            if (NngClient.API.ControllerAPI.IsLiquidControl)
            {
                if (rangeInfo.Mode == RangeSelectionMode.Auto && moduleMenu.RangeList.Where(x => x.IsChecked == true).Count() > 0)
                {
                    foreach (var rangeMenu in moduleMenu.RangeList)
                    {
                        rangeMenu.Tag = "Auto";
                    }
                }
            }
            else
            {
                if (rangeInfo.Mode == RangeSelectionMode.Auto)
                {
                    foreach (var rangeMenu in moduleMenu.RangeList)
                    {
                        rangeMenu.Tag = "Auto";
                    }
                }
            }

            selectRangeMenuWindow.MenuItemList.Add(moduleMenu);
        }

        // ShowDialog blocks until the popup closes.
        selectRangeMenuWindow.ShowDialog();
    }

    /// <summary>
    /// 检查校准提醒
    /// 1. 判断当前使用的内置/智能/大气模块是否需要校准
    /// 提醒周期：
    ///     1. 指定时间提醒，系统启动时，判断当前系统时间是否达到指定时间，则弹出提醒框
    ///     2. 每隔多少天提醒中，系统启动时，判断当前系统时间是否达到设置的天数，则弹出提醒框
    /// </summary>
    private void checkCalibrationRemind()
    {
        // With no reminder configuration, no check is made and no dialog appears.
        var remindConfig = ModuleAPI.GetModuleCalibrationRemindConfig();

        if (remindConfig == null)
            return;

        // Returns false when the reminder is disabled or the date cannot be parsed. Period
        // compares whole elapsed days: a module calibrated 30 days ago with RemindDays 30 is due,
        // but 29 days 23 hours gives Days = 29 and is not. FixedDateTime ignores the calibration
        // date and only checks whether now has reached RemindDate.
        static bool checkCaliDateSxpire(string dateStr, NngRemindTime config)
        {
            if (!config.Enable)
            {
                return false;
            }

            if (!DateTime.TryParse(dateStr,out var date))
            {
                return false;
            }


            if (config.Type == RemindType.Period)
            {
                return (DateTime.Now - date).Days >= config.RemindDays;
            }
            else if(config.Type == RemindType.FixedDateTime)
            {
                return DateTime.Now >= config.RemindDate;
            }
            return false;
        }



        // The icon shown in the warning dialog: PMH and PML both map to the int icon here, unlike
        // in the range menu. Other types get an empty string.
        static string getPMIcon(BoardPMType t)
        {
            switch (t)
            {
                case BoardPMType.PMH:
                case BoardPMType.PML:
                    return "intModule_Range_DrawingImage";
                case BoardPMType.ExtA:
                case BoardPMType.ExtB:
                    return "extModule_Range_DrawingImage";
                case BoardPMType.ATM:
                case BoardPMType.BPM:
                    return "atmModule_Range_DrawingImage";
                default: return "";
            }
        }

        // Walks every BoardPMType value, including Unknown and Controlling, as a tuple of (module
        // info, calibration date, type, icon). Entries with an empty date are dropped. PMH/PML use
        // the inner config, ExtB the external config, and ATM/BPM the ATM config. ExtA and any
        // unlisted type never raise a reminder.
        var needCalibrationList = Enum.GetValues<BoardPMType>()
            .Select(x => (ModuleAPI.GetModuleInfoByIndex((int)x),ModuleAPI.GetCalDateWithoutRole((int)x),x, getPMIcon(x)))
            .Where(x =>
            {
                if (string.IsNullOrEmpty(x.Item2))
                    return false;
                switch (x.Item3)
                {
                    case BoardPMType.PMH:
                    case BoardPMType.PML:
                        return checkCaliDateSxpire(x.Item2, remindConfig.InnerModuleRemindTime);

                    case BoardPMType.ExtA:
                        return false;
                    case BoardPMType.ExtB:
                        return checkCaliDateSxpire(x.Item2, remindConfig.ExterModuleRemindTime);

                    case BoardPMType.BPM:
                    case BoardPMType.ATM:
                        return checkCaliDateSxpire(x.Item2, remindConfig.ATMModuleRemindTime);


                }
                return false;
            }).ToList();

        // The warning dialog appears only when at least one module is due.
        if(needCalibrationList != null &&  needCalibrationList.Count > 0)
        {
            CalibrationRemindWarningDialog warningInfo = new CalibrationRemindWarningDialog();

            needCalibrationList.ForEach(x =>
            {
                // Each due module becomes one warning row, showing its serial number, the text of
                // all its ranges and the calibration date string.
                warningInfo.RemindWarningInfos.Add(
                    new CalibrationRemindWarningDialog.RemindWarningInfo()
                    {
                        Icon = x.Item4,
                        SN = x.Item1.SN,
                        RangeList = x.Item1.Ranges.Select(r=>r.RangeText).ToList(),
                        CalibrationDate = x.Item2
                    });
            });

            // Runs when the dialog's remind button is clicked. Only the keyboard's dialog result
            // decides whether the reminder window opens; a false or null result does nothing.
            warningInfo.RemindButtonClickedAction = () =>
            {
                string password = string.Empty;
                bool? OpenPasswordKeyboardReslut = OpenPasswordKeyboard(ref password);
                if (OpenPasswordKeyboardReslut.HasValue && OpenPasswordKeyboardReslut.Value)
                {
                    CalibrationRemindWindow win = new CalibrationRemindWindow();
                    win.ShowDialog();
                }
            };

            //显示提醒信息框
            warningInfo.ShowDialog();
        }
    }

    /// <summary>
    /// 显示密码输入框，返回输入的密码（已经经过验证是否正确）
    /// </summary>
    private bool? OpenPasswordKeyboard(ref string strReturnValue)
    {
        // Builds a DigitalKeyboard titled with the localized "Password" text and gives it the
        // configured passwords and the localized error message. The dialog result is returned, and
        // whatever ReturnValue holds is copied to the ref argument whatever the result.
        var languageRes = LanguageHelper.LanguageResource;

        string title = languageRes["Password"];
        var passwords = SystemConfig.Instance.Passwords;
        var passwordIsErrorMessage = languageRes["PasswordIsError"];

        DigitalKeyboard dk = new DigitalKeyboard(title, string.Empty, 0, false, true, false, false, passwords, true, passwordIsErrorMessage);

        bool? result = dk.ShowDialog();
        strReturnValue = dk.ReturnValue;
        return result;
    }
}
