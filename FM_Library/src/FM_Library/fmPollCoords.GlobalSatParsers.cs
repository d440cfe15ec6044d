/*
 * Turns one already parsed terminal packet into a stored track row and an updated monitoring
 * status, with one private method per tracker family that all follow the same sequence. Each
 * method looks up the device's monitoring object by IMEI and asks coordBinding for a binding
 * reason. It formats latitude and longitude as en-US dot-decimal text, encodes the packet to bytes
 * with PacketParser.TranZcoding, and inserts it into the per-device table named fm_t plus the
 * IMEI. The new row id from LAST_INSERT_ID then ties the packet to PollingInfo.updateData,
 * getSensorsPriority and checkAllFeatures, whose two priorities are merged and handed to
 * PollingInfo.updateStatus. The MySQL connection is shared by reference, so a reconnect made here
 * or inside the helpers replaces the caller's connection, and the Academy variant also records
 * whether GPS and IO blocks were present.
 */
using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Globalization;

using MySql.Data.MySqlClient;
using LanviNo;

namespace FM_Library
{
	/// <summary>
	/// Класс обработки координат. Сбор статуса и обработка данных с датчиков происходит в этом классе.
	/// </summary>
	public partial class fmPollCoords
	{
		#region Обработка TR-102

		/// <summary>
		/// Stores one TR-102 packet and refreshes the device status. Any exception, including an
		/// InvalidCastException when the object registered for the IMEI is not an fmGlobalSatTR102,
		/// ends in fmServer.OnError and is not rethrown. Steps already done before the failure,
		/// such as an inserted row, stay in effect.
		/// </summary>
		private void parseTR102Coord(LanviNo.Terminal_Paket tp, string EventTime, string IMEI, ref MySqlConnection conn)
		{
			try
			{
				// The cast fixes which device model this handler accepts. A mismatch throws here,
				// so nothing below is stored.
				fmGlobalSatTR102 fmObject = (fmGlobalSatTR102)PollingInfo.getObject(IMEI);

				int has_gps = 0;
				// has_gps becomes 1 only when a GPS block is present and in the GPS_valid state. A
				// missing block or any other state gives 0.
				if (tp.GPSData != null && tp.GPSData.State == GPSstate.GPS_valid)
				{
					has_gps = 1;
				}
				else
					has_gps = 0;

				// Packet types other than PT_current and PT_BlackBox also stay 0, so they are stored the
				// same way as PT_current.
				int paktype = 0;
				if (tp.PakType == PaketType.PT_current) paktype = 0;
				if (tp.PakType == PaketType.PT_BlackBox) paktype = 1;

                // tp is passed by ref, so coordBinding may replace the packet. The coordinates,
                // encoded bytes and status below are all taken from tp as it is after this call.
                // The enum result is kept as an int so it can be embedded in coordtype and cast
                // back for updateData.
                int binding_reason = (int)coordBinding(ref tp, IMEI, fmObject);

				// The custom pattern with en-US culture always uses a dot and keeps at most eight
				// fractional digits: 55.123456789 becomes "55.12345679" and -0.5 becomes "-.5".
				// Because every integer placeholder is optional, a value of exactly 0 formats to
				// an empty string, which the next check turns into "0".
				string Lat = tp.GPSData != null ? tp.GPSData.Latitude.ToString("###.########", new CultureInfo("en-US")) : "0";
				if (string.IsNullOrEmpty(Lat)) Lat = "0";
				string Lon = tp.GPSData != null ? tp.GPSData.Longitude.ToString("###.########", new CultureInfo("en-US")) : "0";
				if (string.IsNullOrEmpty(Lon)) Lon = "0";

				byte[] bpak = null;
				// When the packet cannot be encoded, the method logs and returns before touching
				// the database. In that case no row is written, and neither PollingInfo nor the
				// status is updated.
				if (!PacketParser.TranZcoding(tp, out bpak))
				{
					fmServer.AddToLog("Ошибка конвертации пакета");
					return;
				}

				// The encoded bytes are bound as a binary parameter, so they are sent as data
				// rather than formatted into the SQL text.
				MySqlParameter param = new MySqlParameter("?pak", MySqlDbType.VarBinary);
				param.Value = bpak;

				// This is a three-part code of fix flag, packet type and binding reason. A valid
				// fix on a PT_BlackBox packet with reason 2 gives "112". A reason of 10 or more makes the
				// string four characters long.
				string ch_type = string.Format("{0}{1}{2}", has_gps, paktype, binding_reason);

				// A table name cannot be a parameter, so the IMEI is spliced in as a backquoted
				// identifier with each backquote doubled, which keeps it inside the quotes. IMEI
				// "123" gives `fm_t123` and a null IMEI gives `fm_t`. All column values are bound
				// as parameters.
				string query = string.Format("insert into `fm_t{0}` (paket,eventtime,coordtype,lat,lon) values(@pak,@eventtime,@coordtype,@lat,@lon)",
					 (IMEI ?? string.Empty).Replace("`", "``"));
				// A cheap probe query checks that the shared connection still answers. On any
				// failure a fresh connection is opened and assigned to the ref parameter, so the
				// caller keeps using the new one. If that Open fails too, the exception reaches
				// the outer catch and nothing is inserted.
				try
				{
					MySqlCommand testCmd = new MySqlCommand("select version()", conn);
					testCmd.ExecuteNonQuery();
				}
				catch
				{
                    conn = new MySqlConnection(fmServer.getConnectionString());
                    conn.Open();
				}
					MySqlCommand cmd = new MySqlCommand(query, conn);
					cmd.Parameters.Add(param);
					cmd.Parameters.AddWithValue("@eventtime", EventTime);
					cmd.Parameters.AddWithValue("@coordtype", ch_type);
					cmd.Parameters.AddWithValue("@lat", Lat);
					cmd.Parameters.AddWithValue("@lon", Lon);
					cmd.Prepare();
					// Inserts exactly one row built from the five parameters bound above.
					int rtnCode = cmd.ExecuteNonQuery();
					// The same command object is reused so the follow-up query runs on the same
					// connection. MySQL keeps LAST_INSERT_ID per connection, so this returns the
					// auto-increment id generated by the insert just executed. The old parameters
					// stay attached, but the new text does not refer to them.
					cmd.CommandText = "select LAST_INSERT_ID()";
				long query_id = Convert.ToInt64(cmd.ExecuteScalar());

                    if (Config1C.use1C)
                    {
                        // The 1C export runs only when Config1C.use1C is set. It reads the channel
                        // counts, Uid and Name from the monitoring object and labels the record
                        // with the model string.
                        insertInto1C(IMEI, tp, fmObject.getAnalogCount, fmObject.getDigitCount, fmObject.getOutCount, fmObject.getCounterCount,
                            fmObject.Uid, fmObject.Name, "TR102");
                    }

				// обвновление информации в менеджере подключений
				PollingInfo.updateData(tp, query_id, IMEI, (fmBindReasonsEnum)binding_reason);

                fmPriorityEnum dpr = fmPriorityEnum.P_NotConnect;
                // установка статуса
                fmObject mbfm = fmObject;
                // getSensorsPriority takes the object by ref, and a ref argument must be a
                // variable of exactly the parameter type. The model-typed object is therefore
                // copied into an fmObject variable and cast back afterwards; if the helper stores
                // an object of another type there, the cast throws into the catch. conn is also
                // passed by ref, so a reconnect inside the helper carries on here.
                dpr = getSensorsPriority(tp, query_id, ref mbfm, IMEI, ref conn);
                fmObject = (fmGlobalSatTR102)mbfm;
                fmPriorityEnum dpr_coord = fmPriorityEnum.P_NotConnect;
                // Geographic features are checked only for a valid fix, using the stored row id
                // and the packet's own time and type. Otherwise the coordinate priority stays
                // P_NotConnect.
                if (tp.GPSData != null && tp.GPSData.State == GPSstate.GPS_valid)
                    dpr_coord = checkAllFeatures(ref conn, fmObject, tp, query_id, tp.Time, tp.PakType);

				// The two priorities are merged by their numeric enum values, keeping whichever is
				// smaller. With no valid fix, this is the smaller of the sensor priority and
				// P_NotConnect.
				dpr = (fmPriorityEnum)Math.Min((int)dpr_coord, (int)dpr);
				PollingInfo.updateStatus(dpr, IMEI);
			}
            catch (Exception ex)
            {
                // The exception is reported and not rethrown, so the caller never sees it.
                fmServer.OnError(ex);
            }
		}
		#endregion

        #region Обработка Teltonika-GH12

        /// <summary>
        /// Handles a Teltonika GH12 packet through the same steps as parseTR102Coord: a model check
        /// by cast, the binding reason, coordinate text, binary encoding, an insert into the IMEI's
        /// table, an optional 1C export labelled "Teltonika-GH12", and then the merged status.
        /// </summary>
        private void parseTeltonikaGH12Coord(LanviNo.Terminal_Paket tp, string EventTime, string IMEI, ref MySqlConnection conn)
        {
            try
            {
                // A registered object of any other type makes this cast throw, and the catch
                // reports it.
                fmTeltonikaGH12 fmObject = (fmTeltonikaGH12)PollingInfo.getObject(IMEI);

                int has_gps = 0;
                if (tp.GPSData != null && tp.GPSData.State == GPSstate.GPS_valid)
                {
                    has_gps = 1;
                }
                else
                    has_gps = 0;

                int paktype = 0;
                if (tp.PakType == PaketType.PT_current) paktype = 0;
                if (tp.PakType == PaketType.PT_BlackBox) paktype = 1;

                // This runs before the coordinates are read because it receives tp by ref and may
                // change the packet that gets stored.
                int binding_reason = (int)coordBinding(ref tp, IMEI, fmObject);

                // A zero coordinate formats to an empty string with this pattern and is replaced
                // by "0". With no GPS block, both values are "0".
                string Lat = tp.GPSData != null ? tp.GPSData.Latitude.ToString("###.########", new CultureInfo("en-US")) : "0";
                if (string.IsNullOrEmpty(Lat)) Lat = "0";
                string Lon = tp.GPSData != null ? tp.GPSData.Longitude.ToString("###.########", new CultureInfo("en-US")) : "0";
                if (string.IsNullOrEmpty(Lon)) Lon = "0";

                byte[] bpak = null;
                // On an encoding failure the method returns early, leaving the table and the
                // status untouched.
                if (!PacketParser.TranZcoding(tp, out bpak))
                {
                    fmServer.AddToLog("Ошибка конвертации пакета");
                    return;
                }

                MySqlParameter param = new MySqlParameter("?pak", MySqlDbType.VarBinary);
                param.Value = bpak;

                string ch_type = string.Format("{0}{1}{2}", has_gps, paktype, binding_reason);

                string query = string.Format("insert into `fm_t{0}` (paket,eventtime,coordtype,lat,lon) values(@pak,@eventtime,@coordtype,@lat,@lon)",
                     (IMEI ?? string.Empty).Replace("`", "``"));
                // Reconnects when the probe fails, and the new connection replaces the caller's
                // through the ref parameter.
                try
                {
                    MySqlCommand testCmd = new MySqlCommand("select version()", conn);
                    testCmd.ExecuteNonQuery();
                }
                catch
                {
                    conn = new MySqlConnection(fmServer.getConnectionString());
                    conn.Open();
                }
                MySqlCommand cmd = new MySqlCommand(query, conn);
                cmd.Parameters.Add(param);
                cmd.Parameters.AddWithValue("@eventtime", EventTime);
                cmd.Parameters.AddWithValue("@coordtype", ch_type);
                cmd.Parameters.AddWithValue("@lat", Lat);
                cmd.Parameters.AddWithValue("@lon", Lon);
                cmd.Prepare();
                int rtnCode = cmd.ExecuteNonQuery();
                // This must run on the same connection right after the insert for LAST_INSERT_ID
                // to refer to that row.
                cmd.CommandText = "select LAST_INSERT_ID()";
                long query_id = Convert.ToInt64(cmd.ExecuteScalar());

                if (Config1C.use1C)
                {
                    insertInto1C(IMEI, tp, fmObject.getAnalogCount, fmObject.getDigitCount, fmObject.getOutCount, fmObject.getCounterCount,
                        fmObject.Uid, fmObject.Name, "Teltonika-GH12");
                }

                // обвновление информации в менеджере подключений
                PollingInfo.updateData(tp, query_id, IMEI, (fmBindReasonsEnum)binding_reason);

                fmPriorityEnum dpr = fmPriorityEnum.P_NotConnect;
                // установка статуса
                fmObject mbfm = fmObject;
                // The copy into a base-typed variable is needed for the ref argument. The cast
                // back fails if the helper stores a different model type.
                dpr = getSensorsPriority(tp, query_id, ref mbfm, IMEI, ref conn);
                fmObject = (fmTeltonikaGH12)mbfm;
                fmPriorityEnum dpr_coord = fmPriorityEnum.P_NotConnect;
                if (tp.GPSData != null && tp.GPSData.State == GPSstate.GPS_valid)
                    dpr_coord = checkAllFeatures(ref conn, fmObject, tp, query_id, tp.Time, tp.PakType);

                // When the sensor and coordinate results are merged, the smaller numeric priority
                // wins.
                dpr = (fmPriorityEnum)Math.Min((int)dpr_coord, (int)dpr);
                PollingInfo.updateStatus(dpr, IMEI);
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
            }
        }
        #endregion

        #region Обработка TK102

        /// <summary>
        /// Обработка сообщения от автомобильного трекера TK-102
        /// </summary>
        /// <param name="tp"></param>
        /// <param name="EventTime"></param>
        /// <param name="IMEI"></param>
        /// <param name="conn"></param>
        private void parseTK102Coord(LanviNo.Terminal_Paket tp, string EventTime, string IMEI, ref MySqlConnection conn)
        {
            // A TK-102 packet goes through the same sequence as the other handlers. The cast below
            // rejects monitoring objects of any other type, and the catch reports that
            // InvalidCastException like any other failure.
            try
            {
                fmTK102 fmObject = (fmTK102)PollingInfo.getObject(IMEI);

                int has_gps = 0;
                // Only a present GPS block in the GPS_valid state counts as a fix.
                if (tp.GPSData != null && tp.GPSData.State == GPSstate.GPS_valid)
                {
                    has_gps = 1;
                }
                else
                    has_gps = 0;

                int paktype = 0;
                if (tp.PakType == PaketType.PT_current) paktype = 0;
                if (tp.PakType == PaketType.PT_BlackBox) paktype = 1;

                // The binding reason is taken first, because the ref call may replace tp before
                // its coordinates and bytes are used.
                int binding_reason = (int)coordBinding(ref tp, IMEI, fmObject);

                // Trailing optional digits are dropped, so a longitude of 37.6 gives "37.6" and 0
                // gives "", which becomes "0".
                string Lat = tp.GPSData != null ? tp.GPSData.Latitude.ToString("###.########", new CultureInfo("en-US")) : "0";
                if (string.IsNullOrEmpty(Lat)) Lat = "0";
                string Lon = tp.GPSData != null ? tp.GPSData.Longitude.ToString("###.########", new CultureInfo("en-US")) : "0";
                if (string.IsNullOrEmpty(Lon)) Lon = "0";

                byte[] bpak = null;
                // A failed encoding stops the handler before any database work.
                if (!PacketParser.TranZcoding(tp, out bpak))
                {
                    fmServer.AddToLog("Ошибка конвертации пакета");
                    return;
                }

                MySqlParameter param = new MySqlParameter("?pak", MySqlDbType.VarBinary);
                param.Value = bpak;

                string ch_type = string.Format("{0}{1}{2}", has_gps, paktype, binding_reason);

                string query = string.Format("insert into `fm_t{0}` (paket,eventtime,coordtype,lat,lon) values(@pak,@eventtime,@coordtype,@lat,@lon)",
                     (IMEI ?? string.Empty).Replace("`", "``"));
                // The probe and the fallback reconnect keep the insert from running on a dead
                // connection. The replacement is visible to the caller through ref.
                try
                {
                    MySqlCommand testCmd = new MySqlCommand("select version()", conn);
                    testCmd.ExecuteNonQuery();
                }
                catch
                {
                    conn = new MySqlConnection(fmServer.getConnectionString());
                    conn.Open();
                }
                MySqlCommand cmd = new MySqlCommand(query, conn);
                cmd.Parameters.Add(param);
                cmd.Parameters.AddWithValue("@eventtime", EventTime);
                cmd.Parameters.AddWithValue("@coordtype", ch_type);
                cmd.Parameters.AddWithValue("@lat", Lat);
                cmd.Parameters.AddWithValue("@lon", Lon);
                cmd.Prepare();
                int rtnCode = cmd.ExecuteNonQuery();
                cmd.CommandText = "select LAST_INSERT_ID()";
                // Reads the auto-increment id of the row just inserted on this connection. This id
                // links the stored packet to the status steps below.
                long query_id = Convert.ToInt64(cmd.ExecuteScalar());

                if (Config1C.use1C)
                {
                    insertInto1C(IMEI, tp, fmObject.getAnalogCount, fmObject.getDigitCount, fmObject.getOutCount, fmObject.getCounterCount, fmObject.Uid,
                        fmObject.Name, "TK102");
                }

                // обвновление информации в менеджере подключений
                PollingInfo.updateData(tp, query_id, IMEI, (fmBindReasonsEnum)binding_reason);

                fmPriorityEnum dpr = fmPriorityEnum.P_NotConnect;
                // установка статуса
                fmObject mbfm = fmObject;
                // The fmObject-typed copy lets the object go through the ref parameter. Assigning
                // it back requires it to still be an fmTK102.
                dpr = getSensorsPriority(tp, query_id, ref mbfm, IMEI, ref conn);
                fmObject = (fmTK102)mbfm;
                fmPriorityEnum dpr_coord = fmPriorityEnum.P_NotConnect;
                if (tp.GPSData != null && tp.GPSData.State == GPSstate.GPS_valid)
                    dpr_coord = checkAllFeatures(ref conn, fmObject, tp, query_id, tp.Time, tp.PakType);

                // The sensor and feature priorities merge into the smaller numeric value before
                // being published for this IMEI.
                dpr = (fmPriorityEnum)Math.Min((int)dpr_coord, (int)dpr);
                PollingInfo.updateStatus(dpr, IMEI);
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
            }
        }
        #endregion

        #region Обработка TR-203

        /// <summary>
        /// Обработка сообщения от GPS-трекера TR-203
        /// </summary>
        /// <param name="tp">Уже разобранное сообщение</param>
        /// <param name="EventTime">Время события в виде '20090101 13:13:00'</param>
        /// <param name="IMEI">IMEI терминала, с которого пришло сообщение</param>
        /// <param name="conn">Соединение с БД</param>
        private void parseTR203Coord(LanviNo.Terminal_Paket tp, string EventTime, string IMEI, ref MySqlConnection conn)
        {
            // A TR-203 packet follows the same flow as the other handlers. Only the coordinate
            // formatting and the extra logging in the catch differ.
            try
            {
                fmGlobalSatTR203 fmObject = (fmGlobalSatTR203)PollingInfo.getObject(IMEI);

                int has_gps = 0;
                if (tp.GPSData != null && tp.GPSData.State == GPSstate.GPS_valid)
                {
                    has_gps = 1;
                }
                else
                    has_gps = 0;

                int paktype = 0;
                if (tp.PakType == PaketType.PT_current) paktype = 0;
                if (tp.PakType == PaketType.PT_BlackBox) paktype = 1;

                int binding_reason = (int)coordBinding(ref tp, IMEI, fmObject);

                // Both coordinates default to "0" and are formatted only when a GPS block exists,
                // whether the fix is valid or not.
                string Lat = "0";
                string Lon = "0";
                if (tp.GPSData != null)
                {
                    // The "##0" integer part forces at least one digit, so 0.5 becomes "0.5" and 0
                    // becomes "0". The "###" pattern used by the other handlers gives ".5" and an
                    // empty string instead.
                    Lat = tp.GPSData.Latitude.ToString("##0.########", new CultureInfo("en-US"));
                    if (string.IsNullOrEmpty(Lat)) Lat = "0";
                    Lon = tp.GPSData.Longitude.ToString("##0.########", new CultureInfo("en-US"));
                    if (string.IsNullOrEmpty(Lon)) Lon = "0";
                }

                byte[] bpak = null;
                if (!PacketParser.TranZcoding(tp, out bpak))
                {
                    fmServer.AddToLog("Ошибка конвертации пакета");
                    return;
                }

                MySqlParameter param = new MySqlParameter("?pak", MySqlDbType.VarBinary);
                param.Value = bpak;

                // With no valid fix, a current packet and reason 0, this gives "000".
                string ch_type = string.Format("{0}{1}{2}", has_gps, paktype, binding_reason);

                string query = string.Format("insert into `fm_t{0}` (paket,eventtime,coordtype,lat,lon) values(@pak,@eventtime,@coordtype,@lat,@lon)",
                     (IMEI ?? string.Empty).Replace("`", "``"));
                try
                {
                    MySqlCommand testCmd = new MySqlCommand("select version()", conn);
                    // If the probe throws, a new connection is opened and handed back to the
                    // caller through ref.
                    testCmd.ExecuteNonQuery();
                }
                catch
                {
                    conn = new MySqlConnection(fmServer.getConnectionString());
                    conn.Open();
                }
                MySqlCommand cmd = new MySqlCommand(query, conn);
                cmd.Parameters.Add(param);
                cmd.Parameters.AddWithValue("@eventtime", EventTime);
                cmd.Parameters.AddWithValue("@coordtype", ch_type);
                cmd.Parameters.AddWithValue("@lat", Lat);
                cmd.Parameters.AddWithValue("@lon", Lon);
                cmd.Prepare();
                int rtnCode = cmd.ExecuteNonQuery();
                cmd.CommandText = "select LAST_INSERT_ID()";
                // Same connection, right after the insert, so the id belongs to the new row.
                long query_id = Convert.ToInt64(cmd.ExecuteScalar());

                if (Config1C.use1C)
                {
                    insertInto1C(IMEI, tp, fmObject.getAnalogCount, fmObject.getDigitCount, fmObject.getOutCount, fmObject.getCounterCount, fmObject.Uid,
                        fmObject.Name, "TR203");
                }

                // обвновление информации в менеджере подключений
                PollingInfo.updateData(tp, query_id, IMEI, (fmBindReasonsEnum)binding_reason);


                fmPriorityEnum dpr = fmPriorityEnum.P_NotConnect;
                // установка статуса
                fmObject mbfm = fmObject;
                // The object passes through ref as fmObject and must come back as an
                // fmGlobalSatTR203.
                dpr = getSensorsPriority(tp, query_id, ref mbfm, IMEI, ref conn);
                fmObject = (fmGlobalSatTR203)mbfm;
                fmPriorityEnum dpr_coord = fmPriorityEnum.P_NotConnect;
                if (tp.GPSData != null && tp.GPSData.State == GPSstate.GPS_valid)
                    dpr_coord = checkAllFeatures(ref conn, fmObject, tp, query_id, tp.Time, tp.PakType);

                // Keeps the smaller numeric priority of the sensor and coordinate checks.
                dpr = (fmPriorityEnum)Math.Min((int)dpr_coord, (int)dpr);
                PollingInfo.updateStatus(dpr, IMEI);
            }
            catch (Exception ex)
            {
                // The IMEI and event time are logged before the exception, so the failing packet
                // can be identified in the log.
                fmServer.AddToLog(string.Format("IMEI: {0}, pak_time: {1}", IMEI, EventTime));
                fmServer.OnError(ex);
            }
        }
        #endregion

        #region Обработка RosNavi

        /// <summary>
        /// Обработка сообщения от терминала RosNavi
        /// </summary>
        /// <param name="tp">Уже разобранное сообщение</param>
        /// <param name="EventTime">Время события в виде '20090101 13:13:00'</param>
        /// <param name="IMEI">IMEI терминала, с которого пришло сообщение</param>
        /// <param name="conn">Соединение с БД</param>
        private void parseRosNaviCoord(LanviNo.Terminal_Paket tp, string EventTime, string IMEI, ref MySqlConnection conn)
        {
            // RosNavi packets go through the same sequence. The monitoring object must be an
            // fmRosNavi, or the cast throws into the catch.
            try
            {
                fmRosNavi fmObject = (fmRosNavi)PollingInfo.getObject(IMEI);

                int has_gps = 0;
                if (tp.GPSData != null && tp.GPSData.State == GPSstate.GPS_valid)
                {
                    has_gps = 1;
                }
                else
                    has_gps = 0;

                int paktype = 0;
                if (tp.PakType == PaketType.PT_current) paktype = 0;
                if (tp.PakType == PaketType.PT_BlackBox) paktype = 1;

                // Called before the coordinates are formatted, since tp is passed by ref and may
                // be replaced.
                int binding_reason = (int)coordBinding(ref tp, IMEI, fmObject);

                // With the "###" pattern, coordinates of 0 become empty strings and are replaced
                // by "0".
                string Lat = tp.GPSData != null ? tp.GPSData.Latitude.ToString("###.########", new CultureInfo("en-US")) : "0";
                if (string.IsNullOrEmpty(Lat)) Lat = "0";
                string Lon = tp.GPSData != null ? tp.GPSData.Longitude.ToString("###.########", new CultureInfo("en-US")) : "0";
                if (string.IsNullOrEmpty(Lon)) Lon = "0";

                byte[] bpak = null;
                // Returns without storing anything when the packet cannot be encoded.
                if (!PacketParser.TranZcoding(tp, out bpak))
                {
                    fmServer.AddToLog("Ошибка конвертации пакета");
                    return;
                }

                MySqlParameter param = new MySqlParameter("?pak", MySqlDbType.VarBinary);
                param.Value = bpak;

                string ch_type = string.Format("{0}{1}{2}", has_gps, paktype, binding_reason);

                // The IMEI becomes part of a backquoted table name, with its backquotes doubled.
                string query = string.Format("insert into `fm_t{0}` (paket,eventtime,coordtype,lat,lon) values(@pak,@eventtime,@coordtype,@lat,@lon)",
                     (IMEI ?? string.Empty).Replace("`", "``"));
                try
                {
                    // On a failed probe the connection is reopened, and the caller's variable is
                    // replaced through ref.
                    MySqlCommand testCmd = new MySqlCommand("select version()", conn);
                    testCmd.ExecuteNonQuery();
                }
                catch
                {
                    conn = new MySqlConnection(fmServer.getConnectionString());
                    conn.Open();
                }
                MySqlCommand cmd = new MySqlCommand(query, conn);
                cmd.Parameters.Add(param);
                cmd.Parameters.AddWithValue("@eventtime", EventTime);
                cmd.Parameters.AddWithValue("@coordtype", ch_type);
                cmd.Parameters.AddWithValue("@lat", Lat);
                cmd.Parameters.AddWithValue("@lon", Lon);
                cmd.Prepare();
                int rtnCode = cmd.ExecuteNonQuery();
                cmd.CommandText = "select LAST_INSERT_ID()";
                // The id of the inserted row, read on the same connection.
                long query_id = Convert.ToInt64(cmd.ExecuteScalar());

                if (Config1C.use1C)
                {
                    insertInto1C(IMEI, tp, fmObject.getAnalogCount, fmObject.getDigitCount, fmObject.getOutCount, fmObject.getCounterCount, fmObject.Uid,
                        fmObject.Name, "TR203");
                }

                // обвновление информации в менеджере подключений
                PollingInfo.updateData(tp, query_id, IMEI, (fmBindReasonsEnum)binding_reason);


                fmPriorityEnum dpr = fmPriorityEnum.P_NotConnect;
                // установка статуса
                fmObject mbfm = fmObject;
                // The temporary fmObject variable is what the ref parameter needs. The cast back
                // requires an fmRosNavi.
                dpr = getSensorsPriority(tp, query_id, ref mbfm, IMEI, ref conn);
                fmObject = (fmRosNavi)mbfm;
                fmPriorityEnum dpr_coord = fmPriorityEnum.P_NotConnect;
                if (tp.GPSData != null && tp.GPSData.State == GPSstate.GPS_valid)
                    dpr_coord = checkAllFeatures(ref conn, fmObject, tp, query_id, tp.Time, tp.PakType);

                // The merged priority is the smaller numeric value of the two checks.
                dpr = (fmPriorityEnum)Math.Min((int)dpr_coord, (int)dpr);
                PollingInfo.updateStatus(dpr, IMEI);
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
            }
        }
        #endregion

        #region Обработка TR-151

        /// <summary>
        /// Обработка сообщения от GPS-трекера TR-151
        /// </summary>
        /// <param name="tp">Уже разобранное сообщение</param>
        /// <param name="EventTime">Время события в виде '20090101 13:13:00'</param>
        /// <param name="IMEI">IMEI терминала, с которого пришло сообщение</param>
        /// <param name="conn">Соединение с БД</param>
        private void parseTR151Coord(LanviNo.Terminal_Paket tp, string EventTime, string IMEI, ref MySqlConnection conn)
        {
            // TR-151 packets use the same steps as the other GlobalSat handlers, labelled "TR151"
            // in the 1C export.
            try
            {
                fmGlobalSatTR151 fmObject = (fmGlobalSatTR151)PollingInfo.getObject(IMEI);

                int has_gps = 0;
                // has_gps is 1 only for a present and valid GPS block.
                if (tp.GPSData != null && tp.GPSData.State == GPSstate.GPS_valid)
                {
                    has_gps = 1;
                }
                else
                    has_gps = 0;

                int paktype = 0;
                if (tp.PakType == PaketType.PT_current) paktype = 0;
                if (tp.PakType == PaketType.PT_BlackBox) paktype = 1;

                // This ref call may replace tp, and everything after it uses the resulting packet.
                int binding_reason = (int)coordBinding(ref tp, IMEI, fmObject);

                // A zero latitude or longitude formats to an empty string and falls back to "0".
                string Lat = tp.GPSData != null ? tp.GPSData.Latitude.ToString("###.########", new CultureInfo("en-US")) : "0";
                if (string.IsNullOrEmpty(Lat)) Lat = "0";
                string Lon = tp.GPSData != null ? tp.GPSData.Longitude.ToString("###.########", new CultureInfo("en-US")) : "0";
                if (string.IsNullOrEmpty(Lon)) Lon = "0";

                byte[] bpak = null;
                // An encoding failure is logged and ends the handler before the insert.
                if (!PacketParser.TranZcoding(tp, out bpak))
                {
                    fmServer.AddToLog("Ошибка конвертации пакета");
                    return;
                }

                MySqlParameter param = new MySqlParameter("?pak", MySqlDbType.VarBinary);
                param.Value = bpak;

                string ch_type = string.Format("{0}{1}{2}", has_gps, paktype, binding_reason);

                // The table name is built from the IMEI with backquotes doubled. The values are
                // bound as parameters.
                string query = string.Format("insert into `fm_t{0}` (paket,eventtime,coordtype,lat,lon) values(@pak,@eventtime,@coordtype,@lat,@lon)",
                     (IMEI ?? string.Empty).Replace("`", "``"));
                try
                {
                    // If the probe fails, a fresh connection replaces the caller's connection
                    // through ref.
                    MySqlCommand testCmd = new MySqlCommand("select version()", conn);
                    testCmd.ExecuteNonQuery();
                }
                catch
                {
                    conn = new MySqlConnection(fmServer.getConnectionString());
                    conn.Open();
                }
                MySqlCommand cmd = new MySqlCommand(query, conn);
                cmd.Parameters.Add(param);
                cmd.Parameters.AddWithValue("@eventtime", EventTime);
                cmd.Parameters.AddWithValue("@coordtype", ch_type);
                cmd.Parameters.AddWithValue("@lat", Lat);
                cmd.Parameters.AddWithValue("@lon", Lon);
                cmd.Prepare();
                int rtnCode = cmd.ExecuteNonQuery();
                cmd.CommandText = "select LAST_INSERT_ID()";
                // LAST_INSERT_ID on this connection yields the id of the row inserted above.
                long query_id = Convert.ToInt64(cmd.ExecuteScalar());

                if (Config1C.use1C)
                {
                    insertInto1C(IMEI, tp, fmObject.getAnalogCount, fmObject.getDigitCount, fmObject.getOutCount, fmObject.getCounterCount,
                        fmObject.Uid, fmObject.Name, "TR151");
                }

                // обвновление информации в менеджере подключений
                PollingInfo.updateData(tp, query_id, IMEI, (fmBindReasonsEnum)binding_reason);

                fmPriorityEnum dpr = fmPriorityEnum.P_NotConnect;
                // установка статуса
                fmObject mbfm = fmObject;
                // The cast back requires the helper to leave an fmGlobalSatTR151 in the variable.
                dpr = getSensorsPriority(tp, query_id, ref mbfm, IMEI, ref conn);
                fmObject = (fmGlobalSatTR151)mbfm;
                fmPriorityEnum dpr_coord = fmPriorityEnum.P_NotConnect;
                if (tp.GPSData != null && tp.GPSData.State == GPSstate.GPS_valid)
                    dpr_coord = checkAllFeatures(ref conn, fmObject, tp, query_id, tp.Time, tp.PakType);

                // Publishes the smaller numeric priority of the sensor and feature checks.
                dpr = (fmPriorityEnum)Math.Min((int)dpr_coord, (int)dpr);
                PollingInfo.updateStatus(dpr, IMEI);
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
            }
        }
        #endregion

        #region Обработка BM

        /// <summary>
        /// Обработка сообщения от Академии
        /// </summary>
        /// <param name="tp">Уже разобранное сообщение</param>
        /// <param name="EventTime">Время события в виде '20090101 13:13:00'</param>
        /// <param name="IMEI">IMEI терминала, с которого пришло сообщение</param>
        /// <param name="conn">Соединение с БД</param>
        private void parseBFCoord(LanviNo.Terminal_Paket tp, string EventTime, string IMEI, ref MySqlConnection conn)
        {
            // Handles packets for AcademyMBF objects. Besides the common steps, it records whether
            // the packet carried a GPS block and an IO block, and lets
            // fmUtils.editTPExtPowerDepence adjust the packet before the status is computed.
            try
            {
                AcademyMBF fmObject = (AcademyMBF)PollingInfo.getObject(IMEI);

                int has_gps = 0;
                // has_gps_data marks that a GPS block exists at all, while has_gps marks only a
                // valid fix. A packet with an invalid fix gives has_gps 0 and has_gps_data 1.
                int has_gps_data = 0;
                int has_io = 0;
                int paktype = 0;
                // The coordinates stay "0" when the packet has no GPS block.
                string Lat = "0";
                string Lon = "0";

                if (tp.GPSData != null)
                {
                    if (tp.GPSData.State == GPSstate.GPS_valid)
                    {
                        has_gps = 1;
                    }
                    else
                        has_gps = 0;

                    has_gps_data = 1;

                    Lat = tp.GPSData.Latitude.ToString("###.########", new CultureInfo("en-US"));
                    if (string.IsNullOrEmpty(Lat)) Lat = "0";
                    Lon = tp.GPSData.Longitude.ToString("###.########", new CultureInfo("en-US"));
                    if (string.IsNullOrEmpty(Lon)) Lon = "0";
                }

                // has_io is 1 whenever an IO block is present, regardless of its contents.
                if (tp.IOData != null)
                    has_io = 1;

                if (tp.PakType == PaketType.PT_current) paktype = 0;
                if (tp.PakType == PaketType.PT_BlackBox) paktype = 1;


                // Here the coordinate text is taken before this call, while the encoded bytes and
                // the status steps use tp as it is after it.
                int binding_reason = (int)coordBinding(ref tp, IMEI, fmObject);

                byte[] bpak = null;
                // Returns before the insert when encoding fails.
                if (!PacketParser.TranZcoding(tp, out bpak))
                {
                    fmServer.AddToLog("Ошибка конвертации пакета");
                    return;
                }

                MySqlParameter param = new MySqlParameter("?pak", MySqlDbType.VarBinary);
                param.Value = bpak;

                string ch_type = string.Format("{0}{1}{2}", has_gps, paktype, binding_reason);

                // has_gps_data and has_io are formatted straight into the SQL and can only be 0 or
                // 1. A packet with GPS but no IO gives literals 1 and 0 for the has_gps and has_io
                // columns.
                string query = string.Format("insert into `fm_t{0}` (paket,eventtime,coordtype,lat,lon,has_gps,has_io) values(@pak,@eventtime,@coordtype,@lat,@lon,{1},{2})",
                     (IMEI ?? string.Empty).Replace("`", "``"), has_gps_data, has_io);
                try
                {
                    // If the probe fails, the connection is reopened and the caller's variable is
                    // replaced through ref.
                    MySqlCommand testCmd = new MySqlCommand("select version()", conn);
                    testCmd.ExecuteNonQuery();
                }
                catch
                {
                    conn = new MySqlConnection(fmServer.getConnectionString());
                    conn.Open();
                }
                MySqlCommand cmd = new MySqlCommand(query, conn);
                cmd.Parameters.Add(param);
                cmd.Parameters.AddWithValue("@eventtime", EventTime);
                cmd.Parameters.AddWithValue("@coordtype", ch_type);
                cmd.Parameters.AddWithValue("@lat", Lat);
                cmd.Parameters.AddWithValue("@lon", Lon);
                cmd.Prepare();
                int rtnCode = cmd.ExecuteNonQuery();
                cmd.CommandText = "select LAST_INSERT_ID()";
                // The id of the row just inserted, read on the same connection.
                long query_id = Convert.ToInt64(cmd.ExecuteScalar());

                if (Config1C.use1C)
                {
                    insertInto1C(IMEI, tp, fmObject.getAnalogCount, fmObject.getDigitCount, fmObject.getOutCount, fmObject.getCounterCount, fmObject.Uid, fmObject.Name,
                        "BM");
                }


                // обвновление информации в менеджере подключений
                PollingInfo.updateData(tp, query_id, IMEI, (fmBindReasonsEnum)binding_reason);

                // вычислим статус и установим в объекте мониторинга
                fmPriorityEnum dpr = fmPriorityEnum.P_NotConnect;

                // This runs after the row is stored and PollingInfo.updateData has been called.
                // Any change it makes to tp therefore reaches getSensorsPriority and
                // checkAllFeatures, but not the stored bytes or the data passed to updateData.
                fmUtils.editTPExtPowerDepence(ref tp, fmObject);

                fmObject mbfm = fmObject;
                // The fmObject-typed copy satisfies the ref parameter, and the cast back requires
                // an AcademyMBF.
                dpr = getSensorsPriority(tp, query_id, ref mbfm, IMEI, ref conn);
                fmObject = (AcademyMBF)mbfm;
                fmPriorityEnum dpr_coord = fmPriorityEnum.P_NotConnect;
                if (tp.GPSData != null && tp.GPSData.State == GPSstate.GPS_valid)
                    dpr_coord = checkAllFeatures(ref conn, fmObject, tp, query_id, tp.Time, tp.PakType);

                // The smaller numeric value of the sensor and coordinate priorities becomes the
                // object's status.
                dpr = (fmPriorityEnum)Math.Min((int)dpr_coord, (int)dpr);
                PollingInfo.updateStatus(dpr, IMEI);
            }
            catch (Exception ex)
            {
                // The exception is reported and not rethrown.
                fmServer.OnError(ex);
            }
        }
        #endregion
	}
}
