/*
 * Process variable an extended interface refers to, with Pressure as 0.
 */
using System;
using System.Runtime.CompilerServices;

namespace IXVOTRA.Common.Enum
{
	public enum ExtendInterfaceRefProcessVariable
	{
		Pressure,
		VSupply,
		Supply,
		Target
	}
}
