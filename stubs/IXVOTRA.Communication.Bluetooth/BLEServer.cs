// Stand-in for the Bluetooth LE server: there is no Bluetooth adapter here, so it never starts.
using Xmas12.Comm.Server;

namespace IXVOTRA.Communication.Bluetooth
{
    public class BLEServer : XServer
    {
        public BLEServer(IProtocol protocol) : base(protocol) { }

        public override bool Start() => false;

        public override void Stop() { }
    }
}
