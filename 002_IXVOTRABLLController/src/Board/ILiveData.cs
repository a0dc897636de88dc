/*
 * Read-only view of a board's live state: run status, controlled pressure type, progress,
 * measured, target and supply pressures in kPa, and the external vent valve opening.
 */
using IXVOTRA.Common.Enum;
using Xmas12.Core;

namespace IXVOTRA.BLL.Controller.Board
{
    public interface ILiveData
    {
        ControllerRunningStatus ControlStatus { get; }

        PressureType ControllingPressureType { get; }

        int ControlExecutinngProgress { get; }

        double Pressure_kPa { get; }

        double Target_kPa { get; }

        double Supply_kPa { get; }

        double VSupply_kPa { get; }

        /// <summary>
        /// 反映BPM表头压力单位换算到kPa
        /// </summary>
        double BPMPressure_kPa_Abs { get; }

        float ExternalVentValveOpendRatio { get; }
    }
}
