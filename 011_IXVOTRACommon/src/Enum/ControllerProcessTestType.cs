using System;
using System.Runtime.CompilerServices;

namespace IXVOTRA.Common.Enum
{
	/// <summary>
	/// The underlying type is byte, so every value must stay at or below 255. Unnamed members take
	/// the previous value plus one, so Unknow comes out as 201.
	/// </summary>
	public enum ControllerProcessTestType : byte
	{
		Pressurization_100 = 100,
		LowLeakAndEmpty_101,
		HighLeakAndEmpty_102,
		LiquidPumpEfficiency_103,
		LiquidPumpAdjustSpeed_104,
		AccumulatorChargingPressure_105,
		GridRulerMeasurement_106,
		BoosterCylinder10MPa_111 = 111,
		BoosterCylinder70MPa_112,
		BoosterCylinder50mm_113,
		BoosterCylinderPistonRunningIn_114,
		BoosterCylinderMotorSpeed_115,
		PressureControl_130 = 130,
		SensorZeroPointDetection_150 = 150,
		/// <summary>
		/// Declared after 150 but given its own value, so this member keeps 120 and
		/// LiquidSelfDiagnosis_121 follows it as 121.
		/// </summary>
		ComponentInitialTest_120 = 120,
		LiquidSelfDiagnosis_121,
		PumpTest_200 = 200,
		Unknow,
		/// <summary>
		/// Board test of the supply voltages and currents.
		/// </summary>
		Voltage_Current = 1,
		/// <summary>
		/// Board test of the pressure sensors.
		/// </summary>
		PressureSensor,
		/// <summary>
		/// Board test of the piston with no load.
		/// </summary>
		PistonNoadTesting,
		/// <summary>
		/// Board test of the IPM pressure module.
		/// </summary>
		IpmTesting,
		/// <summary>
		/// Board test of the IPL pressure module.
		/// </summary>
		IplTesting,
		/// <summary>
		/// Board test of the external pressure module.
		/// </summary>
		ExternalTesting,
		/// <summary>
		/// Board test of the solenoid valves.
		/// </summary>
		SolenoidValve
	}
}
