/*
 * Extended interface channels, numbered 0 to 7, with Switch last.
 */
using System;
using System.Runtime.CompilerServices;

namespace IXVOTRA.Common.Enum
{
	public enum ExtendInterfaceType
	{
		CPS,
		DRV1,
		DRV2,
		DO1,
		DO2,
		DO3,
		DC24V,
		Switch
	}
}
