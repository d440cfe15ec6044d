/*
 * Turns readings of an ST_ActionNum sensor into alarm records in MySQL. checkAlarm handles live
 * readings: it picks a priority for the value, then uses the shared WasSend and LastPriority state
 * to begin, continue or close an alarm. checkBlackBoxAlarm handles a reading that arrives late,
 * fitting it between the points already stored in the per-object table fm_a plus ObjectIMEI. Both
 * paths write through small helpers. These insert point rows into that table and insert or update
 * rows in fm_alarms, where aend holds an alarm's starting coordinate and zend its ending one. The
 * message field set by checkAlarm becomes the text of alarms made by beginAndCloseAlarm.
 */
using System;
using System.Data;
using System.Linq;
using MySql.Data.MySqlClient;
using LanviNo;

namespace FM_Library
{
    /// <summary>
    /// Sensor of type ST_ActionNum. Its SensorId is written into every point and alarm row it
    /// makes, and it filters the neighbour lookups in checkBlackBoxAlarm.
    /// </summary>
    [Serializable]
	public class fmActionNumSensor : fmSensor
	{
		
		public fmActionNumSensor()
            : base()
        {
			Priority = new fmPriority(); 
		    SensorType = fmSensorTypeEnum.ST_ActionNum; 
            // SensorId is fixed here for every instance of this class, and the queries below
            // select only rows carrying this id.
            SensorId = 24;
        }

		/// <summary>
		/// Maps a value to a priority by exact equality with each entry's MinValue, not by range,
		/// and the first matching entry wins. With entries at MinValue 2 and MinValue 5, a value of
		/// 5 takes the second entry's priority, while 3 matches neither and gives P_Normal. text
		/// starts as TextOnAlarm and is replaced only by a non-empty message on the matched entry.
		/// </summary>
		public fmPriorityEnum getPriority(int Value, out string text)
        {
			fmPriorityEnum p = fmPriorityEnum.P_Normal;

            text = this.TextOnAlarm;
			for (int i = 0; i < Priority.Priorities.Count; i ++) 
            {
				if (Value == Priority.Priorities[i].MinValue)
                {
					p = Priority.Priorities[i].Priority;
                    if (Priority.Priorities[i].Message != "")
                    {
                        text = Priority.Priorities[i].Message;
                    }

					break;
				}

			}

			return p;
        }

		/// <summary>
		/// A PT_unknown packet never changes alarm state; it only repeats the last priority.
		/// Database errors are reported and swallowed, so callers always get a priority.
		/// </summary>
		public fmPriorityEnum checkAlarm(ref MySqlConnection conn, double Value, long CoordId, DateTime EvTime, Terminal_Paket paket, bool power_on, fmObjectClassEnum obj_class)
        {
            if (paket.PakType == PaketType.PT_unknown)
                return this.LastPriority;

			// Priority.getPriority fills the message field, which beginAndCloseAlarm later stores
			// as the alarm text; an empty result falls back to TextOnAlarm.
			fmPriorityEnum p = Priority.getPriority(Value, out message);

            if (message == "")
                message = TextOnAlarm;

			try
			{
                // Priorities that compare below P_Normal count as alarms; a reading at or above it
                // can only end an open alarm.
                if (p < fmPriorityEnum.P_Normal)
				{
                    // For OC_Hiton objects whose terminal state is 0x64, each alarm reading
                    // becomes its own alarm, opened and closed at once. Clearing WasSend makes the
                    // next alarm reading start a new alarm instead of continuing this one.
                    if (obj_class == fmObjectClassEnum.OC_Hiton && paket.TerminalInfo.State == 0x64)
                    {
                        beginAlarm(ref conn, Value, CoordId, EvTime, p);
                        closeAlarm(ref conn, Value, CoordId, EvTime, p);
                        LastPriority = p;
                        WasSend = false;
                    }
                    else
                    {
                        // No alarm is marked as sent, so this reading opens one and records its
                        // priority for the next comparison.
                        if (!WasSend)
                        {
                            beginAlarm(ref conn, Value, CoordId, EvTime, p);
                            LastPriority = p;
                            
                        }
                        else
                        {
                            // An alarm is already open. The same priority adds this reading to it,
                            // while a different priority closes it and begins another, so a change
                            // of priority starts a separate alarm.
                            if (LastPriority == p)
                                continueAlarm(ref conn, Value, CoordId, EvTime, p);
                            else
                            {
                                closeAlarm(ref conn, Value, CoordId, EvTime, p);
                                beginAlarm(ref conn, Value, CoordId, EvTime, p);
                            }
                            WasSend = true;
                        }
                    }

                    // Set for any reading below P_Normal, whichever branch ran.
                    LastCoordId = CoordId;
				}
				else
				{
                    // A normal reading closes the alarm only when one was marked as sent;
                    // otherwise nothing is written.
                    if (WasSend)
					{
						closeAlarm(ref conn, Value, CoordId, EvTime, p); 
					}
				}
			}
			catch(Exception ex)
			{
				fmServer.OnError(ex);
			}
			return p;
		}

        /// <summary>
        /// Fits a reading that arrives out of order into the stored alarm points. It looks at the
        /// nearest point of this sensor after EvTime and the nearest before it, within 14 days. It
        /// joins with a neighbour of the same priority only when no track point lies in the gap.
        /// Errors are reported through fmServer.OnError.
        /// </summary>
        void checkBlackBoxAlarm(ref MySqlConnection conn, double Speed, long CoordId, DateTime EvTime, fmPriorityEnum pr)
        {
            try
            {
                // com runs the track-point counts and da runs the row selects, both on conn.
                MySqlCommand com = new MySqlCommand("", conn);
                MySqlDataAdapter da = new MySqlDataAdapter("", conn);

                // The later neighbour has no time limit, while the earlier one in the next query
                // is searched for only within 14 days before EvTime. A point exactly at EvTime
                // matches neither query, because both comparisons are strict.
                da.SelectCommand.CommandText = string.Format("select * from fm_a{0} where eventtime>'{1}' and sensorid={2} order by eventtime asc limit 1", ObjectIMEI,
                    EvTime.ToString(fmServer.DateTimeFormat), SensorId);

                DataTable dtAfter = new DataTable();
                da.Fill(dtAfter);

                da.SelectCommand.CommandText = string.Format("select * from fm_a{0} where eventtime<'{1}' and eventtime>'{3}' and sensorid={2} order by eventtime desc limit 1", ObjectIMEI,
                    EvTime.ToString(fmServer.DateTimeFormat), SensorId, EvTime.AddDays (-14.0).ToString(fmServer.DateTimeFormat));
                DataTable dtBefore = new DataTable();
                da.Fill(dtBefore);

                // Four cases follow, chosen by which neighbours exist. Each case ends by joining
                // the reading to an existing alarm or by making a one-point alarm.
                if (dtAfter.Rows.Count > 0 && dtBefore.Rows.Count > 0)
                {
                    long alarm_id_before = long.Parse(dtBefore.Rows[0]["alarmid"].ToString());
                    long alarm_id_after = long.Parse(dtAfter.Rows[0]["alarmid"].ToString());
                    // Both neighbours belong to one alarm, so EvTime falls inside it. With the
                    // same priority the reading is simply added. Otherwise the alarm is split in
                    // three: the old alarm is closed at the earlier neighbour, the reading gets
                    // its own one-point alarm, and reopenAlarm creates a new alarm from the later
                    // neighbour on, carrying the old end, priority and text.
                    if (alarm_id_before == alarm_id_after)
                    {
                        da.SelectCommand.CommandText = string.Format("select * from fm_alarms where uid={0}", alarm_id_before);
                        DataTable dtAlarm = new DataTable();
                        da.Fill(dtAlarm);
                        if (pr == (fmPriorityEnum)int.Parse(dtAlarm.Rows[0]["priority"].ToString()))
                        {
                            continueAlarm(ref conn, CoordId, EvTime, pr, alarm_id_before);
                        }
                        else
                        {
                            closeAlarm(ref conn, long.Parse(dtBefore.Rows[0]["coordid"].ToString()), alarm_id_before);
                            beginAndCloseAlarm(ref conn, Speed, CoordId, EvTime, pr);
                            reopenAlarm(ref conn, Speed, long.Parse(dtAfter.Rows[0]["coordid"].ToString()), dtAlarm.Rows[0]["zend"], EvTime, (fmPriorityEnum)int.Parse(dtAlarm.Rows[0]["priority"].ToString()), dtAlarm.Rows[0]["alarmtext"].ToString(), alarm_id_after);
                        }
                    }
                    else
                    {
                        // The neighbours belong to different alarms. close and end record whether
                        // the reading joined the earlier or the later one. It may join both, and
                        // then it is stored once under each alarm id.
                        bool close = false;
                        bool end = false;

                        long alarm_id_current_before = alarm_id_before;
                        long alarm_id_current_after = alarm_id_after;

                        da.SelectCommand.CommandText = string.Format("select * from fm_alarms where uid={0}", alarm_id_before);
                        DataTable dtAlarmBefore = new DataTable();
                        da.Fill(dtAlarmBefore);


                      
                        //пытаемся склеить предыдущий
                        da.SelectCommand.CommandText = string.Format("select * from fm_alarms where uid={0}", alarm_id_after);
                        DataTable dtAlarmAfter = new DataTable();
                        da.Fill(dtAlarmAfter);

                        // Joining the earlier alarm needs the same priority and no row in fm_t
                        // plus ObjectIMEI strictly between that alarm's last point and EvTime; any
                        // track point in the gap keeps them apart.
                        if (pr == (fmPriorityEnum)int.Parse(dtAlarmBefore.Rows[0]["priority"].ToString()))
                        {
                            com.CommandText = string.Format("select count(uid) from fm_t{0} where eventtime>'{1}' and eventtime<'{2}'", ObjectIMEI,
                                DateTime.Parse(dtBefore.Rows[0]["eventtime"].ToString()).ToString(fmServer.DateTimeFormat),
                                EvTime.ToString(fmServer.DateTimeFormat));
                            object o = com.ExecuteScalar();
                            // A null or empty count is treated like zero, so the join goes ahead.
                            if (o != null && !string.IsNullOrEmpty(o.ToString()) && int.Parse(o.ToString()) != 0)
                            {
                                close = false;
                            }
                            else
                            {
                                continueAlarm(ref conn, CoordId, EvTime, pr, alarm_id_before);
                                
                                long zend = 0;
                                // A missing zend reads as DBNull, whose string is empty, so
                                // TryParse fails and zend stays 0. An open alarm therefore stays
                                // open, and only an alarm that already had an end gets that end
                                // moved to CoordId.
                                if (dtAlarmBefore.Rows[0]["zend"] != null)
                                {
                                    if (long.TryParse(dtAlarmBefore.Rows[0]["zend"].ToString(), out zend))
                                    {
                                        if (zend != 0)
                                            closeAlarm(ref conn, CoordId, alarm_id_before);
                                    }
                                }
                                close = true;
                            }
                        }

                        //пытаемся склеить после
                        if (pr == (fmPriorityEnum)int.Parse(dtAlarmAfter.Rows[0]["priority"].ToString()))
                        {
                            // Same test toward the later alarm: here the gap checked runs from
                            // EvTime to that alarm's first stored point.
                            com.CommandText = string.Format("select count(uid) from fm_t{0} where eventtime>'{1}' and eventtime<'{2}'", ObjectIMEI,
                                EvTime.ToString(fmServer.DateTimeFormat),
                                DateTime.Parse(dtAfter.Rows[0]["eventtime"].ToString()).ToString(fmServer.DateTimeFormat));
                            object o = com.ExecuteScalar();
                            if (o != null && !string.IsNullOrEmpty(o.ToString()) && int.Parse(o.ToString()) != 0)
                            {
                                end = false;
                            }
                            else
                            {
                                continueAlarm(ref conn, CoordId, EvTime, pr, alarm_id_after);
                                
                                // The reading now comes before the later alarm's first point, so
                                // that alarm's begin coordinate aend moves back to CoordId.
                                updateBeginAlarm(ref conn, CoordId, alarm_id_after);
                                end = true;
                            }
                        }
                        // Joined to neither side, the reading becomes a one-point alarm.
                        if (!close && !end)
                            beginAndCloseAlarm(ref conn, Speed, CoordId, EvTime, pr);
                    }
                }
                else if (dtAfter.Rows.Count == 0 && dtBefore.Rows.Count > 0)
                {

                    // Only an earlier neighbour exists. The reading either extends that alarm,
                    // under the same priority and empty-gap rule as above, or becomes a one-point
                    // alarm.
                    bool joint = false;
                    long alarm_id_before = long.Parse(dtBefore.Rows[0]["alarmid"].ToString());

                    //пытаемся склеить предыдущий
                    da.SelectCommand.CommandText = string.Format("select * from fm_alarms where uid={0}", alarm_id_before);
                    DataTable dtAlarmBefore = new DataTable();
                    da.Fill(dtAlarmBefore);
                    if (pr == (fmPriorityEnum)int.Parse(dtAlarmBefore.Rows[0]["priority"].ToString()))
                    {
                        com.CommandText = string.Format("select count(uid) from fm_t{0} where eventtime>'{1}' and eventtime<'{2}'", ObjectIMEI,
                            DateTime.Parse(dtBefore.Rows[0]["eventtime"].ToString()).ToString(fmServer.DateTimeFormat),
                            EvTime.ToString(fmServer.DateTimeFormat));
                        object o = com.ExecuteScalar();
                        if (o != null && !string.IsNullOrEmpty(o.ToString()) && int.Parse(o.ToString()) != 0)
                        {
                            joint = false;
                        }
                        else
                        {
                            continueAlarm(ref conn, CoordId, EvTime, pr, alarm_id_before);
                            
                            long zend = 0;
                            if (dtAlarmBefore.Rows[0]["zend"] != null)
                            {
                                if (long.TryParse(dtAlarmBefore.Rows[0]["zend"].ToString(), out zend))
                                {
                                    if (zend != 0)
                                        closeAlarm(ref conn, CoordId, alarm_id_before);
                                }
                            }
                            joint = true;
                        }
                    }

                    if (!joint)
                        beginAndCloseAlarm(ref conn, Speed, CoordId, EvTime, pr);
                }
                else if (dtAfter.Rows.Count > 0 && dtBefore.Rows.Count == 0)
                {
                    // Only a later neighbour exists. The reading either becomes the new start of
                    // that alarm or becomes a one-point alarm.
                    bool joint = false;
                    long alarm_id_after = long.Parse(dtAfter.Rows[0]["alarmid"].ToString());

                    //пытаемся склеить после
                    da.SelectCommand.CommandText = string.Format("select * from fm_alarms where uid={0}", alarm_id_after);
                    DataTable dtAlarmAfter = new DataTable();
                    da.Fill(dtAlarmAfter);

                    if (pr == (fmPriorityEnum)int.Parse(dtAlarmAfter.Rows[0]["priority"].ToString()))
                    {
                        com.CommandText = string.Format("select count(uid) from fm_t{0} where eventtime>'{1}' and eventtime<'{2}'", ObjectIMEI,
                            EvTime.ToString(fmServer.DateTimeFormat),
                            DateTime.Parse(dtAfter.Rows[0]["eventtime"].ToString()).ToString(fmServer.DateTimeFormat));
                        object o = com.ExecuteScalar();
                        if (o != null && !string.IsNullOrEmpty(o.ToString()) && int.Parse(o.ToString()) != 0)
                        {
                            joint = false;
                        }
                        else
                        {
                            continueAlarm(ref conn, CoordId, EvTime, pr, alarm_id_after);
                            updateBeginAlarm(ref conn, CoordId, alarm_id_after);
                            joint = true;
                        }
                    }
                    if (!joint)
                        beginAndCloseAlarm(ref conn, Speed, CoordId, EvTime, pr);
                }
                else if(dtAfter.Rows.Count == 0 && dtBefore.Rows.Count == 0)
                {
                    // No stored point of this sensor lies on either side, so the reading stands
                    // alone.
                    beginAndCloseAlarm(ref conn, Speed, CoordId, EvTime, pr);
                }
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
            }
        }

        /// <summary>
        /// Adds one point row linking the reading to alarm_id; pr is not written. Opens conn first
        /// if it is closed.
        /// </summary>
        void continueAlarm(ref MySqlConnection conn, long CoordId, DateTime EvTime, fmPriorityEnum pr, long alarm_id)
        {
            string q = "insert into fm_a{0} (alarmid,coordid,eventtime,sensorid) values({1},{2},'{3}',{4})";

            string q1 = String.Format(q, ObjectIMEI, alarm_id, CoordId, EvTime.ToString(fmServer.DateTimeFormat), SensorId);

            MySqlCommand com1 = new MySqlCommand(q1, conn);

            if (conn.State == ConnectionState.Closed) conn.Open();

            com1.ExecuteNonQuery();
        }

        /// <summary>
        /// Sets only the alarm's end coordinate zend, leaving its other columns as they are.
        /// </summary>
        void closeAlarm(ref MySqlConnection conn, long CoordId, long alarm_id)
        {
            string q_alarms = string.Format("update fm_alarms set zend={0} where uid={1}", CoordId, alarm_id);

            MySqlCommand com_alarms = new MySqlCommand(q_alarms, conn);

            if (conn.State == ConnectionState.Closed) conn.Open();

            com_alarms.ExecuteNonQuery();
        }

        /// <summary>
        /// Creates an alarm whose begin aend and end zend are both CoordId, so it covers just this
        /// reading, then stores the reading as its only point row.
        /// </summary>
        void beginAndCloseAlarm(ref MySqlConnection conn, double Speed, long CoordId, DateTime EvTime, fmPriorityEnum pr)
        {
            // Format slot {2} does not appear in the SQL, so the text reaches the database only
            // through the @alarmtext parameter, filled from the message field set by checkAlarm.
            string q_alarms = "insert into fm_alarms (objectid,aend,alarmtext,priority,flag,sensorid,zend) values ({0},{1},@alarmtext,{3},{4},{5},{6})";
            string q = "insert into fm_a{0} (alarmid,coordid,eventtime,sensorid) values({1},{2},'{3}',{4})";

            string q_a = String.Format(q_alarms, fmObjectId, CoordId, message, (int)pr, (int)fmAlarmTypeEnum.AT_Sensor, SensorId, CoordId);

            MySqlCommand com_a = new MySqlCommand(q_a, conn);
            com_a.Parameters.AddWithValue("@alarmtext", message);

            if (conn.State == ConnectionState.Closed)
                conn.Open();

            com_a.ExecuteNonQuery();

            // MySQL tracks LAST_INSERT_ID per connection, so this must run on the same conn right
            // after the insert to get the new alarm's uid.
            com_a.CommandText = "select LAST_INSERT_ID()";
            long alarm_id = Convert.ToInt64(com_a.ExecuteScalar());

            long query_alarm_id = alarm_id;

            string q1 = String.Format(q, ObjectIMEI, query_alarm_id, CoordId, EvTime.ToString(fmServer.DateTimeFormat), SensorId);

            com_a.CommandText = q1;
            com_a.ExecuteNonQuery();
        }

        /// <summary>
        /// Creates a new alarm beginning at ACoordId, with the old end if it had one. It then moves
        /// the points of the old alarm later than EvTime to the new id.
        /// </summary>
        void reopenAlarm(ref MySqlConnection conn, double Speed, long ACoordId, object ZCoordId, DateTime EvTime, fmPriorityEnum pr, string alarmText, long old_uid)
        {
            string q_alarms = "";
            // A null zend comes from a DataRow as DBNull. In that case zend is left out of the
            // insert, so the new alarm is open, like the old one was.
            if (ZCoordId != null && ZCoordId != DBNull.Value)
            {
                q_alarms = "insert into fm_alarms (objectid,aend,alarmtext,priority,flag,sensorid,zend) values ({0},{1},@alarmtext,{3},{4},{5},{6})";
                q_alarms = String.Format(q_alarms, fmObjectId, ACoordId, alarmText, (int)pr, (int)fmAlarmTypeEnum.AT_Sensor, SensorId, ZCoordId);
            }
            else
            {
                q_alarms = "insert into fm_alarms (objectid,aend,alarmtext,priority,flag,sensorid) values ({0},{1},@alarmtext,{3},{4},{5})";
                q_alarms = String.Format(q_alarms, fmObjectId, ACoordId, alarmText, (int)pr, (int)fmAlarmTypeEnum.AT_Sensor, SensorId);
            }


            MySqlCommand com_a = new MySqlCommand(q_alarms, conn);
            com_a.Parameters.AddWithValue("@alarmtext", alarmText);

            if (conn.State == ConnectionState.Closed)
                conn.Open();

            com_a.ExecuteNonQuery();

            com_a.CommandText = "select LAST_INSERT_ID()";
            long alarm_id = Convert.ToInt64(com_a.ExecuteScalar());

            long query_alarm_id = alarm_id;

            // Only points strictly after EvTime move to the new id; the earlier neighbour's points
            // and the one-point alarm made just before keep their ids. The time goes in as a
            // parameter, while the ids are formatted into the SQL.
            com_a.CommandText = String.Format("update fm_a{0} set alarmid={1} where alarmid={2} and eventtime>@evtime", ObjectIMEI, query_alarm_id, old_uid);
            com_a.Parameters.AddWithValue("@evtime", EvTime);

            com_a.ExecuteNonQuery();
        }

        /// <summary>
        /// Moves an alarm's begin coordinate aend to CoordId; it is called when an earlier reading
        /// is joined to the front of that alarm.
        /// </summary>
        void updateBeginAlarm(ref MySqlConnection conn, long CoordId, long alarm_id)
        {
            string q_a = string.Format("update fm_alarms set aend={0} where uid={1}", CoordId, alarm_id);

            MySqlCommand com_a = new MySqlCommand(q_a, conn);

            if (conn.State == ConnectionState.Closed)
                conn.Open();

            com_a.ExecuteNonQuery();
        }

	}
}
