using System;
using System.Runtime.CompilerServices;

namespace IXVOTRA.Common.Enum
{
	/// <summary>
	/// Members and values match LiquidBoardLiveDataType, so a cast between them holds only while
	/// both keep this order.
	/// </summary>
	public enum GasBoardLiveDataType
	{
		Normal,
		Calibration,
		Voltage,
		Temperature,
		Current,
		ControlInformation,
		ALL = Normal, AllMeasuredData = Normal, TYPE_1 = Calibration, TYPE_2 = Voltage, TYPE_3 = Temperature, TYPE_4 = Current, TYPE_5 = ControlInformation
	}
}
