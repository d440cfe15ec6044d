/*
 * Receives already-parsed packets from five terminal models and turns each into a stored
 * coordinate row plus updated in-memory state and a priority status. Each handler follows the same
 * path. It sets presence flags and formats coordinates from the packet, lets coordBinding pick a
 * reason, and re-encodes the packet with PacketParser.TranZcoding. It inserts a row into the
 * terminal's own table, reads back the new id, then passes that id to the 1C export,
 * PollingInfo.updateData, getSensorsPriority and checkAllFeatures. The connection is passed by ref
 * and may be replaced by a fresh one mid-call. The Autopeleng handler adds counters from the
 * previous stored packet, and the IntelliTrac-A1 handler fills in power and accelerometer values
 * kept in fm_itxa1_info.
 */
using System;
using MySql.Data.MySqlClient;
using System.Net.Sockets;
using LanviNo;
using System.Data;
using System.IO.Compression;
using System.Globalization;

namespace FM_Library
{
    public partial class fmPollCoords
    {
        #region PollingCoords
        /**
         * @brief Разбор пакета терминала Hiton
         * 
         * @param tp - Пакет
         * @param EventTime - Время пришедшего пакета
         * @param IMEI - IMEI терминала
         * @param conn - Соединение с БД
         */
        private void parseHitonCoord(Terminal_Paket tp, string EventTime, string IMEI, ref MySqlConnection conn)
        {
            // The whole handler sits in one try, so any failure is reported through
            // fmServer.OnError and the packet is dropped. If the failure comes after the insert,
            // the stored row stays but PollingInfo is not updated.
            try
            {
                // The cast assumes the object registered for this IMEI is an fmHiton. Any other
                // type throws InvalidCastException, which the outer catch reports before anything
                // is stored.
                fmHiton inf = (fmHiton)PollingInfo.getObject(IMEI);
                // havegps (valid fix) and havecoord (GPS block present) differ: a packet with an
                // invalid fix still stores its coordinates with havecoord 1 but havegps 0.
                int havegps = 0;
                int havecoord = 0;
                int haveio = 0;
                // Defaults of "0" are written into the SQL text when the packet has no GPS block.
                string lat = "0";
                string lon = "0";
                if (tp.GPSData != null)
                {
                    if (tp.GPSData.State == GPSstate.GPS_valid)
                    {
                        havegps = 1;
                    }
                    else
                        havegps = 0;
                    havecoord = 1;
                    // The "###." pattern has no zero placeholder, so a latitude of exactly 0
                    // formats as an empty string and is replaced by "0" below. 0.5 gives ".5" and
                    // -55.75 gives "-55.75". The en-US culture keeps the decimal point a dot,
                    // which the value needs because it is spliced straight into the SQL text.
                    lat = tp.GPSData.Latitude.ToString("###.########", new CultureInfo("en-US"));
                    if (string.IsNullOrEmpty(lat))
                        lat = "0";
                    lon = tp.GPSData.Longitude.ToString("###.########", new CultureInfo("en-US"));
                    if (string.IsNullOrEmpty(lon))
                        lon = "0";
                }
                // has_io records only whether an IO block exists, not its contents.
                if (tp.IOData != null)
                    haveio = 1;

                int ReportMode = 0;//Тип точки
                // Any packet type other than PT_current or PT_BlackBox is stored with report mode 0.
                if (tp.PakType == PaketType.PT_current)
                    ReportMode = 0;
                if (tp.PakType == PaketType.PT_BlackBox)
                    ReportMode = 1;
                // coordBinding receives tp by ref, so it can change the packet before it is
                // encoded below. Its numeric result becomes the last part of coordtype and is
                // later cast back to fmBindReasonsEnum for updateData.
                int reason = (int)coordBinding(ref tp, IMEI, inf);
                byte[] pak;
                // On a failed re-encode the packet is only logged and the method returns, so
                // nothing is stored and neither the status nor PollingInfo is touched.
                if (!PacketParser.TranZcoding(tp, out pak))
                {
                    fmServer.AddToLog("Ошибка конвертации пакета");
                    return;
                }
                MySqlParameter blob = new MySqlParameter("?pak", MySqlDbType.VarBinary);
                blob.Value = pak;
                // coordtype concatenates the three numbers without separators. A valid fix (1) in
                // a black-box packet (1) with reason 3 gives "113", and reason 12 would give
                // "1112".
                string TP = String.Format("{0}{1}{2}", havegps, ReportMode, reason);

                // Only the packet blob and the event time are bound as parameters. The table name
                // comes from coordTableName, and the coordinate strings and 0/1 flags are
                // formatted into the statement text.
                string insertSql = String.Format("insert into {0} (paket,eventtime,coordtype,lat,lon,has_gps,has_io) values(@pak,@time,'{1}',{2},{3},{4},{5})",
                            coordTableName(IMEI), TP, lat, lon, havecoord, haveio);
                try
                {
                    //Проверяет, не закрыто ли соединение (Mysql server gone away, проверка безопасности и не совсем эффективная)
                    MySqlCommand cmd_test = new MySqlCommand("select version()", conn);
                    // A cheap round trip that throws if the server has dropped the connection.
                    cmd_test.ExecuteNonQuery();
                }
                catch
                {
                    // Because conn is a ref parameter, the replacement connection also goes back
                    // to the caller. All later commands in this method, including
                    // getSensorsPriority and checkAllFeatures, receive the new one.
                    conn = new MySqlConnection(fmServer.getConnectionString());
                    conn.Open();
                }
                MySqlCommand cmd = new MySqlCommand(insertSql, conn);
                cmd.Parameters.Add(blob);
                cmd.Parameters.AddWithValue("@time", EventTime);
                // Preparing after the parameters are attached lets the driver send the blob as
                // binary instead of embedding it in the text.
                cmd.Prepare();
                cmd.ExecuteNonQuery();
                // Reached only after the insert succeeded.
                fmServer.AddToLog("Hiton packet ok!");
                
                //цепляемся за вставленный id
                cmd.CommandText = "select LAST_INSERT_ID()";
                // LAST_INSERT_ID is per connection, so reusing cmd (same conn) right after the
                // insert returns the id of this row. The id links the row to the in-memory data,
                // sensor checks and feature checks that follow.
                long PackID = Convert.ToInt64(cmd.ExecuteScalar());
                if (Config1C.use1C)
                {
                    // The 1C export runs only when it is switched on in Config1C, and it receives
                    // the packet as it stands after coordBinding.
                    insertInto1C(IMEI, tp, inf.getAnalogCount, inf.getDigitCount, inf.getOutCount, inf.getCounterCount, inf.Uid, inf.Name, "Hiton");
                }
                // updateData receives tp before editTPExtPowerDepence below adjusts it.
                PollingInfo.updateData(tp, PackID, IMEI, (fmBindReasonsEnum)reason);
                //Обновим инфу о состоянии
                fmPriorityEnum res = fmPriorityEnum.P_NotConnect;
                // Works on tp by ref with the terminal's settings, so the sensor priority below
                // sees the adjusted packet while the stored blob does not.
                fmUtils.editTPExtPowerDepence(ref tp, inf);
                fmObject so = inf;
                // getSensorsPriority takes the object as fmObject by ref. The cast back keeps the
                // local typed variable in step with whatever object the call leaves there.
                res = getSensorsPriority(tp, PackID, ref so, IMEI, ref conn);
                inf = (fmHiton)so;

                // Feature checks run only for a valid fix. Otherwise minres stays at P_NotConnect,
                // and the final status is the lower of P_NotConnect and the sensor result.
                fmPriorityEnum minres = fmPriorityEnum.P_NotConnect;
                if (tp.GPSData != null)
                    if (tp.GPSData.State == GPSstate.GPS_valid)
                        minres = checkAllFeatures(ref conn, inf, tp, PackID, tp.Time, tp.PakType);
                // Priorities are compared by their numeric enum values, and the smaller one wins.
                res = (fmPriorityEnum)Math.Min((int)minres, (int)res);

                // The status is written only after the row, the in-memory data and all checks are
                // done.
                PollingInfo.updateStatus(res, IMEI);

            }
            catch (Exception ex1)
            {
                // The error is reported and swallowed, so the caller continues with the next
                // packet.
                fmServer.OnError(ex1);
            }
        }
        /**
         * @brief Разбор пакета терминала NUC-51
         * 
         * @param tp - Пакет
         * @param EventTime - Время пришедшего пакета
         * @param IMEI - IMEI терминала
         * @param conn - Соединение с БД
         */
        private void parseNUCCoord(Terminal_Paket tp, string EventTime, string IMEI, ref MySqlConnection conn)
        {
            // Same sequence as the Hiton handler, applied to an NUC-51 terminal, and any failure
            // is caught and reported below.
            try
            {
                // Throws InvalidCastException if the IMEI is registered with a different terminal
                // class, and the catch at the end then reports it.
                fmNUC051Class inf = (fmNUC051Class)PollingInfo.getObject(IMEI);
                int havegps = 0;
                int havecoord = 0;
                int haveio = 0;
                string lat = "0";
                string lon = "0";
                if (tp.GPSData != null)
                {
                    if (tp.GPSData.State == GPSstate.GPS_valid)
                    {
                        havegps = 1;
                    }
                    else
                        havegps = 0;
                    havecoord = 1;
                    // A zero coordinate formats to an empty string with this pattern and falls
                    // back to "0" just below.
                    lat = tp.GPSData.Latitude.ToString("###.########", new CultureInfo("en-US"));
                    if (string.IsNullOrEmpty(lat))
                        lat = "0";
                    lon = tp.GPSData.Longitude.ToString("###.########", new CultureInfo("en-US"));
                    if (string.IsNullOrEmpty(lon))
                        lon = "0";
                }
                if (tp.IOData != null)
                    haveio = 1;
                int ReportMode = 0;//Тип точки
                if (tp.PakType == PaketType.PT_current)
                    ReportMode = 0;
                if (tp.PakType == PaketType.PT_BlackBox)
                    ReportMode = 1;
                // The reason is taken before encoding, so any change coordBinding makes to tp is
                // part of the stored blob.
                int reason = (int)coordBinding(ref tp, IMEI, inf);
                byte[] pak;
                // A failed encode ends processing for this packet without any database write.
                if (!PacketParser.TranZcoding(tp, out pak))
                {
                    fmServer.AddToLog("Ошибка конвертации пакета");
                    return;
                }
                MySqlParameter blob = new MySqlParameter("?pak", MySqlDbType.VarBinary);
                blob.Value = pak;
                // Three digits side by side: fix validity, report mode, binding reason.
                string TP = String.Format("{0}{1}{2}", havegps, ReportMode, reason);

                // Column values other than the blob and the time are inlined into the statement
                // text.
                string insertSql = String.Format("insert into {0} (paket,eventtime,coordtype,lat,lon,has_gps,has_io) values(@pak,@time,'{1}',{2},{3},{4},{5})",
                            coordTableName(IMEI), TP, lat, lon, havecoord, haveio);
                try
                {
                    //Проверяет, не закрыто ли соединение (Mysql server gone away, проверка безопасности и не совсем эффективная)
                    MySqlCommand cmd_test = new MySqlCommand("select version()", conn);
                    // If this probe throws, the connection is rebuilt and opened before the
                    // insert.
                    cmd_test.ExecuteNonQuery();
                }
                catch
                {
                    conn = new MySqlConnection(fmServer.getConnectionString());
                    conn.Open();
                }
                MySqlCommand cmd = new MySqlCommand(insertSql, conn);
                cmd.Parameters.Add(blob);
                cmd.Parameters.AddWithValue("@time", EventTime);
                cmd.Prepare();
                cmd.ExecuteNonQuery();
                // Same command object and therefore the same connection, which is what ties
                // LAST_INSERT_ID to the row just inserted.
                cmd.CommandText = "select LAST_INSERT_ID()";
                long PackID = Convert.ToInt64(cmd.ExecuteScalar());
                if (Config1C.use1C)
                {
                    // The source label "NUC-51" goes to the 1C export with the object's input and
                    // output counts, Uid and Name.
                    insertInto1C(IMEI, tp, inf.getAnalogCount, inf.getDigitCount, inf.getOutCount, inf.getCounterCount, inf.Uid, inf.Name, "NUC-51");
                }
                PollingInfo.updateData(tp, PackID, IMEI, (fmBindReasonsEnum)reason);
                //Обновим инфу о состоянии
                fmPriorityEnum res = fmPriorityEnum.P_NotConnect;
                fmUtils.editTPExtPowerDepence(ref tp, inf);
                fmObject so = inf;
                // Runs after editTPExtPowerDepence has adjusted tp.
                res = getSensorsPriority(tp, PackID, ref so, IMEI, ref conn);
                inf = (fmNUC051Class)so;

                fmPriorityEnum minres = fmPriorityEnum.P_NotConnect;
                if (tp.GPSData != null)
                    if (tp.GPSData.State == GPSstate.GPS_valid)
                        minres = checkAllFeatures(ref conn, inf, tp, PackID, tp.Time, tp.PakType);
                // Takes the numerically smaller of the sensor and feature priorities.
                res = (fmPriorityEnum)Math.Min((int)minres, (int)res);

                PollingInfo.updateStatus(res, IMEI);

            }
            catch (Exception ex1)
            {
                fmServer.OnError(ex1);
            }
        }
        /**
         * @brief Разбор пакета терминала Autopeleng
         * 
         * @param tp - Пакет
         * @param EventTime - Время пришедшего пакета
         * @param IMEI - IMEI терминала
         * @param conn - Соединение с БД
         */
        private void parseAutopelengCoord(Terminal_Paket tp, string EventTime, string IMEI, ref MySqlConnection conn)
        {
            // Like the other handlers, with one addition: counters 1 and 2 accumulate across
            // packets from the last stored packet for this IMEI.
            try
            {
                // Requires the IMEI to be registered as an fmAutopeleng; otherwise the cast throws
                // and the outer catch reports it.
                fmAutopeleng inf = (fmAutopeleng)PollingInfo.getObject(IMEI);
                int havegps = 0;
                int havecoord = 0;
                int haveio = 0;
                string lat = "0";
                string lon = "0";
                if (tp.GPSData != null)
                {
                    if (tp.GPSData.State == GPSstate.GPS_valid)
                    {
                        havegps = 1;
                    }
                    else
                        havegps = 0;
                    havecoord = 1;
                    // Zero formats to an empty string with "###.########", hence the "0" fallback.
                    lat = tp.GPSData.Latitude.ToString("###.########", new CultureInfo("en-US"));
                    if (string.IsNullOrEmpty(lat))
                        lat = "0";
                    lon = tp.GPSData.Longitude.ToString("###.########", new CultureInfo("en-US"));
                    if (string.IsNullOrEmpty(lon))
                        lon = "0";
                }
                if (tp.IOData != null)
                    haveio = 1;
                int ReportMode = 0;//Тип точки
                if (tp.PakType == PaketType.PT_current)
                    ReportMode = 0;
                if (tp.PakType == PaketType.PT_BlackBox)
                    ReportMode = 1;
                // coordBinding can modify tp by ref before both the encoding and the counter merge
                // below.
                int reason = (int)coordBinding(ref tp, IMEI, inf);
                byte[] pak;
                // The blob is produced here, before the counter merge, so the stored packet keeps
                // this packet's own counter values.
                if (!PacketParser.TranZcoding(tp, out pak))
                {
                    fmServer.AddToLog("Ошибка конвертации пакета");
                    return;
                }
                fmLastObjectInfo lastobjinfo;
                Terminal_Paket tp1;
                try
                {
                    // The merge is done only when PollingInfo already holds earlier data for this
                    // IMEI; the first packet keeps its own counters.
                    if (PollingInfo.LastInfo.ContainsKey(IMEI))
                    {
                        lastobjinfo = (fmLastObjectInfo)PollingInfo.LastInfo[IMEI];
                        tp1 = new Terminal_Paket();
                        // The previous packet is held as raw bytes in lastobjinfo.paket and must
                        // be decoded again with Razbor before its counters can be read.
                        if (this.PacketParser.Razbor(lastobjinfo.paket, out tp1))
                        {
                            if (tp1.ExtendedData != null && tp.ExtendedData != null)
                            {
                                // A counter is added only when both values are non-negative, so a
                                // negative value on either side leaves the current counter
                                // unchanged. Previous 120 plus current 5 sets counter 1 to 125.
                                // The merged values reach the 1C export, updateData and the
                                // priority checks.
                                if (tp1.ExtendedData.getCounter(1) >= 0 && tp.ExtendedData.getCounter(1) >= 0)
                                    tp.ExtendedData.setCounter(1, (tp1.ExtendedData.getCounter(1) + tp.ExtendedData.getCounter(1)));
                                if (tp1.ExtendedData.getCounter(2) >= 0 && tp.ExtendedData.getCounter(2) >= 0)
                                    tp.ExtendedData.setCounter(2, (tp1.ExtendedData.getCounter(2) + tp.ExtendedData.getCounter(2)));
                            }
                        }
                    }
                }
                catch
                { }
                // Any error in the merge is swallowed and the packet continues with the counters
                // it had.
                MySqlParameter blob = new MySqlParameter("?pak", MySqlDbType.VarBinary);
                blob.Value = pak;
                string TP = String.Format("{0}{1}{2}", havegps, ReportMode, reason);

                string insertSql = String.Format("insert into {0} (paket,eventtime,coordtype,lat,lon,has_gps,has_io) values(@pak,@time,'{1}',{2},{3},{4},{5})",
                            coordTableName(IMEI), TP, lat, lon, havecoord, haveio);
                try
                {
                    //Проверяет, не закрыто ли соединение (Mysql server gone away, проверка безопасности и не совсем эффективная)
                    MySqlCommand cmd_test = new MySqlCommand("select version()", conn);
                    // Probes the connection; on failure the catch opens a replacement that the
                    // caller also sees through ref.
                    cmd_test.ExecuteNonQuery();
                }
                catch
                {
                    conn = new MySqlConnection(fmServer.getConnectionString());
                    conn.Open();
                }
                MySqlCommand cmd = new MySqlCommand(insertSql, conn);
                cmd.Parameters.Add(blob);
                cmd.Parameters.AddWithValue("@time", EventTime);
                cmd.Prepare();
                cmd.ExecuteNonQuery();
                cmd.CommandText = "select LAST_INSERT_ID()";
                // The new row id, read on the same connection as the insert.
                long PackID = Convert.ToInt64(cmd.ExecuteScalar());
                if (Config1C.use1C)
                {
                    insertInto1C(IMEI, tp, inf.getAnalogCount, inf.getDigitCount, inf.getOutCount, inf.getCounterCount, inf.Uid, inf.Name, "Autopeleng");
                }
                PollingInfo.updateData(tp, PackID, IMEI, (fmBindReasonsEnum)reason);
                //Обновим инфу о состоянии
                fmPriorityEnum res = fmPriorityEnum.P_NotConnect;
                fmUtils.editTPExtPowerDepence(ref tp, inf);
                fmObject so = inf;
                // Receives tp with the merged counters and the power adjustment.
                res = getSensorsPriority(tp, PackID, ref so, IMEI, ref conn);
                inf = (fmAutopeleng)so;

                fmPriorityEnum minres = fmPriorityEnum.P_NotConnect;
                if (tp.GPSData != null)
                    if (tp.GPSData.State == GPSstate.GPS_valid)
                        minres = checkAllFeatures(ref conn, inf, tp, PackID, tp.Time, tp.PakType);
                // The final status is the smaller numeric priority of the two checks.
                res = (fmPriorityEnum)Math.Min((int)minres, (int)res);

                PollingInfo.updateStatus(res, IMEI);

            }
            catch (Exception ex1)
            {
                fmServer.OnError(ex1);
            }
        }
        /**
         * @brief Разбор пакета терминала IntelliTrac - A1
         * 
         * @param tp - Пакет
         * @param EventTime - Время пришедшего пакета
         * @param IMEI - IMEI терминала
         * @param conn - Соединение с БД
         */
        private void parseIntelliTracA1Coord(Terminal_Paket tp, string EventTime, string IMEI, ref MySqlConnection conn)
        {
            // Like the other handlers, but first corrects the power readings and the accelerometer
            // input using the per-IMEI row in fm_itxa1_info, so the corrected values are encoded
            // and stored.
            try
            {
                // Requires the IMEI to be registered as fmIntelliTracA1; otherwise the cast throws
                // and the outer catch reports it.
                fmIntelliTracA1 inf = (fmIntelliTracA1)PollingInfo.getObject(IMEI);
                int havegps = 0;
                int havecoord = 0;
                int haveio = 0;
                string lat = "0";
                string lon = "0";
                if (tp.GPSData != null)
                {
                    if (tp.GPSData.State == GPSstate.GPS_valid)
                    {
                        havegps = 1;
                    }
                    else
                        havegps = 0;
                    havecoord = 1;
                    // Formatted from the packet before the correction block, which changes only
                    // power and input 6.
                    lat = tp.GPSData.Latitude.ToString("###.########", new CultureInfo("en-US"));
                    if (string.IsNullOrEmpty(lat))
                        lat = "0";
                    lon = tp.GPSData.Longitude.ToString("###.########", new CultureInfo("en-US"));
                    if (string.IsNullOrEmpty(lon))
                        lon = "0";
                }
                if (tp.IOData != null)
                    haveio = 1;

                //Блок сравнения уровней напряжения на аппрате
                try
                {
                    // When both readings are above 65.54, the last values saved for this IMEI are
                    // used instead. With no saved row, both become 0.
                    if (tp.TerminalInfo.ExtPower > 65.54 && tp.TerminalInfo.IntPower > 65.54)//Если уровни не определ
                    {
                        MySqlDataAdapter adap = new MySqlDataAdapter("select * from fm_itxa1_info where imei=@imei", conn);
                        adap.SelectCommand.Parameters.AddWithValue("@imei", IMEI);
                        DataTable dt = new DataTable();
                        adap.Fill(dt);
                        if (dt.Rows.Count > 0)
                        {
                            tp.TerminalInfo.IntPower = Convert.ToDouble(dt.Rows[0]["intpwr"]);
                            tp.TerminalInfo.ExtPower = Convert.ToDouble(dt.Rows[0]["extpwr"]);
                        }
                        else
                        {
                            tp.TerminalInfo.IntPower = 0;
                            tp.TerminalInfo.ExtPower = 0;
                        }
                    }
                    else
                    {
                        // Plausible readings are saved for later packets. The pattern
                        // "##0.########" keeps a leading zero, so 0 gives "0" and 12.5 gives
                        // "12.5". If no row exists for the IMEI, the update changes nothing.
                        MySqlCommand cmdintex = new MySqlCommand(String.Format("update fm_itxa1_info set intpwr={0},extpwr={1} where imei=@imei", tp.TerminalInfo.IntPower.ToString("##0.########", new CultureInfo("en-US")), tp.TerminalInfo.ExtPower.ToString("##0.########", new CultureInfo("en-US"))), conn);
                        cmdintex.Parameters.AddWithValue("@imei", IMEI);
                        cmdintex.ExecuteNonQuery();
                    }

                    // The accelerometer is corrected only for packets with a valid fix and an IO
                    // block.
                    if (tp.GPSData != null && tp.GPSData.State == GPSstate.GPS_valid && tp.IOData != null)//Если определены координаты
                    {
                        int accelstate = 0;
                        // Digital input 6 set in the packet means the accelerometer is on, and
                        // that is stored as 1.
                        if (tp.IOData.getDigitInputValue(6))
                        {
                            accelstate = 1;
                        }
                        else
                        {//Анализируем значение в таблице
                            // With input 6 off and speed above 0, the last stored accel value is
                            // taken. At speed 0 accelstate stays 0.
                            if (tp.GPSData.Speed > 0)//Если скорость больше 0
                            {
                                MySqlCommand cmdaccel = new MySqlCommand("select accel from fm_itxa1_info where imei=@imei", conn);
                                cmdaccel.Parameters.AddWithValue("@imei", IMEI);
                                object tmp1 = cmdaccel.ExecuteScalar();
                                if (tmp1 != null)
                                    int.TryParse(tmp1.ToString(), out accelstate);
                            }
                            // Writes the derived state back into input 6; any nonzero accelstate
                            // becomes true. Input 6 off, speed 40 and stored accel 1 make input 6
                            // true.
                            tp.IOData.setDigitInputValue(6, Convert.ToBoolean(accelstate));
                        }
                        // The derived state is saved every time. A stationary packet with input 6
                        // off therefore resets the stored value to 0.
                        MySqlCommand cmdIO = new MySqlCommand(String.Format("update fm_itxa1_info set accel={0} where imei=@imei", accelstate), conn);
                        cmdIO.Parameters.AddWithValue("@imei", IMEI);
                        cmdIO.ExecuteNonQuery();

                    }
                }
                catch (Exception ex1)
                {
                    // Errors in the correction block are reported but do not stop the packet from
                    // being stored.
                    fmServer.OnError(ex1);
                }


                int ReportMode = 0;//Тип точки
                if (tp.PakType == PaketType.PT_current)
                    ReportMode = 0;
                if (tp.PakType == PaketType.PT_BlackBox)
                    ReportMode = 1;
                // Runs after the power and accelerometer corrections, so coordBinding and the
                // encoder see the corrected packet.
                int reason = (int)coordBinding(ref tp, IMEI, inf);
                byte[] pak;
                // If encoding fails, the corrections already saved to fm_itxa1_info remain but no
                // coordinate row is written.
                if (!PacketParser.TranZcoding(tp, out pak))
                {
                    fmServer.AddToLog("Ошибка конвертации пакета");
                    return;
                }
                MySqlParameter blob = new MySqlParameter("?pak", MySqlDbType.VarBinary);
                blob.Value = pak;
                // Validity digit, report mode digit, then the binding reason.
                string TP = String.Format("{0}{1}{2}", havegps, ReportMode, reason);

                string insertSql = String.Format("insert into {0} (paket,eventtime,coordtype,lat,lon,has_gps,has_io) values(@pak,@time,'{1}',{2},{3},{4},{5})",
                            coordTableName(IMEI), TP, lat, lon, havecoord, haveio);
                try
                {
                    //Проверяет, не закрыто ли соединение (Mysql server gone away, проверка безопасности и не совсем эффективная)
                    MySqlCommand cmd_test = new MySqlCommand("select version()", conn);
                    // A failing probe leads to a new connection, which is handed back to the
                    // caller through ref.
                    cmd_test.ExecuteNonQuery();
                }
                catch
                {
                    conn = new MySqlConnection(fmServer.getConnectionString());
                    conn.Open();
                }
                MySqlCommand cmd = new MySqlCommand(insertSql, conn);
                cmd.Parameters.Add(blob);
                cmd.Parameters.AddWithValue("@time", EventTime);
                cmd.Prepare();
                cmd.ExecuteNonQuery();
                cmd.CommandText = "select LAST_INSERT_ID()";
                // Read on the same command and connection as the insert, so it returns this row's
                // id.
                long PackID = Convert.ToInt64(cmd.ExecuteScalar());
                if (Config1C.use1C)
                {
                    insertInto1C(IMEI, tp, inf.getAnalogCount, inf.getDigitCount, inf.getOutCount, inf.getCounterCount, inf.Uid, inf.Name, "IntelliTrac-A1");
                }
                PollingInfo.updateData(tp, PackID, IMEI, (fmBindReasonsEnum)reason);
                //Обновим инфу о состоянии
                fmPriorityEnum res = fmPriorityEnum.P_NotConnect;
                fmUtils.editTPExtPowerDepence(ref tp, inf);
                fmObject so = inf;
                // Sensor priority is computed from the corrected and power-adjusted packet.
                res = getSensorsPriority(tp, PackID, ref so, IMEI, ref conn);
                inf = (fmIntelliTracA1)so;

                fmPriorityEnum minres = fmPriorityEnum.P_NotConnect;
                if (tp.GPSData != null)
                {
                    if (tp.GPSData.State == GPSstate.GPS_valid)
                    {
                        minres = checkAllFeatures(ref conn, inf, tp, PackID, tp.Time, tp.PakType);
                    }
                }
                // The smaller numeric priority becomes the terminal's status.
                res = (fmPriorityEnum)Math.Min((int)minres, (int)res);

                PollingInfo.updateStatus(res, IMEI);

            }
            catch (Exception ex1)
            {
                fmServer.OnError(ex1);
            }
        }
        /**
         * @brief Разбор пакета терминала Sky Picher - Android
         * 
         * @param tp - Пакет
         * @param EventTime - Время пришедшего пакета
         * @param IMEI - IMEI терминала
         * @param conn - Соединение с БД
         */
        private void parseSkyAndroidCoord(Terminal_Paket tp, string EventTime, string IMEI, ref MySqlConnection conn)
        {
            // Same sequence as the Hiton handler, applied to a Sky Android terminal, and any
            // failure is caught and reported below.
            try
            {
                // Requires an fmSkyAndroid registration for this IMEI; any other type fails the
                // cast and is reported by the outer catch.
                fmSkyAndroid inf = (fmSkyAndroid)PollingInfo.getObject(IMEI);
                int havegps = 0;
                int havecoord = 0;
                int haveio = 0;
                string lat = "0";
                string lon = "0";
                if (tp.GPSData != null)
                {
                    if (tp.GPSData.State == GPSstate.GPS_valid)
                    {
                        havegps = 1;
                    }
                    else
                        havegps = 0;
                    havecoord = 1;
                    // Exactly 0 comes out empty under this pattern and is replaced by "0".
                    lat = tp.GPSData.Latitude.ToString("###.########", new CultureInfo("en-US"));
                    if (string.IsNullOrEmpty(lat))
                        lat = "0";
                    lon = tp.GPSData.Longitude.ToString("###.########", new CultureInfo("en-US"));
                    if (string.IsNullOrEmpty(lon))
                        lon = "0";
                }
                if (tp.IOData != null)
                    haveio = 1;

                int ReportMode = 0;//Тип точки
                if (tp.PakType == PaketType.PT_current)
                    ReportMode = 0;
                if (tp.PakType == PaketType.PT_BlackBox)
                    ReportMode = 1;
                // coordBinding can change tp by ref, and its result is reused as the bind reason
                // for updateData.
                int reason = (int)coordBinding(ref tp, IMEI, inf);
                byte[] pak;
                // Nothing is written when encoding fails; the packet is only logged.
                if (!PacketParser.TranZcoding(tp, out pak))
                {
                    fmServer.AddToLog("Ошибка конвертации пакета");
                    return;
                }
                MySqlParameter blob = new MySqlParameter("?pak", MySqlDbType.VarBinary);
                blob.Value = pak;
                string TP = String.Format("{0}{1}{2}", havegps, ReportMode, reason);

                // Inlines the per-IMEI table name, coordtype, coordinates and flags; only @pak and
                // @time are bound.
                string insertSql = String.Format("insert into {0} (paket,eventtime,coordtype,lat,lon,has_gps,has_io) values(@pak,@time,'{1}',{2},{3},{4},{5})",
                            coordTableName(IMEI), TP, lat, lon, havecoord, haveio);
                try
                {
                    //Проверяет, не закрыто ли соединение (Mysql server gone away, проверка безопасности и не совсем эффективная)
                    MySqlCommand cmd_test = new MySqlCommand("select version()", conn);
                    // Probe only; on failure the catch swaps in a freshly opened connection.
                    cmd_test.ExecuteNonQuery();
                }
                catch
                {
                    conn = new MySqlConnection(fmServer.getConnectionString());
                    conn.Open();
                }
                MySqlCommand cmd = new MySqlCommand(insertSql, conn);
                cmd.Parameters.Add(blob);
                cmd.Parameters.AddWithValue("@time", EventTime);
                cmd.Prepare();
                cmd.ExecuteNonQuery();
                cmd.CommandText = "select LAST_INSERT_ID()";
                // Same connection as the insert, so this is the id of the row just written.
                long PackID = Convert.ToInt64(cmd.ExecuteScalar());
                if (Config1C.use1C)
                {
                    insertInto1C(IMEI, tp, inf.getAnalogCount, inf.getDigitCount, inf.getOutCount, inf.getCounterCount, inf.Uid, inf.Name, "SkyAndroid");
                }
                PollingInfo.updateData(tp, PackID, IMEI, (fmBindReasonsEnum)reason);
                //Обновим инфу о состоянии
                fmPriorityEnum res = fmPriorityEnum.P_NotConnect;
                fmUtils.editTPExtPowerDepence(ref tp, inf);
                fmObject so = inf;
                // The object may come back replaced through ref and is cast back to fmSkyAndroid.
                res = getSensorsPriority(tp, PackID, ref so, IMEI, ref conn);
                inf = (fmSkyAndroid)so;

                fmPriorityEnum minres = fmPriorityEnum.P_NotConnect;
                if (tp.GPSData != null)
                    if (tp.GPSData.State == GPSstate.GPS_valid)
                        minres = checkAllFeatures(ref conn, inf, tp, PackID, tp.Time, tp.PakType);
                // Combines the sensor and feature priorities by taking the smaller numeric value.
                res = (fmPriorityEnum)Math.Min((int)minres, (int)res);

                PollingInfo.updateStatus(res, IMEI);

            }
            catch (Exception ex1)
            {
                fmServer.OnError(ex1);
            }
        }

        /**
         * @brief Имя таблицы координат терминала в кавычках MySQL
         * 
         * @param IMEI - IMEI терминала
         */
        private static string coordTableName(string IMEI)
        {
            // The IMEI goes inside MySQL backtick quoting, and any backtick in it is doubled so
            // the name cannot end the quoted identifier early. IMEI "123" gives `fm_t123`.
            return "`fm_t" + IMEI.Replace("`", "``") + "`";
        }

        #endregion
    }
}
