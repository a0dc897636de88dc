/*
 * Backs the device clock settings screen. It shows the current date, time and time zone, and lets
 * the user change the date, time, date format, separator, 12/24-hour mode and zone, or pull the
 * time from an NTP server. The constructor loads the format from PersonalizationAPI, or uses
 * defaults, and mirrors it into UserConfig. It then starts a background loop that polls SystemAPI
 * to refresh Time, Date and CurrentTimeZone until GoBack or GoHomepage cancels the shared token.
 * Format changes reach the bound properties and UserConfig only after the device call returns
 * true, and a date or time set more than 24 hours back goes through a confirm-and-reboot path
 * instead.
 */
using Configuration;
using Framework;
using MaterialDesignThemesBase;
using Microsoft.VisualBasic.Devices;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngComm.BusinessModel.SysData;
using IXVOTRA.UI.Helper;
using IXVOTRA.UI.MasterStyle;
using IXVOTRA.UI.Views;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;

namespace IXVOTRA.UI.ViewModels
{
    public class SystemTimeSettingViewModel : WindowViewModelBase
    {
        /// <summary>
        /// Display format strings; Change24 toggles between the two seconds-bearing forms, and "tt"
        /// adds the AM/PM designator.
        /// </summary>
        private const string _24HourSFormat = "HH:mm:ss";

        private const string _24HourFormat = "HH:mm";

        private const string _12HourSFormat = "hh:mm:ss tt";

        private const string _12HourFormat = "hh:mm tt";

        /// <summary>
        /// Backing field for IsLoadingTimeZone, which is true only while SelectTimeZone builds the
        /// zone list.
        /// </summary>
        private bool _IsLoadingTimeZone = false;

        /// <summary>
        /// Hosts pinged by SynchronizeTime to check reachability before any NTP server is tried; an
        /// answer from either one is enough.
        /// </summary>
        private const string _domesticUrl = "www.baidu.com";

        private const string _abroadUrl = "www.google.com";

        /// <summary>
        /// Shared with the TimeRefresh loop, whose only exit condition is cancellation of this
        /// source.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();

        /// <summary>
        /// 参数 time:300ms
        /// </summary>
        private int _timeRefreshSpan = 300;

        #region 命令

        public ICommand TimePickerCommand
        {
            get;
            private set;
        }

        public ICommand DatePickerCommand
        {
            get;
            private set;
        }

        public ICommand SelectItemCommand
        {
            get;
            private set;
        }

        public ICommand SeparatorCommand
        {
            get;
            private set;
        }

        public ICommand Change24Command
        {
            get;
            private set;
        }

        public ICommand SelectTimeZoneCommand
        {
            get;
            private set;
        }

        public ICommand SynchronizeTimeCommand
        {
            get;
            private set;
        }

        #endregion

        #region 属性

        /// <summary>
        /// 简短格式的日期
        /// </summary>
        private string _DateFormat;

        /// <summary>
        /// A .NET custom date format that literally contains DateSeparator; ExecuteSeparatorCommand
        /// and GetItemsAndSelect rely on that when they replace or strip the separator.
        /// </summary>
        public string DateFormat
        {
            get { return _DateFormat; }
            set { SetProperty(ref _DateFormat, value); }
        }

        private string _Time;

        /// <summary>
        /// Set from the background refresh loop every cycle and from ModifyTime.
        /// </summary>
        public string Time
        {
            get { return _Time; }
            set { SetProperty(ref _Time, value); }
        }

        private bool _Is24;

        /// <summary>
        /// True only when TimeFormat is the 24-hour seconds form; Change24 flips it only after the
        /// device accepts the new format.
        /// </summary>
        public bool Is24
        {
            get { return _Is24; }
            set { SetProperty(ref _Is24, value); }
        }

        private string _Date;

        public string Date
        {
            get { return _Date; }
            set { SetProperty(ref _Date, value); }
        }

        private string _CurrentTimeZone;

        /// <summary>
        /// Holds a display label, which is a key of TimeZoneDic, not a zone code; it is null when
        /// no label maps to the device's zone name.
        /// </summary>
        public string CurrentTimeZone
        {
            get { return _CurrentTimeZone; }
            set { SetProperty(ref _CurrentTimeZone, value); }
        }

        private bool _NTPServerIsConnecting;

        /// <summary>
        /// Re-entry guard for SynchronizeTime, true from the start of a sync attempt until its
        /// worker finishes.
        /// </summary>
        public bool NTPServerIsConnecting
        {
            get { return _NTPServerIsConnecting; }
            set { SetProperty(ref _NTPServerIsConnecting, value); }
        }

        private Dictionary<string, string> _TimeZoneDic;

        /// <summary>
        /// Maps each label (UTC text plus the localized zone name) to the zone code that is passed
        /// to SystemAPI.SetTimeZone and compared with TimeZoneName.
        /// </summary>
        public Dictionary<string, string> TimeZoneDic
        {
            get { return _TimeZoneDic; }
            set { SetProperty(ref _TimeZoneDic, value); }
        }
        /// <summary>
        /// Filled from the JSON file in SynchronizeTime; an empty file leaves the previous
        /// contents.
        /// </summary>
        [DataMember]
        public string[] NTPServerList;

        #endregion

        #region 字段

        private List<ExSeparatorInfo> _Separators;

        public List<ExSeparatorInfo> Separators
        {
            get { return _Separators; }
            set { SetProperty(ref _Separators, value); }
        }

        /// <summary>
        /// Plain auto-property that raises no change notification, unlike the SetProperty-backed
        /// ones.
        /// </summary>
        public string TimeFormat { get; set; }

        public string DateSeparator { get; set; }

        public bool IsLoadingTimeZone
        {
            get { return _IsLoadingTimeZone; }
            set { SetProperty(ref _IsLoadingTimeZone, value); }
        }

        /// <summary>
        /// Holds the same labels as the TimeZoneDic keys, in config order; it sets the dialog order
        /// and the matching order.
        /// </summary>
        public List<string> TimeZoneKeyList { get; set; }

        #endregion

        public SystemTimeSettingViewModel() : base()
        {
            TimePickerCommand = new RelayCommand(ModifyTime);
            DatePickerCommand = new RelayCommand(ModifyDate);
            SelectItemCommand = new RelayCommand(SelectItem);
            Change24Command = new RelayCommand<string>(Change24);
            SeparatorCommand = new RelayCommand<ExSeparatorInfo>(ExecuteSeparatorCommand);
            SelectTimeZoneCommand = new RelayCommand(SelectTimeZone);
            SynchronizeTimeCommand = new RelayCommand(SynchronizeTime);

            // Must be assigned before GetCurrentDateSeparator, which walks this list.
            Separators = SystemConfig.Instance.DateSeparators;

            var setting = PersonalizationAPI.GetDateTimeFormat();
            // When the device returns no setting, the defaults are a slash-separated year-first
            // date, the 24-hour seconds format and "/" as separator.
            if (setting == null)
            {
                DateFormat = "yyyy/MM/dd";
                TimeFormat = _24HourSFormat;
                DateSeparator = "/";
            }
            else
            {
                DateFormat = setting.DateFormat;
                TimeFormat = setting.TimeFormat;
                DateSeparator = setting.DateSeparator;
            }

            // The effective format, default or not, is written back and saved so UserConfig
            // matches the device.
            UserConfig.Instance.DateFormat = DateFormat;
            UserConfig.Instance.TimeFormat = TimeFormat;
            UserConfig.Instance.DateSeparator = DateSeparator;
            UserConfig.Instance.Save();


            // Starts before the zone lists exist; the loop skips zone matching while they are
            // null.
            Task.Run(() => TimeRefresh(cancellationTokenSource));

            // Only the exact HH:mm:ss string counts as 24-hour, so any other stored format leaves
            // Is24 false.
            if (TimeFormat == _24HourSFormat)
            {
                Is24 = true;
            }

            GetCurrentDateSeparator();
            // GetCurrentTimeZone is async void, so the constructor returns before the zone lists
            // and CurrentTimeZone are set.
            GetCurrentTimeZone();
        }

        public override void GoBack()
        {
            // Cancelling before navigation ends the refresh loop at its next check, at most one
            // sleep interval later.
            cancellationTokenSource.Cancel();
            base.GoBack();
        }

        public override void GoHomepage()
        {
            cancellationTokenSource.Cancel();
            base.GoHomepage();
        }

        /// <summary>
        /// Marks every separator entry equal to DateSeparator as current and clears the flag on the
        /// others; if nothing matches, no entry is current.
        /// </summary>
        private void GetCurrentDateSeparator()
        {
            string currentSeparator = this.DateSeparator;
            for (int i = 0; i < Separators.Count; i++)
            {
                if (Separators[i].IsCurrent && Separators[i].Separator != currentSeparator)
                {
                    Separators[i].IsCurrent = false;
                }
                else if (Separators[i].Separator == currentSeparator)
                {
                    Separators[i].IsCurrent = true;
                }
            }
        }

        private async void GetCurrentTimeZone()
        {
            NTPServerIsConnecting = false;
            var key = SystemAPI.GetDateTime().TimeZoneName;
            // Builds the lists on a worker thread; the await resumes only after both TimeZoneDic
            // and TimeZoneKeyList are assigned.
            await Task.Run(new Action(() => { ListTimeZone(); }));
            string ResultTimeZoneKey = null;
            // Every key is checked, so the last label whose code equals the device zone name wins;
            // if none matches, CurrentTimeZone becomes null.
            foreach (var item in TimeZoneKeyList)
            {
                if (this.TimeZoneDic[item] == key)
                {
                    ResultTimeZoneKey = item;
                }
            }

            this.CurrentTimeZone = ResultTimeZoneKey;
        }

        /// <summary>
        /// Both collections are filled locally and assigned only at the end, so the refresh loop
        /// never iterates a half-built list. Each call re-reads the language resource, so labels
        /// follow the current UI language.
        /// </summary>
        private void ListTimeZone()
        {
            List<ExTimeZoneInfo> timeZones = SystemConfig.Instance.TimeZoneList;
            LanguageResource res = LanguageHelper.LanguageResource;
            var timeZoneDic = new Dictionary<string, string>();
            var timeZoneKeyList = new List<string>();
            foreach (var item in timeZones)
            {
                // Label is UTC text, a space and the localized name; two entries giving the same
                // label make Dictionary.Add throw and stop the build.
                timeZoneDic.Add(item.UTC + " " + res[item.Key], item.Code);
                timeZoneKeyList.Add(item.UTC + " " + res[item.Key]);
            }
            TimeZoneDic = timeZoneDic;
            TimeZoneKeyList = timeZoneKeyList;
        }

        /// <summary>
        /// Reverses the byte order of the low 32 bits and drops any higher bits, e.g. 0x11223344
        /// becomes 0x44332211.
        /// </summary>
        private uint SwapEndian(ulong x)
        {
            return (uint)((((ulong)(x) & 0xff) << 24) +
            (((ulong)(x) & 0xff00) << 8) +
            (((ulong)(x) & 0xff0000) >> 8) +
            (((ulong)(x) & 0xff000000) >> 24));
        }

        /// <summary>
        /// Polls the device clock until the token is cancelled and writes the bound properties from
        /// this worker thread.
        /// </summary>
        private void TimeRefresh(CancellationTokenSource token)
        {
            while (true)
            {
                if (token.IsCancellationRequested)
                {
                    return;
                }

                var timeInfo = SystemAPI.GetDateTime();
                DateTime currentTime = timeInfo.DateTimeNow;

                // The en-US culture keeps the AM/PM designator and digits fixed whatever the UI
                // language; Date uses the current culture.
                Time = currentTime.ToString(TimeFormat, CultureInfo.GetCultureInfo("en-US"));
                Date = currentTime.ToString(DateFormat);
                // Each property is read once into a local, so a concurrent ListTimeZone cannot
                // swap it between the null check and the loop.
                var keyList = TimeZoneKeyList;
                var zoneDic = TimeZoneDic;
                if (keyList != null && zoneDic != null)
                {
                    foreach (var item in keyList)
                    {
                        // TryGetValue covers a key list and dictionary taken from different
                        // ListTimeZone calls; as in GetCurrentTimeZone, the last match wins.
                        if (zoneDic.TryGetValue(item, out var zoneName) && zoneName == timeInfo.TimeZoneName)
                        {
                            CurrentTimeZone = item;
                        }
                    }
                }
                // Sleeps _timeRefreshSpan, 300 ms, between polls.
                Thread.Sleep(_timeRefreshSpan);
            }
        }

        /// <summary>
        /// Swaps the current separator inside DateFormat for the chosen one, e.g. "yyyy/MM/dd" with
        /// "/" current and "-" chosen gives "yyyy-MM-dd". Choosing the separator that is already
        /// current leaves the format unchanged.
        /// </summary>
        private void ExecuteSeparatorCommand(ExSeparatorInfo newSeparator)
        {
            var dateFormat = DateFormat;
            foreach (var item in Separators)
            {
                if (item.Separator != newSeparator.Separator && item.IsCurrent)
                {
                    dateFormat = DateFormat.Replace(item.Separator, newSeparator.Separator);
                }
            }

            var setting = new NngDateTimeFormat();
            setting.DateSeparator = newSeparator.Separator;
            setting.DateFormat = dateFormat;
            setting.TimeFormat = TimeFormat;

            // The device is updated first; a false result leaves every local value and UserConfig
            // untouched.
            if (PersonalizationAPI.SetDateTimeFormat(setting))
            {
                this.DateFormat = dateFormat;
                this.DateSeparator = newSeparator.Separator;
                this.Date = DateTime.Now.ToString(DateFormat);
                // The lambda always returns true, so All visits every item and serves as a loop
                // that clears all flags before the new one is marked.
                Separators.All(p => { p.IsCurrent = false; return true; });
                newSeparator.IsCurrent = true;

                UserConfig.Instance.DateFormat = DateFormat;
                UserConfig.Instance.DateSeparator = DateSeparator;
                UserConfig.Instance.Save();
            }
        }

        /// <summary>
        /// Lets the user pick a date order from the configured formats, keeping the current
        /// separator and time format.
        /// </summary>
        private async void SelectItem()
        {
            GetItemsAndSelect(out var items, out var currentItem);
            var res = LanguageHelper.LanguageResource;
            var title = CombineMultiLanguage(new List<string> { res["Time"].ToString(), res["Format"].ToString() });
            SelectItemDialogViewModel<string> dialogViewModel = new SelectItemDialogViewModel<string>
                (items, currentItem, title);

            SelectItemDialog dialog = new SelectItemDialog(dialogViewModel);

            var response = dialog.ShowDialog();
            // Only an OK result (true) applies the choice; cancel or close does nothing.
            if (response.HasValue && response.Value)
            {
                var setting = new NngDateTimeFormat();
                setting.DateSeparator = this.DateSeparator;
                // Only DateFormat comes from the dialog; separator and time format are resent
                // unchanged.
                setting.DateFormat = dialogViewModel.Result;
                setting.TimeFormat = TimeFormat;

                if (PersonalizationAPI.SetDateTimeFormat(setting))
                {
                    this.DateFormat = dialogViewModel.Result;
                    this.Date = DateTime.Now.ToString(DateFormat);
                    UserConfig.Instance.DateFormat = DateFormat;
                    UserConfig.Instance.Save();
                }
            }
        }

        /// <summary>
        /// Date changes start from the device clock, not the PC clock, and go through the 24-hour
        /// rollback check before being applied.
        /// </summary>
        private async void ModifyDate()
        {
            var oldDate = SystemAPI.GetDateTime().DateTimeNow;

            DatePickerDialog dialog = new DatePickerDialog();
            dialog.SelectDate = oldDate;

            var dailogResult = dialog.ShowDialog();
            if (dailogResult.HasValue && dailogResult.Value && dialog.SelectDate != null)
            {
                DateTime newDate = (DateTime)dialog.SelectDate;
                // True means the new date is over 24 hours earlier; that path is handled by
                // JudgeSettingTimeIsBefore24 whether or not the user confirmed.
                var result = await JudgeSettingTimeIsBefore24(oldDate, newDate);
                if (result)
                {
                    // The display is reset to the old date; on confirmation the judge has already
                    // set the date and called Reboot.
                    this.Date = oldDate.ToString(DateFormat);
                }
                else
                {
                    var systemDate = new NngSystemDate();
                    systemDate.Year = dialog.SelectDate.Year;
                    systemDate.Month = dialog.SelectDate.Month;
                    systemDate.Day = dialog.SelectDate.Day;
                    // Only year, month and day are sent, so the time of day stays as it is; the
                    // display is then re-read from the device.
                    PersonalizationAPI.SetSystemDate(systemDate);
                    this.Date = SystemAPI.GetDateTime().DateTimeNow.ToString(DateFormat);
                    SoundHelper.ResetLastClickTime();
                }
            }
        }

        /// <summary>
        /// Same flow as ModifyDate for the time of day: the picker starts at the device time in the
        /// current 12/24-hour mode.
        /// </summary>
        private async void ModifyTime()
        {
            var currentTime = SystemAPI.GetDateTime().DateTimeNow;

            TimePickerDialog dialog = new TimePickerDialog();

            dialog.Is24Hours = this.Is24;
            dialog.SelectTime = currentTime;
            dialog.InitTimeList();

            var dialogResult = dialog.ShowDialog();
            if (dialogResult.HasValue && dialogResult.Value)
            {
                var newTime = dialog.SelectTime;
                bool result = await JudgeSettingTimeIsBefore24(currentTime, newTime);
                if (result)
                {
                    this.Time = currentTime.ToString(TimeFormat);
                }
                else
                {
                    // Only hour, minute and second are sent; the date is left to the device.
                    var systemTime = new NngSystemTime();
                    systemTime.Hour = dialog.SelectTime.Hour;
                    systemTime.Minute = dialog.SelectTime.Minute;
                    systemTime.Second = dialog.SelectTime.Second;
                    PersonalizationAPI.SetSystemTime(systemTime);
                    this.Time = SystemAPI.GetDateTime().DateTimeNow.ToString(TimeFormat);
                    SoundHelper.ResetLastClickTime();
                }
            }
        }

        /// <summary>
        /// Returns true when newTime is more than 24 hours before oldTime, e.g. moving the clock
        /// back 25 hours gives TotalHours 25. Forward changes and rollbacks of 24 hours or less
        /// return false so the caller applies them.
        /// </summary>
        private async Task<bool> JudgeSettingTimeIsBefore24(DateTime oldTime, DateTime newTime)
        {
            var result = false;
            LanguageResource rd = LanguageHelper.LanguageResource;
            TimeSpan timeSpan = oldTime.Subtract(newTime);
            if (timeSpan.TotalHours > 24)
            {

                result = true;

                TimeQuestionDialog dialog = new TimeQuestionDialog(rd["Tip"], rd["TimeSettingTip"]);

                var response = dialog.ShowDialog();
                // On confirmation only the date part of newTime is applied, on a worker thread,
                // followed by a 500 ms pause and then Reboot(false).
                if (response.Value)
                {
                    await Task.Run(() =>
                    {
                        var systemDate = new NngSystemDate();
                        systemDate.Year = newTime.Year;
                        systemDate.Month = newTime.Month;
                        systemDate.Day = newTime.Day;
                        PersonalizationAPI.SetSystemDate(systemDate);
                        Thread.Sleep(500);
                    });
                    Xmas12.OS.Native.ExitWindows.Reboot(false);
                }
            }

            return result;
        }

        /// <summary>
        /// Chooses the opposite of the current mode: 12-hour with AM/PM when Is24 is true,
        /// otherwise 24-hour; the parameter is not used.
        /// </summary>
        private void Change24(string obj)
        {
            string timeFormat = Is24 ? _12HourSFormat : _24HourSFormat;

            var setting = new NngDateTimeFormat();
            setting.DateSeparator = DateSeparator;
            setting.DateFormat = DateFormat;
            setting.TimeFormat = timeFormat;

            if (PersonalizationAPI.SetDateTimeFormat(setting))
            {
                this.TimeFormat = timeFormat;
                Is24 = !Is24;
                UserConfig.Instance.TimeFormat = TimeFormat;
                UserConfig.Instance.Save();
            }
        }

        /// <summary>
        /// Rebuilds the zone list on each open so labels follow the current language;
        /// IsLoadingTimeZone is true only during the rebuild.
        /// </summary>
        private async void SelectTimeZone()
        {
            LanguageResource rd = LanguageHelper.LanguageResource;

            IsLoadingTimeZone = true;
            await Task.Run(() => { ListTimeZone(); });

            SelectItemDialogViewModel<string> dialogViewModel = new SelectItemDialogViewModel<string>
                (TimeZoneKeyList, CurrentTimeZone, rd["TimeZone"]);
            SelectItemDialog dialog = new SelectItemDialog(dialogViewModel);

            IsLoadingTimeZone = false;
            var response = dialog.ShowDialog();
            if (response.HasValue && response.Value)
            {
                CurrentTimeZone = dialogViewModel.Result;
                // The chosen label is mapped back to its zone code for the device.
                SystemAPI.SetTimeZone(TimeZoneDic[CurrentTimeZone]);
                // Clears .NET's cached zone data, including TimeZoneInfo.Local, so later
                // local-time conversions in this process use the new zone.
                System.TimeZoneInfo.ClearCachedData();
                SoundHelper.ResetLastClickTime();

            }
        }

        private async void SynchronizeTime()
        {
            // Ignores taps while a sync is already running.
            if (NTPServerIsConnecting)
            {
                return;
            }

            Network computerNetWork = new Network();
            LanguageResource rd = LanguageHelper.LanguageResource;
            // Network.IsAvailable only reports a local network connection; the pings below check
            // reachability beyond it.
            if (computerNetWork.IsAvailable)
            {
                NTPServerIsConnecting = true;
                bool isPingSuccess = await Task<bool>.Run(() =>
                {
                    // The || stops at the first host that answers.
                    var result = PingHelper.PingDevice(_domesticUrl) || PingHelper.PingDevice(_abroadUrl);
                    return result;

                });
                if (isPingSuccess)
                {
                    // The server list file is opened read-only on every sync, so edits to it apply
                    // without a restart.
                    using (FileStream file = new FileStream(SystemConfig.Instance.NTPServerJson, FileMode.Open, FileAccess.Read))
                    {
                        DataContractJsonSerializer Serializer = new DataContractJsonSerializer(typeof(string[]));
                        // A zero-length file would make ReadObject fail, so it is skipped and
                        // NTPServerList keeps its previous value.
                        if (file.Length > 0)
                        {
                            NTPServerList = (string[])Serializer.ReadObject(file);
                        }
                    }

                    await Task.Run(() =>
                    {
                        string selectServer = null;
                        // Servers are tried in file order; a null list becomes an empty loop and
                        // ends in the failure dialog.
                        foreach (string server in NTPServerList ?? new string[0])
                        {
                            var ret = PingHelper.PingDevice(server);
                            if (ret)
                            {
                                selectServer = server;
                                // A 48-byte NTP client request: the first byte sets the version
                                // and client-mode fields, and the other bytes stay zero.
                                byte[] data = new byte[48];
                                data[0] = 0x1B;

                                // Uses the first resolved address on port 123, over an IPv4 UDP
                                // socket.
                                IPAddress[] addressList = Dns.GetHostEntry(selectServer).AddressList;
                                IPEndPoint ipEndPoint = new IPEndPoint(addressList[0], 123);
                                Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                                try
                                {
                                    socket.Connect(ipEndPoint);
                                    // A reply missing after one second throws, is caught below,
                                    // and the next server is tried.
                                    socket.ReceiveTimeout = 1000;
                                    socket.Send(data);
                                    socket.Receive(data);

                                    // Bytes 40 to 47 of the reply hold the transmit timestamp:
                                    // whole seconds since the NTP epoch, then a 2^32-based
                                    // fraction, both big-endian. BitConverter reads them in
                                    // machine order, so they are swapped.
                                    ulong intPart = BitConverter.ToUInt32(data, 40);
                                    ulong fraPart = BitConverter.ToUInt32(data, 44);
                                    intPart = this.SwapEndian(intPart);
                                    fraPart = this.SwapEndian(fraPart);

                                    // Converts to milliseconds, e.g. 10 seconds with fraction
                                    // 0x40000000 gives 10000 + 1000*0x40000000/0x100000000 =
                                    // 10250.
                                    var milliseconds = (intPart * 1000) + ((fraPart * 1000) / 0x100000000L);
                                    TimeZoneInfo localZone = TimeZoneInfo.FindSystemTimeZoneById(TimeZoneInfo.Local.Id);
                                    // The NTP epoch plus that offset is a UTC instant, converted
                                    // to the PC's local zone before date and time are sent
                                    // separately.
                                    DateTime dateTime = TimeZoneInfo.ConvertTimeFromUtc(new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(milliseconds), localZone);
                                    PersonalizationAPI.SetSystemDate(new NngSystemDate { Year = dateTime.Year, Month = dateTime.Month, Day = dateTime.Day });
                                    PersonalizationAPI.SetSystemTime(new NngSystemTime { Hour = dateTime.Hour, Minute = dateTime.Minute, Second = dateTime.Second });
                                    Date = DateTime.Now.ToString(DateFormat);
                                    // Dialogs must run on the UI thread; Invoke blocks this worker
                                    // until the dialog closes.
                                    Application.Current.Dispatcher.Invoke(new Action(() =>
                                    {
                                        SoundHelper.ResetLastClickTime();
                                        InformationDialog informationDialog = new InformationDialog(rd["Tip"].ToString(), CombineMultiLanguage(new List<string> { rd["Synchronization"].ToString(), rd["Successful"].ToString() }), true);
                                        informationDialog.ShowDialog();
                                    }));

                                    // Stops at the first server that answers; selectServer stays
                                    // non-null to mark success.
                                    break;
                                }
                                catch (Exception)
                                {
                                    // A server that pings but fails the exchange does not count,
                                    // so the loop moves to the next one.
                                    selectServer = null;
                                }
                                finally
                                {
                                    socket.Close();
                                }
                            }
                        }

                        // Reached when no server succeeded or the list was empty.
                        if (selectServer == null)
                        {
                            string warnInfo = CombineMultiLanguage(new List<string> { rd["Synchronization"].ToString(), rd["Failed"].ToString() });
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    InformationDialog failedDialog = new InformationDialog(rd["Failed"].ToString(), warnInfo, true);
                                    failedDialog.ShowDialog();
                                }));

                        }
                        // Clears the guard only after the worker finishes, including its dialogs.
                        NTPServerIsConnecting = false;
                    });
                }
                else
                {
                    // The guard is cleared before the modal warning, so a new attempt can start
                    // once it closes.
                    NTPServerIsConnecting = false;
                    WarningInfoDialog warningInfoDialog = new WarningInfoDialog(rd["Failed"].ToString(), CombineMultiLanguage(new List<string> { rd["Synchronization"].ToString(), rd["Time"].ToString(), rd["Failed"].ToString() }), true);
                    warningInfoDialog.ShowDialog();
                }
            }
            else
            {
                // No network: the guard was never set, so only the warning is shown.
                WarningInfoDialog warningInfoDialog = new WarningInfoDialog(rd["Failed"].ToString(), CombineMultiLanguage(new List<string> { rd["Synchronization"].ToString(), rd["Time"].ToString(), rd["Failed"].ToString() }), true);
                warningInfoDialog.ShowDialog();
            }
        }

        /// <summary>
        /// Builds the date-format choices and marks the current one. The current format is
        /// DateFormat with the separator removed, e.g. "yyyy/MM/dd" with "/" gives "yyyyMMdd", and
        /// it is matched against each entry's Code.
        /// </summary>
        private void GetItemsAndSelect(out List<string> items, out string currentItem)
        {
            var normalItems = SystemConfig.Instance.DateFormats;
            // Falls back to DateSeparator when no separator entry is flagged current.
            var currentSeparator = Separators.FirstOrDefault(p => p.IsCurrent)?.Separator ?? DateSeparator;
            var currentFormat = DateFormat
                .Replace(currentSeparator, string.Empty);
            for (int i = 0; i < normalItems.Count; i++)
            {
                if (normalItems[i].IsCurrent && normalItems[i].Code != currentFormat)
                {
                    normalItems[i].IsCurrent = false;
                }
                else if (normalItems[i].Code == currentFormat)
                {
                    normalItems[i].IsCurrent = true;
                }
            }

            // Stays empty when no format entry is current, so the dialog starts with no match.
            string current = string.Empty;
            items = normalItems.Select(p =>
            {
                // Each choice joins the entry's three parts with the current separator, e.g. parts
                // yyyy, MM and dd with "-" give "yyyy-MM-dd".
                var item = p.First + currentSeparator + p.Second + currentSeparator + p.Third;
                if (p.IsCurrent)
                {
                    current = item;
                }

                return item;
            }).ToList();

            currentItem = current;
        }
    }
}
