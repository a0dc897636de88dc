/*
 * Trigger kinds: Increased 0 and Disappeared 1; None is -1, so the default value is Increased.
 */
using System;
using System.Runtime.CompilerServices;

namespace IXVOTRA.Common.Enum
{
	public enum TriggerType
	{
		Increased,
		Disappeared,
		None = -1
	}
}
