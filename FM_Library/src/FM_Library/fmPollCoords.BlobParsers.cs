/*
 * Turns a decoded terminal packet from one of six tracker models into a stored coordinate row and
 * an updated live status. Each parser gets the device object for the IMEI, derives GPS flags,
 * latitude/longitude text and a three-part coordinate type, and asks coordBinding for a binding
 * reason. It then encodes the packet with PacketParser.TranZcoding and inserts it into that
 * device's own fm_t table. The new row id feeds the optional 1C event, PollingInfo.updateData,
 * getSensorsPriority and, for valid fixes, checkAllFeatures; the lower priority goes to
 * PollingInfo.updateStatus. The caller's connection is passed by ref and may be replaced.
 */
using System;
using System.Data;

using System.Data.SqlClient;

using MySql.Data;
using MySql.Data.MySqlClient;
using LanviNo;
using MapWinGeoProc;
using FM_Library;



namespace FM_Library
{
    /// <summary>
    /// Класс, обрабатывающий координаты.
    /// </summary>
    public partial class fmPollCoords
    {
        /// <summary>
        /// Разбор страшного BLOB'а с ТП
        /// </summary>
        private void parseAutoGrafV7Coord(LanviNo.Terminal_Paket tp, string EventTime, string IMEI, ref MySqlConnection conn)
        {
            // The whole pipeline runs inside one try. Any exception from the cast, the database or
            // a helper goes to fmServer.OnError, and the method returns normally with the
            // remaining steps skipped. Unlike the other parsers, this one first syncs power,
            // analog and counter readings with the fm_autograph_info row for this IMEI.
            try
            {
                // The object registered for this IMEI must be an fmAutoGrafV7; any other type
                // throws InvalidCastException here, and nothing is stored.
                fmAutoGrafV7 FM_device = (fmAutoGrafV7)(PollingInfo.getObject(IMEI));
                // Becomes 1 only when the packet has a valid GPS fix, and it ends up as the first
                // digit of coordTypeFull.
                int has_gps = 0;
                // Set to 1 whenever a GPS block is present, valid or not.
                int coordtype = 0;
                int has_io = 0;
                // The "0" defaults keep the numeric SQL text well formed when the packet has no
                // GPS block.
                string LatC = "0";
                string LongC = "0";

                try
                {
                    // All four readings at zero is treated as a packet with no power or analog
                    // data, so the last saved values are copied into it. Otherwise the current
                    // readings are saved so that later such packets can be filled in from them.
                    if (tp.TerminalInfo.ExtPower == 0 && tp.TerminalInfo.IntPower == 0 &&
                        tp.IOData.getAnalogInputValue(1) == 0 && tp.IOData.getAnalogInputValue(2) == 0)
                    {
                        // Only the first returned row is used. With no row for this IMEI, the
                        // packet keeps its zeros.
                        MySqlDataAdapter da = new MySqlDataAdapter("select * from fm_autograph_info where imei=?imei", conn);
                        da.SelectCommand.Parameters.AddWithValue("?imei", IMEI);
                        DataTable dt = new DataTable();
                        da.Fill(dt);
                        if (dt.Rows.Count > 0)
                        {
                            // Writing into tp means the stored BLOB, the 1C event and sensor
                            // processing below all see the restored values.
                            tp.IOData.setAnalogInputValue(1, Convert.ToDouble(dt.Rows[0]["an1"]));
                            tp.IOData.setAnalogInputValue(2, Convert.ToDouble(dt.Rows[0]["an2"]));
                            tp.TerminalInfo.IntPower = Convert.ToDouble(dt.Rows[0]["intpwr"]);
                            tp.TerminalInfo.ExtPower = Convert.ToDouble(dt.Rows[0]["extpwr"]);

                        }

                    }
                    else
                    {
                        // The en-US culture makes the decimal separator a dot, as a SQL numeric
                        // literal needs. The pattern gives at least one integer digit and up to
                        // eight decimals, so 12.5 becomes "12.5" and 0 becomes "0". An UPDATE with
                        // no matching row changes nothing; the row is only created by the counter
                        // insert further down.
                        MySqlCommand cmd = new MySqlCommand(string.Format(
                            "update fm_autograph_info set an1={0},an2={1},intpwr={2},extpwr={3} where imei=?imei",
                            tp.IOData.getAnalogInputValue(1).ToString("##0.########", new System.Globalization.CultureInfo("en-US")),
                            tp.IOData.getAnalogInputValue(2).ToString("##0.########", new System.Globalization.CultureInfo("en-US")),
                            tp.TerminalInfo.IntPower.ToString("##0.########", new System.Globalization.CultureInfo("en-US")),
                            tp.TerminalInfo.ExtPower.ToString("##0.########", new System.Globalization.CultureInfo("en-US"))), conn);
                        cmd.Parameters.AddWithValue("?imei", IMEI);
                        cmd.ExecuteNonQuery();
                    }
                }
                catch (Exception eg)
                {
                    // A failure in the power/analog sync is logged, and the packet is still
                    // processed with whatever readings tp holds.
                    fmServer.OnError(eg);
                }

                try
                {
                    // Packet counters are treated as increments: the stored totals are added to
                    // them and the sums are written back. For example, stored cnt1 = 100 and
                    // packet counter 0x1 = 5 gives 105 in both the packet and the row.
                    if (tp.ExtendedData != null)
                    {
                        MySqlDataAdapter da = new MySqlDataAdapter("select * from fm_autograph_info where imei=?imei", conn);
                        da.SelectCommand.Parameters.AddWithValue("?imei", IMEI);
                        DataTable dt = new DataTable();
                        da.Fill(dt);
                        if (dt.Rows.Count > 0)
                        {
                            // Counter ids 0x1 to 0x4 map to columns cnt1 to cnt4. The packet is
                            // updated first, so the UPDATE below stores exactly the sums the
                            // packet now carries.
                            tp.ExtendedData.setCounter(0x1,
                                tp.ExtendedData.getCounter(0x1) + Convert.ToInt64(dt.Rows[0]["cnt1"]));
                            tp.ExtendedData.setCounter(0x2,
                                tp.ExtendedData.getCounter(0x2) + Convert.ToInt64(dt.Rows[0]["cnt2"]));
                            tp.ExtendedData.setCounter(0x3,
                                tp.ExtendedData.getCounter(0x3) + Convert.ToInt64(dt.Rows[0]["cnt3"]));
                            tp.ExtendedData.setCounter(0x4,
                                tp.ExtendedData.getCounter(0x4) + Convert.ToInt64(dt.Rows[0]["cnt4"]));

                            // Saves the new running totals so that the next packet's counters are
                            // added onto them.
                            MySqlCommand cmd = new MySqlCommand(string.Format(
                                "update fm_autograph_info set cnt1={0},cnt2={1},cnt3={2},cnt4={3} where imei=?imei",
                                tp.ExtendedData.getCounter(0x1),
                                tp.ExtendedData.getCounter(0x2),
                                tp.ExtendedData.getCounter(0x3),
                                tp.ExtendedData.getCounter(0x4)), conn);
                            cmd.Parameters.AddWithValue("?imei", IMEI);
                            cmd.ExecuteNonQuery();
                        }
                        else
                        {
                            // The first packet with extended data for this IMEI creates the row
                            // and seeds the totals with the packet's own counters. This insert
                            // sets no values for an1, an2, intpwr or extpwr.
                            MySqlCommand cmd = new MySqlCommand(string.Format(
                                "insert into fm_autograph_info(cnt1,cnt2,cnt3,cnt4,imei) values({0},{1},{2},{3},?imei)",
                                tp.ExtendedData.getCounter(0x1),
                                tp.ExtendedData.getCounter(0x2),
                                tp.ExtendedData.getCounter(0x3),
                                tp.ExtendedData.getCounter(0x4)), conn);
                            cmd.Parameters.AddWithValue("?imei", IMEI);
                            cmd.ExecuteNonQuery();
                        }
                    }
                }
                catch (Exception bh)
                {
                    // Counter errors are logged and do not stop the coordinate insert.
                    fmServer.OnError(bh);
                }

                // Without a GPS block, lat/lon stay "0" and both GPS flags stay 0.
                if (tp.GPSData != null)
                {
                    if (tp.GPSData.State == GPSstate.GPS_valid)
                    {
                        has_gps = 1;
                    }
                    else
                        has_gps = 0;

                    // Set even for an invalid fix, so it records only that coordinates were
                    // present.
                    coordtype = 1;
                    // The all-optional "###.########" pattern formats 0 as an empty string, hence
                    // the fallback to "0". For example, 55.75 gives "55.75" and 0.5 gives ".5".
                    // The en-US culture keeps the dot separator that the SQL text needs.
                    LatC = tp.GPSData.Latitude.ToString("###.########", new System.Globalization.CultureInfo("en-US"));
                    if (string.IsNullOrEmpty(LatC))
                        LatC = "0";

                    LongC = tp.GPSData.Longitude.ToString("###.########", new System.Globalization.CultureInfo("en-US"));
                    if (string.IsNullOrEmpty(LongC))
                        LongC = "0";
                }

                // Becomes 1 whenever the packet carries an IO block, whatever it contains.
                if (tp.IOData != null)
                    has_io = 1;

                int devicePacketType = 0;
                // Any packet type other than PT_current or PT_BlackBox also yields 0.
                if (tp.PakType == PaketType.PT_current)
                    devicePacketType = 0;
                if (tp.PakType == PaketType.PT_BlackBox)
                    devicePacketType = 1;

                /// Определяем тип координаты, разбираем светофоры и сохраняем её
                int bindReason = (int)coordBinding(ref tp, IMEI, FM_device);

                // TranZcoding serialises the packet, after coordBinding may have changed it, into
                // the bytes for the paket column. On failure the packet is logged and dropped
                // before any row, 1C event or status update.
                byte[] b;
                if (!PacketParser.TranZcoding(tp, out b))
                {
                    fmServer.AddToLog("Ошибка конвертации пакета");
                    return;
                }

                // The packet bytes are bound as a VarBinary parameter and are not part of the SQL
                // text.
                MySqlParameter LOBParameter = new MySqlParameter("?pak", MySqlDbType.VarBinary);
                LOBParameter.Value = b;

                // Three fields are joined without separators: GPS validity, packet kind and
                // binding reason. For example, a valid black-box fix with reason 2 gives "112",
                // and a reason of 10 or more makes the string four characters long.
                string coordTypeFull = string.Format("{0}{1}{2}", has_gps, devicePacketType, bindReason);
                // Each device has its own table, named fm_t followed by its IMEI; doubling any
                // backtick keeps the name inside the quoted identifier. coordTypeFull goes in
                // quoted as a string, while the coordinates and flags go in as bare numbers.
                string sql = string.Format(
                    "insert into `fm_t{0}` (paket,eventtime,coordtype,lat,lon,has_gps,has_io) " +
                    "values(@pak,@eventtime,'{1}',{2},{3},{4},{5})", IMEI.Replace("`", "``"), coordTypeFull, LatC, LongC, coordtype, has_io);

                // A short round trip checks the connection before the insert. If it throws, a
                // fresh connection is opened and handed back to the caller through the ref
                // parameter for later packets.
                try
                {
                    MySqlCommand testCMD = new MySqlCommand("select version()", conn);
                    testCMD.ExecuteNonQuery();
                }
                catch
                {
                    // Re-new connection
                    conn = new MySqlConnection(fmServer.getConnectionString());
                    conn.Open();
                }

                // The command is built on conn after the check, so it uses the replacement
                // connection when one was opened.
                MySqlCommand insertCmd = new MySqlCommand(sql, conn);
                insertCmd.Parameters.Add(LOBParameter);
                insertCmd.Parameters.AddWithValue("@eventtime", EventTime);
                insertCmd.Prepare();

                insertCmd.ExecuteNonQuery();
                // LAST_INSERT_ID is per connection, so it must run on the same connection straight
                // after the insert. Reusing insertCmd keeps it on that connection. The parameters stay
                // attached but the new text does not use them.
                insertCmd.CommandText = "select LAST_INSERT_ID()";

                // The id of the new row links the 1C event, the live poll data, and sensor and
                // feature processing to this stored coordinate.
                Int64 newCoordID = Convert.ToInt64(insertCmd.ExecuteScalar());

                // Заводим событие для 1С

                if (Config1C.use1C)
                {
                    // The final argument labels the device model in the 1C event.
                    insertInto1C(IMEI, tp,
                        FM_device.getAnalogCount, FM_device.getDigitCount, FM_device.getOutCount,
                        FM_device.getCounterCount, FM_device.Uid, FM_device.Name, "AutoGrafV7");
                }

                // END = Заводим событие для 1С



                PollingInfo.updateData(tp, newCoordID, IMEI, (fmBindReasonsEnum)bindReason);

                // Теперь посчитаем сенсоры
                fmPriorityEnum priority = fmPriorityEnum.P_NotConnect;

                // Редактируем внешний источник
                fmUtils.editTPExtPowerDepence(ref tp, FM_device);

                // Обрабатываем датчики
                fmObject deviceObject = FM_device;
                // editTPExtPowerDepence has just adjusted tp, so sensors see the edited packet,
                // while the stored BLOB was encoded earlier from the unedited one.
                // getSensorsPriority may replace both the device object and the connection, so the
                // device is read back through deviceObject and cast to its concrete type.
                priority = getSensorsPriority(tp, newCoordID, ref deviceObject, IMEI, ref conn);
                FM_device = (fmAutoGrafV7)deviceObject;

                // Stays P_NotConnect unless the fix is valid and checkAllFeatures runs.
                fmPriorityEnum newPriority = fmPriorityEnum.P_NotConnect;

                // Обработка функционального статуса (гугл/неозис => движение => парковка => остановка ... )
                if (tp.GPSData != null && tp.GPSData.State == GPSstate.GPS_valid)
                    newPriority = checkAllFeatures(ref conn, FM_device, tp, newCoordID, tp.Time, tp.PakType);

                // The smaller numeric value of the two priorities is kept. Without a valid fix,
                // this compares the sensor priority with P_NotConnect.
                priority = (fmPriorityEnum)Math.Min((int)newPriority, (int)priority);

                // Publishes the combined priority as this IMEI's status in PollingInfo.
                PollingInfo.updateStatus(priority, IMEI);
            }
            catch (Exception e)
            {
                // Work already done before the failure, such as an inserted row, is not rolled
                // back.
                fmServer.OnError(e);
            }
        }


        /// <summary>
        /// Разбор страшного BLOB'а с ТП для VT310
        /// </summary>
        private void parseVT310Coord(LanviNo.Terminal_Paket tp, string EventTime, string IMEI, ref MySqlConnection conn)
        {
            // Same pipeline as the AutoGrafV7 parser but without the fm_autograph_info power and
            // counter sync, so the packet's readings are used as received. Any exception is logged
            // through fmServer.OnError and ends processing of this packet.
            try
            {
                // Requires an fmVT310 for this IMEI. Any other type fails the cast, and the outer
                // catch logs it.
                fmVT310 FM_device = (fmVT310)(PollingInfo.getObject(IMEI));

                int has_gps = 0;
                int coordtype = 0;
                int has_io = 0;
                string LatC = "0";
                string LongC = "0";

                // An invalid fix still supplies coordinates and sets coordtype, but leaves has_gps
                // at 0.
                if (tp.GPSData != null)
                {
                    if (tp.GPSData.State == GPSstate.GPS_valid)
                    {
                        has_gps = 1;
                    }
                    else
                        has_gps = 0;

                    coordtype = 1;
                    // A zero latitude formats to an empty string under this pattern, so the check
                    // below restores "0".
                    LatC = tp.GPSData.Latitude.ToString("###.########", new System.Globalization.CultureInfo("en-US"));
                    if (string.IsNullOrEmpty(LatC))
                        LatC = "0";

                    LongC = tp.GPSData.Longitude.ToString("###.########", new System.Globalization.CultureInfo("en-US"));
                    if (string.IsNullOrEmpty(LongC))
                        LongC = "0";
                }

                if (tp.IOData != null)
                    has_io = 1;

                int devicePacketType = 0;
                // Black-box packets get 1; current packets and any other packet type get 0.
                if (tp.PakType == PaketType.PT_current)
                    devicePacketType = 0;
                if (tp.PakType == PaketType.PT_BlackBox)
                    devicePacketType = 1;

                /// Определяем тип координаты, разбираем светофоры и сохраняем её
                int bindReason = (int)coordBinding(ref tp, IMEI, FM_device);

                byte[] b;
                // On encoding failure nothing is inserted and the status is not updated for this
                // packet.
                if (!PacketParser.TranZcoding(tp, out b))
                {
                    fmServer.AddToLog("Ошибка конвертации пакета");
                    return;
                }

                MySqlParameter LOBParameter = new MySqlParameter("?pak", MySqlDbType.VarBinary);
                LOBParameter.Value = b;

                // For example, has_gps 0, a current packet and reason 1 give "001".
                string coordTypeFull = string.Format("{0}{1}{2}", has_gps, devicePacketType, bindReason);
                string sql = string.Format(
                    "insert into `fm_t{0}` (paket,eventtime,coordtype,lat,lon,has_gps,has_io) " +
                    "values(@pak,@eventtime,'{1}',{2},{3},{4},{5})", IMEI.Replace("`", "``"), coordTypeFull, LatC, LongC, coordtype, has_io);

                // If the ping fails, the connection is reopened, and the replacement reaches the
                // caller through ref.
                try
                {
                    MySqlCommand testCMD = new MySqlCommand("select version()", conn);
                    testCMD.ExecuteNonQuery();
                }
                catch
                {
                    // Re-new connection
                    conn = new MySqlConnection(fmServer.getConnectionString());
                    conn.Open();
                }

                MySqlCommand insertCmd = new MySqlCommand(sql, conn);
                insertCmd.Parameters.Add(LOBParameter);
                insertCmd.Parameters.AddWithValue("@eventtime", EventTime);
                insertCmd.Prepare();

                // The insert and the LAST_INSERT_ID lookup share insertCmd's connection, which the
                // id lookup depends on.
                insertCmd.ExecuteNonQuery();
                insertCmd.CommandText = "select LAST_INSERT_ID()";

                Int64 newCoordID = Convert.ToInt64(insertCmd.ExecuteScalar());

                // Заводим событие для 1С

                if (Config1C.use1C)
                {
                    // The event carries the VT310 label and the device's channel counts.
                    insertInto1C(IMEI, tp,
                        FM_device.getAnalogCount, FM_device.getDigitCount, FM_device.getOutCount,
                        FM_device.getCounterCount, FM_device.Uid, FM_device.Name, "VT310");
                }

                // END = Заводим событие для 1С


                PollingInfo.updateData(tp, newCoordID, IMEI, (fmBindReasonsEnum)bindReason);

                // Теперь посчитаем сенсоры
                fmPriorityEnum priority = fmPriorityEnum.P_NotConnect;

                // Редактируем внешний источник
                fmUtils.editTPExtPowerDepence(ref tp, FM_device);

                // Обрабатываем датчики
                fmObject deviceObject = FM_device;
                // Sensor processing may swap the device object; casting it back to fmVT310 keeps
                // the typed reference that checkAllFeatures receives.
                priority = getSensorsPriority(tp, newCoordID, ref deviceObject, IMEI, ref conn);
                FM_device = (fmVT310)deviceObject;

                fmPriorityEnum newPriority = fmPriorityEnum.P_NotConnect;

                // Обработка функционального статуса (гугл/неозис => движение => парковка => остановка ... )
                if (tp.GPSData != null && tp.GPSData.State == GPSstate.GPS_valid)
                    newPriority = checkAllFeatures(ref conn, FM_device, tp, newCoordID, tp.Time, tp.PakType);

                // Whichever of the sensor and feature priorities has the lower numeric value is
                // kept.
                priority = (fmPriorityEnum)Math.Min((int)newPriority, (int)priority);

                PollingInfo.updateStatus(priority, IMEI);
            }
            catch (Exception e)
            {
                // Logged here, the failure leaves any row already inserted in place.
                fmServer.OnError(e);
            }
        }


        /// <summary>
        /// Разбор страшного BLOB'а с ТП для NaviTech2B
        /// </summary>
        private void parseNaviTech2BCoord(LanviNo.Terminal_Paket tp, string EventTime, string IMEI, ref MySqlConnection conn)
        {
            // Stores NaviTech2B packets the same way as the VT310 parser; only the device type in
            // the cast and the 1C label differ.
            try
            {
                // The IMEI must map to an fmNaviTechB2; a mismatch throws here and is caught
                // below.
                fmNaviTechB2 FM_device = (fmNaviTechB2)(PollingInfo.getObject(IMEI));

                int has_gps = 0;
                int coordtype = 0;
                int has_io = 0;
                string LatC = "0";
                string LongC = "0";

                if (tp.GPSData != null)
                {
                    if (tp.GPSData.State == GPSstate.GPS_valid)
                    {
                        has_gps = 1;
                    }
                    else
                        has_gps = 0;

                    coordtype = 1;
                    // An empty result for a zero value falls back to "0" so the SQL stays numeric.
                    LatC = tp.GPSData.Latitude.ToString("###.########", new System.Globalization.CultureInfo("en-US"));
                    if (string.IsNullOrEmpty(LatC))
                        LatC = "0";

                    LongC = tp.GPSData.Longitude.ToString("###.########", new System.Globalization.CultureInfo("en-US"));
                    if (string.IsNullOrEmpty(LongC))
                        LongC = "0";
                }

                if (tp.IOData != null)
                    has_io = 1;

                int devicePacketType = 0;
                if (tp.PakType == PaketType.PT_current)
                    devicePacketType = 0;
                // Only PT_BlackBox sets the middle digit of coordTypeFull to 1.
                if (tp.PakType == PaketType.PT_BlackBox)
                    devicePacketType = 1;

                /// Определяем тип координаты, разбираем светофоры и сохраняем её
                int bindReason = (int)coordBinding(ref tp, IMEI, FM_device);

                byte[] b;
                // A packet that cannot be encoded is logged and skipped entirely.
                if (!PacketParser.TranZcoding(tp, out b))
                {
                    fmServer.AddToLog("Ошибка конвертации пакета");
                    return;
                }

                MySqlParameter LOBParameter = new MySqlParameter("?pak", MySqlDbType.VarBinary);
                LOBParameter.Value = b;

                string coordTypeFull = string.Format("{0}{1}{2}", has_gps, devicePacketType, bindReason);
                // The backtick doubling keeps the IMEI inside the quoted table name.
                string sql = string.Format(
                    "insert into `fm_t{0}` (paket,eventtime,coordtype,lat,lon,has_gps,has_io) " +
                    "values(@pak,@eventtime,'{1}',{2},{3},{4},{5})", IMEI.Replace("`", "``"), coordTypeFull, LatC, LongC, coordtype, has_io);

                // The ping must run before insertCmd is built so that the insert uses a working
                // connection.
                try
                {
                    MySqlCommand testCMD = new MySqlCommand("select version()", conn);
                    testCMD.ExecuteNonQuery();
                }
                catch
                {
                    // Re-new connection
                    conn = new MySqlConnection(fmServer.getConnectionString());
                    conn.Open();
                }

                MySqlCommand insertCmd = new MySqlCommand(sql, conn);
                insertCmd.Parameters.Add(LOBParameter);
                insertCmd.Parameters.AddWithValue("@eventtime", EventTime);
                insertCmd.Prepare();

                // The row id is read on the same command, and therefore on the same connection,
                // right after the insert.
                insertCmd.ExecuteNonQuery();
                insertCmd.CommandText = "select LAST_INSERT_ID()";

                Int64 newCoordID = Convert.ToInt64(insertCmd.ExecuteScalar());

                // Заводим событие для 1С

                if (Config1C.use1C)
                {
                    insertInto1C(IMEI, tp,
                        FM_device.getAnalogCount, FM_device.getDigitCount, FM_device.getOutCount,
                        FM_device.getCounterCount, FM_device.Uid, FM_device.Name, "NaviTech2B");
                }

                // END = Заводим событие для 1С

                PollingInfo.updateData(tp, newCoordID, IMEI, (fmBindReasonsEnum)bindReason);

                // Теперь посчитаем сенсоры
                fmPriorityEnum priority = fmPriorityEnum.P_NotConnect;

                // Редактируем внешний источник
                fmUtils.editTPExtPowerDepence(ref tp, FM_device);

                // Обрабатываем датчики
                fmObject deviceObject = FM_device;
                // The device object may come back replaced, so it is cast back to fmNaviTechB2.
                priority = getSensorsPriority(tp, newCoordID, ref deviceObject, IMEI, ref conn);
                FM_device = (fmNaviTechB2)deviceObject;

                fmPriorityEnum newPriority = fmPriorityEnum.P_NotConnect;

                // Обработка функционального статуса (гугл/неозис => движение => парковка => остановка ... )
                if (tp.GPSData != null && tp.GPSData.State == GPSstate.GPS_valid)
                    newPriority = checkAllFeatures(ref conn, FM_device, tp, newCoordID, tp.Time, tp.PakType);

                // The lower numeric priority wins; for an invalid fix, newPriority stays
                // P_NotConnect.
                priority = (fmPriorityEnum)Math.Min((int)newPriority, (int)priority);

                PollingInfo.updateStatus(priority, IMEI);
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
            }
        }

        /// <summary>
        /// Разбор страшного BLOB'а с ТП для Granit
        /// </summary>
        private void parseGranitCoord(LanviNo.Terminal_Paket tp, string EventTime, string IMEI, ref MySqlConnection conn)
        {
            // Stores Granit packets the same way as the VT310 parser; only the device type in the
            // cast and the "Granit" 1C label differ.
            try
            {
                // A non-Granit object for this IMEI throws InvalidCastException into the outer
                // catch.
                fmGranit FM_device = (fmGranit)(PollingInfo.getObject(IMEI));

                int has_gps = 0;
                int coordtype = 0;
                int has_io = 0;
                string LatC = "0";
                string LongC = "0";

                if (tp.GPSData != null)
                {
                    if (tp.GPSData.State == GPSstate.GPS_valid)
                    {
                        has_gps = 1;
                    }
                    else
                        has_gps = 0;

                    coordtype = 1;
                    // The "###.########" pattern with the en-US culture gives a dot separator and
                    // drops trailing zeros, so 55.750 becomes "55.75".
                    LatC = tp.GPSData.Latitude.ToString("###.########", new System.Globalization.CultureInfo("en-US"));
                    if (string.IsNullOrEmpty(LatC))
                        LatC = "0";

                    LongC = tp.GPSData.Longitude.ToString("###.########", new System.Globalization.CultureInfo("en-US"));
                    if (string.IsNullOrEmpty(LongC))
                        LongC = "0";
                }

                if (tp.IOData != null)
                    has_io = 1;

                int devicePacketType = 0;
                if (tp.PakType == PaketType.PT_current)
                    devicePacketType = 0;
                if (tp.PakType == PaketType.PT_BlackBox)
                    devicePacketType = 1;

                /// Определяем тип координаты, разбираем светофоры и сохраняем её
                int bindReason = (int)coordBinding(ref tp, IMEI, FM_device);

                byte[] b;
                // The encoded bytes are produced after coordBinding, so any change it made to tp
                // is what gets stored.
                if (!PacketParser.TranZcoding(tp, out b))
                {
                    fmServer.AddToLog("Ошибка конвертации пакета");
                    return;
                }

                MySqlParameter LOBParameter = new MySqlParameter("?pak", MySqlDbType.VarBinary);
                LOBParameter.Value = b;

                // has_gps only reaches the table as the first character of this string.
                string coordTypeFull = string.Format("{0}{1}{2}", has_gps, devicePacketType, bindReason);
                string sql = string.Format(
                    "insert into `fm_t{0}` (paket,eventtime,coordtype,lat,lon,has_gps,has_io) " +
                    "values(@pak,@eventtime,'{1}',{2},{3},{4},{5})", IMEI.Replace("`", "``"), coordTypeFull, LatC, LongC, coordtype, has_io);

                // A replaced connection also serves getSensorsPriority and checkAllFeatures later
                // in this call.
                try
                {
                    MySqlCommand testCMD = new MySqlCommand("select version()", conn);
                    testCMD.ExecuteNonQuery();
                }
                catch
                {
                    // Re-new connection
                    conn = new MySqlConnection(fmServer.getConnectionString());
                    conn.Open();
                }

                MySqlCommand insertCmd = new MySqlCommand(sql, conn);
                insertCmd.Parameters.Add(LOBParameter);
                insertCmd.Parameters.AddWithValue("@eventtime", EventTime);
                insertCmd.Prepare();

                insertCmd.ExecuteNonQuery();
                insertCmd.CommandText = "select LAST_INSERT_ID()";

                Int64 newCoordID = Convert.ToInt64(insertCmd.ExecuteScalar());

                // Заводим событие для 1С

                if (Config1C.use1C)
                {
                    // A 1C event is only raised when Config1C.use1C is set.
                    insertInto1C(IMEI, tp,
                        FM_device.getAnalogCount, FM_device.getDigitCount, FM_device.getOutCount,
                        FM_device.getCounterCount, FM_device.Uid, FM_device.Name, "Granit");
                }

                // END = Заводим событие для 1С

                PollingInfo.updateData(tp, newCoordID, IMEI, (fmBindReasonsEnum)bindReason);

                // Теперь посчитаем сенсоры
                fmPriorityEnum priority = fmPriorityEnum.P_NotConnect;

                // Редактируем внешний источник
                fmUtils.editTPExtPowerDepence(ref tp, FM_device);

                // Обрабатываем датчики
                fmObject deviceObject = FM_device;
                // Sensors are evaluated against the newly inserted row id.
                priority = getSensorsPriority(tp, newCoordID, ref deviceObject, IMEI, ref conn);
                FM_device = (fmGranit)deviceObject;

                fmPriorityEnum newPriority = fmPriorityEnum.P_NotConnect;

                // Обработка функционального статуса (гугл/неозис => движение => парковка => остановка ... )
                if (tp.GPSData != null && tp.GPSData.State == GPSstate.GPS_valid)
                    newPriority = checkAllFeatures(ref conn, FM_device, tp, newCoordID, tp.Time, tp.PakType);

                // Combines the sensor and feature results by keeping the smaller enum value.
                priority = (fmPriorityEnum)Math.Min((int)newPriority, (int)priority);

                PollingInfo.updateStatus(priority, IMEI);
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
            }
        }

        /// <summary>
        /// Разбор страшного BLOB'а с ТП для IntelliTrac X8
        /// </summary>
        private void parseIntelliTracX8Coord(LanviNo.Terminal_Paket tp, string EventTime, string IMEI, ref MySqlConnection conn)
        {
            // Stores IntelliTrac X8 packets the same way as the VT310 parser; only the device type
            // in the cast and the "IntelliTrac-X8" 1C label differ.
            try
            {
                // The IMEI must be registered as an fmIntelliTracX8, or the cast throws.
                fmIntelliTracX8 FM_device = (fmIntelliTracX8)(PollingInfo.getObject(IMEI));

                int has_gps = 0;
                int coordtype = 0;
                int has_io = 0;
                string LatC = "0";
                string LongC = "0";

                if (tp.GPSData != null)
                {
                    if (tp.GPSData.State == GPSstate.GPS_valid)
                    {
                        has_gps = 1;
                    }
                    else
                        has_gps = 0;

                    coordtype = 1;
                    // With no fix digits to print, the result is empty and is replaced with "0".
                    LatC = tp.GPSData.Latitude.ToString("###.########", new System.Globalization.CultureInfo("en-US"));
                    if (string.IsNullOrEmpty(LatC))
                        LatC = "0";

                    LongC = tp.GPSData.Longitude.ToString("###.########", new System.Globalization.CultureInfo("en-US"));
                    if (string.IsNullOrEmpty(LongC))
                        LongC = "0";
                }

                if (tp.IOData != null)
                    has_io = 1;

                int devicePacketType = 0;
                if (tp.PakType == PaketType.PT_current)
                    devicePacketType = 0;
                if (tp.PakType == PaketType.PT_BlackBox)
                    devicePacketType = 1;

                /// Определяем тип координаты, разбираем светофоры и сохраняем её
                int bindReason = (int)coordBinding(ref tp, IMEI, FM_device);

                byte[] b;
                // Returns early on encoding failure, so PollingInfo keeps this device's previous
                // data and status.
                if (!PacketParser.TranZcoding(tp, out b))
                {
                    fmServer.AddToLog("Ошибка конвертации пакета");
                    return;
                }

                MySqlParameter LOBParameter = new MySqlParameter("?pak", MySqlDbType.VarBinary);
                LOBParameter.Value = b;

                // The binding reason is the enum value from coordBinding written as a decimal
                // number.
                string coordTypeFull = string.Format("{0}{1}{2}", has_gps, devicePacketType, bindReason);
                string sql = string.Format(
                    "insert into `fm_t{0}` (paket,eventtime,coordtype,lat,lon,has_gps,has_io) " +
                    "values(@pak,@eventtime,'{1}',{2},{3},{4},{5})", IMEI.Replace("`", "``"), coordTypeFull, LatC, LongC, coordtype, has_io);

                try
                {
                    MySqlCommand testCMD = new MySqlCommand("select version()", conn);
                    testCMD.ExecuteNonQuery();
                }
                catch
                {
                    // Re-new connection
                    conn = new MySqlConnection(fmServer.getConnectionString());
                    conn.Open();
                }

                MySqlCommand insertCmd = new MySqlCommand(sql, conn);
                insertCmd.Parameters.Add(LOBParameter);
                insertCmd.Parameters.AddWithValue("@eventtime", EventTime);
                // The packet bytes and eventtime are bound as parameters before Prepare; the other
                // values are already part of the SQL text.
                insertCmd.Prepare();

                insertCmd.ExecuteNonQuery();
                insertCmd.CommandText = "select LAST_INSERT_ID()";

                Int64 newCoordID = Convert.ToInt64(insertCmd.ExecuteScalar());

                // Заводим событие для 1С

                if (Config1C.use1C)
                {
                    // The label "IntelliTrac-X8" identifies the model in the 1C event.
                    insertInto1C(IMEI, tp,
                        FM_device.getAnalogCount, FM_device.getDigitCount, FM_device.getOutCount,
                        FM_device.getCounterCount, FM_device.Uid, FM_device.Name, "IntelliTrac-X8");
                }

                // END = Заводим событие для 1С

                PollingInfo.updateData(tp, newCoordID, IMEI, (fmBindReasonsEnum)bindReason);

                // Теперь посчитаем сенсоры
                fmPriorityEnum priority = fmPriorityEnum.P_NotConnect;

                // Редактируем внешний источник
                fmUtils.editTPExtPowerDepence(ref tp, FM_device);

                // Обрабатываем датчики
                fmObject deviceObject = FM_device;
                // getSensorsPriority may change conn as well as the device, so later calls use
                // whatever connection it leaves.
                priority = getSensorsPriority(tp, newCoordID, ref deviceObject, IMEI, ref conn);
                FM_device = (fmIntelliTracX8)deviceObject;

                fmPriorityEnum newPriority = fmPriorityEnum.P_NotConnect;

                // Обработка функционального статуса (гугл/неозис => движение => парковка => остановка ... )
                if (tp.GPSData != null && tp.GPSData.State == GPSstate.GPS_valid)
                    newPriority = checkAllFeatures(ref conn, FM_device, tp, newCoordID, tp.Time, tp.PakType);

                // Whichever priority has the smaller enum value becomes the status.
                priority = (fmPriorityEnum)Math.Min((int)newPriority, (int)priority);

                PollingInfo.updateStatus(priority, IMEI);
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
            }
        }

        /// <summary>
        /// Разбор страшного BLOB'а с ТП для Locarus
        /// </summary>
        private void parseLocarusCoord(LanviNo.Terminal_Paket tp, string EventTime, string IMEI, ref MySqlConnection conn)
        {
            // Stores Locarus packets the same way as the VT310 parser; only the device type in the
            // cast and the "Locarus" 1C label differ.
            try
            {
                // Requires an fmLocarus for this IMEI; a wrong type ends processing in the outer
                // catch.
                fmLocarus FM_device = (fmLocarus)(PollingInfo.getObject(IMEI));

                int has_gps = 0;
                int coordtype = 0;
                int has_io = 0;
                string LatC = "0";
                string LongC = "0";

                if (tp.GPSData != null)
                {
                    if (tp.GPSData.State == GPSstate.GPS_valid)
                    {
                        has_gps = 1;
                    }
                    else
                        has_gps = 0;

                    coordtype = 1;
                    // An empty result for a zero value is replaced with "0" below so the INSERT
                    // text stays valid.
                    LatC = tp.GPSData.Latitude.ToString("###.########", new System.Globalization.CultureInfo("en-US"));
                    if (string.IsNullOrEmpty(LatC))
                        LatC = "0";

                    LongC = tp.GPSData.Longitude.ToString("###.########", new System.Globalization.CultureInfo("en-US"));
                    if (string.IsNullOrEmpty(LongC))
                        LongC = "0";
                }

                if (tp.IOData != null)
                    has_io = 1;

                int devicePacketType = 0;
                if (tp.PakType == PaketType.PT_current)
                    devicePacketType = 0;
                if (tp.PakType == PaketType.PT_BlackBox)
                    devicePacketType = 1;

                /// Определяем тип координаты, разбираем светофоры и сохраняем её
                int bindReason = (int)coordBinding(ref tp, IMEI, FM_device);

                byte[] b;
                // The packet is dropped with a log line if it cannot be converted to bytes.
                if (!PacketParser.TranZcoding(tp, out b))
                {
                    fmServer.AddToLog("Ошибка конвертации пакета");
                    return;
                }

                MySqlParameter LOBParameter = new MySqlParameter("?pak", MySqlDbType.VarBinary);
                LOBParameter.Value = b;

                string coordTypeFull = string.Format("{0}{1}{2}", has_gps, devicePacketType, bindReason);
                // The target table is chosen from the IMEI, so every Locarus unit writes to its
                // own fm_t table.
                string sql = string.Format(
                    "insert into `fm_t{0}` (paket,eventtime,coordtype,lat,lon,has_gps,has_io) " +
                    "values(@pak,@eventtime,'{1}',{2},{3},{4},{5})", IMEI.Replace("`", "``"), coordTypeFull, LatC, LongC, coordtype, has_io);

                // The ping detects a dead connection; the catch reopens it from
                // fmServer.getConnectionString.
                try
                {
                    MySqlCommand testCMD = new MySqlCommand("select version()", conn);
                    testCMD.ExecuteNonQuery();
                }
                catch
                {
                    // Re-new connection
                    conn = new MySqlConnection(fmServer.getConnectionString());
                    conn.Open();
                }

                MySqlCommand insertCmd = new MySqlCommand(sql, conn);
                insertCmd.Parameters.Add(LOBParameter);
                insertCmd.Parameters.AddWithValue("@eventtime", EventTime);
                insertCmd.Prepare();

                // The INSERT must finish before the id lookup on the same command and connection.
                insertCmd.ExecuteNonQuery();
                insertCmd.CommandText = "select LAST_INSERT_ID()";

                Int64 newCoordID = Convert.ToInt64(insertCmd.ExecuteScalar());

                // Заводим событие для 1С

                if (Config1C.use1C)
                {
                    insertInto1C(IMEI, tp,
                        FM_device.getAnalogCount, FM_device.getDigitCount, FM_device.getOutCount,
                        FM_device.getCounterCount, FM_device.Uid, FM_device.Name, "Locarus");
                }

                // END = Заводим событие для 1С

                PollingInfo.updateData(tp, newCoordID, IMEI, (fmBindReasonsEnum)bindReason);

                // Теперь посчитаем сенсоры
                fmPriorityEnum priority = fmPriorityEnum.P_NotConnect;

                // Редактируем внешний источник
                fmUtils.editTPExtPowerDepence(ref tp, FM_device);

                // Обрабатываем датчики
                fmObject deviceObject = FM_device;
                // Sensor processing gets the inserted row id and may replace the device object and
                // the connection.
                priority = getSensorsPriority(tp, newCoordID, ref deviceObject, IMEI, ref conn);
                FM_device = (fmLocarus)deviceObject;

                fmPriorityEnum newPriority = fmPriorityEnum.P_NotConnect;

                // Обработка функционального статуса (гугл/неозис => движение => парковка => остановка ... )
                if (tp.GPSData != null && tp.GPSData.State == GPSstate.GPS_valid)
                    newPriority = checkAllFeatures(ref conn, FM_device, tp, newCoordID, tp.Time, tp.PakType);

                // The lower numeric priority of sensors and features is kept.
                priority = (fmPriorityEnum)Math.Min((int)newPriority, (int)priority);

                PollingInfo.updateStatus(priority, IMEI);
            }
            catch (Exception e)
            {
                // Any exception is logged here, and the caller carries on with its next packet.
                fmServer.OnError(e);
            }
        }
    }
}
