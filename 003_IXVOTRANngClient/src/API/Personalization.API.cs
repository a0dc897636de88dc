using System;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngComm.BusinessModel;
using IXVOTRA.NngComm.BusinessModel.SysData;

namespace IXVOTRA.NngClient.API
{
    /// <summary>
    /// Especially, only used in Driver
    /// and the function shouldn't be called directly, must call through PersonalizationAPI only
    /// </summary>
    public static class PersonalizationAPI
    {
        /// <summary>
        /// Get volume data
        /// </summary>
        /// <returns>MaxVolume, MinVolume, Volume</returns>
        public static NngVolumeInfo GetVolumeInfo()
        {
            // The reply is read as an NngVolumeInfo whose Min and Max give the range that
            // SetVolumeValue expects.
            var msg = ReqClient.SendAndReceive(MethodName.GetVolumeInfo);
            var volumeData = msg.GetNngModel<NngVolumeInfo>();
            return volumeData;
        }

        /// <summary>
        /// Set volume value
        /// </summary>
        /// <param name="volumeValue">volume value</param>
        /// <returns>true:set volume success   false:set volume fail</returns>
        public static bool SetVolumeValue(int volumeValue)
        {
            // The value is sent as given and is not clamped here, so callers should keep it within
            // the Min/Max that GetVolumeInfo reports.
            var model = new NngIntgerModel { IntgerValue = volumeValue };
            var msg = ReqClient.SendAndReceive(MethodName.SetVolume, model);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        /// <summary>
        /// Set touch tone enable value
        /// </summary>
        /// <param name="enable">true:enable touch tone   false:disable touch tone</param>
        /// <returns>true:set touch tone enable success false:set touch tone enable fail</returns>
        public static bool SetTouchToneEnable(bool enable)
        {
            // Each tone setter sends one request for one tone, and the reply decides success;
            // nothing is cached on the client.
            var model = new NngBooleanModel { BooleanValue = enable };
            var msg = ReqClient.SendAndReceive(MethodName.SetTouchToneEnable, model);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        /// <summary>
        /// Set prompt tone enable
        /// </summary>
        /// <param name="enable">true:enable prompt tone false:disable prompt tone</param>
        /// <returns>true:set prompt tone enable success false:set prompt tone enable fail </returns>
        public static bool SetPromptToneEnable(bool enable)
        {
            var model = new NngBooleanModel { BooleanValue = enable };
            var msg = ReqClient.SendAndReceive(MethodName.SetPromptToneEnable, model);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        /// <summary>
        /// Set overrange tone enable
        /// </summary>
        /// <param name="enable">true:eneable overrange tone false:disable overrange tone</param>
        /// <returns>true:set overrange tone enable success false:set overrange tone enable fail</returns>
        public static bool SetOverrangeToneEnable(bool enable)
        {
            var model = new NngBooleanModel { BooleanValue = enable };
            var msg = ReqClient.SendAndReceive(MethodName.SetOverrangeToneEnable, model);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        /// <summary>
        /// Set pressure switch tone enable
        /// </summary>
        /// <param name="enable">true:enable pressure switch tone false:disable pressure switch tone</param>
        /// <returns>true:set pressure switch tone enable success false:set pressure switch tone enable fail</returns>
        public static bool SetPressureSwitchToneEnable(bool enable)
        {
            var model = new NngBooleanModel { BooleanValue = enable };
            var msg = ReqClient.SendAndReceive(MethodName.SetPressureSwitchToneEnable, model);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        /// <summary>
        /// Get current NNG DateTime: include NngSystemTime and NngSystemDate
        /// </summary>
        /// <returns>NNG DateTime</returns>
        public static DateTime GetNngDateTimeNow()
        {
            // MinValue is returned when either reply is missing, so callers must treat it as "no
            // controller time" rather than a real date.
            var dt = DateTime.MinValue; 
            // Time and date come from two separate requests, so one call costs two round trips.
            var time   = GetSystemTime();
            var date = GetSystemDate();
            if(time!=null && date!=null)
            {
                // The DateTime constructor throws ArgumentOutOfRangeException if the controller
                // reports a field outside the calendar range, for example month 13 or day 31 in
                // April.
                dt = new DateTime(date.Year, date.Month, date.Day,
                time.Hour, time.Minute, time.Second);
            }
            return dt;
        }

        /// <summary>
        /// Get date time format
        /// </summary>
        /// <returns>date time format</returns>
        public static NngDateTimeFormat GetDateTimeFormat()
        {
            var msg = ReqClient.SendAndReceive(MethodName.GetDateTimeFormat);
            var format = msg.GetNngModel<NngDateTimeFormat>();
            return format;
        }

        /// <summary>
        /// Set date time format
        /// </summary>
        /// <param name="format">date time format</param>
        public static bool SetDateTimeFormat(NngDateTimeFormat format)
        {
            // A null format returns false without sending a request.
            if(format!=null)
            {
                var msg = ReqClient.SendAndReceive(MethodName.SetDateTimeFormat, format);
                // Success here is the reply's IsOK flag, not AnalyzeBooleanMsg as in the volume
                // and tone setters.
                return msg.IsOK;
            }
            return false;
        }

        /// <summary>
        /// Set system date
        /// </summary>
        /// <param name="date">system date</param>
        /// <returns>true:set system date success false:set system date fail</returns>
        public static bool SetSystemDate(NngSystemDate date)
        {
            // A null date returns false and sends nothing. Success is judged by IsOK, as in
            // SetDateTimeFormat.
            if(date!=null)
            {
                var msg = ReqClient.SendAndReceive(MethodName.SetSystemDate, date);
                return msg.IsOK;
            }
            return false;
        }

        /// <summary>
        /// Get system date
        /// </summary>
        /// <returns>system date</returns>
        public static NngSystemDate GetSystemDate()
        {
            var date = ReqClient.SendAndReceive(MethodName.GetSystemDate).GetNngModel<NngSystemDate>();
            return date;
        }

        /// <summary>
        /// Set system Time
        /// </summary>
        /// <param name="time">system time</param>
        /// <returns>true:set system time success false:set system time fail</returns>
        public static bool SetSystemTime(NngSystemTime time)
        {
            // A null time returns false and sends nothing. Setting date and time takes two
            // separate calls.
            if (time != null)
            {
                var msg = ReqClient.SendAndReceive(MethodName.SetSystemTime, time);
                return msg.IsOK;
            }
            return false;
        }

        /// <summary>
        /// Get system Time
        /// </summary>
        /// <returns>system time</returns>
        public static NngSystemTime GetSystemTime()
        {
            var time = ReqClient.SendAndReceive(MethodName.GetSystemTime).GetNngModel<NngSystemTime>();
            return time;
        }

        /// <summary>
        /// Get brightness
        /// </summary>
        /// <returns>current brightness</returns>
        public static NngBrightness GetBrightness()
        {
            var msg = ReqClient.SendAndReceive(MethodName.GetBright);
            var bright = msg.GetNngModel<NngBrightness>();
            return bright;
        }

        /// <summary>
        /// Set brightness
        /// </summary>
        /// <returns>true:brightValue success false:brightValue fail</returns>
        public static bool SetBrightness(int brightValue)
        {
            // Brightness is sent as given and is not range-checked here.
            var model = new NngBrightness {BrightValue = brightValue};
            var msg = ReqClient.SendAndReceive(MethodName.SetBright, model);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

    }
}
