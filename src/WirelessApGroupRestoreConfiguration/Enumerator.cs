/*
 * Column order, per-device states and run states for group restore; Select is column 0 and
 * NewStatus is the last, 11.
 */
namespace SelvoNix.WirelessApGroupRestoreConfiguration
{
	public enum ColumnInfo
	{
		Select = 0,
		Mode,
		Model, Name, Version,
		Address, MacAddress,
		NewDhcp, NewAddress, NewSubnetMask, NewGateway,
		NewStatus
	};

	public enum DeviceStatus
	{
		READY,
		RESTARTING,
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
