/*
 * Reports which optional assemblies a gas control board supports, on top of the base board
 * features. Vacuum support is always on, and the other two are decided by matching substrings in
 * the firmware version's Category.
 */
using IXVOTRA.BLL.Controller.Board;
using Xmas12.Core;

namespace IXVOTRA.BLL.Controller.Gas.Board
{
    public class GasControlBoardFeature : ControlBoardFeature
    {
        /// <summary>
        /// 진공배관 지원여부
        /// </summary>
        public bool IsVaccumAssemblySupport
        {
            get => true;
        }

        /// <summary>
        /// 기준압력 지원여부
        /// </summary>
        public bool IsReferenceAssemblySupport
        {
            get
            {
                // Either MPC-DP or MPC-LP enables this. Pump support needs MPC-LP, so any board
                // that reports pump support also reports reference support.
                return this.FirmwareVersion.Category.Contains($"MPC-DP") || this.FirmwareVersion.Category.Contains($"MPC-LP");
            }
        }

        /// <summary>
        /// JeBE 지원여부
        /// </summary>
        public bool IsPumpAssemblySupport
        {
            get
            {
                return this.FirmwareVersion.Category.Contains($"MPC-LP");
            }
        }

        /// <summary>
        /// With no arguments, both the firmware and hardware versions start as XVersion.Default, so
        /// both category checks depend on that default's Category text.
        /// </summary>
        public GasControlBoardFeature() : this(XVersion.Default, XVersion.Default)
        {

        }
        public GasControlBoardFeature(XVersion firmwareVersion, XVersion hardwareVersion) : base(firmwareVersion, hardwareVersion)
        {

        }

    }
}
