/*
 * Kinds of live data from the gas board, numbered 0 to 5.
 */
using System;
using System.Runtime.CompilerServices;

namespace IXVOTRA.Common.Enum
{
	public enum GasBoardLiveDataType
	{
		Normal,
		Calibration,
		Voltage,
		Temperature,
		Current,
		ControlInformation
	}
}
