/*
 * Message topics numbered from 0 in declaration order, covering live data, network, battery,
 * storage, tests and UI events.
 */
using System;
using System.Runtime.CompilerServices;

namespace IXVOTRA.Common.Enum
{
	public enum Topic
	{
		/// <summary>
		/// Unkown is 0, so an unset Topic reads as Unkown, and inserting a member shifts every
		/// later value.
		/// </summary>
		Unkown,
		LiveData,
		MoudelInfo,
		Ethernet,
		ATMData,
		EthernetIPAddressChanged,
		BatteryInfoUpdated,
		BatteryOnlineStatusChanged,
		WifiPowerStateChange,
		Wlan,
		Wifi,
		UsbStorageInserted,
		UsbStorageRemoved,
		RS232,
		SystemDateTime,
		LiveDiagnosis,
		UpdateLanguage,
		ProcessDiagnosticUIOpen,
		ProcessDiagnosticUIClose,
		ProcessDiagnosticUIStartOrStop,
		MenuPage,
		DeadPixelsTest,
		AudioTest,
		LightTest,
		TouchTest,
		ReadTestResult,
		SCPIProcessUIStart,
		SCPIProcessUIStop,
		UpdateProtocol,
		UpdateHomeScreen,
		UpdateLockScreen,
		SystemInfo,
		GPIB
	}
}
