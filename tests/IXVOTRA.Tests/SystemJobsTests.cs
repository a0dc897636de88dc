/*
 * Drives a running back end through the static API classes and checks three things: return values,
 * the state read back, and remote events raised back on this side. Most tests follow the same
 * path. They save the old setting and hook handlers that only store what they receive into locals.
 * Then they make the change and poll with Wait until the event or state shows up. A finally block
 * unhooks the handlers and puts the old setting back. The host side is driven by writing files
 * next to the back end (wlan-networks, usb-devices) and is watched through a file
 * (over-range-alarm). The API state is shared by every test on the same back end, so each test
 * undoes its changes for the next one.
 */
using System.IO.Ports;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngComm.BusinessModel;
using IXVOTRA.NngComm.BusinessModel.ConfigBackup;
using IXVOTRA.NngComm.BusinessModel.SysData;
using Xmas12.Core;
using Xmas12.Core.Switch;

namespace IXVOTRA.Tests
{
    /// <summary>
    /// Communication, system settings, configuration management and diagnosis through NngClient
    /// against the started back end. Host settings land in the HostOS stand-ins.
    /// </summary>
    [Collection("BackEnd")]
    public class SystemJobsTests(BackEndFixture backEnd)
    {
        /// <summary>
        /// The back end's project folder; the config/Backup and resources folders used below are
        /// found under it.
        /// </summary>
        static readonly string BackEndDir = Path.Combine(BackEndFixture.RepoRoot, "014_IXVOTRABLLNngService");
        /// <summary>
        /// The Release or Debug folder is chosen from the test assembly's own output path, so the
        /// back end's output of the same build configuration is used. It is internal so the gas
        /// tests can find the alarm file beside the same binaries.
        /// </summary>
        internal static readonly string BinDir = Path.Combine(BackEndDir, "bin", AppContext.BaseDirectory.Contains("/Release/") ? "Release" : "Debug", "net10.0");

        /// <summary>
        /// Events and published data reach this side asynchronously, so each check polls through
        /// BackEndFixture.WaitFor with a limit of 10. On timeout the assert fails with a message
        /// naming the step that never happened.
        /// </summary>
        static void Wait(Func<bool> done, string what) => Assert.True(BackEndFixture.WaitFor(done, 10), what);

        [Fact]
        public void Rs232AndProtocol_AreKept_AndReachTheRemoteEvents()
        {
            // Saved so the finally block can put the port settings back.
            var old = CommunicationAPI.GetRS232();
            int seenBaud = 0;
            string seenProtocol = null;
            // The handlers only store the value they are checked on; the discards drop the other
            // arguments.
            Action<int, int, StopBits, Parity, bool> onRs232 = (baud, _, _, _, _) => seenBaud = baud;
            Func<string, string, bool> onProtocol = (name, _) => { seenProtocol = name; return true; };
            // The handlers are hooked before SetRS232 so an event raised right after the call
            // cannot be missed.
            CommunicationAPI.UpdateRS232Event += onRs232;
            CommunicationAPI.UpdateProtocolEvent += onProtocol;
            try
            {
                // The new baud rate always differs from the saved one, so the event check proves a
                // real change. An old rate of 9600 gives 19200; any other old rate, such as
                // 115200, gives 9600.
                var rs = new NngRS232 { BaudRate = old.BaudRate == 9600 ? 19200 : 9600, DataBits = 7, COMStopBits = StopBits.Two, COMParity = Parity.Even };
                Assert.True(CommunicationAPI.SetRS232(rs));
                var back = CommunicationAPI.GetRS232();
                // A tuple comparison checks all four port fields in one assert, and its message
                // shows both sets of values.
                Assert.Equal((rs.BaudRate, 7, StopBits.Two, Parity.Even), (back.BaudRate, back.DataBits, back.COMStopBits, back.COMParity));
                Wait(() => seenBaud == rs.BaudRate, "UpdateRS232Event");

                var list = CommunicationAPI.GetCommunicationProtocolList();
                Assert.Contains("SCPI", list.ProtocolList);
                // An unknown protocol name must be refused before the valid one is set.
                Assert.False(CommunicationAPI.SetCommunicationProtocol("NoSuchProtocol"));
                Assert.True(CommunicationAPI.SetCommunicationProtocol("SCPI"));
                Wait(() => seenProtocol == "SCPI", "UpdateProtocolEvent");
                // The selected protocol is read through two separate getters, and both must agree
                // with the set value.
                Assert.Equal("SCPI", CommunicationAPI.GetNngCommunicationProtocolSelectedInfo().Name);
                Assert.Equal("SCPI", CommunicationAPI.GetCommunicationProtocolList().Selected);
            }
            finally
            {
                // These events are static on CommunicationAPI, so handlers left hooked would keep
                // writing to this test's locals during later tests.
                CommunicationAPI.UpdateRS232Event -= onRs232;
                CommunicationAPI.UpdateProtocolEvent -= onProtocol;
                CommunicationAPI.SetRS232(old);
            }
        }

        // The host stand-in starts from this machine's own adapters; back on DHCP an adapter has its own address again.
        [Fact]
        public void Ethernet_StaticAddressIsKeptAndPublished_UnknownAdapterRefused()
        {
            // The adapter list may still be null before it is first published. In that case the
            // lifted comparison of a null count with 0 is false, so the wait continues instead of
            // throwing.
            Wait(() => CommunicationAPI.NngEthernets?.Enthernets.Count > 0, "adapters published");
            var name = CommunicationAPI.NngEthernets.Enthernets[0].AdapterName;
            // The machine's own first IPv4 address on the adapter with the same name. It is the
            // address the adapter must get back on DHCP at the end. First throws if no adapter of
            // that name has an IPv4 address.
            var own = NetworkInterface.GetAllNetworkInterfaces().First(n => n.Name == name).GetIPProperties().UnicastAddresses
                .First(u => u.Address.AddressFamily == AddressFamily.InterNetwork).Address.ToString();
            bool changed = false;
            Action onChanged = () => changed = true;
            CommunicationAPI.OnIPAddressChanged += onChanged;
            try
            {
                // An adapter name the host does not know is refused before any address is changed.
                Assert.False(CommunicationAPI.SetEthernet(new NngSetEthernet { AdapterName = "NoSuchAdapter", IsSelectedDHCP = true }));
                Assert.True(CommunicationAPI.SetEthernet(new NngSetEthernet { AdapterName = name, IsSelectedDHCP = false, IPAddress = "10.1.2.3", SubnetMask = "255.255.0.0", Gateway = "10.1.0.1" }));
                Wait(() => changed, "OnIPAddressChanged");
                // The null-conditional gives bool?, so the result is compared with true. The check
                // passes only when every static field has reached the published list.
                Wait(() => CommunicationAPI.NngEthernets?.Enthernets.Any(e => e.AdapterName == name && !e.DhcpEnabled && e.IpAddress == "10.1.2.3" && e.SubnetMask == "255.255.0.0" && e.Gateway == "10.1.0.1") == true, "static address");
            }
            finally
            {
                CommunicationAPI.OnIPAddressChanged -= onChanged;
                // The return to DHCP is asserted inside finally, so a refusal here fails the test
                // even when the try block passed.
                Assert.True(CommunicationAPI.SetEthernet(new NngSetEthernet { AdapterName = name, IsSelectedDHCP = true }));
            }
            // This runs outside finally, so it is checked only when the body succeeded. The
            // adapter must come back with DHCP on and the address recorded before the change.
            Wait(() => CommunicationAPI.NngEthernets.Enthernets.Any(e => e.AdapterName == name && e.DhcpEnabled && e.IpAddress == own), "back to DHCP");
        }

        [Fact]
        public void Wlan_RadioPasswordAndAddress()
        {
            // The WLAN interface GUID is published asynchronously; all WLAN calls below need it.
            Wait(() => !string.IsNullOrEmpty(CommunicationAPI.Wifi?.WlanInterfaceGuid), "WLAN adapter published");
            var guid = CommunicationAPI.Wifi.WlanInterfaceGuid;
            // The radio is switched on first so that a connect can succeed whatever state an
            // earlier test left it in.
            Assert.True(CommunicationAPI.SetWLANTurnOnOff(guid, true));
            // Each line of this file offers one network to the host. The name and password fields
            // match the ConnectPoint call below.
            var networks = Path.Combine(BinDir, "wlan-networks");
            File.WriteAllText(networks, "Lab-WLAN|80|lab-password\n");

            Assert.True(CommunicationAPI.ConnectPoint("Lab-WLAN", "lab-password"));
            // ConnectPoint returns before the connection is reported, so the connected flag and
            // the network name are polled.
            Wait(() => CommunicationAPI.Wifi.WiFiIsConnected && CommunicationAPI.Wifi.WifiName == "Lab-WLAN", "connected");

            Assert.True(CommunicationAPI.SetWLANEthernet(new NngSetEthernet { AdapterName = guid, IsSelectedDHCP = false, IPAddress = "10.9.8.7", SubnetMask = "255.255.255.0", Gateway = "10.9.8.1" }));
            // Ethernet may be null until the WLAN address is published, hence the
            // null-conditional.
            Wait(() => CommunicationAPI.Wifi.Ethernet?.IpAddress == "10.9.8.7", "WLAN static address");
            // The return to DHCP is not waited for; only the call's result is checked.
            Assert.True(CommunicationAPI.SetWLANEthernet(new NngSetEthernet { AdapterName = guid, IsSelectedDHCP = true }));
            Assert.False(CommunicationAPI.SetWLANEthernet(new NngSetEthernet { AdapterName = "NoSuchAdapter", IsSelectedDHCP = true }));

            // The connection is dropped, then the stored profile is removed; the disconnected
            // state is then polled.
            Assert.True(CommunicationAPI.DisConnectPoint("Lab-WLAN"));
            Assert.True(CommunicationAPI.DeleteProfilePoint("Lab-WLAN"));
            Wait(() => !CommunicationAPI.Wifi.WiFiIsConnected, "disconnected");

            // A nullable bool tells "no event yet" apart from an event that carried false.
            bool? power = null;
            Action<bool> onPower = on => power = on;
            CommunicationAPI.WifiPowerStateChange += onPower;
            try
            {
                Assert.True(CommunicationAPI.SetWLANTurnOnOff(guid, false));
                // Both the event and the published state must show the radio off. With the radio
                // off, the scan list must be empty.
                Wait(() => power == false && !CommunicationAPI.Wifi.WlanIsTurnOn, "radio off");
                Assert.Empty(CommunicationAPI.GetWlanPoints().WlanPoints);
            }
            finally
            {
                CommunicationAPI.WifiPowerStateChange -= onPower;
                // The radio goes back on and the network file is deleted even when an assert
                // failed.
                CommunicationAPI.SetWLANTurnOnOff(guid, true);
                File.Delete(networks);
            }
        }

        // An adapter is plugged into the host stand-in by a line in usb-devices beside the back end.
        [Fact]
        public void Gpib_InsertAddressRemove_ReachTheRemoteEvents()
        {
            // Writing a line into this file plugs an adapter into the host; deleting the file
            // unplugs it.
            var plug = Path.Combine(BinDir, "usb-devices");
            NngGPIBInfo inserted = null, changed = null;
            bool removed = false;
            Action<NngGPIBInfo> onInserted = i => inserted = i;
            // Only address changes are recorded; changes of any other GPIBChangedType are ignored.
            Action<GPIBChangedType, NngGPIBInfo> onChanged = (t, i) => { if (t == GPIBChangedType.Address) changed = i; };
            Action onRemoved = () => removed = true;
            CommunicationAPI.GPIBInserted += onInserted;
            CommunicationAPI.GPIBChanged += onChanged;
            CommunicationAPI.GPIBRemoved += onRemoved;
            try
            {
                // Precondition: no adapter is present before the file is written. A usb-devices
                // file left from an earlier run makes this fail.
                Assert.Null(CommunicationAPI.GetGPIBInfo());
                // The line's fields, separated by bars, are device ID, description and port. The
                // inserted event must carry the first field as DeviceID and a port name.
                File.WriteAllText(plug, "USB\\VID_3923&PID_709B\\01|GPIB-USB adapter|/dev/ttyUSB0\n");
                Wait(() => inserted != null, "GPIBInserted");
                Assert.Equal("USB\\VID_3923&PID_709B\\01", inserted.DeviceID);
                Assert.False(string.IsNullOrEmpty(inserted.PortName));

                // The new address always differs from the current one: 7 becomes 8, and any other
                // address becomes 7.
                int address = inserted.Address == 7 ? 8 : 7;
                Assert.True(CommunicationAPI.SetGPIBInfo(address));
                Wait(() => changed?.Address == address, "GPIBChanged");
                Assert.Equal(address, CommunicationAPI.GetGPIBInfo().Address);

                File.Delete(plug);
                // The removal counts only when both the event has arrived and GetGPIBInfo returns
                // null again.
                Wait(() => removed && CommunicationAPI.GetGPIBInfo() == null, "GPIBRemoved");
            }
            finally
            {
                // The file is deleted again in case the body failed before unplugging. File.Delete
                // does nothing when the file no longer exists.
                File.Delete(plug);
                CommunicationAPI.GPIBInserted -= onInserted;
                CommunicationAPI.GPIBChanged -= onChanged;
                CommunicationAPI.GPIBRemoved -= onRemoved;
            }
        }

        [Fact]
        public void LanguageScreensBrightnessVolumeAndTones_AreKeptAndPublished()
        {
            // Language, volume and tone flags, brightness and date format are saved for the
            // finally block.
            var oldLanguage = SystemAPI.GetCurrentLanguage();
            var oldVolume = PersonalizationAPI.GetVolumeInfo();
            var oldBright = PersonalizationAPI.GetBrightness().BrightValue;
            var oldFormat = PersonalizationAPI.GetDateTimeFormat();
            string language = null;
            bool? home = null, locked = null;
            Action<string, bool> onLanguage = (l, _) => language = l;
            // One nullable bool each for the home and lock screen events, so a false event is not
            // confused with no event.
            Action<bool> onHome = h => home = h, onLock = l => locked = l;
            SystemAPI.LanguageChangedHandle += onLanguage;
            SystemAPI.HomeScreenChangedHandle += onHome;
            SystemAPI.LockScreenChangedHandle += onLock;
            try
            {
                // The target language always differs from the current one: "de" becomes "fr", and
                // anything else becomes "de".
                var other = oldLanguage == "de" ? "fr" : "de";
                // The second argument is passed here but left to its default in the restore call
                // in finally.
                Assert.True(SystemAPI.SetLanguage(other, true));
                Assert.Equal(other, SystemAPI.GetCurrentLanguage());
                Wait(() => language == other, "language published");

                Assert.True(SystemAPI.SetHomeScreenState(true, true));
                Assert.True(SystemAPI.GetHomeScreenState());
                Assert.True(SystemAPI.SetLockScreenState(true, true));
                Assert.True(SystemAPI.GetLockScreenState());
                Wait(() => home == true && locked == true, "screens published");
                // The lock screen is switched off again inside the body, so the finally block only
                // has to reset the home screen.
                Assert.True(SystemAPI.SetLockScreenState(false, true));
                Wait(() => locked == false, "unlock published");
                Assert.False(SystemAPI.GetLockScreenState());

                Assert.True(PersonalizationAPI.SetBrightness(37));
                Assert.Equal(37, PersonalizationAPI.GetBrightness().BrightValue);

                // 35 is accepted and 150 is refused. Because the refused call changes nothing, the
                // volume read back below is still 35.
                Assert.True(PersonalizationAPI.SetVolumeValue(35));
                Assert.False(PersonalizationAPI.SetVolumeValue(150));
                // Every tone flag is set to the opposite of its saved value, so each setter's
                // effect is visible in the read-back.
                Assert.True(PersonalizationAPI.SetTouchToneEnable(!oldVolume.TouchToneEnable));
                Assert.True(PersonalizationAPI.SetPromptToneEnable(!oldVolume.PromptToneEnable));
                Assert.True(PersonalizationAPI.SetOverrangeToneEnable(!oldVolume.OverrangeToneEnable));
                Assert.True(PersonalizationAPI.SetPressureSwitchToneEnable(!oldVolume.PressureSwitchToneEnable));
                var v = PersonalizationAPI.GetVolumeInfo();
                Assert.Equal((35, !oldVolume.TouchToneEnable, !oldVolume.PromptToneEnable, !oldVolume.OverrangeToneEnable, !oldVolume.PressureSwitchToneEnable),
                    (v.Volume, v.TouchToneEnable, v.PromptToneEnable, v.OverrangeToneEnable, v.PressureSwitchToneEnable));

                // The format is read back through PersonalizationAPI, and then awaited as
                // published in SystemAPI's date and time data.
                Assert.True(PersonalizationAPI.SetDateTimeFormat(new NngDateTimeFormat { DateFormat = "dd.MM.yyyy", TimeFormat = "HH:mm", DateSeparator = "." }));
                var f = PersonalizationAPI.GetDateTimeFormat();
                Assert.Equal(("dd.MM.yyyy", "HH:mm", "."), (f.DateFormat, f.TimeFormat, f.DateSeparator));
                Wait(() => SystemAPI.GetDateTime().DateFormat == "dd.MM.yyyy", "format published");
            }
            finally
            {
                SystemAPI.LanguageChangedHandle -= onLanguage;
                SystemAPI.HomeScreenChangedHandle -= onHome;
                SystemAPI.LockScreenChangedHandle -= onLock;
                // SetLanguage is called here with one argument, and SetHomeScreenState(false)
                // resets the screen turned on in the body.
                SystemAPI.SetLanguage(oldLanguage);
                SystemAPI.SetHomeScreenState(false);
                PersonalizationAPI.SetBrightness(oldBright);
                PersonalizationAPI.SetVolumeValue(oldVolume.Volume);
                PersonalizationAPI.SetTouchToneEnable(oldVolume.TouchToneEnable);
                PersonalizationAPI.SetPromptToneEnable(oldVolume.PromptToneEnable);
                PersonalizationAPI.SetOverrangeToneEnable(oldVolume.OverrangeToneEnable);
                PersonalizationAPI.SetPressureSwitchToneEnable(oldVolume.PressureSwitchToneEnable);
                PersonalizationAPI.SetDateTimeFormat(oldFormat);
            }
        }

        [Fact]
        public void StartLogo_IsCopiedFromTheLogoFolder_MissingOneRefused()
        {
            // Remembering whether resources existed lets the cleanup remove the whole folder only
            // when this test created it.
            var resources = Path.Combine(BackEndDir, "resources");
            bool had = Directory.Exists(resources);
            var logo = Path.Combine(resources, "Logo", "SysJobsLogo.jpg");
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(logo));
                // The logo's bytes are only compared byte for byte with the copy, never
                // interpreted.
                File.WriteAllBytes(logo, new byte[] { 0xFF, 0xD8, 1, 2, 3, 0xFF, 0xD9 });
                // SetBgLogo takes the file name without its extension, and a name with no file in
                // the Logo folder is refused.
                Assert.False(SystemAPI.SetBgLogo("NoSuchLogo"));
                Assert.True(SystemAPI.SetBgLogo("SysJobsLogo"));
                // A successful SetBgLogo copies the chosen file over resources/SystemLogo.jpg, so
                // the two files must be identical.
                Assert.Equal(File.ReadAllBytes(logo), File.ReadAllBytes(Path.Combine(resources, "SystemLogo.jpg")));
            }
            finally
            {
                // If resources existed before, only the logo file written by this test is deleted.
                if (!had && Directory.Exists(resources)) Directory.Delete(resources, true);
                else File.Delete(logo);
            }
        }

        [Fact]
        public void BackupRestoreRestoreLastUnzipAndFactoryReset()
        {
            // A GUID-based suffix of eight hex characters keeps backups from different runs apart
            // in config/Backup.
            var name = "SysJobs-" + Guid.NewGuid().ToString("N")[..8];
            var user = new NngConfigBackup { Name = name, Role = PasswordRole.User };
            var old = PersonalizationAPI.GetVolumeInfo().Volume;
            try
            {
                // Trace of the volume: set to 41 and back up, then set to 42. Restoring the named
                // backup gives 41, and restoring from the last state gives 42 again.
                // Restore-from-last therefore returns to the state before the latest restore.
                Assert.True(PersonalizationAPI.SetVolumeValue(41));
                Assert.True(ConfigurationManagementAPI.ConfigBackup(user));
                // A name containing a slash is refused.
                Assert.False(ConfigurationManagementAPI.ConfigBackup(new NngConfigBackup { Name = "bad/name" }));

                Assert.True(PersonalizationAPI.SetVolumeValue(42));
                Assert.True(ConfigurationManagementAPI.ConfigRestore(user));
                Assert.Equal(41, PersonalizationAPI.GetVolumeInfo().Volume);
                // Restore-from-last is called with an empty name and only the role set.
                Assert.True(ConfigurationManagementAPI.ConfigRestoreFromLast(new NngConfigBackup { Name = string.Empty, Role = PasswordRole.User }));
                Assert.Equal(42, PersonalizationAPI.GetVolumeInfo().Volume);

                // Unzipping a backup extracts it to config/Backup/<name>/User; an unknown name is
                // refused both here and by ConfigRestore.
                Assert.True(ConfigurationManagementAPI.ConfigUnZip(new NngConfigBackup { Name = name }));
                Assert.True(Directory.Exists(Path.Combine(BackEndDir, "config", "Backup", name, "User")));
                Assert.False(ConfigurationManagementAPI.ConfigUnZip(new NngConfigBackup { Name = "NoSuchBackup" }));
                Assert.False(ConfigurationManagementAPI.ConfigRestore(new NngConfigBackup { Name = "NoSuchBackup" }));

                // The factory reset drops the user's settings (the default volume comes back); restore-last undoes it.
                Assert.True(SystemAPI.SetFactoryDataReset());
                // The test expects 80 as the volume after a factory reset.
                Assert.Equal(80, PersonalizationAPI.GetVolumeInfo().Volume);
                Assert.True(ConfigurationManagementAPI.ConfigRestoreFromLast(new NngConfigBackup { Name = string.Empty, Role = PasswordRole.User }));
                // 42 comes back, the value in force just before the reset, and not the 41 stored
                // in the named backup.
                Assert.Equal(42, PersonalizationAPI.GetVolumeInfo().Volume);
            }
            finally
            {
                PersonalizationAPI.SetVolumeValue(old);
                // Both the archive (<name>.MPCConfig) and the folder made by unzipping are
                // removed.
                File.Delete(Path.Combine(BackEndDir, "config", "Backup", name + ".MPCConfig"));
                if (Directory.Exists(Path.Combine(BackEndDir, "config", "Backup", name))) Directory.Delete(Path.Combine(BackEndDir, "config", "Backup", name), true);
            }
        }

        // A restore reaches the running controller: the restored head height and switch type show in live data.
        [Fact]
        public void Restore_AppliesTheRestoredHeadHeightAndSwitchType()
        {
            var backup = new NngConfigBackup { Name = "SysJobsHead-" + Guid.NewGuid().ToString("N")[..8], Role = PasswordRole.User };
            // The switch category from the fixture's latest live data, put back in finally.
            var switchType = backEnd.Last.PressureSwitchCategory;
            try
            {
                // Only the third argument differs between this call and the one below (300 and
                // then 100). The live correction value therefore has to change between them.
                Assert.True(ControllerAPI.SetHeightCorrection(true, true, 300, 1000, 9.80665, 20, TemperatureUnit.C.Id));
                Assert.True(ServiceAPI.SetPressureSwitchCategory(SwitchCategory.Machine));
                // The correction must be enabled and differ from zero by more than 1 before it is
                // saved as the reference.
                Wait(() => backEnd.Last.HeightCorrectionEnable && Math.Abs(backEnd.Last.HeightCorrectionValue) > 1, "head height set");
                var saved = backEnd.Last.HeightCorrectionValue;
                Assert.True(ConfigurationManagementAPI.ConfigBackup(backup));
                Assert.True(ControllerAPI.SetHeightCorrection(true, true, 100, 1000, 9.80665, 20, TemperatureUnit.C.Id));
                Assert.True(ServiceAPI.SetPressureSwitchCategory(SwitchCategory.Electronic_PNP));
                // Both the value and the switch type must visibly differ from the backup before
                // restoring; otherwise the restore checks would prove nothing.
                Wait(() => Math.Abs(backEnd.Last.HeightCorrectionValue - saved) > 1 && backEnd.Last.PressureSwitchCategory == SwitchCategory.Electronic_PNP, "head height and switch type changed");
                Assert.True(ConfigurationManagementAPI.ConfigRestore(backup));
                // The restored correction must come within 0.01 of the saved value in the live
                // data, not only in stored settings.
                Wait(() => Math.Abs(backEnd.Last.HeightCorrectionValue - saved) < 0.01, $"restored head {backEnd.Last.HeightCorrectionValue}, saved {saved}");
                Wait(() => backEnd.Last.PressureSwitchCategory == SwitchCategory.Machine, $"restored switch type {backEnd.Last.PressureSwitchCategory}");
            }
            finally
            {
                // The first argument false turns the height correction off again; the other values
                // repeat the body's.
                ControllerAPI.SetHeightCorrection(false, true, 0, 1000, 9.80665, 20, TemperatureUnit.C.Id);
                ServiceAPI.SetPressureSwitchCategory(switchType);
                File.Delete(Path.Combine(BackEndDir, "config", "Backup", backup.Name + ".MPCConfig"));
                if (Directory.Exists(Path.Combine(BackEndDir, "config", "Backup", backup.Name))) Directory.Delete(Path.Combine(BackEndDir, "config", "Backup", backup.Name), true);
            }
        }

        [Fact]
        public void ParametersPreview_ShowsTheTareAndMode()
        {
            // This snapshot decides which mode to switch to and supplies the tare value, unit and
            // mode for the restore.
            var before = ControllerAPI.GetParametersPreview();
            try
            {
                Assert.True(ControllerAPI.SetTare(true, 1.5, PressureUnit.kPa.Id));
                var p = ControllerAPI.GetParametersPreview();
                Assert.True(p.Tare.Enabled);
                // The tare value is compared to three decimal places.
                Assert.Equal(1.5, p.Tare.TareValue, 3);
                // The mode always changes: Fast becomes Standard, and anything else becomes Fast.
                var mode = before.ControllerMode == ControlWorkingPattern.Fast ? ControlWorkingPattern.Standard : ControlWorkingPattern.Fast;
                Assert.True(ControllerAPI.SetControllerMode(mode));
                Assert.Equal(mode, ControllerAPI.GetParametersPreview().ControllerMode);
            }
            finally
            {
                ControllerAPI.SetTare(false, before.Tare.TareValue, before.Tare.TareUnitId);
                ControllerAPI.SetControllerMode(before.ControllerMode);
            }
            // Checked after finally: the tare must be off again once the old values are set back.
            Assert.False(ControllerAPI.GetParametersPreview().Tare.Enabled);
        }

        // A fault is injected into the board's live data (diagnosis test): it shows in the factory live
        // diagnosis and in the factory log, and goes when the test ends.
        [Fact]
        public void DiagnosisTest_FaultReachesFactoryDiagnosisAndLog_IgnoreCodes()
        {
            // The start time is taken two seconds early, and the log check allows one more second.
            // A fault logged up to three seconds before this line therefore still counts.
            var start = DateTime.Now.AddSeconds(-2);
            try
            {
                // The six test values are handed to SetDiagnosisTest as they are.
                var bytes = new List<byte> { 0x02, 0, 0, 0, 0, 0 };
                Assert.True(SystemAPI.SetDiagnosisTest(new NngDiagnosisTest { IsOpen = true, TestValues = bytes }));
                NngDiagnosis fault = null;
                // The assignment inside the lambda keeps the first live fault. Its code is reused
                // by every later check.
                Wait(() => (fault = SystemAPI.GetFactoryDiagnosticLiveData().DiagnosisList.FirstOrDefault()) != null, "live fault");
                // The log entry must be of trigger type Increased for the same code, and stamped
                // no earlier than start minus one second.
                Wait(() => SystemAPI.GetFactorysDiagnosis().DiagnosisList.Any(d => d.ExceptionCode == fault.ExceptionCode && d.ExceptionTriggerType == TriggerType.Increased && d.ExceptionDateTime >= start.AddSeconds(-1)), "fault logged");
                Assert.NotNull(SystemAPI.GetUsersDiagnosis());
                NngDiagnosisCollections live = null;
                Action<NngDiagnosisCollections> onLive = c => live = c;
                SystemAPI.LiveDiagnosisCollectionsChange += onLive;
                Wait(() => live != null, "live diagnosis published");
                // This handler is unhooked right after the wait, so it does not need the finally
                // block.
                SystemAPI.LiveDiagnosisCollectionsChange -= onLive;

                // The live fault's code is accepted into the ignore list; a null list is refused.
                Assert.True(SystemAPI.SetIgnoreDiagnosisCode(new List<int> { fault.ExceptionCode }));
                Assert.False(SystemAPI.SetIgnoreDiagnosisCode(null));

                // Closing the test must clear the fault from the live list and add a Disappeared
                // entry for the same code to the factory log.
                Assert.True(SystemAPI.SetDiagnosisTest(new NngDiagnosisTest { IsOpen = false }));
                Wait(() => SystemAPI.GetFactoryDiagnosticLiveData().DiagnosisList.All(d => d.ExceptionCode != fault.ExceptionCode), "fault gone");
                Wait(() => SystemAPI.GetFactorysDiagnosis().DiagnosisList.Any(d => d.ExceptionCode == fault.ExceptionCode && d.ExceptionTriggerType == TriggerType.Disappeared), "end logged");
            }
            finally
            {
                // The test is closed again in case the body failed with it still open.
                SystemAPI.SetDiagnosisTest(new NngDiagnosisTest { IsOpen = false });
            }
        }

        [Fact]
        public void ProcessDiagnosisScreen_OpenStartStopClose_ArePublished()
        {
            byte? opened = null;
            // A counter rather than a flag, so the wait below demands exactly one start-or-stop
            // event.
            int toggles = 0;
            bool closed = false;
            Action<byte> onOpen = t => opened = t;
            Action onToggle = () => toggles++, onClose = () => closed = true;
            SystemAPI.ProcessDiagnosticUIOpenEvent += onOpen;
            SystemAPI.ProcessDiagnosticUIStartOrStopEvent += onToggle;
            SystemAPI.ProcessDiagnosticUICloseEvent += onClose;
            try
            {
                // The argument 1 must come back unchanged in the open event.
                Assert.True(SystemAPI.ProcessDiagnosticUIOpen(1));
                Wait(() => opened == 1, "open published");
                Assert.True(SystemAPI.ProcessDiagnosticUIStartOrStop());
                Wait(() => toggles == 1, "start published");
                Assert.True(SystemAPI.ProcessDiagnosticUIClose());
                Wait(() => closed, "close published");
                // After the screen closes, the controller's live status must return to Measure.
                Wait(() => backEnd.Last.ControlStatus == ControllerRunningStatus.Measure, "measuring after close");
            }
            finally
            {
                SystemAPI.ProcessDiagnosticUIOpenEvent -= onOpen;
                SystemAPI.ProcessDiagnosticUIStartOrStopEvent -= onToggle;
                SystemAPI.ProcessDiagnosticUICloseEvent -= onClose;
            }
        }
    }

    /// <summary>Diagnosis on the gas board: the stand-in's pressure drives the low module (-100..700 kPa) past its range.</summary>
    [Collection("GasBackEnd")]
    public class GasSystemJobsTests(GasBackEndFixture backEnd)
    {
        [Fact]
        public void OverPressure_FaultReachesWarningsAndUserLog_AlarmSounds()
        {
            // This file exists beside the back end while the over-range alarm sounds.
            var alarm = Path.Combine(SystemJobsTests.BinDir, "over-range-alarm");
            var start = DateTime.Now.AddSeconds(-2);
            try
            {
                // The target of 900 kPa lies above the top of the low module's range (700 kPa).
                // Controlling towards it drives the pressure past the range.
                Assert.True(ControllerAPI.SetTarget(900, PressureUnit.kPa.Id, PressureType.Gauge).IsSuccess);
                Assert.True(ControllerAPI.SetControl().IsSuccess);
                // The pressure has to rise first, so this waits up to 20 for code 323 in the live
                // list. The message reports the live pressure.
                Assert.True(BackEndFixture.WaitFor(() => SystemAPI.GetLiveDiagnosisCollections()?.DiagnosisList.Any(d => d.ExceptionCode == 323) == true, 20), $"warning at {backEnd.Last.Value}");
                // The same code must be in the user log, stamped after the test started.
                Assert.True(SystemAPI.GetUsersDiagnosis().DiagnosisList.Any(d => d.ExceptionCode == 323 && d.ExceptionDateTime >= start));
                Assert.True(File.Exists(alarm), "over-range alarm");
            }
            finally
            {
                // Venting brings the pressure back under 1 before measuring resumes; the result of
                // that wait is not asserted.
                ControllerAPI.SetVent();
                BackEndFixture.WaitFor(() => Math.Abs(backEnd.Last.Value) < 1, 15);
                ControllerAPI.SetMeasure();
            }
            // Once vented, the alarm file must disappear within 5.
            Assert.True(BackEndFixture.WaitFor(() => !File.Exists(alarm), 5), "alarm stopped");
        }
    }

    /// <summary>The system settings' clock moves the back end's clock: it runs on a back end of its own.</summary>
    public class SystemClockTests : IClassFixture<ClockBackEndFixture>
    {
        /// <summary>
        /// Same polling helper as in SystemJobsTests, with a limit of 10.
        /// </summary>
        static void Wait(Func<bool> done, string what) => Assert.True(BackEndFixture.WaitFor(done, 10), what);

        [Fact]
        public void DateTimeAndTimeZone_AreSetOnTheHostClock()
        {
            var today = DateTime.Now.Date;
            try
            {
                // Three days back, so a clock that was never set cannot pass the date check by
                // chance.
                var day = today.AddDays(-3);
                Assert.True(PersonalizationAPI.SetSystemDate(new NngSystemDate { Year = day.Year, Month = day.Month, Day = day.Day }));
                Assert.True(PersonalizationAPI.SetSystemTime(new NngSystemTime { Hour = 6, Minute = 30, Second = 0 }));
                var now = PersonalizationAPI.GetNngDateTimeNow();
                Assert.Equal(day, now.Date);
                // The clock runs on from 06:30:00, so the gap must be 0 to 10 seconds. A reading
                // of 06:30:03 gives 3.
                Assert.InRange((now - day.AddHours(6.5)).TotalSeconds, 0, 10);
                Wait(() => SystemAPI.GetDateTime().DateTimeNow.Date == day, "clock published");
                // The diagnosis runs on with the clock set back: the diagnosis test's fault shows.
                Assert.True(SystemAPI.SetDiagnosisTest(new NngDiagnosisTest { IsOpen = true, TestValues = new List<byte> { 0, 0x08, 0, 0, 0, 0 } }));
                // With the clock set back, the diagnosis must still run: the test values given
                // here must produce code 214 in the live data.
                Wait(() => SystemAPI.GetFactoryDiagnosticLiveData().DiagnosisList.Any(d => d.ExceptionCode == 214), "fault diagnosed");

                Assert.True(SystemAPI.SetTimeZone("W. Europe Standard Time"));
                Wait(() => SystemAPI.GetDateTime().TimeZoneName == "W. Europe Standard Time", "zone published");
                // A zone ID the host does not know is refused.
                Assert.False(SystemAPI.SetTimeZone("No/Such_Zone"));
            }
            finally
            {
                SystemAPI.SetDiagnosisTest(new NngDiagnosisTest { IsOpen = false });
                // The test process's own clock gives the date, time and local zone ID to set back.
                var now = DateTime.Now;
                PersonalizationAPI.SetSystemDate(new NngSystemDate { Year = now.Year, Month = now.Month, Day = now.Day });
                PersonalizationAPI.SetSystemTime(new NngSystemTime { Hour = now.Hour, Minute = now.Minute, Second = now.Second });
                SystemAPI.SetTimeZone(TimeZoneInfo.Local.Id);
            }
            // After the restore, the back end's date must be today again.
            Assert.Equal(today, PersonalizationAPI.GetNngDateTimeNow().Date);
        }
    }
}
