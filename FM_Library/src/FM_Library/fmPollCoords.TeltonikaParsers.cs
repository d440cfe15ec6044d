/*
 * Turns decoded tracker packets into stored coordinate rows and an object status. Each
 * device-specific parse method flags the packet's GPS and IO content, re-encodes it to bytes,
 * inserts it into the per-IMEI table named by fmTableName and reads back the new row id. That id
 * flows into PollingInfo.updateData, the optional 1C export, getSensorsPriority and, for valid
 * fixes, checkAllFeatures, whose feature lists are loaded once per IMEI and cached in PollingInfo.
 * The lowest numeric fmPriorityEnum among these results becomes the object's status. The MySQL
 * connection is passed by ref, so a reconnect made along the way reaches the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanviNo;
using MySql.Data.MySqlClient;
using System.Data;

namespace FM_Library
{
	#region declare delegates
	public partial class fmPollCoords
	{
		public delegate void sendSMSDelegate(string phone, string text);
		public delegate void updateObjectsDelegate(fmObject obj);
		
		 
		public delegate void lastCycleTimeDelegate(DateTime time);
		#endregion

        #region parse tippes

		/// <summary>
		/// Handles an FM4 packet from flags to status; any exception inside is passed to
		/// fmServer.OnError and not rethrown, so the caller never sees a failure and the packet is
		/// simply not stored or not fully processed.
		/// </summary>
		private void parseTeltonikaFM4Coord(Terminal_Paket tp, string EventTime, string IMEI,ref MySqlConnection conn)
		{
			try
			{
				// If the object registered for this IMEI is of another type, the cast throws and
				// the outer catch logs it, so nothing is inserted.
				fmTeltonikaFM4 curr_Teltonika_FM4 = (fmTeltonikaFM4)PollingInfo.getObject(IMEI);
				int GPS_state = 0;
				// first fills the has_gps column and means only that GPS data was present, while
				// GPS_state says whether that data was valid; a packet with an invalid fix gets
				// first = 1 and GPS_state = 0.
				int first = 0;
				int io_paket = 0;
				string latitude = "0";
				string longitude = "0";
				if (tp.GPSData != null)
				{
					if (tp.GPSData.State == GPSstate.GPS_valid)
						GPS_state = 1;
					else
						GPS_state = 0;
					first = 1;
					// The en-US culture keeps a dot as decimal separator inside the SQL text. The
					// '#' pattern prints nothing for zero, so 0.0 becomes an empty string and is
					// replaced by "0"; 55.7512 prints as 55.7512 and -12.5 as -12.5.
					latitude = tp.GPSData.Latitude.ToString("###.########", new System.Globalization.CultureInfo("en-US"));
					if (String.IsNullOrEmpty(latitude))
						latitude = "0";
					longitude = tp.GPSData.Longitude.ToString("###.########", new System.Globalization.CultureInfo("en-US"));
					if (String.IsNullOrEmpty(longitude))
						longitude = "0";
				}
				if (tp.IOData != null)
					io_paket = 1;
				// Packet types other than PT_current and PT_BlackBox are also recorded as 0.
				int paket_type = 0;
				if (tp.PakType == PaketType.PT_current)
					paket_type = 0;
				if (tp.PakType == PaketType.PT_BlackBox)
					paket_type = 1;
				// The bind reason becomes the third character of coordtype, so its value must stay
				// a single digit; ExcludeGPSFluctuation reads it back from that position.
				int bind_type = (int)coordBinding(ref tp, IMEI,curr_Teltonika_FM4);

				//преобразуем пакет в массив байтов
				Byte[] tr_pak = null;
				// On an encoding failure the packet is dropped after a log entry: no row is
				// written and no status is updated.
				if (!PacketParser.TranZcoding(tp, out tr_pak))
				{
					fmServer.AddToLog("Ошибка конвертации пакета");
					return;
				}

				//подготавливаем параметр для вставки
				MySqlParameter par_pak = new MySqlParameter("?pak", MySqlDbType.VarBinary);
				par_pak.Value = tr_pak;
				MySqlParameter par_time = new MySqlParameter("?evtime", EventTime);

				// coordtype is three digits: validity, packet type, bind reason. A valid fix in a
				// black-box packet gives "11" followed by the bind digit; ExcludeGPSFluctuation
				// relies on the leading '1' to find earlier valid rows.
				string _tp = string.Format("{0}{1}{2}", GPS_state, paket_type, bind_type);

				string mess = string.Format("insert into {0} (paket,eventtime,coordtype,lat,lon,has_gps,has_io) values(@pak,@evtime,'{1}',{2},{3},{4},{5})", fmTableName(IMEI), _tp, latitude, longitude, first, io_paket);
				// Probes the connection with a trivial query; if it fails, a freshly opened
				// connection replaces conn and, through ref, the caller's variable, so later steps
				// and later packets use the reopened one.
				try
				{
					MySqlCommand checkConn = new MySqlCommand("select version()", conn);
					checkConn.ExecuteNonQuery();
				}
				catch (Exception)
				{
					conn = new MySqlConnection(fmServer.getConnectionString());
					conn.Open();
				}
				MySqlCommand Insert_comm = new MySqlCommand(mess, conn);
				Insert_comm.Parameters.Add(par_pak);
				Insert_comm.Parameters.Add(par_time);
				Insert_comm.Prepare();
				Insert_comm.ExecuteNonQuery();
				// LAST_INSERT_ID is tracked per connection, so it has to run on the same
				// connection right after the insert to return this row's id; that id links the
				// later sensor, alarm and status records to the stored coordinate.
				Insert_comm.CommandText = "select LAST_INSERT_ID()";
				long currentCoordId = Convert.ToInt64(Insert_comm.ExecuteScalar());

				// The 1C export gets the object's channel counts, Uid and name with a fixed device
				// label; it runs after the insert but does not receive the row id.
				if (Config1C.use1C)
				{
					insertInto1C(IMEI, tp,
						curr_Teltonika_FM4.getAnalogCount, curr_Teltonika_FM4.getDigitCount,
						curr_Teltonika_FM4.getOutCount, curr_Teltonika_FM4.getCounterCount,
						curr_Teltonika_FM4.Uid,
						curr_Teltonika_FM4.Name, "Teltonika-FM4");
				}

				// updateData receives tp as it stands before editTPExtPowerDepence, which takes
				// the packet by ref; the sensor and feature checks below get the packet after that
				// call.
				PollingInfo.updateData(tp, currentCoordId, IMEI, (fmBindReasonsEnum)bind_type);

				fmPriorityEnum curr_state = fmPriorityEnum.P_NotConnect;
				fmUtils.editTPExtPowerDepence(ref tp, curr_Teltonika_FM4);

				// getSensorsPriority takes an fmObject by ref, so the typed reference goes through
				// a base-typed temporary and is cast back; a replacement of another type would
				// throw here.
				fmObject temp = curr_Teltonika_FM4;
				curr_state = getSensorsPriority(tp, currentCoordId, ref temp, IMEI,ref conn);
				curr_Teltonika_FM4 = (fmTeltonikaFM4)temp;

				fmPriorityEnum gps_state = fmPriorityEnum.P_NotConnect;

				// Feature checks run only for a valid fix; otherwise gps_state stays P_NotConnect
				// for the comparison below.
				if (tp.GPSData != null && tp.GPSData.State == GPSstate.GPS_valid)
					gps_state = checkAllFeatures(ref conn, curr_Teltonika_FM4, tp, currentCoordId, tp.Time, tp.PakType);

				// The status is whichever of the two enum results has the smaller numeric value.
				curr_state = (fmPriorityEnum)Math.Min((int)gps_state, (int)curr_state);
				PollingInfo.updateStatus(curr_state,IMEI);
			}
			catch (Exception ex)
			{
				fmServer.OnError(ex);
			}
		}

		/// <summary>
		/// Same sequence as parseTeltonikaFM4Coord for an fmPriteZoV7 object, with "PriteZoV7" as
		/// the 1C label; a change to the coordtype layout or the insert has to be made in all four
		/// parse methods to keep rows readable by ExcludeGPSFluctuation.
		/// </summary>
		private void parsePriteZoV7Coord(Terminal_Paket tp, string EventTime, string IMEI,ref MySqlConnection conn)
		{
			try
			{
				fmPriteZoV7 curr_Treker = (fmPriteZoV7)PollingInfo.getObject(IMEI);
				int GPS_state = 0;
				int first = 0;
				int io_paket = 0;
				string latitude = "0";
				string longitude = "0";
				if (tp.GPSData != null)
				{
					if (tp.GPSData.State == GPSstate.GPS_valid)
						GPS_state = 1;
					else
						GPS_state = 0;
					first = 1;
					latitude = tp.GPSData.Latitude.ToString("###.########", new System.Globalization.CultureInfo("en-US"));
					if (String.IsNullOrEmpty(latitude))
						latitude = "0";
					longitude = tp.GPSData.Longitude.ToString("###.########", new System.Globalization.CultureInfo("en-US"));
					if (String.IsNullOrEmpty(longitude))
						longitude = "0";
				}
				if (tp.IOData != null)
					io_paket = 1;
				int paket_type = 0;
				if (tp.PakType == PaketType.PT_current)
					paket_type = 0;
				if (tp.PakType == PaketType.PT_BlackBox)
					paket_type = 1;
				int bind_type = (int)coordBinding(ref tp, IMEI,curr_Treker);

				//преобразуем пакет в массив байтов
				Byte[] tr_pak = null;
				if (!PacketParser.TranZcoding(tp, out tr_pak))
				{
					fmServer.AddToLog("Ошибка конвертации пакета");
					return;
				}

				//подготавливаем параметр для вставки
				MySqlParameter par_pak = new MySqlParameter("?pak", MySqlDbType.VarBinary);
				par_pak.Value = tr_pak;
				MySqlParameter par_time = new MySqlParameter("?evtime", EventTime);

				string _tp = string.Format("{0}{1}{2}", GPS_state, paket_type, bind_type);

				string mess = string.Format("insert into {0} (paket,eventtime,coordtype,lat,lon,has_gps,has_io) values(@pak,@evtime,'{1}',{2},{3},{4},{5})", fmTableName(IMEI), _tp, latitude, longitude, first, io_paket);
				try
				{
					MySqlCommand checkConn = new MySqlCommand("select version()", conn);
					checkConn.ExecuteNonQuery();
				}
				catch (Exception)
				{
					conn = new MySqlConnection(fmServer.getConnectionString());
					conn.Open();
				}
				MySqlCommand Insert_comm = new MySqlCommand(mess, conn);
				Insert_comm.Parameters.Add(par_pak);
				Insert_comm.Parameters.Add(par_time);
				Insert_comm.Prepare();
				Insert_comm.ExecuteNonQuery();
				Insert_comm.CommandText = "select LAST_INSERT_ID()";
				long currentCoordId = Convert.ToInt64(Insert_comm.ExecuteScalar());

				if (Config1C.use1C)
				{
					insertInto1C(IMEI, tp,
						curr_Treker.getAnalogCount, curr_Treker.getDigitCount,
						curr_Treker.getOutCount, curr_Treker.getCounterCount,
						curr_Treker.Uid,
						curr_Treker.Name, "PriteZoV7");
				}

				PollingInfo.updateData(tp, currentCoordId, IMEI, (fmBindReasonsEnum)bind_type);

				fmPriorityEnum curr_state = fmPriorityEnum.P_NotConnect;
				fmUtils.editTPExtPowerDepence(ref tp, curr_Treker);

				fmObject temp = curr_Treker;
				curr_state = getSensorsPriority(tp, currentCoordId, ref temp, IMEI,ref conn);
				curr_Treker = (fmPriteZoV7)temp;

				fmPriorityEnum gps_state = fmPriorityEnum.P_NotConnect;

				if (tp.GPSData != null && tp.GPSData.State == GPSstate.GPS_valid)
					gps_state = checkAllFeatures(ref conn, curr_Treker, tp, currentCoordId, tp.Time, tp.PakType);

				curr_state = (fmPriorityEnum)Math.Min((int)gps_state, (int)curr_state);
				PollingInfo.updateStatus(curr_state,IMEI);
			}
			catch (Exception ex)
			{
				fmServer.OnError(ex);
			}
		}

		/// <summary>
		/// Same sequence for an fmMelviNorNeo object, plus an RFID step that carries the last seen
		/// tag from packet to packet through melviNorNeoRFIDs.
		/// </summary>
		private void parseMelviNorNeoCoord(Terminal_Paket tp, string EventTime, string IMEI,ref MySqlConnection conn)
		{
			try
			{
				fmMelviNorNeo curr_Teltonika_FM4 = (fmMelviNorNeo)PollingInfo.getObject(IMEI);
				int GPS_state = 0;
				int first = 0;
				int io_paket = 0;
				string latitude = "0";
				string longitude = "0";
				if (tp.GPSData != null)
				{
					if (tp.GPSData.State == GPSstate.GPS_valid)
						GPS_state = 1;
					else
						GPS_state = 0;
					first = 1;
					latitude = tp.GPSData.Latitude.ToString("###.########", new System.Globalization.CultureInfo("en-US"));
					if (String.IsNullOrEmpty(latitude))
						latitude = "0";
					longitude = tp.GPSData.Longitude.ToString("###.########", new System.Globalization.CultureInfo("en-US"));
					if (String.IsNullOrEmpty(longitude))
						longitude = "0";
				}
				if (tp.IOData != null)
					io_paket = 1;
				int paket_type = 0;
				if (tp.PakType == PaketType.PT_current)
					paket_type = 0;
				if (tp.PakType == PaketType.PT_BlackBox)
					paket_type = 1;
				int bind_type = (int)coordBinding(ref tp, IMEI,curr_Teltonika_FM4);

				// -1 means no tag. A positive RFID1 in the packet is kept as is. Otherwise the
				// cached value for this IMEI is used, an explicit -1 in the packet clears it, and
				// a packet without extended data or with RFID1 0 gets a cached positive tag
				// written in. Example: cache 1234 and a packet with 0 is stored with 1234; a later
				// packet with -1 is stored with 0 and the cache becomes -1, so following zero
				// packets stay 0.
				long rfid_val = -1;
				if ((tp.ExtendedData != null) && (tp.ExtendedData.getRFID1() > 0))
				{
					rfid_val = tp.ExtendedData.getRFID1();
				}
				else
				{
					if (melviNorNeoRFIDs.ContainsKey(curr_Teltonika_FM4.IMEI))
						rfid_val = (long)melviNorNeoRFIDs[curr_Teltonika_FM4.IMEI];
					if ((tp.ExtendedData != null) && (tp.ExtendedData.getRFID1() == -1))
					{
						rfid_val = -1;
					}
					if (((tp.ExtendedData == null) || (tp.ExtendedData.getRFID1() == 0)) && (rfid_val > 0))
					{
						if (tp.ExtendedData == null)
							tp.ExtendedData = new Extended_Data();
						tp.ExtendedData.setRFID1((ulong)rfid_val);
					}
					if (rfid_val == -1 && tp.ExtendedData != null)
						tp.ExtendedData.setRFID1(0);
				}
				// The cache is written for each packet that gets this far, so an IMEI seen with no
				// tag at all is cached as -1; this runs before encoding so the injected or cleared
				// tag is part of the stored bytes.
				melviNorNeoRFIDs[curr_Teltonika_FM4.IMEI] = rfid_val;
				//преобразуем пакет в массив байтов
				Byte[] tr_pak = null;
				if (!PacketParser.TranZcoding(tp, out tr_pak))
				{
					fmServer.AddToLog("Ошибка конвертации пакета");
					return;
				}

				//подготавливаем параметр для вставки
				MySqlParameter par_pak = new MySqlParameter("?pak", MySqlDbType.VarBinary);
				par_pak.Value = tr_pak;
				MySqlParameter par_time = new MySqlParameter("?evtime", EventTime);

				string _tp = string.Format("{0}{1}{2}", GPS_state, paket_type, bind_type);

				string mess = string.Format("insert into {0} (paket,eventtime,coordtype,lat,lon,has_gps,has_io) values(@pak,@evtime,'{1}',{2},{3},{4},{5})", fmTableName(IMEI), _tp, latitude, longitude, first, io_paket);
				try
				{
					MySqlCommand checkConn = new MySqlCommand("select version()", conn);
					checkConn.ExecuteNonQuery();
				}
				catch (Exception)
				{
					conn = new MySqlConnection(fmServer.getConnectionString());
					conn.Open();
				}
				MySqlCommand Insert_comm = new MySqlCommand(mess, conn);
				Insert_comm.Parameters.Add(par_pak);
				Insert_comm.Parameters.Add(par_time);
				Insert_comm.Prepare();
				Insert_comm.ExecuteNonQuery();
				Insert_comm.CommandText = "select LAST_INSERT_ID()";
				long currentCoordId = Convert.ToInt64(Insert_comm.ExecuteScalar());

				if (Config1C.use1C)
				{
					insertInto1C(IMEI, tp,
						curr_Teltonika_FM4.getAnalogCount, curr_Teltonika_FM4.getDigitCount,
						curr_Teltonika_FM4.getOutCount, curr_Teltonika_FM4.getCounterCount,
						curr_Teltonika_FM4.Uid,
						curr_Teltonika_FM4.Name, "MelviNor Neo");
				}

				PollingInfo.updateData(tp, currentCoordId, IMEI, (fmBindReasonsEnum)bind_type);

				fmPriorityEnum curr_state = fmPriorityEnum.P_NotConnect;
				fmUtils.editTPExtPowerDepence(ref tp, curr_Teltonika_FM4);

				fmObject temp = curr_Teltonika_FM4;
				curr_state = getSensorsPriority(tp, currentCoordId, ref temp, IMEI,ref conn);
				curr_Teltonika_FM4 = (fmMelviNorNeo)temp;

				fmPriorityEnum gps_state = fmPriorityEnum.P_NotConnect;

				if (tp.GPSData != null && tp.GPSData.State == GPSstate.GPS_valid)
					gps_state = checkAllFeatures(ref conn, curr_Teltonika_FM4, tp, currentCoordId, tp.Time, tp.PakType);

				curr_state = (fmPriorityEnum)Math.Min((int)gps_state, (int)curr_state);
				PollingInfo.updateStatus(curr_state,IMEI);
			}
			catch (Exception ex)
			{
				fmServer.OnError(ex);
			}
		}

		/// <summary>
		/// Same sequence for an fmAVL object, with "AVL" as the 1C label.
		/// </summary>
		private void parseAVLCoord(Terminal_Paket tp, string EventTime, string IMEI,ref MySqlConnection conn)
		{
			try
			{
				fmAVL curr_Teltonika_FM4 = (fmAVL)PollingInfo.getObject(IMEI);
				int GPS_state = 0;
				int first = 0;
				int io_paket = 0;
				string latitude = "0";
				string longitude = "0";
				if (tp.GPSData != null)
				{
					if (tp.GPSData.State == GPSstate.GPS_valid)
						GPS_state = 1;
					else
						GPS_state = 0;
					first = 1;
					latitude = tp.GPSData.Latitude.ToString("###.########", new System.Globalization.CultureInfo("en-US"));
					if (String.IsNullOrEmpty(latitude))
						latitude = "0";
					longitude = tp.GPSData.Longitude.ToString("###.########", new System.Globalization.CultureInfo("en-US"));
					if (String.IsNullOrEmpty(longitude))
						longitude = "0";
				}
				if (tp.IOData != null)
					io_paket = 1;
				int paket_type = 0;
				if (tp.PakType == PaketType.PT_current)
					paket_type = 0;
				if (tp.PakType == PaketType.PT_BlackBox)
					paket_type = 1;
				int bind_type = (int)coordBinding(ref tp, IMEI,curr_Teltonika_FM4);

				//преобразуем пакет в массив байтов
				Byte[] tr_pak = null;
				if (!PacketParser.TranZcoding(tp, out tr_pak))
				{
					fmServer.AddToLog("Ошибка конвертации пакета");
					return;
				}

				//подготавливаем параметр для вставки
				MySqlParameter par_pak = new MySqlParameter("?pak", MySqlDbType.VarBinary);
				par_pak.Value = tr_pak;
				MySqlParameter par_time = new MySqlParameter("?evtime", EventTime);

				string _tp = string.Format("{0}{1}{2}", GPS_state, paket_type, bind_type);

				string mess = string.Format("insert into {0} (paket,eventtime,coordtype,lat,lon,has_gps,has_io) values(@pak,@evtime,'{1}',{2},{3},{4},{5})", fmTableName(IMEI), _tp, latitude, longitude, first, io_paket);
				try
				{
					MySqlCommand checkConn = new MySqlCommand("select version()", conn);
					checkConn.ExecuteNonQuery();
				}
				catch (Exception)
				{
					conn = new MySqlConnection(fmServer.getConnectionString());
					conn.Open();
				}
				MySqlCommand Insert_comm = new MySqlCommand(mess, conn);
				Insert_comm.Parameters.Add(par_pak);
				Insert_comm.Parameters.Add(par_time);
				Insert_comm.Prepare();
				Insert_comm.ExecuteNonQuery();
				Insert_comm.CommandText = "select LAST_INSERT_ID()";
				long currentCoordId = Convert.ToInt64(Insert_comm.ExecuteScalar());

				if (Config1C.use1C)
				{
					insertInto1C(IMEI, tp,
						curr_Teltonika_FM4.getAnalogCount, curr_Teltonika_FM4.getDigitCount,
						curr_Teltonika_FM4.getOutCount, curr_Teltonika_FM4.getCounterCount,
						curr_Teltonika_FM4.Uid,
						curr_Teltonika_FM4.Name, "AVL");
				}

				PollingInfo.updateData(tp, currentCoordId, IMEI, (fmBindReasonsEnum)bind_type);

				fmPriorityEnum curr_state = fmPriorityEnum.P_NotConnect;
				fmUtils.editTPExtPowerDepence(ref tp, curr_Teltonika_FM4);

				fmObject temp = curr_Teltonika_FM4;
				curr_state = getSensorsPriority(tp, currentCoordId, ref temp, IMEI,ref conn);
				curr_Teltonika_FM4 = (fmAVL)temp;

				fmPriorityEnum gps_state = fmPriorityEnum.P_NotConnect;

				if (tp.GPSData != null && tp.GPSData.State == GPSstate.GPS_valid)
					gps_state = checkAllFeatures(ref conn, curr_Teltonika_FM4, tp, currentCoordId, tp.Time, tp.PakType);

				curr_state = (fmPriorityEnum)Math.Min((int)gps_state, (int)curr_state);
				PollingInfo.updateStatus(curr_state,IMEI);
			}
			catch (Exception ex)
			{
				fmServer.OnError(ex);
			}
		}
        #endregion

		/// <summary>
		/// Folds the results of the features bound to the object into one fmPriorityEnum, starting
		/// at P_NotConnect and keeping the smaller numeric value. Alarm zones, checkpoints and
		/// multiple zones each come from a per-IMEI list in PollingInfo, loaded from the database
		/// when missing; task ways add to the result, routes are checked without affecting it. An
		/// exception stops the remaining checks and returns the value reached so far.
		/// </summary>
		private fmPriorityEnum checkAllFeatures(ref MySqlConnection conn, fmObject obj, Terminal_Paket tp, long CoordId, DateTime EvTime, PaketType pak_type)
		{
			fmPriorityEnum result = fmPriorityEnum.P_NotConnect;
			List<fmAlarmFeature> curObjAlarms = new List<fmAlarmFeature>();
			try
			{
				// The list is cached even when empty, so the link table is not queried again for
				// this IMEI while the entry exists.
				if (!PollingInfo.AlarmFeatures.ContainsKey(obj.IMEI))
				{
					DataTable curr_objects;
					using (MySqlDataAdapter adapter = new MySqlDataAdapter(
						String.Format("select alarmfid from fm_alarmobject where objid={0}", obj.Uid), conn))
					{
						curr_objects = new DataTable();
						adapter.Fill(curr_objects);
					}

					for (int i = 0; i < curr_objects.Rows.Count; i++)
					{
						fmAlarmFeature curFeature = new fmAlarmFeature();
						// The cast expects alarmfid to come back as a 64-bit integer; any other
						// column type throws and aborts the whole check.
						curFeature.Uid = (long)curr_objects.Rows[i]["alarmfid"];
						// loadFeature returns null on success; any other value skips this feature,
						// so it is neither cached nor checked.
						string load_res = curFeature.loadFeature(ref conn);
						if (load_res != null)
						{
							continue;
						}
						curObjAlarms.Add(curFeature);
					}
					PollingInfo.AlarmFeatures[obj.IMEI] = curObjAlarms;
				}
				else
				{
					curObjAlarms = (List<fmAlarmFeature>)PollingInfo.AlarmFeatures[obj.IMEI];
				}

				if (curObjAlarms != null && curObjAlarms.Count > 0)
				{
					for (int i = 0; i < curObjAlarms.Count; i++)
					{
						result = (fmPriorityEnum)Math.Min((int)result, (int)(curObjAlarms[i].checkAlarm(ref conn, tp, CoordId, EvTime, obj, pak_type)));
					}
				}

				//Контрольные точки
				List<fmCheckPointFeature> curCheckPointAlarms = new List<fmCheckPointFeature>();

				if (!PollingInfo.CheckPointFeatures.ContainsKey(obj.IMEI))
				{
					DataTable curr_objects;
					using (MySqlDataAdapter adapter = new MySqlDataAdapter(
						String.Format("select featid from fm_checkpointobjects where objectid={0}", obj.Uid), conn))
					{
						curr_objects = new DataTable();
						adapter.Fill(curr_objects);
					}
					for (int i = 0; i < curr_objects.Rows.Count; i++)
					{
						fmCheckPointFeature curFeature = new fmCheckPointFeature();
						curFeature.Uid = (long)curr_objects.Rows[i]["featid"];
						string load_result = curFeature.loadFeature(ref conn);
						if (load_result != null)
						{
							continue;
						}
						// Checkpoint features are subscribed before caching, so their update
						// requests reach PollingInfo through
						// checkFeature_OnNeedUpdateCheckPointEvent; features skipped on load are
						// never subscribed.
						curFeature.OnNeedUpdateCheckPointEvent += new fmCheckPointFeature.onNeedUpdateCheckPointDelegate(this.checkFeature_OnNeedUpdateCheckPointEvent);
						curCheckPointAlarms.Add(curFeature);
					}
					PollingInfo.CheckPointFeatures[obj.IMEI] = curCheckPointAlarms;
				}
				else
				{
					curCheckPointAlarms = (List<fmCheckPointFeature>)PollingInfo.CheckPointFeatures[obj.IMEI];
				}

				if (curCheckPointAlarms != null && curCheckPointAlarms.Count > 0)
				{
					for (int i = 0; i < curCheckPointAlarms.Count; i++)
					{
						fmPriorityEnum res1 = curCheckPointAlarms[i].checkAlarm(ref conn, tp, CoordId, EvTime, obj, pak_type);
						result = (fmPriorityEnum)Math.Min((int)result, (int)res1);
					}
				}

				//множественные зоны
				List<fmMultipleZone> curMultipleFeatures = new List<fmMultipleZone>();

				if (!PollingInfo.MultAlarmFeatures.ContainsKey(obj.IMEI))
				{
					DataTable curr_objects;
					using (MySqlDataAdapter adapter = new MySqlDataAdapter(
						String.Format("select alarmfid from fm_multalarmobject where objid={0}", obj.Uid), conn))
					{
						curr_objects = new DataTable();
						adapter.Fill(curr_objects);
					}

					for (int i = 0; i < curr_objects.Rows.Count; i++)
					{
						fmMultipleZone curFeature = new fmMultipleZone();
						curFeature.Uid = (long)curr_objects.Rows[i]["alarmfid"];
						string load_res = curFeature.loadFeature(ref conn);
						if (load_res != null)
						{
							continue;
						}
						curMultipleFeatures.Add(curFeature);
					}
					PollingInfo.MultAlarmFeatures[obj.IMEI] = curMultipleFeatures;
				}
				else
				{
					curMultipleFeatures = (List<fmMultipleZone>)PollingInfo.MultAlarmFeatures[obj.IMEI];
				}

				if (curMultipleFeatures != null && curMultipleFeatures.Count > 0)
				{
					for (int i = 0; i < curMultipleFeatures.Count; i++)
					{
						//проверяем, в какой зоне находятся координаты
						result = (fmPriorityEnum)Math.Min((int)result, (int)(curMultipleFeatures[i].checkAlarm(ref conn, tp, CoordId, EvTime, obj)));
					}
				}

				// taskWayManager and routeManager may be null; only the task check contributes to
				// the returned priority.
				if (this.taskWayManager != null)
				{
					result = (fmPriorityEnum)Math.Min((int)result, (int)taskWayManager.checkTasks(tp, CoordId, obj));
				}

				if (routeManager != null)
					routeManager.checkRoutes(tp, obj, CoordId);
			}
			catch (Exception ex)
			{
				fmServer.OnError(ex);
			}
			return result;
		}

		/// <summary>
		/// Passes the feature id, the current and previous IMEI lists and the delete flag unchanged
		/// to PollingInfo.updateCheckPointFeatureInfo.
		/// </summary>
		void checkFeature_OnNeedUpdateCheckPointEvent(long Uid, List<string> IMEIs, List<string> old_IMEIs, bool delete)
		{
			PollingInfo.updateCheckPointFeatureInfo(Uid, IMEIs, old_IMEIs, delete);
		}

		/// <summary>
		/// Compares a new fix with the latest earlier valid row in the object's table and, when the
		/// object is nearly stationary, snaps the fix onto that earlier position. coord is changed
		/// in place: a speed below obj.correctSpeed is zeroed, and a fix also closer than
		/// obj.correctDist takes the previous latitude, longitude and direction. Returns true only
		/// when that snap happens.
		/// </summary>
		private bool ExcludeGPSFluctuation(ref GPS_Data coord, string IMEI, DateTime time, Terminal_Paket curr_tp, fmObject obj)
		{
			bool result = false;
			double minSpeedThreshold = obj.correctSpeed;
			double distThreshold = obj.correctDist;
			try
			{
				// Uses its own FluctConn, probed and reopened the same way as the parse methods'
				// connection, independent of the caller's connection.
				using (MySqlCommand checkConn = new MySqlCommand("select version()", FluctConn))
				{
					checkConn.ExecuteNonQuery();
				}
			}
			catch (Exception)
			{
				FluctConn = null;
				FluctConn = new MySqlConnection(fmServer.getConnectionString());
				FluctConn.Open();
			}
			try
			{
				bool isSMSPacket = curr_tp.PakType == PaketType.PT_BlackBox;
				GPS_Data gps_prev_Last_info = new GPS_Data();
				DateTime prev_Time;

				fmLastObjectInfo info;
				bool res = PollingInfo.getLastInfo(IMEI, out info);

				// coordtype like '1__' matches rows whose first digit marks a valid fix; eventtime
				// earlier than the packet's time picks the newest preceding one, so a black-box
				// packet is compared with what came before it in time, not in arrival order.
				string strSel = string.Format("select paket,coordtype,lat,lon from {0} where coordtype like '1__' and eventtime < '{1}' order by eventtime desc limit 1", fmTableName(IMEI), curr_tp.Time.ToString(fmServer.DateTimeFormat));
				DataTable dt = new DataTable();
				using (MySqlDataAdapter adapter = new MySqlDataAdapter(strSel, FluctConn))
				{
					adapter.Fill(dt);
				}
				// No earlier valid row, or a stored packet that cannot be decoded, leaves coord
				// untouched and returns false.
				if (dt.Rows.Count == 0)
					return false;
				byte[] lastPak = (byte[])dt.Rows[0]["paket"];
				Terminal_Paket temp_curr_tp;
				if (!PacketParser.Razbor(lastPak, out temp_curr_tp))
					return false;
				string coord_type = dt.Rows[0]["coordtype"].ToString();
				gps_prev_Last_info = temp_curr_tp.GPSData;
				prev_Time = temp_curr_tp.Time;
				// The third coordtype character is the bind reason written by the parse methods;
				// for a row with any reason other than BR_NoBind, the lat and lon columns replace
				// the position decoded from the stored packet.
				fmBindReasonsEnum prev_coord_bind = (fmBindReasonsEnum)Int32.Parse(coord_type[2].ToString());
				if (prev_coord_bind != fmBindReasonsEnum.BR_NoBind)
				{
					gps_prev_Last_info.Latitude = Double.Parse(dt.Rows[0]["lat"].ToString());
					gps_prev_Last_info.Longitude = Double.Parse(dt.Rows[0]["lon"].ToString());
				}
				// The speed is zeroed whether or not the snap below applies.
				if (coord.Speed < minSpeedThreshold)
					coord.Speed = 0;
				CountDistanceClass dCalc = new CountDistanceClass();
				double diff = 0.0;
				if (coord.State == GPSstate.GPS_valid && gps_prev_Last_info.State == GPSstate.GPS_valid)
				{
					// diff is in the unit CountDistanceClass.Distance returns, and correctDist
					// must use the same unit. Example: correctSpeed 5, correctDist 30, speed 3 and
					// diff 12 snap the fix and return true; speed 3 with diff 50 only zeroes the
					// speed and returns false.
					diff = dCalc.Distance((coord.Latitude), (coord.Longitude), (gps_prev_Last_info.Latitude), gps_prev_Last_info.Longitude, coord.Altitude, gps_prev_Last_info.Altitude);
					//при условии, что координаты отличаются незначительно
					//и скорость меньше порогового значения или равна 0, - мы корректируем координаты в точке назначения
					if (coord.Speed < minSpeedThreshold && diff < distThreshold)
					{
						coord.Latitude = gps_prev_Last_info.Latitude;
						coord.Longitude = gps_prev_Last_info.Longitude;
						coord.Speed = 0;
						coord.Direction = gps_prev_Last_info.Direction;
						result = true;
					}
				}
			}
			catch (Exception ex)
			{
				// A failure is logged and false returned, even if the speed was already zeroed.
				fmServer.OnError(ex);
			}
			return result;
		}

		/// <summary>
		/// Reports BR_InvalidGPS when the packet has no GPS data or an invalid fix, otherwise
		/// BR_NoBind; neither the packet nor the object is changed.
		/// </summary>
		private fmBindReasonsEnum coordBinding(ref Terminal_Paket term_pak, string IMEI, fmObject obj)
		{
			fmBindReasonsEnum retVal = fmBindReasonsEnum.BR_NoBind;
			if (term_pak.GPSData == null || term_pak.GPSData.State == GPSstate.GPS_invalid)
				retVal = fmBindReasonsEnum.BR_InvalidGPS;
			return retVal;
		}

		private static string fmTableName(string IMEI)
		{
			// Quotes the IMEI as a MySQL identifier and doubles any backtick inside it, so IMEI
			// 12345 gives `fm_t12345`.
			return "`fm_t" + IMEI.Replace("`", "``") + "`";
		}

	}
}
