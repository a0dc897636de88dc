/*
 * Adapts SerialPort to ICommClient. Connect opens the port when needed and clears stale input,
 * returning false instead of throwing. Read turns a read timeout into a 0 return, which the
 * dispatcher's receive loop treats as no data yet.
 */
using System.IO.Ports;

namespace Xmas12.Comm.Client
{
    /// <summary>
    /// ICommClient over a serial port (8N1 unless the port is set otherwise through Client).
    /// </summary>
    public class XSerialClient : ICommClient
    {
        public SerialPort Client { get; }

        public XSerialClient(string portName, int baudRate)
            : this(portName, baudRate, 8, StopBits.One, Parity.None)
        {
        }

        public XSerialClient(string portName, int baudRate, int dataBits, StopBits stopBits, Parity parity)
        {
            // SerialPort takes parity before data bits, unlike this constructor's order.
            Client = new SerialPort(portName, baudRate, parity, dataBits, stopBits);
        }

        public bool IsOpen => Client.IsOpen;

        public bool Connect()
        {
            try
            {
                if (!Client.IsOpen) Client.Open();
                // Clears bytes left from before, so the first answer read is not mixed with old
                // input.
                Client.DiscardInBuffer();
                return true;
            }
            catch
            {
                return false;
            }
        }

        public void Disconnect()
        {
            if (Client.IsOpen) Client.Close();
        }

        public void Write(byte[] buffer, int offset, int count)
        {
            Client.Write(buffer, offset, count);
        }

        public int Read(byte[] buffer, int offset, int count, int timeoutMs)
        {
            // A timeout of 0 or less becomes 1 ms, so it never turns into SerialPort's infinite
            // wait (−1) or an invalid value.
            Client.ReadTimeout = timeoutMs <= 0 ? 1 : timeoutMs;
            try
            {
                return Client.Read(buffer, offset, count);
            }
            catch (TimeoutException)
            {
                return 0;
            }
        }

        public void DiscardInBuffer()
        {
            // Skipped on a closed port, where SerialPort.DiscardInBuffer would throw.
            if (Client.IsOpen) Client.DiscardInBuffer();
        }
    }
}
