using System;
using System.Runtime.CompilerServices;

namespace IXVOTRA.Common.Enum
{
	/// <summary>
	/// None is 0, the default. The opening stages run 1 to 4, and the closing stages are 5 and 6.
	/// </summary>
	public enum FrontDoorExecuteStage
	{
		None,
		OpenWaiting,
		OpenVenting,
		OpenAccumulatorChecking,
		OpenFinished,
		CloseAccumulatorChecking,
		CloseFinished,
		/// <summary>
		/// Venting is done with the door open; the detection window says so.
		/// </summary>
		VentFinish,
		/// <summary>
		/// The vacuum step is ready with the door open.
		/// </summary>
		VacReady,
		/// <summary>
		/// The vacuum step is done with the door open.
		/// </summary>
		VacFinish,
		/// <summary>
		/// The door closed after venting; the detection window says so.
		/// </summary>
		VentDisconnect,
		/// <summary>
		/// The door closed after the vacuum step; the detection and result windows close.
		/// </summary>
		VacDisconnect
	}
}
