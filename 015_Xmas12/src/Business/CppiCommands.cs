/*
 * Sends the commands every board answers to one board address and decodes the replies. Instance
 * methods pass their own dispatcher and address to static twins, so callers holding only a
 * dispatcher can do the same reads. Each read sends a telegram with no block, checks the reply
 * status, and turns the reply block from ASCII into text trimmed of NUL, CR, LF and spaces at both
 * ends; a version just wraps that text. Out values are set to empty or default first, so they stay
 * that way when a call fails.
 */
using System.Text;
using Xmas12.Comm.Client;
using Xmas12.Core;
using Xmas12.Protocols.Cppi;

namespace Xmas12.Business
{
    /// <summary>
    /// Cppi commands every board answers (block layouts: versions and serial number are ASCII text):
    ///   1 firmware version, 2 hardware version, 3 read serial number, 4 write serial number.
    /// Board specific commands live in the subclasses.
    /// </summary>
    public class CppiCommands
    {
        public const ushort CmdFirmwareVersion = 1;
        public const ushort CmdHardwareVersion = 2;
        public const ushort CmdGetSerialNumber = 3;
        public const ushort CmdSetSerialNumber = 4;

        public CppiCommands(ICommClient commClient, byte address)
        {
            // Each instance builds its own dispatcher over commClient, and Address goes with every
            // telegram it sends.
            Dispatcher = new iCppiDispatcher(commClient);
            Address = address;
        }

        public iCppiDispatcher Dispatcher { get; }

        public byte Address { get; }

        public bool GetFirmwareVersion(out XVersion version) => GetFirmwareVersion(Dispatcher, Address, out version);

        public bool GetHardwareVersion(out XVersion version) => GetHardwareVersion(Dispatcher, Address, out version);

        public bool GetSerialNumber(out string sn) => GetSerialNumber(Dispatcher, Address, out sn);

        public bool SetSerialNumber(string sn)
        {
            // A null serial number is sent as an empty block; only the reply's status decides the
            // result, and its block is not read.
            var it = Dispatcher.Execute(new iCppiTelegram(Address, CmdSetSerialNumber, Encoding.ASCII.GetBytes(sn ?? string.Empty))) as iCppiTelegram;
            return iCppiTelegram.IsStatusOk(it);
        }

        public static bool GetFirmwareVersion(iCppiDispatcher dispatcher, byte address, out XVersion version)
            => GetVersion(dispatcher, address, CmdFirmwareVersion, out version);

        public static bool GetHardwareVersion(iCppiDispatcher dispatcher, byte address, out XVersion version)
            => GetVersion(dispatcher, address, CmdHardwareVersion, out version);

        public static bool GetSerialNumber(iCppiDispatcher dispatcher, byte address, out string sn)
        {
            sn = string.Empty;
            if (!GetText(dispatcher, address, CmdGetSerialNumber, out var text)) return false;
            sn = text;
            return true;
        }

        /// <summary>Runs func up to times times, waiting intervalMs between tries; true once it succeeds.</summary>
        public static bool ExecuteFunc(int times, int intervalMs, Func<bool> func)
        {
            // With times 0 or less, func is never called and the result is false.
            for (int i = 0; i < times; i++)
            {
                // The pause comes only between tries, e.g. times 3 and intervalMs 100 give at most
                // two 100 ms pauses.
                if (i > 0) Thread.Sleep(intervalMs);
                try
                {
                    if (func()) return true;
                }
                catch (Exception ex)
                {
                    // An exception counts as a failed try: it is logged and the loop goes on.
                    Xmas12.Log.LogHelper.Error(ex.ToString());
                }
            }
            return false;
        }

        private static bool GetVersion(iCppiDispatcher dispatcher, byte address, ushort cmd, out XVersion version)
        {
            version = XVersion.Default;
            if (!GetText(dispatcher, address, cmd, out var text)) return false;
            version = new XVersion { Text = text };
            return true;
        }

        private static bool GetText(iCppiDispatcher dispatcher, byte address, ushort cmd, out string text)
        {
            text = string.Empty;
            var it = dispatcher.Execute(new iCppiTelegram(address, cmd)) as iCppiTelegram;
            if (!iCppiTelegram.IsStatusOk(it)) return false;
            // A block reading "1.02" followed by two NULs gives "1.02".
            text = Encoding.ASCII.GetString(it.Block).Trim('\0', '\r', '\n', ' ');
            return true;
        }
    }
}
