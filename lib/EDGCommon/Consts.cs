using System;

namespace EDGCommon
{
	/// <summary>
	/// Time constants in seconds.
	/// </summary>
	public class Consts
	{
		public const uint _0_SECOND = 0;
		public const uint _30_SECONDS = 30;
	}
}
