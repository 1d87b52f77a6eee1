namespace SelvoNix.WirelessApGroupRestoreConfiguration
{
	/// <summary>
	/// The values are grid column positions, so the columns for the new IP address settings must
	/// stay in the same order as they appear in the grid.
	/// </summary>
	public enum ColumnInfo
	{
		SELECT = 0,
		MODE,
		MODEL, DEVICE, VERSION,
		IPADDR, MACADDR,
		NEWDHCP, NEWIPADDR, NEWSUBNETMASK, NEWGATEWAY,
		STATUS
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
