/*
 * Output modes of an extended interface, numbered 0 to 8 in declaration order.
 */
using System;
using System.Runtime.CompilerServices;

namespace IXVOTRA.Common.Enum
{
	public enum ExtendInterfaceOutputMode
	{
		Manual,
		CPSOutput,
		VacuumPump,
		PositiveSupply,
		RemoteControl,
		Status,
		Switch,
		Window,
		ReciprocationControl
	}
}
