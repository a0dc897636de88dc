/*
 * Kinds of extended readings, numbered from 1 in order, so no member has the value 0.
 */
using System;
using System.Runtime.CompilerServices;

namespace IXVOTRA.Common.Enum
{
	public enum ExtendInfoType
	{
		MaxValue = 1,
		MinValue,
		Average,
		ChangeRate,
		PeakToPeak,
		Pin,
		Pctl,
		PistonPosition,
		Int,
		IPMH,
		IPML,
		Ext,
		Baro,
		S1,
		S2,
		Accumulator,
		Switch
	}
}
