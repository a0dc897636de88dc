/*
 * Unit system choice: SI is 0 and the default, and BI is 1.
 */
using System;
using System.Runtime.CompilerServices;

namespace IXVOTRA.Common.Enum
{
	public enum NngUnitsType
	{
		SI,
		BI
	}
}
