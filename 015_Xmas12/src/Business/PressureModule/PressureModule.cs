/*
 * Describes how a pressure module is reached and how it is brought up. PMCommParams pairs a
 * dispatcher with the module's address. PressureModule holds those params, a command object and a
 * PressureChannel, and pushes new params into the command object when one is present.
 * TelveriaPressureModule.Initialize needs SetCommands first. It stores SN, version and ranges only
 * when all three reads succeed and at least one range returns.
 */
using Xmas12.Business.Pressure;
using Xmas12.Business.PressureModule.Commands;
using Xmas12.Comm.Dispatcher;
using Xmas12.Core;
using Xmas12.Protocols.Ascii;

namespace Xmas12.Business.PressureModule
{
    /// <summary>How a module is reached: the dispatcher and the module's address behind the board.</summary>
    public class PMCommParams
    {
        public PMCommParams(AsciiWithCppiProxyDispatcher dispatcher, byte address, bool encapsulationByCppi)
        {
            Dispatcher = dispatcher;
            Address = address;
        }

        public AsciiWithCppiProxyDispatcher Dispatcher { get; }
        public byte Address { get; }
    }

    /// <summary>What a module supports, read at Initialize.</summary>
    public class TelveriaPressureModuleFeature
    {
        public bool IsCalibrationDataReadSupport { get; set; } = true;
        public bool IsCalibrationDataWriteDirectSupport { get; set; } = true;
    }

    public abstract class PressureModule : BaseModule
    {
        protected PressureModule(string name, bool isInnerModule, AutoRangeType autoRangeType) : base(name)
        {
            IsInnerModule = isInnerModule;
            // The channel auto-ranges only for AutoRangeType.Auto.
            Channel = new PressureChannel(this, autoRangeType == AutoRangeType.Auto);
        }

        public bool IsInnerModule { get; }
        public PressureChannel Channel { get; }
        public PMCommParams PMCommParams { get; private set; }
        public TelveriaPressureModuleCommands PMCommands { get; private set; }

        public void SetCommParams(PMCommParams commParams)
        {
            PMCommParams = commParams;
            // When no command object is set yet, only the property changes; SetCommands does not
            // pass PMCommParams on, so commands keep the params they were built with.
            PMCommands?.SetCommParams(commParams);
        }

        public void SetCommands(TelveriaPressureModuleCommands commands)
        {
            PMCommands = commands;
        }
    }

    /// <summary>A pressure module that answers the ASCII command set (see AsciiWithCppiProxyDispatcher).</summary>
    public class TelveriaPressureModule : PressureModule
    {
        public TelveriaPressureModule(string name, bool isInnerModule, AutoRangeType autoRangeType = AutoRangeType.Auto)
            : base(name, isInnerModule, autoRangeType)
        {
        }

        public TelveriaPressureModuleFeature Feature { get; } = new TelveriaPressureModuleFeature();

        /// <summary>Reads SN, version and ranges; the channel gets one functional item per range.</summary>
        public override bool Initialize()
        {
            var cmds = PMCommands;
            if (cmds == null) return false;
            // Reads stop at the first failure; nothing is stored then, so SN and SWVersion keep
            // any earlier values.
            if (!cmds.GetSN(out var sn) || !cmds.GetVersion(out var version) || !cmds.GetRanges(out var ranges) || ranges.Count == 0)
                return false;
            SN = sn;
            SWVersion = version;
            // The channel receives ranges in the order the module numbered them.
            Channel.SetRanges(ranges);
            return true;
        }
    }
}
