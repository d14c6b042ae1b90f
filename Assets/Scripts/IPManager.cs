/*
 * Finds this device's local address of the requested family by scanning every unicast address on
 * every network interface that is up and not loopback.
 */
using System.Net.Sockets;
using System.Net.NetworkInformation;


public class IPManager
{
	public static string GetIP (ADDRESSFAM Addfam)
	{
	//Return null if ADDRESSFAM is Ipv6 but Os does not support it
		if (Addfam == ADDRESSFAM.IPv6 && !Socket.OSSupportsIPv6) {
			return null;
		}
		string output = "";
		foreach (NetworkInterface item in NetworkInterface.GetAllNetworkInterfaces()) {
			if (item.NetworkInterfaceType == NetworkInterfaceType.Loopback || item.OperationalStatus != OperationalStatus.Up) {
				continue;
			}
			IPInterfaceProperties adapterProperties = item.GetIPProperties ();
			foreach (UnicastIPAddressInformation ip in adapterProperties.UnicastAddresses) {
				if (Addfam == ADDRESSFAM.IPv4) {
					if (ip.Address.AddressFamily == AddressFamily.InterNetwork) {
						output = ip.Address.ToString ();
					}
				}
				else if (Addfam == ADDRESSFAM.IPv6) {
					if (ip.Address.AddressFamily == AddressFamily.InterNetworkV6) {
						output = ip.Address.ToString ();
					}
				}    
			}
		}
		// Loopback and interfaces that are not up are skipped. Each match overwrites the previous
		// one, so the last matching address wins; the result is empty when none match.
		return output;
	}
}
