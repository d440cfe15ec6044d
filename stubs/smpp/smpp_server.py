#!/usr/bin/env python3
"""Stand-in for an SMSC (the SMPP server the fleet server sends SMS through with EasySMPP).

A plain SMPP 3.4 server on 127.0.0.1: it answers bind_transmitter / bind_receiver /
bind_transceiver, submit_sm, enquire_link and unbind with their resp PDUs, prints every
submitted message and appends it to <folder>/messages.txt (one line: time, from, to, text).

Usage: python3 smpp_server.py [--port 2775] [--folder smpp_messages]
"""
import argparse
import datetime
import os
import socketserver
import struct
import threading

BIND_RECEIVER = 0x00000001
BIND_TRANSMITTER = 0x00000002
SUBMIT_SM = 0x00000004
UNBIND = 0x00000006
BIND_TRANSCEIVER = 0x00000009
ENQUIRE_LINK = 0x00000015
GENERIC_NACK = 0x80000000
RESP = 0x80000000

ESME_ROK = 0x00
ESME_RINVCMDID = 0x03
ESME_RINVBNDSTS = 0x04

FOLDER = "smpp_messages"
LOCK = threading.Lock()
COUNTER = [0]


def cstring(body, pos):
    end = body.index(b"\0", pos)
    return body[pos:end].decode("latin-1"), end + 1


def decode_text(data, coding):
    if coding == 0x08:
        return data.decode("utf-16-be", errors="replace")
    if coding in (0x03, 0x00):
        return data.decode("latin-1")
    return data.decode("utf-8", errors="replace")


def parse_submit(body):
    pos = 0
    _service_type, pos = cstring(body, pos)
    pos += 2                                   # source_addr_ton, source_addr_npi
    source, pos = cstring(body, pos)
    dest_ton = body[pos]
    pos += 2                                   # dest_addr_ton, dest_addr_npi
    dest, pos = cstring(body, pos)
    pos += 3                                   # esm_class, protocol_id, priority_flag
    _sched, pos = cstring(body, pos)
    _valid, pos = cstring(body, pos)
    pos += 2                                   # registered_delivery, replace_if_present_flag
    coding = body[pos]
    pos += 2                                   # data_coding, sm_default_msg_id
    sm_len = body[pos]
    pos += 1
    data = body[pos:pos + sm_len]
    pos += sm_len
    while pos + 4 <= len(body):                # optional TLVs: message_payload
        tag, length = struct.unpack(">HH", body[pos:pos + 4])
        if tag == 0x0424:
            data = body[pos + 4:pos + 4 + length]
        pos += 4 + length
    if dest_ton == 1:
        dest = "+" + dest
    return source, dest, decode_text(data, coding)


class Handler(socketserver.BaseRequestHandler):
    def read_exact(self, n):
        buf = b""
        while len(buf) < n:
            chunk = self.request.recv(n - len(buf))
            if not chunk:
                raise ConnectionError("closed")
            buf += chunk
        return buf

    def send(self, command, status, seq, body=b""):
        self.request.sendall(struct.pack(">IIII", 16 + len(body), command, status, seq) + body)

    def handle(self):
        bound = False
        peer = "%s:%d" % self.client_address
        try:
            while True:
                length, command, _status, seq = struct.unpack(">IIII", self.read_exact(16))
                body = self.read_exact(length - 16) if length > 16 else b""
                if command in (BIND_TRANSMITTER, BIND_RECEIVER, BIND_TRANSCEIVER):
                    system_id, _ = cstring(body, 0)
                    bound = True
                    print("%s bind 0x%02x system_id=%r" % (peer, command, system_id), flush=True)
                    self.send(command | RESP, ESME_ROK, seq, b"SMSC-STANDIN\0")
                elif command == SUBMIT_SM:
                    if not bound:
                        self.send(command | RESP, ESME_RINVBNDSTS, seq, b"\0")
                        continue
                    source, dest, text = parse_submit(body)
                    with LOCK:
                        COUNTER[0] += 1
                        msg_id = "%d" % COUNTER[0]
                        line = "%s\t%s\t%s\t%s" % (datetime.datetime.now().isoformat(timespec="seconds"),
                                                   source, dest, text.replace("\n", "\\n"))
                        with open(os.path.join(FOLDER, "messages.txt"), "a", encoding="utf-8") as f:
                            f.write(line + "\n")
                    print("%s submit_sm #%s to %s: %s" % (peer, msg_id, dest, text), flush=True)
                    self.send(command | RESP, ESME_ROK, seq, msg_id.encode("ascii") + b"\0")
                elif command == ENQUIRE_LINK:
                    self.send(command | RESP, ESME_ROK, seq)
                elif command == UNBIND:
                    self.send(command | RESP, ESME_ROK, seq)
                    print("%s unbind" % peer, flush=True)
                    return
                else:
                    self.send(GENERIC_NACK, ESME_RINVCMDID, seq)
        except (ConnectionError, struct.error):
            return


class Server(socketserver.ThreadingTCPServer):
    allow_reuse_address = True
    daemon_threads = True


def main():
    global FOLDER
    ap = argparse.ArgumentParser(description="SMPP server stand-in (127.0.0.1 only)")
    ap.add_argument("--port", type=int, default=2775)
    ap.add_argument("--folder", default=FOLDER, help="where messages.txt is written")
    args = ap.parse_args()
    FOLDER = args.folder
    os.makedirs(FOLDER, exist_ok=True)
    with Server(("127.0.0.1", args.port), Handler) as srv:
        print("SMPP stand-in listening on 127.0.0.1:%d, messages in %s" % (args.port, os.path.abspath(FOLDER)), flush=True)
        try:
            srv.serve_forever()
        except KeyboardInterrupt:
            pass


if __name__ == "__main__":
    main()
