using System;
using System.Runtime.CompilerServices;

namespace IXVOTRA.Common.Enum
{
	/// <summary>
	/// Point is 0 and is the default. Custom is 3.
	/// </summary>
	public enum StepMode
	{
		Point,
		Percent,
		Value,
		Custom,
		Equal = Point, PointCount = Point, Step = Value, StepValue = Value, ValueMode = Value, Free = Custom, PercentMode = Percent,
		FormalAtmRef, PostAtmRef, Datum, CombineSmallMode, CombineMediumMode, CombineLargeMode
	}
}
