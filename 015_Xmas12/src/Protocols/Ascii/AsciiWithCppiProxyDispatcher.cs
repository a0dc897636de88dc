// Pressure modules sit behind the board and speak ASCII. The board forwards them inside Cppi:
//   request: Cppi telegram to the board address, command = proxy function code (0x0015 liquid
//            board, 100 gas board), block = [module address (129 IPMH, 130 IPML, 131 EPM, 133 ATM,
//            134 BMP, 135/136 supply modules)] + ASCII command, no terminator
//   answer:  same address and command, status OK, block = the module's ASCII answer (no terminator);
//            status command error when the module does not answer.
// Module command set (numbers invariant culture, pressures in kPa, role = CalibrationRole as int,
// "M" prefix = the multi-range variant of a calibration command; setters answer "OK" or "ERR <text>"):
//   SN?                      -> serial number          VER?          -> software version "a.b.c"
//   RANGES?                  -> count of ranges        RANGE? i      -> "lrv,urv,G|A,decimals,accuracy%FS" (i from 0)
//   P?                       -> pressure               ZERO [offset] / ZERORST / ABSZERO value
//   RESTORE role             CALSTATE?  -> "mfr(0|1),user(0|1),points"   CALDATE? role -> "yyyy-MM-dd"
//   CALSTART role            CALABORT role             CALSUBMIT role,yyyy-MM-dd
//   CALPTS role,n            CALPTS? role -> n         CALPOINT role,ref,value (one point of the running calibration)
//   CALDATA? role,n,i -> "ref,value"                   CALDATA role,n,i,ref,value
using System.Text;
using Xmas12.Comm.Client;
using Xmas12.Comm.Dispatcher;
using Xmas12.Protocols.Cppi;

namespace Xmas12.Protocols.Ascii
{
    public class AsciiWithCppiProxyDispatcher : XDispatcher
    {
        private readonly iCppiDispatcher _Cppi;

        public AsciiWithCppiProxyDispatcher(ICommClient client, byte boardAddress, ushort proxyFunctionCode)
            : base(client)
        {
            _Cppi = new iCppiDispatcher(client);
            BoardAddress = boardAddress;
            ProxyFunctionCode = proxyFunctionCode;
        }

        public byte BoardAddress { get; }
        public ushort ProxyFunctionCode { get; }

        /// <summary>Sends command to the module and returns its answer, null when none came.</summary>
        public string Execute(byte moduleAddress, string command, int timeoutMs = 1000)
        {
            var cmd = Encoding.ASCII.GetBytes(command ?? string.Empty);
            var block = new byte[cmd.Length + 1];
            block[0] = moduleAddress;
            Array.Copy(cmd, 0, block, 1, cmd.Length);
            var answer = _Cppi.Execute(new iCppiTelegram(BoardAddress, ProxyFunctionCode, block), new iCppiPolicy(timeoutMs)) as iCppiTelegram;
            if (!iCppiTelegram.IsStatusOk(answer)) return null;
            return Encoding.ASCII.GetString(answer.Block).TrimEnd('\r', '\n', '\0');
        }
    }
}
