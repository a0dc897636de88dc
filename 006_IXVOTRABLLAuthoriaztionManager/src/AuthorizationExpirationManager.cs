/*
 * Tracks up to five authorization deadlines, T0 to T4, in a shared configuration object. Each
 * point keeps its current date, its originally entered Old date and an authorized flag. The code
 * decides when the user must be prompted or asked for a code. Setters and reset methods change the
 * config and save it through MfrConfigManager, and DateTime.MaxValue marks an unset point.
 * Read-only properties rescan the points and today's date each time they are read to derive counts
 * and dates. GetIDCode combines those counts with an HMAC-based code, and GetAuthorizationCode
 * derives the matching answer from an ID code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXVOTRA.ConfigCenter;
using IXVOTRA.ConfigCenter.Config;

namespace IXVOTRA.BLL.AuthoriaztionManager
{
    /// <summary>
    /// 授权码过期管理流程
    /// ①授权码过期前1天提示用户（过期提前提示天数在配置文件里可配置）进入到授权页面
    /// 优化：
    /// ①授权信息使用configM模块来保存，不用使用内存字典
    /// ②时间节点支持单次设置和重置 或 单个时间点的延后提示
    /// ③支持重复设置非重复时间节点
    /// </summary>
    public class AuthorizationExpirationManager
    {
        /// <summary>
        /// 线程锁
        /// </summary>
        private static object locker = new object();
        /// <summary>
        /// 单例实体
        /// </summary>
        private static AuthorizationExpirationManager _Entity = null;
        /// <summary>
        /// 单例实体
        /// </summary>
        public static AuthorizationExpirationManager Entity
        {
            get
            {
                // Double-checked locking: the outer check skips the lock once the instance exists,
                // and the inner check stops two threads that both saw null from building two
                // instances.
                if (_Entity == null)
                {
                    lock (locker)
                    {
                        if (_Entity == null)
                        {
                            _Entity = new AuthorizationExpirationManager();
                        }
                    }
                }
                return _Entity;
            }
        }
        /// <summary>
        /// 是否启用
        /// </summary>
        public bool Enable
        {
            // Reads and writes go straight to the shared config entity; the setter does not save
            // the config.
            get { return AuthorizationExpirationConfig.Entity.Enable; }
            set { AuthorizationExpirationConfig.Entity.Enable = value; }
        }
        /// <summary>
        /// 5个时间点的集合
        /// </summary>
        public List<DateTime> dtList = new List<DateTime>();
        /// <summary>
        /// 构造函数
        /// </summary>
        private AuthorizationExpirationManager()
        {
            // Takes a one-time snapshot of the five configured points. Within this class only the
            // list's Count (5) is read later, as a loop bound, so these dates are not updated when
            // the points change.
            dtList.Clear();
            dtList.Add(AuthorizationExpirationConfig.Entity.T0);
            dtList.Add(AuthorizationExpirationConfig.Entity.T1);
            dtList.Add(AuthorizationExpirationConfig.Entity.T2);
            dtList.Add(AuthorizationExpirationConfig.Entity.T3);
            dtList.Add(AuthorizationExpirationConfig.Entity.T4);
        }
        /// <summary>
        /// 析构函数
        /// </summary>
        ~AuthorizationExpirationManager()
        {
        }
        /// <summary>
        /// 系统设置时间修改 事件处理函数
        /// </summary>
        /// <param name="info"></param>
        public void OnDateTimeSettingChanged_Handler(IXVOTRA.NngComm.BusinessModel.SysData.NngSystemDateChange info)
        {
            // Only the calendar-day difference counts. Moving the clock from the 10th at 23:00 to
            // the 13th at 01:00 gives res.Days = 3, and every set point moves 3 days later, so it
            // keeps its distance from the new today.
            var res = new DateTime(info.NewSystemDate.Year, info.NewSystemDate.Month, info.NewSystemDate.Day) - new DateTime(info.OldSystemDate.Year, info.OldSystemDate.Month, info.OldSystemDate.Day);

            for (int i = 0; i < dtList.Count(); i++)
            {
                // Unset points hold MaxValue, and skipping them keeps AddDays from going past
                // MaxValue. Old values are not touched, so they keep the dates as first entered.
                if (!IsInvalidDateTime(GetDateByNumber(i)))
                {
                    // Each SetDateAdd saves the whole config, so one clock change can save up to
                    // five times.
                    SetDateAdd(i, res.Days);
                }
            }
        }
        /// <summary>
        /// 获取第几个时间点：T0:0、T1:1、T2:2、T3:3、T4:4
        /// </summary>
        public DateTime GetDateByNumber(int number)
        {
            // Numbers outside 0..4 fall to the default branch and return MaxValue, which the other
            // members treat as an unset point. Loops that run up to dtList.Count (index 5) rely on
            // this.
            DateTime res = DateTime.MaxValue;
            switch (number)
            {
                case 0:
                    res = AuthorizationExpirationConfig.Entity.T0;
                    break;
                case 1:
                    res = AuthorizationExpirationConfig.Entity.T1;

                    break;
                case 2:

                    res = AuthorizationExpirationConfig.Entity.T2;
                    break;
                case 3:

                    res = AuthorizationExpirationConfig.Entity.T3;
                    break;
                case 4:

                    res = AuthorizationExpirationConfig.Entity.T4;
                    break;
                default:
                    break;
            }
            return res;
        }
        /// <summary>
        /// 获取第几个时间点的原始值，用于TotalCount
        /// </summary>
        public DateTime GetOldDateByNumber(int number)
        {
            // The Old value keeps the date as entered and is not moved by SetDateAdd. The counts,
            // Max_Reach and Min_RemindBefore read it, and out-of-range numbers give MaxValue.
            DateTime res = DateTime.MaxValue;
            switch (number)
            {
                case 0:
                    res = AuthorizationExpirationConfig.Entity.T0_Old;
                    break;
                case 1:
                    res = AuthorizationExpirationConfig.Entity.T1_Old;

                    break;
                case 2:

                    res = AuthorizationExpirationConfig.Entity.T2_Old;
                    break;
                case 3:

                    res = AuthorizationExpirationConfig.Entity.T3_Old;
                    break;
                case 4:

                    res = AuthorizationExpirationConfig.Entity.T4_Old;
                    break;
                default:
                    break;
            }
            return res;
        }
        /// <summary>
        /// 设置单个时间点
        /// </summary>
        /// <param name="number">第几个时间</param>
        /// <param name="date">设置时间 只精确到天</param>
        public void SetDateByNumber(int number, DateTime date)
        {
            // Writes the current and Old value together and clears the authorized flag, so a point
            // that is set again must be authorized again. The reset methods pass MaxValue here.
            switch (number)
            {
                case 0:
                    AuthorizationExpirationConfig.Entity.T0 = date;
                    AuthorizationExpirationConfig.Entity.T0_Old = date;
                    AuthorizationExpirationConfig.Entity.IsAuthorized_T0 = false;
                    break;
                case 1:
                    AuthorizationExpirationConfig.Entity.T1 = date;
                    AuthorizationExpirationConfig.Entity.T1_Old = date;
                    AuthorizationExpirationConfig.Entity.IsAuthorized_T1 = false;

                    break;
                case 2:

                    AuthorizationExpirationConfig.Entity.T2 = date;
                    AuthorizationExpirationConfig.Entity.T2_Old = date;
                    AuthorizationExpirationConfig.Entity.IsAuthorized_T2 = false;
                    break;
                case 3:
                    AuthorizationExpirationConfig.Entity.T3 = date;
                    AuthorizationExpirationConfig.Entity.T3_Old = date;
                    AuthorizationExpirationConfig.Entity.IsAuthorized_T3 = false;

                    break;
                case 4:

                    AuthorizationExpirationConfig.Entity.T4 = date;
                    AuthorizationExpirationConfig.Entity.T4_Old = date;
                    AuthorizationExpirationConfig.Entity.IsAuthorized_T4 = false;
                    break;
                default:
                    break;
            }

            // Saves the whole config entity after every call, even for an out-of-range number that
            // changed nothing.
            MfrConfigManager.SetAuthorizationExpirationConfig(AuthorizationExpirationConfig.Entity);
        }
        /// <summary>
        /// 单个时间点增加天数
        /// </summary>
        /// <param name="number">第几个时间</param>
        /// <param name="add">增加的天数</param>
        public void SetDateAdd(int number, int add)
        {
            // Shifts only the current value, and add is negative when the clock moved back.
            // Numbers outside 0..4 change nothing but still save.
            switch (number)
            {
                case 0:
                    AuthorizationExpirationConfig.Entity.T0 = AuthorizationExpirationConfig.Entity.T0.AddDays(add);
                    break;
                case 1:
                    AuthorizationExpirationConfig.Entity.T1 =  AuthorizationExpirationConfig.Entity.T1.AddDays(add);

                    break;
                case 2:

                    AuthorizationExpirationConfig.Entity.T2 = AuthorizationExpirationConfig.Entity.T2.AddDays(add);
                    break;
                case 3:
                    AuthorizationExpirationConfig.Entity.T3 =  AuthorizationExpirationConfig.Entity.T3.AddDays(add);

                    break;
                case 4:

                    AuthorizationExpirationConfig.Entity.T4 =  AuthorizationExpirationConfig.Entity.T4.AddDays(add);
                    break;
            }

            MfrConfigManager.SetAuthorizationExpirationConfig(AuthorizationExpirationConfig.Entity);
        }
        /// <summary>
        /// 设置某个时间点授权未成功的状态
        /// </summary>
        /// <param name="number">第几个时间</param>
        /// <param name="isAuthorized">是否授权 false为未授权</param>
        private void SetDateAuthorizedState(int number, bool isAuthorized)
        {
            switch (number)
            {
                case 0:
                    AuthorizationExpirationConfig.Entity.IsAuthorized_T0 = isAuthorized;
                    break;
                case 1:
                    AuthorizationExpirationConfig.Entity.IsAuthorized_T1 = isAuthorized;

                    break;
                case 2:

                    AuthorizationExpirationConfig.Entity.IsAuthorized_T2 = isAuthorized;

                    break;
                case 3:
                    AuthorizationExpirationConfig.Entity.IsAuthorized_T3 = isAuthorized;

                    break;
                case 4:
                    AuthorizationExpirationConfig.Entity.IsAuthorized_T4 = isAuthorized;
                    break;
                default:
                    break;
            }

            MfrConfigManager.SetAuthorizationExpirationConfig(AuthorizationExpirationConfig.Entity);
        }
        /// <summary>
        /// 获取某个时间点授权状态
        /// </summary>
        /// <param name="number">第几个时间</param>
        /// <returns>授权状态 true为已授权 false为未授权</returns>
        public bool GetDateAuthorizedState(int number)
        {
            // Out-of-range numbers report false (not authorized). Index 5 in the six-step loops
            // therefore passes the flag test, but it fails the due-date tests against MaxValue in
            // IsNeedPassword, Max_Reach and UnauthorizedReachCount.
            bool res = false;
            switch (number)
            {
                case 0:
                    res = AuthorizationExpirationConfig.Entity.IsAuthorized_T0;
                    break;
                case 1:
                    res = AuthorizationExpirationConfig.Entity.IsAuthorized_T1;

                    break;
                case 2:

                    res = AuthorizationExpirationConfig.Entity.IsAuthorized_T2;

                    break;
                case 3:
                    res = AuthorizationExpirationConfig.Entity.IsAuthorized_T3;

                    break;
                case 4:
                    res = AuthorizationExpirationConfig.Entity.IsAuthorized_T4;
                    break;
                default:
                    break;
            }
            return res;
        }
        /// <summary>
        /// 配置后是否需要弹窗确认
        /// true为需要弹窗，false为在后台直接授权
        /// </summary>
        public bool isNeedPrompt
        {
            get
            {
                bool res = false;
                // Example with AdvancePrompt 1: an earliest unauthorized point due tomorrow gives
                // 1 <= 1, so a prompt is needed. One due in three days gives false. An overdue
                // point gives a negative count and also needs a prompt, and with nothing set the
                // count is huge, so no prompt is needed.
                if (AuthorizationExpirationConfig.Entity.Enable)
                {
                    // A non-positive AdvancePrompt is raised to 1 in the in-memory config only; it
                    // is not saved here.
                    if (AuthorizationExpirationConfig.Entity.AdvancePrompt <= 0) AuthorizationExpirationConfig.Entity.AdvancePrompt = 1;
                    //配置后，如果剩余还未授权的时间大于前期提示时间，则后台静默授权
                    if (MinUnauthorizedToPrompt <= AuthorizationExpirationConfig.Entity.AdvancePrompt) res = true;
                }
                return res;
            }
        }
        /// <summary>
        /// 是否需要输入密码来删除信息
        /// </summary>
        public bool IsNeedPassword
        {
            get
            {
                bool res = false;
                if (AuthorizationExpirationConfig.Entity.Enable)
                {
                    //时间未来节点范围为[0,5)，没有设置的时间点节点为MaxValue
                    DateTime dt = DateTime.Today;
                    // True when any unauthorized point is due today or earlier; unset points
                    // (MaxValue) never match.
                    for (int i = 0; i <= 5; i++)
                    {
                        if (GetDateAuthorizedState(i) == false && dt >= GetDateByNumber(i))
                        {
                            res = true;
                            break;
                        }
                    }
                }
                return res;
            }
        }
        /// <summary>
        /// 还有多少天时间节点未授权
        /// </summary>
        public int MinUnauthorizedToPrompt
        {
            get
            {
                // Stored dates are midnight values, so TotalDays is a whole number and the cast
                // truncates toward zero. With no unauthorized point set, MinUnauthorized is
                // MaxValue, and the result is a few million days, which still fits in int.
                DateTime dt2 = DateTime.Today;
                return (int)(MinUnauthorized - dt2).TotalDays;
            }
        }
        /// <summary>
        /// 最小未授权的时间
        /// </summary>
        public DateTime MinUnauthorized
        {
            get
            {
                // Index 5 adds MaxValue through the default branch, so the list is never empty and
                // Min() cannot throw. Authorized points are left out even when they are earlier.
                List<DateTime> dtList2 = new List<DateTime>();
                //时间未来节点范围为[0,5)，没有设置的时间点节点为MaxValue
                for (int i = 0; i <= 5; i++)
                {
                    if (GetDateAuthorizedState(i) == false)
                    {
                        dtList2.Add(GetDateByNumber(i));
                    }
                }
                return dtList2.Min();
            }
        }
        /// <summary>
        /// 最需要提示的那个过期时间，取最大值
        /// </summary>
        public DateTime Max_Reach
        {
            get
            {
                // Collects unauthorized points already due today or earlier and returns the latest
                // of their Old dates. Due points with Old dates on the 1st and 5th give the 5th,
                // and MaxValue means nothing is due.
                List<DateTime> dt2List = new List<DateTime>();
                DateTime dtToday = DateTime.Today;
                for (int i = 0; i <= dtList.Count; i++)
                {
                    if (GetDateAuthorizedState(i) == false && dtToday >= GetDateByNumber(i))
                    {
                        dt2List.Add(GetOldDateByNumber(i));
                    }
                }
                if (dt2List.Count > 0 ) return dt2List.Max();
                return DateTime.MaxValue;
            }
        }
        /// <summary>
        /// 时间节点个数
        /// </summary>
        public int TotalCount
        {
            get
            {
                int res = 0;
                //时间未来节点范围为[0,5)，没有设置的时间点节点为MaxValue
                for (int i = 0; i <= (dtList.Count); i++)
                {
                    // A point counts as configured when its Old date is not the MaxValue marker.
                    // Index 5 never counts, so the result is 0 to 5.
                    if (IsInvalidDateTime(GetOldDateByNumber(i)) == false)
                    {
                        res++;
                    }
                }
                return res;
            }
        }
        /// <summary>
        /// 授权个数
        /// </summary>
        public int AuthorizeCount
        {
            get
            {
                int res = 0;
                //时间未来节点范围为[0,5)，没有设置的时间点节点为MaxValue
                for (int i = 0; i <= (dtList.Count); i++)
                {
                    // Needs both the flag and a configured Old date, so an authorized flag on an
                    // unset point is ignored.
                    if (GetDateAuthorizedState(i) == true && IsInvalidDateTime(GetOldDateByNumber(i)) == false)
                    {
                        res++;
                    }
                }
                return res;
            }
        }
        /// <summary>
        /// 未授权但已过期的日期（需要输入密码授权）
        /// </summary>
        public int UnauthorizedReachCount
        {
            get
            {
                int res = 0;
                DateTime dt2 = DateTime.Today;
                //时间未来节点范围为[0,5)，没有设置的时间点节点为MaxValue
                for (int i = 0; i <= (dtList.Count); i++)
                {
                    // Counts unauthorized points due today or earlier. It uses the opposite flag
                    // from AuthorizeCount, so the two sums stay within 0..5 and fit one decimal
                    // digit in GetIDCode.
                    if (GetDateAuthorizedState(i) == false && dt2 >= GetDateByNumber(i))
                    {
                        res++;
                    }
                }
                return res;
            }
        }
        /// <summary>
        /// 未授权的日期（授权码与字段）
        /// </summary>
        public int UnauthorizedPromptCount
        {
            get
            {
                int res = 0;
                //时间未来节点范围为[0,5)，没有设置的时间点节点为MaxValue
                for (int i = 0; i <= (dtList.Count); i++)
                {
                    // Counts points whose current date equals the earliest unauthorized date,
                    // whatever their own flag. When that date is MaxValue, unset points and index
                    // 5 match too.
                    if (GetDateByNumber(i) == MinUnauthorized) res++;
                }
                return res;
            }
        }
        /// <summary>
        /// 提前某天要提示的时间，取最小值
        /// </summary>
        private DateTime Min_RemindBefore
        {
            get
            {
                List<DateTime> dt2List = new List<DateTime>();
                DateTime dtToday = DateTime.Today;
                for (int i = 0; i <= dtList.Count; i++)
                {
                    // Picks unauthorized points due after today but within AdvancePrompt days.
                    // With AdvancePrompt 3 on the 10th, points on the 11th to 13th qualify, and
                    // the earliest Old date among them is returned, or MaxValue if none.
                    if (GetDateAuthorizedState(i) == false && dtToday.AddDays(AuthorizationExpirationConfig.Entity.AdvancePrompt) >= GetDateByNumber(i)&&dtToday<GetDateByNumber(i))
                    {
                        dt2List.Add(GetOldDateByNumber(i));
                    }
                }
                if (dt2List.Count > 0)  return dt2List.Min();
                return DateTime.MaxValue;
            }
        }
        //授权日期时间相同时，授一个即可
        /// <summary>
        /// 需要授权的那个时间节点
        /// 授权方式有，授权码和密码
        /// </summary>
        public DateTime Need_DateTime
        {
            get
            {
                // Overdue points take priority over upcoming ones; each read of Max_Reach rescans
                // the config.
                if (Max_Reach != DateTime.MaxValue)
                {
                    return Max_Reach;
                }
                return Min_RemindBefore;
            }
        }
        /// <summary>
        /// 授权相同时间点
        /// </summary>
        /// <param name="date"></param>
        public void AuthorizeSameDate(DateTime date)
        {
            //时间未来节点范围为[0,5)，没有设置的时间点节点为MaxValue
            for (int i = 0; i <= (dtList.Count); i++)
            {
                // Uses exact DateTime equality, including time of day, so pass a date-only value
                // like those SetSingleDate stores. Every point sharing the date is authorized,
                // each with its own save.
                if (GetDateByNumber(i) == date) SetDateAuthorizedState(i, true);
            }
        }
        /// <summary>
        /// 授权某天之前所设置的时间点节点
        /// </summary>
        public void AuthorizeRemindDate()
        {
            DateTime dtToday = DateTime.Today;
            for (int i = 0; i <= (dtList.Count); i++)
            {
                // Marks every point due today or earlier as authorized, whatever its previous
                // flag.
                if (dtToday >= GetDateByNumber(i))
                {
                    SetDateAuthorizedState(i, true);
                }
            }
        }
        /// <summary>
        /// 只授权最小值
        /// </summary>
        public void AuthorizePromptDate()
        {
            // If anything is overdue, all due points are authorized at once. Otherwise the loop
            // marks only the first unauthorized point equal to the earliest unauthorized date, and
            // the break leaves later points with that same date unauthorized.
            if (UnauthorizedReachCount > 0) AuthorizeRemindDate();
            else
            {
                for (int i = 0; i < (dtList.Count); i++)
                {
                    if (GetDateAuthorizedState(i) == false && MinUnauthorized >= GetDateByNumber(i))
                    {
                        SetDateAuthorizedState(i, true);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// 设置一个时间点
        /// </summary>
        /// <param name="number">第几个时间点</param>
        /// <param name="date">时间值</param>
        /// <returns>true为成功，false为失败</returns>
        public bool SetSingleDate(int number, DateTime date)
        {
            // Returns true on every call. Cutting off the time of day lets the equality checks in
            // AuthorizeSameDate and ResetSameDate match. Setting the same point again overwrites
            // it and clears its flag.
            bool res = true;
            //只精确到天
            DateTime dg = new DateTime(date.Year, date.Month, date.Day);
            //允许重复设置
            SetDateByNumber(number, dg);
            return res;
        }
        /// <summary>
        /// 重置某开始时间相同的节点
        /// </summary>
        public void ResetSameDate(DateTime date)
        {
            //时间未来节点范围为[0,5)，没有设置的时间点节点为MaxValue
            for (int i = 0; i <= (dtList.Count); i++)
            {
                // Stores MaxValue in both the current and Old value and clears the flag, which
                // takes the point out of every count.
                if (GetDateByNumber(i) == date) SetDateByNumber(i, DateTime.MaxValue);
            }
        }
        /// <summary>
        /// 重置提示时间、或某天以前时间
        /// </summary>
        public void ResetRemindDate()
        {
            DateTime dtToday = DateTime.Today;
            for (int i = 0; i <= (dtList.Count); i++)
            {
                // Resets every point due today or earlier, whether authorized or not.
                if (dtToday >= GetDateByNumber(i))
                {
                    SetDateByNumber(i, DateTime.MaxValue);
                }
            }
        }
        /// <summary>
        /// 重置某个节点时间
        /// </summary>
        public void ResetSingleDate(int number)
        {
            // Resets one index; an out-of-range number changes nothing but still saves.
            SetDateByNumber(number, DateTime.MaxValue);
        }
        /// <summary>
        /// 重置全部节点时间
        /// </summary>
        public void ResetAllDate()
        {
            // Runs six times; index 5 changes nothing but still causes a save.
            for (int i = 0; i <= (dtList.Count); i++)
            {
                SetDateByNumber(i, DateTime.MaxValue);
            }
        }

        /// <summary>
        /// 获取识别码
        /// </summary>
        /// <param name="isExpire">是否为过期取值，否则时最近到期的那个值</param>
        /// <returns>返回8位识别码</returns>
        public string GetIDCode(bool isExpire, string sn, string mainModel)
        {
            // Computes a 6-digit HOTP value keyed by mainModel over the serial number plus
            // Max_Reach as short-date text. The text follows the current culture's date format and
            // changes with which overdue point is latest.
            int hotp = HOTPAlgorithm.GenerateOTPCode(sn + Max_Reach.ToShortDateString(), mainModel, 6);
            // Appends two digits: the tens digit is the authorized count plus the overdue or
            // prompt count, and the units digit is TotalCount. Example: hotp 123456,
            // AuthorizeCount 1, UnauthorizedReachCount 2 and TotalCount 4 give 12345600 + 30 + 4 =
            // 12345634.
            if (isExpire) hotp = hotp * 100 + (AuthorizeCount + UnauthorizedReachCount) * 10 + TotalCount;
            else hotp = hotp * 100 + (AuthorizeCount + UnauthorizedPromptCount) * 10 + TotalCount;
            // D8 pads with leading zeros; hotp 1234 with the same counts gives 123434, shown as
            // 00123434.
            return hotp.ToString("D8");
        }
        /// <summary>
        /// 授权码生成
        /// </summary>
        /// <param name="idCode">idCode</param>
        /// <returns></returns>
        public string GetAuthorizationCode(string idCode)
        {
            // The text serves as both message and key. The int overload matches this one only when
            // the string equals the int's plain ToString form, so "00123434" and 123434 give
            // different codes.
            return HOTPAlgorithm.GenerateOTPCode(idCode, idCode, 8).ToString("D8");
        }
        /// <summary>
        /// 授权码生成
        /// </summary>
        /// <param name="idCode">idCode</param>
        /// <returns></returns>
        public string GetAuthorizationCode(int idCode)
        {
            string t1 = idCode.ToString();
            return HOTPAlgorithm.GenerateOTPCode(t1, t1, 8).ToString("D8");
        }
        /// <summary>
        /// 是否为默认时间
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        public bool IsInvalidDateTime(DateTime date)
        {
            // Only the date part is compared, so any time on the same calendar day as
            // DateTime.MaxValue counts as the unset marker.
            if (date.Year == DateTime.MaxValue.Year && date.Month == DateTime.MaxValue.Month && date.Day == DateTime.MaxValue.Day)
            {
                return true;
            }
            else return false;
        }
    }
}
