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
	/// Rules of the EDGCommon support types that the settings, favourites, VCOM import/export and
	/// discovery jobs rest on.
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
			try { Directory.Delete(m_Folder, true); } catch (IOException) { }
		}

		[Fact]
		public void SettingsSaveThroughChildRootAndReload()
		{
			string file = Path.Combine(m_Folder, "settings.xml");
			AdvXmlDataNode settings = new AdvXmlDataNode(file);
			AdvDataNode manager = settings["SelvoNix_DeviceFavoriteManager"];
			// reading a missing key creates it without a value
			Assert.Null(manager["FavoriteGrouping"].Text);
			// group names are user text: spaces and a leading digit must survive
			AdvDataNode device = manager["FavoriteGroups"]["2nd floor"]["Device0"];
			device["TypeID"].Text = 0x7A10.ToString("X4");
			device["ConfigServerPort"].Text = "5058";
			manager["Password"].Text = String.Empty;
			Assert.True(device.Root.Save());

			AdvXmlDataNode reloaded = new AdvXmlDataNode(file);
			AdvDataNode groups = reloaded["SelvoNix_DeviceFavoriteManager"]["FavoriteGroups"];
			AdvDataNode group = (AdvDataNode)Assert.Single(groups.ChildNodes);
			Assert.Equal("2nd floor", group.NodeName);
			Assert.Equal((ushort)0x7A10, group["Device0"]["TypeID"].GetUInt16InHex(0));
			Assert.Equal(5058, group["Device0"]["ConfigServerPort"].GetInt32(0));
			Assert.Null(reloaded["SelvoNix_DeviceFavoriteManager"]["FavoriteGrouping"].Text);
			Assert.Equal(String.Empty, reloaded["SelvoNix_DeviceFavoriteManager"]["Password"].GetString("default"));

			// FavoriteGroups is cleared and rewritten on every save
			groups.Clear();
			groups["Office"]["Device0"]["TypeID"].Text = "0001";
			Assert.True(reloaded.Save());
			Assert.Equal("Office", ((AdvDataNode)Assert.Single(new AdvXmlDataNode(file)["SelvoNix_DeviceFavoriteManager"]["FavoriteGroups"].ChildNodes)).NodeName);
		}

		[Fact]
		public void MappingFileExportedAsXmlOrWrittenAsIniImports()
		{
			string versionKey = AdvString.GetLegalString("Virtual Com Port Mapping");
			string xmlFile = Path.Combine(m_Folder, "map.cpm");
			AdvXmlDataNode export = new AdvXmlDataNode();
			export.NodeName = "EDGUtiltiy";
			export[versionKey]["Version"].Text = "1.02";
			export["COM5"]["Addr1"].Text = "127.0.0.11";
			Assert.True(export.SaveToXMLFile(xmlFile));

			AdvXmlDataNode import = new AdvXmlDataNode();
			Assert.True(import.LoadFromXMLFile(xmlFile));
			Assert.Equal("1.02", import[versionKey]["Version"].Text);
			Assert.Equal("127.0.0.11", import["COM5"]["Addr1"].Text);

			string iniFile = Path.Combine(m_Folder, "old.cpm");
			File.WriteAllLines(iniFile, new[] { "; old mapping", "[EDG COMPORT MAPPING]", "Version=1.00", "", "[COM7]", "IP Address = 127.0.0.12", "Port=1", "Model=0A1B" });
			import = new AdvXmlDataNode();
			Assert.False(import.LoadFromXMLFile(iniFile));
			Assert.True(import.LoadFromINIFile(iniFile));
			Assert.True(import.IsNodeExists(AdvString.GetLegalString("EDG COMPORT MAPPING")));
			Assert.Equal("1.00", import[AdvString.GetLegalString("EDG COMPORT MAPPING")]["Version"].Text);
			Assert.Equal("127.0.0.12", import["COM7"][AdvString.GetLegalString("IP Address")].Text);
			Assert.Null(import["COM7"]["Addr1"].Text);
			Assert.False(import.LoadFromINIFile(Path.Combine(m_Folder, "missing.cpm")));
		}

		[Fact]
		public void TypedGettersFallBackToDefault()
		{
			AdvDataNode node = new AdvXmlDataNode();
			node["Hex"].Text = "001A";
			node["Bad"].Text = "x1";
			node["Flag"].Text = "True";
			Assert.Equal((ushort)0x1A, node["Hex"].GetUInt16InHex(7));
			Assert.Equal((ushort)7, node["Bad"].GetUInt16InHex(7));
			Assert.Equal((ushort)7, node["Missing"].GetUInt16InHex(7));
			Assert.Equal(30, node["Bad"].GetInt32(30));
			Assert.Equal(5u, node["Missing"].GetUInt32(5));
			Assert.True(node["Flag"].GetBoolean(false));
			Assert.True(node["Missing"].GetBoolean(true));
			Assert.Equal("default", node["Missing"].GetString("default"));
		}

		[Fact]
		public void MacAddressParsesBothFormsWithValueEquality()
		{
			MACAddress colon = MACAddress.Parse("02:00:00:00:00:1a");
			MACAddress dash = MACAddress.Parse("02-00-00-00-00-1A");
			Assert.True(colon.CompareTo(dash));
			Assert.Equal("02:00:00:00:00:1A", dash.ToString());
			Dictionary<MACAddress, int> table = new Dictionary<MACAddress, int> { { colon, 1 } };
			Assert.True(table.Remove(dash));

			MACAddress bad;
			Assert.False(MACAddress.TryParse("02:00:00:00:1A", out bad));
			Assert.True(bad.IsEmpty);
			Assert.Throws<FormatException>(() => MACAddress.Parse("zz:00:00:00:00:00"));
			Assert.False(new MACAddress().CompareTo(colon));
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

					DateTime end = DateTime.Now.AddSeconds(5);
					while (DateTime.Now < end && owner.Received.Count < 5)
						Thread.Sleep(20);
					Thread.Sleep(200);
					lock (owner.Received)
					{
						owner.Received.Sort();
						Assert.Equal(new List<int> { 1, 2, 3, 4, 5 }, owner.Received);
					}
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
