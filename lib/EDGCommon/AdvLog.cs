using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;

namespace EDGCommon
{
	/// <summary>
	/// Log severity. Both spellings in use name the same levels.
	/// </summary>
	public enum MsgLevel
	{
		DEBUG = 0,
		Low,
		Info,
		High,
		Warn,
		Error,
		Fatal,

		INFO = Info,
		Hi = High,
		ERROR = Error,
		FATAL = Fatal
	}

	/// <summary>
	/// Application log: one line per entry, appended to "&lt;program&gt;.log" beside the program and
	/// written to Trace. Safe to call from any thread.
	/// </summary>
	public class AdvLog
	{
		#region Member Variables
		private static readonly object m_Lock = new object();
		private static string m_FileName = null;
		#endregion

		#region Properties
		/// <summary>
		/// Log file; defaults to the entry program's name with ".log" in the program folder.
		/// </summary>
		internal static string FileName
		{
			get
			{
				lock (m_Lock)
				{
					if (m_FileName == null)
					{
						Assembly entry = Assembly.GetEntryAssembly();
						string name = entry != null ? entry.GetName().Name : "EDGLib";
						m_FileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name + ".log");
					}
					return m_FileName;
				}
			}
			set
			{
				lock (m_Lock)
				{
					m_FileName = value;
				}
			}
		}
		#endregion

		#region Public Methods
		public static void WriteLog(MsgLevel level, string message, string source = null)
		{
			string line = String.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] [{2}] {3}{4}",
				DateTime.Now, LevelName(level), Thread.CurrentThread.ManagedThreadId,
				source == null ? String.Empty : source + ": ", message);
			Trace.WriteLine(line);
			lock (m_Lock)
			{
				try
				{
					File.AppendAllText(FileName, line + Environment.NewLine);
				}
				catch (Exception)
				{
					// The log never stops the program; Trace still has the line.
				}
			}
		}

		public static void LogException(Exception ex, string source)
		{
			if (ex == null)
				return;
			WriteLog(MsgLevel.Error, ex.GetType().Name + ": " + ex.Message + Environment.NewLine + ex.StackTrace, source);
		}
		#endregion

		#region Private Methods
		private static string LevelName(MsgLevel level)
		{
			switch (level)
			{
				case MsgLevel.DEBUG: return "DEBUG";
				case MsgLevel.Low: return "LOW";
				case MsgLevel.Info: return "INFO";
				case MsgLevel.High: return "HIGH";
				case MsgLevel.Warn: return "WARN";
				case MsgLevel.Error: return "ERROR";
				case MsgLevel.Fatal: return "FATAL";
				default: return level.ToString();
			}
		}
		#endregion
	}
}
