/*
 * Contract a protocol dll implements: set up, tear down and create protocols.
 */
using Xmas12.Comm.Server;

namespace IXVOTRA.Remote.Instruction
{
    /// <summary>
    /// 指令集：解析外部命令並產生通訊用的協議器。
    /// </summary>
    public interface IInstruction
    {
        void Initialize();

        void Uninitialize();

        IProtocol CreateProtocol();
    }
}
