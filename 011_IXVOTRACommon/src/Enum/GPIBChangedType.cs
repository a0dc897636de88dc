/*
 * The kind of GPIB change: a new GPIB entry (0) or an address (1).
 */
using System;
using System.Runtime.CompilerServices;

namespace IXVOTRA.Common.Enum
{
	public enum GPIBChangedType
	{
		NewGPIB,
		Address
	}
}
