using System;

namespace EDGCommon
{
	/// <summary>
	/// Command and reply codes of the advanced protocol (unicast, program to device). A request is answered
	/// with its reply code and the same message id; where one name is both, the device answers with that code.
	/// </summary>
	public enum AdvWirelessProtocol : ushort
	{
		// device management
		SETDEVICECONFIG = 0x0101,
		SETDEVICECONFIGRES = 0x8101,
		RESETDEVICE = 0x0102,
		RESETDEVICERES = 0x8102,
		LOCATEDEVICE = 0x0103,
		LOCATEDEVICERES = 0x8103,
		STOPLOCATEDEVICE = 0x0104,
		STOPLOCATEDEVICERES = 0x8104,
		LOGIN = 0x0105,
		LOGINRES = 0x8105,

		// firmware
		FIRMWAREUPGRADE = 0x0201,
		FIRMWAREUPGRADERES = 0x8201,

		// air peek
		AsyncStartAirPeek = 0x0301,
		AsyncStartAirPeekRes = 0x8301,
		AsyncStopAirPeek = 0x0302,
		AsyncStopAirPeekRes = 0x8302,
		AsyncGetAirPeekStatusMsg = 0x0303,
		AsyncGetAirPeekStatusMsgRes = 0x8303,

		// signal monitor
		SCANWLANSIGNALAP = 0x0401,
		SETSIGNALAP = 0x0402,
		STOPSIGNALAP = 0x0403,
		GETWLANSIGNALAP = 0x0404,
		GETMONITORAPINFO = 0x0405,

		// auto channel
		GETWLANCHANNELFACTOR = 0x0501,
		EX_GETWLANCHANNELFACTOR = 0x0502,
		GETWLANSCAN = 0x0503,
		SETWLANCHANNEL = 0x0504,
		SETWLANWIFIUP = 0x0505,

		// configuration backup / restore / synchronisation
		BACKUP_CONFIGURATION = 0x1010,
		BACKUP_CONFIGURATION_RES = 0x1011,
		SET_RESTORE_CONFIGURATION = 0x1012,
		CONFSYNC_CREATE = 0x1013,
		CONFSYNC_RESTORE = 0x1014,
	}
}
