using System.Diagnostics;
using IXVOTRA.NngClient;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngClient.Model;

// The tests that bind the back end's NNG ports, COM links and TCP 8000 must not overlap.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IXVOTRA.Tests
{
    /// <summary>
    /// MPC.BLL started once as the README starts it (stubs/ControlBoardSim/start-backend.sh: socat,
    /// the board stand-in, MPC.BLL under libfaketime), reached through NngClient as the screens reach it.
    /// </summary>
    public class BackEndFixture : IDisposable
    {
        private readonly Process _BackEnd;

        public BackEndFixture() : this("")
        {
        }

        protected BackEndFixture(string boardOption)
        {
            // The back end keeps its clock over a restart: the tests start on this machine's.
            File.WriteAllText(Path.Combine(SystemJobsTests.BinDir, "clock"), "+0");
            var psi = new ProcessStartInfo("bash", Path.Combine(RepoRoot, "stubs", "ControlBoardSim", "start-backend.sh") + boardOption);
            psi.Environment["CONFIGURATION"] = AppContext.BaseDirectory.Contains("/Release/") ? "Release" : "Debug";
            _BackEnd = Process.Start(psi);
            ControllerAPI.LiveDataReceived += d => Last = d;
            ClientManager.Initialize();
            // Live data flows once the controller runs; the front end waits for the self test too.
            if (!WaitFor(() => Last != null, 30) || !WaitFor(() => SystemAPI.GetPowerOnSeflTestProgress() >= 100, 30))
            {
                Dispose();
                throw new InvalidOperationException("the back end did not come up");
            }
        }

        public LiveData Last { get; private set; }

        public static string RepoRoot
        {
            get
            {
                var d = new DirectoryInfo(AppContext.BaseDirectory);
                while (!File.Exists(Path.Combine(d.FullName, "IXVOTRA.sln"))) d = d.Parent;
                return d.FullName;
            }
        }

        public static bool WaitFor(Func<bool> done, int seconds)
        {
            var deadline = DateTime.Now.AddSeconds(seconds);
            while (!done())
            {
                if (DateTime.Now > deadline) return false;
                Thread.Sleep(200);
            }
            return true;
        }

        public void Dispose()
        {
            if (!_BackEnd.HasExited) _BackEnd.Kill(true);
            _BackEnd.WaitForExit(5000);
        }
    }

    /// <summary>The same with the stand-in answering as the gas board.</summary>
    public class GasBackEndFixture() : BackEndFixture(" --gas");

    [CollectionDefinition("BackEnd")]
    public class BackEndCollection : ICollectionFixture<BackEndFixture> { }

    /// <summary>A back end of its own for a class that moves its clock: the date and time it sets would stay for the tests after it.</summary>
    public class ClockBackEndFixture() : BackEndFixture("");

    [CollectionDefinition("GasBackEnd")]
    public class GasBackEndCollection : ICollectionFixture<GasBackEndFixture> { }
}
