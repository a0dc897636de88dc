/*
 * Travel mode: RoundTrip is 0 and the default, and OneWay is 1.
 */
using System;
using System.Runtime.CompilerServices;

namespace IXVOTRA.Common.Enum
{
	public enum TravelMode
	{
		RoundTrip,
		OneWay
	}
}
