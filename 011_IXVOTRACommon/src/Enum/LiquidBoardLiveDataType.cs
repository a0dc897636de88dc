/*
 * Kinds of live data from the liquid board, matching GasBoardLiveDataType one for one.
 */
using System;
using System.Runtime.CompilerServices;

namespace IXVOTRA.Common.Enum
{
	public enum LiquidBoardLiveDataType
	{
		Normal,
		Calibration,
		Voltage,
		Temperature,
		Current,
		ControlInformation
	}
}
