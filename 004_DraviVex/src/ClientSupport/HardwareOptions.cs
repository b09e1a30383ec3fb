/*
 * Takes the first network interface, in the order the system lists them, that is up and not
 * loopback. It returns that interface's MAC as uppercase hex without separators, such as
 * "00155D012A3B", or "" when there is none.
 */
using System.Linq;
using System.Net.NetworkInformation;

namespace ClientSupport
{
    public class HardwareOptions
    {
        // 第一块工作中的网卡的MAC地址
        public static string GetMacaddr()
        {
            NetworkInterface nic = NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault(n =>
                n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback);
            return nic == null ? "" : nic.GetPhysicalAddress().ToString();
        }
    }
}
