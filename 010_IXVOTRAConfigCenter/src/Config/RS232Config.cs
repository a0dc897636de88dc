/*
 * Serial port settings using the System.IO.Ports StopBits and Parity enums, defaulting to 9600
 * baud, 8 data bits, no parity and one stop bit. The copy constructor copies all four values one
 * by one.
 */
using System.IO.Ports;

namespace IXVOTRA.ConfigCenter.Config;

public class RS232Config
{
    public int BaudRate { get; set; } = 9600;

    public int DataBits { get; set; } = 8;

    public StopBits COMStopBits { get; set; } = StopBits.One;

    public Parity COMParity { get; set; } = Parity.None;

    public RS232Config()
    {
    }

    public RS232Config(RS232Config config) : this()
    {
        BaudRate = config.BaudRate;
        DataBits = config.DataBits;
        COMStopBits = config.COMStopBits;
        COMParity = config.COMParity;
    }
}
