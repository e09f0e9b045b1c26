// Stand-in for Unity's Network.player: the machine's own IPv4 address (the first one of an
// interface that is up, loopback last), or "0.0.0.0" when it has none.
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace UnityEngine
{
	public struct NetworkPlayer
	{
		public string ipAddress { get; internal set; }
	}

	public static class Network
	{
		public static NetworkPlayer player
		{
			get
			{
				string address = NetworkInterface.GetAllNetworkInterfaces()
					.Where(n => n.OperationalStatus == OperationalStatus.Up)
					.OrderBy(n => n.NetworkInterfaceType == NetworkInterfaceType.Loopback)
					.SelectMany(n => n.GetIPProperties().UnicastAddresses)
					.Select(a => a.Address)
					.Where(a => a.AddressFamily == AddressFamily.InterNetwork)
					.Select(a => a.ToString())
					.FirstOrDefault();
				return new NetworkPlayer { ipAddress = address ?? "0.0.0.0" };
			}
		}
	}
}
