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
		/// <summary>
		/// Zero handling tied to the related output; the default of the controller configuration.
		/// </summary>
		RelateOutput,
		/// <summary>
		/// Automatic zero handling; the default of a new control option.
		/// </summary>
		Auto
	}
}
