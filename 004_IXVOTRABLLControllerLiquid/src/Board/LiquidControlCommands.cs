/*
 * Implements IControlCommands for the liquid board on top of CppiCommands. Version queries go to
 * the base class, to the ControlBoard helper or to command 240. The generic vent, measure, control
 * and exhaust requests are reduced to the control-status, target-pressure and external-vent calls
 * in the other part of this partial class.
 */
namespace IXVOTRA.BLL.Controller.Liquid.Board
{
    using System.Text;
    using IXVOTRA.BLL.Controller.Board;
    using IXVOTRA.Common.Enum;
    using Xmas12.Business;
    using Xmas12.Comm.Client;
    using Xmas12.Core;
    using Xmas12.Protocols;
    using XS = Xmas12.Protocols.Cppi;

    public partial class LiquidControlCommands : CppiCommands, IControlCommands
    {
        public LiquidControlCommands(ICommClient commClient, byte address)
            : base(commClient, address)
        {
        }

        /// <summary>
        /// Gives callers of the interface this same instance as its CppiCommands.
        /// </summary>
        CppiCommands IControlCommands.Commands => this;

        public bool GetFirmwareVersionEx(out XVersion fwVersion, out string crcCheck, out string buildTimeStr)
        {
            return ControlBoard.GetFirmwareVersionEx(this.Dispatcher, out fwVersion, out crcCheck, out buildTimeStr);
        }

        public bool GetLoaderFirmwareVersion(out XVersion fwLoaderVersion)
        {
            fwLoaderVersion = XVersion.Default;

            var it = this.Dispatcher.Execute(new XS.iCppiTelegram(this.Address, 240)) as XS.iCppiTelegram;
            if (XS.iCppiTelegram.IsStatusOk(it))
            {
                // Decodes exactly it.Length reply bytes as ASCII into the version's Text.
                // fwLoaderVersion starts as XVersion.Default, which is what callers get on
                // failure.
                string text = Encoding.ASCII.GetString(it.Block, 0, (int)it.Length);
                fwLoaderVersion.Text = text;
                return true;
            }

            return false;
        }

        bool IControlCommands.GetFirmwareVersion(out XVersion swVersion)
        {
            return base.GetFirmwareVersion(out swVersion);
        }

        bool IControlCommands.GetHardwareVersion(out XVersion hwVersion)
        {
            return base.GetHardwareVersion(out hwVersion);
        }

        bool IControlCommands.GetLoaderFirmwareVersion(out XVersion loaderSWVersion)
        {
            return this.GetLoaderFirmwareVersion(out loaderSWVersion);
        }

        bool IControlCommands.GetFirmwareVersionEx(out XVersion swVersion, out string crcCheck, out string buildTime)
        {
            return this.GetFirmwareVersionEx(out swVersion, out crcCheck, out buildTime);
        }

        /// <summary>
        /// Neither the pressure argument nor the slew-rate argument is used; the request only
        /// switches the board to Vent.
        /// </summary>
        bool IControlCommands.SetToVent(float intVentPressure_kPa, float slewRate_kPa_s)
        {
            return this.SetControlStatus(ControllerRunningStatus.Vent);
        }

        bool IControlCommands.SetToMeasure()
        {
            return this.SetControlStatus(ControllerRunningStatus.Measure);
        }

        bool IControlCommands.SetToControl(float targetPressure_kPa, float slewRate_kPa_s)
        {
            // Writes the target first and switches the status to Control only if that write
            // succeeded, because && short-circuits. slewRate_kPa_s is not used.
            return this.SetTargetPressure(targetPressure_kPa) && this.SetControlStatus(ControllerRunningStatus.Control);
        }

        bool IControlCommands.SetToExhaust()
        {
            return this.SetControlStatus(ControllerRunningStatus.Exhaust);
        }

        bool IControlCommands.SetZeroEnableForAbs(bool enableDelta)
        {
            return this.SetZeroEnableForAbs(enableDelta);
        }

        bool IControlCommands.SetExternalVentValveOpenedRatio(bool isControlledByHost, float openedRatio)
        {
            // Only openedRatio is forwarded, clamped to [0,1] by SetExternalVent;
            // isControlledByHost plays no part.
            return this.SetExternalVent(openedRatio);
        }
    }
}
