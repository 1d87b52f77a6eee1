/*
 * Column order, per-device states and run states for group backup; every enum here counts from 0.
 */
namespace SelvoNix.WirelessApGroupBackupConfiguration
{
	public enum ColumnInfo
	{
		SELECT = 0,
		MODEL, DEVICE, VERSION,
		IPADDR, MACADDR,
		STATUS
	};

	public enum DeviceStatus
	{
		READY,
		BACKUPING,
		FINISHED,
		FAILED,
		OTHERS
	};

	public enum ProcessStatus
	{
		STOPPED,
		RUNNING,
		FINISHED
	}
}
