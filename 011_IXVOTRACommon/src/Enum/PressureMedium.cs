/*
 * Pressure medium: Gas 0, Water 1, Oil 2; None is -1, so the default value is Gas.
 */
using System;
using System.Runtime.CompilerServices;

namespace IXVOTRA.Common.Enum
{
	public enum PressureMedium
	{
		Gas,
		Water,
		Oil,
		None = -1
	}
}
