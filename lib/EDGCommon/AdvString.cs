using System;
using System.Text;
using System.Xml;

namespace EDGCommon
{
	/// <summary>
	/// String helpers.
	/// </summary>
	public class AdvString
	{
		/// <summary>
		/// Turns display text into a legal XML element name (also used as an image key): every
		/// character an XML name cannot hold becomes '_', and a name that cannot start with its first
		/// character gets a leading '_'. "EDG COMPORT MAPPING" gives "EDG_COMPORT_MAPPING".
		/// </summary>
		public static string GetLegalString(string s)
		{
			if (String.IsNullOrEmpty(s))
				return "_";

			StringBuilder legal = new StringBuilder(s.Length + 1);
			foreach (char c in s)
			{
				legal.Append(XmlConvert.IsNCNameChar(c) ? c : '_');
			}
			if (!XmlConvert.IsStartNCNameChar(legal[0]))
				legal.Insert(0, '_');
			return legal.ToString();
		}

		/// <summary>
		/// Base64 of the UTF-8 bytes of the text.
		/// </summary>
		public static string Base64String(string s)
		{
			return Convert.ToBase64String(Encoding.UTF8.GetBytes(s ?? String.Empty));
		}
	}
}
