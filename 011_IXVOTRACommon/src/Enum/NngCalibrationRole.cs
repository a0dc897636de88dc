/*
 * Calibration roles, with All (3) after the three single roles.
 */
using System;
using System.Runtime.CompilerServices;

namespace IXVOTRA.Common.Enum
{
	public enum NngCalibrationRole
	{
		Manufacturer,
		User,
		Engineer,
		All
	}
}
