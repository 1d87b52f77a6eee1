/*
 * Checks two EDGCommon helpers against real input: AdvXmlDataNode reading an INI mapping file, and
 * SocketDispatcher passing loopback UDP datagrams to an ISocketDispatch owner. Each test instance
 * creates its own uniquely named temp folder and deletes it in Dispose. The dispatcher test always
 * removes its socket from the process-wide SocketDispatcher.Instance in finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using EDGCommon;
using Xunit;

namespace SelvoNix.Tests
{
	/// <summary>
	/// Rules of the EDGCommon support types that the VCOM import and discovery jobs rest on.
	/// </summary>
	public class CommonTests : IDisposable
	{
		private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "CommonTests" + Guid.NewGuid().ToString("N"));

		public CommonTests()
		{
			Directory.CreateDirectory(m_Folder);
		}

		public void Dispose()
		{
			// Only IOException is swallowed, so a folder that is still held open does not fail the
			// test, while other errors still surface.
			try { Directory.Delete(m_Folder, true); } catch (IOException) { }
		}

		[Fact]
		public void OldMappingFileWrittenAsIniImports()
		{
			string iniFile = Path.Combine(m_Folder, "old.cpm");
			File.WriteAllLines(iniFile, new[] { "; old mapping", "[EDG COMPORT MAPPING]", "Version=1.00", "", "[COM7]", "IP Address = 127.0.0.12", "Port=1", "Model=0A1B" });
			AdvXmlDataNode import = new AdvXmlDataNode();
			// The XML loader must answer false rather than throw on INI text; only then is the INI
			// loader tried.
			Assert.False(import.LoadFromXMLFile(iniFile));
			Assert.True(import.LoadFromINIFile(iniFile));
			// Section and key names that contain spaces are looked up through
			// AdvString.GetLegalString; plain names such as COM7 or Version are used as they are.
			Assert.True(import.IsNodeExists(AdvString.GetLegalString("EDG COMPORT MAPPING")));
			Assert.Equal("1.00", import[AdvString.GetLegalString("EDG COMPORT MAPPING")]["Version"].Text);
			Assert.Equal("127.0.0.12", import["COM7"][AdvString.GetLegalString("IP Address")].Text);
			// A key the section lacks still yields a node, and that node's Text is null.
			Assert.Null(import["COM7"]["Addr1"].Text);
			Assert.False(import.LoadFromINIFile(Path.Combine(m_Folder, "missing.cpm")));
		}

		/// <summary>
		/// Owner like DeviceDetector: OnDataArrive starts an asynchronous receive of what is waiting.
		/// </summary>
		private class ReceivingOwner : ISocketDispatch
		{
			public readonly List<int> Received = new List<int>();
			public int Calls;
			public object Owner { get { return this; } }
			public void OnSocketSelectError() { }
			public void OnSocketInitError() { }

			public bool OnDataArrive(Socket s)
			{
				Interlocked.Increment(ref Calls);
				byte[] buffer = new byte[Math.Min(s.Available, 1500)];
				EndPoint from = new IPEndPoint(IPAddress.Any, 0);
				s.BeginReceiveFrom(buffer, 0, buffer.Length, SocketFlags.None, ref from, ar =>
				{
					int length = s.EndReceiveFrom(ar, ref from);
					// A zero-length datagram is recorded as -1; otherwise its first byte is
					// recorded, which the test sets to 1 through 5.
					lock (Received) { Received.Add(length == 0 ? -1 : buffer[0]); }
				}, null);
				return true;
			}
		}

		[Fact]
		public void DispatcherHandsEachDatagramOverOnce()
		{
			using (Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
			using (Socket sender = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
			{
				Assert.True(AdvNetUtil.BindRandomPort(socket, IPAddress.Loopback, 10));
				ReceivingOwner owner = new ReceivingOwner();
				SocketDispatcher.Instance.AddSocket(socket, owner);
				try
				{
					for (byte i = 1; i <= 5; i++)
						sender.SendTo(new byte[] { i, 0, 0, 0 }, socket.LocalEndPoint);

					DateTime end = DateTime.Now.AddSeconds(30);
					while (DateTime.Now < end && owner.Received.Count < 5)
						Thread.Sleep(20);
					Thread.Sleep(200);
					lock (owner.Received)
					{
						owner.Received.Sort();
						Assert.Equal(new List<int> { 1, 2, 3, 4, 5 }, owner.Received);
					}
					// Five datagrams must produce exactly five calls, so the dispatcher must not
					// call again for data whose receive has already started.
					Assert.Equal(5, owner.Calls);
				}
				finally
				{
					SocketDispatcher.Instance.DelSocket(socket);
				}
			}
		}
	}
}
