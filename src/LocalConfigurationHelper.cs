/*
 * Lists this machine's IPv4 addresses and their adapter names as a query-string fragment for the
 * connection-help URL.
 */
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace DrateRia
{
    public static class LocalConfigurationHelper
    {
        public static string LocalIPsAndNetworks
        {
            get
            {
                // Result shape: two adapters A and B give ?interfaces=A,B&ips= followed by their
                // addresses in the same order. An adapter with two addresses appears twice, so
                // positions stay aligned.
                string interfaces = "?interfaces=";
                string ips = "&ips=";
                try
                {
                    NetworkInterface[] adapters = NetworkInterface.GetAllNetworkInterfaces();

                    foreach (NetworkInterface adapter in adapters)
                    {
                        try
                        {
                            // Only IPv4 unicast addresses are kept, and the loopback address is
                            // left out.
                            foreach (UnicastIPAddressInformation ip in adapter.GetIPProperties().UnicastAddresses.Where(address => address.Address.AddressFamily == AddressFamily.InterNetwork).Where(address => address.Address.ToString() != "127.0.0.1"))
                            {
                                LogHelper.LogMessage("Adding interface: "+adapter.Name+" address: "+ip.Address);
                                // A comma goes before every entry except the first, which is
                                // detected by the list still ending in =.
                                if (!interfaces.EndsWith("=")) interfaces += ",";
                                interfaces += adapter.Name;
                                if (!ips.EndsWith("=")) ips += ",";
                                ips += ip.Address;
                            }
                            
                            
                        }
                        catch {}//don't mean to catch problem interfaces, just keep calm, carry on - hence the empty catch
                    }
                }
                catch { } //fail silently if there's a problem getting the interfaces

                // If listing the adapters fails, the bare fragment ?interfaces=&ips= is returned.
                LogHelper.LogMessage("Connection help string: "+interfaces+ips);
                return interfaces + ips;
            }
        }
    }
}
