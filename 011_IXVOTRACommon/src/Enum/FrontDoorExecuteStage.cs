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
		VentReady, VentFinish, VacReady, VacFinish, Finished, VentDisconnect, VacDisconnect,
		Running = VacDisconnect + 1, Completed, Executed, WaitingVacuumRecover
	}
}
