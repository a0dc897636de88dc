/*
 * Runs a piston maintenance sequence as a state machine driven by live data. After a warning
 * dialog and a check that both the IPML and IPMH modules are online, Start enters maintenance
 * mode, subscribes to LiveDataReceived, and begins the Vent step, which is followed by
 * BoosterReturn, ForwardPush, ReversePush and SetVent. Each *Process method sends a controller
 * command, resets the step's start time and progress, and sets _TestState. ReceiveLiveData tests
 * each sample against the step's timeout and a pressure condition, then either moves on or calls
 * StopTest and shows a message. A separate timer resends the current step's controller commands
 * every three seconds.
 */
using Configuration;
using Framework;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngClient.Model;
using IXVOTRA.UI.MasterStyle;
using IXVOTRA.UI.Views;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using Xmas12.Core;

namespace IXVOTRA.UI.ViewModels
{
    /// <summary>
    /// 气液阀打气维护页面VM
    /// </summary>
    public class PistonMaintenanceViewModel : WindowViewModelBase
    {
        /// <summary>
        /// 当前页面状态
        /// </summary>
        private PistonMaintenanceTestState _TestState = PistonMaintenanceTestState.None;

        /// <summary>
        /// 上一次测试的最大压力值
        /// </summary>
        private double _LimitPressure = 0;

        /// <summary>
        /// Set in Start from the unit ID in the live data; the as-cast leaves null if the unit
        /// returned is not a PressureUnit.
        /// </summary>
        private PressureUnit _PressureUnit = PressureUnit.kPa;

        /// <summary>
        /// 排气时间
        /// </summary>
        private const double VentTime = 50;

        /// <summary>
        /// 增压缸返回时间
        /// </summary>
        private const double BoosterReturnTime = 80;

        /// <summary>
        /// 增压缸向前推进时间
        /// </summary>
        private const double ForwardPushTime = 240;

        /// <summary>
        /// 增压缸向后推进时间
        /// </summary>
        private const double ReversePushTime = 240;

        /// <summary>
        /// 复位排气时间
        /// </summary>
        private const double SetVentTime = 40;

        /// <summary>
        /// 验证压力值次数
        /// </summary>
        private int _PushCount = 0;

        /// <summary>
        /// 时间计算参数
        /// </summary>
        private DateTime _StartTime;
        /// <summary>
        /// On each sample the handler sets this to now, and the time elapsed since _StartTime
        /// drives both the step timeout and the progress percentage.
        /// </summary>
        private DateTime _EndTime;

        /// <summary>
        /// 定时器
        /// </summary>
        private Timer _SystemTimer;

        /// <summary>
        /// Start runs the whole sequence, Stop ends it through StopTest, and RemindSetting opens
        /// the reminder window.
        /// </summary>
        public ICommand StartCommand { get; private set; }

        public ICommand StopCommand { get; private set; }

        public ICommand RemindSettingCommand { get; private set; }

        private string _TipText = string.Empty;
        /// <summary>
        /// 提示内容
        /// </summary>
        public string TipText
        {
            get => _TipText;
            set
            {
                SetProperty(ref _TipText, value);
            }
        }

        /// <summary>
        /// True from entry into maintenance mode until StopTest; GoBack and GoHomepage read it to
        /// decide whether to ask before leaving.
        /// </summary>
        private bool _IsInProgress = false;

        /// <summary>
        /// 进度
        /// </summary>
        public bool IsInProgress
        {
            get => _IsInProgress;
            set
            {
                SetProperty(ref _IsInProgress, value);
            }
        }

        /// <summary>
        /// Only UnitID and ControlExecutinngProgress are written in this class; the progress is a 0
        /// to 100 percentage of the current step's timeout.
        /// </summary>
        private LiveData _LiveData = new LiveData();
        /// <summary>
        /// 实时数据
        /// </summary>
        public LiveData LiveData
        {
            get => _LiveData;
            set
            {
                SetProperty(ref _LiveData, value);
            }
        }


        public PistonMaintenanceViewModel()
        {
            this.StartCommand = new CommunityToolkit.Mvvm.Input.RelayCommand(Start);
            this.StopCommand = new CommunityToolkit.Mvvm.Input.RelayCommand(Stop);
            this.RemindSettingCommand = new CommunityToolkit.Mvvm.Input.RelayCommand(RemindSetting);

            // The timer is created stopped and then fired once immediately; because SystemMonitor
            // reschedules itself, it keeps firing every 3 s for the life of the view model, even
            // while no test runs.
            _SystemTimer = new Timer(SystemMonitor, null, Timeout.Infinite, Timeout.Infinite);
            _SystemTimer.Change(TimeSpan.Zero, Timeout.InfiniteTimeSpan);
        }

        #region 运控参数
        /// <summary>
        /// 设置排气
        /// </summary>
        private void SetVent()
        {
            // Locks on the view model so that controller calls from the timer's thread-pool
            // callback and from the other callers of these helpers do not run at the same time.
            Monitor.Enter(this);
            ControllerAPI.SetVent();
            Monitor.Exit(this);
        }

        /// <summary>
        /// 设置增压缸返回
        /// </summary>
        private void SetBoosterReturn()
        {
            Monitor.Enter(this);
            ControllerAPI.SetBoosterReturn();
            Monitor.Exit(this);

        }

        /// <summary>
        /// 设置增压缸推进
        /// </summary>
        private void SetForwardStart()
        {
            Monitor.Enter(this);
            ControllerAPI.SetForwardStart();
            Monitor.Exit(this);

        }

        /// <summary>
        /// 设置增压缸停止
        /// </summary>
        private void SetForwardStop()
        {
            Monitor.Enter(this);
            ControllerAPI.SetForwardStop();
            Monitor.Exit(this);

        }

        /// <summary>
        /// 设置向前打气
        /// </summary>
        private void SetForwardPush()
        {
            Monitor.Enter(this);
            ControllerAPI.SetForwardPush();
            Monitor.Exit(this);
        }

        /// <summary>
        /// 设置向后打气
        /// </summary>
        private void SetReversePush()
        {
            Monitor.Enter(this);
            ControllerAPI.SetReversePush();
            Monitor.Exit(this);
        }
        #endregion

        /// <summary>
        /// 系统动作
        /// </summary>
        /// <param name="state"></param>
        private void SystemMonitor(object state)
        {
            // Only BoosterReturn, ForwardPush and ReversePush resend commands; the vent steps and
            // None do nothing here except reschedule.
            if (_TestState == PistonMaintenanceTestState.BoosterReturn)
            {
                SetBoosterReturn();
                SetForwardStart();
            }
            else if (_TestState == PistonMaintenanceTestState.ForwardPush)
            {
                SetForwardPush();
            }
            else if (_TestState == PistonMaintenanceTestState.ReversePush)
            {
                SetReversePush();
                SetForwardStart();
            }
            // A one-shot reschedule 3000 ms after this callback, so ticks never overlap.
            _SystemTimer.Change(3000, Timeout.Infinite);
        }

        /// <summary>
        /// 接受实时数据
        /// </summary>
        /// <param name="liveData"></param>
        private void ReceiveLiveData(NngClient.Model.LiveData liveData)
        {
            // When LiquidCircuitInfo is null, every reading stays 0 and viso stays false, and the
            // state checks below run on those defaults.
            double pmh = 0;
            bool viso = false;
            double pin = 0;
            double pctl = 0;
            double pisPos = 0;
            double pml = 0;

            if (liveData.LiquidCircuitInfo != null)
            {
                viso = liveData.LiquidCircuitInfo.Viso;
                pin = liveData.LiquidCircuitInfo.Pin_KPa;
                pctl = liveData.LiquidCircuitInfo.Pctl_KPa;
                // Parsed with the current culture; text that is not a number throws here, inside
                // the live-data handler.
                pisPos = double.Parse(liveData.LiquidCircuitInfo.PistonPosText);
                pml = liveData.LiquidCircuitInfo.PML_KPa;
                pmh = liveData.LiquidCircuitInfo.PMH_KPa;
            }
            // Every active case follows the same order: first the timeout against its constant in
            // seconds, then the pressure condition that moves to the next step, otherwise a
            // progress update.
            switch (_TestState)
            {
                case PistonMaintenanceTestState.None:
                    break;
                case PistonMaintenanceTestState.Vent:

                    _EndTime = DateTime.Now;
                    var timeSpan = _EndTime - _StartTime;
                    // VentTime is in seconds, so the Vent step fails once more than 50 000 ms have
                    // passed since VentProcess.
                    if (timeSpan.TotalMilliseconds > (VentTime * 1000))
                    {
                        // StopTest runs before the dialog opens, so the state is None and the
                        // handler is detached while the message is shown; Invoke blocks this
                        // handler until the dialog closes.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            Configuration.LanguageResource lanRessource = LanguageHelper.LanguageResource as Configuration.LanguageResource;
                            string tisStr = lanRessource["PistonMaintenance"].ToString();
                            // The message is chosen by pin: 45 selects
                            // IsolationValveClosedStateError, and 30 or less selects
                            // VentTimeoutBeforeTest.
                            string msgStr = pin > 30 ? lanRessource["IsolationValveClosedStateError"].ToString() : lanRessource["VentTimeoutBeforeTest"].ToString();

                            bool res = false;
                            StopTest();
                            InformationDialog dialog = new InformationDialog(tisStr, msgStr, res);
                            dialog.ShowDialog();
                        });
                    }
                    else
                    {
                        // With absolute pressure, 100 is subtracted before the check; an absolute
                        // pmh of 120 becomes 20 and passes the < 30 test.
                        if (liveData.PType == Xmas12.Core.PressureType.AbsolutPa)
                        {
                            pmh -= 100;
                        }

                        // Vent ends only when pmh is below 30 and viso is true. The state is
                        // cleared before BoosterReturnProcess, which sets the new state last.
                        if (pmh < 30 && viso)
                        {
                            _TestState = PistonMaintenanceTestState.None;
                            BoosterReturnProcess();
                        }
                        else
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                // Example: 25 s into the 50 s vent gives 25000 / 50000 * 100 = 50.
                                LiveData.ControlExecutinngProgress = Convert.ToInt32(timeSpan.TotalMilliseconds / (VentTime * 1000) * 100);

                            });
                        }
                    }

                    break;

                case PistonMaintenanceTestState.BoosterReturn:
                    _EndTime = DateTime.Now;
                    timeSpan = _EndTime - _StartTime;
                    if (timeSpan.TotalMilliseconds > (BoosterReturnTime * 1000))
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            Configuration.LanguageResource lanRessource = LanguageHelper.LanguageResource as Configuration.LanguageResource;
                            string tisStr = lanRessource["PistonMaintenance"].ToString();
                            string msgStr = lanRessource["ThePumpCannotReach7MPa"].ToString();
                            bool res = false;
                            StopTest();
                            InformationDialog dialog = new InformationDialog(tisStr, msgStr, res);
                            dialog.ShowDialog();
                        });
                    }
                    else
                    {
                        // BoosterReturn ends as soon as pin exceeds _LimitPressure, the 80 %
                        // threshold computed in Start.
                        if (pin > _LimitPressure)
                        {
                            _TestState = PistonMaintenanceTestState.None;
                            ForwardPushProcess();
                        }
                        else
                        {
                            // While waiting, a piston position above 10 keeps pin between 2000 and
                            // 4000: forward motion stops above 4000 and restarts below 2000, and
                            // between those values the last command stands. At position 10 or
                            // below, forward start is sent on every sample.
                            if (pisPos > 10)
                            {
                                if (pin > 4000)
                                    SetForwardStop();
                                else if (pin < 2000)
                                    SetForwardStart();
                            }
                            else
                            {
                                SetForwardStart();
                            }
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                LiveData.ControlExecutinngProgress = Convert.ToInt32(timeSpan.TotalMilliseconds / (BoosterReturnTime * 1000) * 100);

                            });
                        }
                    }
                    break;

                case PistonMaintenanceTestState.ForwardPush:
                    _EndTime = DateTime.Now;
                    timeSpan = _EndTime - _StartTime;
                    if (timeSpan.TotalMilliseconds > (ForwardPushTime * 1000))
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            Configuration.LanguageResource lanRessource = LanguageHelper.LanguageResource as Configuration.LanguageResource;
                            string tisStr = lanRessource["PistonMaintenance"].ToString();
                            string msgStr = lanRessource["BoosterCylinderForwardPropulsionTimeout"].ToString();
                            bool res = false;
                            StopTest();

                            InformationDialog dialog = new InformationDialog(tisStr, msgStr, res);
                            dialog.ShowDialog();
                        });
                    }
                    else
                    {
                        // ForwardPush tests pctl rather than pin. _PushCount starts at 0, so the
                        // first three samples above the limit raise it to 3 and the fourth moves
                        // on to ReversePush; any lower sample resets the count to 0.
                        if (pctl > _LimitPressure)
                        {
                            if (_PushCount >= 3)
                            {
                                _TestState = PistonMaintenanceTestState.None;
                                ReversePushProcess();
                            }
                            else
                            {
                                _PushCount++;
                            }
                        }
                        else
                        {
                            _PushCount = 0;
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                LiveData.ControlExecutinngProgress = Convert.ToInt32(timeSpan.TotalMilliseconds / (ForwardPushTime * 1000) * 100);

                            });
                        }
                    }
                    break;

                case PistonMaintenanceTestState.ReversePush:
                    _EndTime = DateTime.Now;
                    timeSpan = _EndTime - _StartTime;
                    if (timeSpan.TotalMilliseconds > (ReversePushTime * 1000))
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            Configuration.LanguageResource lanRessource = LanguageHelper.LanguageResource as Configuration.LanguageResource;
                            string tisStr = lanRessource["PistonMaintenance"].ToString();
                            string msgStr = lanRessource["BoosterCylinderReversePropulsionTimeout"].ToString();
                            bool res = false;
                            StopTest();
                            InformationDialog dialog = new InformationDialog(tisStr, msgStr, res);
                            dialog.ShowDialog();
                        });
                    }
                    else
                    {
                        // ReversePush uses pin with the same four-sample rule, and it applies the
                        // same 2000–4000 band control as BoosterReturn while pin is still below
                        // the limit.
                        if (pin > _LimitPressure)
                        {
                            if (_PushCount >= 3)
                            {
                                _TestState = PistonMaintenanceTestState.None;
                                SetVentProcess();
                            }
                            else
                            {
                                _PushCount++;
                            }
                        }
                        else
                        {
                            _PushCount = 0;
                            if (pisPos > 10)
                            {
                                if (pin > 4000)
                                    SetForwardStop();
                                else if (pin < 2000)
                                    SetForwardStart();
                            }
                            else
                            {
                                SetForwardStart();
                            }
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                LiveData.ControlExecutinngProgress = Convert.ToInt32(timeSpan.TotalMilliseconds / (ReversePushTime * 1000) * 100);

                            });
                        }
                    }
                    break;

                case PistonMaintenanceTestState.SetVent:
                    _EndTime = DateTime.Now;
                    timeSpan = _EndTime - _StartTime;
                    // The final vent has its own shorter 40 s timeout and its own message.
                    if (timeSpan.TotalMilliseconds > (SetVentTime * 1000))
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            Configuration.LanguageResource lanRessource = LanguageHelper.LanguageResource as Configuration.LanguageResource;
                            string tisStr = lanRessource["PistonMaintenance"].ToString();
                            string msgStr = lanRessource["VentTimeoutAfterTest"].ToString();
                            bool res = false;
                            StopTest();
                            InformationDialog dialog = new InformationDialog(tisStr, msgStr, res);
                            dialog.ShowDialog();
                        });
                    }
                    else
                    {
                        if (liveData.PType == Xmas12.Core.PressureType.AbsolutPa)
                        {
                            pml -= 100;
                        }
                        // After the same absolute-pressure adjustment, pml below 30 completes the
                        // whole sequence.
                        if (pml < 30)
                        {
                            _TestState = PistonMaintenanceTestState.None;
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                Configuration.LanguageResource lanRessource = LanguageHelper.LanguageResource as Configuration.LanguageResource;
                                string tisStr = lanRessource["PistonMaintenance"].ToString();
                                string msgStr = lanRessource["PistonMaintenanceCompleted"].ToString();
                                // This is the only dialog in the sequence created with true; every
                                // timeout dialog passes false.
                                bool res = true;
                                StopTest();
                                InformationDialog dialog = new InformationDialog(tisStr, msgStr, res);
                                dialog.ShowDialog();
                            });
                        }
                        else
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                LiveData.ControlExecutinngProgress = Convert.ToInt32(timeSpan.TotalMilliseconds / (SetVentTime * 1000) * 100);

                            });
                        }
                    }
                    break;
            }

        }

        /// <summary>
        /// 测试
        /// </summary>
        private void Start()
        {
            // The warning dialog's result is not checked; the sequence continues once the dialog
            // closes.
            LanguageResource lanResouce = LanguageHelper.LanguageResource;
            WarningInfoDialog dialog = new WarningInfoDialog((string)lanResouce["PistonMaintenance"], (string)lanResouce["SelfCalibrationStartTip"], true);
            dialog.ShowDialog();

            var moduleModel = IXVOTRA.NngClient.API.ControllerAPI.GetNngIPMLIPMH();
            // If either module is offline, Start returns before any controller call, leaving
            // IsInProgress false and the handler unsubscribed.
            if (!moduleModel.IPML_IsOnline || !moduleModel.IPMH_IsOnline)
                return;
            var liveData = IXVOTRA.NngClient.API.ControllerAPI.GetLiveData();
            this.LiveData.UnitID = liveData.UnitID;
            this._PressureUnit = Xmas12.Core.Units.GetUnitById(this.LiveData.UnitID) as PressureUnit;
            // The threshold is 80 % of the IPML maximum; a maximum of 5000 kPa gives a limit of
            // 4000.
            _LimitPressure = moduleModel.IPML_MaxAbsValue_KPa * 0.8;

            // Samples that arrive after subscribing but before VentProcess sets the state fall
            // into the None case and are ignored.
            ControllerAPI.EntryPistonMaintenance();
            IsInProgress = true;
            ControllerAPI.LiveDataReceived += ReceiveLiveData;

            VentProcess();
        }

        /// <summary>
        /// 排气
        /// </summary>
        private void VentProcess()
        {
            // Each Process method sends its command first and assigns the state last, after
            // resetting the start time and progress, so the step's timeout counts from this call.
            SetVent();
            TipText = LanguageHelper.LanguageResource["VentBeforeTest"].ToString();
            _StartTime = DateTime.Now;
            _EndTime = DateTime.Now;
            this.LiveData.ControlExecutinngProgress = 0;
            _TestState = PistonMaintenanceTestState.Vent;
        }

        /// <summary>
        /// 返回动作
        /// </summary>
        private void BoosterReturnProcess()
        {
            SetBoosterReturn();
            TipText = LanguageHelper.LanguageResource["BoosterCylinderReset"].ToString();
            _StartTime = DateTime.Now;
            _EndTime = DateTime.Now;
            this.LiveData.ControlExecutinngProgress = 0;
            _TestState = PistonMaintenanceTestState.BoosterReturn;
        }

        /// <summary>
        /// 向前推进
        /// </summary>
        private void ForwardPushProcess()
        {
            SetForwardPush();
            TipText = LanguageHelper.LanguageResource["BoosterCylinderIsPushingForward"].ToString();
            _StartTime = DateTime.Now;
            _EndTime = DateTime.Now;
            this.LiveData.ControlExecutinngProgress = 0;
            // The consecutive-sample count restarts for each push step, so an earlier step's count
            // never carries over.
            _PushCount = 0;
            _TestState = PistonMaintenanceTestState.ForwardPush;
        }

        /// <summary>
        /// 向后推进
        /// </summary>
        private void ReversePushProcess()
        {
            SetReversePush();
            TipText = LanguageHelper.LanguageResource["BoosterCylinderIsPushingReverse"].ToString();
            _StartTime = DateTime.Now;
            _EndTime = DateTime.Now;
            this.LiveData.ControlExecutinngProgress = 0;
            _PushCount = 0;
            _TestState = PistonMaintenanceTestState.ReversePush;
        }

        /// <summary>
        /// 设置（复位）完气阀动作
        /// </summary>
        private void SetVentProcess()
        {
            SetVent();
            TipText = LanguageHelper.LanguageResource["VentAfterTest"].ToString();
            _StartTime = DateTime.Now;
            _EndTime = DateTime.Now;
            this.LiveData.ControlExecutinngProgress = 0;
            _TestState = PistonMaintenanceTestState.SetVent;
        }

        private void Stop()
        {
            StopTest();
        }

        /// <summary>
        /// 停止
        /// </summary>
        private void StopTest()
        {
            // The state is set to None first, so later samples and timer ticks do nothing. The
            // handler is then detached, the UI is reset, and the controller leaves maintenance
            // mode and returns to measuring. This runs both from the Stop command and from the
            // dispatcher lambdas on timeout or completion.
            _TestState = PistonMaintenanceTestState.None;
            ControllerAPI.LiveDataReceived -= ReceiveLiveData;
            this.LiveData.ControlExecutinngProgress = 0;
            IsInProgress = false;
            TipText = string.Empty;
            ControllerAPI.ExitPistonMaintenance();
            ControllerAPI.SetMeasure();
        }

        /// <summary>
        /// 提示设置
        /// </summary>
        private void RemindSetting()
        {
            // Opens a modal window and ignores its result.
            PistonMaintenanceRemindWindow window = new PistonMaintenanceRemindWindow();
            window.ShowDialog();
        }        

        /// <summary>
        /// While a test runs, leaving asks for confirmation; on yes it stops the test before
        /// navigating, and on no it stays on the page.
        /// </summary>
        public override void GoBack()
        {
            if (IsInProgress)
            {

                LanguageResource lanResouce = LanguageHelper.LanguageResource;
                QuestionDialog dialog = new QuestionDialog((string)lanResouce["PistonMaintenance"], (string)lanResouce["PistonMaintenanceReturnTip"], "", "");
                bool? res = dialog.ShowDialog();
                // res.Value is read directly, so the dialog must return true or false rather than
                // null.
                if (res.Value)
                {
                    StopTest();
                    base.GoBack();
                }
            }
            else
            {
                base.GoBack();
            }
        }
        /// <summary>
        /// Uses the same confirmation and stop order as GoBack, but goes to the home page.
        /// </summary>
        public override void GoHomepage()
        {
            if (IsInProgress)
            {
                LanguageResource lanResouce = LanguageHelper.LanguageResource;
                QuestionDialog dialog = new QuestionDialog((string)lanResouce["PistonMaintenance"], (string)lanResouce["PistonMaintenanceReturnTip"], "", "");
                bool? res = dialog.ShowDialog();
                if (res.Value)
                {
                    StopTest();
                    base.GoHomepage();
                }
            }
            else
            {
                base.GoHomepage();
            }
        }
    }
}
