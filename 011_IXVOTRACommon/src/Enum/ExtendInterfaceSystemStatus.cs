/*
 * System states an extended interface can report, numbered 0 to 7 in order.
 */
using System;
using System.Runtime.CompilerServices;

namespace IXVOTRA.Common.Enum
{
	public enum ExtendInterfaceSystemStatus
	{
		Control,
		Measure,
		Vent,
		Stabled,
		UnStabled,
		OverRange,
		PositiveSupplyPressureOverrange,
		VaccumSupplyPressureOverrange
	}
}
