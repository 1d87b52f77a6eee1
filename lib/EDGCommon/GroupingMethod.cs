using System;

namespace EDGCommon
{
	/// <summary>
	/// How devices are grouped in the tree (settings hold the member name).
	/// </summary>
	public enum GroupingMethod
	{
		None,
		ByType,
		ByIPAddress,
		BySubDomain,
		ByCustomized
	}
}
