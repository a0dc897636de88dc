/*
 * Runs against the shared gas back end from the "GasBackEnd" collection fixture. It checks the
 * product info the controller reports, then drives a control setpoint and a pressure-type round
 * trip, waiting on the fixture's latest live frame after each step.
 */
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

            // The target is set relative to the current reading, so the test works from any
            // starting pressure. For example, a last value of 101.3 rounds to 101, giving a target
            // of 151.
            double target = Math.Round(backEnd.Last.Value) + 50;
            Assert.True(ControllerAPI.SetTarget(target, PressureUnit.kPa.Id, PressureType.Gauge).IsSuccess);
            Assert.True(ControllerAPI.SetControl().IsSuccess);
            // Both the echoed setpoint and the actual pressure (within 1) must settle before the
            // type switch. The message shows the last frame if the wait times out.
            Assert.True(BackEndFixture.WaitFor(() => backEnd.Last.TargetValue == target && Math.Abs(backEnd.Last.Value - target) < 1, 15),
                $"pressure {backEnd.Last.Value} target {backEnd.Last.TargetValue}");

            // Switching the type while controlling keeps the same pressure: the gauge setpoint reads 100 kPa higher as absolute.
            Assert.True(ControllerAPI.SetPressureType(PressureType.Absolute));
            Assert.True(BackEndFixture.WaitFor(() => backEnd.Last.PType == PressureType.Absolute && backEnd.Last.TargetValue == target + 100, 15),
                $"{backEnd.Last.PType} target {backEnd.Last.TargetValue}");
            Assert.True(ControllerAPI.SetPressureType(PressureType.Gauge));
            // Switching back must restore exactly the original gauge target, not a rounded
            // conversion.
            Assert.True(BackEndFixture.WaitFor(() => backEnd.Last.PType == PressureType.Gauge && backEnd.Last.TargetValue == target, 15));
        }
    }
}
