// Stands in for the outside FTP-server library "TrivialFTP" (TrivialFtpAPI, FtpServer) that the program
// uses to receive uploads from wireless APs (air peek captures, signal scans, configuration backups) and to
// serve files to them (configuration restore). Own code, written from the callers.
using System;
using System.Net;

namespace TrivialFTP
{
	/// <summary>
	/// Factory of the small embedded FTP server.
	/// </summary>
	public static class TrivialFtpAPI
	{
		/// <summary>
		/// Creates (does not start) a server that will listen on address:port.
		/// </summary>
		public static FtpServer CreateFtpServer(IPAddress address, int port)
		{
			return new FtpServer(address, port);
		}
	}
}
