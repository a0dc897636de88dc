/*
 * ATM setting choices: Module is 0, Fixed is 1 and None is 2.
 */
using System;
using System.Runtime.CompilerServices;

namespace IXVOTRA.Common.Enum
{
	public enum NngATMSettingType
	{
		Module,
		Fixed,
		None
	}
}
