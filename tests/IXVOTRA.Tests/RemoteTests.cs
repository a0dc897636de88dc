using System.Diagnostics;
using System.IO.Ports;
using System.Net;
using System.Net.Sockets;
using System.Text;
using IXVOTRA.NngClient.API;

namespace IXVOTRA.Tests
{
    /// <summary>
    /// MPC.Remote started under Mono and Xvfb as the README starts it, with COM1 on a pseudo-terminal,
    /// beside the started back end and the board stand-in: SCPI over TCP, UDP, serial and GPIB.
    /// </summary>
    [Collection("BackEnd")]
    public class RemoteTests
    {
        [Fact]
        public void ScpiIsAnsweredFromTheBackEndOverTcpUdpAndSerial()
        {
            var dir = RemoteDir();
            var info = SystemAPI.GetProductInfo();
            string idn = $"{info.Host.FactoryName},{info.Host.Model},{info.Host.SN},{info.Host.FirmwareVersion}";

            var link = Path.Combine(Path.GetTempPath(), "remote-com1-" + Guid.NewGuid().ToString("N"));
            var socat = Process.Start("socat", $"pty,raw,echo=0,link={dir}/COM1 pty,raw,echo=0,link={link}");
            var remote = StartRemote(dir);
            try
            {
                var deadline = DateTime.Now.AddSeconds(40);
                Assert.Equal(idn, TcpAsk("*IDN?", deadline));
                // N: goes to the module at bus address N (129, the first inner module) through the board.
                Assert.True(RemoteAPI.Forward(129, "SN?", out _, out string sn));
                Assert.False(string.IsNullOrEmpty(sn));
                Assert.Equal(sn, TcpAsk("129:SN?", deadline));
                Assert.Equal("-113,\"Undefined header\"", TcpAsk("*FOO?", deadline));
                Assert.Equal("32", TcpAsk("*ESR?", deadline));
                Assert.Equal(idn, UdpAsk("*IDN?"));

                using var com = new SerialPort(link, 115200) { ReadTimeout = 10000, NewLine = "\n" };
                com.Open();
                com.Write("*IDN?\n");
                Assert.Equal(idn, com.ReadLine());
                com.Write("129:SN?\n");
                Assert.Equal(sn, com.ReadLine());

                // The launcher stops the programs by their names through the exit watcher they share.
                Xmas12.OS.ApplicationExitWatcher.NotifyAppExit("MPC.Remote");
                Assert.True(remote.WaitForExit(15000));
            }
            finally
            {
                if (!remote.HasExited) remote.Kill(true);
                socat.Kill(true);
                File.Delete(link);
                File.Delete(Path.Combine(dir, "COM1"));
            }
        }

        // The adapter stand-in on /dev/ttyUSB0 (a name Mono lists), plugged into the host stand-in beside the back end.
        [Fact]
        public async Task BusIdnThroughTheGpibAdapterIsAnsweredByRemote()
        {
            var dir = RemoteDir();
            var info = SystemAPI.GetProductInfo();
            string idn = $"{info.Host.FactoryName},{info.Host.Model},{info.Host.SN},{info.Host.FirmwareVersion}";
            var root = BackEndFixture.RepoRoot;
            var config = AppContext.BaseDirectory.Contains("/Release/") ? "Release" : "Debug";
            var plug = Path.Combine(root, "014_IXVOTRABLLNngService", "bin", config, "net10.0", "usb-devices");
            var link = Path.Combine(Path.GetTempPath(), "gpib-" + Guid.NewGuid().ToString("N"));
            var socat = Process.Start("socat", $"pty,raw,echo=0,link=/dev/ttyUSB0 pty,raw,echo=0,link={link}");
            Assert.True(BackEndFixture.WaitFor(() => File.Exists(link), 5));
            var sim = Path.Combine(root, "stubs", "GpibAdapterSim", "bin", config, "net10.0", "GpibAdapterSim.dll");
            var adapter = Process.Start(new ProcessStartInfo("dotnet", $"{sim} {link}") { RedirectStandardInput = true, RedirectStandardOutput = true });
            var remote = StartRemote(dir);
            try
            {
                // Plugged in once Remote is up, as a user does: Remote sets it up on the back end's event.
                Assert.Equal(idn, TcpAsk("*IDN?", DateTime.Now.AddSeconds(40)));
                File.WriteAllText(plug, "USB\\VID_3923&PID_709B\\01|GPIB-USB adapter|/dev/ttyUSB0\n");
                // Set up once Remote has held the port for 2 s in a row (the set-up takes well under that).
                var pts = new FileInfo("/dev/ttyUSB0").LinkTarget;
                int held = 0;
                Assert.True(BackEndFixture.WaitFor(() => (held = HoldsPort(pts, socat.Id) ? held + 1 : 0) > 10, 60));

                var answer = adapter.StandardOutput.ReadLineAsync();
                adapter.StandardInput.WriteLine("*IDN?");
                Assert.Equal(idn, await answer.WaitAsync(TimeSpan.FromSeconds(10)));
            }
            finally
            {
                File.Delete(plug);
                remote.Kill(true);
                adapter.Kill(true);
                socat.Kill(true);
                File.Delete(link);
                File.Delete("/dev/ttyUSB0");
            }
        }

        [Fact]
        public void ModuleErrorReplyReachesTheCaller()
        {
            Assert.True(RemoteAPI.Forward(129, "P", out string result, out string reply));
            Assert.Equal("ERR", result);
            Assert.Equal("ERR unknown command", reply);
        }

        // Whether a process other than socat (which holds both ends) has the pseudo-terminal open.
        static bool HoldsPort(string pts, int socat) =>
            Directory.GetDirectories("/proc").Where(p => int.TryParse(Path.GetFileName(p), out int id) && id != socat).Any(p =>
            {
                try { return Directory.GetFiles(p + "/fd").Any(f => new FileInfo(f).LinkTarget == pts); }
                catch { return false; }
            });

        static string RemoteDir()
        {
            var d = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(d.FullName, "IXVOTRA.sln"))) d = d.Parent;
            var config = AppContext.BaseDirectory.Contains("/Release/") ? "Release" : "Debug";
            var dir = Path.Combine(d.FullName, "012_IXVOTRARemote", "bin", config, "net48");
            Assert.True(File.Exists(Path.Combine(dir, "MPC.Remote.exe")), dir);
            return dir;
        }

        // The README's command: LD_PRELOAD=$PWD/libptymodem.so MONO_IOMAP=all xvfb-run -a mono MPC.Remote.exe
        static Process StartRemote(string dir)
        {
            var psi = new ProcessStartInfo("xvfb-run", "-a mono MPC.Remote.exe") { WorkingDirectory = dir };
            psi.Environment["LD_PRELOAD"] = Path.Combine(dir, "libptymodem.so");
            psi.Environment["MONO_IOMAP"] = "all";
            return Process.Start(psi);
        }

        // Data that arrives before Remote has set its protocol is dropped, so a request is sent again
        // until it is answered.
        static string TcpAsk(string line, DateTime deadline)
        {
            while (true)
            {
                try
                {
                    using var tcp = new TcpClient();
                    tcp.Connect(IPAddress.Loopback, 8000);
                    tcp.ReceiveTimeout = 5000;
                    var stream = tcp.GetStream();
                    stream.Write(Encoding.ASCII.GetBytes(line + "\n"));
                    var sb = new StringBuilder();
                    var b = new byte[1];
                    while (stream.Read(b, 0, 1) == 1 && b[0] != '\n') sb.Append((char)b[0]);
                    return sb.ToString();
                }
                catch (Exception ex) when (ex is IOException or SocketException && DateTime.Now < deadline)
                {
                    Thread.Sleep(300);
                }
            }
        }

        static string UdpAsk(string line)
        {
            using var udp = new UdpClient();
            udp.Client.ReceiveTimeout = 10000;
            udp.Send(Encoding.ASCII.GetBytes(line + "\n"), new IPEndPoint(IPAddress.Loopback, 8000));
            IPEndPoint from = null;
            return Encoding.ASCII.GetString(udp.Receive(ref from)).TrimEnd('\n');
        }
    }
}
