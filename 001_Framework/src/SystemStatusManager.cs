/*
 * Keeps the application's status-bar state and raises the status pop-up windows. The state is kept
 * as bindable properties: clock, USB drive, Ethernet, WLAN, external module, CPS and vacuum pump
 * icons, and a blinking alarm flag. The single shared instance subscribes to controller live data,
 * network, WLAN, USB and lock/home-screen events. Its handlers update those properties and,
 * through the WPF dispatcher, open, refresh or close the front-door, countdown, warning and
 * lock-screen windows whose references it holds in fields. Two one-shot timers re-arm themselves
 * after each tick to drive the clock and the alarm blink. While an upgrade is in progress, the
 * constructor skips all setup.
 */
using IXVOTRA.Common.Enum;
using IXVOTRA.NngComm.BusinessModel.SysData;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngClient.Model;
using Xmas12.Platform.Aaeon;
using Xmas12.Log;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using System.IO;
using CommunityToolkit.Mvvm.Messaging;
using Configuration;
using MaterialDesignThemes.Wpf;

namespace Framework
{
    /// <summary>
    /// A bindable object (ObservableObject), so every property set through SetProperty raises
    /// PropertyChanged for views bound to the shared Instance.
    /// </summary>
    public class SystemStatusManager : ObservableObject
    {
        #region 变量定义
        private bool _IsChineseInputMethod = false;
        public bool IsChineseInputMethod
        {
            get
            {
                return _IsChineseInputMethod;
            }
            set
            {
                SetProperty(ref _IsChineseInputMethod, value);
            }
        }


        /// <summary>
        /// Backing field for the shared instance; it stays null until Instance is first read.
        /// </summary>
        private static SystemStatusManager _Instance;
        /// <summary>
        /// Creates the manager on first read and returns that same object afterwards, so every
        /// subscription and timer below is set up once per created instance.
        /// </summary>
        public static SystemStatusManager Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new SystemStatusManager();
                }
                return _Instance;
            }
        }

        /// <summary>
        /// Gates the timer chains: each timer callback re-arms its timer only while this source
        /// exists and has not been cancelled, so cancelling it stops both the clock and the alarm
        /// blink after their current tick.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;
        private int _OneSecondInterval = 1000;
        private int _TwoSecondInterval = 2000;
        private int _ThreeSecondInterval = 3000;
        /// <summary>
        /// Half-second step of the alarm blink; one on-off cycle of IsShowDiagnosisAlarm therefore
        /// takes 1000 ms.
        /// </summary>
        private int _DiagnosisAlarmInterval = 500;

        private Timer _WIFIStatusTimer;
        private Timer _EthernetStatusTimer;
        /// <summary>
        /// Created with Timeout.Infinite for both due time and period, then started with a zero due
        /// time. RefreshTime sets each later due time, so ticks never overlap.
        /// </summary>
        private Timer _SystemTimeTimer;

        /// <summary>
        /// Drives RefreshDiagnosisAlarm using the same one-shot, self re-arming pattern as the
        /// clock timer.
        /// </summary>
        private Timer _DiagnosisAlarmTimer;

        /// <summary>
        /// Last door state read from live data; it picks which switch in ReceiveLiveData handles
        /// the execute stage.
        /// </summary>
        bool _IsFrontDoorOpened = false;
        bool _IsFrontDoorFirstOpened = true;
        /// <summary>
        /// References to the pop-ups this class has shown. A non-null field means the window is
        /// open and gets reused or refreshed. Each close path sets the field back to null, so the
        /// next matching event creates a fresh window.
        /// </summary>
        OpenFrontDoorDetectionWindow doorDetectionWindow;
        VentCountdownWindow ventCountdownWindow;
        FrontDoorDetectionLiquidWindow doorDetectionLiquidWindow;
        FrontDoorDetectionGasWindow doorDetectionGasWindow;
        SystemWarningDialog systemWarningDialog;
        SystemImportentWarningDialog systemImportentWarningDialog;
        LockScreenWindow lockScreenWindow;

        private string _CurrentTime;
        private string _CurrentDate;
        #endregion

        #region 构造函数
        /// <summary>
        /// Initialization is skipped completely while SystemConfig reports an upgrade: no USB scan,
        /// no event subscriptions and no timers, so every property keeps its default.
        /// </summary>
        public SystemStatusManager()
        {
            if (!SystemConfig.Instance.IsUpgrading)
            {
                InitStatusManger();
                StartListener();
            }
        }

        /// <summary>
        /// The order matters for the network handlers. Each one is first called directly with the
        /// current value and only then subscribed, so the status bar is filled before any change
        /// event arrives.
        /// </summary>
        private void StartListener()
        {
            _cancellationTokenSource = new CancellationTokenSource();

            _SystemTimeTimer = new Timer(RefreshTime, null, Timeout.Infinite, Timeout.Infinite);
            // Zero due time with an infinite period fires RefreshTime once right away; from then
            // on RefreshTime re-arms the timer itself.
            _SystemTimeTimer.Change(TimeSpan.Zero, Timeout.InfiniteTimeSpan);

            _DiagnosisAlarmTimer = new Timer(RefreshDiagnosisAlarm, null, Timeout.Infinite, Timeout.Infinite);
            _DiagnosisAlarmTimer.Change(TimeSpan.Zero, Timeout.InfiniteTimeSpan);

            ControllerAPI.LiveDataReceived += ReceiveLiveData;

            RefreshEthernetStatus(CommunicationAPI.NngEthernets);
            CommunicationAPI.NngEthernetsReceived += RefreshEthernetStatus;

            CommunicationAPI_WifiReceivedChanged();
            CommunicationAPI.WifiReceivedChanged += CommunicationAPI_WifiReceivedChanged;
        }

        /// <summary>
        /// Called for each controller live-data packet, on whatever thread raises
        /// ControllerAPI.LiveDataReceived. Scalar status properties are set directly. Every window
        /// operation goes through Application.Current.Dispatcher.Invoke, which blocks this thread
        /// until the UI thread has run the block.
        /// </summary>
        private void ReceiveLiveData(LiveData liveData)
        {
            IsExternalModule = liveData.IsExternalModuleOnline;
            IsDiagnosisAlarm = liveData.LiveDiagnosisAlarm;

            #region CPS
            // CPS is shown only when the vent output is in CPS mode. When it is hidden the icon is
            // not reset, so it keeps its last value until CPS is shown again.
            IsShowCPS = liveData.ExtendInterfaceStatus.VentMode == ExtendInterfaceOutputMode.CPSOutput;
            if (IsShowCPS)
            {
                if (liveData.ExtendInterfaceStatus.Vent)
                    CpsIconSource = "markCPS_Electrify_StaBar_DrawingImage";
                else
                    CpsIconSource = "markCPS_StaBar_DrawingImage";
            }
            #endregion

            #region 真空泵
            // The pump is shown if either drive output is set to vacuum-pump mode; either one is
            // enough.
            if (liveData.ExtendInterfaceStatus.DRV1Mode == ExtendInterfaceOutputMode.VacuumPump ||
                liveData.ExtendInterfaceStatus.DRV2Mode == ExtendInterfaceOutputMode.VacuumPump)
                IsShowVacuumPump = true;
            else
                IsShowVacuumPump = false;

            if (IsShowVacuumPump)
            {
                // The powered icon is chosen when DRV1 or DRV2 is on, whichever of them is in pump
                // mode. Example: DRV1 in pump mode and off, DRV2 in another mode and on, gives the
                // powered icon.
                if (!liveData.ExtendInterfaceStatus.DRV1 && !liveData.ExtendInterfaceStatus.DRV2)
                    VacuumPumpIconSource = "markVacuumPump_StaBar_DrawingImage";
                else
                    VacuumPumpIconSource = "markVacuumPump_Electrify_StaBar_DrawingImage";
            }
            #endregion

            // The door flag splits the stages. OpenWaiting, VentFinish, VacReady, VacFinish and
            // OpenFinished act only while the door reads open. VentDisconnect and VacDisconnect act
            // only while it reads closed. A stage arriving under the other door state touches no
            // window here. The countdown and None cleanups further down still run whatever the
            // door state.
            _IsFrontDoorOpened = liveData.FrontDoorIsOpened;
            // Door open: the switch handles the opening sequence.
            if (_IsFrontDoorOpened)
            {
                switch (liveData.FrontDoorExecuteStage)
                {
                    case FrontDoorExecuteStage.None:
                        break;
                    // Creates the countdown window only if none is open, so repeated OpenWaiting
                    // packets keep a single window.
                    case FrontDoorExecuteStage.OpenWaiting:
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            if (ventCountdownWindow == null)
                            {
                                ventCountdownWindow = new VentCountdownWindow();
                                ventCountdownWindow.Show();
                            }
                        }));
                        break;
                    case FrontDoorExecuteStage.VentFinish:
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            if (doorDetectionWindow != null)
                            {
                                // An already open detection window gets a new
                                // OpenFrontDoorDetectionViewModel before the stage is set. A
                                // missing window is created, given the stage, then shown.
                                // VacReady, VacFinish and VentDisconnect below follow the same
                                // pattern with their own stage.
                                doorDetectionWindow._ViewModel = new OpenFrontDoorDetectionViewModel();
                                (doorDetectionWindow._ViewModel as OpenFrontDoorDetectionViewModel).SetFrontDoorState(FrontDoorExecuteStage.VentFinish);
                            }
                            else
                            {
                                doorDetectionWindow = new OpenFrontDoorDetectionWindow();
                                (doorDetectionWindow._ViewModel as OpenFrontDoorDetectionViewModel).SetFrontDoorState(FrontDoorExecuteStage.VentFinish);
                                doorDetectionWindow.Show();
                            }
                        }));
                        break;
                    case FrontDoorExecuteStage.VacReady:
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            if (doorDetectionWindow != null)
                            {
                                doorDetectionWindow._ViewModel = new OpenFrontDoorDetectionViewModel();
                                (doorDetectionWindow._ViewModel as OpenFrontDoorDetectionViewModel).SetFrontDoorState(FrontDoorExecuteStage.VacReady);
                            }
                            else
                            {
                                doorDetectionWindow = new OpenFrontDoorDetectionWindow();
                                (doorDetectionWindow._ViewModel as OpenFrontDoorDetectionViewModel).SetFrontDoorState(FrontDoorExecuteStage.VacReady);
                                doorDetectionWindow.Show();
                            }
                        }));
                        break;
                    case FrontDoorExecuteStage.VacFinish:
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            if (doorDetectionWindow != null)
                            {
                                doorDetectionWindow._ViewModel = new OpenFrontDoorDetectionViewModel();
                                (doorDetectionWindow._ViewModel as OpenFrontDoorDetectionViewModel).SetFrontDoorState(FrontDoorExecuteStage.VacFinish);
                            }
                            else
                            {
                                doorDetectionWindow = new OpenFrontDoorDetectionWindow();
                                (doorDetectionWindow._ViewModel as OpenFrontDoorDetectionViewModel).SetFrontDoorState(FrontDoorExecuteStage.VacFinish);
                                doorDetectionWindow.Show();
                            }
                        }));
                        break;
                    case FrontDoorExecuteStage.OpenFinished:
                        // The result window for the current control mode is created at most once
                        // while its field is set. Later OpenFinished packets change nothing until
                        // a VacDisconnect or None stage clears the field.
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            // Which result window opens depends on ControllerAPI.IsLiquidControl
                            // at the moment OpenFinished arrives. The detection window is closed only
                            // after the result window is shown.
                            if (ControllerAPI.IsLiquidControl)
                            {
                                if (doorDetectionLiquidWindow == null)
                                {
                                    doorDetectionLiquidWindow = new FrontDoorDetectionLiquidWindow();
                                    doorDetectionLiquidWindow.Show();
                                }
                            }
                            else
                            {
                                if (doorDetectionGasWindow == null)
                                {
                                    doorDetectionGasWindow = new FrontDoorDetectionGasWindow();
                                    doorDetectionGasWindow.Show();
                                }
                            }
                            // Close first, then activate the closed window's owner so focus
                            // returns to it. Window.GetWindow on a Window yields that window
                            // itself, so this is its Owner. The field is cleared last so later
                            // stages build a new window.
                            if (doorDetectionWindow != null)
                            {
                                doorDetectionWindow.Close();
                                Window owner = Window.GetWindow(doorDetectionWindow).Owner;
                                if (owner != null)
                                {
                                    owner.Activate();
                                }
                                doorDetectionWindow = null;
                            }
                        }));
                        break;
                    default:
                        break;
                }
            }
            else
            {
                switch (liveData.FrontDoorExecuteStage)
                {
                    // Door closed: only the two disconnect stages are acted on here.
                    case FrontDoorExecuteStage.VentDisconnect:
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            if (doorDetectionWindow != null)
                            {
                                doorDetectionWindow._ViewModel = new OpenFrontDoorDetectionViewModel();
                                (doorDetectionWindow._ViewModel as OpenFrontDoorDetectionViewModel).SetFrontDoorState(FrontDoorExecuteStage.VentDisconnect);
                            }
                            else
                            {
                                doorDetectionWindow = new OpenFrontDoorDetectionWindow();
                                (doorDetectionWindow._ViewModel as OpenFrontDoorDetectionViewModel).SetFrontDoorState(FrontDoorExecuteStage.VentDisconnect);
                                doorDetectionWindow.Show();
                            }
                        }));
                        break;
                    // Closes the detection window and then the result window. Only the result
                    // window that matches IsLiquidControl at this moment is closed; the other
                    // type's field is not touched.
                    case FrontDoorExecuteStage.VacDisconnect:
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            if (doorDetectionWindow != null)
                            {
                                doorDetectionWindow.Close();
                                Window owner = Window.GetWindow(doorDetectionWindow).Owner;
                                if (owner != null)
                                {
                                    owner.Activate();
                                }
                                doorDetectionWindow = null;
                            }

                            // Liquid mode selects doorDetectionLiquidWindow and gas mode selects
                            // doorDetectionGasWindow, mirroring the choice made at OpenFinished.
                            if (ControllerAPI.IsLiquidControl)
                            {
                                if (doorDetectionLiquidWindow != null)
                                {
                                    doorDetectionLiquidWindow.Close();
                                    Window owner = Window.GetWindow(doorDetectionLiquidWindow).Owner;
                                    if (owner != null)
                                    {
                                        owner.Activate();
                                    }
                                    doorDetectionLiquidWindow = null;
                                }
                            }
                            else
                            {
                                if (doorDetectionGasWindow != null)
                                {
                                    doorDetectionGasWindow.Close();
                                    Window owner = Window.GetWindow(doorDetectionGasWindow).Owner;
                                    if (owner != null)
                                    {
                                        owner.Activate();
                                    }
                                    doorDetectionGasWindow = null;
                                }
                            }
                        }));
                        break;
                    default:
                        break;
                }
            }

            // The countdown lives only during OpenWaiting. Any other stage closes it, with the door
            // open or closed.
            if (liveData.FrontDoorExecuteStage != FrontDoorExecuteStage.OpenWaiting)
            {
                // Runs for every stage except OpenWaiting, so a countdown window never outlives
                // its stage.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    if (ventCountdownWindow != null)
                    {
                        ventCountdownWindow.Close();
                        Window owner = Window.GetWindow(ventCountdownWindow).Owner;
                        if (owner != null)
                        {
                            owner.Activate();
                        }
                        ventCountdownWindow = null;
                    }
                }));
            }

            // None means no sequence is active. The same cleanup as VacDisconnect runs here
            // whatever the door state, closing the detection window and the mode-matching result
            // window.
            if (liveData.FrontDoorExecuteStage == FrontDoorExecuteStage.None)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    if (doorDetectionWindow != null)
                    {
                        doorDetectionWindow.Close();
                        Window owner = Window.GetWindow(doorDetectionWindow).Owner;
                        if (owner != null)
                        {
                            owner.Activate();
                        }
                        doorDetectionWindow = null;
                    }

                    if (ControllerAPI.IsLiquidControl)
                    {
                        if (doorDetectionLiquidWindow != null)
                        {
                            doorDetectionLiquidWindow.Close();
                            Window owner = Window.GetWindow(doorDetectionLiquidWindow).Owner;
                            if (owner != null)
                            {
                                owner.Activate();
                            }
                            doorDetectionLiquidWindow = null;
                        }
                    }
                    else
                    {
                        if (doorDetectionGasWindow != null)
                        {
                            doorDetectionGasWindow.Close();
                            Window owner = Window.GetWindow(doorDetectionGasWindow).Owner;
                            if (owner != null)
                            {
                                owner.Activate();
                            }
                            doorDetectionGasWindow = null;
                        }
                    }
                }));
            }

            //报警弹窗
            if (liveData.ImportanceUsersDiagnosis.DiagnosisList.Count > 0)
            {
                // Important diagnoses take precedence. While any exist, the important dialog is
                // refreshed or created, and the common dialog is neither created nor refreshed.
                // Example: 2 important and 3 common entries load only the 2 into the important
                // dialog, and an already open common dialog keeps its previous list.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    // An open dialog has its list reloaded in place instead of being recreated, so
                    // repeated packets do not stack dialogs.
                    if (systemImportentWarningDialog != null)
                    {
                        (systemImportentWarningDialog._ViewModel as SystemImportentWarningDialogViewModel).LoadSystemWarningInfos(liveData.ImportanceUsersDiagnosis.DiagnosisList, true);
                    }
                    else
                    {
                        systemImportentWarningDialog = new SystemImportentWarningDialog();
                        (systemImportentWarningDialog._ViewModel as SystemImportentWarningDialogViewModel).LoadSystemWarningInfos(liveData.ImportanceUsersDiagnosis.DiagnosisList, true);
                        systemImportentWarningDialog.Show();
                    }
                }));
            }
            else
            {
                // No important entries: the important dialog closes, and only then does the common
                // list decide the common dialog. Example: 0 important and 3 common entries close
                // the important dialog and load the 3 into the common one.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    if (systemImportentWarningDialog != null)
                    {
                        systemImportentWarningDialog.Close();
                        Window owner = Window.GetWindow(systemImportentWarningDialog).Owner;
                        if (owner != null)
                        {
                            owner.Activate();
                        }
                        systemImportentWarningDialog = null;
                    }
                }));
                // Reuse or create the common dialog, as in the important case but with the common
                // list.
                if (liveData.CommonUserDiagnosis.DiagnosisList.Count > 0)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        if (systemWarningDialog != null)
                        {
                            (systemWarningDialog._ViewModel as SystemWarningDialogViewModel).LoadSystemWarningInfos(liveData.CommonUserDiagnosis.DiagnosisList, false);
                        }
                        else
                        {
                            systemWarningDialog = new SystemWarningDialog();
                            (systemWarningDialog._ViewModel as SystemWarningDialogViewModel).LoadSystemWarningInfos(liveData.CommonUserDiagnosis.DiagnosisList, false);
                            systemWarningDialog.Show();
                        }
                    }));
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        if (systemWarningDialog != null)
                        {
                            systemWarningDialog.Close();
                            Window owner = Window.GetWindow(systemWarningDialog).Owner;
                            if (owner != null)
                            {
                                owner.Activate();
                            }
                            systemWarningDialog = null;
                        }
                    }));
                }
            }

            // Runs whatever the important list holds. It is the only path that closes the common
            // dialog while important entries exist and the common list has become empty.
            if (liveData.CommonUserDiagnosis.DiagnosisList.Count == 0)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    if (systemWarningDialog != null)
                    {
                        systemWarningDialog.Close();
                        Window owner = Window.GetWindow(systemWarningDialog).Owner;
                        if (owner != null)
                        {
                            owner.Activate();
                        }
                        systemWarningDialog = null;
                    }
                }));
            }
        }

        /// <summary>
        /// Reads the USB drives first, then subscribes to lock-screen and home-screen changes. This
        /// is the part of setup that needs no timers.
        /// </summary>
        private void InitStatusManger()
        {
            UDiskInit();

            SystemAPI.LockScreenChangedHandle += SystemAPI_LockScreenChangedHandle;
            SystemAPI.HomeScreenChangedHandle += SystemAPI_HomeScreenChangedHandle;
        }

        /// <summary>
        /// True shows a new lock window and stores its reference. False closes the stored window,
        /// if any, and clears the field.
        /// </summary>
        private void SystemAPI_LockScreenChangedHandle(bool state)
        {
            if (state)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    lockScreenWindow = new LockScreenWindow();
                    lockScreenWindow.Show();
                }));
            }
            else
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    if (lockScreenWindow != null)
                    {
                        lockScreenWindow.Close();
                        lockScreenWindow = null;
                    }
                }));
            }
        }

        /// <summary>
        /// The state argument is not read. Every change closes all application windows except the
        /// one named HomeWindow, the pop-ups tracked in the fields above included.
        /// </summary>
        private void SystemAPI_HomeScreenChangedHandle(bool state)
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                // The windows are copied to a list first because closing a window removes it from
                // Application.Current.Windows during the loop.
                var windows = Application.Current.Windows.Cast<Window>().ToList();
                foreach (var window in windows)
                {
                    if (window.Name != "HomeWindow")
                    {
                        window.Close();
                    }
                }
            }));
        }

        /// <summary>
        /// Loads the date and time format from PersonalizationAPI into UserConfig and saves it. The
        /// defaults are used only when no format is returned; otherwise all three values come from
        /// it.
        /// </summary>
        private void InitDateTime()
        {
            string dateFormat = "yyyy/MM/dd";
            string timeFormat = "HH:mm:ss";
            string dateSeparator = "/";

            NngDateTimeFormat nngDateTimeFormat = PersonalizationAPI.GetDateTimeFormat();
            if (nngDateTimeFormat != null)
            {
                dateFormat = nngDateTimeFormat.DateFormat;
                timeFormat = nngDateTimeFormat.TimeFormat;
                dateSeparator = nngDateTimeFormat.DateSeparator;
            }

            // Saved even when the defaults were used, so UserConfig always ends up holding a
            // complete format.
            UserConfig.Instance.DateFormat = dateFormat;
            UserConfig.Instance.TimeFormat = timeFormat;
            UserConfig.Instance.DateSeparator = dateSeparator;
            UserConfig.Instance.Save();
        }
        #endregion

        #region 系统时间
        public string CurrentTime
        {
            get
            {
                return _CurrentTime;
            }
            set
            {
                SetProperty(ref _CurrentTime, value);
            }
        }
        public string CurrentDate { get => _CurrentDate; private set => SetProperty(ref _CurrentDate, value); }

        /// <summary>
        /// Timer callback on a thread-pool thread. It formats the system time and then schedules
        /// its own next run one second later.
        /// </summary>
        private void RefreshTime(object state)
        {
            try
            {
                // Time comes from SystemAPI, not the local clock, so the status bar follows the
                // system's own setting.
                DateTime systemTime = SystemAPI.GetDateTime().DateTimeNow;

                // Seconds are dropped by removing ":ss" from the configured format, and the en-US
                // culture fixes the AM/PM designators. Example: "HH:mm:ss" becomes "HH:mm" and
                // shows 14:05. A format without ":ss" is used unchanged.
                CurrentTime = systemTime.ToString(SystemAPI.GetDateTime().TimeFormat.Replace(":ss", ""), System.Globalization.CultureInfo.GetCultureInfo("en-US"));
            }
            catch (Exception e)
            {
                LogHelper.Error(e);
            }

            // Re-arming sits outside the try block, so a failed read is logged and the clock still
            // retries a second later.
            if (_cancellationTokenSource != null && !_cancellationTokenSource.Token.IsCancellationRequested)
            {
                _SystemTimeTimer.Change(_OneSecondInterval, -1);
            }
        }
        #endregion

        #region U盘管理
        private bool _UDiskIsOnline = false;
        public bool UDiskIsOnline { get => _UDiskIsOnline; set => SetProperty(ref _UDiskIsOnline, value); }

        private bool _UDiskIsNeedRepair = false;
        public bool UDiskIsNeedRepair { get => _UDiskIsNeedRepair; set => SetProperty(ref _UDiskIsNeedRepair, value); }

        private string _UDiskDrive = string.Empty;
        public string UDiskDrive { get => _UDiskDrive; set => SetProperty(ref _UDiskDrive, value); }

        private string _UDiskConnection = "usb_Open_DrawingImage";
        public string UDiskConnection { get => _UDiskConnection; set => SetProperty(ref _UDiskConnection, value); }

        public event EventHandler<UDiskInstertedEventArgs> UDiskInsterted;
        public event EventHandler<UDiskRemovedEventArgs> UDiskRemoved;

        List<UDiskInfo> _uDiskInfos = new List<UDiskInfo>();
        /// <summary>
        /// Records every drive SystemAPI lists and selects one as the current drive. Only after
        /// that does it subscribe to insert and remove events, so a change arriving during the scan
        /// cannot race the initial list.
        /// </summary>
        private void UDiskInit()
        {
            // Records made here carry only the drive and no device id, which is why the remove
            // handler has a rescan fallback for them.
            List<string> disks = SystemAPI.GetUDisks();
            for (int i = 0; i < disks.Count; i++)
            {
                _uDiskInfos.Add(new UDiskInfo() { Drive = disks[i] });
            }

            if (_uDiskInfos != null && _uDiskInfos.Count > 0)
            {
                UDiskIsOnline = true;
                UDiskConnection = "usb_Open_DrawingImage";
                // The current drive is the first in ordinal-culture string order. Example:
                // recorded "F:\" and "D:\" select "D:\".
                UDiskDrive = _uDiskInfos.OrderBy(p => p.Drive).FirstOrDefault().Drive;
                // Probes the drive by writing a file; a failing probe also switches the icon to
                // the repair image.
                UDiskIsNeedRepair = CheckUDiskIsNeedRepair(UDiskDrive);
                UDiskInsterted?.Invoke(this, new UDiskInstertedEventArgs(UDiskDrive));
            }
            else
            {
                UDiskIsOnline = false;
                UDiskConnection = "usb_Close_DrawingImage";
            }

            SystemAPI.UDiskInserted += UsbStorageInsertedHandler;
            SystemAPI.UDiskDeleted += UsbStorageRemovedHandler;
        }

        /// <summary>
        /// Raised by SystemAPI when a USB disk is inserted. The visible status changes only when no
        /// disk was online before. Every insert with a root path is added to the record list so
        /// removal can find it later.
        /// </summary>
        private void UsbStorageInsertedHandler(NngUDisksInserted e)
        {
            try
            {
                // With a disk already online, a second insert keeps the current drive and sends no
                // insert event or sound; only the record list grows.
                if (!UDiskIsOnline)
                {
                    // The null-conditional skips the update when no WPF Application exists.
                    Application.Current?.Dispatcher.Invoke(new Action(() =>
                    {
                        UDiskIsOnline = true;
                        UDiskConnection = "usb_Open_DrawingImage";
                        // A disk reported with no root path has no usable volume, so it is marked
                        // as needing repair and the drive is left empty.
                        if (e.DiskRoot.Count == 0)
                        {
                            UDiskDrive = string.Empty;
                            UDiskIsNeedRepair = true;
                            UDiskConnection = "usb_Repair_DrawingImage";
                        }
                        else
                        {
                            // The first reported root becomes the current drive. The open icon set
                            // above stays unless the write probe fails.
                            UDiskDrive = e.DiskRoot[0].ToString();
                            UDiskIsNeedRepair = CheckUDiskIsNeedRepair(UDiskDrive);
                        }
                        UDiskInsterted?.Invoke(this, new UDiskInstertedEventArgs(UDiskDrive));
                        SoundManager.PlayDeviceOnline();
                    }));
                }

                // Drives already recorded are not added again, so repeated insert events for one
                // drive keep a single entry.
                if (e != null && e.DiskRoot != null && e.DiskRoot.Count > 0)
                {
                    if (!_uDiskInfos.Any(p => p.Drive == e.DiskRoot[0].ToString()))
                    {
                        _uDiskInfos.Add(new UDiskInfo() { Guid = e.PNPDeviceID, Drive = e.DiskRoot[0].ToString() });
                    }
                }
            }
            catch (Exception ex)
            {
                UDiskDrive = string.Empty;
                UDiskIsNeedRepair = false;
                UDiskConnection = "usb_Close_DrawingImage";
                LogHelper.Error(ex);
            }
        }

        /// <summary>
        /// Raised by SystemAPI when a USB disk is removed. It drops the matching records, raising
        /// UDiskRemoved for each, and then picks the current drive again from what remains.
        /// </summary>
        private void UsbStorageRemovedHandler(NngUDisksDelete e)
        {
            try
            {
                // The first path matches by device id, which only entries added by the insert
                // handler have.
                if (_uDiskInfos.Any(p => p.Guid == e.PNPDeviceID))
                {
                    UDiskInfo diskInfo = _uDiskInfos.Where(p => p.Guid == e.PNPDeviceID).FirstOrDefault();
                    UDiskRemoved?.Invoke(this, new UDiskRemovedEventArgs(diskInfo.Drive));

                    _uDiskInfos.Remove(diskInfo);
                }
                else
                {
                    // Fallback: asks SystemAPI for the drives still present and drops every record
                    // whose drive is missing. This covers entries from the startup scan and events
                    // whose id matches nothing.
                    List<string> list = SystemAPI.GetUDisks();
                    List<UDiskInfo> diskInfos = _uDiskInfos.Where(p => !list.ToList().Any(u => u == p.Drive)).ToList();
                    foreach (var item in diskInfos)
                    {
                        UDiskRemoved?.Invoke(this, new UDiskRemovedEventArgs(item.Drive));

                        _uDiskInfos.Remove(item);
                    }
                }
                // If any drive remains, the alphabetically first one becomes current and is
                // announced as inserted again. Example: records "D:\" and "F:\", remove "F:\", and
                // "D:\" is announced.
                if (_uDiskInfos != null && _uDiskInfos.Count > 0)
                {
                    UDiskDrive = _uDiskInfos.OrderBy(p => p.Drive).FirstOrDefault().Drive;
                    UDiskInsterted?.Invoke(this, new UDiskInstertedEventArgs(UDiskDrive));
                    SoundManager.PlayDeviceOnline();
                }
                else
                {
                    // Nothing left: the status goes offline with the closed icon and an empty
                    // drive.
                    UDiskIsOnline = false;
                    UDiskConnection = "usb_Close_DrawingImage";
                    UDiskDrive = string.Empty;
                }
            }
            catch (Exception ex)
            {
                UDiskDrive = string.Empty;
                UDiskIsNeedRepair = false;
                UDiskConnection = "usb_Close_DrawingImage";
                LogHelper.Error(ex);
            }
        }

        /// <summary>
        /// Tests whether the drive is writable. It creates an empty file named from the current
        /// time down to milliseconds in the drive root, confirms the file exists, then deletes it.
        /// True means the drive needs repair.
        /// </summary>
        private bool CheckUDiskIsNeedRepair(string drive)
        {
            try
            {
                // The millisecond part makes a clash with an existing file unlikely. The hour uses
                // the 12-hour "hh" pattern.
                string fileName = DateTime.Now.ToString("yyyy-MM-dd-hh-mm-ss-fff") + ".txt";
                string path = Path.Combine(drive, fileName);
                // The using block disposes the stream at once, so the file is closed before the
                // existence check and the delete.
                using (File.Create(path))
                {
                }

                if (!File.Exists(path))
                {
                    UDiskConnection = "usb_Repair_DrawingImage";
                    return true;
                }
                else
                {
                    File.Delete(path);
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Any exception, such as a read-only or missing drive, counts as needing repair
                // and sets the repair icon. Callers rely on this: the method changes the icon only
                // on failure.
                UDiskConnection = "usb_Repair_DrawingImage";
                LogHelper.Error(ex);
                return true;
            }
        }
        #endregion

        #region 网络管理
        private bool _IsShowEthernet = true;
        public bool IsShowEthernet { get => _IsShowEthernet; set => SetProperty(ref _IsShowEthernet, value); }

        private bool _IsShowEthernet2 = true;
        public bool IsShowEthernet2 { get => _IsShowEthernet2; set => SetProperty(ref _IsShowEthernet2, value); }

        private bool _EthernetIsOnline;
        public bool EthernetIsOnline { get => _EthernetIsOnline; set => SetProperty(ref _EthernetIsOnline, value); }

        private bool _Ethernet2IsOnline;
        public bool Ethernet2IsOnline { get => _Ethernet2IsOnline; set => SetProperty(ref _Ethernet2IsOnline, value); }

        private string _EthernetConnection = "internet1Disconnected_CC_DrawingImage";
        public string EthernetConnection { get => _EthernetConnection; set => SetProperty(ref _EthernetConnection, value); }

        private string _Ethernet2Connection = "internet2Disconnected_CC_DrawingImage";
        public string Ethernet2Connection { get => _Ethernet2Connection; set => SetProperty(ref _Ethernet2Connection, value); }

        /// <summary>
        /// Looks only at the first adapter in the list. A null argument or an empty list leaves
        /// both Ethernet properties as they were.
        /// </summary>
        private void RefreshEthernetStatus(NngEthernets nngEthernets)
        {
            // The status comes from that adapter's IPEnabled flag.
            if (nngEthernets != null && nngEthernets.Enthernets.Count > 0)
            {
                EthernetIsOnline = nngEthernets.Enthernets[0].IPEnabled;
                EthernetConnection = EthernetIsOnline ? "internet_CC_DrawingImage" : "internetDisconnected_CC_DrawingImage";
            }
        }

        private bool _WiFiIsShow;
        public bool WiFiIsShow { get => _WiFiIsShow; set => SetProperty(ref _WiFiIsShow, value); }

        private bool _WiFiIsConnected;
        public bool WiFiIsConnected { get => _WiFiIsConnected; set => SetProperty(ref _WiFiIsConnected, value); }

        private string _WifiName;
        public string WifiName { get => _WifiName; set => SetProperty(ref _WifiName, value); }

        private string _WiFiSignalStrength = "wifi_Open_Strength4_DrawingImage";
        public string WiFiSignalStrength { get => _WiFiSignalStrength; set => SetProperty(ref _WiFiSignalStrength, value); }

        /// <summary>
        /// Reads the current WLAN snapshot and maps it to the visibility, connected flag, name and
        /// signal icon. It is called once at startup and again on every change event.
        /// </summary>
        private void CommunicationAPI_WifiReceivedChanged()
        {
            NngWifi nngWifi = CommunicationAPI.Wifi;
            // An empty interface id means no WLAN adapter, so the WLAN item is hidden and shown as
            // off.
            if (!string.IsNullOrEmpty(nngWifi.WlanInterfaceGuid))
            {
                WiFiIsShow = true;
                if (nngWifi.WlanIsTurnOn && nngWifi.WiFiIsConnected)
                {
                    WiFiIsConnected = true;
                    WifiName = nngWifi.WifiName;

                    // The unsigned strength is bucketed in steps of 25: 0 gives icon 0, 1 to 25
                    // icon 1, 26 to 50 icon 2, 51 to 75 icon 3, and above 75 icon 4. Example: 60
                    // gives Strength3.
                    uint strength = nngWifi.SignalStrength;
                    if (strength == 0)
                        WiFiSignalStrength = "wifi_Open_Strength0_DrawingImage";
                    else if (strength > 0 && strength <= 25)
                        WiFiSignalStrength = "wifi_Open_Strength1_DrawingImage";
                    else if (strength > 25 && strength <= 50)
                        WiFiSignalStrength = "wifi_Open_Strength2_DrawingImage";
                    else if (strength > 50 && strength <= 75)
                        WiFiSignalStrength = "wifi_Open_Strength3_DrawingImage";
                    else
                        WiFiSignalStrength = "wifi_Open_Strength4_DrawingImage";
                }
                else if (nngWifi.WlanIsTurnOn && !nngWifi.WiFiIsConnected)
                {
                    // Radio on but not connected: the generic "WLAN" name with the empty-signal
                    // icon, unlike the off state below, which uses the closed icon.
                    WiFiIsConnected = false;
                    WifiName = "WLAN";
                    WiFiSignalStrength = "wifi_Open_Strength0_DrawingImage";
                }
                else
                {
                    WiFiIsConnected = false;
                    WifiName = "WLAN";
                    WiFiSignalStrength = "wifi_Close_DrawingImage";
                }
            }
            else
            {
                WiFiIsShow = false;
                WiFiIsConnected = false;
                WifiName = "WLAN";
                WiFiSignalStrength = "wifi_Close_DrawingImage";
            }
        }
        #endregion

        #region 电池管理
        private bool _BatteryIsOnline;
        public bool BatteryIsOnline { get => _BatteryIsOnline; set => SetProperty(ref _BatteryIsOnline, value); }

        private bool _BatteryIsDefault = false;
        public bool BatteryIsDefault { get => _BatteryIsDefault; set => SetProperty(ref _BatteryIsDefault, value); }

        private bool _BatteryIsCharging;
        public bool BatteryIsCharging { get => _BatteryIsCharging; set => SetProperty(ref _BatteryIsCharging, value); }

        private bool _BatteryIsLowAllowance;
        public bool BatteryIsLowAllowance { get => _BatteryIsLowAllowance; set => SetProperty(ref _BatteryIsLowAllowance, value); }

        private string _BatteryAllowance;
        public string BatteryAllowance { get => _BatteryAllowance; set => SetProperty(ref _BatteryAllowance, value); }

        private double _BatteryAllowanceLength;
        public double BatteryAllowanceLength { get => _BatteryAllowanceLength; set => SetProperty(ref _BatteryAllowanceLength, value); }
        #endregion

        #region 蓝牙
        private bool _BluetoothIsOnline;
        public bool BluetoothIsOnline { get => _BluetoothIsOnline; set => SetProperty(ref _BluetoothIsOnline, value); }

        private string _BluetoothConnection = "bluetooth_Close_DrawingImage";
        public string BluetoothConnection { get => _BluetoothConnection; set => SetProperty(ref _BluetoothConnection, value); }
        #endregion

        #region 扩展台
        private bool _IsExternalModule;
        public bool IsExternalModule { get => _IsExternalModule; set => SetProperty(ref _IsExternalModule, value); }

        private bool _IsDiagnosisAlarm;
        public bool IsDiagnosisAlarm { get => _IsDiagnosisAlarm; set => SetProperty(ref _IsDiagnosisAlarm, value); }

        private bool _IsShowDiagnosisAlarm;
        public bool IsShowDiagnosisAlarm { get => _IsShowDiagnosisAlarm; set => SetProperty(ref _IsShowDiagnosisAlarm, value); }

        private bool _IsShowCPS = false;
        public bool IsShowCPS { get => _IsShowCPS; set => SetProperty(ref _IsShowCPS, value); }

        private string _CpsIconSource = "markCPS_StaBar_DrawingImage";
        public string CpsIconSource { get => _CpsIconSource; set => SetProperty(ref _CpsIconSource, value); }

        private bool _IsShowVacuumPump = false;
        public bool IsShowVacuumPump { get => _IsShowVacuumPump; set => SetProperty(ref _IsShowVacuumPump, value); }

        private string _VacuumPumpIconSource = "markVacuumPump_StaBar_DrawingImage";
        public string VacuumPumpIconSource { get => _VacuumPumpIconSource; set => SetProperty(ref _VacuumPumpIconSource, value); }

        /// <summary>
        /// Timer callback that flips the blink flag every 500 ms whether or not IsDiagnosisAlarm is
        /// set. Views combine the two flags to show a blinking alarm.
        /// </summary>
        private void RefreshDiagnosisAlarm(object state)
        {
            IsShowDiagnosisAlarm = !IsShowDiagnosisAlarm;
            // Same cancellation gate as the clock timer; the due time comes from
            // _DiagnosisAlarmInterval and the period of -1 keeps the timer one-shot.
            if (_cancellationTokenSource != null && !_cancellationTokenSource.Token.IsCancellationRequested)
            {
                _DiagnosisAlarmTimer.Change(_DiagnosisAlarmInterval, -1);
            }
        }
        #endregion
    }
}
