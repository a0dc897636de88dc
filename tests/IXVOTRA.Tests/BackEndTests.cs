using System.Diagnostics;
using IXVOTRA.NngClient;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngClient.Model;
using Xmas12.Core;

namespace IXVOTRA.Tests
{
    /// <summary>
    /// MPC.BLL started as the README starts it (stubs/ControlBoardSim/start-backend.sh: socat, the
    /// board stand-in, MPC.BLL), reached through NngClient as the screens reach it.
    /// </summary>
    [Collection("NngPorts")]
    public class BackEndTests
    {
        [Fact]
        public void ClientReadsProductInfo_AndLiveDataFollowsTheSetpoint()
        {
            var root = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(root.FullName, "IXVOTRA.sln"))) root = root.Parent;
            var psi = new ProcessStartInfo("bash", Path.Combine(root.FullName, "stubs", "ControlBoardSim", "start-backend.sh"));
            psi.Environment["CONFIGURATION"] = AppContext.BaseDirectory.Contains("/Release/") ? "Release" : "Debug";
            var backEnd = Process.Start(psi);
            try
            {
                LiveData last = null;
                ControllerAPI.LiveDataReceived += d => last = d;
                ClientManager.Initialize();
                // Live data flows once the controller runs; the request socket is up before that.
                Assert.True(WaitFor(() => last != null, 20), "no live data");

                var info = SystemAPI.GetProductInfo();
                Assert.Equal("MPC-HPL 1.2.0.5", info.Controller.FirmwareVersion);
                Assert.Equal("LCB 2.1", info.Controller.HardWareVersion);
                Assert.Equal("P25a", info.Host.ProductID);
                Assert.NotEmpty(info.Modules);

                // The front end waits for the self test as well before it shows the main window.
                Assert.True(WaitFor(() => SystemAPI.GetPowerOnSeflTestProgress() >= 100, 15), "self test unfinished");
                double start = last.Value, target = Math.Round(start) + 150;
                Assert.True(ControllerAPI.SetTarget(target, PressureUnit.kPa.Id, PressureType.Gauge).IsSuccess);
                Assert.True(ControllerAPI.SetControl().IsSuccess);
                Assert.True(WaitFor(() => last.TargetValue == target && Math.Abs(last.Value - target) < 1, 15),
                    $"pressure {last.Value} target {last.TargetValue}");
            }
            finally
            {
                backEnd.Kill(true);
            }
        }

        static bool WaitFor(Func<bool> done, int seconds)
        {
            var deadline = DateTime.Now.AddSeconds(seconds);
            while (!done())
            {
                if (DateTime.Now > deadline) return false;
                Thread.Sleep(200);
            }
            return true;
        }
    }
}
