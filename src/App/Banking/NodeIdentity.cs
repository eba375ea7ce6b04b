using System;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;

namespace App.Banking {
	/* The id of this machine that Config("NodeID") answers, computed from its name and the address
	   of its first network card. */
	internal static class NodeIdentity {
		public static string GetNodeId() {
			StringBuilder source = new StringBuilder(Environment.MachineName);
			try {
				foreach (NetworkInterface card in NetworkInterface.GetAllNetworkInterfaces()) {
					if (card.NetworkInterfaceType == NetworkInterfaceType.Loopback) continue;
					byte[] mac = card.GetPhysicalAddress().GetAddressBytes();
					if (mac.Length == 0) continue;
					source.Append('/').Append(BitConverter.ToString(mac));
					break;
				}
			} catch (Exception) {
				/* Without network information the id rests on the name alone. */
			}
			byte[] hash;
			using (SHA1 sha = SHA1.Create()) {
				hash = sha.ComputeHash(Encoding.UTF8.GetBytes(source.ToString()));
			}
			return BitConverter.ToString(hash, 0, 8).Replace("-", "");
		}

		public static string r() { return GetNodeId(); }
		public static string Compute() { return GetNodeId(); }
	}
}
