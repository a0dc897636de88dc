using System;
using System.Runtime.CompilerServices;

namespace IXVOTRA.Common.Enum
{
	/// <summary>
	/// The underlying type is int, because -1 and 256 do not fit in a byte.
	/// </summary>
	public enum ControllerRunningStatus
	{
		Unkown = -1,
		Measure = 0,
		Control = 1,
		Vent = 2,
		CtrlModuleChanging = 3,
		SwitchTest = 4,
		SupplyPressureModuleCalibration = 5,
		CtrlValveCalibration = 6,
		Exhaust = 7,
		ManualControl = 8,
		ProcessTest = 9,
		/// <summary>
		/// Jumps from 9 to 256 instead of taking the next number, 10.
		/// </summary>
		VirtualProcessTest = 256,
		/// <summary>
		/// The board is setting its zero point; the zero returner output follows it.
		/// </summary>
		ZeroCalibrating = 12
	}
}
