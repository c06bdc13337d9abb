using System;
using System.Net;
using System.Net.Sockets;
using System.Management;

namespace adjson
{
	public class UserPcInfo
	{
		public static string getHostname(){
			return Environment.MachineName;
		}

		/// <summary>
		/// Returns the first IPv4 entry in resolver order, or an empty string when the host
		/// resolves to no IPv4 address.
		/// </summary>
		public static string getIpaddress(){
			string ipaddress = "";
			foreach (IPAddress ip in Dns.GetHostEntry(Dns.GetHostName()).AddressList){
				if (ip.AddressFamily == AddressFamily.InterNetwork){
					ipaddress = ip.ToString();
					break;
				}
			}
			return ipaddress;
		}

		public static string getWorkgroup(){
			// WMI object path keyed by the local machine name; the property read binds it to that
			// one computer. A machine joined to a domain has no workgroup (null), which gives "".
			ManagementObject mbs = new ManagementObject(string.Format("Win32_ComputerSystem.Name='{0}'", Environment.MachineName));
			return Convert.ToString(mbs["Workgroup"]);
		}

		public static string getMemsize(){
			ManagementObject mbs = new ManagementObject(string.Format("Win32_ComputerSystem.Name='{0}'", Environment.MachineName));
			// Value is total physical memory in bytes, returned as text.
			return mbs["TotalPhysicalMemory"].ToString();
		}

		public static string getOsVersion(){
			return Environment.OSVersion.ToString();
		}

		public static string getServicePack(){
			return Environment.OSVersion.ServicePack;
		}

		public static string getBiosInfo(){
			ManagementObject mbs = new ManagementObject(string.Format("Win32_ComputerSystem.Name='{0}'", Environment.MachineName));
			string bios = "";
			return bios;
		}
	}
}
