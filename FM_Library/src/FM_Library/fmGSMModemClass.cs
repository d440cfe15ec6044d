/*
 * Polls a GSM modem on a serial port for stored SMS and sends SMS through it. startServer opens
 * the port and identifies the device with AT commands, possibly loading model-specific command
 * strings from gsm_modems.lst. It then starts a timer that, every Config.Interval minutes, reads
 * each stored message in PDU mode, looks up the sender's phone in fm_object and passes the text to
 * a handler chosen by terminal class, deleting slots afterwards. Every port exchange goes through
 * SendATCommand, and portLock keeps outgoing sends and polling passes from interleaving. Errors go
 * to fmServer.OnGSMError and come back as false or a message string rather than being thrown.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Timers;

using MySql.Data.MySqlClient;
using LanviNo;
using System.Threading;
using System.Text.RegularExpressions;
using System.IO;
using SMSPDULib;
using System.Globalization;
using System.Windows.Forms;

namespace FM_Library
{
    public class fmGSMModemClass
    {
        /// <summary>
        /// Created in startPolling, not in the constructor; pollTimer_Elapsed stops it for the
        /// duration of each poll and restarts it afterwards.
        /// </summary>
        private System.Timers.Timer pollTimer;
        public fmGSMConfig Config;
        /// <summary>
        /// This thread only creates and starts the timer and then ends; System.Timers.Timer raises
        /// Elapsed on thread-pool threads, so polling does not run on this thread.
        /// </summary>
        private Thread pollThread;
        /// <summary>
        /// pollTimer_Elapsed, SendFORT300Command and SendSMS take this lock, so a multi-command
        /// send sequence and a polling pass never interleave on the port.
        /// </summary>
        private readonly object portLock = new object();
        
        private SerialPort SerialPort = null;

        /// <summary>
        /// Seconds SendATCommand waits for the first response byte before it returns false.
        /// </summary>
        private double PortTimeOut = 30;

        public bool Started = false;
        /// <summary>
        /// Counters only: recievedSMS counts every slot that returned a +CMGR header, and sendedSMS
        /// counts each PDU sent.
        /// </summary>
        public int recievedSMS =0;
        public int sendedSMS = 0;

        /// <summary>
        /// Command fragments are appended after "AT". parseATConfig may replace all eight with a
        /// model-specific line. The default cmgf selects PDU mode, which SMS_Read and both send
        /// methods rely on.
        /// </summary>
        private string creg = "+CREG?";
        private string cmgf = "+CMGF=0";
        private string cmgr = "+CMGR";
        private string cmgd = "+CMGD";
        private string cpms = "+CPMS";
        private string me = "\"ME\"";
        private string sm = "\"SM\"";
        private string cmgs = "+CMGS";

        public fmGSMModemClass()
        {
        }

        /// <summary>
        /// Returns null on success, or the message from OpenChannel or from the caught exception.
        /// Config must be set beforehand. The port is opened and the device checked before the
        /// polling thread starts, so a failed check never starts polling.
        /// </summary>
        public string startServer(string IP, int Port)
        {
            string r = null;

            try
            {
                r = OpenChannel(Config.COMPortName, Config.Speed, IP, Port);
                if (r != null) return r;

                ThreadStart threadStart = new ThreadStart(startPolling);
                pollThread = new Thread(threadStart);
                pollThread.IsBackground = true;
                pollThread.Start();

                fmServer.AddToLogGSM("Сервер запущен");
                Started = true;
            }
            catch (Exception ex)
            {
                fmServer.OnGSMError(ex);
                r = ex.Message;
                stopServer();
            }
            return r;
        }

        private void startPolling()
        {
            try
            {
                 // Interval is in minutes and is converted to milliseconds; for example, 5 becomes
                 // 300000.
                 pollTimer = new System.Timers.Timer(Config.Interval * 60 * 1000);
                    pollTimer.Elapsed += new ElapsedEventHandler(pollTimer_Elapsed);
                    pollTimer.Start();
            }
            catch (Exception e)
            {
                fmServer.OnGSMError(e);
            }
        }

        /// <summary>
        /// The timer is stopped first so that no new poll begins, then the thread is aborted, then
        /// the port is closed. Any exception is logged and not rethrown, and the steps after it are
        /// skipped.
        /// </summary>
        public void stopServer()
        {
            try
            {
                pollTimer.Stop();

                pollThread.Abort();

                CloseChannel();

                fmServer.AddToLogGSM("Сервер остановлен");
                Started = false;
            }
            catch (Exception e)
            {
                fmServer.OnGSMError(e);
            }
        }

        /// <summary>
        /// Returns null on success, otherwise a message. A new SerialPort object replaces the field
        /// on every call.
        /// </summary>
        private string SerialConnect(string PortName, int BaudRate)
        {
            string result = null;
            // объект SerialPort
            SerialPort = new SerialPort();

            SerialPort.PortName = PortName;
            // These timeouts cover Write and WriteLine. Reads in SendATCommand use ReadExisting,
            // which does not block, so the wait for a reply is governed by PortTimeOut instead.
            SerialPort.WriteTimeout = 1000;
            SerialPort.ReadTimeout = 2000;
            SerialPort.BaudRate = BaudRate;
            SerialPort.Parity = Parity.None;
            SerialPort.DataBits = 8;
            SerialPort.StopBits = StopBits.One;

            // no flow control by default
            SerialPort.Handshake = Handshake.None;
            SerialPort.DtrEnable = false;
            SerialPort.RtsEnable = false;

            // WriteLine ends each AT command with Environment.NewLine, which is "\r\n" on Windows.
            SerialPort.NewLine = Environment.NewLine;

            // modem needs this flow control
            if (Config.flowControl)
            {
                // With flowControl set, RTS/CTS handshaking is used and both DTR and RTS are
                // raised; otherwise all three stay off.
                SerialPort.Handshake = Handshake.RequestToSend;
                SerialPort.DtrEnable = true;
                SerialPort.RtsEnable = true;
            }

            // now open the port
            try
            {
                SerialPort.Open();
                fmServer.AddToLogGSM("Подключение к COM-порту: Ok");
            }
            catch (Exception ex)
            {
                Exception r;

                // The match is on the English text of the exception message; any other message, or
                // the same error in another UI language, passes through unchanged.
                if (ex.Message.IndexOf("Access to the port") != -1 && ex.Message.IndexOf("is denied") != -1)
                    r = new Exception("Доступ к порту запрещен, возможно он занят другим приложением", ex);
                else
                    if (ex.Message.IndexOf("The port") != -1 && ex.Message.IndexOf("does not exist") != -1)
                        r = new Exception("Данный порт не существует", ex);
                    else
                        r = ex;

                fmServer.OnGSMError(r);
                result = r.Message;
            }

            return result;
        }

        /// <summary>
        /// With cmgs false, the command is sent as a line. With cmgs true, the command is a PDU
        /// body typed after a CMGS prompt. The method returns true whenever any non-blank reply
        /// arrives, and does not look for OK itself; callers check the last line of OutData.
        /// </summary>
        private bool SendATCommand(string command, out List<string> OutData, bool cmgs)
        {
            string retValue = "";

            OutData = new List<string>();
            try
            {
                fmServer.AddToLogGSM("Посылка команды: "+command);
                if(!cmgs)
                    SerialPort.WriteLine(command);
                if (cmgs)
                {
                    // 0x1A is Ctrl+Z, which ends PDU entry, followed by a CR. Write adds no
                    // newline. The 5 s sleep gives the modem time to transmit before the reply is
                    // read.
                    byte[] ctrZ = new byte[2];
                    ctrZ[0] = 0x1A;
                    ctrZ[1] = 0x0D;
                    SerialPort.Write(command);
                    SerialPort.Write(ctrZ, 0, 2);
                    Thread.Sleep(5000);
                }
                // The wait loop spins without sleeping until the first byte arrives or PortTimeOut
                // seconds pass.
                DateTime TimeOutTime = DateTime.Now.AddSeconds(PortTimeOut);
                // wait until there is a char waiting
                while (SerialPort.BytesToRead == 0)
                {
                    // return if port doesn't respond before the timeout
                    if (DateTime.Now > TimeOutTime)
                        return false;
                }
                // Reading continues while new bytes appear within each 500 ms pause, so a reply
                // that arrives in pieces is joined; the first quiet 500 ms ends the reply.
                while (SerialPort.BytesToRead > 0)
                {
                    retValue += SerialPort.ReadExisting();
                    Thread.Sleep(500);
                }
            }
            catch (Exception ex)
            {
                fmServer.OnGSMError(ex);
                return false;
            }

            if (retValue.Length == 0)
                return false;

            // Splitting is on '\n' only, so kept lines may still end in '\r'. For example,
            // "AT\r\r\nOK\r\n" yields "AT\r\r" and "OK\r", and the empty tail is dropped.
            string[] lines = retValue.Split("\n".ToCharArray());
            for (int i = 0; i < lines.Length; i++)
            {
                if (!string.IsNullOrEmpty(lines[i].Trim()))
                    OutData.Add(lines[i]);
            }
            string log = "";
            for(int i=0;i<OutData.Count;i++)
                log+=OutData[i]+"\n";
            fmServer.AddToLogGSM("Получен ответ: " + log);
            return true;
        }

        /// <summary>
        /// Returns the last line that is non-blank and not "OK" once CR and LF are removed. For
        /// example, ["AT+GMI\r","VENDOR\r","OK\r"] gives "VENDOR", because an echoed command comes
        /// before the answer. A reply holding only OK or blank lines gives "Not found".
        /// </summary>
        private string getVendorModel(List<string> data)
        {
            string retValue = "Not found";

            for (int i = 0; i < data.Count; i++)
            {
                string line = data[i];
                line = line.Replace("\r", "").Replace("\n", "");
                if (line.ToUpper() != "OK" && !string.IsNullOrEmpty(line))
                    retValue = line;
            }

            return retValue;
        }

        private void parseATConfig(string vendor, string model)
        {
            try
            {
                // The file sits next to the executable. Each line has ten semicolon-separated
                // fields: vendor;model;creg;cmgf;cmgr;cmgd;cpms;me;sm;cmgs.
                string fileName = Application.StartupPath + "\\gsm_modems.lst";
                if (!File.Exists(fileName))
                {
                    fmServer.AddToLogGSM("Не обнаружен файл настроек модема. Будут использованы стандартные.");
                    return;
                }

                string[] modems = File.ReadAllLines(fileName);
                for (int i = 0; i < modems.Length; i++)
                {
                    string []res = modems[i].Split(';');
                    // A line with fewer than ten fields ends the whole search, so later lines are
                    // never checked and the current command strings stay in place.
                    if (res.Length < 10)
                        return;
                    // Vendor and model are compared case-insensitively with the +GMI and +GMM
                    // answers. The first matching line replaces all eight command strings.
                    if ((vendor.ToUpper() == res[0].ToUpper()) && (model.ToUpper() == res[1].ToUpper()))
                    {
                        creg = res[2];
                        cmgf = res[3];
                        cmgr = res[4];
                        cmgd = res[5];
                        cpms = res[6];
                        me = res[7];
                        sm = res[8];
                        this.cmgs = res[9];
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                fmServer.OnGSMError(ex);
            }
        }

        /// <summary>
        /// Steps run in order, and the first failure returns its message with the port still open;
        /// OpenChannel then closes it. The creg and cmgf strings are sent only after parseATConfig,
        /// so overrides from the file apply to them.
        /// </summary>
        private string DeviceConnect(string PortName, int BaudRate)
        {
            string result = null;
            List<string> dt = new List<string>();
            string vendor="";
            string model = "";
            result = SerialConnect(PortName, BaudRate);
            if (result != null)
                return result;

            if (!SendATCommand("AT", out dt, false))
                return "Устройство не отвечает на запрос";

            if (!SendATCommand("AT+GMI", out dt, false))
                return "Устройство не отвечает на запрос производителя";
            vendor = getVendorModel(dt);
            if (vendor == "Not found")
                return "Производитель не определен";

            if (!SendATCommand("AT+GMM", out dt, false))
                return "Устройство не отвечает на запрос модели";
            model = getVendorModel(dt);
            if (model == "Not found")
                return "Модель не определена";
            parseATConfig(vendor, model);

            if (!SendATCommand("AT"+creg, out dt, false))
                return "Устройство не отвечает на запрос";
            // The reply's last line must begin with OK (IndexOf == 0). The registration status
            // inside the +CREG answer is not parsed, so any reply ending in OK passes.
            if(dt[dt.Count-1].ToUpper().IndexOf("OK")!=0)
                return "Устройство не подключено к сети GSM";
            // This sets the message format, by default PDU mode, before any read or send. SMS_Read
            // and the send methods depend on it.
            if (!SendATCommand("AT" + cmgf, out dt, false))
                return "Ошибка настройки режима SMS";
            if (dt[dt.Count - 1].ToUpper().IndexOf("OK")!=0)
                return "Ошибка настройки режима приема SMS";

            return result;
        }


        /// <summary>
        /// Returns null when the device answers every setup step. Otherwise it logs the message and
        /// closes the port before returning it.
        /// </summary>
        public string OpenChannel(string PortName, int BaudRate, string ServerIPAddress, int ServerPort)
        {
            string result = null;
            // подключение и определение устройства
            result = DeviceConnect(PortName, BaudRate);

            if (result != null)
            {
                fmServer.AddToLogGSM(result);
                CloseChannel(); // нет - значит закрыть все
                return result;
            }
            return result;            
        }
        /// <summary>
        /// Any exception is swallowed, so calling this before the port exists, or a second time
        /// after SerialPort is null, only reaches the empty catch.
        /// </summary>
        public void CloseChannel()
        {
            try
            {
                SerialPort.Close();
                SerialPort = null;
            }
            catch { }
            
        }

        /// <summary>
        /// Reads one message by index in PDU mode and decodes it with SMSPDULib. PhoneNumber and
        /// SMS_Text are filled only for a regular SMS; a status report is decoded and its data
        /// dropped. With delete set, a slot that holds no regular SMS is removed once decoded; the
        /// caller removes a regular SMS after handling it.
        /// </summary>
        private bool SMS_Read(ref string SMS_Text, out string PhoneNumber, decimal SMS_num, bool delete, out List<string> OutDt, out SMS sms)
        {
            List<string> dt = new List<string>();
            OutDt = new List<string>();
            List<string> dt1 = new List<string>();
            PhoneNumber = "";
            SMS_Text = "";
            sms = null;
            

            try
            {
                // ReadandSendAllSMS passes the loop index, which becomes the slot number in
                // AT+CMGR=n.
                if (!SendATCommand("AT" + cmgr + "=" + SMS_num.ToString(), out dt, false))
                    return false;
                OutDt = dt;
                // A reply whose last line does not start with OK, for example an error line,
                // counts as unreadable, and the slot is left untouched.
                if (dt[dt.Count - 1].ToUpper().IndexOf("OK") != 0)
                {
                    fmServer.AddToLogGSM("No OK found");
                    return false;
                }
                string line;
                int pos = -1;
                // The last line containing the cmgr fragment followed by ':' is taken as the
                // header. Without one, the method returns false before the counter is incremented.
                for (int i = 0; i < dt.Count; i++)
                    if (dt[i].Contains(cmgr+":"))
                        pos= i;
                if (pos == -1)
                    return false;
                // The counter rises before decoding, so status reports and PDUs that later fail in
                // Fetch are counted too.
                recievedSMS++;
                string data = "";
                // Lines after the header, up to the one containing OK, are joined as the PDU.
                int k=pos+1;
                while(!dt[k].ToUpper().Contains("OK") && k<dt.Count)
                {
                    data += dt[k];
                    k++;
                }

                data = data.Replace("\n", "");
                data = data.Replace("\r", "");
  
                // Two comma cuts drop up to two leading comma-separated fields: "a,b,PDU" becomes
                // "b,PDU" and then "PDU". With no comma, IndexOf returns -1 and Substring(0) keeps
                // the whole string.
                data = data.Substring(data.IndexOf(',') + 1);
                line = data.Substring(data.IndexOf(',') + 1);
                // A type other than REGULAR or STATUSREPORT leaves sms null and both strings
                // empty, so with delete set the slot is removed below.
                SMSType t = SMSBase.GetSMSType(line);
                switch (t)
                {
                    case SMSType.REGULAR:
                        sms = new SMS();
                        SMS.Fetch(sms, ref line);
                        
                        PhoneNumber = sms.PhoneNumber;
                        SMS_Text = sms.Message;
                        break;
                    case SMSType.STATUSREPORT:
                        SMSStatusReport sms_status = new SMSStatusReport();
                        SMSStatusReport.Fetch(sms_status, ref line);
                        break;
                }
                if (delete && sms == null)
                    SendATCommand("AT" + cmgd + "=" + SMS_num.ToString(), out dt1, false);

                return true;
            }
            catch (Exception Ex)
            {
                fmServer.OnGSMError(Ex);
                return false;
            }
        }

        /// <summary>
        /// A leading '8' is replaced by "+7", so "8123" becomes "+7123", and the number must then
        /// equal fm_object.phone exactly; the first matching row wins. mConn is closed on both
        /// return paths, so the caller's connection is closed after every lookup. An empty number,
        /// which SMS_Read returns for non-regular messages, makes PhoneNumber[0] throw; the
        /// per-slot catch in ReadandSendAllSMS logs it.
        /// </summary>
        private fmObjectClassEnum CheckTerminalType(string PhoneNumber, ref MySqlConnection mConn, out string imei)
        {
            imei="";
            if (PhoneNumber == null)
                return fmObjectClassEnum.UNKNOWN;
            if (PhoneNumber[0] == '8')
            {
                PhoneNumber = PhoneNumber.Remove(0, 1);
                PhoneNumber = "+7" + PhoneNumber;
            }
            string q = "select classtype,imei from fm_object where phone=?phone";
            MySqlDataAdapter mda = new MySqlDataAdapter(q, mConn);
            mda.SelectCommand.Parameters.AddWithValue("?phone", PhoneNumber);
            System.Data.DataTable dt = new System.Data.DataTable();
            mda.Fill(dt);
            if (dt.Rows.Count == 0)
            {
                fmServer.AddToLogGSM("Терминал с номером телефона "+PhoneNumber+" не найден в базе данных");
                mConn.Close();
                return fmObjectClassEnum.UNKNOWN;
            }
            // classtype is parsed as an int and cast to the enum; a non-numeric value throws to
            // the caller.
            int type = int.Parse(dt.Rows[0]["classtype"].ToString());
            imei = dt.Rows[0]["imei"].ToString();
            mConn.Close();

            return (fmObjectClassEnum)type;
        }

        /// <summary>
        /// The SMS text is hex with '#' characters removed. It is cut into byte pairs, decoded with
        /// LanviNo, and the raw bytes go into the table fm_p{imei}. The reply text "Ошибка"
        /// means the terminal reported an error.
        /// </summary>
        private bool SendFORT300Packet(string smsText, string imei, ref MySqlConnection conn)
        {
            try
            {
                try
                {
                    // The probe fails when conn has been closed, as CheckTerminalType does, or is
                    // broken. The catch then opens a fresh connection, and because conn is passed
                    // by ref, ReadandSendAllSMS's finally closes the newest one.
                    MySqlCommand m = new MySqlCommand("select version()", conn);
                    m.ExecuteNonQuery();
                }
                catch
                {
                    conn = new MySqlConnection(fmServer.getConnectionString());
                    conn.Open();
                }
                string sends = "";
                string q = smsText.Replace("#", "");
                if (q.Trim() == "Ошибка")
                {
                    fmServer.AddToLogGSM("Ошибка выполнения команды");
                    return false;
                }
                // Pairs are taken up to the last two characters, which are added separately. For
                // example, "0A1B2C" runs the loop for i=0 and i=2 ("0A","1B") and then appends
                // "2C". Text shorter than two characters throws and returns false.
                for (int i = 0; i < q.Length - 3; i += 2)
                    sends += q.Substring(i, 2)+" ";
                sends += q.Substring(q.Length - 2, 2);
                sends = sends.Trim();
                string[] HexValuesSplit = sends.Split(' ');
                // Convert hex string to byte array.
                byte[] BArray = new byte[HexValuesSplit.Length];
                for (int i = 0; i < HexValuesSplit.Length; i++)
                {
                    // Convert the number expressed in base-16 to an integer.
                    BArray[i] = Convert.ToByte(HexValuesSplit[i], 16);
                }
                MySqlParameter p = new MySqlParameter("?pak", MySqlDbType.VarBinary);
                p.Value = BArray;
                LanviNo.LanviNo fms = new LanviNo.LanviNo();
                Terminal_Paket tp = new Terminal_Paket();
                if (!fms.Razbor(BArray, out tp))
                {
                    fmServer.AddToLogGSM("Ошибка разбора пакета");
                    return false;
                }
                string date = tp.Time.ToString(fmServer.DateTimeFormat);
                // The table name is built from the imei, one table per terminal. eventtime is the
                // decoded packet time inserted as a literal, while the raw bytes go in through the
                // parameter.
                string com = string.Format("insert into fm_p{0} (paket,eventtime) values(@pak,'{1}')", imei, date);
                MySqlCommand comm = new MySqlCommand(com, conn);
                comm.Parameters.Add(p);
                comm.Prepare();
                comm.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                fmServer.OnGSMError(e);
                return false;
            }
            return true;
        }

        private bool SendTR102Packet(string smsText, string imei, ref MySqlConnection conn)
        {
            return true;
        }


        /// <summary>
        /// Builds a comma-separated line from a plain-text TR151 SMS. Fewer than three
        /// CRLF-separated lines gives null. Exactly three lines sets only the emergence flag.
        /// Exactly five lines also fills the date, time, coordinates and fix status. Any other
        /// count keeps the defaults. Any parse error also gives null.
        /// </summary>
        private string parseTR151Simple(string smsText, string imei)
        {
            string result = null;
            try
            {
                string[] lines = Regex.Split(smsText, "\r\n");
                if (lines.Length < 3)
                    return null;
                string Emergence = "0";
                string Status = "1";
                string GPSDate = "000000";
                string GPSTime = "000000";
                string Latidute = "E0";
                string Longitude = "N0";
               

                string covoda = "0,0,0,0*0!";

                if (lines.Length == 3)
                {
                    if (lines[0].ToLower().Contains("emergence"))
                        Emergence = "5";
                }

                if (lines.Length == 5)
                {
                    // "emergence" anywhere in the first line, in any letter case, sets the flag to
                    // 5; otherwise it stays 0.
                    if (lines[0].ToLower().Contains("emergence"))
                        Emergence = "5";
                    DateTimeFormatInfo dtf = new DateTimeFormatInfo();
                    dtf.FullDateTimePattern = "yyyy/MM/dd hh:mm:ss";
                    DateTime dt = Convert.ToDateTime(lines[2], dtf);
                    GPSDate = dt.ToString("ddMMyy");
                    GPSTime = dt.ToString("hhmmss");
                   
                    // The fourth line is read as "first,second": the first value becomes Longitude
                    // and the second becomes Latidute. A line without a comma throws and the
                    // result is null.
                    string[] coordinates = lines[3].Split(',');
                    Latidute = coordinates[1];
                    Longitude = coordinates[0];

                    // Status is 2 when the fifth line says "GPS fixed" and stays 1 otherwise.
                    if (lines[4].Contains("GPS fixed"))
                        Status = "2";

                }
                // For example, a three-line emergence SMS gives "$" + imei +
                // ",5,1,000000,000000,E0,N0,0,0,0,0*0!".
                result = "$" + imei + "," +
                    Emergence + ","+
                    Status + ","+
                    GPSDate +","+
                    GPSTime+","+
                    Latidute + "," +
                    Longitude + "," +
                    covoda;
                    
            
            }
            catch (Exception ex)
            {
                fmServer.OnGSMError(ex);
                result = null;
            }
            return result;
        }

        private bool SendTR151Packet(string smsText, string imei, ref MySqlConnection conn)
        {
            return true;
        }


        private bool SendHitonPacket(string smsText, string imei, ref MySqlConnection conn, List<string> allData, SMS sms)
        {
           
            return true;
           
        }

        /// <summary>
        /// The first 54 hex characters are the header; its last two give the payload length in
        /// bytes, for example "1A" gives 26. The remaining hex pairs fill buffer, and a payload
        /// with more pairs than that length throws and returns false. The method fills
        /// tp.TerminalInfo and, depending on the flags, GPSData, GSMData and IOData.
        /// </summary>
        private bool parseBinaryHitonSMS(ref Terminal_Paket tp, string source)
        {
            bool result = true;
            int pos = 1;
            try
            {
                string header = source.Substring(0, 54);
                string data = source.Remove(0, 54);
                int length = Convert.ToInt32(header.Substring(header.Length - 2, 2), 16);
                byte[] buffer = new byte[length];
                int k = 0;
                for (int j = 0; j < data.Length; j += 2)
                {
                    string byteHex = data.Substring(j, 2);
                    buffer[k] = Convert.ToByte(byteHex, 16);
                    k++;
                }
                //parse data block
                int PAST = buffer[0]; //1 byte PAST 0x23
                // Each flag byte becomes an 8-character binary string, most significant bit first,
                // so index 0 is bit 7. For example, 0x05 becomes "00000101", which sets indices 5
                // and 7. The round trip through decimal text keeps the value unchanged.
                string Byte1 = Convert.ToString(Convert.ToByte(buffer[pos].ToString()), 2);//2 byte data blocks
                while (Byte1.Length < 8)
                    Byte1 = "0" + Byte1;
                bool Block2Length2 = Byte1[0] == '1';
                bool Block7LengthAndStatus8 = Byte1[1] == '1';
                bool Block5Info = Byte1[2] == '1';
                bool Block16Info = Byte1[3] == '1';
                bool Block17Info = Byte1[4] == '1';
                bool Block24Info = Byte1[5] == '1';
                bool Block32Info = Byte1[6] == '1';
                bool Block48Identifier = Byte1[7] == '1';

                pos = 2;
                Byte1 = Convert.ToString(Convert.ToByte(buffer[pos].ToString()), 2);//3 byte data blocks
                while (Byte1.Length < 8)
                    Byte1 = "0" + Byte1;
                bool ReasonCode1 = Byte1[0] == '1'; 
                bool ReasonCode2 = Byte1[1] == '1';
                bool Block21Info = Byte1[2] == '1';
                bool Block40Identifier = Byte1[3]=='1';
                bool ReasonCode3 = Byte1[4]=='1';
                bool ReasonCode4 = Byte1[5]=='1';
                bool BlockPeriodic = Byte1[6] == '1';
                bool BlockGPS = Byte1[7] == '1';

                pos = 3;
                Byte1 = Convert.ToString(Convert.ToByte(buffer[pos].ToString()), 2);//4 byte data blocks
                while (Byte1.Length < 8)
                    Byte1 = "0" + Byte1;
                // Only the low four bits of the fourth byte carry flags.
                bool Block9Info = Byte1[4] == '1';
                bool Block16New = Byte1[5] == '1';
                bool BlockChecksum16New = Byte1[6] == '1';
                bool BlockExtPower = Byte1[7] == '1';

                // Block data starts after the four header bytes. Each block advances pos before
                // reading, so pos ends on the last byte consumed.
                pos = 4;
                tp.TerminalInfo = new Terminal_Info();
                tp.TerminalInfo.State = -15;
                double dtemp;

                //block gps
                if (Block48Identifier)
                {
                    tp.GPSData = new GPS_Data();
                    pos += 1;
                    dtemp = Convert.ToDouble(buffer[pos].ToString("X2"));
                    pos++;
                    string s = buffer[pos].ToString("X2");
                    s += NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;
                    pos++;
                    s += buffer[pos].ToString("X2");//Разраб сказал что нет никакого деления для cекунд...
                    pos++;
                    s += buffer[pos].ToString("X2");
                    dtemp += Convert.ToDouble(s) / 60;
                    tp.GPSData.Latitude = dtemp;
                    pos += 1;
                    dtemp = Convert.ToDouble(buffer[pos].ToString("X2"));
                    pos++;
                    s = buffer[pos].ToString("X2");
                    s += NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;
                    pos++;
                    s += buffer[pos].ToString("X2");//Разраб сказал что нет никакого деления для cекунд...
                    pos++;
                    s += buffer[pos].ToString("X2");
                    dtemp += Convert.ToDouble(s) / 60;
                    tp.GPSData.Longitude = dtemp;
                    pos++;
                    string date = "";
                    date = buffer[pos].ToString("X2"); //GPS_Date.Day;
                    pos++;
                    date += "." + buffer[pos].ToString("X2"); //GPS_Date.Month;
                    pos++;
                    date += "." + buffer[pos].ToString("X2"); //GPS_Date.Year;
                    pos++;
                    date += " " + buffer[pos].ToString("X2"); //GPS_Date.Hour;
                    pos++;
                    date += ":" + buffer[pos].ToString("X2"); //GPS_Date.Minute;
                    pos++;
                    date += ":" + buffer[pos].ToString("X2"); //GPS_Date.Second;//gps data fin
                    pos++;

                    // Two BCD bytes are joined as one decimal number: 0x01,0x23 gives "0123",
                    // which is 123.
                    dtemp = Convert.ToDouble(buffer[pos].ToString("X2")+buffer[pos+1].ToString("X2"));
                    pos+=2;
                    tp.GPSData.Speed = dtemp;
                    dtemp = Convert.ToDouble(buffer[pos].ToString("X2")+buffer[pos+1].ToString("X2"));
                    pos+=2;
                    tp.GPSData.Direction = dtemp;

                    // the first byte flags
                    Byte1 = Convert.ToString(Convert.ToByte(buffer[pos].ToString()), 2);
                    while (Byte1.Length < 8)
                        Byte1 = "0" + Byte1;
                    // The low nibble of this flag byte selects ActionNumber. Values 8 to 15 give
                    // -1, which becomes 0 when PAST is 4.
                    switch (Convert.ToInt32(Byte1.Substring(4, 4), 2))
                    {
                        case 0: tp.TerminalInfo.ActionNumber = 1; break;
                        case 1:
                        case 2: tp.TerminalInfo.ActionNumber = 2; break;
                        case 3: tp.TerminalInfo.ActionNumber = 3; break;
                        case 4: tp.TerminalInfo.ActionNumber = 5; break;
                        case 5: tp.TerminalInfo.ActionNumber = 6; break;
                        case 6: tp.TerminalInfo.ActionNumber = 0; break;
                        case 7: tp.TerminalInfo.ActionNumber = 4; break;
                        default: tp.TerminalInfo.ActionNumber = -1; break;
                    }
                    pos++;

                    if (tp.TerminalInfo.ActionNumber == -1 && PAST == 4)
                        tp.TerminalInfo.ActionNumber = 0;
                    
                    tp.GSMData = new GSM_Data();
                    // The signal byte is read as is, and 99 is stored as 0. pos is not advanced
                    // past this byte.
                    tp.GSMData._GSMStrength = Convert.ToByte(buffer[pos].ToString());
                    if (tp.GSMData._GSMStrength == 99)
                        tp.GSMData._GSMStrength = 0;

                    tp.PakType = PaketType.PT_current;
                    tp.GPSData.State = GPSstate.GPS_valid;
                }
                // Only the lengths of the remaining blocks are handled here: each set flag skips
                // its block in this fixed order, so the final ExtPower read depends on every
                // earlier skip being right.
                if (Block32Info)
                    pos+=2;

                if (Block24Info)
                {
                    pos+=1;
                    tp.IOData = new IO_Data();
                    Byte1 = Convert.ToString(Convert.ToByte(buffer[pos].ToString()), 2);
                    while (Byte1.Length < 8)
                        Byte1 = "0" + Byte1;
                    if (Byte1[7] == '1')//зажигание
                        tp.IOData.setDigitInputValue(3, true);
                    if(Byte1[5]=='1')
                        tp.IOData.setDigitInputValue(4,true);
                    pos++;
                }

                // A counted block skips a count byte and then n six-byte entries; n = 2 skips 12
                // more.
                if (Block17Info)
                {
                    pos+=1;
                    pos+=1;
                    byte n = Convert.ToByte(buffer[pos].ToString());
                    pos = pos + (n * 6);
                }

                if (Block16Info)
                {
                    pos++;
                    pos++;
                    byte n = Convert.ToByte(buffer[pos].ToString());
                    pos = pos + (n * 6);
                }

                if (Block5Info)
                {
                    pos += 4;

                }

                if (Block7LengthAndStatus8)
                {
                    pos++;
                    pos++;
                    byte n = Convert.ToByte(buffer[pos].ToString());
                    pos = pos + (n * 6);
                }

                if (Block2Length2)
                    pos++;

                if (BlockGPS)
                    pos+=4;
                if (BlockPeriodic)
                    pos+=6;
                if (ReasonCode4)
                    pos+=2;
                if (ReasonCode3)
                    pos+=12;
                if (Block40Identifier)
                    pos+=2;
                if (Block21Info)
                    pos+=10;
                // This block's entries are eight bytes each, after three bytes that end on the
                // count.
                if (ReasonCode2)
                {
                    pos += 3;
                    byte n = Convert.ToByte(buffer[pos].ToString());
                    pos = pos + (n * 8);
                }

                if (ReasonCode1)
                {
                    pos+=2;
                }

                if (BlockExtPower)
                {
                    pos+=3;
                    // The raw byte is scaled by 0.12, so 100 becomes 12.0.
                    tp.TerminalInfo.ExtPower = buffer[pos] * 0.12;
                    
                }

                return true;
            }
            catch (Exception ex)
            {
                fmServer.OnGSMError(ex);
                fmServer.AddToLogGSM("Current Pos: " + pos.ToString());
                result = false;
            }
            return result;
        }
       
        /// <summary>
        /// Selects the storage, reads how many messages it holds, then reads each slot, identifies
        /// the sender's terminal class, dispatches to a handler and, with delete set, removes the
        /// slot. It returns false when the storage query fails or reports zero messages, and true
        /// once the loop has run.
        /// </summary>
        private bool ReadandSendAllSMS(SMS_Source SMSsource, bool delete)
        {
            MySqlConnection conn = null;
            try
            {
                string SMS_Text = "";
                string PhoneNumber = "";

                List<string> dt = new List<string>();

                try
                {
                    fmServer.AddToLogGSM("Чтение сообщений.");
                    switch (SMSsource)
                    {
                        // MEMORY uses the me string and SIM uses sm. Any other value sends
                        // nothing, leaving dt empty, so the method returns false below.
                        case SMS_Source.MEMORY:
                            if (!SendATCommand("AT" + cpms + "="+me, out dt, false))
                                return false;
                            break;
                        case SMS_Source.SIM:
                            if (!SendATCommand("AT" + cpms + "="+sm, out dt, false))
                                return false;
                            break;
                    }

                    int pos = -1;
                    for (int i = 0; i < dt.Count; i++)
                        if (dt[i].Contains(cpms+":"))
                            pos = i;
                    if (pos == -1)
                        return false;
                    fmServer.AddToLogGSM(dt[pos]);
                    // The first 7 characters ("+CPMS: ") are cut off and the first field is the
                    // used count. For example, "+CPMS: 3,30,3,30,3,30" gives 3. Zero returns
                    // before the database is opened.
                    string u = dt[pos].Substring(7, dt[pos].Length - 7);
                    string[] lines = u.Split(',');
                    int b = int.Parse(lines[0]);
                    fmServer.AddToLogGSM("Число сообщений: " + b.ToString());
                    if (b == 0)
                    {
                        return false;
                    }
                    conn = new MySqlConnection(fmServer.getConnectionString());
                    conn.Open();

                    // Slots 0 through b are read inclusively: b = 3 means four reads. A slot
                    // SMS_Read rejects is skipped without deletion.
                    for (int i = 0; i < b+1; i++)
                    {
                        try
                        {

                            List<string> allData = new List<string>();
                            SMS sms = null;
                            // With delete set, SMS_Read has already removed any slot that held no
                            // regular SMS.
                            if (SMS_Read(ref SMS_Text, out PhoneNumber, i, delete, out allData, out sms))
                            {
                                string imei = "";
                                fmObjectClassEnum terminaltype = CheckTerminalType(PhoneNumber, ref conn, out imei);
                                if ((SMS_Text != "") && (SMS_Text != null))
                                    fmServer.AddToLogGSM(string.Format("Phone: {0}, text: {1}", PhoneNumber, SMS_Text));
                                switch (terminaltype)
                                {
                                    case fmObjectClassEnum.OC_Fort300:
                                    case fmObjectClassEnum.OC_Fort200:
                                    case fmObjectClassEnum.OC_AT300:
                                    case fmObjectClassEnum.OC_AT200:
                                        SendFORT300Packet(SMS_Text, imei, ref conn);
                                        break;
                                    case fmObjectClassEnum.OC_TR102:
                                        SendTR102Packet(SMS_Text, imei, ref conn);
                                        break;
                                    case fmObjectClassEnum.OC_TR151:
                                        SendTR151Packet(SMS_Text, imei, ref conn);
                                        break;
                                    case fmObjectClassEnum.OC_Hiton:
                                        SendHitonPacket(SMS_Text, imei, ref conn, allData, sms);
                                        break;
                                    default:
                                        fmServer.AddToLogGSM("Неизвестный формат сообщения");
                                        break;
                                }
                                // A regular message is deleted after its handler runs, whatever
                                // the handler returned, and also when the sender is unknown.
                                if (delete)
                                    SendATCommand("AT" + cmgd + "=" + i.ToString(), out allData, false);
                            }
                        }
                        catch (Exception e) { fmServer.OnGSMError(e); }
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    fmServer.OnGSMError(ex);
                    return false;
                }
            }
            finally
            {
                // conn is null when the method returns before opening it, and may have been
                // replaced by SendFORT300Packet; any failure here is swallowed.
                try
                {
                    conn.Close();
                }
                catch { }
            }
        }

        /// <summary>
        /// A numeric command is wrapped with the password, so "1234" and "5" give "1234#5#"; any
        /// other text is sent as is. The message is valid for four days. Returns false when either
        /// AT step gets no reply.
        /// </summary>
        public bool SendFORT300Command(string phone, string password, string commandNum)
        {
            List<string> dt = new List<string>();
            SMS sms = new SMS();
            sms.Direction = SMSDirection.OUTGOING;
            sms.PhoneNumber = phone;    
            sms.ValidityPeriod = new TimeSpan(4, 0, 0, 0);
            int c = 0;
            if (int.TryParse(commandNum, out c))
                sms.Message = password + "#" + commandNum + "#";
            else
                sms.Message = commandNum;
            // Compose returns the PDU as hex text, which is typed after the CMGS prompt.
            string res = sms.Compose(SMS.SMSEncoding.UCS2);
            lock (portLock)
            {
                // Halving the hex length gives octets, and one leading octet is not counted in the
                // CMGS length, so 60 hex characters give "=29".
                if (!SendATCommand("AT" + cmgs + "=" + ((res.Length / 2) - 1).ToString(), out dt, false))
                    return false;
                if (!SendATCommand(res, out dt, true))
                    return false;
                // Resending cmgf restores the message-format setting after each send; its reply is
                // ignored.
                SendATCommand("AT" + cmgf, out dt, false);
                sendedSMS++;
            }
            return true;
        }

        /// <summary>
        /// Text longer than 70 characters is cut into 70-character parts, each sent as its own SMS:
        /// 150 characters become 70, 70 and 10. Exactly 70 characters stays one part. A failing
        /// part returns false; earlier parts are already sent and later ones are not.
        /// </summary>
        public bool SendSMS(string phone, string text)
        {
            List<string> dt = new List<string>();
            List<string> textlist = new List<string>();
            if (text.Length > 70)
            {
                while (text.Length > 70)
                {
                    string part = text.Substring(0, 70);
                    textlist.Add(part);
                    text = text.Remove(0, 70);
                }

                textlist.Add(text);
            }
            else
                textlist.Add(text);
            // The lock covers the whole loop, so a poll cannot run between the parts.
            lock (portLock)
            for (int i = 0; i < textlist.Count; i++)
            {
                SMS sms = new SMS();
                sms.Direction = SMSDirection.OUTGOING;
                sms.PhoneNumber = phone;
                sms.ValidityPeriod = new TimeSpan(4, 0, 0, 0);
                sms.Message = textlist[i];
                string res = sms.Compose(SMS.SMSEncoding.UCS2);
                if (!SendATCommand("AT"+cmgs+"=" + ((res.Length / 2) - 1).ToString(), out dt, false))
                    return false;

                if (!SendATCommand(res, out dt, true))
                    return false;
                SendATCommand("AT" + cmgf, out dt, false);
                sendedSMS++;
            }
            return true;
        }
        /// <summary>
        /// The timer is stopped so a long pass cannot overlap the next tick. ReadandSendAllSMS
        /// catches its own errors, so Start is reached again. Slots are deleted as they are
        /// handled.
        /// </summary>
        void pollTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            pollTimer.Stop();
            lock (portLock)
                ReadandSendAllSMS(Config.SMSSource, true);
            pollTimer.Start();
        }
    }
}
