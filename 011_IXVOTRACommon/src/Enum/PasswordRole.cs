/*
 * Password roles are ordered unlike NngCalibrationRole, so User is 0 here but 1 there.
 */
using System;
using System.Runtime.CompilerServices;

namespace IXVOTRA.Common.Enum
{
	public enum PasswordRole
	{
		User,
		Manufacturer,
		Engineer
	}
}
