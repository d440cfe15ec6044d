#!/usr/bin/env python3
"""Stand-in for a GPS terminal (tracking device): sends recorded packets of one protocol from a
file to the listener (the MultiListener stand-in, or the real one) over TCP or UDP, then prints
every command the listener sends back, as hex and text.

Packet file: one packet per line, either hex bytes (spaces allowed) or "text:" followed by the
packet as ASCII (for the text protocols). Blank lines and lines starting with '#' are skipped.
Sample files beside this script: fort1x.hex, fort2x.hex, tr102.hex, tk102.hex, v3.hex.

Start: python3 terminal.py FILE [--host 127.0.0.1] [--port 65511] [--udp] [--login IMEI]
       [--interval 0.5] [--wait 10] [--reply TEXT]
--login sends a Teltonika-style login (2-byte length + IMEI) first, for protocols whose packets
carry no id; --reply answers each command received with TEXT, as a device answers a command.
"""
import argparse
import socket
import sys
import time


def read_packets(path):
    out = []
    with open(path, encoding="utf-8") as f:
        for line in f:
            line = line.rstrip("\r\n")
            if not line.strip() or line.lstrip().startswith("#"):
                continue
            if line.startswith("text:"):
                out.append(line[5:].encode("latin-1"))
            else:
                out.append(bytes.fromhex(line.replace(" ", "")))
    return out


def show(d):
    txt = "".join(chr(b) if 32 <= b < 127 else "." for b in d)
    print("command received: %s  %r" % (d.hex().upper(), txt), flush=True)


def main():
    ap = argparse.ArgumentParser(description="terminal (device) stand-in")
    ap.add_argument("file")
    ap.add_argument("--host", default="127.0.0.1")
    ap.add_argument("--port", type=int, default=65511)
    ap.add_argument("--udp", action="store_true")
    ap.add_argument("--login", help="IMEI to log in with before the packets")
    ap.add_argument("--interval", type=float, default=0.5, help="seconds between packets")
    ap.add_argument("--wait", type=float, default=10, help="seconds to wait for commands after the last packet")
    ap.add_argument("--reply", help="text sent back for each command received")
    a = ap.parse_args()

    packets = read_packets(a.file)
    if a.udp:
        s = socket.socket(socket.AF_INET, socket.SOCK_DGRAM)
        s.connect((a.host, a.port))
    else:
        s = socket.create_connection((a.host, a.port), timeout=10)
        s.setsockopt(socket.IPPROTO_TCP, socket.TCP_NODELAY, 1)
    s.settimeout(a.interval if a.interval > 0 else 0.05)

    def receive(until):
        while time.time() < until:
            try:
                d = s.recv(65535)
            except socket.timeout:
                continue
            except ConnectionRefusedError:
                print("listener not reachable", flush=True)
                return False
            if not d:
                print("listener closed the connection", flush=True)
                return False
            if d == b"\x01" and a.login:
                print("login accepted", flush=True)
                continue
            show(d)
            if a.reply:
                time.sleep(0.1)
                s.send(a.reply.encode("latin-1"))
                print("answered: %s" % a.reply, flush=True)
        return True

    if a.login:
        s.send(len(a.login).to_bytes(2, "big") + a.login.encode("ascii"))
        receive(time.time() + a.interval)
    for i, p in enumerate(packets, 1):
        s.send(p)
        print("sent packet %d/%d (%d bytes)" % (i, len(packets), len(p)), flush=True)
        if not receive(time.time() + a.interval):
            return 1
    receive(time.time() + a.wait)
    s.close()
    print("done", flush=True)
    return 0


if __name__ == "__main__":
    sys.exit(main())
