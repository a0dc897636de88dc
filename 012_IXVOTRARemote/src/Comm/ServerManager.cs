/*
 * Owns one static instance each of the UDP, TCP, serial, GPIB and Bluetooth servers and keeps them
 * on a single shared protocol. Initialzie starts the network servers and the serial server from
 * saved settings. It also subscribes to CommunicationAPI events, so RS232 updates and GPIB insert,
 * remove and change notices rebuild or adjust the matching server. SetProtocol records the
 * protocol and pushes it to every server that exists; the GPIB server takes the recorded one each
 * time it is initialized.
 */
using IXVOTRA.Common.Enum;
using IXVOTRA.Communication.Bluetooth;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngComm.BusinessModel;
using System.IO.Ports;
using Xmas12.Comm.Server;
using Xmas12.Log;

namespace IXVOTRA.Remote.Comm
{
    /// <summary>
    /// 管理所以 server 的類別物件
    /// </summary>
    internal static class ServerManager
    {
        static XUdpServer? s_UdpServer;
        static XTcpServer? s_TcpServer;
        static XSerialServer? s_SerialServer;
        static GPIBDeviceServer? s_GPIBDeviceServer;
        static BLEServer? s_BleServer;

        /// <summary>
        /// Remembered so that a GPIB server initialized after SetProtocol still gets the current
        /// protocol.
        /// </summary>
        static IProtocol? s_CurrentProtocol;

        public static void Initialzie()
        {
            // 初始化網路
            InitializeNetSocket();

            // 初始化 serialport
            var lastCfg = TempConfigMgr.ReadLastSerialportCfg();
            // isSave is false because these values were just read from the saved file.
            InitializeSerialport(lastCfg.Baudrate, lastCfg.Databits, lastCfg.Stopbits, lastCfg.Parity, false);

            // Removing before adding keeps a single subscription if Initialzie runs more than
            // once; the GPIB handlers below follow the same pattern.
            CommunicationAPI.UpdateRS232Event -= InitializeSerialport;
            CommunicationAPI.UpdateRS232Event += InitializeSerialport;

            // GPIB
            CommunicationAPI.GPIBInserted -= CommunicationAPI_GPIBInserted;
            CommunicationAPI.GPIBInserted += CommunicationAPI_GPIBInserted;
            CommunicationAPI.GPIBRemoved -= CommunicationAPI_GPIBRemoved;
            CommunicationAPI.GPIBRemoved += CommunicationAPI_GPIBRemoved;
            CommunicationAPI.GPIBChanged -= CommunicationAPI_GPIBChanged;
            CommunicationAPI.GPIBChanged += CommunicationAPI_GPIBChanged;
        }

        /// <summary>
        /// NewGPIB (the port or device differs) reinitializes the server on the reported port. Address only rewrites the address.
        /// Other change types are ignored.
        /// </summary>
        private static void CommunicationAPI_GPIBChanged(GPIBChangedType type, NngGPIBInfo obj)
        {
            switch (type)
            {
                case GPIBChangedType.NewGPIB:
                    InitializeGPIBServer(obj.PortName, obj.Address);
                    break;
                case GPIBChangedType.Address:
                    s_GPIBDeviceServer?.SetAddress(obj.Address);
                    break;
                default:
                    break;
            }
        }

        private static void CommunicationAPI_GPIBRemoved()
        {
            UninitializeGPIBServer();
        }

        private static void CommunicationAPI_GPIBInserted(NngGPIBInfo obj)
        {
            InitializeGPIBServer(obj.PortName, obj.Address);
        }

        /// <summary>
        /// Stops the network and serial servers and detaches the RS232 handler; the GPIB and
        /// Bluetooth servers and their handlers are left as they are.
        /// </summary>
        public static void Uninitialize()
        {
            UninitializeNetSocket();

            CommunicationAPI.UpdateRS232Event -= InitializeSerialport;
            UninitializeSerialport();
        }

        /// <summary>
        /// 初始化網路傳輸
        /// </summary>
        private static void InitializeNetSocket()
        {
            LogHelper.Info("Local: Initialize NetSocket");
            // 初始化 UDP 與 TCP，協議等 Instruction 設進來再設定
            UninitializeNetSocket();
            // Both servers listen on port 8000 and start with no protocol until SetProtocol
            // assigns one.
            s_UdpServer = new XUdpServer(null, 8000);
            s_UdpServer.Start();

            s_TcpServer = new XTcpServer(null, 8000);
            s_TcpServer.Start();
        }

        /// <summary>
        /// 停止網路傳輸
        /// </summary>
        private static void UninitializeNetSocket()
        {
            s_UdpServer?.Stop();
            s_TcpServer?.Stop();
        }

        /// <summary>
        /// 初始化序列埠
        /// </summary>
        public static void InitializeSerialport(int baudRate, int databits, StopBits stopBits, Parity parity, bool isSave = true)
        {
            // The first call creates the server on COM1 and starts it; later calls change baud
            // rate, data bits, stop bits and parity on the existing port in place, without
            // restarting it.
            if (s_SerialServer == null)
            {
                s_SerialServer = new XSerialServer(null, "COM1", baudRate, databits, stopBits, parity);
                s_SerialServer.Start();
            }
            else
            {
                var serialPort = s_SerialServer.SerialClient.Client;
                serialPort.BaudRate = baudRate;
                serialPort.DataBits = databits;
                serialPort.StopBits = stopBits;
                serialPort.Parity = parity;
            }

            if (isSave)
                TempConfigMgr.WriteLastSerialportCfg(baudRate, databits, stopBits, parity);
        }

        /// <summary>
        /// 停止序列埠
        /// </summary>
        public static void UninitializeSerialport()
        {
            s_SerialServer?.Stop();
            // Clearing the field lets the next InitializeSerialport create and start a fresh
            // server.
            s_SerialServer = null;
        }

        public static void InitializeGPIBServer(string comPort, int address)
        {
            // The GPIB instance is reused across insert and remove cycles; Initialize then only
            // moves it to the new port.
            if (s_GPIBDeviceServer == null)
            {
                s_GPIBDeviceServer = new GPIBDeviceServer();
            }

            s_GPIBDeviceServer.Initialize(comPort, address);
            // The protocol is assigned after Initialize because GPIBDeviceServer ignores it while
            // its serial server is null; when the port is gone on a first-time instance,
            // Initialize returns false and these two calls do nothing.
            s_GPIBDeviceServer.Protocol = s_CurrentProtocol;
            s_GPIBDeviceServer.Start();
        }

        public static void UninitializeGPIBServer()
        {
            // Only stops the server; the instance keeps its port for the next
            // InitializeGPIBServer.
            s_GPIBDeviceServer?.Stop();
        }

        public static void InitializeBluetoothServer()
        {
            if (s_BleServer == null)
            {
                // Created without a protocol, it receives one only on a later SetProtocol call.
                s_BleServer = new BLEServer(null);    // Mobile 不需要事先設好協議
            }
            s_BleServer?.Start();
        }

        public static void UnitializeBluetoothServer()
        {
            s_BleServer?.Stop();
        }

        /// <summary>
        /// 設定當前的協議器
        /// </summary>
        /// <param name="protocol"></param>
        public static void SetProtocol(IProtocol protocol)
        {
            // One protocol object is shared by all servers, and servers that do not exist yet are
            // skipped.
            s_CurrentProtocol = protocol;
            if (s_TcpServer != null) s_TcpServer.Protocol = protocol;
            if (s_UdpServer != null) s_UdpServer.Protocol = protocol;
            if (s_SerialServer != null) s_SerialServer.Protocol = protocol;
            if (s_GPIBDeviceServer != null) s_GPIBDeviceServer.Protocol = protocol;
            if (s_BleServer != null) s_BleServer.Protocol = protocol;
        }
    }
}
