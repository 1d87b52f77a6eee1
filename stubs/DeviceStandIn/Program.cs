// Stand-in for the real devices on the network: "DeviceStandIn N [password]" runs N simulated devices
// on 127.0.0.11, .12, ... until stopped. Commands on stdin: list, stop <n>, start <n>, quit.
using System;
using System.Threading;

namespace DeviceStandIn
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			int count;
			if (args.Length < 1 || !int.TryParse(args[0], out count) || count < 1 || count > 200)
			{
				Console.WriteLine("usage: DeviceStandIn N [password]");
				return 1;
			}
			string password = args.Length > 1 ? args[1] : null;

			using (StandInNetwork network = new StandInNetwork(count, password))
			{
				network.Verbose = true;
				foreach (SimulatedDevice device in network.Devices)
					Console.WriteLine(device);
				Console.WriteLine("Commands: list, stop <n>, start <n>, quit");

				string line;
				while ((line = Console.ReadLine()) != null)
				{
					string[] words = line.Trim().Split(' ');
					int n;
					bool numbered = words.Length > 1 && int.TryParse(words[1], out n) && n >= 1 && n <= count;
					n = numbered ? int.Parse(words[1]) : 0;
					if (words[0] == "quit")
						return 0;
					else if (words[0] == "list")
						foreach (SimulatedDevice device in network.Devices)
							Console.WriteLine(device + (device.IsSilent ? " [silent]" : string.Empty) + (device.Locating ? " [locating]" : string.Empty));
					else if (words[0] == "stop" && numbered)
						network[n - 1].Stop();
					else if (words[0] == "start" && numbered)
						network[n - 1].Start();
				}
				// no console input: run until killed
				Thread.Sleep(Timeout.Infinite);
			}
			return 0;
		}
	}
}
