/*
 * Provides two static network helpers that share no state and can be called in any order. One
 * pings a host and reduces the reply to a yes/no answer. The other walks every interface the
 * system reports and builds a multi-line text report of its identity, status and IP/DNS
 * capabilities.
 */
using System;

using System.Windows.Forms;
using System.Net.NetworkInformation;
namespace POP3.conneX.Snapin
 {
    class NetworkUtility
     {
         #region Pinging availability
         /// <summary>
         /// Returns true only when the reply status is Success, so a timeout or an unreachable host
         /// gives false. A PingException, for example from an unresolvable name, is swallowed and
         /// also gives false, but other exception types still reach the caller.
         /// </summary>
         public static bool PingHost(string nameOrAddress)
         {
             bool pingable = false;
             Ping pinger = new Ping();

             try
             {
                 PingReply reply = pinger.Send(nameOrAddress);
                 pingable = reply.Status == IPStatus.Success;
             }
             catch (PingException)
             {
                 // Discard PingExceptions and return false;
             }
             finally
             {
                 // Runs in finally, so the Ping object is released whether Send returned or threw.
                 pinger.Dispose();
             }

             return pingable;
         }
         #endregion

         #region Network Interface Info
         /// <summary>
         /// Builds one string that starts with the interface count, followed by one block per
         /// interface. Each block opens with a 50-dash rule and puts each field on its own CRLF
         /// line. Boolean capabilities print as YES or NO through spt, which is reset to NO before
         /// each test.
         /// </summary>
         public static string NetworkInterfaceInfo()
         {
             String output = ("No Network card installed on this machine...");
             NetworkInterface[] nics = NetworkInterface.GetAllNetworkInterfaces();
             if (nics.Length < 1 || nics == null)
             {
                 return (output);
             }

             output = "Total Network card installed on this machine is: " + nics.Length.ToString();

             foreach (NetworkInterface adapter in nics)
             {
                 string spt = "NO";

                 output += "\r\n" + new string('-', 50);
                 output += "\r\nNIC ID: " + adapter.Id;
                 output += "\r\nName: " + adapter.Name;
                 output += "\r\nDescription: " + adapter.Description;
                 output += "\r\nPhysical Address: " + adapter.GetPhysicalAddress().ToString();
                 output += "\r\nInterface Type: " + adapter.NetworkInterfaceType;
                 output += "\r\nOperational Status: " + adapter.OperationalStatus;
                 if (adapter.SupportsMulticast)
                 {
                     spt = "YES";
                 }
                 output += "\r\nSupports Multicast: " + spt;

                 spt = "NO";
                 if (adapter.Supports(NetworkInterfaceComponent.IPv4))
                 {
                     spt = "YES";
                 }
                 output += "\r\nIPv4: " + spt;

                 spt = "NO";
                 if (adapter.Supports(NetworkInterfaceComponent.IPv6))
                 {
                     spt = "YES";
                 }
                 output += "\r\nIPv6: " + spt;

                 spt = "NO";
                 IPInterfaceProperties adapterProperties = adapter.GetIPProperties();
                 if (adapterProperties.IsDnsEnabled)
                 {
                     spt = "YES";
                 }
                 output += "\r\nDNS Enabled: " + spt;

                 // spt is reset before the suffix line, so the dynamic-DNS flag below starts from
                 // NO.
                 spt = "NO";
                 output += "\r\nDNS Suffix: " + adapterProperties.DnsSuffix;

                 if (adapterProperties.IsDynamicDnsEnabled)
                 {
                     spt = "YES";
                 }
                 // This label has no space after its colon, so the output reads for example
                 // "Dynamically enabled DNS:YES".
                 output += "\r\nDynamically enabled DNS:" + spt;

             }

             return output;
         }
         #endregion
     }
}
