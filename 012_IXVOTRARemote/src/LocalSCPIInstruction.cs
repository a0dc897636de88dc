using IXVOTRA.NngClient.API;
using IXVOTRA.Remote.Commands;
using IXVOTRA.Remote.Instruction;
using System.Text.RegularExpressions;
using Xmas12.Comm.Server;
using Xmas12.Protocols.Scpi;

namespace IXVOTRA.Remote
{
    /// <summary>
    /// 本地端 SCPI 指令解析與操作。
    /// </summary>
    public class LocalSCPIInstruction : IInstruction
    {
        /// <summary>
        /// SCPI 實體。
        /// </summary>
        public SCPI? SCPIEntity { get; private set; }


        /// <summary>
        /// 建構子。
        /// </summary>
        public LocalSCPIInstruction()
        {
        }


        /// <summary>
        /// 初始化。
        /// </summary>
        public void Initialize()
        {
            // Builds the SCPI entity only once. Uninitialize clears it so that the next Initialize
            // builds a fresh one.
            if (SCPIEntity == null)
            {
                SCPIEntity = new SCPI();
                // Common commands are registered before the handler is attached and before the
                // entity is initialized.
                SCPICommonCommand.Initialize(SCPIEntity);                
                SCPIEntity?.SetProcessCommandHandle(ProcessCommandHandle);
                SCPIEntity?.Initialize();
            }
        }

        /// <summary>
        /// 釋放。
        /// </summary>
        public void Uninitialize()
        {
            SCPIEntity?.Unitialize();
            SCPIEntity = null;
        }

        /// <summary>
        /// 產生封包解譯器
        /// </summary>
        /// <returns></returns>
        public IProtocol CreateProtocol()
        {
            // The callback reads SCPIEntity at call time. Requests that arrive after Uninitialize
            // are dropped rather than queued.
            return new AsciiProtocol((requests) =>
            {
                SCPIEntity?.WriteToRequestQueue(requests);
            });
        }

        /// <summary>
        /// 本地端 SCPI 指令解析程序。
        /// </summary>
        /// <param name="message">來自 Client 端的指令。</param>
        /// <param name="request">請求。</param>
        /// <param name="handled">是否已處理完。通常若沒有要做任何額外的事時，可以直接設為 true；若沒來得即處理回應者，則可以設為 false。<br/>
        /// <see langword="true"/>：不會由命令處理者回應 client 端；<br/>
        /// <see langword="false"/>：由命令處理者回應 client 端。
        /// </param>
        /// <returns>
        /// <see langword="true"/>：成功處理命令；<br/>
        /// <see langword="false"/>：未處理命令。
        /// </returns>
        private static bool ProcessCommandHandle(string message, IRequest? request, out bool handled)
        {
            // Example: "2: *TST?" gives address 2 and cmd " *TST?" with the leading space kept.
            // The regex allows up to three digits, but byte.TryParse rejects values above 255, so
            // "300:..." is left unhandled.
            handled = false;

            // SCPI 的校驗碼格式：ex: "2: *TST?"
            if (_ForwardModuleCommandRegex.IsMatch(message))
            {
                // 轉送 SCPI
                var idx = message.IndexOf(':');
                if (!byte.TryParse(message.Substring(0, idx), out var address))
                    return false;

                handled = true;
                var cmd = message.Substring(idx + 1);

                // 呼叫端覆寫時，需要有 request 參數。
                CommandResponse resp;
                // Address 255 is answered locally as "host firmware,controller firmware,product
                // ID" and is never forwarded.
                if (address.Equals(255))      // 自行回應 receiver 的命令
                {
                    var productInfo = SystemAPI.GetProductInfo();
                    var message1 = $"{productInfo.Host.FirmwareVersion},{productInfo.Controller.FirmwareVersion},{productInfo.Host.ProductID}";
                    resp = new CommandResponse(message1);
                }
                else
                {
                    resp = ForwardModuleCommand(address, cmd);
                }
                // A reply is always sent, even when it is empty, so the client is not left
                // waiting.
                request?.Client?.Send(resp.OutputString);
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 轉送模組的命令。
        /// </summary>
        /// <param name="address"></param>
        /// <param name="cmd"></param>
        /// <returns></returns>
        private static CommandResponse ForwardModuleCommand(byte address, string cmd)
        {
            // A failed forward, an empty reply or any exception all yield an empty response.
            try
            {
                var callStatus = string.Empty;
                var resp = string.Empty;
                if (RemoteAPI.Forward(address, cmd, out callStatus, out resp))
                {
                    if (!string.IsNullOrEmpty(resp))
                        return new CommandResponse(resp);
                }
            }
            catch { }
            return new CommandResponse(string.Empty);
        }

        /// <summary>
        /// SCPI 轉送 Regex
        /// </summary>
        private static Regex _ForwardModuleCommandRegex = new("^\\d{1,3}:", RegexOptions.Compiled);
    }
}
