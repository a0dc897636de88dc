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
		FormalAtmRef = Custom + 1, PostAtmRef, Datum, CombineSmallMode, CombineMediumMode, CombineLargeMode
	}
}
