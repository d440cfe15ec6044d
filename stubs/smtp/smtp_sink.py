#!/usr/bin/env python3
"""Stand-in for the SMTP server the fleet server mails its e-mailed reports through
(fmMailSender: System.Net.Mail.SmtpClient, host and port from mail.cfg beside the server's exe).

A plain SMTP server on 127.0.0.1 (RFC 5321 subset: EHLO/HELO, AUTH PLAIN/LOGIN, MAIL, RCPT,
DATA, RSET, NOOP, QUIT). Any login and password are accepted (the server's mail settings require
both to be set). Every accepted mail is written to <folder>/<n>/message.eml, the login, addresses
and decoded subject to <folder>/<n>/envelope.txt, and each attachment, under its own file name,
to <folder>/<n>/. A line per mail is printed.

Usage: python3 smtp_sink.py [--port 2525] [--folder smtp_mails]
"""
import argparse
import base64
import email
import email.policy
import os
import socketserver
import threading

FOLDER = "smtp_mails"
_lock = threading.Lock()


def _next_dir():
    with _lock:
        os.makedirs(FOLDER, exist_ok=True)
        n = 1
        while os.path.exists(os.path.join(FOLDER, str(n))):
            n += 1
        path = os.path.join(FOLDER, str(n))
        os.makedirs(path)
        return path


def _b64(text):
    try:
        return base64.b64decode(text.strip()).decode("utf-8", "replace")
    except ValueError:
        return ""


def store(mail_from, rcpts, data, login=None):
    """Writes one received mail and its attachments; returns the folder."""
    path = _next_dir()
    with open(os.path.join(path, "message.eml"), "wb") as f:
        f.write(data)
    msg = email.message_from_bytes(data, policy=email.policy.default)
    with open(os.path.join(path, "envelope.txt"), "w", encoding="utf-8") as f:
        if login is not None:
            f.write("login: %s\n" % login)
        f.write("from: %s\n" % mail_from)
        for r in rcpts:
            f.write("to: %s\n" % r)
        f.write("subject: %s\n" % str(msg.get("Subject", "")))
    names = []
    for part in msg.walk():
        name = part.get_filename()
        if not name:
            continue
        # Keep only the base name so that an attachment cannot write outside its folder.
        name = os.path.basename(name.replace("\\", "/")) or "attachment"
        payload = part.get_payload(decode=True) or b""
        with open(os.path.join(path, name), "wb") as f:
            f.write(payload)
        names.append(name)
    print("mail %s from %s to %s subject %r attachments %s" %
          (os.path.basename(path), mail_from, ",".join(rcpts), str(msg.get("Subject", "")), names), flush=True)
    return path


class SmtpHandler(socketserver.StreamRequestHandler):
    def reply(self, text):
        self.wfile.write((text + "\r\n").encode("ascii"))
        self.wfile.flush()

    def handle(self):
        self.reply("220 127.0.0.1 ESMTP sink")
        mail_from = None
        rcpts = []
        login = None
        while True:
            line = self.rfile.readline()
            if not line:
                return
            cmd = line.decode("latin-1").rstrip("\r\n")
            verb = cmd[:4].upper()
            if verb == "EHLO":
                self.reply("250-127.0.0.1")
                self.reply("250-AUTH PLAIN LOGIN")
                self.reply("250-8BITMIME")
                self.reply("250 SMTPUTF8")
            elif verb == "HELO":
                self.reply("250 127.0.0.1")
            elif verb == "AUTH":
                parts = cmd.split()
                mech = parts[1].upper() if len(parts) > 1 else ""
                if mech == "PLAIN":
                    if len(parts) > 2:
                        resp = parts[2]
                    else:
                        self.reply("334 ")
                        resp = self.rfile.readline().decode("latin-1")
                    # authzid NUL authcid NUL password
                    fields = _b64(resp).split("\0")
                    login = fields[1] if len(fields) > 2 else ""
                elif mech == "LOGIN":
                    if len(parts) > 2:
                        login = _b64(parts[2])
                    else:
                        self.reply("334 VXNlcm5hbWU6")
                        login = _b64(self.rfile.readline().decode("latin-1"))
                    self.reply("334 UGFzc3dvcmQ6")
                    self.rfile.readline()
                else:
                    self.reply("504 Unrecognized authentication type")
                    continue
                self.reply("235 Authentication successful")
            elif verb == "MAIL":
                mail_from = cmd[cmd.find(":") + 1:].strip()
                rcpts = []
                self.reply("250 OK")
            elif verb == "RCPT":
                if mail_from is None:
                    self.reply("503 MAIL first")
                    continue
                rcpts.append(cmd[cmd.find(":") + 1:].strip())
                self.reply("250 OK")
            elif verb == "DATA":
                if not rcpts:
                    self.reply("503 RCPT first")
                    continue
                self.reply("354 End data with <CR><LF>.<CR><LF>")
                lines = []
                while True:
                    l = self.rfile.readline()
                    if not l:
                        return
                    if l in (b".\r\n", b".\n"):
                        break
                    if l.startswith(b"."):
                        l = l[1:]
                    lines.append(l)
                store(mail_from, rcpts, b"".join(lines), login)
                mail_from = None
                rcpts = []
                self.reply("250 OK queued")
            elif verb == "RSET":
                mail_from = None
                rcpts = []
                self.reply("250 OK")
            elif verb == "NOOP":
                self.reply("250 OK")
            elif verb == "QUIT":
                self.reply("221 Bye")
                return
            else:
                self.reply("502 Command not implemented")


class Server(socketserver.ThreadingTCPServer):
    allow_reuse_address = True
    daemon_threads = True


def main():
    global FOLDER
    ap = argparse.ArgumentParser(description=__doc__.splitlines()[0])
    ap.add_argument("--port", type=int, default=2525)
    ap.add_argument("--folder", default=FOLDER)
    args = ap.parse_args()
    FOLDER = args.folder
    with Server(("127.0.0.1", args.port), SmtpHandler) as srv:
        print("SMTP sink on 127.0.0.1:%d, mails to %s" % (args.port, os.path.abspath(FOLDER)), flush=True)
        srv.serve_forever()


if __name__ == "__main__":
    main()
