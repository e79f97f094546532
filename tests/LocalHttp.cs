/*
 * Test helper: an HTTP listener on a free loopback port.
 */
using System.Net;
using System.Net.Sockets;

namespace DrateRia.Tests
{
    internal static class LocalHttp
    {
        public static HttpListener Start(out string address)
        {
            // Port 0 lets the system choose a free port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            address = "http://localhost:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            // The probe is stopped so that HttpListener can bind the port it found.
            probe.Stop();
            var listener = new HttpListener();
            listener.Prefixes.Add(address);
            listener.Start();
            return listener;
        }
    }
}
