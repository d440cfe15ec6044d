/*
 * Holds serializable data classes for one decoded device packet and a UDP client that talks to a
 * listener process on the loopback address. The packet data covers terminal state, GPS, GSM, I/O
 * channels and extension blocks such as CAN, counters, fuel sensors, RFID and mileage.
 * GisClient_FortListener's constructor starts a background receiver thread bound to the server
 * port, waits half a second, then sends a connect request. Commands, cancellations and reload
 * requests each go out as a separate datagram to the remote port. Incoming datagrams are parsed by
 * RazBor, which raises events on listener.Scrutiny and updates listener.IMEIs and the local
 * newIMEIs list.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Net;
using System.Threading;

namespace LanviNo
{
    /// <summary>
    /// One packet as a whole. Sub-blocks left null are absent from the packet. TerminalInfo is
    /// created along with the object, so it can be read without first creating it.
    /// </summary>
    [Serializable]
    public class Terminal_Paket
    {
        /// <summary>
        /// The PT_unknown and Unknown defaults mark a packet whose type and protocol have not been
        /// assigned yet.
        /// </summary>
        public PaketType PakType = PaketType.PT_unknown;
        public Protocol_Type ProtocolType = Protocol_Type.Unknown;
        public Terminal_Info TerminalInfo = new Terminal_Info();
        /// <summary>
        /// DateTime.MinValue means no packet time has been assigned. The time source defaults to
        /// the server.
        /// </summary>
        public DateTime Time = DateTime.MinValue;
        public Time_Source TimeSource = Time_Source.TS_server;
        public GPS_Data GPSData = null;
        public GSM_Data GSMData = null;
        public IO_Data IOData = null;
        public Extended_Data ExtendedData = null;
    }

    [Serializable]
    public class Terminal_Info
    {
        public String IMEI = "";
        public int ActionNumber = 0; // Порядковый номер
        public int State = 0;
        public double IntPower = 0;
        public double ExtPower = 0;
        public int CaseOpen = 0;
        public bool Restarted = false;
        public int RestartCount = 0;
        /// <summary>
        /// Has no initializer, so it starts as default(DateTime), the same value as
        /// DateTime.MinValue.
        /// </summary>
        public DateTime TerminalTime;
    };

    [Serializable]
    public class GPS_Data
    {
        public GPSsource Source = GPSsource.GPS;

        public double Latitude = 0;
        public double Longitude = 0;
        public double Speed = 0;
        public double Direction = 0;
        public double Altitude = 0;
        public byte VisibleSatellites = 0;
        public byte TrackedSatellites = 0;
        public GPSstate State = GPSstate.GPS_off;

        public bool gps_time = false;

        public double MDOP = 0;
        public double HDOP = 0;
        public double VDOP = 0;
        public double PDOP = 0;

        public double LastDistance = 0;
    }

    [Serializable]
    public class GSM_Data
    {
        public GSMstate State = GSMstate.GSM_unknown;
        public int Errors = 0;
        public int NetworkCode = 0;
        public int NumberSIM = 0;
        /// <summary>
        /// GSMStrength is a read-only integer view of this field. The cast truncates toward zero,
        /// so 17.9 reads as 17 and -3.7 as -3. Assign the strength through _GSMStrength.
        /// </summary>
        public double _GSMStrength = 0;
        public int GSMStrength
        {
            get { return (int) _GSMStrength; }
        }

        public int LAC = 0;
        public int CellID = 0;

        /// <summary>
        /// Unlike the IO_Data lists, this list starts null and must be created before cells are
        /// added.
        /// </summary>
        public List<CellIDinfo> Cells =
                null;
    };

    [Serializable]
    public class CellIDinfo
    {
        public int MCC = 0;
        public int MNC = 0;
        public int LAC = 0;
        public int CellID = 0;
        public int RSSI = 0;
    }

    /// <summary>
    /// Lookups scan a list and return the first entry whose UnitId matches. Entries added straight
    /// to the public lists can repeat an Id, and the getters then see only the first of them.
    /// </summary>
    [Serializable]
    public class IO_Data
    {
        public List<DigitUnitsData> Inputs =
                new List<DigitUnitsData>();
        public List<AnalogUnitsData> AnalogInputs =
                new List<AnalogUnitsData>();
        public List<DigitUnitsData> Outputs =
                new List<DigitUnitsData>();
        public List<AnalogUnitsData> ThermoInputs =
                new List<AnalogUnitsData>();

        /// <summary>
        /// The temperature of thermo input Id (1-Wire), or NaN when the packet has none.
        /// </summary>
        public double getThermoInputValue(int Id)
        {
            // Linear scan in list order. When two entries share an Id, the earlier one wins.
            foreach (AnalogUnitsData data in ThermoInputs)
                if (data.UnitId == Id)
                    return data.UnitData;
            return double.NaN;
        }

        /// <summary>
        /// Returns false both for an input that is off and for an Id with no entry, so the two
        /// cases can't be told apart here.
        /// </summary>
        public bool getDigitInputValue(int Id)
        {
            foreach (DigitUnitsData data in Inputs)
                if (data.UnitId == Id)
                    return data.UnitData;
            return false;
        }

        /// <summary>
        /// Same lookup as for inputs, over Outputs. This class has no setter for outputs, so
        /// entries reach the list only by adding to it directly.
        /// </summary>
        public bool getDigitOutputValue(int Id)
        {
            foreach (DigitUnitsData data in Outputs)
                if (data.UnitId == Id)
                    return data.UnitData;
            return false;
        }

        /// <summary>
        /// Changes the first entry with a matching Id in place and stops. A new entry is appended
        /// only when none matches, so repeated calls with the same Id never grow the list.
        /// </summary>
        public void setDigitInputValue(int Id, bool value)
        {
            foreach (DigitUnitsData data in Inputs)
                if (data.UnitId == Id)
                {
                    data.UnitData = value;
                    return;
                }
            DigitUnitsData newdata = new DigitUnitsData(Id, value);
            Inputs.Add(newdata);
        }

        /// <summary>
        /// An unknown Id gives 0 here but NaN in getThermoInputValue, so an absent analog input
        /// reads the same as a measured 0.
        /// </summary>
        public double getAnalogInputValue(int Id)
        {
            foreach (AnalogUnitsData data in AnalogInputs)
                if (data.UnitId == Id)
                    return data.UnitData;
            return 0;
        }

        /// <summary>
        /// Same update-or-append rule as setDigitInputValue, applied to AnalogInputs.
        /// </summary>
        public void setAnalogInputValue(int Id, double value)
        {
            foreach (AnalogUnitsData data in AnalogInputs)
                if (data.UnitId == Id)
                {
                    data.UnitData = value;
                    return;
                }
            AnalogUnitsData newdata = new AnalogUnitsData(Id, value);
            AnalogInputs.Add(newdata);
        }

    }

    /// <summary>
    /// A mutable pair of channel Id and state. The IO_Data setters change UnitData on the stored
    /// object, so any other reference to it sees the new value.
    /// </summary>
    [Serializable]
    public class DigitUnitsData
    {
        public int UnitId;
        public Boolean UnitData;

        public DigitUnitsData(int UId, Boolean UData)
        {
            UnitId = UId;
            UnitData = UData;
        }
    }

    [Serializable]
    public class AnalogUnitsData
    {
        public int UnitId;
        public double UnitData;

        public AnalogUnitsData(int UId, double UData)
        {
            UnitId = UId;
            UnitData = UData;
        }
    }

    /// <summary>
    /// Base of the extension blocks. No constructor here sets Extend_Type, so whoever creates a
    /// subclass must assign it to match.
    /// </summary>
    [Serializable]
    public class Extends
    {
        public ExtendType Extend_Type;
    }

    [Serializable]
    public class Extends_Counter : Extends
    {
        public Int32 CounterId = 0;
        public Int64 Value = 0;
    }

    [Serializable]
    public class Extends_CAN : Extends
    {
        public Int32 Speed = 0;
        public Int32 Gas = 0;
        public double FuelCounter = 0;
        public Int32 FuelTank = 0;
        public Int32 RPM = 0;
        public CAN_NagruzkaOsi NagruzkaOsi = null;
        public double MotoHoursCounter = 0;
        public double Probeg = 0;
        public Int32 Temp = -40;

        /// <summary>
        /// The fuel level (%) of tank BakNumber, or -1 when there is none. The CAN block carries one tank.
        /// </summary>
        public double getCANfuel(int BakNumber)
        {
            // Only tank 1 maps to FuelTank. Every other number, including 0, gives -1.
            if (BakNumber == 1) return FuelTank;
            return -1;
        }

        /// <summary>
        /// The load on axle OsNumber, or 0 when the block carries no load for that axle.
        /// </summary>
        public double getCANnagruzkaOsi(int OsNumber)
        {
            // Needs both a non-null load block and a matching axle number. Only one
            // CAN_NagruzkaOsi is held, so only one axle can report a load.
            if (NagruzkaOsi != null && NagruzkaOsi.AxisNumb == OsNumber) return NagruzkaOsi.Weight;
            return 0;
        }

        /// <summary>
        /// Builds a fixed-order decimal string from the CAN fields. Each value is clamped or scaled
        /// and rounded, left-padded with zeros to its width, then appended. Clamping writes back
        /// into Speed, Gas, FuelTank and RPM, so calling this changes the object. Padding only adds
        /// zeros and never cuts digits off. Any exception gives an empty string instead of a
        /// partial one.
        /// </summary>
        internal String getCANstringFMS()
        {
            try
            {
                String outStr = "";
                String sOutStr = "";
                Int64 int64value = 0;
                int intvalue = 0;
                // Speed is clamped to 0..255 and padded to three digits, and a leading "0" makes a
                // four-character field. For example, 87 becomes "0087" and 300 becomes "0255".
                if (Speed > 255) Speed = 255;
                if (Speed < 0) Speed = 0;
                sOutStr = Speed.ToString();
                while (sOutStr.Length < 3) sOutStr = "0" + sOutStr;
                outStr = "0" + sOutStr;

                // Gas uses the same clamp and format as speed. A value of -5 is written back as 0
                // and appended as "0000".
                if (Gas > 255) Gas = 255;
                if (Gas < 0) Gas = 0;
                sOutStr = Gas.ToString();
                while (sOutStr.Length < 3) sOutStr = "0" + sOutStr;
                outStr = outStr + "0" + sOutStr;

                // The fuel counter keeps one decimal by scaling by 10 before rounding. For
                // example, 56.7 gives 567, padded to "00000000567". A value needing more than 11
                // digits makes the whole string longer.
                int64value = (Int64)Math.Round(FuelCounter * 10);
                sOutStr = int64value.ToString();
                while (sOutStr.Length < 11) sOutStr = "0" + sOutStr;
                sOutStr.Insert(10, "F");
                outStr += sOutStr;

                // The tank level gets the same 0..255 clamp and four-character format as speed.
                if (FuelTank > 255) FuelTank = 255;
                if (FuelTank < 0) FuelTank = 0;
                sOutStr = FuelTank.ToString();
                while (sOutStr.Length < 3) sOutStr = "0" + sOutStr;
                outStr = outStr + "0" + sOutStr;

                // RPM is clamped to 0..9999 and padded to four digits without an extra leading
                // zero, so 850 becomes "0850".
                if (RPM > 9999) RPM = 9999;
                if (RPM < 0) RPM = 0;
                sOutStr = RPM.ToString();
                while (sOutStr.Length < 4) sOutStr = "0" + sOutStr;
                outStr += sOutStr;

                // Writes "0", then the axle number and the overlap count unpadded, then the weight
                // scaled by 10 and padded to six digits. With the defaults 1 and 2 and a Weight of
                // 3.5, this appends "012000035".
                if (NagruzkaOsi != null)
                {
                    outStr = outStr + "0" + NagruzkaOsi.AxisNumb.ToString();
                    outStr += NagruzkaOsi.OverlapCount.ToString();
                    intvalue = (int)(Math.Round(NagruzkaOsi.Weight * 10));
                    sOutStr = intvalue.ToString();
                    while (sOutStr.Length < 6)
                        sOutStr = "0" + sOutStr;
                    sOutStr.Insert(5, "F");
                    outStr += sOutStr;
                }
                else
                {
                    outStr += "0000000000";
                }

                // Motor hours keep two decimals by scaling by 100. For example, 1234.56 becomes
                // 123456, padded to "00000123456".
                int64value = (Int64)Math.Round(MotoHoursCounter * 100);
                sOutStr = int64value.ToString();
                while (sOutStr.Length < 11) sOutStr = "0" + sOutStr;
                sOutStr.Insert(9, "F");
                outStr += sOutStr;

                // Mileage uses the same ×100 scaling and 11-digit padding as motor hours.
                int64value = (Int64)Math.Round(Probeg * 100);
                sOutStr = int64value.ToString();
                while (sOutStr.Length < 11) sOutStr = "0" + sOutStr;
                sOutStr.Insert(9, "F");
                outStr += sOutStr;

                outStr += "0C000000";
                // Temperature is a sign letter followed by three digits of the magnitude, clamped
                // to 255. So 25 gives "C025" and -40 gives "E040". Because the test is strictly
                // greater than 0, zero takes the "E" branch and gives "E000".
                int abstemp = Math.Abs(Temp);
                if (abstemp > 255) abstemp = 255;
                if (Temp > 0) outStr += "C"; else outStr += "E";
                sOutStr = abstemp.ToString();
                while (sOutStr.Length < 3)
                {
                    sOutStr = "0" + sOutStr;
                }
                outStr += sOutStr;
                return outStr;
            }
            catch
            {
                return "";
            }
        }
    }

    [Serializable]
    public class CAN_NagruzkaOsi
    {
        public Int32 AxisNumb = 1;
        public Int32 OverlapCount = 2;
        public double Weight = 0;
    }

    [Serializable]
    public class Extends_DUTstrelaD232 : Extends
    {
        public Int32 DUTId = 0;
        public Int32 Temp = 0;
        public Int32 Value = 0;
        public Int32 Freq = 0;
    }

    [Serializable]
    public class Extends_RFID1 : Extends
    {
        public Int64 RFID = 0;
    }

    [Serializable]
    public class Extends_Probeg : Extends
    {
        public double AllProbeg = 0;
        public double DayProbeg = 0;
    }

    /// <summary>
    /// Talks to a listener process over UDP on 127.0.0.1. Requests go to remotePort through a fresh
    /// UdpClient per call, and replies arrive on GisServPort. Every error path and every incoming
    /// event goes through listener.Scrutiny, so listener must be assigned before a send fails or a
    /// datagram arrives.
    /// </summary>
    public class GisClient_FortListener
    {        
        private IPAddress remoteIPAddress;
        private Int32 remotePort;
        /// <summary>
        /// Static, so it is shared by all instances, and a later instance overwrites it. The
        /// constructor sets it before starting the thread that binds to it.
        /// </summary>
        private static Int32 GisServPort;

        public Listener listener;
        public Boolean Connected = false;

        Thread trec=null;

        /// <summary>
        /// 15-character IMEI strings taken from incoming requests, newest at index 0. Written by
        /// the receiver thread inside RazBor.
        /// </summary>
        public List<string> newIMEIs = new List<string>();

        //start
        public GisClient_FortListener(int RemPort,int ServPort)
        {
            this.remoteIPAddress = IPAddress.Parse("127.0.0.1");
            this.remotePort = RemPort;            
            GisServPort = ServPort;            
            trec = new Thread(this.Receiver);
            trec.IsBackground = true;
            trec.Start();            
            System.Threading.Thread.Sleep(500);
            ConnectToListener();
        }

        /// <summary>
        /// Frames an 11-byte command: a 0x0d start byte, the terminal number big-endian in bytes 1
        /// to 8, the command byte, and 0x1C at the end. For example, num 0x0102 with Kom 7 gives 0D
        /// 00 00 00 00 00 00 01 02 07 1C.
        /// </summary>
        public void SendKom(Int64 num, byte Kom)
        {
            Byte[] bbuf = new Byte[11];
            bbuf[0] = 0x0d;
            bbuf[1] = (byte)(num >> 56);
            bbuf[2] = (byte)(num >> 48);
            bbuf[3] = (byte)(num >> 40);
            bbuf[4] = (byte)(num >> 32);
            bbuf[5] = (byte)(num >> 24);
            bbuf[6] = (byte)(num >> 16);
            bbuf[7] = (byte)(num >> 8);
            bbuf[8] = (byte)num;
            bbuf[9] = Kom;
            bbuf[10] = 0x1C;
            
            // Uses a new socket for each send and closes it in finally. A send error is passed to
            // Scrutiny instead of being thrown to the caller.
            UdpClient client = new UdpClient();
            IPEndPoint ep = new IPEndPoint(remoteIPAddress, remotePort);
            try
            {
                client.Send(bbuf, 11, ep);
            }
            catch (Exception ex)
            {
                if (listener.Scrutiny != null)
                    listener.Scrutiny.goErrorEvent(ex);
            }
            finally
            {
                client.Close();
            }
        }

        public void SendKom(Int64 num, String Kom)
        {
            // Builds "$", eight '0' characters, "$" and the text, then overwrites characters 1 to
            // 8 with the big-endian terminal number. The datagram is therefore 10 bytes plus the
            // text length. Convert.ToByte throws OverflowException for a character above 255, and
            // because the conversion runs before the try, that exception reaches the caller.
            String outstr = "$00000000$" + Kom;
            Byte[] bbuf = new Byte[outstr.Length];
            for (int i = 0; i < outstr.Length; i++)
                bbuf[i] = Convert.ToByte(outstr[i]);
            bbuf[1] = (byte)(num >> 56);
            bbuf[2] = (byte)(num >> 48);
            bbuf[3] = (byte)(num >> 40);
            bbuf[4] = (byte)(num >> 32);
            bbuf[5] = (byte)(num >> 24);
            bbuf[6] = (byte)(num >> 16);
            bbuf[7] = (byte)(num >> 8);
            bbuf[8] = (byte)num;
            UdpClient client = new UdpClient();
            IPEndPoint ep = new IPEndPoint(remoteIPAddress, remotePort);
            try
            {
                client.Send(bbuf, outstr.Length, ep);
            }
            catch (Exception ex)
            {
                if (listener.Scrutiny != null)
                    listener.Scrutiny.goErrorEvent(ex);
            }
            finally
            {
                client.Close();
            }
        }

        /// <summary>
        /// отменить все невыполненные комманды для данного объекта
        /// </summary>
        /// <param name="num"></param>
        public void CancelKom(Int64 num)
        {
            // Same 11-byte layout as the byte form of SendKom, but with 0x3D in the start, command
            // and end positions.
            Byte[] bbuf = new Byte[11];
            bbuf[0] = 0x3D;
            bbuf[1] = (byte)(num >> 56);
            bbuf[2] = (byte)(num >> 48);
            bbuf[3] = (byte)(num >> 40);
            bbuf[4] = (byte)(num >> 32);
            bbuf[5] = (byte)(num >> 24);
            bbuf[6] = (byte)(num >> 16);
            bbuf[7] = (byte)(num >> 8);
            bbuf[8] = (byte)num;
            bbuf[9] = 0x3D;
            bbuf[10] = 0x3D;

            UdpClient client = new UdpClient();
            IPEndPoint ep = new IPEndPoint(remoteIPAddress, remotePort);
            try
            {
                client.Send(bbuf, 11, ep);
            }
            catch (Exception ex)
            {
                if (listener.Scrutiny != null)
                    listener.Scrutiny.goErrorEvent(ex);
            }
            finally
            {
                client.Close();
            }
        }

        public void ConnectToListener()
        {
            // подключиться для приема сообщений
            Byte[] bbuf = new Byte[2];
            // A two-byte request, 0x1E followed by the 0x1C end byte. RazBor's 0x0e case handles
            // the connect result.
            bbuf[0] = 0x1E;
            bbuf[1] = 0x1C;

            UdpClient client = new UdpClient();
            IPEndPoint ep = new IPEndPoint(remoteIPAddress, remotePort);
            try
            {
                client.Send(bbuf, 2, ep);
            }
            catch (Exception ex)
            {
                if (listener.Scrutiny != null)
                    listener.Scrutiny.goErrorEvent(ex);
            }
            finally
            {
                client.Close();
            }
        }

        public void ReloadListener()
        {
            // передать все запросы на параметры объектов
            Byte[] bbuf = new Byte[2];
            // A two-byte request, 0x05 followed by the 0x1C end byte. It is sent the same way as
            // the other requests.
            bbuf[0] = 0x05;
            bbuf[1] = 0x1C;

            UdpClient client = new UdpClient();
            IPEndPoint ep = new IPEndPoint(remoteIPAddress, remotePort);
            try
            {
              
                client.Send(bbuf, 2, ep);
            }
            catch (Exception ex)
            {
                if (listener.Scrutiny != null)
                    listener.Scrutiny.goErrorEvent(ex);
            }
            finally
            {
                client.Close();
            }
        }
        //main
        public void Receiver()
        {
            // Runs on the background thread for the life of the client. If binding to GisServPort
            // on loopback fails, for example because the port is taken, the error is reported and
            // the thread ends with nothing listening. Otherwise it blocks on Receive and hands
            // each datagram to RazBor in turn. An exception from Receive ends the loop for good,
            // while errors inside RazBor are caught there and don't stop it.
            UdpClient Udpmain = null;
            IPEndPoint endPoint = null;
            try
            {
                Udpmain = new UdpClient(new IPEndPoint(IPAddress.Loopback, GisServPort));
            }
            catch (Exception ex)
            {
                if (listener.Scrutiny != null)
                    listener.Scrutiny.goErrorEvent(ex);
                return;
            }
            try
            {
                while (true)
                {
                    Byte[] inbuf = Udpmain.Receive(ref endPoint);
                    RazBor(inbuf);
                }
            }
            catch (Exception ex)
            {
                if (listener.Scrutiny != null)
                    listener.Scrutiny.goErrorEvent(ex);
            }
        }

        public void RazBor(byte[] data)
        {
            // Walks a datagram as a series of records, each chosen by the byte at inbi. inbp
            // counts consumed bytes. Records with no case are skipped one byte at a time, and a
            // 0x24 record ends parsing of the datagram. The loop runs only while at least two
            // bytes remain, so a lone trailing byte is never examined.
            int inbSize = data.Length;
            try
            {
                if (inbSize > 0)
                {
                    int ie = inbSize;
                    int inbp = 0;
                    int inbi = 0;
                    while (inbp < ie - 1)
                    {
                        switch (data[inbi])
                        {
                            case 0x0e:
                                // connect to server result
                                if (ie - inbp < 2)
                                {
                                    if (ie - inbp > 1)
                                    {
                                        inbi++;
                                    }
                                    else
                                    {
                                        break;
                                    }
                                    break;
                                }
                                // A two-byte record. Status 0x01 means the connection succeeded
                                // and is followed by a 100 ms pause. Any other status is reported
                                // as an error.
                                inbi++;
                                if (data[inbi] == 0x01)
                                {
                                    System.Threading.Thread.Sleep(100);
                                }
                                else
                                {
                                    if (listener.Scrutiny != null)
                                        listener.Scrutiny.goErrorEvent(new Exception("Listener NOT Work!"));
                                }
                                inbi++;
                                inbp += 2;
                                break;
                            case 0x0C:
                                // new connections
                                if (ie - inbp < 10)
                                {
                                    if (ie - inbp > 1)
                                    {
                                        inbi++;
                                    }
                                    else
                                    {
                                        break;
                                    }
                                    break;
                                }
                                // A 10-byte record: the type byte, the terminal number big-endian
                                // in bytes 1 to 8, and a closing byte that must repeat the type.
                                // Only then is the connect event raised and the number added to
                                // listener.IMEIs.
                                Byte[] IMEI = new Byte[10];
                                Array.Copy(data, inbi, IMEI, 0, 10);
                                Int64 terminalNumber = 0;
                                // For example, 0C 00 00 00 00 00 00 30 39 0C gives terminal number
                                // 12345.
                                terminalNumber = ((Int64)IMEI[1] << 56) + ((Int64)IMEI[2] << 48) + ((Int64)IMEI[3] << 40) + ((Int64)IMEI[4] << 32) +
                                  ((Int64)IMEI[5] << 24) + ((Int64)IMEI[6] << 16) + ((Int64)IMEI[7] << 8) + IMEI[8];
                                if (IMEI[9] == 0x0c)
                                {
                                    if (listener.Scrutiny != null)
                                        listener.Scrutiny.goTerminalConnected(terminalNumber);
                                    if (listener.Scrutiny != null)
                                        listener.IMEIs.Add(terminalNumber);
                                }
                                inbi += 10;
                                inbp += 10;
                                break;
                            case 0x0D:
                                // disconnect
                                if (ie - inbp < 10)
                                {
                                    if (ie - inbp > 1)
                                    {
                                        inbi++;
                                    }
                                    else
                                    {
                                        break;
                                    }
                                    break;
                                }
                                // Same 10-byte layout as a connect record. A matching closing byte
                                // raises the disconnect event and removes the number from
                                // listener.IMEIs.
                                Byte[] DiscIMEI = new Byte[10];
                                Array.Copy(data, inbi,DiscIMEI,0, 10);
                                terminalNumber = 0;
                                terminalNumber = ((Int64)DiscIMEI[1] << 56) + ((Int64)DiscIMEI[2] << 48) + ((Int64)DiscIMEI[3] << 40) + ((Int64)DiscIMEI[4] << 32) +
                                  ((Int64)DiscIMEI[5] << 24) + ((Int64)DiscIMEI[6] << 16) + ((Int64)DiscIMEI[7] << 8) + DiscIMEI[8];
                                if (DiscIMEI[9] == 0x0D)
                                {
                                    if (listener.Scrutiny != null)
                                        listener.Scrutiny.goTerminalDisconnected(terminalNumber);
                                    if (listener.Scrutiny != null)
                                        listener.IMEIs.Remove(terminalNumber);
                                }
                                inbi += 10;
                                inbp += 10;
                                break;
                            case 0x3C:
                                // kom 
                                if (ie - inbp < 10)
                                {
                                    if (ie - inbp > 1)
                                    {
                                        inbi++;
                                    }
                                    else
                                    {
                                        break;
                                    }
                                    break;
                                }
                                // Same 10-byte layout again. A matching closing byte only raises
                                // the command-sent event; no list changes.
                                Byte[] SendedIMEI = new Byte[10];
                                Array.Copy(data, inbi, SendedIMEI, 0, 10);
                                Int64 sentTerminalNumber = 0;
                                sentTerminalNumber = ((Int64)SendedIMEI[1] << 56) + ((Int64)SendedIMEI[2] << 48) + ((Int64)SendedIMEI[3] << 40) + ((Int64)SendedIMEI[4] << 32) +
                                  ((Int64)SendedIMEI[5] << 24) + ((Int64)SendedIMEI[6] << 16) + ((Int64)SendedIMEI[7] << 8) + SendedIMEI[8];
                                if (SendedIMEI[9] == 0x3C)
                                {
                                    if (listener.Scrutiny != null)
                                        listener.Scrutiny.goTerminalSendedKom(sentTerminalNumber);
                                }
                                inbi += 10;
                                inbp += 10;
                                break;
                            case 0x24:
                                // new imei
                                inbi++;
                                inbp++;
                                if (data[inbi]==0x44)
                                {
                                    // команда на очистку списка новых imei
                                    try
                                    {
                                        // Entries are inserted at index 0, so removing the last
                                        // one drops the oldest request.
                                        if (newIMEIs.Count > 0)
                                            newIMEIs.RemoveAt(newIMEIs.Count - 1);
                                    }
                                    catch { }
                                    return;
                                }
                                if (inbSize >= 12)
                                {
                                    // A text record has 0x24 at offsets 9 and 12 from inbi. The
                                    // terminal number sits at offsets 1 to 8 and a big-endian
                                    // 16-bit length at offsets 10 and 11. Characters are read from
                                    // offset 13 up to offset TextSize, stopping at the end of the
                                    // datagram. For example, TextSize 15 takes offsets 13 to 15,
                                    // three characters.
                                    if ((data[inbi + 9] == 0x24) && (data[inbi + 12] == 0x24))
                                    {
                                        // высланный текст
                                        int TextSize = (data[inbi + 10] << 8) + data[inbi + 11];
                                        String Zapros = "";
                                        int j = inbi + 13;
                                        while (j <= inbi + TextSize && j < inbSize)
                                        {
                                            Zapros = Zapros + Convert.ToChar(data[j]);
                                            j++;
                                        }
                                        Int64 SendedTextIMEI = 0;
                                        SendedTextIMEI = ((Int64)data[inbi + 1] << 56) + ((Int64)data[inbi + 2] << 48) + ((Int64)data[inbi + 3] << 40) + ((Int64)data[inbi + 4] << 32) +
                                          ((Int64)data[inbi + 5] << 24) + ((Int64)data[inbi + 6] << 16) + ((Int64)data[inbi + 7] << 8) + data[inbi + 8];
                                        if (listener.Scrutiny != null)
                                            listener.Scrutiny.goTerminalSendedText(SendedTextIMEI,Zapros);
                                    }
                                    else
                                    {
                                        // это запрос на новый IMEI
                                        String newIMEI = "";
                                        for (int j = 1; j <= 15; j++)
                                        {
                                            newIMEI = newIMEI + Convert.ToChar(data[j]);
                                        }
                                        // если его еще нет в списке, то вставить
                                        if (!newIMEIs.Contains(newIMEI)) newIMEIs.Insert(0, newIMEI);
                                        inbi += 15;
                                        inbp += 15;
                                    }

                                }
                                return;
                            default:
                                // A byte that starts no known record is skipped on its own, and
                                // the scan resumes at the next byte.
                                inbi = inbi + 1;
                                inbp = inbp + 1;
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                if (listener.Scrutiny != null)
                    listener.Scrutiny.goErrorEvent(ex);
            }
        }
    }
}
