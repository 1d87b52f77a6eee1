using System;

using EDGCommon;

namespace EDGConfigBase
{
	/// <summary>
	/// Base of configuration pages built on one packet of device data; the language dump creates
	/// them by reflection with a null argument.
	/// </summary>
	public class ConfigDataBaseForm : AdvFormBase
	{
		protected ConfigDataBase m_ConfigData;

		public ConfigDataBaseForm(ConfigDataBase configData)
		{
			m_ConfigData = configData;
		}
	}
}
