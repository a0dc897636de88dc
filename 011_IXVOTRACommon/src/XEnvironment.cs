/*
 * Holds the process-wide system status as static state, records the previous status, and raises an
 * event on each real change. A fixed priority table lets callers compare two statuses: lower
 * numbers win, and any status missing from the table ranks with Normal at 100.
 */
using IXVOTRA.Common.Enum;
using static IXVOTRA.Common.XEnvironment;

namespace IXVOTRA.Common
{
    public static class XEnvironment
    {
        private static SystemStatus _SystemStatus = SystemStatus.Normal;
        /// <summary>
        /// Filled only by the static constructor; statuses with equal values share a priority, such
        /// as the five test and run modes at 21.
        /// </summary>
        private static Dictionary<SystemStatus, int> _SystemStatusPriorityDic = new Dictionary<SystemStatus, int>();

        public static SystemStatus LastSystemStatus { get; set; } = SystemStatus.Normal;

        static XEnvironment()
        {
            _SystemStatus = SystemStatus.Normal;
            //数值越小,优先级越大
            _SystemStatusPriorityDic[SystemStatus.Initializing] = 6;
            _SystemStatusPriorityDic[SystemStatus.PowerOnSelfTest] = 7;
            _SystemStatusPriorityDic[SystemStatus.FrontDoorOpen] = 8;

            _SystemStatusPriorityDic[SystemStatus.Diagnosing] = 21;
            _SystemStatusPriorityDic[SystemStatus.SwitchAutoTest] = 21;
            _SystemStatusPriorityDic[SystemStatus.AutoStep] = 21;
            _SystemStatusPriorityDic[SystemStatus.LeakTest] = 21;
            _SystemStatusPriorityDic[SystemStatus.ProgramTest] = 21;

            _SystemStatusPriorityDic[SystemStatus.Normal] = 100;
            
        }

        public delegate void OnSystemStatusChangedEventHandler(SystemStatus newStatus);
        public static event OnSystemStatusChangedEventHandler OnSystemStatusChangedEvent = null;

        public static SystemStatus SystemStatus
        {
            get => _SystemStatus; 
            set
            {
                // Assigning the current value does nothing, so LastSystemStatus is kept and no
                // event fires. Handlers run synchronously on the setter's thread after both fields
                // are updated.
                if (_SystemStatus != value)
                {
                    LastSystemStatus = _SystemStatus;
                    _SystemStatus = value;
                    OnSystemStatusChangedEvent?.Invoke(_SystemStatus);
                }
            }
        }


        /// <summary>
        /// 0:优先级相同 1:第一个状态优先级高 -1:第一个状态优先级低
        /// </summary>
        /// <param name="firstStatus"></param>
        /// <param name="secondStatus"></param>
        /// <returns></returns>
        public static int CompareStatusPriority(SystemStatus firstStatus, SystemStatus secondStatus)
        {
            int defalutPriority = 100;
            if (!XEnvironment._SystemStatusPriorityDic.TryGetValue(firstStatus, out int first)) first = defalutPriority;
            if (!XEnvironment._SystemStatusPriorityDic.TryGetValue(secondStatus, out int second)) second = defalutPriority;
            // For example, (Initializing, AutoStep) gives 6 < 21, so 1; (AutoStep, LeakTest) gives
            // 21 = 21, so 0; an unlisted status against Normal gives 0.
            if (first < second) return 1;
            else if (first > second) return -1;
            else return 0;
        }

    }
}
