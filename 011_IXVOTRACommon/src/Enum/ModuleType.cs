/*
 * Module kinds spaced in tens after Electrical (1), with Unkown as 0.
 */
using System;
using System.Runtime.CompilerServices;

namespace IXVOTRA.Common.Enum
{
	public enum ModuleType
	{
		Unkown,
		Electrical = 1,
		Pressure = 10,
		Temperature = 20,
		Humidity = 30
	}
}
