# Stand-in for a TSI tally-processor unit (a plain test peer for the console program), NOT the
# device and not a copy of its firmware. Wire format worked out only from the console's own code
# (Communication/*.cs, Network.cs, MessageScheduler.cs, TSISystem.cs, TSIDiscovery.cs, Config.cs).
#
# TCP TSINet (10014, TC3 10024) and TSCNet (10015, TC3 10025): accept, keep open, log every message
# (the console's \hh escapes undone, split on 0x03, fields split on 0x00); reply "ZPING"+ETX to
# ZPING, YR/TR to QY/QT; remember YS/TS; optionally push SR/GR status after the first ZCONSOL1.
# UDP 10021: answer WHO_IS_ONLINE with a discovery reply; apply SAVE_SETTING commands (unit ID,
# IP, mask, gateway, net info, config directories) to the in-memory state shown in the next reply.
#
#   python3 tsi_standin.py [--tc3] [--log FILE] [--push 'SR01123451|CAM 1|ON|'] [--once-timeout 30]
import argparse
import datetime
import selectors
import socket
import sys
import time

ETX = b"\x03"
UDP_PORT = 10021          # Config.UDPPort (constant, not in the registry)
UDP_HEADER = 24


def unescape(raw):
    """Undo the console's escaping: backslash + two hex digits stands for one byte."""
    out = bytearray()
    i = 0
    while i < len(raw):
        if raw[i] == 0x5C and i + 2 < len(raw):
            try:
                out.append(int(raw[i + 1:i + 3].decode("ascii"), 16))
            except ValueError:
                pass
            i += 3
        else:
            out.append(raw[i])
            i += 1
    return bytes(out)


def escape(data):
    """Same rule the console applies to what it sends, and undoes on what it receives."""
    out = bytearray()
    for b in data:
        if b == 0x5C or b > 0x7F:
            out += b"\\%02x" % b
        else:
            out.append(b)
    return bytes(out)


def show(msg):
    """Fields split on NUL, rendered readably (non-printable bytes as \\xNN)."""
    fields = msg.split(b"\0")
    if len(fields) > 1 and fields[-1] == b"":
        fields.pop()
    def txt(f):
        return "".join(chr(b) if 32 <= b < 127 or b > 159 else "\\x%02x" % b for b in f)
    return " | ".join(txt(f) for f in fields)


class Log:
    def __init__(self, path):
        self.f = open(path, "a", encoding="utf-8") if path else None

    def __call__(self, text):
        line = datetime.datetime.now().strftime("%H:%M:%S.%f")[:-3] + " " + text
        print(line, flush=True)
        if self.f:
            self.f.write(line + "\n")
            self.f.flush()


class Unit:
    """In-memory state of the stand-in unit."""

    def __init__(self, a):
        self.name, self.unit_id, self.ip = a.name, a.id, a.ip
        self.mask, self.gateway, self.mac = a.mask, a.gateway, a.mac
        self.netinfo = {}                                   # instance -> "type,id,ip"
        self.dirs = [[d, i == 0] for i, d in enumerate(x for x in a.dirs.split(",") if x)]
        self.date_mode = self.time_mode = 0
        self.fps = 25
        self.date_delta = datetime.timedelta(0)
        self.time_delta = datetime.timedelta(0)

    # --- clock (QY/QT/YS/TS) ---
    def date_reply(self):
        d = (datetime.datetime.now() + self.date_delta).date()
        weekday = (d.weekday() + 1) % 7 + 1                 # as YS: Sunday 1 .. Saturday 7
        return b"YR%X%04d%02d%02d%d" % (self.date_mode & 15, d.year, d.month, d.day, weekday)

    def time_reply(self):
        t = datetime.datetime.now() + self.time_delta
        frames = min(self.fps - 1, t.microsecond * self.fps // 1000000)
        # s = mode flags, r = '1' (reference good), hh mm ss ff, fps-1
        return b"TR%X1%02d%02d%02d%02d%02d" % (self.time_mode & 15, t.hour, t.minute, t.second,
                                                frames, self.fps - 1)

    def set_date(self, body):                               # mode hex + yyyyMMdd + weekday, or 9 blanks
        mode, date = int(body[:-9] or b"0", 16), body[-9:]
        if date.strip():
            given = datetime.date(int(date[0:4]), int(date[4:6]), int(date[6:8]))
            self.date_delta = datetime.timedelta(days=(given - datetime.date.today()).days)
        self.date_mode = mode

    def set_time(self, body):                               # mode hex + hhmmssff + fps-1 (time may be blanks)
        mode, hms, fps = int(body[:-10] or b"0", 16), body[-10:-2], int(body[-2:]) + 1
        if hms.strip():
            now = datetime.datetime.now()
            given = now.replace(hour=int(hms[0:2]), minute=int(hms[2:4]), second=int(hms[4:6]),
                                microsecond=int(hms[6:8]) * 1000000 // fps)
            self.time_delta = given - now
        self.time_mode, self.fps = mode, fps

    # --- UDP discovery ---
    def discovery_reply(self, request):
        items = ["02:" + self.name, "06:" + self.ip, "0f:%02x" % self.unit_id,
                 "08:" + self.mask, "09:" + self.gateway, "0d:" + self.mac]
        items += ["10:%s:%s" % (k, v) for k, v in sorted(self.netinfo.items())]
        # Directory entries "01" + action (01 reported, 02 selected) + name: the console's parser
        # reads the action/status from chars 2-3 and the name from char 4 (layout partly a guess).
        items += ["15:01%02x%s" % (2 if sel else 1, d) for d, sel in self.dirs]
        payload = b"".join(i.encode("latin-1") + b"\0" for i in items)
        head = b"IVUDP001" + request[8:17]                  # command + the four ushorts, echoed
        return (head + (5 + len(payload)).to_bytes(2, "little")
                + bytes([request[19], 5, 0x01]) + len(payload).to_bytes(2, "little") + payload)

    def apply(self, fields, log):
        """SAVE_SETTING fields: list of (id, value)."""
        ids = dict(fields)
        dirs = [v for k, v in fields if k == 0x15]
        if dirs:
            self.apply_dirs(",".join(dirs), log)
            return
        if 0x0D in ids:
            mine = ids[0x0D].lower() == self.mac.lower()
        else:
            mine = ids.get(0x06) == self.ip
        if not mine:
            log("UDP   command addressed to another unit, ignored")
            return
        for k, v in fields:
            if k == 0x0F:
                self.unit_id = int(v, 16)
            elif k == 0x07:
                self.ip = v
            elif k == 0x08:
                self.mask = v
            elif k == 0x09:
                self.gateway = v
            elif k == 0x10 and len(v) > 3 and v[2] == ":":
                inst, rest = v[:2], v[3:].split(",")
                if len(rest) == 3 and rest[2][:1] == "-":
                    self.netinfo.pop(inst, None)
                elif len(rest) == 3:
                    self.netinfo[inst] = "%s,%s,%s" % (rest[0], rest[1], rest[2].lstrip("+"))
        log("UDP   state now: id=%d ip=%s mask=%s gw=%s netinfo=%s"
            % (self.unit_id, self.ip, self.mask, self.gateway, self.netinfo))

    def apply_dirs(self, text, log):
        # entries "AACCname": AA = directory action, CC = count (always 01)
        ent = [(int(e[0:2], 16), e[4:]) for e in text.split(",") if len(e) >= 4]
        names = [d for d, _ in self.dirs]
        act = dict(ent)
        if 2 in act:                                        # DIRECTORY_SELECTED
            if act[2] not in names:
                self.dirs.append([act[2], False])
            for d in self.dirs:
                d[1] = d[0] == act[2]
        if 3 in act and 4 in act:                           # SOURCE_RENAME / DESTINATION_RENAME
            for d in self.dirs:
                if d[0] == act[3]:
                    d[0] = act[4]
        if 5 in act and 6 in act and act[6] not in names:   # SOURCE_COPY / DESTINATION_COPY
            self.dirs.append([act[6], False])
        if 7 in act:                                        # DELETE
            self.dirs = [d for d in self.dirs if d[0] != act[7]]
        log("UDP   directories now: %s" % ", ".join(d + (" (selected)" if s else "") for d, s in self.dirs))


class Conn:
    def __init__(self, sock, role, port):
        self.sock, self.role, self.port = sock, role, port
        self.peer = "%s:%d" % sock.getpeername()[:2]
        self.buf = b""
        self.pushed = False


def main():
    p = argparse.ArgumentParser(description="Stand-in for a TSI unit (not the device).")
    p.add_argument("--host", default="127.0.0.1", help="TCP listen address (default 127.0.0.1)")
    p.add_argument("--ports", help="TSINET,TSCNET[,TSCNET...] (default 10014,10015)")
    p.add_argument("--tc3", action="store_true",
                   help="TC3 mode ports: TSINet 10024, TSCNet 10025 and 10015 (the console's "
                        "default TC3 TSCNet port is 10015, Config.cs)")
    p.add_argument("--udp-host", default="0.0.0.0",
                   help="UDP 10021 bind address (default 0.0.0.0, needed to receive broadcasts)")
    p.add_argument("--no-udp", action="store_true", help="do not answer UDP discovery")
    p.add_argument("--log", help="also append the log to FILE")
    p.add_argument("--once-timeout", type=float, default=0, metavar="N", help="exit after N seconds")
    p.add_argument("--push", action="append", default=[], metavar="MSG",
                   help="status message sent on TSCNet after the first ZCONSOL1; '|' stands for NUL, "
                        "ETX is appended. E.g. 'SR01123451|CAM 1|ON|' or 'GR0101234|0|1|'")
    p.add_argument("--name", default="TSI-STANDIN", help="discovery app name (must start with TSI)")
    p.add_argument("--id", type=int, default=1, help="unit ID (decimal; sent in hex)")
    p.add_argument("--ip", default="127.0.0.1", help="IP reported in discovery replies")
    p.add_argument("--mask", default="255.0.0.0")
    p.add_argument("--gateway", default="0.0.0.0")
    p.add_argument("--mac", default="02.00.00.00.00.01")
    p.add_argument("--dirs", default="TC2", help="config directories, comma separated; first is selected")
    a = p.parse_args()

    ports = a.ports or ("10024,10025,10015" if a.tc3 else "10014,10015")
    ports = [int(x) for x in ports.split(",")]
    log = Log(a.log)
    unit = Unit(a)
    pushes = [m.replace("|", "\0").encode("latin-1") for m in a.push]
    sel = selectors.DefaultSelector()

    for i, port in enumerate(ports):
        s = socket.socket(socket.AF_INET, socket.SOCK_STREAM)
        s.setsockopt(socket.SOL_SOCKET, socket.SO_REUSEADDR, 1)
        s.bind((a.host, port))
        s.listen(8)
        s.setblocking(False)
        sel.register(s, selectors.EVENT_READ, ("listen", "TSINET" if i == 0 else "TSCNET", port))
        log("listening %s tcp %s:%d" % ("TSINET" if i == 0 else "TSCNET", a.host, port))
    if not a.no_udp:
        u = socket.socket(socket.AF_INET, socket.SOCK_DGRAM)
        u.setsockopt(socket.SOL_SOCKET, socket.SO_REUSEADDR, 1)
        u.setsockopt(socket.SOL_SOCKET, socket.SO_BROADCAST, 1)
        u.bind((a.udp_host, UDP_PORT))
        sel.register(u, selectors.EVENT_READ, ("udp",))
        log("listening UDP %s:%d as %s id %d ip %s" % (a.udp_host, UDP_PORT, unit.name, unit.unit_id, unit.ip))

    def send(c, msg):
        log("%s %s %s -> %s" % (c.role, c.port, c.peer, show(msg)))
        try:
            c.sock.sendall(escape(msg) + ETX)
        except OSError as e:
            log("%s %s %s send failed: %s" % (c.role, c.port, c.peer, e))

    def on_message(c, msg):
        log("%s %s %s <- %s" % (c.role, c.port, c.peer, show(msg)))
        if msg.startswith(b"ZPING"):
            send(c, b"ZPING")
        elif msg == b"QY":
            send(c, unit.date_reply())
        elif msg == b"QT":
            send(c, unit.time_reply())
        elif msg.startswith(b"YS") and len(msg) >= 11:
            try:
                unit.set_date(msg[2:])
            except ValueError as e:
                log("bad YS: %s" % e)
        elif msg.startswith(b"TS") and len(msg) >= 12:
            try:
                unit.set_time(msg[2:])
            except ValueError as e:
                log("bad TS: %s" % e)
        elif msg == b"ZCONSOL1" and c.role == "TSCNET" and not c.pushed:
            c.pushed = True
            for m in pushes:
                send(c, m)

    def on_udp(sock):
        data, addr = sock.recvfrom(4096)
        if len(data) < UDP_HEADER or data[:8] != b"IVUDP001":
            log("UDP   %s:%d <- %d bytes, not IVUDP001: %s" % (addr[0], addr[1], len(data), data[:32].hex()))
            return
        func, cls = data[19], data[20]
        payload = data[UDP_HEADER:UDP_HEADER + int.from_bytes(data[22:24], "little")]
        log("UDP   %s:%d <- function 0x%02x class %d payload %s" % (addr[0], addr[1], func, cls, show(payload)))
        if func == 0x10 and cls == 4:                       # WHO_IS_ONLINE query
            reply = unit.discovery_reply(data)
            sock.sendto(reply, addr)
            log("UDP   %s:%d -> reply %s" % (addr[0], addr[1], show(reply[UDP_HEADER:])))
        elif func == 0x13 and cls == 1:                     # SAVE_SETTING command
            if payload.startswith(b"001\0"):                # control block: "001\0" + 10 hex chars
                log("UDP   control block %s" % payload[4:14].decode("latin-1"))
                payload = payload[14:]
            fields = []
            for item in payload.split(b"\0"):
                t = item.decode("latin-1")
                if len(t) >= 3 and t[2] == ":":
                    try:
                        fields.append((int(t[:2], 16), t[3:]))
                    except ValueError:
                        pass
            try:
                unit.apply(fields, log)
            except (ValueError, IndexError) as e:
                log("UDP   bad command field: %s" % e)

    deadline = time.time() + a.once_timeout if a.once_timeout > 0 else None
    try:
        while deadline is None or time.time() < deadline:
            for key, _ in sel.select(timeout=0.5):
                kind = key.data[0]
                if kind == "listen":
                    s, _addr = key.fileobj.accept()
                    s.setblocking(True)
                    c = Conn(s, key.data[1], key.data[2])
                    sel.register(s, selectors.EVENT_READ, ("conn", c))
                    log("%s %s %s connected" % (c.role, c.port, c.peer))
                elif kind == "udp":
                    on_udp(key.fileobj)
                else:
                    c = key.data[1]
                    try:
                        data = c.sock.recv(65536)
                    except OSError:
                        data = b""
                    if not data:                            # the console closed: the only disconnect
                        log("%s %s %s closed by peer" % (c.role, c.port, c.peer))
                        sel.unregister(c.sock)
                        c.sock.close()
                        continue
                    c.buf += data
                    while ETX in c.buf:
                        raw, c.buf = c.buf.split(ETX, 1)
                        on_message(c, unescape(raw))
    except KeyboardInterrupt:
        pass
    log("stand-in exiting")
    return 0


if __name__ == "__main__":
    sys.exit(main())
