/*
 * Stand-in for ZeroconfService, which NuGet does not serve. NetService publishes a service and
 * NetServiceBrowser finds it, with tab-separated text datagrams sent to a multicast group on the
 * loopback interface only, so a service published by one process is found by a browser in another
 * on the same machine. A browser sends a query for its type; a published service announces itself
 * once and then answers every query for its type.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace ZeroconfService
{
    public class NetService : IDisposable
    {
        private readonly string _type;
        private readonly string _name;
        private readonly int _port;
        private byte[] _txtRecord = new byte[0];
        private LoopbackGroup _group;

        /// <summary>
        /// A null or empty name stands for this machine's name.
        /// </summary>
        public NetService(string domain, string type, string name, int port)
        {
            _type = type;
            _name = string.IsNullOrEmpty(name) ? Environment.MachineName : name;
            _port = port;
        }

        /// <summary>
        /// Callbacks always arrive on the thread that receives the datagrams.
        /// </summary>
        public bool AllowMultithreadedCallbacks { get; set; }

        public void setTXTRecordData(byte[] data)
        {
            _txtRecord = data;
        }

        /// <summary>
        /// TXT wire format: each entry as one length byte followed by key=value in UTF-8, a byte[]
        /// value as it is. An entry longer than 255 bytes throws OverflowException.
        /// </summary>
        public static byte[] DataFromTXTRecordDictionary(IDictionary dict)
        {
            var data = new MemoryStream();
            foreach (DictionaryEntry entry in dict)
            {
                var key = Encoding.UTF8.GetBytes(entry.Key + "=");
                var value = entry.Value as byte[] ?? Encoding.UTF8.GetBytes(Convert.ToString(entry.Value));
                data.WriteByte(checked((byte)(key.Length + value.Length)));
                data.Write(key, 0, key.Length);
                data.Write(value, 0, value.Length);
            }
            return data.ToArray();
        }

        public void Publish()
        {
            _group = new LoopbackGroup();
            _group.Listen(fields =>
            {
                if (fields.Length == 2 && fields[0] == "Q" && fields[1] == _type)
                    Announce();
            });
            Announce();
        }

        private void Announce()
        {
            _group.Send("A", _type, _name, _port.ToString(), Convert.ToBase64String(_txtRecord));
        }

        public void Stop()
        {
            if (_group != null)
                _group.Close();
        }

        public void Dispose()
        {
            Stop();
        }
    }

    public class NetServiceBrowser
    {
        public delegate void ServiceFound(NetServiceBrowser browser, NetService service, bool moreComing);

        public event ServiceFound DidFindService;
        private LoopbackGroup _group;

        /// <summary>
        /// Callbacks always arrive on the thread that receives the datagrams.
        /// </summary>
        public bool AllowMultithreadedCallbacks { get; set; }

        /// <summary>
        /// Reports every answer for the type, from services published before or after the search.
        /// </summary>
        public void SearchForService(string type, string domain)
        {
            _group = new LoopbackGroup();
            _group.Listen(fields =>
            {
                var found = DidFindService;
                if (fields.Length != 5 || fields[0] != "A" || fields[1] != type || found == null)
                    return;
                var service = new NetService(domain, type, fields[2], int.Parse(fields[3]));
                service.setTXTRecordData(Convert.FromBase64String(fields[4]));
                found(this, service, false);
            });
            _group.Send("Q", type);
        }

        public void Stop()
        {
            if (_group != null)
                _group.Close();
        }
    }

    /// <summary>
    /// One member of the multicast group on the loopback interface.
    /// </summary>
    internal sealed class LoopbackGroup
    {
        private static readonly IPAddress Group = IPAddress.Parse("239.255.53.53");
        private const int Port = 5354;
        private readonly UdpClient _client = new UdpClient();

        public LoopbackGroup()
        {
            _client.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            _client.Client.Bind(new IPEndPoint(IPAddress.Any, Port));
            _client.JoinMulticastGroup(Group, IPAddress.Loopback);
            _client.Client.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastInterface, IPAddress.Loopback.GetAddressBytes());
        }

        /// <summary>
        /// Receives on a background thread until Close. Called once the owner holds the group, so
        /// a datagram that comes at once can already be answered through it.
        /// </summary>
        public void Listen(Action<string[]> received)
        {
            new Thread(() => Receive(received)) {IsBackground = true}.Start();
        }

        public void Send(params string[] fields)
        {
            var data = Encoding.UTF8.GetBytes(string.Join("\t", fields));
            _client.Send(data, data.Length, new IPEndPoint(Group, Port));
        }

        private void Receive(Action<string[]> received)
        {
            var from = new IPEndPoint(IPAddress.Any, 0);
            try
            {
                while (true)
                    received(Encoding.UTF8.GetString(_client.Receive(ref from)).Split('\t'));
            }
            catch (SocketException)
            {
                // Close ends the wait for the next datagram.
            }
            catch (ObjectDisposedException)
            {
            }
        }

        public void Close()
        {
            _client.Close();
        }
    }
}
