/*
 * Reminder timing: a fixed date and time (0) or a period (1).
 */
using System;
using System.Runtime.CompilerServices;

namespace IXVOTRA.Common.Enum
{
	public enum RemindType
	{
		FixedDateTime,
		Period
	}
}
