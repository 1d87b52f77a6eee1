using System;

namespace EDGCommon
{
	/// <summary>
	/// Process-wide edition settings. This build is the full edition.
	/// </summary>
	public class AdvWork
	{
		private static readonly AdvWork m_Instance = new AdvWork();
		private bool m_LiteMode = false;

		private AdvWork()
		{
		}

		public static AdvWork GetInstance()
		{
			return m_Instance;
		}

		/// <summary>
		/// True in the reduced edition (fewer menus, no type context menus).
		/// </summary>
		public bool LiteMode
		{
			get
			{
				return m_LiteMode;
			}
		}
	}
}
