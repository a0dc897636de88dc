/*
 * Process items: automatic calibration, source-module calibration and exhaust, numbered 0 to 2.
 */
using System;
using System.Runtime.CompilerServices;

namespace IXVOTRA.Common.Enum
{
	public enum ProcessItem
	{
		CalibrationAuto,
		CalibrationSourceModule,
		Exhaust
	}
}
