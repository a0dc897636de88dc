/*
 * Holds a serial port's display name, port name and channel number.
 */
namespace IXVOTRA.Common
{
    public class COMInfo
    {
        public string PortName { get; set; }

        public string Name { get; set; }

        public int ChannelIndex { get; set; }
    }
}
