/*
 * Walks every network interface and each of its unicast addresses, filters them by the three
 * flags, and returns the addresses as text.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace RalsaZo.Library.Net
{
    public static class Util
    {
        /// <summary>
        /// The addresses of this machine's network interfaces.
        /// </summary>
        public static List<string> GetIPAddressList(bool onlyIPv4, bool onlyActive, bool ignoreLoopback)
        {
            var list = new List<string>();
            foreach (var adapter in NetworkInterface.GetAllNetworkInterfaces())
            {
                // Interfaces that are not Up are skipped, but only when onlyActive asks for it.
                if (onlyActive && adapter.OperationalStatus != OperationalStatus.Up)
                    continue;
                foreach (var unicast in adapter.GetIPProperties().UnicastAddresses)
                {
                    IPAddress address = unicast.Address;
                    // InterNetwork is IPv4, so onlyIPv4 drops IPv6 addresses.
                    if (onlyIPv4 && address.AddressFamily != AddressFamily.InterNetwork)
                        continue;
                    if (ignoreLoopback && IPAddress.IsLoopback(address))
                        continue;
                    list.Add(address.ToString());
                }
            }
            // Distinct drops repeats, such as one address reported by two interfaces.
            return list.Distinct().ToList();
        }
    }
}
