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
		/// <summary>
		/// Manual step by a value, referred to the atmosphere before the step.
		/// </summary>
		FormalAtmRef,
		/// <summary>
		/// Manual step by a value, referred to the atmosphere after the step.
		/// </summary>
		PostAtmRef,
		/// <summary>
		/// Manual step from a datum value; shown like Value and Percent.
		/// </summary>
		Datum,
		/// <summary>
		/// Manual step combining small steps.
		/// </summary>
		CombineSmallMode,
		/// <summary>
		/// Manual step combining medium steps.
		/// </summary>
		CombineMediumMode,
		/// <summary>
		/// Manual step combining large steps.
		/// </summary>
		CombineLargeMode
	}
}
