/*
 * Names the data files; its only member, Accumulator, has the value 0.
 */
using System;
using System.Runtime.CompilerServices;

namespace IXVOTRA.Common.Enum
{
	public enum DataFileName
	{
		Accumulator
	}
}
