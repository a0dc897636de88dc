/*
 * Chooses the instruction set that decides how incoming data is decoded and pushes its protocol to
 * every server through ServerManager. Initialize starts the servers and restores the last saved
 * instruction without saving it again. A background task then syncs RS232, protocol and GPIB
 * settings from CommunicationAPI and subscribes to protocol updates. All SetInstruction overloads
 * funnel into one private method that releases the old instruction, initializes the new one and
 * hands out its protocol.
 */
using IXVOTRA.NngClient;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngComm.BusinessModel;
using IXVOTRA.NngComm.BusinessModel.SysData;
using IXVOTRA.Remote.Comm;
using IXVOTRA.Remote.Instruction;
using System.IO.Ports;
using Xmas12.Comm.Server;
using Xmas12.Log;

namespace IXVOTRA.Remote
{
    /// <summary>
    /// 指令管理類別。<br/>
    /// 通過該類別中所載入的指令資訊，來決定與外部通訊編解碼協議。
    /// </summary>
    public static class InstructionManager
    {
        /// <summary>
        /// 當前的指令。
        /// </summary>
        public static InstructionInfo CurrentInstruction { get; private set; }

        /// <summary>
        /// 初始化類別。
        /// </summary>
        public static void Initialize()
        {
            // The servers must exist before SetInstruction runs, so that SetProtocol has servers
            // to give the protocol to.
            ServerManager.Initialzie();

            // 讀取最後一次使用的指令
            var cfg = TempConfigMgr.ReadLastInstructionCfg();
            // isSave is false because the values came from the saved file.
            SetInstruction(cfg.Item1, cfg.Item2, false);

            // 確保前端程式已起動
            Task.Run(() =>
            {
                ClientManager.Initialize();

                // 初始化 RS232
                NngRS232 curRS232 = CommunicationAPI.GetRS232();
                // Settings from the API replace the restored ones and are saved.
                ServerManager.InitializeSerialport(
                    curRS232.BaudRate,
                    curRS232.DataBits,
                    curRS232.COMStopBits,
                    curRS232.COMParity,
                    true);

                // 初始化通訊協定
                NngCommunicationProtocolInfo curProtocol = CommunicationAPI.GetNngCommunicationProtocolSelectedInfo();
                SetInstruction(curProtocol.Name, curProtocol.dllPath);

                CommunicationAPI.UpdateProtocolEvent -= SetInstruction;
                CommunicationAPI.UpdateProtocolEvent += SetInstruction;

                // 初始化 GPIB
                var gpibInfo = CommunicationAPI.GetGPIBInfo();
                // GPIB is set up here only when the API reports an adapter; later inserts arrive
                // through ServerManager's event handlers.
                if (gpibInfo != null)
                    ServerManager.InitializeGPIBServer(gpibInfo.PortName, gpibInfo.Address);
            });
        }

        /// <summary>
        /// 清空類別。
        /// </summary>
        public static void Uninitialize()
        {
            ServerManager.Uninitialize();
            CommunicationAPI.UpdateProtocolEvent -= SetInstruction;
        }

        /// <summary>
        /// 設定當前的指令。
        /// </summary>
        /// <param name="name">指令名稱。</param>
        /// <param name="dllPath">指令 dll 路徑。</param>
        /// <returns></returns>
        public static bool SetInstruction(string name, string dllPath)
        {
            // Also serves as the UpdateProtocolEvent handler, so protocol changes coming from the
            // API are saved.
            return SetInstruction(name, dllPath, true);
        }

        /// <summary>
        /// 設定當前的指令。
        /// </summary>
        /// <param name="name">指令名稱。</param>
        /// <param name="dllPath">指令 dll 路徑。</param>
        /// <param name="isSave">是否要將本次設定的指令儲存起來。</param>
        public static bool SetInstruction(string name, string dllPath, bool isSave)
        {
            IInstruction? ins = InstructionInfo.LoadInstruction(name, dllPath);
            // When loading yields null, it falls back to the built-in SCPI instruction, stored
            // with the name "SCPI" and an empty path, so this path always ends in a usable
            // instruction and a true result.
            if (ins == null)
            {
                ins = new LocalSCPIInstruction();
                name = "SCPI";
                dllPath = "";
            }

            return SetInstruction(new InstructionInfo(name, dllPath, ins), isSave);
        }

        /// <summary>
        /// 設定當前的指令。
        /// </summary>
        /// <param name="insInfo">指令。</param>
        /// <param name="isSave">是否要將本次設定的指令儲存起來。</param>
        private static bool SetInstruction(InstructionInfo insInfo, bool isSave)
        {
            // The previous instruction is uninitialized only when it compares unequal to the new
            // one; the new one is initialized before its protocol is created and sent to the
            // servers.
            if (CurrentInstruction != insInfo && CurrentInstruction != null)
                CurrentInstruction.Instruction.Uninitialize();

            CurrentInstruction = insInfo;
            CurrentInstruction.Instruction.Initialize();

            // 產生 Protocol 並更換到 Server 去
            ServerManager.SetProtocol(CurrentInstruction.Instruction.CreateProtocol());

            if (isSave)
            {
                TempConfigMgr.WriteLastInstructionCfg(insInfo.Name, insInfo.DllPath);
            }

            return true;
        }
    }
}
