using System;

namespace EDGDeviceBase
{
	/// <summary>
	/// Result of a firmware update or a configuration synchronisation. Two name sets share the values:
	/// every failure lies strictly between Success (= UB_FLASH_OK) and Updating (= UB_FLASH_PROC_INIT);
	/// callers use -1 as "no status".
	/// </summary>
	public enum FirmwareUpdateResult
	{
		Success = 0,
		UB_FLASH_OK = Success,
		UB_URLOAD_FILE_FAIL,
		UB_FLASH_UPLOAD_FAIL,
		UB_FLASH_HEADER_FAIL,
		UB_FLASH_PROC_OVERTIME,
		UB_FLASH_REBOOT_FAIL,
		UB_FLASH_USERBREAK,
		UB_FLASH_UNKNOWN_FAIL,
		Failed,
		Updating,
		UB_FLASH_PROC_INIT = Updating,
	}
}
