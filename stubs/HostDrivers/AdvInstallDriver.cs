// Stand-in for the helper that answers the Windows driver-install prompts while virtual COM
// ports are being created. The stand-in driver (VirtualComDriver) asks nothing, so there is no
// prompt to answer: Start and Stop only mark the time the helper is on duty.
namespace EDGCommon
{
	public class AdvInstallDriver
	{
		private bool m_Running = false;

		public void Start()
		{
			m_Running = true;
		}

		public void Stop()
		{
			m_Running = false;
		}
	}
}
