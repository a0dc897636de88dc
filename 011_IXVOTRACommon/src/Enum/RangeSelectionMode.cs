/*
 * Range selection is Manual (0, the default) or Auto (1).
 */
using System;
using System.Runtime.CompilerServices;

namespace IXVOTRA.Common.Enum
{
	public enum RangeSelectionMode
	{
		Manual,
		Auto
	}
}
