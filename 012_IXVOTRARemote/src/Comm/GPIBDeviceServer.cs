/*
 * Drives a serial-attached GPIB adapter. It keeps one XSerialServer for normal traffic. To
 * configure the adapter it stops that server, opens a separate SerialPort with the same settings,
 * sends "++" text commands, then restarts the server. Initialize picks or changes the port and
 * then calls Config, which reads each adapter setting and writes it only when it differs;
 * SetAddress does the same for the address alone. Every command goes through one of two helpers:
 * SendQueryCommands waits for a CR LF terminated reply, and SendSettingCommands only watches
 * briefly for an error text.
 */
using System.IO.Ports;
using System.Text;
using Xmas12.Comm.Server;

namespace IXVOTRA.Remote.Comm
{
    /// <summary>
    /// GPIB Device Server 類別。
    /// </summary>
    internal class GPIBDeviceServer
    {
        /// <summary>
        /// 設備有效位置。
        /// </summary>
        public const int ADDRESS_MIN = 0;
        /// <summary>
        /// Config writes the address only when it lies in 0 to ADDRESS_MAX, so a value such as 31
        /// or -1 leaves the adapter's address as it was.
        /// </summary>
        public const int ADDRESS_MAX = 30;
        /// <summary>
        /// Command terminator。
        /// </summary>
        /// <remarks>
        /// 故意寫 \r\n 而不直接用 Environment.NewLine 來寫是因為 Fix 值是 \r\n，這樣程式碼才好改。
        /// </remarks>
        public const string COMMAND_TERMINATOR = "\r\n";

        /// <summary>
        /// 序列 Server。
        /// </summary>
        private XSerialServer SerialServer { get; set; }

        /// <summary>
        /// 初始化。
        /// </summary>
        public bool Initialize(string comPort, int address)
        {
            // 首先，先檢查是否有 GPIB 這支序列埠；如果不存在，則表示使用者先前偵測到有接上 GPIB
            // 但是之後用手把線拔掉，於是這時候我們就無須再嘗試起動 GPIB。
            if (!SerialPort.GetPortNames().Contains(comPort))
                return false;

            // The first call builds the server with fixed 115200 8N1 settings; later calls reuse
            // it and only move it to the new port.
            if (SerialServer == null)
            {
                SerialServer = new XSerialServer(
                    null,
                    comPort,
                    115200,
                    8,
                    StopBits.One,
                    Parity.None);

                // The RTS/CTS handshake and DTR are set on the underlying SerialPort here;
                // SetSerialPortSettings repeats them for the temporary port that Config opens.
                var curSerialPort = SerialServer.SerialClient.Client;
                curSerialPort.Handshake = Handshake.RequestToSend;
                curSerialPort.DtrEnable = true;
                // DiscardNull and ParityReplace keep their defaults (no effect with Parity.None): their setters throw under Mono.
            }
            else
            {
                var sp = SerialServer.SerialClient.Client;
                // SerialPort does not allow PortName to change while the port is open, so a
                // running server is stopped first; Config restarts it.
                if (SerialServer.SerialClient.IsOpen)
                    SerialServer.Stop();
                sp.PortName = comPort;
            }

            // 設定 GPIB
            Config(address);

            // Returns true even when Config could not reach the adapter, because Config reports no
            // failure.
            return true;
        }

        /// <summary>
        /// 起動通訊。
        /// </summary>
        public void Start()
        {
            // Start and Stop do nothing until Initialize has created the server.
            if (SerialServer != null)
                SerialServer.Start();
        }

        /// <summary>
        /// 停止通訊。
        /// </summary>
        public void Stop()
        {
            if (SerialServer != null)
                SerialServer.Stop();
        }

        /// <summary>
        /// 清空類別。
        /// </summary>
        public void Uninitialize()
        {
            if (SerialServer != null)
            {
                SerialServer.Stop();
                // Clearing the field makes the next Initialize build a new server on the given
                // port instead of reusing this one.
                SerialServer = null;
            }
        }

        /// <summary>
        /// Copies port name, baud rate, data bits, stop bits, parity and RTS from the server's own
        /// port onto a fresh SerialPort, so the temporary connection used by Config and SetAddress
        /// matches the server's line settings; it does nothing if either argument is null.
        /// </summary>
        private void SetSerialPortSettings(SerialPort sp, XSerialServer serialServer)
        {
            if (serialServer != null && sp != null)
            {
                var cfg = SerialServer.SerialClient.Client;
                sp.PortName = cfg.PortName;
                sp.BaudRate = cfg.BaudRate;
                sp.DataBits = cfg.DataBits;
                sp.StopBits = cfg.StopBits;
                sp.Parity = cfg.Parity;
                sp.RtsEnable = cfg.RtsEnable;

                // Handshake and DTR are set explicitly rather than copied.
                sp.Handshake = Handshake.RequestToSend;
                sp.DtrEnable = true;
                // DiscardNull and ParityReplace keep their defaults (no effect with Parity.None): their setters throw under Mono.
            }
        }

        /// <summary>
        /// 將 GPIB 內部的設定參數改成 Gpmet 期望的值。
        /// </summary>
        /// <param name="address">Gpmet 的 GPIB 設備 Address.</param>
        public void Config(int address)
        {
            // A separate SerialPort is used because the server's own port has to be closed while
            // the commands here are exchanged.
            var sp = new SerialPort();

            // 因為稍後會開啟指定的序列埠，因此要先關閉序列埠來完成設定，完成之後再重新開啟序列埠繼續原來的動作。
            if (SerialServer != null)
            {
                if (SerialServer.SerialClient.IsOpen)
                    SerialServer.Stop();
            }

            // With no server, sp keeps SerialPort's default settings.
            SetSerialPortSettings(sp, SerialServer);
            try
            {
                // If Open or any command throws, the empty catch skips every remaining step and
                // the finally block still closes the port and restarts the server.
                sp.Open();

                // 啟動自動儲存設定。
                if (Cmd_GetAutoSaveCfgEnable(sp, out bool enable))
                {
                    // Each block queries first and writes only on a differing value; if a query
                    // fails or its reply does not parse, nothing is written for that setting.
                    if (!enable)
                    {
                        Cmd_SetAutoSaveCfgEnable(sp, true);
                    }
                }
                // 設為 Device (0)。
                if (Cmd_GetMode(sp, out int mode))
                {
                    // Mode 0 is written whenever the adapter reports another number; for example,
                    // a reply of 1 leads to "++mode 0".
                    if (mode != 0)
                    {
                        Cmd_SetMode(sp, 0);
                    }
                }
                // 資料接收終止符號啟動或關閉。
                if (Cmd_GetEOTEnable(sp, out enable))
                {
                    if (!enable)
                    {
                        Cmd_SetEOTEnable(sp, true);
                    }
                }
                // 將資料接收終止符號設為換行字元。
                char eot = '\n'; // EOT 0x0A
                // The character travels as a decimal byte: '\n' is sent as "++eot_char 10", and a
                // reply of "10" reads back as '\n', so no write follows.
                if (Cmd_GetEOTChar(sp, out char eotChar))
                {
                    if (eotChar != eot)
                        Cmd_SetEOTChar(sp, eot);
                }
                // 啟動出貨最後一個字元加上 EOI (End-Of-Identify after sending the last character)。
                if (Cmd_GetEOIEnable(sp, out enable))
                {
                    if (!enable)
                        Cmd_SetEOIEnable(sp, true);
                }
                // 啟動接收命令終止字串。
                if (Cmd_GetEOSEnable(sp, out enable))
                {
                    if (!enable)
                        Cmd_SetEOSEnable(sp, true);
                }

                // No query precedes this write, so it is sent even when the adapter already has
                // this address.
                if (address >= 0 && address <= ADDRESS_MAX)
                {
                    // 依照 Gpmet 定義的值設定 Address。
                    Cmd_SetAddress(sp, address);
                }
            }
            catch { }
            finally
            {
                // The temporary port is closed before the server restarts so both never hold the
                // port at once; the server is started even if it was not running before Config.
                sp?.Close();
                SerialServer?.Start();
            }
        }

        /// <summary>
        /// Changes only the adapter address, using the same stop, temporary-port and restart
        /// pattern as Config but with no range check. It returns false only when the set command
        /// draws an error reply; a failed query, an equal address or an exception all leave success
        /// true.
        /// </summary>
        public bool SetAddress(int address)
        {
            var sp = new SerialPort();

            // 因為稍後會開啟指定的序列埠，因此要先關閉序列埠來完成設定，完成之後再重新開啟序列埠繼續原來的動作。
            if (SerialServer != null)
            {
                if (SerialServer.SerialClient.IsOpen)
                    SerialServer.Stop();
            }

            SetSerialPortSettings(sp, SerialServer);
            bool success = true;
            try
            {
                sp.Open();

                if (Cmd_GetAddress(sp, out int readAddress))
                {
                    if (address != readAddress)
                    {
                        success = Cmd_SetAddress(sp, address);
                    }
                }
            }
            catch { }
            finally
            {
                sp?.Close();
                SerialServer?.Start();
            }
            return success;
        }

        /// <summary>
        /// 取得 GPIB 設備的 Address。
        /// </summary>
        /// <param name="sp"></param>
        /// <param name="address"></param>
        /// <returns></returns>
        public bool Cmd_GetAddress(SerialPort sp, out int address)
        {
            // Callers see -1 when the query fails; a reply that is not an integer makes
            // int.TryParse set 0 and return false.
            address = -1;
            if (SendQueryCommands(sp, "++addr", COMMAND_TERMINATOR, out string resp))
            {
                return int.TryParse(resp, out address);
            }
            else
                return false;
        }
        /// <summary>
        /// 設定 GPIB 設備的 Address。
        /// </summary>
        /// <param name="address">GPIB 設備的 Address，必須於 0 ~ 30</param>
        /// <returns></returns>
        public bool Cmd_SetAddress(SerialPort sp, int address)
        {
            // Returns true unless the adapter answers "Unrecognized command" within the short wait
            // window.
            if (SendSettingCommands(sp, $"++addr {address}", COMMAND_TERMINATOR))
            {
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// 取得 GPIB 設備模式。
        /// </summary>
        /// <param name="sp"></param>
        /// <param name="mode"></param>
        /// <returns></returns>
        public bool Cmd_GetMode(SerialPort sp, out int mode)
        {
            mode = -1;
            if (SendQueryCommands(sp, "++mode", COMMAND_TERMINATOR, out string resp))
            {
                return int.TryParse(resp, out mode);
            }
            else
                return false;
        }
        /// <summary>
        /// 設定 GPIB 設備模式（當作 device 或是 Controller）。
        /// </summary>
        /// <param name="mode">0：Device；1：Controller。</param>
        /// <returns></returns>
        public bool Cmd_SetMode(SerialPort sp, int mode)
        {
            if (SendSettingCommands(sp, $"++mode {mode}", COMMAND_TERMINATOR))
            {
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// 取得自動轉指令模式啟動或關閉。
        /// </summary>
        /// <param name="sp"></param>
        /// <param name="autoSaveEnable"></param>
        /// <returns></returns>
        public bool Cmd_GetAutoSaveCfgEnable(SerialPort sp, out bool autoSaveEnable)
        {
            autoSaveEnable = false;
            if (SendQueryCommands(sp, "++savecfg", COMMAND_TERMINATOR, out string resp))
            {
                if (int.TryParse(resp, out int saveCfgEnable))
                {
                    // Only a reply of exactly 1 counts as enabled; 0 or any other integer reads as
                    // disabled but still returns true.
                    autoSaveEnable = saveCfgEnable == 1 ? true : false;
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 設定自動轉指令模式啟動或關閉。
        /// </summary>
        /// <param name="sp"></param>
        /// <param name="autoSaveEnable"></param>
        /// <returns></returns>
        public bool Cmd_SetAutoSaveCfgEnable(SerialPort sp, bool autoSaveEnable)
        {
            // The bool goes out as 1 or 0, matching how the Get methods read it.
            if (SendSettingCommands(sp, $"++savecfg {(autoSaveEnable ? 1 : 0)}", COMMAND_TERMINATOR))
            {
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// 取得資料流接收終止字啟動或關閉。
        /// </summary>
        /// <param name="sp"></param>
        /// <param name="enable"></param>
        /// <returns></returns>
        public bool Cmd_GetEOTEnable(SerialPort sp, out bool enable)
        {
            enable = false;
            if (SendQueryCommands(sp, "++eot_enable", COMMAND_TERMINATOR, out string resp))
            {
                if (int.TryParse(resp, out int eotCharEnable))
                {
                    enable = eotCharEnable == 1 ? true : false;
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 設定資料流接收終止字啟動或關閉。
        /// </summary>
        /// <param name="sp"></param>
        /// <param name="enable"></param>
        /// <returns></returns>
        public bool Cmd_SetEOTEnable(SerialPort sp, bool enable)
        {
            if (SendSettingCommands(sp, $"++eot_enable {(enable ? 1 : 0)}", COMMAND_TERMINATOR))
            {
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// 取得資料流接收終止字符號。
        /// </summary>
        /// <param name="sp"></param>
        /// <param name="eotChar"></param>
        /// <returns></returns>
        public bool Cmd_GetEOTChar(SerialPort sp, out char eotChar)
        {
            eotChar = '\0';
            if (SendQueryCommands(sp, "++eot_char", COMMAND_TERMINATOR, out string resp))
            {
                // A reply outside 0..255 or not numeric fails byte.TryParse, so the method returns
                // false and eotChar stays '\0'.
                if (byte.TryParse(resp, out byte b))
                {
                    eotChar = (char)b;
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 設定資料流接收終止字符號。
        /// </summary>
        /// <param name="sp"></param>
        /// <param name="eotChar"></param>
        /// <returns></returns>
        public bool Cmd_SetEOTChar(SerialPort sp, char eotChar)
        {
            if (SendSettingCommands(sp, $"++eot_char {(byte)eotChar}", COMMAND_TERMINATOR))
            {
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// 取得出貨最後一個字元加上 EOI (End-Of-Identify after sending the last character) 啟動或關閉。
        /// </summary>
        /// <param name="sp"></param>
        /// <param name="enable"></param>
        /// <returns></returns>
        public bool Cmd_GetEOIEnable(SerialPort sp, out bool enable)
        {
            enable = false;
            if (SendQueryCommands(sp, "++eoi", COMMAND_TERMINATOR, out string resp))
            {
                if (int.TryParse(resp, out int eotCharEnable))
                {
                    enable = eotCharEnable == 1 ? true : false;
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 設定出貨最後一個字元加上 EOI (End-Of-Identify after sending the last character) 啟動或關閉。
        /// </summary>
        /// <param name="sp"></param>
        /// <param name="enable"></param>
        /// <returns></returns>
        public bool Cmd_SetEOIEnable(SerialPort sp, bool enable)
        {
            if (SendSettingCommands(sp, $"++eoi {(enable ? 1 : 0)}", COMMAND_TERMINATOR))
            {
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// 取得是否要於接收到來自 GPIB 設備命令終止字元後加入資料流終止字元啟動或關閉。
        /// </summary>
        /// <param name="sp"></param>
        /// <param name="enable"></param>
        /// <returns></returns>
        public bool Cmd_GetEOSEnable(SerialPort sp, out bool enable)
        {
            enable = false;
            if (SendQueryCommands(sp, "++eos", COMMAND_TERMINATOR, out string resp))
            {
                if (int.TryParse(resp, out int eotCharEnable))
                {
                    enable = eotCharEnable == 1 ? true : false;
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 設定是否要於接收到來自 GPIB 設備命令終止字元後加入資料流終止字元啟動或關閉。
        /// </summary>
        /// <param name="sp"></param>
        /// <param name="enable"></param>
        /// <returns></returns>
        public bool Cmd_SetEOSEnable(SerialPort sp, bool enable)
        {
            if (SendSettingCommands(sp, $"++eos {(enable ? 1 : 0 )}", COMMAND_TERMINATOR))
            {
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Writes the command plus terminator, then polls every 5 ms, appending text until the
        /// buffer ends with CR LF. The reply without its trailing CR/LF becomes resp; for example,
        /// chunks "1" and "2\r\n" give "12". Returns false for a null or closed port, or when 2 s
        /// pass without new data.
        /// </summary>
        public static bool SendQueryCommands(SerialPort sp, string cmd, string terminator, out string resp)
        {
            resp = string.Empty;

            if (sp == null || !sp.IsOpen)
                return false;

            sp.Write(cmd + terminator);

            var startTime = DateTime.Now;
            var dur = new TimeSpan();
            var timeout = new TimeSpan(0, 0, 2);    // 2 秒鐘 Timeout
            var success = false;
            var rspSb = new StringBuilder();
            do
            {
                Thread.Sleep(5);
                // BytesToRead first for Mono: its ReadExisting waits for a byte, Windows' returns what is waiting at once.
                var str = sp.BytesToRead > 0 ? sp.ReadExisting() : string.Empty;
                if (str.Length > 0)
                {
                    rspSb.Append(str);
                    if (rspSb.ToString().EndsWith(COMMAND_TERMINATOR))
                    {
                        resp = rspSb.ToString().TrimEnd(new char[] { '\n', '\r' });
                        success = true;
                        break;
                    }
                    else
                    {
                        // Any partial chunk restarts the clock, so the 2 s limit counts silence
                        // rather than total time; a device that keeps sending without the
                        // terminator keeps the loop running.
                        startTime = DateTime.Now;
                    }
                }

                dur = DateTime.Now - startTime;
            }
            while (timeout.CompareTo(dur) >= 0);

            return success;
        }

        /// <summary>
        /// Writes the command and then listens for about 100 ms, since setting commands normally
        /// get no reply. Success stays true unless a chunk read in that window begins with
        /// "Unrecognized command". Returns false without writing when the port is null or closed.
        /// </summary>
        public static bool SendSettingCommands(SerialPort sp, string cmd, string terminator)
        {
            if (sp == null || !sp.IsOpen)
                return false;

            sp.Write(cmd + terminator);

            var startTime = DateTime.Now;
            var dur = new TimeSpan();
            var timeout = new TimeSpan(0, 0, 0, 0, 100);    // 0.1 秒鐘 Timeout
            var success = true;
            var rspSb = new StringBuilder();
            do
            {
                Thread.Sleep(5);
                // BytesToRead first for Mono: its ReadExisting waits for a byte, Windows' returns what is waiting at once.
                var str = sp.BytesToRead > 0 ? sp.ReadExisting() : string.Empty;
                if (str.Length > 0)
                {
                    // Each read chunk is tested on its own, because received text is not
                    // accumulated here.
                    if (str.StartsWith("Unrecognized command"))
                    {
                        success = false;
                        break;
                    }
                }

                dur = DateTime.Now - startTime;
            }
            while (timeout.CompareTo(dur) >= 0);

            return success;
        }

        /// <summary>
        /// 協議解譯器。
        /// </summary>
        public IProtocol Protocol
        {
            // Before Initialize creates the server, the getter returns null and the setter
            // discards the value, so the protocol has to be set after Initialize.
            get
            {
                if (SerialServer != null)
                    return SerialServer.Protocol;
                else
                    return null;
            }
            set
            {
                if (SerialServer != null)
                    SerialServer.Protocol = value;
            }
        }
    }
}
