// Stands in for the FtpServer class of the outside "TrivialFTP" library: a small working FTP server
// (RFC 959 subset: USER/PASS with disposable accounts, PASV/EPSV, TYPE, PWD/CWD, STOR, RETR, OPTS, NOOP,
// QUIT), enough for a plain passive FTP client such as System.Net.FtpWebRequest.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace TrivialFTP
{
	/// <summary>
	/// Embedded FTP server. Accounts are made with CreateDisposableAccount; they live in memory only and are
	/// dropped when the server stops. Each account is rooted at its home folder (created on demand).
	/// </summary>
	public class FtpServer : IDisposable
	{
		#region Account

		private class Account
		{
			public string Password;
			public string HomePath;
		}

		#endregion

		private IPEndPoint m_end_point;
		private TcpListener m_listener;
		private volatile bool m_running;
		private readonly Dictionary<string, Account> m_accounts = new Dictionary<string, Account>();
		private readonly List<TcpClient> m_clients = new List<TcpClient>();
		private readonly object m_lock = new object();

		/// <summary>
		/// Raised after each completed upload; sender is the full path (string) of the stored file.
		/// </summary>
		public event EventHandler EvtFileUploadFinished;

		/// <summary>
		/// Raised when a client's control connection ends.
		/// </summary>
		public event EventHandler EvtClientDisconnect;

		internal FtpServer(IPAddress address, int port)
		{
			m_end_point = new IPEndPoint(address, port);
		}

		#region Public methods

		public void Start()
		{
			lock (m_lock)
			{
				if (m_running)
				{
					return;
				}
				m_listener = new TcpListener(m_end_point);
				m_listener.Start();
				m_end_point = (IPEndPoint)m_listener.LocalEndpoint;
				m_running = true;
				Thread accept = new Thread(AcceptLoop);
				accept.IsBackground = true;
				accept.Name = "TrivialFTP accept " + m_end_point;
				accept.Start(m_listener);
			}
		}

		/// <summary>
		/// Stops listening and drops the accounts; sessions already connected finish their current command.
		/// </summary>
		public void Stop()
		{
			lock (m_lock)
			{
				if (!m_running)
				{
					return;
				}
				m_running = false;
				m_listener.Stop();
				m_accounts.Clear();
			}
		}

		public bool IsRunning()
		{
			return m_running;
		}

		public void CreateDisposableAccount(string userName, string password, string homePath)
		{
			if (!Directory.Exists(homePath))
			{
				Directory.CreateDirectory(homePath);
			}
			lock (m_lock)
			{
				m_accounts[userName] = new Account { Password = password, HomePath = homePath };
			}
		}

		public IPEndPoint GetServerEndPoint()
		{
			return m_end_point;
		}

		public void Dispose()
		{
			Stop();
			lock (m_lock)
			{
				foreach (TcpClient client in m_clients)
				{
					client.Close();
				}
				m_clients.Clear();
			}
		}

		#endregion

		#region Server loop

		private void AcceptLoop(object state)
		{
			TcpListener listener = (TcpListener)state;
			while (m_running)
			{
				TcpClient client;
				try
				{
					client = listener.AcceptTcpClient();
				}
				catch (Exception)
				{
					break;
				}
				lock (m_lock)
				{
					m_clients.Add(client);
				}
				Thread session = new Thread(RunSession);
				session.IsBackground = true;
				session.Name = "TrivialFTP session";
				session.Start(client);
			}
		}

		private void RunSession(object state)
		{
			TcpClient client = (TcpClient)state;
			try
			{
				new Session(this, client).Run();
			}
			catch (Exception)
			{
				// connection lost or closed by Dispose
			}
			finally
			{
				lock (m_lock)
				{
					m_clients.Remove(client);
				}
				client.Close();
				EvtClientDisconnect?.Invoke(this, EventArgs.Empty);
			}
		}

		private Account Login(string userName, string password)
		{
			lock (m_lock)
			{
				Account account;
				if (userName != null && m_accounts.TryGetValue(userName, out account) && account.Password == password)
				{
					return account;
				}
				return null;
			}
		}

		private void OnUploadFinished(string fullPath)
		{
			EvtFileUploadFinished?.Invoke(fullPath, EventArgs.Empty);
		}

		#endregion

		#region Session

		/// <summary>
		/// One control connection.
		/// </summary>
		private class Session
		{
			private const int DATA_TIMEOUT = 15000;
			private readonly FtpServer m_server;
			private readonly TcpClient m_client;
			private StreamReader m_reader;
			private StreamWriter m_writer;
			private string m_user;
			private Account m_account;
			private string m_cwd = "/";
			private TcpListener m_passive;

			public Session(FtpServer server, TcpClient client)
			{
				m_server = server;
				m_client = client;
			}

			public void Run()
			{
				m_client.ReceiveTimeout = 120000;
				NetworkStream stream = m_client.GetStream();
				m_reader = new StreamReader(stream, new UTF8Encoding(false));
				m_writer = new StreamWriter(stream, new UTF8Encoding(false));
				m_writer.NewLine = "\r\n";
				m_writer.AutoFlush = true;
				Reply(220, "TrivialFTP ready");
				try
				{
					string line;
					while ((line = m_reader.ReadLine()) != null)
					{
						if (!Execute(line))
						{
							break;
						}
					}
				}
				finally
				{
					ClosePassive();
				}
			}

			private void Reply(int code, string text)
			{
				m_writer.WriteLine(code + " " + text);
			}

			/// <summary>
			/// Runs one command; false ends the session.
			/// </summary>
			private bool Execute(string line)
			{
				string command = line.Trim();
				string argument = string.Empty;
				int space = command.IndexOf(' ');
				if (space > 0)
				{
					argument = command.Substring(space + 1).Trim();
					command = command.Substring(0, space);
				}
				command = command.ToUpperInvariant();

				switch (command)
				{
					case "USER":
						m_user = argument;
						m_account = null;
						Reply(331, "Password required");
						return true;
					case "PASS":
						m_account = m_server.Login(m_user, argument);
						if (m_account == null)
						{
							Reply(530, "Login incorrect");
						}
						else
						{
							m_cwd = "/";
							Reply(230, "Logged in");
						}
						return true;
					case "QUIT":
						Reply(221, "Goodbye");
						return false;
					case "OPTS":
					case "NOOP":
						Reply(200, "OK");
						return true;
				}

				if (m_account == null)
				{
					Reply(530, "Not logged in");
					return true;
				}

				switch (command)
				{
					case "PWD":
						Reply(257, "\"" + m_cwd + "\" is the current directory");
						break;
					case "CWD":
						ChangeDirectory(argument);
						break;
					case "TYPE":
						Reply(200, "Type set to " + argument);
						break;
					case "PASV":
						EnterPassive(false);
						break;
					case "EPSV":
						EnterPassive(true);
						break;
					case "STOR":
						Store(argument);
						break;
					case "RETR":
						Retrieve(argument);
						break;
					default:
						Reply(502, "Command not implemented");
						break;
				}
				return true;
			}

			/// <summary>
			/// Virtual path (rooted at "/" = the account's home) of a client path, ".." clamped at the root.
			/// </summary>
			private string VirtualPath(string path)
			{
				string full = path.StartsWith("/") ? path : m_cwd.TrimEnd('/') + "/" + path;
				List<string> parts = new List<string>();
				foreach (string part in full.Split(new char[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries))
				{
					if (part == ".")
					{
						continue;
					}
					if (part == "..")
					{
						if (parts.Count > 0)
						{
							parts.RemoveAt(parts.Count - 1);
						}
						continue;
					}
					parts.Add(part);
				}
				return "/" + string.Join("/", parts);
			}

			private string LocalPath(string path)
			{
				string local = m_account.HomePath;
				foreach (string part in VirtualPath(path).Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
				{
					local = Path.Combine(local, part);
				}
				return local;
			}

			private void ChangeDirectory(string path)
			{
				if (Directory.Exists(LocalPath(path)))
				{
					m_cwd = VirtualPath(path);
					Reply(250, "Directory changed to " + m_cwd);
				}
				else
				{
					Reply(550, "No such directory");
				}
			}

			private void EnterPassive(bool extended)
			{
				ClosePassive();
				IPAddress address = ((IPEndPoint)m_client.Client.LocalEndPoint).Address;
				if (!extended && address.AddressFamily != AddressFamily.InterNetwork)
				{
					Reply(522, "Use EPSV");
					return;
				}
				m_passive = new TcpListener(address, 0);
				m_passive.Start(1);
				int port = ((IPEndPoint)m_passive.LocalEndpoint).Port;
				if (extended)
				{
					Reply(229, "Entering Extended Passive Mode (|||" + port + "|)");
				}
				else
				{
					byte[] ip = address.GetAddressBytes();
					Reply(227, string.Format("Entering Passive Mode ({0},{1},{2},{3},{4},{5})", ip[0], ip[1], ip[2], ip[3], port >> 8, port & 0xFF));
				}
			}

			private void ClosePassive()
			{
				if (m_passive != null)
				{
					m_passive.Stop();
					m_passive = null;
				}
			}

			/// <summary>
			/// Accepts the client's data connection on the passive port; null when none was opened in time.
			/// </summary>
			private TcpClient AcceptData()
			{
				if (m_passive == null)
				{
					Reply(425, "Use PASV first");
					return null;
				}
				TcpListener passive = m_passive;
				m_passive = null;
				try
				{
					IAsyncResult pending = passive.BeginAcceptTcpClient(null, null);
					if (!pending.AsyncWaitHandle.WaitOne(DATA_TIMEOUT))
					{
						Reply(425, "Cannot open data connection");
						return null;
					}
					TcpClient data = passive.EndAcceptTcpClient(pending);
					data.ReceiveTimeout = DATA_TIMEOUT;
					data.SendTimeout = DATA_TIMEOUT;
					return data;
				}
				finally
				{
					passive.Stop();
				}
			}

			private void Store(string argument)
			{
				string path = LocalPath(argument);
				if (string.IsNullOrEmpty(argument) || !Directory.Exists(Path.GetDirectoryName(path)))
				{
					ClosePassive();
					Reply(553, "Cannot store file");
					return;
				}
				Reply(150, "Opening data connection");
				using (TcpClient data = AcceptData())
				{
					if (data == null)
					{
						return;
					}
					try
					{
						using (FileStream file = new FileStream(path, FileMode.Create, FileAccess.Write))
						{
							data.GetStream().CopyTo(file);
						}
					}
					catch (Exception)
					{
						Reply(451, "Transfer aborted");
						return;
					}
				}
				m_server.OnUploadFinished(path);
				Reply(226, "Transfer complete");
			}

			private void Retrieve(string argument)
			{
				string path = LocalPath(argument);
				if (!File.Exists(path))
				{
					ClosePassive();
					Reply(550, "File not found");
					return;
				}
				Reply(150, "Opening data connection");
				using (TcpClient data = AcceptData())
				{
					if (data == null)
					{
						return;
					}
					try
					{
						using (FileStream file = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
						{
							file.CopyTo(data.GetStream());
						}
					}
					catch (Exception)
					{
						Reply(426, "Transfer aborted");
						return;
					}
				}
				Reply(226, "Transfer complete");
			}
		}

		#endregion
	}
}
