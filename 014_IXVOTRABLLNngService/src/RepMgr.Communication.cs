/*
 * Answers NNG request messages. Each handler unpacks a typed model from the NngCommMsg with
 * GetNngModel, then works on a pressure module, the operating system's Ethernet and WLAN stack, or
 * ConfigCenter settings, and returns a small Nng result model. The two InitHandler methods bind
 * the communication and configuration-management handlers to RepService by MethodName, so they
 * must run before those requests arrive. The calibration submit handler reads and clears shared
 * calibration state on ServiceManager, restoring the pressure type that was saved before
 * calibration. The WLAN handlers share the stored WLAN config: ConnectPoint records the last
 * network name and SetWLANTurnOnOff records the enable flag, and SetWLANEthernet reads both to
 * reconnect after it restarts the adapter.
 */
using Xmas12.Message.NNG;
using Xmas12.Message.NNG.CommMsg;
using Xmas12.Business;
using IXVOTRA.NngComm.BusinessModel;
using System.Collections.Generic;
using System;
using IXVOTRA.NngComm.BusinessModel.Module;
using IXVOTRA.BLL.NngService;
using IXVOTRA.Common.Enum;
using IXVOTRA.BLL.Controller;
using IXVOTRA.NngComm.BusinessModel.SysData;
using Xmas12.Core;
using Xmas12.Business.PressureModule;
using IXVOTRA.NngComm.BusinessModel.ConfigBackup;
using Xmas12.OS.Network;
using System.Net.NetworkInformation;
using System.Linq;
using Xmas12.Log;
using Xmas12.OS.WLAN;
using Xmas12.OS.WIFI;

namespace IXVOTRA.BLL.NngService
{
    partial class RepMgr
    {

        #region 常规校准
        /// <summary>
        /// 写入校准日期
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        private static NngBooleanModel CalSubmitWithDate(NngCommMsg msg)
        {
            // Stays false unless a submit command runs and reports success; an exception from
            // unpacking the model or from the command is swallowed and also yields false.
            bool successd = false;
            try
            {
                NngCalSubmitWithDate model = msg.GetNngModel<NngCalSubmitWithDate>();
                // A null module gives false, and in that case the ServiceManager calibration state
                // below is left untouched.
                var pm = ServiceManager.GetPressureModuleByModuleIndex(model.ModuleIndex);
                if (pm != null)
                {
                    // Multi-range modules use a separate command; both variants receive the
                    // module's SW version, the role and the date from the message.
                    if (model.IsMultiRange)
                    {
                        successd = pm.PMCommands.CalSubmitWithDatet_MultiRange(pm.SWVersion, model.Role, model.Date);
                    }
                    else
                    {
                        successd = pm.PMCommands.CalSubmitWithDate(pm.SWVersion, model.Role, model.Date);
                    }
                    // Live data mode goes back to 0 whether or not the submit succeeded.
                    ServiceManager.Controller.Board.LiveDataRunningMode = 0;

                    // (PressureType)(-1) marks that no pressure type was saved before calibration;
                    // only a saved type that differs from the current one causes a switch back.
                    if (ServiceManager.CalibrationBeforePType != (PressureType)(-1))
                    {
                        if (ServiceManager.CalibrationBeforePType != ServiceManager.Controller.PressureType)
                        {
                            // The restored pressure type is set on the object returned by Clone
                            // and then applied through SetControlOption.
                            var controloption = ServiceManager.Controller.ControlOption.Clone();
                            controloption.PressureType = ServiceManager.CalibrationBeforePType;

                            // If restoring the pressure type fails, the handler returns false even
                            // when the submit succeeded, and the resets below are skipped, so the
                            // saved calibration state remains.
                            if (!ServiceManager.Controller.SetControlOption(controloption))
                                return new NngBooleanModel(false);
                        }
                    }

                    // Resetting to null and the -1 markers ends the calibration session; this
                    // happens whatever the submit result was.
                    ServiceManager.CalibrationPFItem = null;
                    ServiceManager.CalibrationBeforePType = (PressureType)(-1);
                    ServiceManager.CalibrationPMType = (BoardPMType)(-1);

                }
                else
                {
                    successd = false;
                }

            }
            catch (Exception)
            {

                successd = false;
            }

            return new NngBooleanModel(successd);
        }

        private static void UnSetPMRangeFilter(TelveriaPressureModule pm)
        {
        }

        private static void UnSetPMRangeStability(TelveriaPressureModule pm)
        {
        }

        private static void ResetSetPMRangeFilter(TelveriaPressureModule pm)
        {
        }

        private static void ResetSetPMRangeStability(TelveriaPressureModule pm)
        {
        }
        #endregion
        #region 多量程校准

        /// <summary>
        /// 写入校准点个数
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        private static NngBooleanModel WriteCalPointCount_MultiRange(NngCommMsg arg)
        {
            // A null model or an unknown module index gives false without sending a command.
            var para = arg.GetNngModel<NngCalPointCount>();
            bool resule = false;
            if (para != null)
            {
                var pm = ServiceManager.GetPressureModuleByModuleIndex(para.ModuleIndex);
                resule = pm != null && pm.PMCommands.SetCalPointsCount_MultiRange(para.Role, para.CalPointCount);
            }


            return new NngBooleanModel(resule);
        }

        /// <summary>
        /// 读取校准点个数
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        private static NngIntgerModel ReadCalPointCount_MultiRange(NngCommMsg arg)
        {
            // Reads the point count from the role and module named in the message.
            var para = arg.GetNngModel<NngCalModule>();
            int restore = 0;
            if (para != null)
            {
                var pm = ServiceManager.GetPressureModuleByModuleIndex(para.ModuleIndex);
                // The reply stays 0 when the model is null or no module matches; otherwise it is
                // whatever the out parameter receives, because the command's boolean result is not
                // checked.
                pm?.PMCommands.GetCalPointsCount_MultiRange(para.Role, out restore);
            }
            return new NngIntgerModel(restore);
        }


        #endregion

        #region 通讯管理

        /// <summary>
        /// Binds each communication MethodName to one handler in this class.
        /// </summary>
        private static void InitHandler_Communication()
        {
            RepService.RegisterMessageHandler(MethodName.GetRS232, GetRS232);
            RepService.RegisterMessageHandler(MethodName.SetRS232, SetRS232);
            RepService.RegisterMessageHandler(MethodName.SetEthernet, SetEthernet);
            RepService.RegisterMessageHandler(MethodName.SetWLANEthernet, SetWLANEthernet);
            RepService.RegisterMessageHandler(MethodName.SetWLANTurnOnOff, SetWLANTurnOnOff);
            RepService.RegisterMessageHandler(MethodName.GetWlanPoints, GetWlanPoints);
            RepService.RegisterMessageHandler(MethodName.DisConnectPoint, DisConnectPoint);
            RepService.RegisterMessageHandler(MethodName.DeleteProfilePoint, DeleteProfilePoint);
            RepService.RegisterMessageHandler(MethodName.ConnectPoint, ConnectPoint);
            RepService.RegisterMessageHandler(MethodName.GetCommunicationProtocolList, GetCommunicationProtocolList);
            RepService.RegisterMessageHandler(MethodName.SetCommunicationProtocol, SetCommunicationProtocol);
            RepService.RegisterMessageHandler(MethodName.GetCommunicationProtocolInfo, GetCommunicationProtocolInfo);
            RepService.RegisterMessageHandler(MethodName.SetGPIBInfo, SetGPIBInfo);
        }

        public static NngBooleanModel SetGPIBInfo(NngCommMsg msg)
        {

            // Only Address is taken from the message; every other GPIB setting keeps its stored
            // value.
            var gpibinfo = msg.GetNngModel<NngGPIBInfo>();
            var gpibconfig = ConfigCenter.UserConfigManager.GetGPIBConfig();
            gpibconfig.Address = gpibinfo.Address;
            var flag = ConfigCenter.UserConfigManager.SetGPIBConfig(gpibconfig);
            // The GPIB change is published only after the config was saved.
            if (flag)
            {
                SystemPubService.SystemPubGPIB();
            }
            return new NngBooleanModel(flag);
        }

        /// <summary>
        /// The message body is not read; the reply comes from the stored config through the
        /// parameterless overload.
        /// </summary>
        private static NngRS232 GetRS232(NngCommMsg msg)
        {
            return GetRS232();
        }

        internal static NngRS232 GetRS232()
        {
            // Copies baud rate, data bits, stop bits and parity from the stored RS232 config into
            // a new reply model.
            NngRS232 rs232 = new NngRS232();

            var config = ConfigCenter.UserConfigManager.GetRS232Config();
            rs232.BaudRate = config.BaudRate;
            rs232.DataBits = config.DataBits;
            rs232.COMStopBits = config.COMStopBits;
            rs232.COMParity = config.COMParity;

            return rs232;
        }
        private static NngBooleanModel SetRS232(NngCommMsg msg)
        {
            // Read-modify-write: only these four fields are replaced on the stored config before
            // it is written back.
            NngRS232 rs232 = msg.GetNngModel<NngRS232>();

            var config = ConfigCenter.UserConfigManager.GetRS232Config();
            config.BaudRate = rs232.BaudRate;
            config.DataBits = rs232.DataBits;
            config.COMStopBits = rs232.COMStopBits;
            config.COMParity = rs232.COMParity;

            ConfigCenter.UserConfigManager.SetRS232Config(config);
            // The reply is true whenever no exception occurs; the return value of SetRS232Config
            // is not looked at.
            return new NngBooleanModel() { BooleanValue = true };

        }

        private static NngBooleanModel SetEthernet(NngCommMsg msg)
        {
            NngSetEthernet paras = msg.GetNngModel<NngSetEthernet>();
            if (paras != null)
            {
                // The adapter name must match a listed Ethernet adapter exactly, with
                // case-sensitive comparison; otherwise nothing is changed and false is returned.
                List<string> lanlist = NetWorkUtil.GetEthernetAdapterList();

                if (!lanlist.Exists(o => o == paras.AdapterName))
                {
                    return new NngBooleanModel(false);

                }

                EthernetClass eth = new EthernetClass(paras.AdapterName);

                // The adapter is reconfigured when the DHCP mode changes, or whenever static
                // addressing is requested, so static values are reapplied even if DHCP is already
                // off. Example: adapter on DHCP and DHCP requested, nothing is done and the reply
                // is true; adapter on DHCP and static requested, DHCP is disabled, IP, mask and
                // gateway are set and the adapter restarts.
                if (eth.DhcpEnabled != paras.IsSelectedDHCP || paras.IsSelectedDHCP == false)
                {
                    eth.SetDHCPEnabled(paras.IsSelectedDHCP);
                    if (paras.IsSelectedDHCP == false)
                    {
                        eth.SetIpAddress(paras.IPAddress);
                        eth.SetSubnetMask(paras.SubnetMask);
                        eth.SetDefaultGateway(paras.Gateway);
                        // Writes pending HKLM registry changes out before the adapter restart.
                        Microsoft.Win32.Registry.LocalMachine.Flush();
                    }
                    // The restart is tried twice; the handler reports false only if both attempts
                    // fail.
                    if (!eth.RestartAdapter())
                    {
                        if (!eth.RestartAdapter())
                        {
                            return new NngBooleanModel(false);
                        }
                    }
                }

                return new NngBooleanModel(true);


            }
            else
                return new NngBooleanModel(false);


        }

        /// <summary>
        /// Same addressing rules as SetEthernet, but the adapter must be enabled rather than appear
        /// in the Ethernet list, and a Wi-Fi reconnect follows a successful restart.
        /// </summary>
        private static NngBooleanModel SetWLANEthernet(NngCommMsg msg)
        {
            var nngPrams = msg.GetNngModel<NngSetEthernet>();

            if (nngPrams == null)
                return new NngBooleanModel(false);
            var eth = new EthernetClass(nngPrams.AdapterName);
            // A disabled adapter is refused before any setting is touched.
            if (eth == null || !eth.AdapterEnabled)
                return new NngBooleanModel(false);

            if (eth.DhcpEnabled != nngPrams.IsSelectedDHCP || nngPrams.IsSelectedDHCP == false)
            {
                eth.SetDHCPEnabled(nngPrams.IsSelectedDHCP);
                if (nngPrams.IsSelectedDHCP == false)
                {
                    eth.SetIpAddress(nngPrams.IPAddress);
                    eth.SetSubnetMask(nngPrams.SubnetMask);
                    eth.SetDefaultGateway(nngPrams.Gateway);
                    Microsoft.Win32.Registry.LocalMachine.Flush();
                }
                if (!eth.RestartAdapter())
                {
                    if (!eth.RestartAdapter())
                    {
                        return new NngBooleanModel(false);
                    }
                }

                // The reconnect runs only when the addressing branch ran. It needs WLAN enabled in
                // the stored config, the radio on for the interface GUID, and a remembered network
                // name saved by ConnectPoint.
                var config = IXVOTRA.ConfigCenter.UserConfigManager.GetWALNConfig();
                var wifi = new Wifi();

                if (wifi != null && !string.IsNullOrEmpty(wifi.WlanInterfaceGuid))
                {
                    if (config.Enable)
                    {
                        if (WlanManager.Instance.WlanIsTurnOn(new System.Guid(wifi.WlanInterfaceGuid)))
                        {
                            if (!string.IsNullOrEmpty(config.LastConnectWifiName))
                            {
                                // Picks the first visible access point whose name exactly equals
                                // the remembered one; a missing network simply skips the
                                // reconnect.
                                var wifipoint = wifi.GetAccessPoints()?.Where(m => m.Name == config.LastConnectWifiName).FirstOrDefault();
                                if (wifipoint != null)
                                {
                                    var wifirequest = new AuthRequest(wifipoint);
                                    // Starts an asynchronous connect with a 6000 timeout and does
                                    // not wait for it, so the reply is true regardless of the
                                    // connection outcome.
                                    wifipoint.ConnectAsync(wifirequest, false, null, 6000);
                                }
                            }
                        }
                    }
                }
            }

            return new NngBooleanModel(true);


        }

        private static NngBooleanModel SetWLANTurnOnOff(NngCommMsg msg)
        {
            bool successed = false;

            try
            {
                // The adapter GUID string comes from the message; a malformed GUID throws, the
                // exception is logged, and false is returned.
                NngSetWLANTurnOnOff paras = msg.GetNngModel<NngSetWLANTurnOnOff>();
                if (paras.Enable)
                {
                    successed = WlanManager.Instance.WlanTurnOn(new System.Guid(paras.AdapterGuid));
                }
                else
                {
                    successed = WlanManager.Instance.WlanTurnOff(new System.Guid(paras.AdapterGuid));
                }
                var config = IXVOTRA.ConfigCenter.UserConfigManager.GetWALNConfig();
                // The stored Enable flag changes only after the radio call succeeds, so the config
                // follows the actual switch result.
                if (successed)
                {
                    config.Enable = paras.Enable;
                    IXVOTRA.ConfigCenter.UserConfigManager.SetWLANConfig(config);
                }

            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
            return new NngBooleanModel(successed);

        }
        /// <summary>
        /// 获取WLAN信号列表
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        private static NngWlanPoints GetWlanPoints(NngCommMsg msg)
        {
            // If an exception occurs before the list is assigned, the reply keeps the model's
            // default WlanPoints value.
            NngWlanPoints points = new NngWlanPoints();
            try
            {
                var nngPointList = new List<NngWlanPoint>();
                var wifi = new Wifi();
                // Scans three times and merges the results, so a network missed by one scan can
                // still appear in the list.
                for (int i = 0; i < 3; i++)
                {
                    var wifilists = wifi.GetAccessPoints().ToList();
                    if (wifilists != null && wifilists.Count > 0)
                    {
                        foreach (var wifipoint in wifilists)
                        {
                            // Names that are empty or made only of NUL characters and whitespace
                            // are skipped; replacing NUL with a space lets IsNullOrWhiteSpace
                            // catch them, while the stored name stays unchanged.
                            if (!string.IsNullOrWhiteSpace(wifipoint.Name.Replace('\0', ' ')))
                            {
                                // Entries are de-duplicated by name. Signal, profile and password
                                // flags come from the first sighting, and only IsConnecting is
                                // updated by later sightings.
                                var nngpoint = nngPointList.Where(o => o.WIFIName == wifipoint.Name).FirstOrDefault();
                                if (nngpoint == null)
                                {
                                    var wfrequest = new AuthRequest(wifipoint);

                                    nngPointList.Add(new NngWlanPoint()
                                    {
                                        SignalStrength = wifipoint.SignalStrength,
                                        WIFIName = wifipoint.Name,
                                        IsConnecting = wifipoint.IsConnected,
                                        HasProfile = wifipoint.HasProfile,
                                        IsPasswordRequired = wfrequest.IsPasswordRequired,


                                    });
                                }
                                else
                                {
                                    nngpoint.IsConnecting = wifipoint.IsConnected;
                                }
                            }
                        }
                    }

                }
                // Connected networks come first, then stronger signals. Example: a connected
                // network at 40 is listed before an unconnected one at 90, which precedes one at
                // 70.
                nngPointList = nngPointList.OrderByDescending(p => p.IsConnecting).ThenByDescending(p => p.SignalStrength).ToList();

                points.WlanPoints = nngPointList;


            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }



            return points;
        }

        private static NngBooleanModel DisConnectPoint(NngCommMsg msg)
        {


            bool flag = false;
            try
            {
                // The message carries the network name to disconnect as a plain string.
                var nngString = msg.GetNngModel<NngStringModel>();
                var wifi = new Wifi();
                var wifiPoint = wifi.GetAccessPoints().Where(o => o.Name == nngString.StringValue).FirstOrDefault();
                if (wifiPoint != null)
                {
                    wifiPoint.DisConnect();
                }
                // True also when no network has that name; false only when an exception was
                // logged.
                flag = true;
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }

            return new NngBooleanModel(flag);

        }
        private static NngBooleanModel DeleteProfilePoint(NngCommMsg msg)
        {


            bool flag = false;
            try
            {
                // Uses the same name lookup as DisConnectPoint, but deletes the stored profile
                // instead.
                var nngString = msg.GetNngModel<NngStringModel>();
                var wifi = new Wifi();
                var wifiPoint = wifi.GetAccessPoints().Where(o => o.Name == nngString.StringValue).FirstOrDefault();
                if (wifiPoint != null)
                {
                    wifiPoint.DeleteProfile();
                }
                // An unknown name still gives true; only an exception gives false.
                flag = true;
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }

            return new NngBooleanModel(flag);

        }
        private static NngBooleanModel ConnectPoint(NngCommMsg msg)
        {
            bool flag = false;
            try
            {
                var wifi = new Wifi();
                NngWifiConnect paras = msg.GetNngModel<NngWifiConnect>();

                var wlanpoint = wifi.GetAccessPoints().Where(o => o.Name == paras.Name).FirstOrDefault();
                // Acts only on a visible network that is not already connected; an unknown or
                // already connected name returns false.
                if (wlanpoint != null && !wlanpoint.IsConnected)
                {
                    var wifirequest = new AuthRequest(wlanpoint);
                    // Without a password the AuthRequest is used as constructed; with one, domain
                    // and user name are cleared and the password is set.
                    if (!string.IsNullOrEmpty(paras.Password))
                    {
                        wifirequest.Domain = string.Empty;
                        wifirequest.Username = string.Empty;
                        wifirequest.Password = paras.Password;
                    }
                    // Blocks for up to 10000 while connecting.
                    flag = wlanpoint.Connect(wifirequest, false, 10000);
                    if (flag)
                    {
                        // A successful connect records the name so SetWLANEthernet can reconnect
                        // to it later.
                        var config = IXVOTRA.ConfigCenter.UserConfigManager.GetWALNConfig();
                        config.LastConnectWifiName = paras.Name;
                        IXVOTRA.ConfigCenter.UserConfigManager.SetWLANConfig(config);
                    }

                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }

            return new NngBooleanModel(flag);

        }


        private static NngCommunicationProtocolInfo GetCommunicationProtocolInfo(NngCommMsg msg)
        {
            var pinfo = new NngCommunicationProtocolInfo();
            var config = ConfigCenter.UserConfigManager.GetProtocolConfig();
            var insconfig = ConfigCenter.MfrConfigManager.GetInstructionConfig();
            // Looks up the user's selected protocol name in the manufacturer instruction list.
            var selectIns = insconfig.Items.FirstOrDefault(o => o.Name == config.Selected);
            if (selectIns == null)
            {
                // Falls back to SCPI with an empty dllPath when the selected name is empty or not
                // found.
                pinfo.Name = "SCPI";
                pinfo.dllPath = "";

            }
            else
            {
                pinfo.Name = selectIns.Name;
                pinfo.dllPath = selectIns.Dll;
            }
            return pinfo;
        }

        private static NngBooleanModel SetCommunicationProtocol(NngCommMsg msg)
        {

            var para = msg.GetNngModel<NngStringModel>();
            var mfrconfig = ConfigCenter.MfrConfigManager.GetInstructionConfig();
            var userconfig = ConfigCenter.UserConfigManager.GetProtocolConfig();
            // Only names found in the manufacturer instruction list are accepted. Visible is not
            // checked here, so a hidden entry can still be selected by name.
            var selectIns = mfrconfig.Items.FirstOrDefault(o => o.Name == para.StringValue);
            bool flag = false;
            if (selectIns != null)
            {
                // The protocol change is published before the user config is saved; an unknown
                // name changes nothing and returns false.
                SystemPubService.UpdateProtocol(new NngCommunicationProtocolInfo()
                {
                    Name = selectIns.Name,
                    dllPath = selectIns.Dll

                });
                userconfig.Selected = selectIns.Name;
                ConfigCenter.UserConfigManager.SetProtocolConfig(userconfig);

                flag = true;
            }


            return new NngBooleanModel(flag);

        }

        private static NngCommunicationProtocolList GetCommunicationProtocolList(NngCommMsg msg)
        {
            var plist = new NngCommunicationProtocolList();
            var config = ConfigCenter.UserConfigManager.GetProtocolConfig();
            // An empty stored selection is reported as SCPI; a non-empty one is reported as
            // stored, even if it is not in the list below.
            plist.Selected = string.IsNullOrEmpty(config.Selected) ? "SCPI" : config.Selected;
            var insconfig = ConfigCenter.MfrConfigManager.GetInstructionConfig();
            // 只返回可见的
            foreach (var item in insconfig.Items)
            {
                // Entries with Visible false are left out of the list.
                if (item.Visible)
                {
                    plist.ProtocolList.Add(item.Name);
                }
            }
            return plist;
        }

        private static bool CheckGateWayIsUsed(string orderGateWay)
        {
            NetworkInterface[] adapters = NetworkInterface.GetAllNetworkInterfaces();
            foreach (NetworkInterface adapter in adapters)
            {
                IPInterfaceProperties Properties = adapter.GetIPProperties();
                // Only the first gateway of each interface is compared, as an exact string.
                string gateway = Properties.GatewayAddresses.FirstOrDefault()?.Address.ToString();
                if (!String.IsNullOrEmpty(gateway) && gateway == orderGateWay)
                {
                    // Returns true at the first interface whose gateway matches; it is false when
                    // none match or the argument is null or empty.
                    return true;
                }
            }
            return false;
        }

        #endregion

        #region 配置管理

        /// <summary>
        /// Binds the four configuration backup and restore MethodNames to their handlers.
        /// </summary>
        private static void InitHandler_ConfigurationManagement()
        {
            RepService.RegisterMessageHandler(MethodName.ConfigBackup, ConfigBackup);
            RepService.RegisterMessageHandler(MethodName.ConfigRestore, ConfigRestore);
            RepService.RegisterMessageHandler(MethodName.ConfigRestoreFromLast, ConfigRestoreFromLast);
            RepService.RegisterMessageHandler(MethodName.ConfigUnZip, ConfigUnZip);
        }

        private static NngBooleanModel ConfigBackup(NngCommMsg msg)
        {
            var para = msg.GetNngModel<NngConfigBackup>();
            // The role is reduced to one flag, true only for Manufacturer; the two trailing true
            // arguments are passed unchanged.
            var result = IXVOTRA.ConfigCenter.ConfigBackupHelper.Backup(para.Name, para.Role == PasswordRole.Manufacturer, true, true);
            return new NngBooleanModel(result);
        }

        private static NngBooleanModel ConfigRestore(NngCommMsg msg)
        {
            var para = msg.GetNngModel<NngConfigBackup>();
            // Restores the backup named in the message, with the same role flag and trailing
            // arguments as ConfigBackup.
            var result = IXVOTRA.ConfigCenter.ConfigBackupHelper.Restore(para.Name, para.Role == PasswordRole.Manufacturer, true, true);
            return new NngBooleanModel(result);
        }

        private static NngBooleanModel ConfigRestoreFromLast(NngCommMsg msg)
        {
            var para = msg.GetNngModel<NngConfigBackup>();
            // No backup name is used here; only the role flag chooses what is restored from the
            // last backup.
            var result = IXVOTRA.ConfigCenter.ConfigBackupHelper.RestoreFormLast(para.Role == PasswordRole.Manufacturer, true, true);
            return new NngBooleanModel(result);
        }

        private static NngBooleanModel ConfigUnZip(NngCommMsg msg)
        {
            var para = msg.GetNngModel<NngConfigBackup>();
            // Only the name is used; the role in the message is ignored.
            var result = IXVOTRA.ConfigCenter.ConfigBackupHelper.UnZip(para.Name);
            return new NngBooleanModel(result);

        }
        #endregion

    }
}
