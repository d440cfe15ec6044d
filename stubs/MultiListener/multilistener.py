#!/usr/bin/env python3
"""Stand-in for MultiListener.exe, the outside program the server starts beside itself
(fmServer.restartListener) and talks to through LanviNo's GisClient_FortListener.

What it does, as the server's code expects it:
- Terminals (devices) connect to it over TCP or send UDP datagrams on the terminal ports
  (defaults: the server config's fort_port 65511 and morion_port 65512, both TCP and UDP).
  Each TCP read / UDP datagram is one packet.
- It knows which terminals it serves from listener_table (objectid, imei, obj_type), the rows the
  server writes when an object is saved. The terminal's id is read from the packet itself
  (Fort/Morion BCD IMEI, V3, TR102, TR203, TK102, AVL, ITx8, Hiton, NUC-51, Granit, Locarus). Devices
  whose packets carry no id (Teltonika FM4/GH12, BM) first send a login: 2-byte big-endian length +
  the IMEI in ASCII; it answers 0x01 and binds the connection to that IMEI.
- Each packet of a known terminal is stored as a row of fm_p<id> (paket, eventtime, online), the
  table the server's poller (fmPollCoords) reads and passes to LanviNo.Razbor. <id> carries the
  same type prefix the poller adds (hiton, nuc, ap, agv7, gtvt, granit, loc, statt, itx8).
  online=0 marks black-box packets (Fort 0x2D, V3 0x5E), all others are 1. Packets of unknown
  terminals go to fm_punknown (objectid = the terminal's id) and the id is announced to the server.
- Control channel (UDP on 127.0.0.1), frames as GisClient_FortListener sends and parses them:
    from the server, on the control port (udp_fort, 65501):
      1E 1C                 connect: reply 0E 01 to the server port, then 0C num 0C per connected terminal
      05 1C                 reload listener_table
      0D num(8,BE) k 1C     send command byte k to terminal objectid num
      '$' num(8) '$' text   send a text command
      3D num(8) 3D 3D       cancel the commands still queued for num
    to the server, at 127.0.0.1:server port (udp_server, 65500):
      0C num 0C             terminal connected        0D num 0D   terminal disconnected
      3C num 3C             byte command handed to the terminal (a text command gets no such frame:
                            the terminal's text reply below answers it)
      24 00 num 24 len(2) 24 text    text the terminal sent back (len = 12 + text length)
      24 + 15 chars         a terminal not in listener_table (new IMEI)
  Commands for a terminal that is not connected wait until it connects.
- Storage: the MariaDB named by server.cfg (--config) or the --db-* options, through the `mysql`
  command-line client (packet bytes go in as hex literals; --db-host localhost uses the local socket).
  Instead of a database, --terminals FILE
  (lines "objectid imei obj_type") and --spool DIR (one hex line per packet in DIR/fm_p<id>.hex,
  unknown ones in DIR/fm_punknown.hex) may be used.

Start: python3 multilistener.py [--config server.cfg] [--ctl-port 65501] [--server-port 65500]
       [--tcp 65511,65512] [--udp 65511,65512] [--db-host ..] [--terminals FILE --spool DIR]
It prints "ready" once every port is bound. Listens on 127.0.0.1 only.
"""
import argparse
import os
import socket
import subprocess
import sys
import threading
import time

HOST = "127.0.0.1"
PREFIXES = [("hiton", "hiton"), ("nuc-51", "nuc"), ("autopeleng", "ap"), ("agv7", "agv7"),
            ("vt310", "gtvt"), ("granit", "granit"), ("locarus", "loc"), ("statt", "statt"),
            ("intellitrac-x8", "itx8")]


def log(*a):
    print(time.strftime("%H:%M:%S"), *a, flush=True)


def bcd(data, start, end):
    return "".join("%d%d" % (b >> 4, b & 15) for b in data[start:end])


def text_of(data):
    return data.decode("latin-1")


def terminal_id(d):
    """The terminal's id as LanviNo.Razbor reads it from the packet, or None."""
    n = len(d)
    try:
        if n > 7 and d[1] == 0x01 and d[2] == 0x04 and d[5] == 0x01 and d[6] == 0x10 and d[7] == 0x87:
            return str(d[3] * 256 + d[4])                                    # Hiton
        if n > 13 and d[0] == 0xDA and d[1] in (0x01, 0x02) and d[5] in (0x5D, 0x5E):
            return bcd(d, 6, 14)[1:]                                         # V3 / V3_1
        if d[0] in (0x1D, 0x2D):
            if n == 47:
                return "35204" + bcd(d, 1, 6)                                # Morion AT
            if n == 54 or (n > 56 and d[55] == 0x1E):
                return bcd(d, 1, 9)[1:]                                      # Fort 1x / 2x
        s = text_of(d)
        if n > 16 and d[0] == 0x24 and d[16] == 0x2C and d[-1] == 0x21:
            return s.split(",")[0][1:]                                       # TR102 / TR151
        if n > 16 and s.startswith("GS") and d[-1] == 0x21:
            return s.split(",")[1]                                           # TR203
        if n > 16 and s.startswith("imei:") and d[-1] == 0x3B:
            return s.split(",")[0][5:]                                       # TK102
        if n > 31 and s[10] == "," and s[23:30] == ",GPRMC,":
            for f in s.split(",")[16:18]:                                    # TK102 v2
                if f.startswith("imei:"):
                    return f[5:]
        if n == 66 and d[2] == 0x42:
            return str(d[1] * 256 + d[0])                                    # NUC-51 / 2B
        if n >= 32 and d[0] == 0x2B and d[5] == 0x7E:
            return str(d[8] + d[9] * 256)                                    # Granit
        if n == 25 and d[0] == 0xCC:
            letters = "ABCDEFGHIJKLMNO"
            return letters[(d[4] >> 4) - 1] + letters[(d[4] & 15) - 1] + \
                "%06d" % (d[3] * 65536 + d[2] * 256 + d[1])                  # Locarus
        if n > 25 and s[0:2] == "10" and s[10] == "," and s[11:13] == "20" and s[25] == ",":
            return s.split(",")[0]                                           # IntelliTrac X8
        if n > 20 and s.startswith("$$") and s[19] == "|":
            return s.split("|")[0][4:]                                       # AVL
    except (IndexError, ValueError):
        pass
    return None


def login_id(d):
    """Teltonika-style login: 2-byte length + ASCII IMEI."""
    if len(d) >= 3 and d[0] * 256 + d[1] == len(d) - 2 and d[2:].isdigit():
        return d[2:].decode("ascii")
    return None


def is_black_box(d):
    return d[0] == 0x2D or (len(d) > 5 and d[0] == 0xDA and d[5] == 0x5E)


def quote_table(name):
    return "`" + name.replace("`", "``") + "`"


class Store:
    """listener_table and fm_p* through the mysql client, or a terminals file and a spool folder."""

    def __init__(self, a):
        self.a = a
        self.lock = threading.Lock()

    def _mysql(self, sql):
        a = self.a
        env = dict(os.environ)
        if a.db_pass:
            env["MYSQL_PWD"] = a.db_pass
        # "localhost" means the local socket; the client takes any port given as a TCP connection
        where = [] if a.db_host == "localhost" else ["-h", a.db_host, "-P", str(a.db_port)]
        r = subprocess.run(["mysql"] + where + ["-u", a.db_user, "-N", "-B", a.db_name, "-e", sql],
                           env=env, capture_output=True, text=True, timeout=30)
        if r.returncode != 0:
            raise RuntimeError(r.stderr.strip())
        return r.stdout

    def load_terminals(self):
        """{imei: (objectid, obj_type)}"""
        rows = []
        if self.a.terminals:
            with open(self.a.terminals, encoding="utf-8") as f:
                for line in f:
                    p = line.split()
                    if len(p) >= 2 and not line.startswith("#"):
                        rows.append((p[0], p[1], " ".join(p[2:])))
        else:
            for line in self._mysql("select objectid,imei,obj_type from listener_table").splitlines():
                p = line.split("\t")
                if len(p) >= 3:
                    rows.append((p[0], p[1], p[2]))
        return {imei: (int(oid), otype) for oid, imei, otype in rows}

    def table_for(self, imei, otype):
        t = otype.lower()
        for key, prefix in PREFIXES:
            if key in t:
                imei = prefix + imei
        return "fm_p" + imei

    def store(self, table, data, online, objectid=None):
        with self.lock:
            if self.a.spool:
                with open(os.path.join(self.a.spool, table + ".hex"), "a") as f:
                    f.write((objectid + " " if objectid else "") + data.hex().upper() + "\n")
                return
            stamp = time.strftime("%Y-%m-%d %H:%M:%S")
            if objectid is None:
                self._mysql("insert into %s (paket,eventtime,online) values (0x%s,'%s',%d)"
                            % (quote_table(table), data.hex(), stamp, online))
            elif objectid.isalnum():
                self._mysql("insert into fm_punknown (objectid,paket,eventtime) values ('%s',0x%s,'%s')"
                            % (objectid, data.hex(), stamp))


class Listener:
    def __init__(self, a):
        self.a = a
        self.store = Store(a)
        self.terminals = {}
        self.lock = threading.RLock()
        self.conns = {}          # objectid -> send function
        self.queue = {}          # objectid -> [(bytes, handed)] waiting for the terminal
        self.server_connected = False
        self.ctl = socket.socket(socket.AF_INET, socket.SOCK_DGRAM)
        self.ctl.bind((HOST, a.ctl_port))
        self.reload()

    def reload(self):
        try:
            self.terminals = self.store.load_terminals()
            log("terminals:", len(self.terminals))
        except Exception as e:
            log("listener_table not read:", e)

    # ---- to the server ----
    def to_server(self, frame):
        if self.server_connected:
            self.ctl.sendto(frame, (HOST, self.a.server_port))

    @staticmethod
    def num_frame(head, num, tail):
        return bytes([head]) + num.to_bytes(8, "big") + tail

    # ---- terminals ----
    def packet(self, data, state, send):
        """One packet from a terminal. state is a dict kept per connection / UDP peer."""
        lid = login_id(data)
        if lid is not None and terminal_id(data) is None:
            send(b"\x01")
            self.bind(lid, state, send)
            return
        tid = terminal_id(data)
        if tid is not None:
            self.bind(tid, state, send)
        elif state.get("imei") is None:
            log("packet from an unidentified terminal dropped:", data.hex().upper())
            return
        if tid is None and state.get("objectid") is not None and all(32 <= b < 127 or b in (10, 13) for b in data):
            # a text line that is no packet: the terminal's answer to a command
            txt = data.decode("latin-1").strip("\r\n")
            num = state["objectid"]
            log("text from", num, repr(txt))
            self.to_server(b"\x24\x00" + num.to_bytes(8, "big") + b"\x24" +
                           (12 + len(txt)).to_bytes(2, "big") + b"\x24" + txt.encode("latin-1"))
            return
        imei = state["imei"]
        t = self.terminals.get(imei)
        try:
            if t is None:
                self.store.store("fm_punknown", data, 1, imei)
                log("unknown terminal", imei, len(data), "bytes")
            else:
                table = self.store.table_for(imei, t[1])
                self.store.store(table, data, 0 if is_black_box(data) else 1)
                log("packet", imei, "->", table, len(data), "bytes")
        except Exception as e:
            log("store failed:", e)

    def bind(self, imei, state, send):
        if state.get("imei") == imei:
            return
        state["imei"] = imei
        t = self.terminals.get(imei)
        if t is None:
            if len(imei) == 15:
                self.to_server(b"\x24" + imei.encode("latin-1"))
            return
        num = t[0]
        state["objectid"] = num
        with self.lock:
            self.conns[num] = send
            waiting = self.queue.pop(num, [])
        log("terminal", imei, "connected as object", num)
        self.to_server(self.num_frame(0x0C, num, b"\x0C"))
        for cmd, handed in waiting:
            self.deliver(num, cmd, handed)

    def gone(self, state, send):
        num = state.get("objectid")
        if num is None:
            return
        with self.lock:
            if self.conns.get(num) is not send:
                return
            del self.conns[num]
        log("object", num, "disconnected")
        self.to_server(self.num_frame(0x0D, num, b"\x0D"))

    def deliver(self, num, cmd, handed=True):
        with self.lock:
            send = self.conns.get(num)
            if send is None:
                self.queue.setdefault(num, []).append((cmd, handed))
                log("command for object", num, "queued")
                return
        try:
            send(cmd)
        except OSError as e:
            log("command not sent:", e)
            return
        log("command to object", num, cmd.hex().upper())
        if handed:
            self.to_server(self.num_frame(0x3C, num, b"\x3C"))

    # ---- control channel ----
    def control(self):
        while True:
            d, _ = self.ctl.recvfrom(65535)
            if d[:2] == b"\x1E\x1C":
                self.server_connected = True
                log("server connected")
                self.ctl.sendto(b"\x0E\x01", (HOST, self.a.server_port))
                with self.lock:
                    nums = list(self.conns)
                for num in nums:
                    self.to_server(self.num_frame(0x0C, num, b"\x0C"))
            elif d[:2] == b"\x05\x1C":
                self.reload()
            elif len(d) == 11 and d[0] == 0x0D and d[10] == 0x1C:
                self.deliver(int.from_bytes(d[1:9], "big"), d[9:10])
            elif len(d) >= 10 and d[0] == 0x24 and d[9] == 0x24:
                self.deliver(int.from_bytes(d[1:9], "big"), d[10:], False)
            elif len(d) == 11 and d[0] == 0x3D and d[9:11] == b"\x3D\x3D":
                num = int.from_bytes(d[1:9], "big")
                with self.lock:
                    dropped = len(self.queue.pop(num, []))
                log("commands cancelled for object", num, dropped)
            else:
                log("unknown control frame", d.hex().upper())

    def tcp_server(self, port):
        srv = socket.socket(socket.AF_INET, socket.SOCK_STREAM)
        srv.setsockopt(socket.SOL_SOCKET, socket.SO_REUSEADDR, 1)
        srv.bind((HOST, port))
        srv.listen(50)
        return srv

    def tcp_accept(self, srv):
        while True:
            c, peer = srv.accept()
            threading.Thread(target=self.tcp_client, args=(c, peer), daemon=True).start()

    def tcp_client(self, c, peer):
        state = {}
        send = c.sendall
        try:
            while True:
                d = c.recv(65535)
                if not d:
                    break
                self.packet(d, state, send)
        except OSError:
            pass
        finally:
            self.gone(state, send)
            c.close()

    def udp_loop(self, s):
        peers = {}    # addr -> (state, send, last seen)
        s.settimeout(1.0)
        while True:
            try:
                d, addr = s.recvfrom(65535)
            except socket.timeout:
                now = time.time()
                for addr, (state, send, seen) in list(peers.items()):
                    if now - seen > self.a.udp_timeout:
                        del peers[addr]
                        self.gone(state, send)
                continue
            if addr not in peers:
                peers[addr] = ({}, (lambda b, addr=addr: s.sendto(b, addr)), 0)
            state, send, _ = peers[addr]
            peers[addr] = (state, send, time.time())
            self.packet(d, state, send)


def read_config(path):
    cfg = {}
    with open(path, encoding="utf-8-sig") as f:
        for line in f:
            if "=" in line:
                k, v = line.split("=", 1)
                cfg[k.strip().lower()] = v.strip()
    return cfg


def ports(s):
    return [int(p) for p in s.split(",") if p.strip()]


def main():
    ap = argparse.ArgumentParser(description="MultiListener stand-in (see the header of this file)")
    ap.add_argument("--config", help="server.cfg (key=value) to take ports and database from")
    ap.add_argument("--ctl-port", type=int, help="control port (udp_fort, default 65501)")
    ap.add_argument("--server-port", type=int, help="server's port (udp_server, default 65500)")
    ap.add_argument("--tcp", help="terminal TCP ports, comma separated (default fort_port,morion_port)")
    ap.add_argument("--udp", help="terminal UDP ports, comma separated (default fort_port,morion_port)")
    ap.add_argument("--udp-timeout", type=float, default=300, help="seconds of silence before a UDP terminal counts as disconnected")
    ap.add_argument("--db-host"); ap.add_argument("--db-port", type=int); ap.add_argument("--db-user")
    ap.add_argument("--db-pass"); ap.add_argument("--db-name")
    ap.add_argument("--terminals", help="file of 'objectid imei obj_type' lines instead of listener_table")
    ap.add_argument("--spool", help="folder for packets (fm_p<id>.hex) instead of the database")
    a = ap.parse_args()
    cfg = read_config(a.config) if a.config else {}
    fort, morion = cfg.get("fort_port", "65511"), cfg.get("morion_port", "65512")
    a.ctl_port = a.ctl_port or int(cfg.get("udp_fort", 65501))
    a.server_port = a.server_port or int(cfg.get("udp_server", 65500))
    a.tcp = ports(a.tcp if a.tcp is not None else fort + "," + morion)
    a.udp = ports(a.udp if a.udp is not None else fort + "," + morion)
    a.db_host = a.db_host or cfg.get("db_server", "127.0.0.1")
    a.db_port = a.db_port or int(cfg.get("db_port", 3306))
    a.db_user = a.db_user or cfg.get("db_user", "root")
    a.db_pass = a.db_pass if a.db_pass is not None else cfg.get("db_pass", "")
    a.db_name = a.db_name or cfg.get("data_base", "")
    if a.spool:
        os.makedirs(a.spool, exist_ok=True)

    lst = Listener(a)
    threading.Thread(target=lst.control, daemon=True).start()
    for p in a.tcp:
        threading.Thread(target=lst.tcp_accept, args=(lst.tcp_server(p),), daemon=True).start()
    for p in a.udp:
        s = socket.socket(socket.AF_INET, socket.SOCK_DGRAM)
        s.bind((HOST, p))
        threading.Thread(target=lst.udp_loop, args=(s,), daemon=True).start()
    log("ready: control udp %d, server udp %d, terminals tcp %s udp %s"
        % (a.ctl_port, a.server_port, a.tcp, a.udp))
    try:
        while True:
            time.sleep(3600)
    except KeyboardInterrupt:
        pass


if __name__ == "__main__":
    main()
