/*
 * Holds the authorization-expiration settings as one lazily loaded shared instance, and defines
 * RemindTime, the reminder value used for module calibration reminders. The first read of Entity
 * loads the instance through MfrConfigManager under a lock, and later reads return the cached
 * object. Callers then read and write the enable flag, the prompt lead time, five authorization
 * flags and five current/previous date pairs directly. RemindTime stores both a date and a day
 * count but exposes only the one matching its Type, and substitutes a fixed value for the other.
 */
using IXVOTRA.Common;
using IXVOTRA.Common.Enum;
using Newtonsoft.Json.Linq;
using Serilog;
using System;
using Xmas12.DotNetEx;

namespace IXVOTRA.ConfigCenter.Config
{
    /// <summary>
    /// 授权时效配置类，本类的属性在首次访问时被动查询初始化
    /// </summary>
    public class AuthorizationExpirationConfig
    {
        private static object locker = new object();
        private static AuthorizationExpirationConfig? _Entity = null;
        /// <summary>
        /// 获取单例对象
        /// </summary>
        /// <returns></returns>
        public static AuthorizationExpirationConfig Entity
        {
            get
            {
                // The unlocked null check skips the lock on every read after the first load; the
                // second check inside the lock stops two threads that both saw null from loading
                // twice.
                if (_Entity == null)
                {
                    lock (locker)
                    {
                        if (_Entity == null)
                        {                            
                            // If the manager returns null, _Entity stays null and the next read of
                            // Entity attempts the load again.
                            _Entity = MfrConfigManager.GetAuthorizationExpirationConfig();
                        }
                    }
                 }
                return _Entity;

            }
        }

        private static readonly string Authorization_Setting = "Authorization_Setting";  // 授权配置的JSON Key值

        public bool Enable
        {
            get => _Enable;
            // Like every setter in this class, it assigns only when the value differs and triggers
            // nothing else, so setting an equal value is a no-op.
            set
            {
                if (_Enable != value)
                {
                    _Enable = value;
                }
            }
        }

        /// <summary>
        /// A count of days, defaulting to 7; no range check is applied, so zero or negative values
        /// are stored as given.
        /// </summary>
        public int AdvancePrompt
        {
            get => _AdvancePrompt;
            set
            {
                if (_AdvancePrompt != value)
                {
                    _AdvancePrompt = value;
                }
            }
        }

        /// <summary>
        /// The flags T0 to T4 share their suffixes with the date pairs below, but this class
        /// enforces no link between a flag and its dates; all five start false.
        /// </summary>
        public bool IsAuthorized_T0
        {
            get => _IsAuthorized_T0;
            set
            {
                if (_IsAuthorized_T0 != value)
                {
                    _IsAuthorized_T0 = value;
                }
            }
        }

        public bool IsAuthorized_T1
        {
            get => _IsAuthorized_T1;
            set
            {
                if (_IsAuthorized_T1 != value)
                {
                    _IsAuthorized_T1 = value;
                }
            }
        }

        public bool IsAuthorized_T2
        {
            get => _IsAuthorized_T2;
            set
            {
                if (_IsAuthorized_T2 != value)
                {
                    _IsAuthorized_T2 = value;
                }
            }
        }


        public bool IsAuthorized_T3
        {
            get => _IsAuthorized_T3;
            set
            {
                if (_IsAuthorized_T3 != value)
                {
                    _IsAuthorized_T3 = value;
                }
            }
        }

        public bool IsAuthorized_T4
        {
            get => _IsAuthorized_T4;
            set
            {
                if (_IsAuthorized_T4 != value)
                {
                    _IsAuthorized_T4 = value;
                }
            }
        }


        /// <summary>
        /// Each Tn has a Tn_Old companion; the class itself never copies one into the other.
        /// </summary>
        public DateTime T0
        {
            get => _T0;
            set
            {
                if (_T0 != value)
                {
                    _T0 = value;
                }
            }
        }

        public DateTime T0_Old
        {
            get => _T0_Old;
            set
            {
                if (_T0_Old != value)
                {
                    _T0_Old = value;
                }

            }
        }
        public DateTime T1
        {
            get => _T1;
            set
            {
                if (_T1 != value)
                {
                    _T1 = value;
                }
            }
        }

        public DateTime T1_Old
        {
            get => _T1_Old;
            set
            {
                if (_T1_Old != value)
                {
                    _T1_Old = value;
                }
            }
        }

        public DateTime T2
        {
            get => _T2;
            set
            {
                if (_T2 != value)
                {
                    _T2 = value;
                }
            }
        }

        public DateTime T2_Old
        {
            get => _T2_Old;
            set
            {
                if (_T2_Old != value)
                {
                    _T2_Old = value;
                }
            }
        }

        public DateTime T3
        {
            get => _T3;
            set
            {
                if (_T3 != value)
                {
                    _T3 = value;
                }
            }
        }

        public DateTime T3_Old
        {
            get => _T3_Old;
            set
            {
                if (_T3_Old != value)
                {
                    _T3_Old = value;
                }
            }
        }

        public DateTime T4
        {
            get => _T4;
            set
            {
                if (_T4 != value)
                {
                    _T4 = value;
                }
            }
        }

        public DateTime T4_Old
        {
            get => _T4_Old;
            set
            {
                if (_T4_Old != value)
                {
                    _T4_Old = value;
                }
            }
        }


        /// <summary>
        /// Public and parameterless, so instances other than Entity can be created, and they start
        /// from the field defaults below.
        /// </summary>
        public AuthorizationExpirationConfig() { }

        private bool _Enable = false;  // 授权时效功能是否开启
        private int _AdvancePrompt = 7; // 设置多少天前开始显示 授权时效提示
        private bool _IsAuthorized_T0 = false;  // 用户权限已开启
        private bool _IsAuthorized_T1 = false;
        private bool _IsAuthorized_T2 = false;
        private bool _IsAuthorized_T3 = false;
        private bool _IsAuthorized_T4 = false;

        /// <summary>
        /// All ten dates default to DateTime.MaxValue, so adding any positive span to an unset
        /// value, e.g. T0.AddDays(1), throws ArgumentOutOfRangeException, and T0 - DateTime.Now
        /// yields a very large positive span.
        /// </summary>
        private DateTime _T0 = DateTime.MaxValue;
        private DateTime _T0_Old = DateTime.MaxValue;
        private DateTime _T1 = DateTime.MaxValue;
        private DateTime _T1_Old = DateTime.MaxValue;
        private DateTime _T2 = DateTime.MaxValue;
        private DateTime _T2_Old = DateTime.MaxValue;
        private DateTime _T3 = DateTime.MaxValue;
        private DateTime _T3_Old = DateTime.MaxValue;
        private DateTime _T4 = DateTime.MaxValue;
        private DateTime _T4_Old = DateTime.MaxValue;
    }

    /// <summary>
    /// 授权时效提醒配置类，设置内置、外接、ATM-Remote提醒的日期时间
    /// 支持按剩余天数和具体日期两种提醒方式，由Type成员的类型进行控制
    /// </summary>


    public class RemindTime
    {
        public bool Enable { get; set; } = false;
        public IXVOTRA.Common.Enum.RemindType Type { get; set; } = RemindType.FixedDateTime; // 提醒类型

        /// <summary>
        /// Initialized to the construction time; the setter stores any value it is given.
        /// </summary>
        private DateTime remindDate = DateTime.Now;  //提醒的时间,只能是今天以后的日期
        private ushort remindDays = 180;  // 提前X天提示

        /// <summary>
        /// Reads depend on Type: FixedDateTime returns the stored date, while any other type
        /// returns the current time on each read; writes always store, whatever the Type.
        /// </summary>
        public DateTime RemindDate { get => Type == RemindType.FixedDateTime ? remindDate : DateTime.Now; set => remindDate = value; }
        /// <summary>
        /// Mirrors RemindDate: FixedDateTime always reads 180 and any other type reads the stored
        /// count. For example, new RemindTime(30) reads 30 days and DateTime.Now as its date,
        /// whereas a FixedDateTime reminder reads 180 even after RemindDays was set to 30.
        /// </summary>
        public ushort RemindDays { get => Type == RemindType.FixedDateTime ? (ushort)180 : remindDays; set => remindDays = value; }


        public RemindTime()
        {
        }

        /// <summary>
        /// 设置为按日期提醒
        /// </summary>
        /// <param name="remindDate"></param>
        public RemindTime(DateTime remindDate)
        {
            // Because setters ignore Type, the stored day count keeps its 180 default and becomes
            // visible only if Type is later changed to a non-FixedDateTime value.
            Type = RemindType.FixedDateTime;
            this.RemindDate = remindDate;
        }

        /// <summary>
        /// 设置为按剩余天数提醒
        /// </summary>
        /// <param name="remindDays"></param>
        public RemindTime(ushort remindDays)
        {
            // The stored date keeps its construction-time value; while Type is Period, RemindDate
            // reads the current time instead.
            Type = RemindType.Period;
            this.RemindDays = remindDays;
        }
    }
}
