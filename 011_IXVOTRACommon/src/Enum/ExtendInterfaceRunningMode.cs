/*
 * Running modes of an extended interface, numbered from 0 in order.
 */
using System;
using System.Runtime.CompilerServices;

namespace IXVOTRA.Common.Enum
{
	public enum ExtendInterfaceRunningMode
	{
		Switch,
		Window,
		Status,
		Manual,
		ZeroReturner,
		GasLiquidSeparator,
		SwitchWithouDeadband,
		RemoteControl,
		PositiveSupply,
		ReciprocationControl,
		/// <summary>
		/// Simulation is defined relative to ReciprocationControl, so it is 10 and moves with it.
		/// </summary>
		Simulation = ReciprocationControl + 1
	}
}
