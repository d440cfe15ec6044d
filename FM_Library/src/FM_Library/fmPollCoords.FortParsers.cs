/*
 * Turns decoded terminal packets into stored track points and object status, and fills SMS text
 * templates from a packet's readings. Each parse*Coord method handles one terminal family along
 * the same path. It fetches the polled object by IMEI, builds a three-digit coordinate type,
 * encodes the packet to bytes and inserts a row into that IMEI's table, then reads back the new
 * row id. It then optionally sends values to 1C, updates polling data, and combines sensor and
 * geofeature priorities into the object's status. The MySQL connection travels by ref through
 * every step, so a connection reopened in one step replaces the caller's and is reused by the
 * sensor and feature checks. The connect and disconnect handlers forward terminal link events to
 * the object's GSM sensors.
 */
using System;
using System.Net.Sockets;
using System.Globalization;
using System.Data.SqlClient;
using LanviNo;
using MySql.Data.MySqlClient;
using System.Windows;

namespace FM_Library
{
    public partial class fmPollCoords
    {
        #region Методы

        /// <summary>
        /// Replaces placeholders in text with packet values: %anN with calibrated analog readings,
        /// %digN and %outN with digital input and output states, %addr with the address of the fix
        /// and %spd with the speed. When the packet carries no I/O data the text is returned
        /// unchanged, so %addr and %spd are not filled either. The connection is passed by ref
        /// because the address lookup uses it.
        /// </summary>
        private string getSMSVals(string text, Terminal_Paket tp, fmObject obj, ref MySqlConnection conn)
        {
            if (tp.IOData == null)
                return text;
            #region Аналоговые входы
            // Indices run from the highest analog number down to 1 so that longer placeholders are
            // replaced before their prefixes. With 12 inputs, "%an12" is handled before "%an1"; in
            // the other order, "%an1" would consume the start of "%an12" and leave a stray "2"
            // after the value.
            int i = obj.getAnalogCount;
            while (i >= 1)
            {
                if (text.Contains("%an" + i.ToString()))
                {
                    // The raw reading for input i is taken first; the loop below then passes it
                    // through the calibration of each matching sensor.
                    double voltage = tp.IOData.getAnalogInputValue(i);
                    int j = 0;
                    // Every sensor whose SensorId equals the input number applies its calibration
                    // to the current value. Two matching sensors would therefore chain their
                    // calibrations, and an input with no matching sensor keeps its raw reading.
                    while (j < obj.Sensors.Count)
                    {
                        if (obj.Sensors[j].SensorId == i)
                        {
                            voltage = ((fmAnalogSensor)obj.Sensors[j]).getCalibrValue(voltage);
                        }
                        j++;
                    }
                    // Replace substitutes every occurrence, so a placeholder repeated in the
                    // template gets the same value each time.
                    text = text.Replace("%an" + i.ToString(), fmUtils.doubleToStr(voltage, 2));
                }
                --i;
            }
            #endregion
            #region Дискретные входы
            // Digital inputs are scanned from 10 down to 0 for the same prefix reason: "%dig10"
            // must be replaced before "%dig1" can match its first characters. Indices above 10 are
            // never substituted.
            i = 10;
            while (i >= 0)
            {
                if (text.Contains("%dig" + i.ToString()))
                {
                    bool active = tp.IOData.getDigitInputValue(i);
                    // The state is written as the Russian word for "inactive", switched to the
                    // word for "active" when the input is set.
                    string ret = "Неактивен";
                    if (active) ret = "Активен";
                    text = text.Replace("%dig" + i.ToString(), ret);
                }
                --i;
            }
            #endregion
            #region Дискретные выходы
            // Outputs use the same 10-to-0 order and the same two words as the digital inputs.
            i = 10;
            while (i >= 0)
            {
                if (text.Contains("%out" + i.ToString()))
                {
                    bool active = tp.IOData.getDigitOutputValue(i);
                    string ret = "Неактивен";
                    if (active) ret = "Активен";
                    text = text.Replace("%out" + i.ToString(), ret);
                }
                --i;
            }
            #endregion
            #region Адрес
            if (text.Contains("%addr"))
            {
                // The address stays the Russian "not determined" when the packet has no GPS data
                // or its fix is not GPS_valid, so no lookup is made for an invalid position.
                string addr = "Не определен";
                FM_Address GetAddr = new FM_Address();
                if (tp.GPSData != null && tp.GPSData.State == GPSstate.GPS_valid)
                {
                    // Longitude is passed before latitude, and obj.GroupId is passed in two
                    // argument positions.
                    addr = GetAddr.GetAddress(ref conn, tp.GPSData.Longitude, tp.GPSData.Latitude, obj.GroupId, true, obj.GroupId);
                }

                text = text.Replace("%addr", addr);
            }
            #endregion
            #region Скорость
            if (text.Contains("%spd"))
            {
                // Speed is reported as 0 rather than the stored value when there is no valid fix.
                double speed = 0;
                if (tp.GPSData != null && tp.GPSData.State == GPSstate.GPS_valid)
                {
                    speed = tp.GPSData.Speed;
                }

                text = text.Replace("%spd", fmUtils.doubleToStr(speed, 1));
            }
            #endregion
            return text;
        }

        /// <summary>
        /// Looks up the object polled under this IMEI and returns quietly when it is unknown or
        /// hasGSMSensor() returns 0. Otherwise each sensor of type ST_GSM is told that the terminal
        /// disconnected, and other sensor types are not touched.
        /// </summary>
        public void onTerminalDisconnect(string IMEI)
        {
            fmObject obj = PollingInfo.getObject(IMEI);
            if (obj == null)
                return;
            if (obj.hasGSMSensor() == 0)
                return;
            for (int i = 0; i < obj.Sensors.Count; i++)
            {
                if (obj.Sensors[i].SensorType == fmSensorTypeEnum.ST_GSM)
                {
                    ((fmGSMSensor)obj.Sensors[i]).onDisconnectingTerminal(obj);
                }
            }
        }

        /// <summary>
        /// Mirrors onTerminalDisconnect for a new connection. It performs the same lookup and GSM
        /// filter, but each GSM sensor receives onConnectTerminal instead.
        /// </summary>
        public void onTerminalConnect(string IMEI)
        {
            fmObject obj = PollingInfo.getObject(IMEI);
            if (obj == null)
                return;
            if (obj.hasGSMSensor() == 0)
                return;
            for (int i = 0; i < obj.Sensors.Count; i++)
            {
                if (obj.Sensors[i].SensorType == fmSensorTypeEnum.ST_GSM)
                {
                    ((fmGSMSensor)obj.Sensors[i]).onConnectTerminal(obj);
                }
            }
        }

        /// <summary>
        /// Stores one Fort300 packet and updates the object's state. Unlike the other parsers, it
        /// writes progress messages when fmServer.extendedLog is set and keeps the insert query
        /// text so a failure can log it. Any exception is caught below and passed to
        /// fmServer.OnError, so nothing propagates to the caller; this includes a failed cast when
        /// the IMEI maps to another object type.
        /// </summary>
        private void parseFort300Coord(Terminal_Paket tp, string EventTime, string IMEI, ref MySqlConnection conn)
        {
            #region Инициализация "Абстрактных" переменных

            // Holds the insert query once it is built. It stays empty for failures before that
            // point, so the error log then receives an empty line.
            string add5 = "";
            #endregion
            #region Тип координат
            try
            {
                fmFort300 obj = (fmFort300)PollingInfo.getObject(IMEI);
                // The first digit of the coordinate type is 1 only when GPS data exists and its
                // state is GPS_valid.
                int satFix = 0;				// -------1-Если координаты с признаком "с координатами"-----
                if (tp.GPSData != null && tp.GPSData.State == GPSstate.GPS_valid)
                {
                    satFix = 1;
                }
                else
                    satFix = 0;
                // The second digit is 1 for black-box (resent) packets and 0 for current ones; any
                // other packet type also leaves it at 0.
                int dataIsOld = 0;			// -------2-Если координаты с признаком "перепосланные"-------
                if (tp.PakType == PaketType.PT_current) dataIsOld = 0;
                if (tp.PakType == PaketType.PT_BlackBox) dataIsOld = 1;

                // The third digit comes from coordBinding, which receives the packet by ref and
                // may change it before the coordinates are read below.
                int bindReason = (int)this.coordBinding(ref tp, IMEI, obj); // 3- координаты были парисваны объекту по усл
                // The object passes through a base-typed variable and is cast back. The same
                // pattern appears around getSensorsPriority, which takes an fmObject by ref.
                fmObject o = obj;
                obj = (fmFort300)o;
                string Lat = "0";
                string Lon = "0";
                if (tp.GPSData != null)
                {
                    // The en-US culture makes the decimal separator a dot, as the SQL text
                    // requires. "##0.########" keeps at least one integer digit and up to eight
                    // decimals, so 55.123456789 becomes "55.12345679" and 0 becomes "0". Without
                    // GPS data, both values stay "0".
                    Lat = tp.GPSData.Latitude.ToString("##0.########", new System.Globalization.CultureInfo("en-US"));
                    Lon = tp.GPSData.Longitude.ToString("##0.########", new System.Globalization.CultureInfo("en-US"));
                }

                MySqlParameter pak = new MySqlParameter("?pak", MySqlDbType.VarBinary);
                byte[] packetbytes = null;
                // When the packet cannot be encoded to bytes, the method logs and returns before
                // any insert. Neither the polling data nor the status is updated for that packet.
                if (!this.PacketParser.TranZcoding(tp, out packetbytes))
                {
                    fmServer.AddToLog("Ошибка конвертации пакета");
                    return;
                }
                pak.Value = packetbytes;
                MySqlParameter evTime = new MySqlParameter("?eventtime", EventTime);
                // The three digits are joined without separators. A valid fix from the black box
                // with binding reason 2 gives "112".
                string coordType = String.Format("{0}{1}{2}", satFix, dataIsOld, bindReason);
                string queryStr = "insert into `fm_t{0}` (paket,eventtime,coordtype,lat,lon) values(@pak,@eventtime,'{1}',{2},{3})";
                // The table name is fm_t plus the IMEI, with backticks doubled so the identifier
                // quoting stays intact: IMEI 356 gives `fm_t356`. The coordinate type, latitude
                // and longitude are written into the text, while the packet bytes and event time
                // are bound as parameters.
                queryStr = String.Format(queryStr, IMEI.Replace("`", "``"), coordType, Lat, Lon);
                try
                {
                    // A cheap query probes the connection. On any failure, a fresh connection is
                    // built from fmServer.getConnectionString() and opened. Because conn is by
                    // ref, the caller and every later step in this method receive the new
                    // connection.
                    MySqlCommand testComm = new MySqlCommand("select version()", conn);
                    testComm.ExecuteScalar();
                }
                catch
                {
                    conn = null;
                    conn = new MySql.Data.MySqlClient.MySqlConnection(fmServer.getConnectionString());
                    conn.Open();
                }
                
                if (fmServer.extendedLog)
                    fmServer.AddToLog("start insert point");
                MySqlCommand mysqlcom = new MySqlCommand(queryStr, conn);
                add5 = queryStr;

                mysqlcom.Parameters.Add(pak);
                mysqlcom.Parameters.Add(evTime);
                mysqlcom.Prepare();
                mysqlcom.ExecuteNonQuery();
                // The same command on the same connection is reused to read the auto-increment id
                // of the row just inserted. That id ties the polling data, sensor checks and
                // feature checks to this point.
                mysqlcom.CommandText = "select LAST_INSERT_ID()";
                long dataID = System.Convert.ToInt64(mysqlcom.ExecuteScalar());
                if (fmServer.extendedLog)
                    fmServer.AddToLog("insert point ok");
                // 1C BEGIN
                // выполняем вставку значений в 1С
                if (Config1C.use1C)
                {
                    // Sends the packet to 1C together with the object's analog, digital, output
                    // and counter counts, its Uid and Name, and the label "Fort300".
                    insertInto1C(IMEI, tp, obj.getAnalogCount, obj.getDigitCount, obj.getOutCount, obj.getCounterCount, obj.Uid, obj.Name, "Fort300");
                }
                // 1C END
                this.PollingInfo.updateData(tp, dataID, IMEI, (fmBindReasonsEnum)bindReason);
                fmPriorityEnum status1 = fmPriorityEnum.P_NotConnect;
                // Adjusts the packet by ref according to the object's external power dependence
                // before sensors are evaluated, so the sensor priority sees the adjusted values.
                fmUtils.editTPExtPowerDepence(ref tp, obj);
                o = obj;
                if (fmServer.extendedLog)
                    fmServer.AddToLog("start check sensors");
                // getSensorsPriority receives the row id and may replace the object through o,
                // which is cast back to fmFort300 below. It may also reopen the connection through
                // conn.
                status1 = this.getSensorsPriority(tp, dataID, ref o, IMEI, ref conn);
                if (fmServer.extendedLog)
                    fmServer.AddToLog("check sensors ok");
                obj = (fmFort300)o;
                fmPriorityEnum status2 = fmPriorityEnum.P_NotConnect;
                if (fmServer.extendedLog)
                    fmServer.AddToLog("start check feats");
                // Geofeatures are checked only for a valid fix; otherwise status2 keeps
                // P_NotConnect when it enters the comparison below.
                if (tp.GPSData != null && tp.GPSData.State == GPSstate.GPS_valid)
                {
                    status2 = this.checkAllFeatures(ref conn, obj, tp, dataID, tp.Time, tp.PakType);
                }
                if (fmServer.extendedLog)
                    fmServer.AddToLog("check feats ok");
                // The stored status is whichever of the two priorities has the lower numeric enum
                // value.
                status1 = (fmPriorityEnum)Math.Min((int)status2, (int)status1);
                this.PollingInfo.updateStatus(status1, IMEI);
            }
            catch (Exception ex)
            {
                // The saved query text is logged before the exception itself is reported.
                fmServer.AddToLog(add5);
                fmServer.OnError(ex);
            }
            #endregion
        }

        /// <summary>
        /// Follows the same pipeline as parseFort300Coord for ASC6 objects and labels the 1C export
        /// "ASC". It writes no extendedLog progress messages but still logs the query text when a
        /// failure occurs after the query is built.
        /// </summary>
        private void parseASC6Coord(Terminal_Paket tp, string EventTime, string IMEI, ref MySqlConnection conn)
        {
            #region Инициализация "Абстрактных" переменных
            
            string add5 = "";
            #endregion
            #region Тип координат
            try
            {
                fmASC6Class obj = (fmASC6Class)PollingInfo.getObject(IMEI);
                int satFix = 0;				// -------1-Если координаты с признаком "с координатами"-----
                if (tp.GPSData != null && tp.GPSData.State == GPSstate.GPS_valid)
                {
                    satFix = 1;
                }
                else
                    satFix = 0;
                int dataIsOld = 0;			// -------2-Если координаты с признаком "перепосланные"-------
                if (tp.PakType == PaketType.PT_current) dataIsOld = 0;
                if (tp.PakType == PaketType.PT_BlackBox) dataIsOld = 1;

                // coordBinding may rewrite tp through ref, so the latitude and longitude read
                // below reflect its result.
                int bindReason = (int)this.coordBinding(ref tp, IMEI, obj); // 3- координаты были парисваны объекту по усл
                fmObject o = obj;
                obj = (fmASC6Class)o;
                string Lat = "0";
                string Lon = "0";
                if (tp.GPSData != null)
                {
                    // Dot-separated text with at least one integer digit, so -0.5 becomes "-0.5"
                    // and the SQL values never start with a bare dot.
                    Lat = tp.GPSData.Latitude.ToString("##0.########", new System.Globalization.CultureInfo("en-US"));
                    Lon = tp.GPSData.Longitude.ToString("##0.########", new System.Globalization.CultureInfo("en-US"));
                }

                MySqlParameter pak = new MySqlParameter("?pak", MySqlDbType.VarBinary);
                byte[] packetbytes = null;
                // An encoding failure ends processing of this packet before anything is written or
                // any status changes.
                if (!this.PacketParser.TranZcoding(tp, out packetbytes))
                {
                    fmServer.AddToLog("Ошибка конвертации пакета");
                    return;
                }
                pak.Value = packetbytes;
                MySqlParameter evTime = new MySqlParameter("?eventtime", EventTime);
                string coordType = String.Format("{0}{1}{2}", satFix, dataIsOld, bindReason);
                string queryStr = "insert into `fm_t{0}` (paket,eventtime,coordtype,lat,lon) values(@pak,@eventtime,'{1}',{2},{3})";
                // The doubled backticks keep an IMEI containing a backtick inside the quoted table
                // name.
                queryStr = String.Format(queryStr, IMEI.Replace("`", "``"), coordType, Lat, Lon);

                try
                {
                    MySqlCommand testComm = new MySqlCommand("select version()", conn);
                    // If the probe throws, conn is replaced by a newly opened connection, and the
                    // caller receives it through the ref parameter.
                    testComm.ExecuteNonQuery();
                }
                catch
                {
                    conn = new MySql.Data.MySqlClient.MySqlConnection(fmServer.getConnectionString());
                    conn.Open();
                }

                MySqlCommand mysqlcom = new MySqlCommand(queryStr, conn);
                add5 = queryStr;

                mysqlcom.Parameters.Add(pak);
                mysqlcom.Parameters.Add(evTime);
                mysqlcom.Prepare();
                mysqlcom.ExecuteNonQuery();
                // LAST_INSERT_ID is read on the same connection immediately after the insert, so
                // it returns this row's id.
                mysqlcom.CommandText = "select LAST_INSERT_ID()";
                long dataID = System.Convert.ToInt64(mysqlcom.ExecuteScalar());
                // 1C BEGIN
                // выполняем вставку значений в 1С
                if (Config1C.use1C)
                {
                    insertInto1C(IMEI, tp, obj.getAnalogCount, obj.getDigitCount, obj.getOutCount, obj.getCounterCount, obj.Uid, obj.Name, "ASC");
                }
                // 1C END
                this.PollingInfo.updateData(tp, dataID, IMEI, (fmBindReasonsEnum)bindReason);

                fmPriorityEnum status1 = fmPriorityEnum.P_NotConnect;
                // Power-dependence edits are applied to tp before the sensor priority is computed
                // from it.
                fmUtils.editTPExtPowerDepence(ref tp, obj);
                o = obj;
                status1 = this.getSensorsPriority(tp, dataID, ref o, IMEI, ref conn);
                obj = (fmASC6Class)o;
                fmPriorityEnum status2 = fmPriorityEnum.P_NotConnect;
                if (tp.GPSData != null && tp.GPSData.State == GPSstate.GPS_valid)
                {
                    status2 = this.checkAllFeatures(ref conn, obj, tp, dataID, tp.Time, tp.PakType);
                }
                // When there is no valid fix, status2 is still P_NotConnect and is compared as is.
                status1 = (fmPriorityEnum)Math.Min((int)status2, (int)status1);
                this.PollingInfo.updateStatus(status1, IMEI);
            }
            catch (Exception ex)
            {
                fmServer.AddToLog(add5);
                fmServer.OnError(ex);
            }
            #endregion
        }

        /// <summary>
        /// Follows the same pipeline for Fort111 objects with the 1C label "Fort111". No query text
        /// is kept, so a failure is reported only through fmServer.OnError.
        /// </summary>
        private void parseFort111Coord(Terminal_Paket tp, string EventTime, string IMEI, ref MySqlConnection conn)
        {
            #region Тип координат
            try
            {
                fmFort111 obj = (fmFort111)PollingInfo.getObject(IMEI);
                int satFix = 0;				// -------1-Если координаты с признаком "с координатами"-----
                if (tp.GPSData != null && tp.GPSData.State == GPSstate.GPS_valid)
                {
                    satFix = 1;
                }
                else
                    satFix = 0;
                int dataIsOld = 0;			// -------2-Если координаты с признаком "перепосланные"-------
                if (tp.PakType == PaketType.PT_current) dataIsOld = 0;
                // Only PT_BlackBox marks the point as resent; the other packet types give 0.
                if (tp.PakType == PaketType.PT_BlackBox) dataIsOld = 1;

                int bindReason = (int)this.coordBinding(ref tp, IMEI, obj); // 3- координаты были парисваны объекту по усл
                fmObject o = obj;
                obj = (fmFort111)o;
                string Lat = "0";
                string Lon = "0";
                if (tp.GPSData != null)
                {
                    // Formatting uses a fixed en-US culture so the server's regional settings
                    // cannot turn the decimal point into a comma inside the SQL text.
                    Lat = tp.GPSData.Latitude.ToString("##0.########", new System.Globalization.CultureInfo("en-US"));
                    Lon = tp.GPSData.Longitude.ToString("##0.########", new System.Globalization.CultureInfo("en-US"));
                }

                MySqlParameter pak = new MySqlParameter("?pak", MySqlDbType.VarBinary);
                byte[] packetbytes = null;
                if (!this.PacketParser.TranZcoding(tp, out packetbytes))
                {
                    fmServer.AddToLog("Ошибка конвертации пакета");
                    return;
                }
                pak.Value = packetbytes;
                MySqlParameter evTime = new MySqlParameter("?eventtime", EventTime);
                // For example, a current packet without a valid fix and binding reason 1 gives
                // "001".
                string coordType = String.Format("{0}{1}{2}", satFix, dataIsOld, bindReason);
                string queryStr = "insert into `fm_t{0}` (paket,eventtime,coordtype,lat,lon) values(@pak,@eventtime,'{1}',{2},{3})";
                queryStr = String.Format(queryStr, IMEI.Replace("`", "``"), coordType, Lat, Lon);
                try
                {
                    MySqlCommand testComm = new MySqlCommand("select version()", conn);
                    // The probe's result is ignored; only whether it throws decides if the
                    // connection is rebuilt.
                    testComm.ExecuteNonQuery();
                }
                catch
                {
                    conn = new MySql.Data.MySqlClient.MySqlConnection(fmServer.getConnectionString());
                    conn.Open();
                }

                MySqlCommand mysqlcom = new MySqlCommand(queryStr, conn);

                mysqlcom.Parameters.Add(pak);
                mysqlcom.Parameters.Add(evTime);
                mysqlcom.Prepare();
                mysqlcom.ExecuteNonQuery();
                mysqlcom.CommandText = "select LAST_INSERT_ID()";
                // This id is passed to updateData, getSensorsPriority and checkAllFeatures.
                long dataID = System.Convert.ToInt64(mysqlcom.ExecuteScalar());
                // 1C BEGIN
                // выполняем вставку значений в 1С
                if (Config1C.use1C)
                {
                    insertInto1C(IMEI, tp, obj.getAnalogCount, obj.getDigitCount, obj.getOutCount, obj.getCounterCount, obj.Uid, obj.Name, "Fort111");
                }
                // 1C END
                this.PollingInfo.updateData(tp, dataID, IMEI, (fmBindReasonsEnum)bindReason);

                fmPriorityEnum status1 = fmPriorityEnum.P_NotConnect;
                fmUtils.editTPExtPowerDepence(ref tp, obj);
                o = obj;
                // The returned sensor priority is later combined with the feature priority.
                status1 = this.getSensorsPriority(tp, dataID, ref o, IMEI, ref conn);
                obj = (fmFort111)o;
                fmPriorityEnum status2 = fmPriorityEnum.P_NotConnect;
                if (tp.GPSData != null && tp.GPSData.State == GPSstate.GPS_valid)
                {
                    status2 = this.checkAllFeatures(ref conn, obj, tp, dataID, tp.Time, tp.PakType);
                }
                // The lower numeric value of the sensor and feature priorities is stored under
                // this IMEI.
                status1 = (fmPriorityEnum)Math.Min((int)status2, (int)status1);
                this.PollingInfo.updateStatus(status1, IMEI);
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
            }
            #endregion

        }

        /// <summary>
        /// Follows the same pipeline for GalileoSky objects with the 1C label "GalileoSky". Errors
        /// are reported only through fmServer.OnError, without the query text.
        /// </summary>
        private void parseGalileoSkyCoord(Terminal_Paket tp, string EventTime, string IMEI, ref MySqlConnection conn)
        {
            #region Тип координат
            try
            {
                // The cast to fmGalileoSky throws if the IMEI is registered as another type, and
                // the catch below reports it.
                fmGalileoSky obj = (fmGalileoSky)PollingInfo.getObject(IMEI);
                int satFix = 0;				// -------1-Если координаты с признаком "с координатами"-----
                if (tp.GPSData != null && tp.GPSData.State == GPSstate.GPS_valid)
                {
                    satFix = 1;
                }
                else
                    satFix = 0;
                int dataIsOld = 0;			// -------2-Если координаты с признаком "перепосланные"-------
                if (tp.PakType == PaketType.PT_current) dataIsOld = 0;
                if (tp.PakType == PaketType.PT_BlackBox) dataIsOld = 1;

                int bindReason = (int)this.coordBinding(ref tp, IMEI, obj); // 3- координаты были парисваны объекту по усл
                fmObject o = obj;
                obj = (fmGalileoSky)o;
                string Lat = "0";
                string Lon = "0";
                if (tp.GPSData != null)
                {
                    Lat = tp.GPSData.Latitude.ToString("##0.########", new System.Globalization.CultureInfo("en-US"));
                    Lon = tp.GPSData.Longitude.ToString("##0.########", new System.Globalization.CultureInfo("en-US"));
                }

                MySqlParameter pak = new MySqlParameter("?pak", MySqlDbType.VarBinary);
                byte[] packetbytes = null;
                if (!this.PacketParser.TranZcoding(tp, out packetbytes))
                {
                    fmServer.AddToLog("Ошибка конвертации пакета");
                    return;
                }
                pak.Value = packetbytes;
                MySqlParameter evTime = new MySqlParameter("?eventtime", EventTime);
                // The digits come from the fix validity, the black-box flag and the coordBinding
                // result, in that order.
                string coordType = String.Format("{0}{1}{2}", satFix, dataIsOld, bindReason);
                string queryStr = "insert into `fm_t{0}` (paket,eventtime,coordtype,lat,lon) values(@pak,@eventtime,'{1}',{2},{3})";
                queryStr = String.Format(queryStr, IMEI.Replace("`", "``"), coordType, Lat, Lon);
                try
                {
                    MySqlCommand testComm = new MySqlCommand("select version()", conn);
                    // On any probe failure, a new connection is opened and handed back through
                    // ref.
                    testComm.ExecuteNonQuery();
                }
                catch
                {
                    conn = new MySql.Data.MySqlClient.MySqlConnection(fmServer.getConnectionString());
                    conn.Open();
                }

                MySqlCommand mysqlcom = new MySqlCommand(queryStr,conn);

                mysqlcom.Parameters.Add(pak);
                mysqlcom.Parameters.Add(evTime);
                mysqlcom.Prepare();
                mysqlcom.ExecuteNonQuery();
                mysqlcom.CommandText = "select LAST_INSERT_ID()";
                // The new row id is read from the same command right after the insert.
                long dataID = System.Convert.ToInt64(mysqlcom.ExecuteScalar());
                // 1C BEGIN
                // выполняем вставку значений в 1С
                if (Config1C.use1C)
                {
                    insertInto1C(IMEI, tp, obj.getAnalogCount, obj.getDigitCount, obj.getOutCount, obj.getCounterCount, obj.Uid, obj.Name, "GalileoSky");
                }
                // 1C END
                this.PollingInfo.updateData(tp, dataID, IMEI, (fmBindReasonsEnum)bindReason);

                fmPriorityEnum status1 = fmPriorityEnum.P_NotConnect;
                // The packet is adjusted for the object's external power dependence before the
                // sensor evaluation below.
                fmUtils.editTPExtPowerDepence(ref tp, obj);
                o = obj;
                status1 = this.getSensorsPriority(tp, dataID, ref o, IMEI, ref conn);
                obj = (fmGalileoSky)o;
                fmPriorityEnum status2 = fmPriorityEnum.P_NotConnect;
                if (tp.GPSData != null && tp.GPSData.State == GPSstate.GPS_valid)
                {
                    status2 = this.checkAllFeatures(ref conn, obj, tp, dataID, tp.Time, tp.PakType);
                }
                // Combines the two priorities by taking the lower enum value.
                status1 = (fmPriorityEnum)Math.Min((int)status2, (int)status1);
                this.PollingInfo.updateStatus(status1, IMEI);
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
            }
            #endregion

        }

        /// <summary>
        /// Follows the same pipeline for STATT objects with the 1C label "STATT". Errors go to
        /// fmServer.OnError without the query text.
        /// </summary>
        private void parseSTATTCoord(Terminal_Paket tp, string EventTime, string IMEI, ref MySqlConnection conn)
        {
            #region Тип координат
            try
            {
                fmSTATTClass obj = (fmSTATTClass)PollingInfo.getObject(IMEI);
                int satFix = 0;				// -------1-Если координаты с признаком "с координатами"-----
                if (tp.GPSData != null && tp.GPSData.State == GPSstate.GPS_valid)
                {
                    satFix = 1;
                }
                else
                    satFix = 0;
                int dataIsOld = 0;			// -------2-Если координаты с признаком "перепосланные"-------
                if (tp.PakType == PaketType.PT_current) dataIsOld = 0;
                if (tp.PakType == PaketType.PT_BlackBox) dataIsOld = 1;

                // The binding reason is computed before the coordinates are formatted because
                // coordBinding may change tp.
                int bindReason = (int)this.coordBinding(ref tp, IMEI, obj); // 3- координаты были парисваны объекту по усл
                fmObject o = obj;
                obj = (fmSTATTClass)o;
                string Lat = "0";
                string Lon = "0";
                if (tp.GPSData != null)
                {
                    // Without GPS data, both coordinates stay "0", so the row is still inserted
                    // with zero coordinates.
                    Lat = tp.GPSData.Latitude.ToString("##0.########", new System.Globalization.CultureInfo("en-US"));
                    Lon = tp.GPSData.Longitude.ToString("##0.########", new System.Globalization.CultureInfo("en-US"));
                }

                MySqlParameter pak = new MySqlParameter("?pak", MySqlDbType.VarBinary);
                byte[] packetbytes = null;
                if (!this.PacketParser.TranZcoding(tp, out packetbytes))
                {
                    fmServer.AddToLog("Ошибка конвертации пакета");
                    return;
                }
                pak.Value = packetbytes;
                MySqlParameter evTime = new MySqlParameter("?eventtime", EventTime);
                string coordType = String.Format("{0}{1}{2}", satFix, dataIsOld, bindReason);
                string queryStr = "insert into `fm_t{0}` (paket,eventtime,coordtype,lat,lon) values(@pak,@eventtime,'{1}',{2},{3})";
                // Builds the insert text for this IMEI's own table.
                queryStr = String.Format(queryStr, IMEI.Replace("`", "``"), coordType, Lat, Lon);
                try
                {
                    MySqlCommand testComm = new MySqlCommand("select version()", conn);
                    // Probes the connection and, if the probe throws, replaces it with a new
                    // opened one from fmServer.getConnectionString().
                    testComm.ExecuteNonQuery();
                }
                catch
                {
                    conn = new MySql.Data.MySqlClient.MySqlConnection(fmServer.getConnectionString());
                    conn.Open();
                }
                MySqlCommand mysqlcom = new MySqlCommand(queryStr,conn);

                mysqlcom.Parameters.Add(pak);
                mysqlcom.Parameters.Add(evTime);
                mysqlcom.Prepare();
                mysqlcom.ExecuteNonQuery();
                mysqlcom.CommandText = "select LAST_INSERT_ID()";
                // The auto-increment id of the inserted row links the later checks to it.
                long dataID = System.Convert.ToInt64(mysqlcom.ExecuteScalar());
                // 1C BEGIN
                // выполняем вставку значений в 1С
                if (Config1C.use1C)
                {
                    insertInto1C(IMEI, tp, obj.getAnalogCount, obj.getDigitCount, obj.getOutCount, obj.getCounterCount, obj.Uid, obj.Name, "STATT");
                }
                // 1C END
                this.PollingInfo.updateData(tp, dataID, IMEI, (fmBindReasonsEnum)bindReason);

                fmPriorityEnum status1 = fmPriorityEnum.P_NotConnect;
                fmUtils.editTPExtPowerDepence(ref tp, obj);
                o = obj;
                status1 = this.getSensorsPriority(tp, dataID, ref o, IMEI, ref conn);
                obj = (fmSTATTClass)o;
                fmPriorityEnum status2 = fmPriorityEnum.P_NotConnect;
                if (tp.GPSData != null && tp.GPSData.State == GPSstate.GPS_valid)
                {
                    // Only packets with a valid fix are checked against geofeatures.
                    status2 = this.checkAllFeatures(ref conn, obj, tp, dataID, tp.Time, tp.PakType);
                }
                status1 = (fmPriorityEnum)Math.Min((int)status2, (int)status1);
                this.PollingInfo.updateStatus(status1, IMEI);
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
            }
            #endregion

        }

        /// <summary>
        /// Follows the same pipeline for web terminal objects with the 1C label "WebTerminal". It
        /// differs from the other parsers only in how the coordinates are formatted.
        /// </summary>
        private void parseWebTerminalCoord(Terminal_Paket tp, string EventTime, string IMEI, ref MySqlConnection conn)
        {
            #region Тип координат
            try
            {
                fmWebTerminal obj = (fmWebTerminal)PollingInfo.getObject(IMEI);
                int satFix = 0;				// -------1-Если координаты с признаком "с координатами"-----
                if (tp.GPSData != null && tp.GPSData.State == GPSstate.GPS_valid)
                {
                    satFix = 1;
                }
                else
                    satFix = 0;
                int dataIsOld = 0;			// -------2-Если координаты с признаком "перепосланные"-------
                if (tp.PakType == PaketType.PT_current) dataIsOld = 0;
                if (tp.PakType == PaketType.PT_BlackBox) dataIsOld = 1;

                int bindReason = (int)this.coordBinding(ref tp, IMEI, obj); // 3- координаты были парисваны объекту по усл
                fmObject o = obj;
                obj = (fmWebTerminal)o;

                // "###.########" requires no integer digit, so 0 formats as an empty string and
                // 0.5 as ".5". The empty case is replaced with "0" below so the SQL text always
                // receives a value.
                string Lat = tp.GPSData != null ? tp.GPSData.Latitude.ToString("###.########", new System.Globalization.CultureInfo("en-US")) : "0";
                if (String.IsNullOrEmpty(Lat))
                    Lat = "0";
                string Lon = tp.GPSData != null ? tp.GPSData.Longitude.ToString("###.########", new System.Globalization.CultureInfo("en-US")) : "0";
                if (String.IsNullOrEmpty(Lon))
                    Lon = "0";

                MySqlParameter pak = new MySqlParameter("?pak", MySqlDbType.VarBinary);
                byte[] packetbytes = null;
                // When encoding fails, the method returns before the insert, so this packet leaves
                // no row and no status change.
                if (!this.PacketParser.TranZcoding(tp, out packetbytes))
                {
                    fmServer.AddToLog("Ошибка конвертации пакета");
                    return;
                }
                pak.Value = packetbytes;
                MySqlParameter evTime = new MySqlParameter("?eventtime", EventTime);
                string coordType = String.Format("{0}{1}{2}", satFix, dataIsOld, bindReason);
                string queryStr = "insert into `fm_t{0}` (paket,eventtime,coordtype,lat,lon) values(@pak,@eventtime,'{1}',{2},{3})";
                // The table name is fm_t plus the IMEI with backticks doubled; the coordinate type
                // goes in as a quoted string literal.
                queryStr = String.Format(queryStr, IMEI.Replace("`", "``"), coordType, Lat, Lon);
                try
                {
                    MySqlCommand testComm = new MySqlCommand("select version()", conn);
                    // A failing probe leads to a new opened connection, which is passed back to
                    // the caller through ref.
                    testComm.ExecuteNonQuery();
                }
                catch
                {
                    conn = new MySql.Data.MySqlClient.MySqlConnection(fmServer.getConnectionString());
                    conn.Open();
                }
                MySqlCommand mysqlcom = new MySqlCommand(queryStr,conn);

                mysqlcom.Parameters.Add(pak);
                mysqlcom.Parameters.Add(evTime);
                mysqlcom.Prepare();
                mysqlcom.ExecuteNonQuery();
                mysqlcom.CommandText = "select LAST_INSERT_ID()";
                // The id of the new row is taken from LAST_INSERT_ID on the same connection.
                long dataID = System.Convert.ToInt64(mysqlcom.ExecuteScalar());
                // 1C BEGIN
                // выполняем вставку значений в 1С
                if (Config1C.use1C)
                {
                    insertInto1C(IMEI, tp, obj.getAnalogCount, obj.getDigitCount, obj.getOutCount, obj.getCounterCount, obj.Uid, obj.Name, "WebTerminal");
                }
                // 1C END
                this.PollingInfo.updateData(tp, dataID, IMEI, (fmBindReasonsEnum)bindReason);

                fmPriorityEnum status1 = fmPriorityEnum.P_NotConnect;
                // Power-dependence adjustments to tp happen before the sensor priority is
                // computed.
                fmUtils.editTPExtPowerDepence(ref tp, obj);
                o = obj;
                status1 = this.getSensorsPriority(tp, dataID, ref o, IMEI, ref conn);
                obj = (fmWebTerminal)o;
                fmPriorityEnum status2 = fmPriorityEnum.P_NotConnect;
                if (tp.GPSData != null && tp.GPSData.State == GPSstate.GPS_valid)
                    status2 = this.checkAllFeatures(ref conn, obj, tp, dataID, tp.Time, tp.PakType);
                // The lower of the two priority values becomes the object's status.
                status1 = (fmPriorityEnum)Math.Min((int)status2, (int)status1);
                this.PollingInfo.updateStatus(status1, IMEI);
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
            }
            #endregion

        }

        #endregion
    }
}
