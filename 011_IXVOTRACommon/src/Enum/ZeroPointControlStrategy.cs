using System;
using System.Runtime.CompilerServices;

namespace IXVOTRA.Common.Enum
{
	/// <summary>
	/// VentToZero is 0, so it is the default strategy.
	/// </summary>
	public enum ZeroPointControlStrategy
	{
		VentToZero,
		ControlToZero,
		RelateOutput,
		NothingDo, RunOnceFirst, Auto
	}
}
