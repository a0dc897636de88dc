/*
 * Filter choice: first order (0) or averaging (1), with first order as the default.
 */
using System;
using System.Runtime.CompilerServices;

namespace IXVOTRA.Common.Enum
{
	public enum NngFilterType
	{
		FirstOrder,
		Average
	}
}
