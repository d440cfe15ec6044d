#!/usr/bin/env python3
"""Stand-in for the GSM modem (a device on a serial port) that FM_Library's fmGSMModemClass drives
with AT commands in PDU mode (gsm.cfg: COMPortName, Speed, Interval, SMSSource, StartWithServer).

It opens a pseudo-terminal and prints the path of its serial side ("port /dev/pts/N"); put that
path (or the --link name) into gsm.cfg's COMPortName. It answers what fmGSMModemClass sends:
  AT, ATE0/ATE1, AT+GMI (vendor), AT+GMM (model), AT+CREG? (registered), AT+CMGF=0/1,
  AT+CPMS=<mem>[,..]   "+CPMS: used,total,used,total,used,total"
  AT+CMGR=<i>          "+CMGR: stat,,length" + the stored SMS-DELIVER PDU, or "+CMS ERROR: 321"
  AT+CMGL[=<stat>]     every stored message, as +CMGR
  AT+CMGD=<i>          deletes slot i
  AT+CMGS=<length>     "> " prompt, then reads an SMS-SUBMIT PDU up to Ctrl-Z, decodes it
                       (UCS2, GSM 7-bit or 8-bit), writes it to the outbox and answers "+CMGS: <ref>"
Anything else gets ERROR. Command lines end with CR or LF; echo is off unless ATE1.

Incoming messages: text files put in the inbox folder (first line the sender's number, the rest the
message text) are stored as SMS-DELIVER PDUs in the next free slot (from 1), GSM 7-bit when every
character has the same code in the GSM alphabet, UCS2 otherwise; the file is renamed *.stored.
Sent messages are written to the outbox folder as <n>_<number>.txt (number, then text).

Start: python3 gsm_modem.py [--inbox sms_in] [--outbox sms_out] [--link ttyGSM]
       [--vendor SIMCOM_Ltd] [--model SIMCOM_SIM900]
"""
import argparse
import datetime
import os
import select
import sys
import time
import tty

# GSM 03.38 characters whose code equals their ASCII code (the rest go as UCS2)
GSM_SAME = set("\n\r !\"#%&'()*+,-./0123456789:;<=>?ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz")


def log(*a):
    print(time.strftime("%H:%M:%S"), *a, flush=True)


def swap_bcd(digits):
    if len(digits) % 2:
        digits += "F"
    return "".join(digits[i + 1] + digits[i] for i in range(0, len(digits), 2))


def address(number):
    toa = "91" if number.startswith("+") else "81"
    digits = "".join(c for c in number if c.isdigit())
    return "%02X" % len(digits) + toa + swap_bcd(digits)


def pack7(text):
    septets = [ord(c) for c in text]
    out, acc, bits = bytearray(), 0, 0
    for s in septets:
        acc |= s << bits
        bits += 7
        while bits >= 8:
            out.append(acc & 0xFF)
            acc >>= 8
            bits -= 8
    if bits:
        out.append(acc & 0xFF)
    return len(septets), bytes(out)


def unpack7(data, count, skip_bits=0):
    acc, bits, out = 0, 0, []
    for b in data:
        acc |= b << bits
        bits += 8
        while bits >= 7 and len(out) < count + (skip_bits + 6) // 7:
            out.append(acc & 0x7F)
            acc >>= 7
            bits -= 7
    out = out[(skip_bits + 6) // 7:][:count]
    return "".join(chr(c) for c in out)


def deliver_pdu(sender, text):
    """SMS-DELIVER PDU (hex) and its length without the SMSC field."""
    now = datetime.datetime.now()
    scts = swap_bcd(now.strftime("%y%m%d%H%M%S")) + "00"
    if all(c in GSM_SAME for c in text) and len(text) <= 160:
        n, ud = pack7(text)
        dcs, udl = "00", n
    else:
        ud = text.encode("utf-16-be")[:140]
        dcs, udl = "08", len(ud)
    tpdu = "04" + address(sender) + "00" + dcs + scts + "%02X" % udl + ud.hex().upper()
    return "00" + tpdu, len(tpdu) // 2


def read_submit(pdu):
    """(number, text) of an SMS-SUBMIT PDU in hex, starting with the SMSC length octet."""
    b = bytes.fromhex(pdu)
    p = 1 + b[0]
    first = b[p]; p += 1
    p += 1                                   # message reference
    ndig, toa = b[p], b[p + 1]; p += 2
    nbytes = (ndig + 1) // 2
    digits = "".join("%d%d" % (x & 15, x >> 4) for x in b[p:p + nbytes])[:ndig]
    number = ("+" if toa == 0x91 else "") + digits
    p += nbytes
    p += 1                                   # protocol identifier
    dcs = b[p]; p += 1
    vpf = (first >> 3) & 3
    p += {0: 0, 2: 1}.get(vpf, 7)
    udl = b[p]; p += 1
    ud = b[p:]
    udhi = first & 0x40
    if dcs & 0x0C == 0x08:
        if udhi:
            ud = ud[1 + ud[0]:]
        return number, ud.decode("utf-16-be", "replace")
    if dcs & 0x0C == 0x04:
        return number, ud[:udl].decode("latin-1")
    skip = (1 + ud[0]) * 8 if udhi else 0
    return number, unpack7(ud, udl - (skip + 6) // 7, skip)


class Modem:
    def __init__(self, a):
        self.a = a
        self.master, slave = os.openpty()
        tty.setraw(slave)
        self.slave = slave                   # kept open so the line stays up between clients
        self.port = os.ttyname(slave)
        self.store = {}                      # slot -> [stat, pdu, length]
        self.echo = False
        self.sent = 0
        self.buf = b""
        self.pending_len = None              # +CMGS waiting for its PDU
        for d in (a.inbox, a.outbox):
            os.makedirs(d, exist_ok=True)

    def write(self, text):
        os.write(self.master, text.encode("latin-1"))

    def reply(self, *lines, ok=True):
        out = "".join("\r\n%s\r\n" % l for l in lines)
        self.write(out + ("\r\nOK\r\n" if ok else ""))

    def load_inbox(self):
        for name in sorted(os.listdir(self.a.inbox)):
            if not name.endswith(".txt"):
                continue
            path = os.path.join(self.a.inbox, name)
            with open(path, encoding="utf-8") as f:
                lines = f.read().splitlines()
            if not lines:
                continue
            sender, text = lines[0].strip(), "\r\n".join(lines[1:])
            pdu, n = deliver_pdu(sender, text)
            slot = 1
            while slot in self.store:
                slot += 1
            self.store[slot] = [0, pdu, n]
            os.rename(path, path[:-4] + ".stored")
            log("stored in slot", slot, "from", sender, repr(text))

    def cmgr(self, slot):
        m = self.store.get(slot)
        if m is None:
            return None
        head = "+CMGR: %d,,%d" % (m[0], m[2])
        m[0] = 1
        return head, m[1]

    def command(self, line):
        if self.echo:
            self.write(line + "\r")
        u = line.strip().upper()
        log("<", line.strip())
        if u in ("AT", "ATZ", "AT+CMEE=1"):
            self.reply()
        elif u in ("ATE0", "ATE1"):
            self.echo = u == "ATE1"
            self.reply()
        elif u == "AT+GMI" or u == "AT+CGMI":
            self.reply(self.a.vendor)
        elif u == "AT+GMM" or u == "AT+CGMM":
            self.reply(self.a.model)
        elif u == "AT+CREG?":
            self.reply("+CREG: 0,1")
        elif u in ("AT+CMGF=0", "AT+CMGF=1"):
            self.reply()
        elif u.startswith("AT+CPMS="):
            n = len(self.store)
            self.reply("+CPMS: %d,30,%d,30,%d,30" % (n, n, n))
        elif u.startswith("AT+CMGR="):
            r = self.cmgr(int(u[8:]))
            if r is None:
                self.reply("+CMS ERROR: 321", ok=False)
            else:
                self.reply(r[0], r[1])
        elif u.startswith("AT+CMGL"):
            lines = []
            for slot in sorted(self.store):
                head, pdu = self.cmgr(slot)
                lines += [head.replace("+CMGR: ", "+CMGL: %d," % slot), pdu]
            self.reply(*lines)
        elif u.startswith("AT+CMGD="):
            self.store.pop(int(u[8:].split(",")[0]), None)
            self.reply()
        elif u.startswith("AT+CMGS="):
            self.pending_len = int(u[8:])
            self.write("\r\n> ")
        else:
            self.reply("ERROR", ok=False)

    def submit(self, pdu):
        pdu = pdu.strip()
        self.pending_len = None
        try:
            number, text = read_submit(pdu)
        except Exception as e:
            log("bad PDU", pdu, e)
            self.reply("+CMS ERROR: 304", ok=False)
            return
        self.sent += 1
        path = os.path.join(self.a.outbox, "%d_%s.txt" % (self.sent, number.lstrip("+")))
        with open(path, "w", encoding="utf-8") as f:
            f.write(number + "\n" + text + "\n")
        log("SMS to", number, repr(text))
        self.reply("+CMGS: %d" % (self.sent % 256))

    def feed(self, data):
        self.buf += data
        while True:
            if self.pending_len is not None:
                k = self.buf.find(b"\x1a")
                if k < 0:
                    return
                pdu, self.buf = self.buf[:k].decode("latin-1"), self.buf[k + 1:]
                self.submit(pdu)
                continue
            k = min([i for i in (self.buf.find(b"\r"), self.buf.find(b"\n")) if i >= 0], default=-1)
            if k < 0:
                return
            line, self.buf = self.buf[:k].decode("latin-1"), self.buf[k + 1:]
            if line.strip():
                self.command(line)

    def run(self):
        while True:
            self.load_inbox()
            r, _, _ = select.select([self.master], [], [], 1.0)
            if r:
                try:
                    data = os.read(self.master, 4096)
                except OSError:
                    time.sleep(0.2)
                    continue
                self.feed(data)


def main():
    ap = argparse.ArgumentParser(description="GSM modem stand-in (see the header of this file)")
    ap.add_argument("--inbox", default="sms_in", help="folder of incoming messages (*.txt)")
    ap.add_argument("--outbox", default="sms_out", help="folder the sent messages are written to")
    ap.add_argument("--link", help="also make this symlink to the serial side")
    ap.add_argument("--vendor", default="SIMCOM_Ltd")
    ap.add_argument("--model", default="SIMCOM_SIM900")
    a = ap.parse_args()
    m = Modem(a)
    if a.link:
        if os.path.islink(a.link):
            os.remove(a.link)
        os.symlink(m.port, a.link)
    print("port", m.port, flush=True)
    m.run()


if __name__ == "__main__":
    sys.exit(main())
