/*
 * Holds a command's reply text, turning null into empty, and appends the SCPI terminator to form
 * what is sent.
 */
using Xmas12.Protocols.Scpi;

namespace IXVOTRA.Remote.Commands
{
    /// <summary>
    /// 命令的回應：OutputString 是送回 client 的字串（含結束字元）。
    /// </summary>
    public class CommandResponse
    {
        public CommandResponse(string message)
        {
            Message = message ?? string.Empty;
        }

        public string Message { get; }

        public string OutputString => Message + SCPI.Terminator;
    }
}
