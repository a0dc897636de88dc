using IXVOTRA.NngClient.API;
using Xmas12.Core;

namespace IXVOTRA.Tests
{
    [Collection("GasBackEnd")]
    public class GasBackEndTests(GasBackEndFixture backEnd)
    {
        [Fact]
        public void GasBoardGetsTheGasController_AndLiveDataFollowsTheSetpoint()
        {
            var info = SystemAPI.GetProductInfo();
            Assert.Equal("MPC-MP 1.2.0.5", info.Controller.FirmwareVersion);
            Assert.Equal("GCB 2.1", info.Controller.HardWareVersion);

            // Rounded so that the target is a whole number TargetValue can equal exactly, 50 kPa
            // above the current pressure.
            double target = Math.Round(backEnd.Last.Value) + 50;
            Assert.True(ControllerAPI.SetTarget(target, PressureUnit.kPa.Id, PressureType.Gauge).IsSuccess);
            Assert.True(ControllerAPI.SetControl().IsSuccess);
            Assert.True(BackEndFixture.WaitFor(() => backEnd.Last.TargetValue == target && Math.Abs(backEnd.Last.Value - target) < 1, 15),
                $"pressure {backEnd.Last.Value} target {backEnd.Last.TargetValue}");
        }
    }
}
