// Stand-in for EasySMPP (SMPP client library) used by FM_Library's fmServer to send SMS through
// an SMSC: a plain SMPP 3.4 client that binds as transmitter, sends one submit_sm and unbinds.
// Connection settings come from "smpp.cfg" beside the program (lines key=value: host, port,
// system_id, password, system_type, source_addr); without the file it uses 127.0.0.1:2775.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace EasySMPP
{
    public class SmsClient
    {
        private const uint BIND_TRANSMITTER = 0x00000002;
        private const uint SUBMIT_SM = 0x00000004;
        private const uint UNBIND = 0x00000006;
        private const uint RESP = 0x80000000;

        // Negative values are this client's own failures; others are SMPP command_status codes.
        public const int StatusOk = 0;
        public const int StatusConnectFailed = -1;
        public const int StatusNoResponse = -2;

        public string Host = "127.0.0.1";
        public int Port = 2775;
        public string SystemId = "";
        public string Password = "";
        public string SystemType = "";
        public string SourceAddress = "";

        /// <summary>
        /// Result of the last SingleSms: 0 when sent, an SMPP command_status from the SMSC, or a
        /// negative code of this client.
        /// </summary>
        public int Status = StatusOk;

        private uint sequence = 0;

        public SmsClient()
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "smpp.cfg");
            if (!File.Exists(path)) return;
            foreach (string line in File.ReadAllLines(path))
            {
                int eq = line.IndexOf('=');
                if (eq <= 0) continue;
                string key = line.Substring(0, eq).Trim().ToLowerInvariant();
                string value = line.Substring(eq + 1).Trim();
                switch (key)
                {
                    case "host": Host = value; break;
                    case "port": Port = int.Parse(value); break;
                    case "system_id": SystemId = value; break;
                    case "password": Password = value; break;
                    case "system_type": SystemType = value; break;
                    case "source_addr": SourceAddress = value; break;
                }
            }
        }

        /// <summary>
        /// Sends text to phone as one message (UCS2). Returns true when the SMSC accepted it;
        /// otherwise Status tells why.
        /// </summary>
        public bool SingleSms(string phone, string text)
        {
            TcpClient tcp = new TcpClient();
            try
            {
                try
                {
                    tcp.Connect(Host, Port);
                }
                catch (SocketException)
                {
                    Status = StatusConnectFailed;
                    return false;
                }
                tcp.ReceiveTimeout = 10000;
                tcp.SendTimeout = 10000;
                NetworkStream ns = tcp.GetStream();

                List<byte> bind = new List<byte>();
                CString(bind, SystemId);
                CString(bind, Password);
                CString(bind, SystemType);
                bind.Add(0x34);                      // interface_version 3.4
                bind.Add(0);                         // addr_ton
                bind.Add(0);                         // addr_npi
                CString(bind, "");                   // address_range
                if (!Exchange(ns, BIND_TRANSMITTER, bind)) return false;

                bool intl = phone.StartsWith("+");
                byte[] sm = Encoding.BigEndianUnicode.GetBytes(text);
                List<byte> submit = new List<byte>();
                CString(submit, "");                 // service_type
                submit.Add(5);                       // source_addr_ton: alphanumeric
                submit.Add(0);
                CString(submit, SourceAddress);
                submit.Add((byte)(intl ? 1 : 0));    // dest_addr_ton
                submit.Add(1);                       // dest_addr_npi: E.164
                CString(submit, intl ? phone.Substring(1) : phone);
                submit.Add(0);                       // esm_class
                submit.Add(0);                       // protocol_id
                submit.Add(0);                       // priority_flag
                CString(submit, "");                 // schedule_delivery_time
                CString(submit, "");                 // validity_period
                submit.Add(0);                       // registered_delivery
                submit.Add(0);                       // replace_if_present_flag
                submit.Add(8);                       // data_coding: UCS2
                submit.Add(0);                       // sm_default_msg_id
                if (sm.Length <= 254)
                {
                    submit.Add((byte)sm.Length);
                    submit.AddRange(sm);
                }
                else
                {
                    submit.Add(0);                   // text goes in the message_payload TLV
                    submit.Add(0x04); submit.Add(0x24);
                    submit.Add((byte)(sm.Length >> 8)); submit.Add((byte)sm.Length);
                    submit.AddRange(sm);
                }
                bool sent = Exchange(ns, SUBMIT_SM, submit);
                int submitStatus = Status;

                Exchange(ns, UNBIND, new List<byte>());
                Status = submitStatus;
                return sent;
            }
            catch (IOException)
            {
                Status = StatusNoResponse;
                return false;
            }
            finally
            {
                tcp.Close();
            }
        }

        /// <summary>
        /// Text for a Status value.
        /// </summary>
        public string GetMessage(int status)
        {
            switch (status)
            {
                case StatusOk: return "OK";
                case StatusConnectFailed: return "Cannot connect to SMSC " + Host + ":" + Port;
                case StatusNoResponse: return "SMSC did not answer";
                case 0x01: return "Message length is invalid";
                case 0x02: return "Command length is invalid";
                case 0x03: return "Invalid command ID";
                case 0x04: return "Incorrect BIND status for given command";
                case 0x05: return "ESME already in bound state";
                case 0x08: return "System error";
                case 0x0A: return "Invalid source address";
                case 0x0B: return "Invalid destination address";
                case 0x0D: return "Bind failed";
                case 0x0E: return "Invalid password";
                case 0x0F: return "Invalid system ID";
                case 0x14: return "Message queue full";
                case 0x45: return "submit_sm failed";
                case 0x58: return "Throttling error";
                default: return "SMPP error 0x" + status.ToString("X8");
            }
        }

        // Sends one PDU and reads its response; Status gets the response's command_status.
        private bool Exchange(NetworkStream ns, uint command, List<byte> body)
        {
            uint seq = ++sequence;
            List<byte> pdu = new List<byte>();
            UInt(pdu, (uint)(16 + body.Count));
            UInt(pdu, command);
            UInt(pdu, 0);
            UInt(pdu, seq);
            pdu.AddRange(body);
            ns.Write(pdu.ToArray(), 0, pdu.Count);

            while (true)
            {
                byte[] head = ReadExact(ns, 16);
                uint len = ToUInt(head, 0);
                uint id = ToUInt(head, 4);
                uint status = ToUInt(head, 8);
                uint rseq = ToUInt(head, 12);
                if (len > 16) ReadExact(ns, (int)len - 16);
                if (id == (command | RESP) && rseq == seq || id == 0x80000000)
                {
                    Status = (int)status;
                    return status == 0 && id != 0x80000000;
                }
            }
        }

        private static byte[] ReadExact(NetworkStream ns, int n)
        {
            byte[] b = new byte[n];
            int got = 0;
            while (got < n)
            {
                int r = ns.Read(b, got, n - got);
                if (r <= 0) throw new IOException("connection closed");
                got += r;
            }
            return b;
        }

        private static void CString(List<byte> b, string s)
        {
            b.AddRange(Encoding.ASCII.GetBytes(s ?? ""));
            b.Add(0);
        }

        private static void UInt(List<byte> b, uint v)
        {
            b.Add((byte)(v >> 24)); b.Add((byte)(v >> 16)); b.Add((byte)(v >> 8)); b.Add((byte)v);
        }

        private static uint ToUInt(byte[] b, int o)
        {
            return (uint)(b[o] << 24 | b[o + 1] << 16 | b[o + 2] << 8 | b[o + 3]);
        }
    }
}
