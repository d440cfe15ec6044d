/*
 * Turns one decoded terminal packet into database rows: a row in the device's own table and, when
 * enabled, a row in a shared history table plus an update of the device's row in a second,
 * separately configured database. Each parse method converts the packet to bytes, checks that its
 * connection is alive, inserts the raw bytes with a three-digit coordinate-type code, and reads
 * back the new row id. That id then goes to the polling state, the sensor priority check and, for
 * the Morion models, the feature checks, whose priorities are merged into one status. insertInto1C
 * builds its column and value lists as parallel comma-joined strings, so every column fragment
 * must be appended in the same order as its value.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using LanviNo;
using MySql.Data.MySqlClient;
using System.Net.Sockets;
using System.Data.Common;

namespace FM_Library
{
	public partial class fmPollCoords
	{
        /// <summary>
        /// Writes one history row for the packet and updates the device's current-state row, but
        /// only for selected IMEIs. Column names and values are built as matching comma-separated
        /// pieces (gps, inputs, extended data), while the *1 variants hold "col=value" pairs for
        /// the update. Any failure is logged with the last SQL text and then reported, and is never
        /// rethrown.
        /// </summary>
        private void insertInto1C(string imei, Terminal_Paket tp, int analog_num, int dig_num, int out_num, int cnt_num, long obj_id, string obj_name, string obj_type)
        {
            // Returns before touching the database when a selection list exists and this IMEI is
            // not on it.
            if(!ExistsSelectedImei(imei))
                return;
            string SQL = "";
            try
            {
                // Clamps the requested channel counts so the column names stay within
                // analog_in_1..4, dig_in_1..10, dig_out_1..10 and counter1..4. A zero or negative
                // count adds no columns for that group.
                if (analog_num > 4) analog_num = 4;
                if (dig_num > 10) dig_num = 10;
                if (out_num > 10) out_num = 10;
                if (cnt_num > 4) cnt_num = 4;
                
                MySqlCommand cmd;
                try
                {
                    // Probes the connection with a trivial query. Any error replaces it with a
                    // freshly opened connection. If that Open throws, the outer catch logs an
                    // empty SQL string.
                    cmd = new MySqlCommand("select version()", this.Connection1C);
                    cmd.ExecuteNonQuery();
                }
                catch
                {
                    Connection1C = null;
                    Connection1C = new MySqlConnection(Config1C.getConnString());
                    Connection1C.Open();
                }
                // coordTime is the newest known coordinate time. It comes from the in-memory
                // polling info, or else from the stored object row. If neither yields a parseable
                // time it stays MinValue, so the later update always runs.
                DateTime coordTime = DateTime.MinValue;
                fmLastObjectInfo LastInfo = null;
                if (PollingInfo.getLastInfo(imei, out LastInfo))
                {
                    coordTime = LastInfo.LastCoordTime;
                }
                else
                {
                    MySqlCommand lastTimeCmd = new MySqlCommand("select eventtime from fm_1c_object where imei=@imei", Connection1C);
                    lastTimeCmd.Parameters.AddWithValue("@imei", imei);
                    object value = lastTimeCmd.ExecuteScalar();
                    if (value != null)
                    {
                        DateTime.TryParse(value.ToString(), out coordTime);
                    }
                }


                // Without a valid fix only gps=0 is written, leaving the coordinate columns
                // untouched in the update.
                string gpsFields = "gps";

                string gpsValues = "0";

                string gpsValues1 = "gps=0";

                // Numbers are formatted with en-US culture so the decimal separator is always '.',
                // because these strings are pasted straight into SQL text. For example, 50.4512
                // stays "50.4512" and up to eight decimals are kept.
                if (tp.GPSData != null && tp.GPSData.State == GPSstate.GPS_valid)
                {
                    //gps;
                    string Lat = tp.GPSData.Latitude.ToString("##0.########", new CultureInfo("en-US"));
                    string Lon = tp.GPSData.Longitude.ToString("##0.########", new CultureInfo("en-US"));
                    string Alt = tp.GPSData.Altitude.ToString("##0.########", new CultureInfo("en-US"));
                    string Dir = tp.GPSData.Direction.ToString("##0.########", new CultureInfo("en-US"));
                    string Speed = tp.GPSData.Speed.ToString("##0.########", new CultureInfo("en-US"));

                    gpsFields = "latitude,longitude,altitude,direction,velocity,gps,satellites";
                    gpsValues = string.Format("{0},{1},{2},{3},{4},1,{5}", Lat, Lon, Alt, Dir, Speed, tp.GPSData.TrackedSatellites.ToString("##0", new CultureInfo("en-US")));
                    gpsValues1 = string.Format("latitude={0},longitude={1},altitude={2},direction={3},velocity={4},gps=1,satellites={5}", Lat, Lon, Alt, Dir, Speed, tp.GPSData.TrackedSatellites.ToString("##0", new CultureInfo("en-US")));
                }

                string digfields = "";
                string digvalues = "";
                string digvalues1 = "";
                fmObject obj = null;
                // Calibration needs the device's sensor list. It is taken from the polling cache
                // or, on a miss, loaded through the 1C connection. With calibration off, obj stays
                // null and raw values are written.
                if (Config1C.useCalibr)
                {
                    obj = this.PollingInfo.getObject(imei);
                    if (obj == null)
                    {
                        obj = new fmObject();
                        obj.loadObject(imei, ref Connection1C);
                    }
                }
                if (tp.IOData != null)
                {
                    //analog;
                    for (int i = 1; i <= analog_num; i++)
                    {
                        double val = tp.IOData.getAnalogInputValue(i);
                        if (Config1C.useCalibr && obj != null)
                        {
                            // Uses the first sensor whose id equals the analog input number and
                            // converts the raw reading through that sensor type's calibration.
                            // Digital and frequency sensors leave the value raw. The break stops
                            // at the first match even if later sensors share the id.
                            for (int cs = 0; cs < obj.Sensors.Count; cs++)
                            {
                                if (obj.Sensors[cs].SensorId == i)
                                {
                                    switch (obj.Sensors[cs].SensorType)
                                    {
                                        case fmSensorTypeEnum.ST_Analog:
                                            val = ((fmAnalogSensor)obj.Sensors[cs]).getCalibrValue(val);
                                            break;
                                        case fmSensorTypeEnum.ST_Term:
                                            val = ((fmTermoSensor)obj.Sensors[cs]).getCalibrValue(val);
                                            break;
                                        case fmSensorTypeEnum.ST_Fuel:
                                            val = ((fmFuelSensor)obj.Sensors[cs]).getCalibrValue(val);
                                            break;
                                        case fmSensorTypeEnum.ST_Weight:
                                            val = ((fmWeightSensor)obj.Sensors[cs]).getCalibrValue(val);
                                            break;
                                        case fmSensorTypeEnum.ST_TankFuel:
                                            val = ((fmTankFuelSensor)obj.Sensors[cs]).getCalibrValue(val);
                                            break;
                                        case fmSensorTypeEnum.ST_Digital:
                                            break;
                                        case fmSensorTypeEnum.ST_Frequency:
                                            break;
                                    }
                                    break;
                                }
                            }
                        }
                        // Every value is followed by a comma, so all three strings end in one
                        // trailing comma that is trimmed below.
                        string valueText = val.ToString("##0.########", new CultureInfo("en-US"));

                        digfields += "analog_in_" + i.ToString() + ",";
                        digvalues += valueText + ",";
                        digvalues1 += string.Format("analog_in_{0}={1},", i, valueText);
                    }

                    //digit inputs;
                    for (int i = 1; i <= dig_num; i++)
                    {
                        // Digital inputs are stored as 1 or 0 rather than as boolean text.
                        bool val = tp.IOData.getDigitInputValue(i);
                        string valueText = "1";
                        if (!val) valueText = "0";
                        digfields += "dig_in_" + i.ToString() + ",";
                        digvalues += valueText + ",";
                        digvalues1 += string.Format("dig_in_{0}={1},", i, valueText);
                    }

                    //digit outputs;
                    for (int i = 1; i <= out_num; i++)
                    {
                        bool val = tp.IOData.getDigitOutputValue(i);
                        string valueText = "1";
                        if (!val) valueText = "0";
                        digfields += "dig_out_" + i.ToString() + ",";
                        digvalues += valueText + ",";
                        digvalues1 += string.Format("dig_out_{0}={1},", i, valueText);
                    }
                }

                // Collapses doubled commas and strips the single trailing comma. Empty strings
                // stay empty, so a packet without IO data contributes no input columns.
                digfields = digfields.Replace(",,", ",");
                digvalues1 = digvalues1.Replace(",,", ",");
                digvalues = digvalues.Replace(",,", ",");
                if (digvalues.Length > 0)
                    if (digvalues[digvalues.Length - 1] == ',')
                        digvalues = digvalues.Remove(digvalues.Length - 1, 1);

                if (digfields.Length > 0)
                    if (digfields[digfields.Length - 1] == ',')
                        digfields = digfields.Remove(digfields.Length - 1, 1);

                if (digvalues1.Length > 0)
                    if (digvalues1[digvalues1.Length - 1] == ',')
                        digvalues1 = digvalues1.Remove(digvalues1.Length - 1, 1);

                // canValue stays null unless CAN data is present. It is the flag that decides
                // whether @can is bound later, because the CAN text goes in as a parameter rather
                // than being spliced into the SQL.
                string exclfields = "";
                string exclvalues = "";
                string exclvalues1 = "";
                string canValue = null;

                //extended data;
                if (tp.ExtendedData != null)
                {
                    //counters;
                    for (int i = 1; i <= cnt_num; i++)
                    {
                        // For each counter, the first sensor for which getSensorId(i) returns its
                        // own id stops the search. Only an ST_Counter sensor converts the value;
                        // any other type leaves it raw.
                        exclfields += "counter" + i.ToString() + ",";
                        double v = tp.ExtendedData.getCounter(i);
                        if (Config1C.useCalibr && obj != null)
                        {
                            for (int cs = 0; cs < obj.Sensors.Count; cs++)
                            {
                                if (obj.Sensors[cs].SensorId == obj.Sensors[cs].getSensorId(i))
                                {
                                    if (obj.Sensors[cs].SensorType == fmSensorTypeEnum.ST_Counter)
                                    {
                                        v = ((fmCounterSensorClass)obj.Sensors[cs]).getCalibrValue(v);
                                    }
                                    break;
                                }
                            }
                        }
                        exclvalues += v.ToString("##0.########", new CultureInfo("en-US")) + ",";
                        exclvalues1 += string.Format("counter{0}={1},", i, v.ToString("##0.########", new CultureInfo("en-US")));
                    }
                    //can;
                    Extends_CAN can = tp.ExtendedData.getCAN();
                    // The @can placeholder is added to the field, value and update lists only
                    // together with canValue, so the parameter binding below matches the SQL text.
                    if (can != null)
                    {
                        exclfields += "can,";
                        canValue = tp.ExtendedData.getCANstringFMS();
                        exclvalues += "@can,";
                        exclvalues1 += "can=@can,";
                    }

                    // Reads eight level-sensor slots. The parameterless call fills the first slot,
                    // and the numbered overload fills slots 2 to 8.
                    double lls = tp.ExtendedData.getDUTstrelaD232();
                    double lls2 = tp.ExtendedData.getDUTstrelaD232(2);
                    double lls3 = tp.ExtendedData.getDUTstrelaD232(3);
                    double lls4 = tp.ExtendedData.getDUTstrelaD232(4);
                    double lls5 = tp.ExtendedData.getDUTstrelaD232(5);
                    double lls6 = tp.ExtendedData.getDUTstrelaD232(6);
                    double lls7 = tp.ExtendedData.getDUTstrelaD232(7);
                    double lls8 = tp.ExtendedData.getDUTstrelaD232(8);
                    // Every sensor in the list is checked against every fixed id, with no break.
                    // Ids 35 and 49 both calibrate the first slot, so when both exist the later
                    // one in the list is applied to the already converted value.
                    if (Config1C.useCalibr && obj != null)
                    {
                        for (int cs = 0; cs < obj.Sensors.Count; cs++)
                        {
                            if (obj.Sensors[cs].SensorId == 35)
                            {
                                lls = ((fmRS232Sensor)obj.Sensors[cs]).getCalibrValue(lls);
                            }
                            if (obj.Sensors[cs].SensorId == 49)
                            {
                                lls = ((fmLLSSensor)obj.Sensors[cs]).getCalibrValue(lls);
                            }
                            if (obj.Sensors[cs].SensorId == 50)
                            {
                                lls2 = ((fmLLSSensor)obj.Sensors[cs]).getCalibrValue(lls2);
                            }
                            if (obj.Sensors[cs].SensorId == 51)
                            {
                                lls3 = ((fmLLSSensor)obj.Sensors[cs]).getCalibrValue(lls3);
                            }
                            if (obj.Sensors[cs].SensorId == 52)
                            {
                                lls4 = ((fmLLSSensor)obj.Sensors[cs]).getCalibrValue(lls4);
                            }
                            if (obj.Sensors[cs].SensorId == 53)
                            {
                                lls5 = ((fmLLSSensor)obj.Sensors[cs]).getCalibrValue(lls5);
                            }
                            if (obj.Sensors[cs].SensorId == 54)
                            {
                                lls6 = ((fmLLSSensor)obj.Sensors[cs]).getCalibrValue(lls6);
                            }
                            if (obj.Sensors[cs].SensorId == 55)
                            {
                                lls7 = ((fmLLSSensor)obj.Sensors[cs]).getCalibrValue(lls7);
                            }
                            if (obj.Sensors[cs].SensorId == 56)
                            {
                                lls8 = ((fmLLSSensor)obj.Sensors[cs]).getCalibrValue(lls8);
                            }
                        }
                    }

                    // These values must follow the column order written below (lls, rfid,
                    // lls2..lls8). The format always keeps one decimal, so 5 becomes "5.0", and
                    // RFID is written as a whole number.
                    exclvalues += lls.ToString("##########0.0#####", new CultureInfo("en-US")) + ",";
                    exclvalues += tp.ExtendedData.getRFID1().ToString("###################0", new CultureInfo("en-US")) + ",";
                    exclvalues += lls2.ToString("##########0.0#####", new CultureInfo("en-US")) + ",";
                    exclvalues += lls3.ToString("##########0.0#####", new CultureInfo("en-US")) + ",";
                    exclvalues += lls4.ToString("##########0.0#####", new CultureInfo("en-US")) + ",";
                    exclvalues += lls5.ToString("##########0.0#####", new CultureInfo("en-US")) + ",";
                    exclvalues += lls6.ToString("##########0.0#####", new CultureInfo("en-US")) + ",";
                    exclvalues += lls7.ToString("##########0.0#####", new CultureInfo("en-US")) + ",";
                    exclvalues += lls8.ToString("##########0.0#####", new CultureInfo("en-US"));

                    // The last value and the last field carry no trailing comma, so these lists
                    // end cleanly whenever extended data exists.
                    exclfields += "lls,rfid,lls2,lls3,lls4,lls5,lls6,lls7,lls8";

                    exclvalues1 += string.Format("lls={0},rfid={1},lls2={2},lls3={3},lls4={4},lls5={5},lls6={6},lls7={7},lls8={8}",
                        lls.ToString("##########0.0#####", new CultureInfo("en-US")),
                        tp.ExtendedData.getRFID1().ToString("###################0", new CultureInfo("en-US")),
                        lls2.ToString("##########0.0#####", new CultureInfo("en-US")),
                        lls3.ToString("##########0.0#####", new CultureInfo("en-US")),
                        lls4.ToString("##########0.0#####", new CultureInfo("en-US")),
                        lls5.ToString("##########0.0#####", new CultureInfo("en-US")),
                        lls6.ToString("##########0.0#####", new CultureInfo("en-US")),
                        lls7.ToString("##########0.0#####", new CultureInfo("en-US")),
                        lls8.ToString("##########0.0#####", new CultureInfo("en-US")));
                }

                // Trims the trailing comma left when only counters or CAN were appended. This
                // cannot happen while lls fields follow, but the check keeps the join safe.
                if (exclfields.Length > 0)
                    if (exclfields[exclfields.Length - 1] == ',')
                        exclfields = exclfields.Remove(exclfields.Length - 1, 1);
                if (exclvalues.Length > 0)
                    if (exclvalues[exclvalues.Length - 1] == ',')
                        exclvalues = exclvalues.Remove(exclvalues.Length - 1, 1);

                // Base columns that are always written. gensql2 must list their values in exactly
                // this order, with the object name and type bound as parameters.
                string gensql1 = "intpwr,extpwr,eventtime,eventtime_srv,current_coord,action,object_id,name,obj_type";
                string intpwr = tp.TerminalInfo.IntPower.ToString("##0.########", new CultureInfo("en-US"));
                string extpwr = tp.TerminalInfo.ExtPower.ToString("##0.########", new CultureInfo("en-US"));
                // Device time uses the packet's own timestamp. The server time is taken now,
                // converted to UTC, and formatted the same way.
                string eventtime = tp.Time.ToString(fmServer.DateTimeFormat);
                DateTime now = DateTime.Now;
                now = now.ToUniversalTime();
                string eventtime_srv = now.ToString(fmServer.DateTimeFormat);
                string coord = "1";
                // current_coord is 0 for packets replayed from the device's black box and 1 for
                // all other packet types.
                if (tp.PakType == PaketType.PT_BlackBox) coord = "0";
                string gensql2 = string.Format("{0},{1},'{2}','{3}',{4},{5},{6},@obj_name,@obj_type", intpwr, extpwr, eventtime, eventtime_srv, coord, tp.TerminalInfo.ActionNumber, obj_id);
                string gensql3 = string.Format("intpwr={0},extpwr={1},eventtime='{2}',eventtime_srv='{3}',current_coord={4},action={5}", intpwr, extpwr, eventtime, eventtime_srv, coord, tp.TerminalInfo.ActionNumber);
                // Each non-empty piece gets a leading comma so the pieces join directly after the
                // base lists. The gps piece is never empty, so it always adds at least the gps
                // column.
                if (gpsFields.Length > 0) gpsFields = "," + gpsFields;
                if (gpsValues.Length > 0) gpsValues = "," + gpsValues;
                if (gpsValues1.Length > 0) gpsValues1 = "," + gpsValues1;
                if (digfields.Length > 0) digfields = "," + digfields;
                if (digvalues1.Length > 0) digvalues1 = "," + digvalues1;
                if (digvalues.Length > 0) digvalues = "," + digvalues;
                if (exclfields.Length > 0) exclfields = "," + exclfields;
                if (exclvalues1.Length > 0) exclvalues1 = "," + exclvalues1;
                if (exclvalues.Length > 0) exclvalues = "," + exclvalues;

                // Columns and values are built from pieces in the same order (base, gps, inputs,
                // extended), so their counts line up. Any leftover ",," from empty pieces is
                // collapsed.
                SQL = string.Format("insert into fm_1c_history({0}{1}{2}{3}) values({4}{5}{6}{7})",
                    gensql1, gpsFields, digfields, exclfields,
                    gensql2, gpsValues, digvalues, exclvalues);
                SQL = SQL.Replace(",,", ",");
                MySqlCommand historyCmd = new MySqlCommand(SQL, this.Connection1C);
                historyCmd.Parameters.AddWithValue("@obj_name", obj_name ?? "");
                historyCmd.Parameters.AddWithValue("@obj_type", obj_type ?? "");
                historyCmd.Parameters.AddWithValue("@imei", imei);
                if (canValue != null)
                    historyCmd.Parameters.AddWithValue("@can", canValue);
                historyCmd.ExecuteNonQuery();

                // The history row is always inserted. The current-state row is only updated when
                // this packet is not older than the newest known coordinate. For example, a
                // black-box packet from 10:00 after a live one from 10:05 is kept in history but
                // leaves the state row unchanged.
                if (tp.Time < coordTime)
                    return;

                
                // The update reuses historyCmd so that the @obj_name, @obj_type, @imei and @can
                // parameters bound for the insert are still attached. @imei is only referenced
                // here, in the where clause.
                historyCmd.CommandText = string.Format("update fm_1c_object set {0}{1}{2}{3} where imei=@imei",
                    gensql3, gpsValues1, digvalues1, exclvalues1).Replace(",,", ",");
                // Kept in SQL so that a failure of the update is logged with the update text
                // rather than the insert.
                SQL = historyCmd.CommandText;
                historyCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                fmServer.AddToLog(SQL);
                fmServer.OnError(ex);
            }
        }

        /// <summary>
        /// Builds the per-device table name as a backtick-quoted identifier and doubles any
        /// backtick inside the IMEI. For example, "123" gives `fm_t123`, and a null IMEI gives
        /// `fm_t`.
        /// </summary>
        private static string deviceTableName(string imei)
        {
            return "`fm_t" + (imei ?? "").Replace("`", "``") + "`";
        }

        /// <summary>
        /// An empty selection list means every IMEI is accepted. Otherwise the IMEI must equal one
        /// entry exactly (case-sensitive string comparison).
        /// </summary>
        protected bool ExistsSelectedImei(string imei)
        {
            bool found = false;
            foreach (string s in selectedimei)
            {
                if (s == imei) found = true;
            }
            if (selectedimei.Count == 0) found = true;
            return found;
        }

        /// <summary>
        /// Stores a Fort200 packet with a fixed coordinate type and zero coordinates, exports it to
        /// 1C when enabled, and updates polling data and status. Unlike the Morion methods, no
        /// feature checks run, so the status comes from the sensor check alone.
        /// </summary>
        private void parseFort200Coord(Terminal_Paket tp, string EventTime, string IMEI, ref MySqlConnection conn)
        {
            try
            {
                fmFort200 obj = (fmFort200)PollingInfo.getObject(IMEI);

                // The type code is three digits: GPS flag, packet kind and bind reason. Here it is
                // always "103" for live packets and "113" for black-box packets. Packet types
                // other than these two keep kind 0.
                int has_gps = 1;
                int devicePacketType = 0;
                if (tp.PakType == PaketType.PT_current) devicePacketType = 0;
                if (tp.PakType == PaketType.PT_BlackBox) devicePacketType = 1;
                int bindReason = 3;
                byte[] pakBytes = null;

                // When the packet cannot be turned back into bytes, nothing is stored, logged as a
                // conversion error, and polling state is not updated.
                if (!PacketParser.TranZcoding(tp, out pakBytes))
                {
                    fmServer.AddToLog("Ошибка конвертации пакета");
                    return;
                }

                MySqlParameter p = new MySqlParameter("?pak", MySqlDbType.VarBinary);
                p.Value = pakBytes;
                string coordTypeFull = string.Format("{0}{1}{2}", has_gps, devicePacketType, bindReason);
                string cmdText = string.Format("insert into {0} (paket,eventtime,coordtype,lat,lon) values(@pak,'{1}','{2}',{3},{4})", new object[] { deviceTableName(IMEI), EventTime, coordTypeFull, 0, 0 });

                MySqlCommand cmd;
                try
                {
                    // conn is passed by ref, so a replacement connection opened here also becomes
                    // the caller's connection for later packets.
                    cmd = new MySqlCommand("select version()", conn);
                    cmd.ExecuteNonQuery();
                }
                catch
                {
                    conn = new MySqlConnection(fmServer.getConnectionString());
                    conn.Open();
                }

                // The insert and LAST_INSERT_ID run on the same command and connection. The id is
                // per connection, so reading it elsewhere would not return this row's id.
                MySqlCommand command = new MySqlCommand(cmdText, conn);
                command.Parameters.Add(p);
                command.Prepare();
                command.ExecuteNonQuery();
                command.CommandText = "select LAST_INSERT_ID()";
                long lastInserted = Convert.ToInt64(command.ExecuteScalar());
                // The 1C export runs after the device row is stored. Its own errors are caught
                // inside insertInto1C and do not stop the status update here.
                if (Config1C.use1C)
                {
                    insertInto1C(IMEI, tp, obj.getAnalogCount, obj.getDigitCount, obj.getOutCount, obj.getCounterCount, obj.Uid, obj.Name, "Fort200");
                }
                
                // Polling info is updated before the sensor check, using the new row id and the
                // fixed bind reason.
                PollingInfo.updateData(tp, lastInserted, IMEI, (fmBindReasonsEnum)bindReason);
                fmPriorityEnum pOld = fmPriorityEnum.P_NotConnect;
                // The packet's power-dependent values are adjusted first, so the sensor check sees
                // the edited packet. The check may swap the object through the ref argument, which
                // is why it is cast back.
                fmUtils.editTPExtPowerDepence(ref tp, obj);
                fmObject deviceObject = obj;
                pOld = getSensorsPriority(tp, lastInserted, ref deviceObject, IMEI, ref conn);
                obj = (fmFort200)deviceObject;


                this.PollingInfo.updateStatus(pOld, IMEI);
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
            }
        }

        /// <summary>
        /// Stores a Morion AT300 packet using its own GPS state and a computed bind reason. The
        /// sensor and feature checks both run, and the smaller numeric priority of the two is
        /// reported.
        /// </summary>
        private void parseAT300Coord(Terminal_Paket tp, string EventTime, string IMEI, ref MySqlConnection conn)
        {
            try
            {
                fmMorionAT300 obj = (fmMorionAT300)PollingInfo.getObject(IMEI);

                // The GPS flag is 1 only for a present and valid fix. An invalid fix still writes
                // its latitude and longitude below, but with flag 0.
                int has_gps = 0;
                if (((tp.GPSData != null) && (tp.GPSData.State == GPSstate.GPS_valid)))
                {
                    has_gps = 1;
                }
                else has_gps = 0;

                int devicePacketType = 0;
                if (tp.PakType == PaketType.PT_current) devicePacketType = 0;
                if (tp.PakType == PaketType.PT_BlackBox) devicePacketType = 1;
                // coordBinding takes the packet by ref, so it can change tp before it is encoded
                // and stored. Its enum value becomes the third digit of the type code.
                int bindReason = (int)coordBinding(ref tp, IMEI, obj);
                // A packet without GPS data gets "0". With format "###.########", zero formats as
                // an empty string, so it is replaced by "0".
                string Lat = tp.GPSData != null ? tp.GPSData.Latitude.ToString("###.########", new CultureInfo("en-US")) : "0";
                if (string.IsNullOrEmpty(Lat)) Lat = "0";
                string Lon = tp.GPSData != null ? tp.GPSData.Longitude.ToString("###.########", new CultureInfo("en-US")) : "0";
                if (string.IsNullOrEmpty(Lon)) Lon = "0";
                byte[] pakBytes = null;

                if (!PacketParser.TranZcoding(tp, out pakBytes))
                {
                    fmServer.AddToLog("Ошибка конвертации пакета");
                    return;
                }

                MySqlParameter p = new MySqlParameter("?pak", MySqlDbType.VarBinary);
                p.Value = pakBytes;
                // For example, a valid fix in a live packet with bind reason 2 gives "102". A bind
                // reason of ten or more would make the code longer than three characters.
                string coordTypeFull = string.Format("{0}{1}{2}", has_gps, devicePacketType, bindReason);
                string cmdText = string.Format("insert into {0} (paket,eventtime,coordtype,lat,lon) values(@pak,'{1}','{2}',{3},{4})", new object[] { deviceTableName(IMEI), EventTime, coordTypeFull, Lat, Lon });

                MySqlCommand cmd;
                try
                {
                    cmd = new MySqlCommand("select version()", conn);
                    cmd.ExecuteNonQuery();
                }
                catch
                {
                    conn = new MySqlConnection(fmServer.getConnectionString());
                    conn.Open();
                }

                // The raw bytes go in as a bound binary parameter. The table name, time and
                // coordinates are formatted into the text.
                MySqlCommand command = new MySqlCommand(cmdText, conn);
                command.Parameters.Add(p);
                command.Prepare();

                command.ExecuteNonQuery();
                command.CommandText = "select LAST_INSERT_ID()";
                long lastInserted = Convert.ToInt64(command.ExecuteScalar());
                if (Config1C.use1C)
                {
                    insertInto1C(IMEI, tp, obj.getAnalogCount, obj.getDigitCount, obj.getOutCount, obj.getCounterCount, obj.Uid, obj.Name, "MorionAT300");
                }
                PollingInfo.updateData(tp, lastInserted, IMEI, (fmBindReasonsEnum)bindReason);
                fmPriorityEnum pOld = fmPriorityEnum.P_NotConnect;

                fmUtils.editTPExtPowerDepence(ref tp, obj);
                fmObject deviceObject = obj;
                pOld = getSensorsPriority(tp, lastInserted, ref deviceObject, IMEI, ref conn);
                obj = (fmMorionAT300)deviceObject;
                // Feature checks use the same connection and row id as the sensor check. Math.Min
                // keeps whichever priority has the lower enum value.
                fmPriorityEnum state = checkAllFeatures(ref conn, obj, tp, lastInserted, tp.Time, tp.PakType);
                pOld = (fmPriorityEnum)Math.Min((int)state, (int)pOld);
                PollingInfo.updateStatus(pOld, IMEI);
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
            }
        }

        /// <summary>
        /// Stores a Morion AT200 packet using the object's stored coordinates rather than the
        /// packet's. It always writes the GPS flag 1 and bind reason 3, then runs the same sensor
        /// and feature checks as the AT300 path.
        /// </summary>
        private void parseAT200Coord(Terminal_Paket tp, string EventTime, string IMEI, ref MySqlConnection conn)
        {
            try
            {
                fmMorionAT200 obj = (fmMorionAT200)PollingInfo.getObject(IMEI);
                int has_gps = 1;
                int devicePacketType = 0;
                if (tp.PakType == PaketType.PT_current) devicePacketType = 0;
                if (tp.PakType == PaketType.PT_BlackBox) devicePacketType = 1;
                int bindReason = 3;
                // Coordinates come from the device object's Lat and Lon, so the stored position is
                // whatever the object last held. A zero formats as empty and is replaced by "0".
                string Lat = obj.Lat.ToString("###.########", new CultureInfo("en-US"));
                if (string.IsNullOrEmpty(Lat)) Lat = "0";
                string Lon = obj.Lon.ToString("###.########", new CultureInfo("en-US"));
                if (string.IsNullOrEmpty(Lon)) Lon = "0";
                byte[] pakBytes = null;

                if (!PacketParser.TranZcoding(tp, out pakBytes))
                {
                    fmServer.AddToLog("Ошибка конвертации пакета");
                    return;
                }

                MySqlParameter p = new MySqlParameter("?pak", MySqlDbType.VarBinary);
                p.Value = pakBytes;
                // The code is always "103" or "113", as in the Fort200 path, because both the GPS
                // flag and the bind reason are fixed.
                string coordTypeFull = string.Format("{0}{1}{2}", has_gps, devicePacketType, bindReason);
                string cmdText = string.Format("insert into {0} (paket,eventtime,coordtype,lat,lon) values(@pak,'{1}','{2}',{3},{4})", new object[] { deviceTableName(IMEI), EventTime, coordTypeFull, Lat, Lon });

                MySqlCommand cmd;
                try
                {
                    cmd = new MySqlCommand("select version()", conn);
                    cmd.ExecuteNonQuery();
                }
                catch
                {
                    conn = new MySqlConnection(fmServer.getConnectionString());
                    conn.Open();
                }

                MySqlCommand command = new MySqlCommand(cmdText, conn);
                command.Parameters.Add(p);
                command.Prepare();
                command.ExecuteNonQuery();
                command.CommandText = "select LAST_INSERT_ID()";
                // The new row id links this packet to the polling update, the sensor check and the
                // feature checks that follow.
                long lastInserted = Convert.ToInt64(command.ExecuteScalar());
                if (Config1C.use1C)
                {
                    insertInto1C(IMEI, tp, obj.getAnalogCount, obj.getDigitCount, obj.getOutCount, obj.getCounterCount, obj.Uid, obj.Name, "MorionAT200");
                }
                PollingInfo.updateData(tp, lastInserted, IMEI, (fmBindReasonsEnum)bindReason);
                fmPriorityEnum pOld = fmPriorityEnum.P_NotConnect;

                fmUtils.editTPExtPowerDepence(ref tp, obj);
                fmObject deviceObject = obj;
                pOld = getSensorsPriority(tp, lastInserted, ref deviceObject, IMEI, ref conn);
                obj = (fmMorionAT200)deviceObject;

                // The feature check sees the packet after the power edit and the object returned
                // by the sensor check. The lower of the two priority values becomes the status.
                fmPriorityEnum state = checkAllFeatures(ref conn, obj, tp, lastInserted, tp.Time, tp.PakType);
                pOld = (fmPriorityEnum)Math.Min((int)state, (int)pOld);


                this.PollingInfo.updateStatus(pOld, IMEI);
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
            }
        }
    }
}
