using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using NetIPAddress = System.Net.IPAddress;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace TallyConsoleApplication.Tests
{
    /// <summary>
    /// Plays the FTP server of a TSI on 127.0.0.1 (ephemeral port, passive mode, anonymous login).
    /// Files live in memory, keyed by their path without a leading slash ("TSIBCKUP/x.txt").
    /// </summary>
    sealed class BackupRemoteFtpServer : IDisposable
    {
        readonly TcpListener _listener = new TcpListener(NetIPAddress.Loopback, 0);
        public readonly ConcurrentDictionary<string, byte[]> Files = new ConcurrentDictionary<string, byte[]>();
        public readonly ConcurrentDictionary<string, bool> Dirs = new ConcurrentDictionary<string, bool>();

        public BackupRemoteFtpServer()
        {
            _listener.Start();
            // Threads of its own: in a full run the thread pool may be busy long enough for the
            // console's 10 s FTP timeout to pass before an accept's continuation runs.
            new Thread(AcceptLoop) { IsBackground = true }.Start();
        }

        /// <summary>The address the console is given for the TSI ("127.0.0.1:port").</summary>
        public string Address { get { return "127.0.0.1:" + ((IPEndPoint)_listener.LocalEndpoint).Port; } }

        public void Put(string path, byte[] data)
        {
            Files[path] = data;
            string dir = path.Contains("/") ? path.Substring(0, path.LastIndexOf('/')) : "";
            if (dir.Length > 0) Dirs[dir] = true;
        }

        void AcceptLoop()
        {
            while (true)
            {
                TcpClient c;
                try { c = _listener.AcceptTcpClient(); }
                catch { return; }
                var t = new Thread(() => Session(c)) { IsBackground = true };
                t.Start();
            }
        }

        void Session(TcpClient client)
        {
            string cwd = "";
            TcpListener pasv = null;
            using (client)
            using (var stream = client.GetStream())
            {
                var reader = new StreamReader(stream, Encoding.ASCII);
                var writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
                writer.WriteLine("220 TSI FTP");
                string line;
                try
                {
                    while ((line = reader.ReadLine()) != null)
                    {
                        int sp = line.IndexOf(' ');
                        string cmd = (sp < 0 ? line : line.Substring(0, sp)).ToUpperInvariant();
                        string arg = sp < 0 ? "" : line.Substring(sp + 1);
                        string path = Resolve(cwd, arg);
                        switch (cmd)
                        {
                            case "USER": writer.WriteLine("331 Password required"); break;
                            case "PASS": writer.WriteLine("230 Logged in"); break;
                            case "SYST": writer.WriteLine("215 UNIX Type: L8"); break;
                            case "PWD": writer.WriteLine("257 \"/" + cwd + "\""); break;
                            case "TYPE": case "OPTS": case "NOOP": case "MODE": case "STRU": writer.WriteLine("200 OK"); break;
                            case "FEAT": writer.WriteLine("211 End"); break;
                            case "CWD":
                                if (path == "" || Dirs.ContainsKey(path)) { cwd = path; writer.WriteLine("250 OK"); }
                                else writer.WriteLine("550 No such directory");
                                break;
                            case "CDUP": cwd = cwd.Contains("/") ? cwd.Substring(0, cwd.LastIndexOf('/')) : ""; writer.WriteLine("250 OK"); break;
                            case "PASV":
                                pasv = new TcpListener(NetIPAddress.Loopback, 0);
                                pasv.Start();
                                int port = ((IPEndPoint)pasv.LocalEndpoint).Port;
                                writer.WriteLine("227 Entering Passive Mode (127,0,0,1," + (port >> 8) + "," + (port & 255) + ")");
                                break;
                            case "EPSV":
                                pasv = new TcpListener(NetIPAddress.Loopback, 0);
                                pasv.Start();
                                writer.WriteLine("229 Entering Extended Passive Mode (|||" + ((IPEndPoint)pasv.LocalEndpoint).Port + "|)");
                                break;
                            case "LIST": case "NLST":
                                {
                                    string dir = arg.StartsWith("-") || arg == "" ? cwd : path;
                                    if (dir != "" && !Dirs.ContainsKey(dir)) { writer.WriteLine("550 No such directory"); break; }
                                    var sb = new StringBuilder();
                                    foreach (var f in Files.Where(f => Parent(f.Key) == dir).OrderBy(f => f.Key))
                                    {
                                        string name = f.Key.Substring(f.Key.LastIndexOf('/') + 1);
                                        sb.Append(cmd == "NLST" ? name : "-rw-r--r-- 1 ftp ftp " + f.Value.Length + " Jan 01 00:00 " + name).Append("\r\n");
                                    }
                                    SendData(writer, pasv, Encoding.ASCII.GetBytes(sb.ToString()));
                                    break;
                                }
                            case "RETR":
                                {
                                    byte[] data;
                                    if (!Files.TryGetValue(path, out data)) { writer.WriteLine("550 File unavailable"); break; }
                                    SendData(writer, pasv, data);
                                    break;
                                }
                            case "STOR":
                                {
                                    if (!Dirs.ContainsKey(Parent(path)) && Parent(path) != "") { writer.WriteLine("550 No such directory"); break; }
                                    writer.WriteLine("150 Ready");
                                    using (var data = AcceptData(pasv))
                                    using (var ms = new MemoryStream())
                                    {
                                        data.GetStream().CopyTo(ms);
                                        Files[path] = ms.ToArray();
                                    }
                                    writer.WriteLine("226 Transfer complete");
                                    break;
                                }
                            case "DELE":
                                {
                                    byte[] old;
                                    writer.WriteLine(Files.TryRemove(path, out old) ? "250 Deleted" : "550 File unavailable");
                                    break;
                                }
                            case "MKD":
                                if (Dirs.ContainsKey(path)) writer.WriteLine("550 Exists");
                                else { Dirs[path] = true; writer.WriteLine("257 \"/" + path + "\" created"); }
                                break;
                            case "SIZE":
                                {
                                    byte[] data;
                                    writer.WriteLine(Files.TryGetValue(path, out data) ? "213 " + data.Length : "550 File unavailable");
                                    break;
                                }
                            case "QUIT": writer.WriteLine("221 Bye"); return;
                            default: writer.WriteLine("502 Not implemented"); break;
                        }
                    }
                }
                catch (IOException) { }
                catch (ObjectDisposedException) { }
            }
        }

        static string Parent(string path) { return path.Contains("/") ? path.Substring(0, path.LastIndexOf('/')) : ""; }

        static string Resolve(string cwd, string arg)
        {
            string p = arg.StartsWith("/") ? arg : (cwd == "" ? arg : cwd + "/" + arg);
            return string.Join("/", p.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries));
        }

        static TcpClient AcceptData(TcpListener pasv)
        {
            if (!pasv.Server.Poll(5000000, SelectMode.SelectRead)) throw new IOException("no data connection");
            TcpClient c = pasv.AcceptTcpClient();
            pasv.Stop();
            return c;
        }

        static void SendData(StreamWriter writer, TcpListener pasv, byte[] data)
        {
            writer.WriteLine("150 Opening data connection");
            using (var c = AcceptData(pasv))
            {
                c.GetStream().Write(data, 0, data.Length);
            }
            writer.WriteLine("226 Transfer complete");
        }

        public void Dispose() { _listener.Stop(); }
    }

    /// <summary>
    /// A real redis-server (Debian package) on port 6379, the port the console always uses, bound
    /// to a free loopback address 127.0.0.x so it does not clash with other local servers.
    /// </summary>
    sealed class BackupRemoteRedisServer : IDisposable
    {
        readonly Process _process;
        public readonly string Address;
        public readonly string Password;

        public static bool Installed { get { return File.Exists("/usr/bin/redis-server"); } }

        public BackupRemoteRedisServer(string password)
        {
            Password = password;
            var rnd = new Random();
            for (int i = 0; i < 50 && Address == null; i++)
            {
                string candidate = "127.0.0." + rnd.Next(2, 250);
                try
                {
                    var probe = new TcpListener(NetIPAddress.Parse(candidate), 6379);
                    probe.Start();
                    probe.Stop();
                    Address = candidate;
                }
                catch (SocketException) { }
            }
            _process = Process.Start(new ProcessStartInfo("/usr/bin/redis-server",
                "--port 6379 --bind " + Address + " --save '' --appendonly no --requirepass " + password)
            { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
            _process.OutputDataReceived += (s, e) => { };
            _process.BeginOutputReadLine();
            var until = DateTime.UtcNow.AddSeconds(5);
            while (DateTime.UtcNow < until)
            {
                try { Command("PING"); return; }
                catch (Exception) { Thread.Sleep(50); }
            }
            throw new Exception("redis-server did not start on " + Address);
        }

        /// <summary>Sends one command (after AUTH) and returns the raw first reply line.</summary>
        public string Command(params string[] args)
        {
            using (var c = new TcpClient(Address, 6379))
            {
                var s = c.GetStream();
                Write(s, "AUTH", Password);
                ReadLine(s);
                Write(s, args);
                string reply = ReadLine(s);
                if (!reply.StartsWith("$") || reply == "$-1") return reply;
                var data = new byte[int.Parse(reply.Substring(1)) + 2];
                for (int read = 0; read < data.Length; )
                    read += s.Read(data, read, data.Length - read);
                return Encoding.UTF8.GetString(data, 0, data.Length - 2);
            }
        }

        /// <summary>
        /// Subscribes to the channels and collects "channel=message" entries until disposed.
        /// Returns once the server has confirmed every subscription.
        /// </summary>
        public IDisposable Subscribe(BlockingCollection<string> received, params string[] channels)
        {
            var c = new TcpClient(Address, 6379);
            var s = c.GetStream();
            Write(s, "AUTH", Password);
            ReadLine(s);
            Write(s, new[] { "SUBSCRIBE" }.Concat(channels).ToArray());
            for (int i = 0; i < channels.Length; i++) ReadArray(s);
            var t = new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        var msg = ReadArray(s);
                        if (msg[0] == "message") received.Add(msg[1] + "=" + msg[2]);
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true };
            t.Start();
            return c;
        }

        static void Write(Stream s, params string[] args)
        {
            var sb = new StringBuilder("*" + args.Length + "\r\n");
            foreach (var a in args) sb.Append("$" + Encoding.UTF8.GetByteCount(a) + "\r\n" + a + "\r\n");
            var b = Encoding.UTF8.GetBytes(sb.ToString());
            s.Write(b, 0, b.Length);
        }

        static string ReadLine(Stream s)
        {
            var sb = new StringBuilder();
            int b;
            while ((b = s.ReadByte()) != -1 && b != '\n') if (b != '\r') sb.Append((char)b);
            if (b == -1) throw new IOException("redis connection closed");
            return sb.ToString();
        }

        static string[] ReadArray(Stream s)
        {
            int n = int.Parse(ReadLine(s).Substring(1));
            var items = new string[n];
            for (int i = 0; i < n; i++)
            {
                string head = ReadLine(s);
                items[i] = head.StartsWith("$") ? ReadLine(s) : head.Substring(1);
            }
            return items;
        }

        public void Dispose()
        {
            try { _process.Kill(); _process.WaitForExit(2000); } catch (Exception) { }
        }
    }

    /// <summary>
    /// Answers the modal windows the code under test opens on any thread, as a user would:
    /// message boxes are acknowledged and their text is recorded; other forms go to the handler,
    /// which returns true once it has dealt with the form. One watcher thread serves all tests;
    /// an instance sees what was shown while it was alive.
    /// </summary>
    sealed class BackupRemoteDialogs : IDisposable
    {
        static readonly List<string> AllSeen = new List<string>();
        static readonly HashSet<Form> Handled = new HashSet<Form>();
        static Func<Form, bool> _handler;
        static Thread _thread;
        // The thread closes message boxes only while a watcher is open: after these tests it
        // closed other tests' boxes before their own answerers saw them.
        static int _open;
        readonly int _first;
        int _last = -1;

        public BackupRemoteDialogs(Func<Form, bool> handler = null)
        {
            lock (AllSeen)
            {
                _first = AllSeen.Count;
                _handler = handler;
                _open++;
                if (_thread == null)
                {
                    _thread = new Thread(Loop) { IsBackground = true };
                    _thread.Start();
                }
            }
        }

        public List<string> Seen
        {
            get { lock (AllSeen) return AllSeen.Skip(_first).Take((_last < 0 ? AllSeen.Count : _last) - _first).ToList(); }
        }

        static void Loop()
        {
            while (true)
            {
                Form[] forms;
                if (_open == 0) { Thread.Sleep(50); continue; }
                try { forms = Application.OpenForms.Cast<Form>().ToArray(); }
                catch (Exception) { forms = new Form[0]; }
                foreach (Form f in forms)
                {
                    if (Handled.Contains(f) || !f.Visible) continue;
                    if (f.GetType().Name == "MessageBoxForm")
                    {
                        var field = f.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                        lock (AllSeen) AllSeen.Add(f.Text + ": " + (field == null ? "" : field.GetValue(f)));
                        Handled.Add(f);
                        try { f.BeginInvoke(new Action(f.Close)); } catch (Exception) { }
                    }
                    else
                    {
                        var handler = _handler;
                        if (handler != null && handler(f)) Handled.Add(f);
                    }
                }
                Thread.Sleep(50);
            }
        }

        public void Dispose()
        {
            lock (AllSeen)
            {
                _last = AllSeen.Count;
                _handler = null;
                _open--;
            }
        }
    }

    /// <summary>
    /// Sets fields of the internal Config class, as the configuration dialog does, and puts the
    /// old values back when disposed.
    /// </summary>
    sealed class BackupRemoteConfig : IDisposable
    {
        static readonly Type ConfigType = typeof(frmTallySystem).Assembly.GetType("TallyConsoleApplication.Config");
        readonly List<KeyValuePair<string, object>> _old = new List<KeyValuePair<string, object>>();

        public static object Get(string name)
        {
            var f = ConfigType.GetField(name, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
            return f.GetValue(null);
        }

        public BackupRemoteConfig Set(string name, object value)
        {
            var f = ConfigType.GetField(name, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
            _old.Add(new KeyValuePair<string, object>(name, f.GetValue(null)));
            f.SetValue(null, value);
            return this;
        }

        public void Dispose()
        {
            for (int i = _old.Count - 1; i >= 0; i--)
                ConfigType.GetField(_old[i].Key, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, _old[i].Value);
        }
    }

    static class BackupRemoteData
    {
        public static byte[] Gzip(byte[] content)
        {
            using (var ms = new MemoryStream())
            {
                using (var gz = new GZipStream(ms, CompressionMode.Compress, true)) gz.Write(content, 0, content.Length);
                return ms.ToArray();
            }
        }

        public static byte[] Gunzip(byte[] data)
        {
            using (var gz = new GZipStream(new MemoryStream(data), CompressionMode.Decompress))
            using (var ms = new MemoryStream())
            {
                gz.CopyTo(ms);
                return ms.ToArray();
            }
        }

        /// <summary>
        /// A TSI backup set as TSIRestore reads it: the gzip of the session split into two parts and
        /// a metadata file naming them. Returns file name → content.
        /// </summary>
        public static Dictionary<string, byte[]> BackupSet(string sessionName, byte[] session, DateTime modifiedUtc)
        {
            byte[] gz = Gzip(session);
            int half = gz.Length / 2;
            var files = new Dictionary<string, byte[]>
            {
                { sessionName + ".001.bkp", gz.Take(half).ToArray() },
                { sessionName + ".002.bkp", gz.Skip(half).ToArray() },
            };
            string meta =
                "; backup of " + sessionName + "\r\n" +
                "session_filename=" + sessionName + "\r\n" +
                "create_timestamp=" + modifiedUtc.AddDays(-1).ToFileTimeUtc() + "\r\n" +
                "modified_timestamp=" + modifiedUtc.ToFileTimeUtc() + "\r\n" +
                "compressed_filesize=" + gz.Length + "\r\n" +
                "bkpfile1=" + sessionName + ".001.bkp," + half + "\r\n" +
                "bkpfile2=" + sessionName + ".002.bkp," + (gz.Length - half) + "\r\n";
            files.Add(sessionName + ".txt", Encoding.ASCII.GetBytes(meta));
            return files;
        }

        public static byte[] SessionXml(string marker)
        {
            var sb = new StringBuilder("<?xml version=\"1.0\"?>\r\n<TallyConsoleApplication>\r\n  <version>3.8</version>\r\n  <session>\r\n");
            for (int i = 0; i < 400; i++) sb.Append("    <source><name>" + marker + "-" + i + "</name></source>\r\n");
            sb.Append("  </session>\r\n</TallyConsoleApplication>\r\n");
            return Encoding.UTF8.GetBytes(sb.ToString());
        }

        public static string NewFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "t3-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }
    }
}
