/*
 * Watches the front door on a background thread and runs a caller-supplied routine each time the
 * door opens. Initialize stores the controller and starts the thread only when the board feature
 * enables door checking; Uninitialize signals the thread to stop. Each cycle waits for the
 * door-opened event and counts down OpenWaitingSeconds one second at a time. It then runs
 * OnFrontDoorOpeningTaskMethod with a context that can report stage and progress. Finally it waits
 * for the door to close and switches the controller to measuring. The thread writes ExecuteStage
 * and Progress, and other code reads them.
 */
using IXVOTRA.BLL.Controller.Board;
using IXVOTRA.Common;
using IXVOTRA.Common.Enum;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace IXVOTRA.BLL.Controller
{
    public class FrontDoorManager
    {
        /// <summary>
        /// One instance per process, created on first access; the constructor is private.
        /// </summary>
        private static Lazy<FrontDoorManager> _LazyInstance = new Lazy<FrontDoorManager>(() => new FrontDoorManager());
        public static FrontDoorManager Instance { get => _LazyInstance.Value; }

        /// <summary>
        /// Passed to OnFrontDoorOpeningTaskMethod so the routine can update the manager's stage and
        /// progress. The routine can also wait on ClosedEvents, where index 0 is exit and index 1
        /// is door closed.
        /// </summary>
        public class FrontDoorRunningContext
        {
            public FrontDoorRunningContext(FrontDoorManager mgr, EventWaitHandle[] closedEvents)
            {
                this.Manager = mgr;
                this.ClosedEvents = closedEvents;
            }

            public FrontDoorManager Manager { get; private set; }
            public EventWaitHandle[] ClosedEvents { get; private set; }

            public void SetExecuteStage(FrontDoorExecuteStage executeStage)
            {
                Manager.ExecuteStage = executeStage;
            }

            public int SetProgress(int progress)
            {
                Manager.Progress = progress;
                return Manager.Progress;
            }
        }

        public FrontDoorExecuteStage ExecuteStage { get; private set; } = FrontDoorExecuteStage.None;

        private int _Progress = 0;
        public int Progress { get => _Progress; set => _Progress = value; }

        private int _OpenWaitingSeconds = 10;
        public int OpenWaitingSeconds
        {
            get
            {
                return _OpenWaitingSeconds;
            }
            set
            {
                _OpenWaitingSeconds = value;
            }
        }

        /// <summary>
        /// Must be set before the door opens. If it is null when the routine would run, the cycle
        /// goes straight to OpenFinished.
        /// </summary>
        public Action<FrontDoorRunningContext> OnFrontDoorOpeningTaskMethod = null;

        public bool IsFrontDoorOpened
        {
            get
            {
                // Returns false whenever no controller is set or door checking is off, whatever
                // the board reports.
                if (this.Controller != null &&
                    this.Controller.Feature.FrontDoor_CheckEnable)
                    return this.Controller.Board.IsFrontDoorOpened;
                else
                    return false;
            }
        }

        public bool IgnoreAccumulatorCheckingBeforeFrontDoorClose { get; set; } = false;

        private BaseController Controller { get; set; }

        private FrontDoorManager()
        {
        }

        private Thread _RunningThread = null;
        private bool _ExitFlag = false;
        private ManualResetEvent _ExitThreadEvent = null;
        private bool _Initialized = false;
        private AutoResetEvent _OpenWaitingEvent = null;

        /// <summary>
        /// Runs once, since later calls return while initialized. When door checking is off, the
        /// controller is still stored, but no thread starts and _Initialized stays false, so a
        /// later call can try again.
        /// </summary>
        public void Initialize(BaseController controller)
        {
            if (_Initialized || controller == null)
                return;

            this.Controller = controller;
            if (!this.Controller.Feature.FrontDoor_CheckEnable)
                return;

            _ExitThreadEvent = new ManualResetEvent(false);
            _OpenWaitingEvent = new AutoResetEvent(false);

            if (_RunningThread == null)
            {
                _RunningThread = new Thread(OnRunning);
                _RunningThread.IsBackground = true;
                _RunningThread.Start();
            }

            _Initialized = true;
        }

        public void Uninitialize()
        {
            if (!_Initialized)
                return;

            // Setting both events wakes the thread wherever it waits. During the countdown, the
            // open-waiting event ends the wait. The exit check then sends the loop back to the
            // opened wait, which sees exit and leaves.
            _ExitThreadEvent?.Set();

            _OpenWaitingEvent?.Set();

            if (_RunningThread != null)
            {
                // Waits at most one second for the thread to stop.
                _RunningThread.Join(1000);
                _RunningThread = null;
            }

            _OpenWaitingEvent?.Dispose();
            _OpenWaitingEvent = null;

            _ExitThreadEvent?.Dispose();
            _ExitThreadEvent = null;

            _Initialized = false;

            ExecuteStage = FrontDoorExecuteStage.None;
        }

        private void OnRunning()
        {
            // In openedWaitingEvents, index 0 is the break-waiting event. In openedEvents and
            // closedEvents, index 0 is exit and index 1 is the door event.
            EventWaitHandle[] openedWaitingEvents = new EventWaitHandle[]
            {
                this._OpenWaitingEvent,
                this.Controller.Board.FrontDoor_Event_Closed,
            };
            //监测到前门打开才开始工作
            EventWaitHandle[] openedEvents = new EventWaitHandle[]
            {
                this._ExitThreadEvent,
                this.Controller.Board.FrontDoor_Event_Opened,
            };
            EventWaitHandle[] closedEvents = new EventWaitHandle[]
            {
                this._ExitThreadEvent,
                this.Controller.Board.FrontDoor_Event_Closed,
            };

            while (true)
            {
                if (WaitHandle.WaitAny(openedEvents) == 0)   //退出 
                    break;

                // Clears any BreakOpenedWaiting signal raised before this opening, so an old
                // signal cannot cut the new countdown short.
                _OpenWaitingEvent.Reset();
                ExecuteStage = FrontDoorExecuteStage.None;
                //等待设定的秒数，这个时间不计入流程时间
                OpenWaitingSeconds = this.Controller.Feature.FrontDoor_OpenWaitingTimeSeconds;
                XEnvironment.SystemStatus = Common.Enum.SystemStatus.FrontDoorOpen;
                bool breaked = false;
                for (; OpenWaitingSeconds > 0; OpenWaitingSeconds--)
                {
                    ExecuteStage = FrontDoorExecuteStage.OpenWaiting;

                    // Index 1 means the door closed early: the status is restored and the loop
                    // waits for the next opening. Index 0 ends the countdown early, and the task
                    // still runs unless exit was requested.
                    int index = WaitHandle.WaitAny(openedWaitingEvents, 1000);
                    if (index == 1)  //Closed             
                    {
                        //中断流程等待计时
                        ExecuteStage = FrontDoorExecuteStage.None;
                        XEnvironment.SystemStatus = XEnvironment.LastSystemStatus;
                        breaked = true;
                        break;
                    }
                    if (index == 0)  //Exit Thread Evtent
                    {
                        // openedEvents[0] is the exit event, checked here without waiting.
                        breaked = openedEvents[0].WaitOne(0);
                        break;
                    }
                }

                if (breaked)
                {
                    //中断流程等待计时后，重新操作
                    continue;
                }

                #region 流程            
                ExecuteStage = FrontDoorExecuteStage.OpenVenting;
                Progress = 5;

                // Runs on the thread pool while this thread blocks in Wait. An exception from the
                // routine is rethrown by Wait inside an AggregateException and is not caught in
                // this loop.
                var task = new Task(() =>
                {
                    if (this.OnFrontDoorOpeningTaskMethod != null)
                    {
                        var ctx = new FrontDoorRunningContext(this, closedEvents);
                        OnFrontDoorOpeningTaskMethod(ctx);
                    }
                });
                task.Start();
                task.Wait();
                #endregion

                Progress = 100;
                ExecuteStage = FrontDoorExecuteStage.OpenFinished;

                var startTime = Environment.TickCount64;

                //等待前门关闭
                if (WaitHandle.WaitAny(closedEvents) == 0)
                {
                    //收到 exit 事件，退出线程(放弃关闭事件)
                    break;
                }

                // Runs only after the door-closed event; an exit signal leaves the loop without
                // this call.
                this.Controller.SetMeasure();

                Progress = 0;
                Progress = 100;
                ExecuteStage = FrontDoorExecuteStage.CloseFinished;
            }
            // Reached after an exit signal, and resets the stage for readers.
            ExecuteStage = FrontDoorExecuteStage.None;
        }

        public void BreakOpenedWaiting()
        {
            _OpenWaitingEvent?.Set();
        }

        /// <summary>
        /// Returns true once pressure is at or below 200 kPa in absolute mode, or 100 kPa
        /// otherwise, using a fixed 100 kPa atmosphere. If the condition already holds, it returns
        /// true without waiting. Otherwise it polls every 500 ms, and a signalled event in
        /// waitEvents or reaching timeoutMilliseconds returns false.
        /// </summary>
        public bool WaitVentToFinished(int timeoutMilliseconds, int progressRange, EventWaitHandle[] waitEvents)
        {
            double atm = 100;
            bool isFinished = (this.Controller.IsAbsolute && this.Controller.PressurekPa <= atm + 100) || (!this.Controller.IsAbsolute && this.Controller.PressurekPa <= atm);
            var startTime = System.DateTime.Now;

            double start = this.Progress;

            int spanMilliseconds = 500;
            double pageSize = progressRange / timeoutMilliseconds / spanMilliseconds;

            while (!isFinished)
            {
                var index = WaitHandle.WaitAny(waitEvents, spanMilliseconds);
                // 0x102 is WaitHandle.WaitTimeout, so any other index means one of the events
                // fired.
                if (index != 0x102)
                    return false;

                Progress = (int)(start + pageSize);

                if ((DateTime.Now - startTime).TotalMilliseconds >= timeoutMilliseconds)
                {
                    return false;
                }

                isFinished = (this.Controller.IsAbsolute && this.Controller.PressurekPa <= atm + 100) || (!this.Controller.IsAbsolute && this.Controller.PressurekPa <= atm);
            }
            return true;
        }

        private bool WaitExhaustToFinished(int timeoutMilliseconds, int progressRange, EventWaitHandle[] waitEvents)
        {
            int span = 500;
            var start = this.Progress;
            // Both loops share a budget of timeoutMilliseconds / 500 polls. The first waits for
            // Exhaust status, the second for controller progress 100. A signalled event vents the
            // controller and returns false.
            var expected = timeoutMilliseconds / span;
            int i = 0;
            //等待到初始化完成
            while (this.Controller.Status != ControllerRunningStatus.Exhaust && i++ < expected)
            {
                var index = WaitHandle.WaitAny(waitEvents, span);
                if (index != 0x102)
                {
                    this.Controller.SetVent();
                    return false;
                }
            }
            int scale = this.Controller.ControlExecutingProgress;
            while (this.Controller.Status == ControllerRunningStatus.Exhaust && scale < 100 && i++ < expected)
            {
                var index = WaitHandle.WaitAny(waitEvents, span);
                if (index != 0x102)
                {
                    this.Controller.SetVent();
                    return false;
                }
                scale = this.Controller.ControlExecutingProgress;
                // Maps the controller's percent onto progressRange, capped at start +
                // progressRange. For example, start 5, range 90 and controller progress 50 give 5
                // + 45 = 50.
                int progress = (int)(start + scale * progressRange * 0.01);
                if (progress >= start + progressRange)
                    progress = start + progressRange;
                this.Progress = progress;
            }

            if (i == expected)
                return false;
            return true;
        }
    }
}
