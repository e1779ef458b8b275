using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;

namespace Tallenex.Revit.LE.NetworkLicense.Classes.Util
{
    /// <summary>
    /// The machine's network cards and the server that holds a shared folder.
    /// </summary>
    public class NewtorkUtilities
    {
        /// <summary>
        /// MAC addresses ("XX-XX-XX-XX-XX-XX") of the cards in the given state, loopback left out.
        /// </summary>
        public static List<string> GetAllLocalMACs(OperationalStatus status)
        {
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.OperationalStatus == status && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .Select(n => FormatMAC(n.GetPhysicalAddress().GetAddressBytes()))
                .Where(mac => mac != "").ToList();
        }

        public static bool IsNetworkAvailable()
        {
            return NetworkInterface.GetIsNetworkAvailable();
        }

        /// <summary>
        /// The server of a UNC path (\\server\share\...); a local or mapped-drive path is on this machine.
        /// </summary>
        public static void GetHostNameFromLanSharePath(string path, out string hostname)
        {
            string trimmed = path.Replace('/', '\\');
            hostname = trimmed.StartsWith("\\\\") ? trimmed.Substring(2).Split('\\')[0] : Environment.MachineName;
        }

        /// <summary>
        /// The MAC address of the path's server: this machine's first card when the server is
        /// this machine, else asked over ARP (Windows). "00-00-00-00-00-00" when it cannot be found.
        /// </summary>
        public static string GetServerMACFromLanSharePath(string path, out string hostname)
        {
            GetHostNameFromLanSharePath(path, out hostname);
            if (hostname.Equals(Environment.MachineName, StringComparison.OrdinalIgnoreCase))
                return GetAllLocalMACs(OperationalStatus.Up).FirstOrDefault() ?? "00-00-00-00-00-00";
            try
            {
                foreach (IPAddress address in Dns.GetHostAddresses(hostname).Where(a => a.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork))
                {
                    byte[] mac = new byte[6];
                    int length = mac.Length;
                    if (SendARP(BitConverter.ToInt32(address.GetAddressBytes(), 0), 0, mac, ref length) == 0)
                        return FormatMAC(mac.Take(length).ToArray());
                }
            }
            catch
            {
            }
            return "00-00-00-00-00-00";
        }

        [DllImport("iphlpapi.dll", ExactSpelling = true)]
        private static extern int SendARP(int destinationIp, int sourceIp, byte[] macAddress, ref int length);

        private static string FormatMAC(byte[] bytes)
        {
            return string.Join("-", bytes.Select(b => b.ToString("X2")));
        }
    }
}
