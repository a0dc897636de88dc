// Cppi frame (request and answer have the same layout; multi-byte header fields big-endian):
//   [0]    0x02 start byte
//   [1]    address (board 1)
//   [2..3] command code (ushort)
//   [4]    status: request 0x00; answer 0x00 OK, 0x01 command error (block = error code, ushort), 0x02 other failure
//   [5..6] block length n (ushort)
//   [7..]  block, n bytes (the payload the commands build and parse)
//   then   CRC-16/MODBUS (init 0xFFFF, poly 0xA001) over bytes [1 .. 6+n], low byte first
// An answer carries the request's address and command code.
using Xmas12.Protocols;

namespace Xmas12.Protocols.Cppi
{
    public class iCppiTelegram : ITelegram
    {
        public const byte STX = 0x02;
        public const int HeaderLength = 7;
        public const byte StatusOk = 0x00;
        public const byte StatusCError = 0x01;

        public iCppiTelegram(byte address, ushort command, params byte[] block)
            : this(address, command, StatusOk, block)
        {
        }

        public iCppiTelegram(byte address, ushort command, byte status, byte[] block)
        {
            Address = address;
            Command = command;
            Status = status;
            Block = block ?? new byte[0];
            Telegram = Encode(address, command, status, Block);
        }

        /// <summary>Decodes a whole frame; FormatException when it is not one.</summary>
        public iCppiTelegram(byte[] telegram)
        {
            if (!TryDecode(telegram, 0, telegram?.Length ?? 0, out var t, out _))
                throw new FormatException("Not a Cppi telegram");
            Address = t.Address;
            Command = t.Command;
            Status = t.Status;
            Block = t.Block;
            Telegram = t.Telegram;
        }

        public byte Address { get; }
        public ushort Command { get; }
        public byte Status { get; }
        public byte[] Block { get; }
        public int Length => Block.Length;
        public byte[] Telegram { get; }

        /// <summary>Error code of a command-error answer, else 0.</summary>
        public int ErrorCode => Status == StatusCError && Block.Length >= 2 ? (Block[0] << 8) | Block[1] : 0;

        public static bool IsStatusOk(iCppiTelegram t) => t != null && t.Status == StatusOk;

        public static bool IsStatusCError(iCppiTelegram t) => t != null && t.Status == StatusCError;

        /// <summary>The answer to this request with the given status and block.</summary>
        public iCppiTelegram CreateAnswer(byte status, byte[] block) => new iCppiTelegram(Address, Command, status, block);

        public static byte[] Encode(byte address, ushort command, byte status, byte[] block)
        {
            block = block ?? new byte[0];
            var f = new byte[HeaderLength + block.Length + 2];
            f[0] = STX;
            f[1] = address;
            f[2] = (byte)(command >> 8);
            f[3] = (byte)command;
            f[4] = status;
            f[5] = (byte)(block.Length >> 8);
            f[6] = (byte)block.Length;
            Array.Copy(block, 0, f, HeaderLength, block.Length);
            ushort crc = Crc16(f, 1, HeaderLength - 1 + block.Length);
            f[f.Length - 2] = (byte)crc;
            f[f.Length - 1] = (byte)(crc >> 8);
            return f;
        }

        /// <summary>
        /// Finds the first whole frame with a good CRC in data[offset, offset+count). end is the
        /// index just past it; false when none is complete yet.
        /// </summary>
        public static bool TryDecode(byte[] data, int offset, int count, out iCppiTelegram telegram, out int end)
        {
            telegram = null;
            end = offset;
            if (data == null) return false;
            int limit = offset + count;
            for (int i = offset; i + HeaderLength + 2 <= limit; i++)
            {
                if (data[i] != STX) continue;
                int n = (data[i + 5] << 8) | data[i + 6];
                int len = HeaderLength + n + 2;
                if (i + len > limit) continue;
                ushort crc = Crc16(data, i + 1, HeaderLength - 1 + n);
                if (data[i + len - 2] != (byte)crc || data[i + len - 1] != (byte)(crc >> 8)) continue;
                var block = new byte[n];
                Array.Copy(data, i + HeaderLength, block, 0, n);
                telegram = new iCppiTelegram(data[i + 1], (ushort)((data[i + 2] << 8) | data[i + 3]), data[i + 4], block);
                end = i + len;
                return true;
            }
            return false;
        }

        public static ushort Crc16(byte[] data, int offset, int count)
        {
            ushort crc = 0xFFFF;
            for (int i = offset; i < offset + count; i++)
            {
                crc ^= data[i];
                for (int b = 0; b < 8; b++)
                    crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
            }
            return crc;
        }
    }

    /// <summary>How long the dispatcher waits for an answer.</summary>
    public class iCppiPolicy
    {
        public iCppiPolicy(int timeoutMs)
        {
            TimeoutMs = timeoutMs;
        }

        public int TimeoutMs { get; }
    }
}
