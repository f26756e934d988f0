// Plain stand-in for a TSI unit (a test peer for the console on one machine), not the device.
// Wire format taken only from the console's own code. TCP on 127.0.0.1: TSINet 10014 (10024 with
// --tc3), TSCNet 10015, the one-shot VC port 10010; UDP 10021 (discovery and network commands).
// Logs every message (\hh escapes undone, fields split on NUL); answers ZPING, QY/QT, ZRCFG; pushes
// --push messages after the first ZCONSOL1 and each stdin line on TSCNet ('|' stands for NUL).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

static class Program
{
    static readonly Encoding L1 = Encoding.GetEncoding(28591);
    static readonly object Lock = new object();
    static readonly List<string> Push = new List<string>();
    static readonly List<Socket> Tsc = new List<Socket>();
    static readonly Dictionary<string, Dictionary<string, string>> Inputs = new Dictionary<string, Dictionary<string, string>>();
    static readonly SortedDictionary<string, string> NetInfo = new SortedDictionary<string, string>();
    static StreamWriter logFile;
    static string name = "TSI-STANDIN", ip = "127.0.0.1", mask = "255.0.0.0", gateway = "0.0.0.0", mac = "02.00.00.00.00.01", selected;
    static int id = 1, dateMode, timeMode, fps = 25;
    static List<string> dirs = new List<string> { "TC2" };
    static TimeSpan offset;

    static int Main(string[] args)
    {
        bool tc3 = false;
        for (int i = 0; i < args.Length; i++)
        {
            string v = i + 1 < args.Length ? args[i + 1] : "";
            switch (args[i])
            {
                case "--tc3": tc3 = true; continue;
                case "--log": logFile = new StreamWriter(v, true) { AutoFlush = true }; break;
                case "--push": Push.Add(v); break;
                case "--name": name = v; break;
                case "--id": id = int.Parse(v); break;
                case "--ip": ip = v; break;
                case "--mask": mask = v; break;
                case "--gateway": gateway = v; break;
                case "--mac": mac = v; break;
                case "--dirs": dirs = v.Split(',').ToList(); break;
                default:
                    Console.Error.WriteLine("TsiStandIn [--tc3] [--log FILE] [--push 'SR01123451|CAM 1|ON|']... [--name TSI-..] [--id N] [--ip A] [--mask M] [--gateway G] [--mac M] [--dirs D1,D2]");
                    return 2;
            }
            i++;
        }
        selected = dirs[0];
        Listen(tc3 ? 10024 : 10014, "TSINET");
        Listen(10015, "TSCNET");
        Listen(10010, "VC");
        var udp = new UdpClient { EnableBroadcast = true };
        udp.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
        udp.Client.Bind(new IPEndPoint(IPAddress.Any, 10021));
        Log($"listening UDP 0.0.0.0:10021 as {name} id {id} ip {ip}");
        new Thread(() => Udp(udp)) { IsBackground = true }.Start();
        string line;
        while ((line = Console.ReadLine()) != null)
            lock (Lock)
            {
                if (Tsc.Count == 0) Log("no TSCNet connection to push to");
                foreach (Socket s in Tsc.ToList()) Send(s, "TSCNET 10015 " + s.RemoteEndPoint, line.Replace('|', '\0'));
            }
        Thread.Sleep(Timeout.Infinite);
        return 0;
    }

    static void Log(string text)
    {
        lock (Lock)
        {
            string l = DateTime.Now.ToString("HH:mm:ss.fff ") + text;
            Console.WriteLine(l);
            logFile?.WriteLine(l);
        }
    }

    static string Show(string m)
    {
        var f = m.Split('\0').ToList();
        if (f.Count > 1 && f[f.Count - 1] == "") f.RemoveAt(f.Count - 1);
        return string.Join(" | ", f.Select(x => string.Concat(x.Select(c => c >= 32 && c < 127 || c > 159 ? c.ToString() : $"\\x{(int)c:x2}"))));
    }

    static void Listen(int port, string role)
    {
        var l = new TcpListener(IPAddress.Loopback, port);
        l.Start();
        Log($"listening {role} tcp 127.0.0.1:{port}");
        new Thread(() => { while (true) { Socket s = l.AcceptSocket(); new Thread(() => Serve(s, role, port)) { IsBackground = true }.Start(); } }) { IsBackground = true }.Start();
    }

    static void Serve(Socket s, string role, int port)
    {
        string who = $"{role} {port} {s.RemoteEndPoint}";
        Log(who + " connected");
        var buf = new byte[65536];
        var raw = new List<byte>();
        try
        {
            for (int n; (n = s.Receive(buf)) > 0;)
                for (int i = 0; i < n; i++)
                {
                    if (buf[i] != 3) { raw.Add(buf[i]); continue; }
                    var b = new List<byte>();
                    for (int j = 0; j < raw.Count; j++)
                        if (raw[j] == 0x5C && j + 2 < raw.Count) { b.Add(Convert.ToByte(L1.GetString(raw.ToArray(), j + 1, 2), 16)); j += 2; }
                        else b.Add(raw[j]);
                    raw.Clear();
                    string m = L1.GetString(b.ToArray());
                    Log(who + " <- " + Show(m));
                    On(s, who, role, m);
                }
        }
        catch (Exception e) when (e is SocketException || e is FormatException) { Log(who + " " + e.Message); }
        Log(who + " closed by peer");
        lock (Lock) Tsc.Remove(s);
        s.Close();
    }

    static void Send(Socket s, string who, string text)
    {
        Log(who + " -> " + Show(text));
        var o = new List<byte>();
        foreach (byte c in L1.GetBytes(text))
            if (c == 0x5C || c > 0x7F) o.AddRange(Encoding.ASCII.GetBytes("\\" + c.ToString("x2"))); else o.Add(c);
        o.Add(3);
        try { lock (s) s.Send(o.ToArray()); } catch (SocketException e) { Log(who + " send failed: " + e.Message); }
    }

    static void On(Socket s, string who, string role, string m)
    {
        string[] f = m.Split('\0');
        DateTime now = DateTime.Now + offset;
        if (m.StartsWith("ZPING")) Send(s, who, "ZPING");
        else if (m == "QY") Send(s, who, $"YR{dateMode & 15:X}{now:yyyyMMdd}{(int)now.DayOfWeek + 1}");
        else if (m == "QT") Send(s, who, $"TR{timeMode & 15:X}1{now:HHmmss}{Math.Min(fps - 1, now.Millisecond * fps / 1000):d2}{fps - 1:d2}");
        else if (m.StartsWith("YS") && m.Length >= 11)
        {   // mode hex + yyyyMMdd + weekday, or 9 blanks
            string d = m.Substring(m.Length - 9);
            dateMode = Convert.ToInt32(m.Substring(2, m.Length - 11).PadLeft(1, '0'), 16);
            if (d.Trim() != "") offset += DateTime.ParseExact(d.Substring(0, 8), "yyyyMMdd", null) - now.Date;
        }
        else if (m.StartsWith("TS") && m.Length >= 12)
        {   // mode hex + hhmmssff (or blanks) + fps-1
            string t = m.Substring(m.Length - 10, 8);
            timeMode = Convert.ToInt32(m.Substring(2, m.Length - 12).PadLeft(1, '0'), 16);
            fps = int.Parse(m.Substring(m.Length - 2)) + 1;
            if (t.Trim() != "")
                offset += now.Date.Add(new TimeSpan(0, int.Parse(t.Substring(0, 2)), int.Parse(t.Substring(2, 2)), int.Parse(t.Substring(4, 2)), int.Parse(t.Substring(6, 2)) * 1000 / fps)) - now;
        }
        else if (m.StartsWith("SN") && f.Length > 4 && f[2].Length >= 4 && f[4].Length >= 4)
        {   // device, name[level], prio+styles+short, long, "0000"+alias: kept for the ZRCFG reply
            string n = f[1], lvl = "";
            int k = n.IndexOf('[');
            if (k > 0 && n.EndsWith("]")) { lvl = n.Substring(k + 1, n.Length - k - 2); n = n.Substring(0, k); }
            lock (Lock)
            {
                if (!Inputs.ContainsKey(f[0].Substring(2))) Inputs[f[0].Substring(2)] = new Dictionary<string, string>();
                Inputs[f[0].Substring(2)][f[1]] = $"{{\"id_name\":{J(n)},\"level_name\":{J(lvl)},\"short_name\":{J(f[2].Substring(4))},\"long_name\":{J(f[3])},\"alias_name\":{J(f[4].Substring(4))}}}";
            }
        }
        else if (m.StartsWith("ZRCFG"))
        {
            string dev = f[0].Substring(5);
            string items;
            lock (Lock) items = Inputs.ContainsKey(dev) ? string.Join(",", Inputs[dev].Values) : "";
            Send(s, who, $"ZRCFGI{ip}\0{{\"resource_device\":{{\"name\":{J(dev)},\"ioitems\":[{items}]}}}}\0");
        }
        else if (m == "ZCONSOL1" && role == "TSCNET")
            lock (Lock)
                if (!Tsc.Contains(s)) { Tsc.Add(s); foreach (string p in Push) Send(s, who, p.Replace('|', '\0')); }
    }

    static string J(string v) => "\"" + string.Concat(v.Select(c => c == '"' || c == '\\' ? "\\" + c : c < 32 || c > 126 ? $"\\u{(int)c:x4}" : c.ToString())) + "\"";

    static void Udp(UdpClient u)
    {
        while (true)
        {
            var from = new IPEndPoint(IPAddress.Any, 0);
            byte[] d = u.Receive(ref from);
            if (d.Length < 24 || L1.GetString(d, 0, 8) != "IVUDP001") { Log($"UDP   {from} <- {d.Length} bytes, not IVUDP001"); continue; }
            string p = L1.GetString(d, 24, Math.Min(BitConverter.ToUInt16(d, 22), d.Length - 24));
            Log($"UDP   {from} <- function 0x{d[19]:x2} class {d[20]} payload {Show(p)}");
            try
            {
                if (d[19] == 0x10 && d[20] == 4)
                {   // WHO_IS_ONLINE: reply (class 5) with what the unit holds
                    var items = new List<string> { "02:" + name, "06:" + ip, "0f:" + id.ToString("x2"), "08:" + mask, "09:" + gateway, "0d:" + mac };
                    items.AddRange(NetInfo.Select(kv => $"10:{kv.Key}:{kv.Value}"));
                    items.AddRange(dirs.Select(x => "15:01" + (x == selected ? "02" : "01") + x));
                    byte[] pl = L1.GetBytes(string.Concat(items.Select(x => x + "\0")));
                    var r = new List<byte>(d.Take(17));
                    r.AddRange(BitConverter.GetBytes((ushort)(5 + pl.Length)));
                    r.AddRange(new byte[] { d[19], 5, 1 });
                    r.AddRange(BitConverter.GetBytes((ushort)pl.Length));
                    r.AddRange(pl);
                    u.Send(r.ToArray(), r.Count, from);
                    Log($"UDP   {from} -> reply {Show(string.Join("\0", items))}");
                }
                else if (d[19] == 0x13 && d[20] == 1) Apply(p);
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException) { Log("UDP   bad command field: " + e.Message); }
        }
    }

    static void Apply(string p)
    {   // SAVE_SETTING: optional control block "001\0" + 10 hex chars, then "HH:value\0" fields
        if (p.StartsWith("001\0")) { Log("UDP   control block " + p.Substring(4, 10)); p = p.Substring(14); }
        var f = p.Split('\0').Where(x => x.Length >= 3 && x[2] == ':').Select(x => Tuple.Create(Convert.ToInt32(x.Substring(0, 2), 16), x.Substring(3))).ToList();
        var dir = f.Where(x => x.Item1 == 0x15).SelectMany(x => x.Item2.Split(',')).Where(e => e.Length >= 4)
                   .GroupBy(e => Convert.ToInt32(e.Substring(0, 2), 16)).ToDictionary(g => g.Key, g => g.First().Substring(4));
        if (dir.Count > 0)
        {   // directory action: 2 select, 3/4 rename from/to, 5/6 copy from/to, 7 delete
            if (dir.ContainsKey(2)) { if (!dirs.Contains(dir[2])) dirs.Add(dir[2]); selected = dir[2]; }
            if (dir.ContainsKey(3) && dir.ContainsKey(4)) { dirs = dirs.Select(x => x == dir[3] ? dir[4] : x).ToList(); if (selected == dir[3]) selected = dir[4]; }
            if (dir.ContainsKey(5) && dir.ContainsKey(6) && !dirs.Contains(dir[6])) dirs.Add(dir[6]);
            if (dir.ContainsKey(7)) dirs.Remove(dir[7]);
            Log("UDP   directories now: " + string.Join(", ", dirs.Select(x => x == selected ? x + " (selected)" : x)));
            return;
        }
        var macField = f.FirstOrDefault(x => x.Item1 == 0x0D);
        if (macField != null ? !string.Equals(macField.Item2, mac, StringComparison.OrdinalIgnoreCase) : !f.Any(x => x.Item1 == 6 && x.Item2 == ip))
        {
            Log("UDP   command addressed to another unit, ignored");
            return;
        }
        foreach (var x in f)
        {
            if (x.Item1 == 0x0F) id = Convert.ToInt32(x.Item2, 16);
            else if (x.Item1 == 0x07) ip = x.Item2;
            else if (x.Item1 == 0x08) mask = x.Item2;
            else if (x.Item1 == 0x09) gateway = x.Item2;
            else if (x.Item1 == 0x10 && x.Item2.Length > 3 && x.Item2[2] == ':')
            {   // "II:type,id,[+-]ip": '-' removes instance II
                string[] r = x.Item2.Substring(3).Split(',');
                if (r.Length == 3 && r[2].StartsWith("-")) NetInfo.Remove(x.Item2.Substring(0, 2));
                else if (r.Length == 3) NetInfo[x.Item2.Substring(0, 2)] = $"{r[0]},{r[1]},{r[2].TrimStart('+')}";
            }
        }
        Log($"UDP   state now: id={id} ip={ip} mask={mask} gw={gateway} netinfo={string.Join(" ", NetInfo.Select(kv => kv.Key + "=" + kv.Value))}");
    }
}
