/*
 * Overall system states, numbered 0 to 8, with Normal as 0 and the default.
 */
using System;
using System.Runtime.CompilerServices;

namespace IXVOTRA.Common.Enum
{
	public enum SystemStatus
	{
		Normal,
		Initializing,
		PowerOnSelfTest,
		Diagnosing,
		FrontDoorOpen,
		SwitchAutoTest,
		AutoStep,
		LeakTest,
		ProgramTest
	}
}
