// Test peer playing a TSI unit on 127.0.0.1 for TsiCommunicationTests: the TSINet and TSCNet TCP
// listeners (ephemeral ports), the one-shot TCP 10010 VC listener and the UDP 10021-style
// discovery/command socket. Wire rules taken from the console's code: messages end with ETX 0x03,
// bytes 0x5C and >0x7F travel as "\hh" (both directions), fields end with NUL.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace TallyConsoleApplication.Tests
{
    public sealed class TsiTestPeer : IDisposable
    {
        public static readonly Encoding Latin1 = Encoding.GetEncoding(28591);

        public readonly Channel TsiNet = new Channel("TSINet");
        public readonly Channel TscNet = new Channel("TSCNet");

        public TsiTestPeer(bool listenTsiNet = true, bool listenTscNet = true)
        {
            if (listenTsiNet) TsiNet.Listen(0);
            if (listenTscNet) TscNet.Listen(0);
        }

        public void Dispose()
        {
            TsiNet.Dispose();
            TscNet.Dispose();
        }

        /// <summary>Free loopback TCP port (listener opened and closed again).</summary>
        public static int FreeTcpPort()
        {
            var l = new TcpListener(System.Net.IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        public static byte[] Escape(byte[] raw)
        {
            var o = new List<byte>();
            foreach (byte b in raw)
            {
                if (b == 0x5C || b > 0x7F) o.AddRange(Encoding.ASCII.GetBytes("\\" + b.ToString("x2")));
                else o.Add(b);
            }
            return o.ToArray();
        }

        public static byte[] Unescape(byte[] raw)
        {
            var o = new List<byte>();
            for (int i = 0; i < raw.Length; i++)
            {
                if (raw[i] == 0x5C && i + 2 < raw.Length)
                {
                    o.Add(Convert.ToByte(Encoding.ASCII.GetString(raw, i + 1, 2), 16));
                    i += 2;
                }
                else o.Add(raw[i]);
            }
            return o.ToArray();
        }

        /// <summary>One TCP channel of the unit: accepts the console, splits what it sends into
        /// ETX-terminated messages (text without the ETX, Latin-1) and can answer.</summary>
        public sealed class Channel : IDisposable
        {
            public readonly string Name;
            public int Port { get; private set; }
            /// <summary>Close every accepted connection at once (unit refusing the console).</summary>
            public bool CloseOnAccept;

            private TcpListener _listener;
            private TcpClient _client;
            private readonly List<string> _messages = new List<string>();
            private readonly List<byte> _raw = new List<byte>();
            private readonly object _lock = new object();
            private volatile bool _stop;
            public int Accepted;

            public Channel(string name) { Name = name; }

            public void Listen(int port)
            {
                _listener = new TcpListener(System.Net.IPAddress.Loopback, port);
                _listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                _listener.Start();
                Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
                new Thread(AcceptLoop) { IsBackground = true, Name = "peer " + Name }.Start();
            }

            private void AcceptLoop()
            {
                while (!_stop)
                {
                    TcpClient c;
                    try { c = _listener.AcceptTcpClient(); } catch { return; }
                    Interlocked.Increment(ref Accepted);
                    if (CloseOnAccept) { c.Close(); continue; }
                    lock (_lock) { _client = c; }
                    new Thread(() => ReadLoop(c)) { IsBackground = true }.Start();
                }
            }

            private void ReadLoop(TcpClient c)
            {
                var buf = new byte[4096];
                var pending = new List<byte>();
                try
                {
                    NetworkStream s = c.GetStream();
                    int n;
                    while ((n = s.Read(buf, 0, buf.Length)) > 0)
                    {
                        lock (_lock) { for (int i = 0; i < n; i++) _raw.Add(buf[i]); }
                        for (int i = 0; i < n; i++)
                        {
                            if (buf[i] != 0x03) { pending.Add(buf[i]); continue; }
                            string msg = Latin1.GetString(Unescape(pending.ToArray()));
                            pending.Clear();
                            lock (_lock) { _messages.Add(msg); }
                        }
                    }
                }
                catch { }
            }

            /// <summary>All messages received so far, in order.</summary>
            public List<string> Messages { get { lock (_lock) return new List<string>(_messages); } }

            /// <summary>Raw bytes as they came off the wire (escapes not undone).</summary>
            public byte[] Raw { get { lock (_lock) return _raw.ToArray(); } }

            public bool Connected { get { lock (_lock) return _client != null && _client.Connected; } }

            public bool WaitConnected(int timeoutMs = 5000)
            {
                DateTime end = DateTime.Now.AddMilliseconds(timeoutMs);
                while (!Connected && DateTime.Now < end) Thread.Sleep(10);
                return Connected;
            }

            /// <summary>True once the console has closed its end of the accepted connection.</summary>
            public bool ClosedByConsole
            {
                get
                {
                    TcpClient c;
                    lock (_lock) c = _client;
                    if (c == null) return false;
                    try { return c.Client.Poll(1000, SelectMode.SelectRead) && c.Client.Available == 0; }
                    catch { return true; }
                }
            }

            /// <summary>Sends text plus ETX, escaped the way the console expects.</summary>
            public void Send(string text)
            {
                SendRaw(Escape(Latin1.GetBytes(text + "\x03")));
            }

            public void SendRaw(byte[] bytes)
            {
                TcpClient c;
                lock (_lock) c = _client;
                c.GetStream().Write(bytes, 0, bytes.Length);
                c.GetStream().Flush();
            }

            /// <summary>The unit drops the connection.</summary>
            public void CloseClient()
            {
                lock (_lock) { if (_client != null) _client.Close(); }
            }

            public void Dispose()
            {
                _stop = true;
                try { _listener?.Stop(); } catch { }
                CloseClient();
            }
        }

        /// <summary>UDP side of the unit on 127.0.0.1: records each datagram with its sender and
        /// can answer it.</summary>
        public sealed class Udp : IDisposable
        {
            private readonly UdpClient _udp;
            private readonly List<KeyValuePair<IPEndPoint, byte[]>> _got = new List<KeyValuePair<IPEndPoint, byte[]>>();
            private readonly object _lock = new object();
            public Func<byte[], byte[]> Reply;
            public int Port { get; private set; }

            public Udp()
            {
                _udp = new UdpClient(new IPEndPoint(System.Net.IPAddress.Loopback, 0));
                Port = ((IPEndPoint)_udp.Client.LocalEndPoint).Port;
                new Thread(Loop) { IsBackground = true, Name = "peer UDP" }.Start();
            }

            private void Loop()
            {
                while (true)
                {
                    IPEndPoint from = new IPEndPoint(System.Net.IPAddress.Any, 0);
                    byte[] d;
                    try { d = _udp.Receive(ref from); } catch { return; }
                    lock (_lock) { _got.Add(new KeyValuePair<IPEndPoint, byte[]>(from, d)); Monitor.PulseAll(_lock); }
                    var r = Reply?.Invoke(d);
                    if (r != null) _udp.Send(r, r.Length, from);
                }
            }

            public byte[] WaitFor(Func<byte[], bool> match, int timeoutMs = 5000)
            {
                DateTime end = DateTime.Now.AddMilliseconds(timeoutMs);
                lock (_lock)
                {
                    while (true)
                    {
                        var m = _got.Select(g => g.Value).FirstOrDefault(match);
                        if (m != null) return m;
                        int left = (int)(end - DateTime.Now).TotalMilliseconds;
                        if (left <= 0) return null;
                        Monitor.Wait(_lock, Math.Min(left, 50));
                    }
                }
            }

            public void Dispose() { _udp.Close(); }

            /// <summary>24-byte "IVUDP001" header + payload (little-endian), as the console's
            /// UDPProtocol lays it out.</summary>
            public static byte[] Datagram(byte function, byte messageClass, byte[] payload)
            {
                var o = new List<byte>(Encoding.ASCII.GetBytes("IVUDP001"));
                o.Add(0x41);
                o.AddRange(new byte[8]);
                o.AddRange(BitConverter.GetBytes((ushort)(5 + payload.Length)));
                o.Add(function);
                o.Add(messageClass);
                o.Add(0x01);
                o.AddRange(BitConverter.GetBytes((ushort)payload.Length));
                o.AddRange(payload);
                return o.ToArray();
            }

            /// <summary>NUL-terminated "HH:value" items.</summary>
            public static byte[] Items(params string[] items)
            {
                return Encoding.ASCII.GetBytes(string.Concat(items.Select(i => i + "\0")));
            }

            /// <summary>Payload of a datagram (after the 24-byte header) as text.</summary>
            public static string PayloadText(byte[] d)
            {
                return d.Length <= 24 ? "" : Latin1.GetString(d, 24, d.Length - 24);
            }
        }
    }
}
