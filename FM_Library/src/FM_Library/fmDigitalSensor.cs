/*
 * Turns each digital sensor value into alarm records in MySQL. fm_alarms holds one row per alarm
 * with its start (aend) and end (zend) coordinate ids, and fm_a<ObjectIMEI> holds the points
 * attached to it. For live packets, checkAlarm gets the priority of the value, then opens,
 * continues or closes the current alarm using the WasSend, LastPriority and LastCoordId state kept
 * on the sensor between calls. Values from stored logs go to checkBlackBoxAlarm, which looks up
 * the alarm points just before and after the reading's time. It then joins the reading to one of
 * those alarms, splits an alarm, or records a one-point alarm. The private helpers each run
 * inserts or updates on the shared connection and open it if it is closed.
 */
using System;
using System.Data;
using System.Linq;
using LanviNo;
using MySql.Data.MySqlClient;

namespace FM_Library
{
	[Serializable]
	public class fmDigitalSensor : fmSensor
	{
		public fmDigitalSensor()
		{
			Priority = new fmPriority();
			SensorType = fmSensorTypeEnum.ST_Digital;
		}

		//Проверка значения
		public fmPriorityEnum checkAlarm(ref MySqlConnection conn, double Value, long CoordId, DateTime EvTime, Terminal_Paket paket, bool power_on, fmObjectClassEnum obj_class)
		{
			//Определяем текущий приоритет
			fmPriorityEnum pr = Priority.getPriority(Value, out message);
			// getPriority also fills the message field; an empty message falls back to
			// TextOnAlarm, and this text is what beginAndCloseAlarm stores as alarmtext.
			if (message == "")
				message = TextOnAlarm;
            
			// Exceptions in this block are reported through fmServer.OnError and not rethrown; pr
			// is returned either way.
			try
			{
				//Если текущий приоритет не нормальный, то нужно произвести операции, связанные с тревогами
				if (pr != fmPriorityEnum.P_Normal)
				{
					//проверка во время тревоги "Врезка в БЧ"
					if (paket.PakType != PaketType.PT_current)
					{
						//начинаем и закрываем тревоги, т.к. не допускаются разрывы во времени тревоги от врезки в БЧ
						checkBlackBoxAlarm(ref conn, Value, CoordId, EvTime, pr);
						// Stored-log packets return here, so WasSend, LastPriority and LastCoordId
						// are left as they were for the live stream.

						return pr;
					}
					else
					{
						//обработка телематического пакета
						//Для хитонов, когда были выключено питание, а тревога включалась, после включения питания отправляем 2 тревоги пустую и с координатами
						if (obj_class == fmObjectClassEnum.OC_Hiton && paket.TerminalInfo.State == 0x64)
						{
							// Records a closed one-point alarm instead of opening one; clearing
							// WasSend makes the next abnormal live value start a new alarm.
							beginAndCloseAlarm(ref conn, Value, CoordId, EvTime, pr);
							WasSend = false;
						}
						else
						{
							// WasSend false is treated as no open alarm for the live stream, so
							// this value starts one.
							if (!WasSend)
							{
								//начинаем тревогу
								beginAlarm(ref conn, Value, CoordId, EvTime, pr);
								// Storing pr here lets the next abnormal value choose between
								// continuing this alarm and switching to a new one.
								LastPriority = pr;
							}
							else
							{
								// The same priority as the previous live value extends the open
								// alarm; a different abnormal priority closes it and opens another
								// one at this point.
								if (LastPriority == pr)
								{
									//продолжаем тревогу (отправляем время возобновления)
									continueAlarm(ref conn, Value, CoordId, EvTime, pr);
								}
								else
								{
									//закрываем текущую и начинаем новую тревогу с новыми координатами и временем
									closeAlarm(ref conn, Value, CoordId, EvTime, pr);
									// The closeAlarm, beginAlarm and continueAlarm calls in this
									// method are the overloads that take the value, not the
									// private helpers further down this class.
									beginAlarm(ref conn, Value, CoordId, EvTime, pr);
								}
								WasSend = true;
							}
						}
						// LastCoordId is updated only for abnormal live values.
						LastCoordId = CoordId;
					}
				}
				else
				{
					// A normal live value closes only an alarm that is currently open.
					if (WasSend && paket.PakType == PaketType.PT_current)
					{
						closeAlarm(ref conn, Value, CoordId, EvTime, pr);
					}
					//else закрывать не нужно
				}

				// Also runs for normal live values, so the next abnormal reading is compared with
				// P_Normal.
				if (paket.PakType == PaketType.PT_current)
					LastPriority = pr;
			}
			catch (Exception ex)
			{
				fmServer.OnError(ex);
			}
            
			return pr;
		}

        #region Method for Black box's checkAlarm
        /// <summary>
        /// Fits a reading from a stored log between alarm events already recorded for this sensor,
        /// so a stored alarm has no time gaps. The earlier neighbour is searched only 14 days back.
        /// Any exception is reported through fmServer.OnError here and not rethrown.
        /// </summary>
        private void checkBlackBoxAlarm(ref MySqlConnection conn, double Speed, long CoordId, DateTime EvTime, fmPriorityEnum pr)
        {
			// commandText runs the count queries and commandAdapter runs the selects; both use
			// conn as it was passed in.
			var commandText = new MySqlCommand("", conn);
            MySqlDataAdapter commandAdapter = new MySqlDataAdapter("", conn);            

            try
            {
                //Ищем ближайшую тревогу с датчиком equipteminoff после конкретного пакета с даннымии тревогами
                commandAdapter.SelectCommand.CommandText = string.Format("select * from fm_a{0} where eventtime>'{1}' and sensorid={2} order by eventtime asc limit 1",
                    ObjectIMEI,
                    EvTime.ToString(fmServer.DateTimeFormat),
                    SensorId);

                // Returns at most one row: the earliest point of this sensor strictly after
                // EvTime, with no limit on how far ahead it lies.
                DataTable dt_nextalarm = new DataTable();
                commandAdapter.Fill(dt_nextalarm);

                //Ищем ближайшую предыдущую тревогу с датчиком equipteminoff до конкретного пакета с даннымии тревогами
                commandAdapter.SelectCommand.CommandText = string.Format("select * from fm_a{0} where eventtime<'{1}' and eventtime>'{3}' and sensorid={2} order by eventtime desc limit 1",
                    ObjectIMEI,
                    EvTime.ToString(fmServer.DateTimeFormat),
                    SensorId, EvTime.AddDays(-14).ToString(fmServer.DateTimeFormat));

                // Returns at most one row: the latest point of this sensor strictly before EvTime
                // and later than 14 days before it. A point exactly at EvTime matches neither
                // query.
                DataTable dt_lastalarm = new DataTable();
                commandAdapter.Fill(dt_lastalarm);


                //если тревоги после и до найдены
                if (dt_nextalarm.Rows.Count > 0 && dt_lastalarm.Rows.Count > 0)
                {
                    //если ID у тревог совпадают
                    long al_last_id = long.Parse(dt_lastalarm.Rows[0]["alarmid"].ToString());
                    long al_next_id = long.Parse(dt_nextalarm.Rows[0]["alarmid"].ToString());
                    // Equal ids mean the reading lies inside one existing alarm, between two of
                    // its points.
                    if (al_last_id == al_next_id)
                    {
                        //то нужно проверить приоритет на equipteminoff. если не совпадает, то необходимо закрыть последнюю, начать новую и закрыть
                        commandAdapter.SelectCommand.CommandText = string.Format("select * from fm_alarms where uid={0}",
                            al_last_id);

                        DataTable dt_alarm = new DataTable();
                        commandAdapter.Fill(dt_alarm);

						// If the alarm row is missing, the method returns without recording the
						// reading at all.
						if (dt_alarm.Rows.Count == 0) return;

                        // The enum value is compared as an integer with the stored priority
                        // column.
                        if ((int)pr == int.Parse(dt_alarm.Rows[0]["priority"].ToString()))
                        {
                            // With the same priority, the reading just becomes one more point of
                            // the surrounding alarm.
                            continueAlarm(ref conn, CoordId, EvTime, pr, al_last_id);
                        }
                        else
                        {
                            // Splitting: the old alarm is closed at its last point before the
                            // reading, the reading becomes its own closed alarm, and reopenAlarm
                            // moves the old alarm's points after the reading to a new alarm with
                            // the old priority, text and end.
                            closeAlarm(ref conn, long.Parse(dt_lastalarm.Rows[0]["coordid"].ToString()), al_last_id);
                            beginAndCloseAlarm(ref conn, Speed, CoordId, EvTime, pr);
							// The new alarm starts at the coordinate of the first point after the
							// reading and takes the old alarm's zend, so the combined end stays
							// where it was.
							reopenAlarm(ref conn, Speed, long.Parse(dt_nextalarm.Rows[0]["coordid"].ToString()), dt_alarm.Rows[0]["zend"], EvTime, (fmPriorityEnum)int.Parse(dt_alarm.Rows[0]["priority"].ToString()), dt_alarm.Rows[0]["alarmtext"].ToString(), al_next_id);
                        }
                    }
                    else
                    {
                        // IsFinish and IsBegin record whether the reading was joined to the
                        // earlier or the later alarm; if neither, it becomes a one-point alarm. If
                        // both succeed, the point is added to both alarms and they remain
                        // separate.
                        bool IsFinish = false;
                        bool IsBegin = false;
                        //иначе оба события нужно проверить на приоритет с прежним
                        commandAdapter.SelectCommand.CommandText = string.Format("select * from fm_alarms where uid={0}",
                            al_last_id);
                        DataTable dt_alarml = new DataTable();
                        commandAdapter.Fill(dt_alarml);

                        commandAdapter.SelectCommand.CommandText = string.Format("select * from fm_alarms where uid={0}",
                            al_next_id);
                        DataTable dt_alarmn = new DataTable();
                        commandAdapter.Fill(dt_alarmn);

                        if (dt_alarml.Rows.Count == 0 || dt_alarmn.Rows.Count == 0) return;

                        //если приоритеты совпадают, то нужно продолжить и закрыть последнюю тревогу
                        if ((int)pr == int.Parse(dt_alarml.Rows[0]["priority"].ToString()))
                        {
                            // Counts rows in fm_t<ObjectIMEI> strictly between the earlier alarm's
                            // last point and the reading; any such row blocks the join. E.g. last
                            // point at 10:00, reading at 10:05 and no rows in between gives 0, so
                            // the reading extends that alarm.
                            commandText.CommandText = string.Format("select count(uid) from fm_t{0} where eventtime>'{1}' and eventtime<'{2}'",
                            ObjectIMEI,
                            DateTime.Parse(dt_lastalarm.Rows[0]["eventtime"].ToString()).ToString(fmServer.DateTimeFormat),
                            EvTime.ToString(fmServer.DateTimeFormat));

                            object res = commandText.ExecuteScalar();
                            // A null or empty result is treated like a count of 0, so the reading
                            // is joined.
                            if (res != null && !string.IsNullOrEmpty(res.ToString()) && int.Parse(res.ToString()) != 0) IsFinish = false;
                            else
                            {
                                continueAlarm(ref conn, CoordId, EvTime, pr, al_last_id);
                                long z_end1 = 0;
                                // A DBNull zend becomes an empty string and fails TryParse, so an
                                // alarm without an end stays open; only an alarm that is already
                                // closed has its end moved to this reading.
                                if (dt_alarml.Rows[0]["zend"] != null && long.TryParse(dt_alarml.Rows[0]["zend"].ToString(), out z_end1))
                                {
                                    if (z_end1 != 0) closeAlarm(ref conn, CoordId, al_last_id);
                                }
                                IsFinish = true;
                            }
						}

                        //если приоритеты совпадают, то нужно обновить начало и закрыть последнюю тревогу
                        if ((int)pr == int.Parse(dt_alarmn.Rows[0]["priority"].ToString()))
                        {
                            // The same check on the other side: rows strictly between the reading
                            // and the later alarm's first point block the join.
                            commandText.CommandText = string.Format("select count(uid) from fm_t{0} where eventtime>'{1}' and eventtime<'{2}'",
                            ObjectIMEI,
                            EvTime.ToString(fmServer.DateTimeFormat),
                            DateTime.Parse(dt_nextalarm.Rows[0]["eventtime"].ToString()).ToString(fmServer.DateTimeFormat));                            

                            object res = commandText.ExecuteScalar();
                            if (res != null && !string.IsNullOrEmpty(res.ToString()) && int.Parse(res.ToString()) != 0) IsBegin = false;
                            else
                            {
                                continueAlarm(ref conn, CoordId, EvTime, pr, al_next_id);
                                // The reading comes before the later alarm's current start, so
                                // besides adding the point, the alarm's aend is moved back to this
                                // reading's coordinate.
                                updateBeginAlarm(ref conn, CoordId, al_next_id);
                                IsBegin = true;
                            }
						}

                        if (!IsFinish && !IsBegin) beginAndCloseAlarm(ref conn, Speed, CoordId, EvTime, pr);
                    }
                }
                else if (dt_nextalarm.Rows.Count == 0 && dt_lastalarm.Rows.Count > 0)
                {
                    // Only an earlier point exists, so the reading either extends that alarm under
                    // the same checks as above or becomes a one-point alarm.
                    bool IsFinish = false;

                    long al_last_id = long.Parse(dt_lastalarm.Rows[0]["alarmid"].ToString());
                    commandAdapter.SelectCommand.CommandText = string.Format("select * from fm_alarms where uid={0}",
                            al_last_id);
                    DataTable dt_alarml = new DataTable();
                    commandAdapter.Fill(dt_alarml);

                    if (dt_alarml.Rows.Count == 0) return;

                    //если приоритеты совпадают, то нужно продолжить и закрыть последнюю тревогу
					if ((int)pr == int.Parse(dt_alarml.Rows[0]["priority"].ToString()))
					{
						commandText.CommandText = string.Format("select count(uid) from fm_t{0} where eventtime>'{1}' and eventtime<'{2}'",
						ObjectIMEI,
						DateTime.Parse(dt_lastalarm.Rows[0]["eventtime"].ToString()).ToString(fmServer.DateTimeFormat),
						EvTime.ToString(fmServer.DateTimeFormat));

						object res = commandText.ExecuteScalar();
						if (res != null && !string.IsNullOrEmpty(res.ToString()) && int.Parse(res.ToString()) != 0) IsFinish = false;
						else
						{
							continueAlarm(ref conn, CoordId, EvTime, pr, al_last_id);
							long z_end1 = 0;
							if (dt_alarml.Rows[0]["zend"] != null && long.TryParse(dt_alarml.Rows[0]["zend"].ToString(), out z_end1))
							{
								if (z_end1 != 0) closeAlarm(ref conn, CoordId, al_last_id);
							}
							IsFinish = true;
						}
					}

                    if (!IsFinish) beginAndCloseAlarm(ref conn, Speed, CoordId, EvTime, pr);
                }
                else if (dt_nextalarm.Rows.Count > 0 && dt_lastalarm.Rows.Count == 0)
                {
                    // Only a later point exists, so the reading either becomes the new start of
                    // that alarm or a one-point alarm.
                    bool IsBegin = false;
                    
                    long al_next_id = long.Parse(dt_nextalarm.Rows[0]["alarmid"].ToString());
                    commandAdapter.SelectCommand.CommandText = string.Format("select * from fm_alarms where uid={0}",
                           al_next_id);
                    DataTable dt_alarmn = new DataTable();
                    commandAdapter.Fill(dt_alarmn);

                    if (dt_alarmn.Rows.Count == 0) return;

                    //если приоритеты совпадают, то нужно обновить начало и закрыть последнюю тревогу
					if ((int)pr == int.Parse(dt_alarmn.Rows[0]["priority"].ToString()))
					{
						commandText.CommandText = string.Format("select count(uid) from fm_t{0} where eventtime>'{1}' and eventtime<'{2}'",
						ObjectIMEI,
						EvTime.ToString(fmServer.DateTimeFormat),
						DateTime.Parse(dt_nextalarm.Rows[0]["eventtime"].ToString()).ToString(fmServer.DateTimeFormat));

						object res = commandText.ExecuteScalar();
						if (res != null && !string.IsNullOrEmpty(res.ToString()) && int.Parse(res.ToString()) != 0) IsBegin = false;
						else
						{
							continueAlarm(ref conn, CoordId, EvTime, pr, al_next_id);
							updateBeginAlarm(ref conn, CoordId, al_next_id);
							IsBegin = true;
						}
					}

                    if (!IsBegin) beginAndCloseAlarm(ref conn, Speed, CoordId, EvTime, pr);
                }
                else if (dt_nextalarm.Rows.Count == 0 && dt_lastalarm.Rows.Count == 0)
                {
                    // Nothing lies within reach on either side, so the reading is recorded as its
                    // own closed alarm.
                    beginAndCloseAlarm(ref conn, Speed, CoordId, EvTime, pr);
                }
			}
			catch (Exception ex)
			{
				fmServer.OnError(ex);
			}
			finally
			{
				commandText = null;
				commandAdapter = null;
			}
        }

		//продолжаем тревогу
		private void continueAlarm(ref MySqlConnection conn, long CoordId, DateTime EvTime, fmPriorityEnum pr, long alarm_id)
		{
			// Adds one point row that links alarm_id, the coordinate and the time in the
			// per-object table; the alarm row itself is not changed.
			string query = "insert into fm_a{0} (alarmid,coordid,eventtime,sensorid) values({1},{2},'{3}',{4})";
			string queryf = string.Format(query,
				ObjectIMEI,
				alarm_id,
				CoordId,
				EvTime.ToString(fmServer.DateTimeFormat),
				SensorId
				);
			var command = new MySqlCommand(queryf, conn);

			// Opening on demand lets these helpers run even when the connection they get is
			// closed.
			if (conn.State == ConnectionState.Closed) conn.Open();

			command.ExecuteNonQuery();
		}

		//закрываем прошлую тревогу
		private void closeAlarm(ref MySqlConnection conn, long CoordId, long alarm_id)
		{
			// zend holds the coordinate id where the alarm ends; this overwrites it, so it also
			// moves the end of an alarm that is already closed.
			string query = string.Format("update fm_alarms set zend={0} where uid={1}",
										 CoordId,
										 alarm_id);

			MySqlCommand command = new MySqlCommand(query, conn);

			if (conn.State == ConnectionState.Closed) conn.Open();

			command.ExecuteNonQuery();
		}

        //начинаем тревогу и закрываем её
		private void beginAndCloseAlarm(ref MySqlConnection conn, double Speed, long CoordId, DateTime EvTime, fmPriorityEnum pr)
		{
			// aend and zend both get CoordId, so the alarm starts and ends at this one reading;
			// alarmtext is bound from the message field as a parameter.
			var query = "insert into fm_alarms (objectid,aend,alarmtext,priority,flag,sensorid,zend) values ({0},{1},@alarmtext,{2},{3},{4},{5})";
			var queryf = string.Format(query,
				fmObjectId,
									   CoordId,
				(int)pr,
				(int)fmAlarmTypeEnum.AT_Sensor,
				SensorId,
									   CoordId
				);

			var command = new MySqlCommand(queryf, conn);
			command.Parameters.AddWithValue("@alarmtext", message);

			if (conn.State == ConnectionState.Closed) conn.Open();

			command.ExecuteNonQuery();

			// LAST_INSERT_ID is scoped to the MySQL connection, so it has to run on this same
			// command's connection right after the insert to return the new alarm's uid.
			command.CommandText = "select LAST_INSERT_ID()";
			long alarm_id = Convert.ToInt64(command.ExecuteScalar());

			long old_alarm_id = alarm_id;

			// The reading's point is linked to the new alarm, so later stored-log readings can
			// find it as a neighbour.
			query = "insert into fm_a{0} (alarmid,coordid,eventtime,sensorid) values({1},{2},'{3}',{4})";

			queryf = string.Format(query,
				ObjectIMEI,
								   old_alarm_id,
								   CoordId,
								   EvTime.ToString(fmServer.DateTimeFormat),
								   SensorId
				);

			command.CommandText = queryf;
			command.ExecuteNonQuery();
		}

        //переоткрываем тревогу (нужно, если вышло значение за пределы, а nsk2 прислал пакет с закрытием(результат округления))        
        private void reopenAlarm(ref MySqlConnection conn, double Speed, long ACoordId, Object ZCoordId, DateTime EvTime, fmPriorityEnum pr, string alarmText, long old_uid)
        {
            string query = "";

            long z_id = 0;
            string qq = "";

            try
            {
                // ZCoordId comes straight from a DataRow; a DBNull or non-numeric value fails
                // TryParse, and the else branch inserts the alarm without zend, which leaves it
                // open.
                if (ZCoordId != null && long.TryParse(ZCoordId.ToString(), out z_id))
                {
                    query = "insert into fm_alarms (objectid,aend,alarmtext,priority,flag,sensorid,zend) values ({0},{1},@alarmtext,{2},{3},{4},{5})";

                    var queryf = string.Format(query,
                        fmObjectId,
                        ACoordId,
                        (int)pr,
                        (int)fmAlarmTypeEnum.AT_Sensor,
                        SensorId,
                        z_id
                        );
                    

                    var command = new MySqlCommand(queryf, conn);
                    command.Parameters.AddWithValue("@alarmtext", alarmText);

                    if (conn.State == ConnectionState.Closed) conn.Open();

                    // qq holds the statement about to run, so the catch block can log the one that
                    // failed.
                    qq = queryf;

                    command.ExecuteNonQuery();

                    command.CommandText = "select LAST_INSERT_ID()";
                    qq = command.CommandText;
                    long alarm_id = Convert.ToInt64(command.ExecuteScalar());

                    long new_alarm_id = alarm_id;


                    // Points of the old alarm strictly after EvTime move to the new alarm; points
                    // at or before EvTime stay with the old one.
                    command.CommandText = string.Format("update fm_a{0} set alarmid={1} where alarmid={2} and eventtime>@evtime", ObjectIMEI, new_alarm_id, old_uid);
                    command.Parameters.AddWithValue("@evtime", EvTime);
                    qq = command.CommandText;
                    command.ExecuteNonQuery();

                }
                else
                {
                    query = "insert into fm_alarms (objectid,aend,alarmtext,priority,flag,sensorid) values ({0},{1},@alarmtext,{2},{3},{4})";

                    var queryf = string.Format(query,
                        fmObjectId,
                        ACoordId,
                        (int)pr,
                        (int)fmAlarmTypeEnum.AT_Sensor,
                        SensorId
                        );


                    var command = new MySqlCommand(queryf, conn);
                    command.Parameters.AddWithValue("@alarmtext", alarmText);

                    if (conn.State == ConnectionState.Closed) conn.Open();

                    qq = queryf;

                    command.ExecuteNonQuery();

                    command.CommandText = "select LAST_INSERT_ID()";
                    qq = command.CommandText;
                    long alarm_id = Convert.ToInt64(command.ExecuteScalar());

                    long new_alarm_id = alarm_id;

                    command.CommandText = string.Format("update fm_a{0} set alarmid={1} where alarmid={2} and eventtime>@evtime", ObjectIMEI, new_alarm_id, old_uid);
                    command.Parameters.AddWithValue("@evtime", EvTime);
                    qq = command.CommandText;
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                // The failing statement is logged before the exception is reported; nothing is
                // rethrown, so the caller carries on.
                fmServer.AddToLog(qq);
                fmServer.OnError(ex);
            }
        }

        //обновим тревогу вначале 
        private void updateBeginAlarm(ref MySqlConnection conn, long CoordId, long alarm_id)
        {
            // aend holds the coordinate id where the alarm starts; this moves the start and leaves
            // the alarm's points as they are.
            string query = string.Format("update fm_alarms set aend={0} where uid={1}",
                                         CoordId,
                                         alarm_id);

            MySqlCommand command = new MySqlCommand(query, conn);

            if (conn.State == ConnectionState.Closed) conn.Open();

            command.ExecuteNonQuery();
        }
		#endregion
	}
}
