/*
 * Vessel volume modes numbered 0 to 4, with Adaption as 0 and the default.
 */
using System;
using System.Runtime.CompilerServices;

namespace IXVOTRA.Common.Enum
{
	public enum VesselVolumeType
	{
		Adaption,
		Manual,
		Normal,
		Switching,
		LessThan100mL
	}
}
