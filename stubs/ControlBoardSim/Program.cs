// Stand-in for the control board and its pressure modules, which are a device: a console program
// on one end of a pseudo-terminal pair whose other end the back end opens as serial port COM3.
// It answers the Cppi telegrams of the liquid board (004, default) or the gas board (008, --gas)
// and the modules' ASCII commands they carry, keeps what is written and moves the pressure toward
// the setpoint while controlling. Started in the back end's working directory:
//   socat pty,raw,echo=0,link=COM3 pty,raw,echo=0,link=board &
//   dotnet ControlBoardSim.dll board [--gas] [--switch-at kPa] [--switch-hyst kPa]
// --switch-at: gauge pressure at which the pressure switch input closes (default 500 kPa);
// --switch-hyst: how far below it the input opens again (default 5 kPa).
// The front door is open while a file named door-open exists beside the pty link.
using System.Diagnostics;
using System.Globalization;
using Xmas12.Protocols.Cppi;

namespace ControlBoardSim
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            string path = null;
            bool gas = false;
            double switchAt = 500, switchHyst = 5;
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--gas": gas = true; break;
                    case "--switch-at": switchAt = double.Parse(args[++i], CultureInfo.InvariantCulture); break;
                    case "--switch-hyst": switchHyst = double.Parse(args[++i], CultureInfo.InvariantCulture); break;
                    default: path = args[i]; break;
                }
            }
            if (path == null)
            {
                Console.Error.WriteLine("usage: ControlBoardSim <pty link> [--gas] [--switch-at kPa] [--switch-hyst kPa]");
                return 2;
            }

            var board = new Board(gas, switchAt, switchHyst);
            string doorFile = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(path)), "door-open");
            var clock = Stopwatch.StartNew();
            double last = 0;
            using var timer = new Timer(_ =>
            {
                double now = clock.Elapsed.TotalSeconds;
                board.DoorOpen = File.Exists(doorFile);
                board.Step(now - last);
                last = now;
            }, null, 50, 50);
            Console.WriteLine($"control board stand-in ({(gas ? "gas" : "liquid")} board) on {path}");

            string lastError = null;
            while (true)
            {
                try
                {
                    Serve(path, board);
                }
                catch (IOException ex)
                {
                    if (ex.Message != lastError) Console.WriteLine($"{path}: {ex.Message}; retrying");
                    lastError = ex.Message;
                }
                Thread.Sleep(500);
            }
        }

        private static void Serve(string path, Board board)
        {
            using var port = new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 0);
            var buf = new byte[8192];
            int count = 0;
            while (true)
            {
                int n = port.Read(buf, count, buf.Length - count);
                if (n <= 0) return;
                count += n;
                int pos = 0;
                while (iCppiTelegram.TryDecode(buf, pos, count - pos, out var request, out int end))
                {
                    var answer = board.Handle(request);
                    if (answer != null)
                    {
                        port.Write(answer.Telegram, 0, answer.Telegram.Length);
                        port.Flush();
                    }
                    pos = end;
                }
                Array.Copy(buf, pos, buf, 0, count - pos);
                count -= pos;
                if (count == buf.Length) count = 0; // a full buffer without a frame is noise
            }
        }
    }
}
