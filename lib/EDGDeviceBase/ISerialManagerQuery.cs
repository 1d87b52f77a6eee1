namespace EDGDeviceBase
{
	/// <summary>
	/// Implemented by the device manager so the serial-port manager can be handed the object that
	/// knows the device types; the manager asks it nothing in this version.
	/// </summary>
	public interface ISerialManagerQuery
	{
	}
}
