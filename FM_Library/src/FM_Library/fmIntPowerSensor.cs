/*
 * Turns readings of the internal power sensor into alarm records. checkAlarm classifies each value
 * through Priority. Live readings (PT_current) drive the in-memory state WasSend and LastPriority
 * through the base class begin, continue and close calls. Any other packet type goes to
 * checkBlackBoxAlarm, which fits the reading between its stored neighbours by working directly on
 * fm_alarms and the per-IMEI table fm_a. The small helpers each run one or two statements on the
 * passed connection, opening it if closed. The message field set in checkAlarm becomes the text of
 * alarms made by beginAndCloseAlarm, so checkAlarm must run before the black-box path.
 */
using System;
using System.Linq;
using MySql.Data.MySqlClient;
using System.Data;
using LanviNo;

namespace FM_Library
{
    /// <summary>
    /// Internal power sensor
    /// </summary>
    [Serializable]
    public class fmIntPowerSensor : fmSensor
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public fmIntPowerSensor()
        {
            // Fixes the sensor type and its id 22. This id is the sensorid used in every fm_a
            // query and insert below.
            Priority = new fmPriority();
            SensorType = fmSensorTypeEnum.ST_IntPower;
            SensorId = 22;
        }

        /// <summary>
        /// Check alarm
        /// </summary>
        /// <param name="conn">Connection object</param>
        /// <param name="Value">Sensor value</param>
        /// <param name="CoordId">Coordinate id</param>
        /// <param name="EvTime">Event time</param>
        /// <param name="pak_type">Package type</param>
        /// <param name="power_on">Power on flag</param>
        /// <returns>Priority of alarm</returns>
        public fmPriorityEnum checkAlarm(ref MySqlConnection conn, double Value, Int64 CoordId, DateTime EvTime,
            PaketType pak_type, bool power_on)
        {
            // Priority classifies the value and may supply a message. Only an empty string, not
            // null, is replaced by TextOnAlarm. The result stays in the message field for later
            // alarm inserts.
            fmPriorityEnum pr = Priority.getPriority(Value, out message);
            if (message == "")
                message = TextOnAlarm;
            try
            {
                // Only readings outside the normal range open or extend an alarm; a normal live
                // reading can only close one that is already open.
                if (pr != fmPriorityEnum.P_Normal)
                {
                    //Create events
                    if (pak_type != PaketType.PT_current)
                    {
                        checkBlackBoxAlarm(ref conn, Value, CoordId, EvTime, pr);
                        return pr;
                    }
                    //Process alarm events
                    if (WasSend == false)
                    {
                        // No alarm has been sent yet, so a new one is begun. This branch does not
                        // set WasSend itself.
                        base.beginAlarm(ref conn, Value, CoordId, EvTime, pr);
                    }
                    else
                    {
                        // An alarm is already running. The same priority extends it; a different
                        // priority closes the current alarm and begins a new one at the same
                        // reading.
                        if (LastPriority == pr)
                        {
                            base.continueAlarm(ref conn, Value, CoordId, EvTime, pr);
                            LastPriority = pr;
                        }
                        else
                        {
                            base.closeAlarm(ref conn, Value, CoordId, EvTime, pr);
                            base.beginAlarm(ref conn, Value, CoordId, EvTime, pr);
                        }
                        WasSend = true;
                    }
                    // Recorded for every live abnormal reading, whichever branch was taken.
                    LastCoordId = CoordId;
                }
                else
                    if (WasSend == true && pak_type == PaketType.PT_current)
                    {
                        // A normal live reading ends an alarm that was sent. Normal archived
                        // readings change nothing.
                        base.closeAlarm(ref conn, Value, CoordId, EvTime, pr);
                    }
            }
            catch (Exception ex)
            {
                // Errors are reported, and the computed priority is still returned.
                fmServer.OnError(ex);
            }
            return pr;
        }

        /// <summary>
        /// Merges an archived reading into the alarm history around its event time: the nearest
        /// later reading and the nearest earlier reading (within 14 days) of this sensor decide
        /// whether it extends an existing alarm, splits one, or becomes a one-point alarm. Any
        /// exception is reported through fmServer.OnError.
        /// </summary>
        private void checkBlackBoxAlarm(ref MySqlConnection conn, double Speed, Int64 CoordId, DateTime EvTime, 
            fmPriorityEnum pr)
        {

            // Both objects use the caller's connection. cmd is reused for each count query, and da
            // for each select.
            MySqlCommand cmd = new MySqlCommand("", conn);
            MySqlDataAdapter da = new MySqlDataAdapter("", conn);
            try
            {
                //Look for next sensor data
                da.SelectCommand.CommandText = string.Format("select * from fm_a{0} where eventtime>'{1}' and sensorid={2} "
                    + "order by eventtime asc limit 1", ObjectIMEI, EvTime.ToString(fmServer.DateTimeFormat), SensorId);
                // The next reading of this sensor is searched with no time limit. The comparison
                // is strict, so a stored reading at exactly EvTime is not taken.
                DataTable au_dt = new DataTable();
                da.Fill(au_dt);
                //Look for last sensor data
                da.SelectCommand.CommandText = string.Format(
                    "select * from fm_a{0} where eventtime<'{1}' and eventtime>'{3}' and sensorid={2} " +
                    "order by eventtime desc limit 1",
                    ObjectIMEI, EvTime.ToString(fmServer.DateTimeFormat), SensorId,
                    EvTime.AddDays(-14).ToString(fmServer.DateTimeFormat));
                // The previous reading is searched only within the 14 days before EvTime, again
                // with strict bounds.
                DataTable al_dt = new DataTable();
                da.Fill(al_dt);
                // Four cases follow, depending on whether a later reading, an earlier reading,
                // both or neither exist. Each found row carries the id of the alarm it belongs to.
                if (au_dt.Rows.Count > 0 && al_dt.Rows.Count > 0)
                {
                    //Есть предыдущие и следующие события
                    Int64 AlId = Int64.Parse(al_dt.Rows[0]["alarmid"].ToString());
                    Int64 AuId = Int64.Parse(au_dt.Rows[0]["alarmid"].ToString());
                    // Both neighbours belong to one alarm, so the reading falls inside it. With
                    // the same priority the reading is simply added. With a different priority the
                    // alarm is split. For example, with readings at 10:00 and 10:20 in alarm 7 and
                    // a new one at 10:10, alarm 7 now ends at the 10:00 coordinate and a one-point
                    // alarm is made for 10:10. A new alarm then starts at the 10:20 coordinate
                    // with alarm 7's old end, priority and text, and takes over alarm 7's readings
                    // after 10:10.
                    if (AlId == AuId)
                    {
                        // A missing alarm row makes Rows[0] throw, which abandons the merge
                        // through the catch below.
                        da.SelectCommand.CommandText = string.Format("select * from fm_alarms where uid={0}", AlId);
                        DataTable aData = new DataTable();
                        da.Fill(aData);
                        //Если события на одном уровне тревоги
                        if ((int)pr == Int32.Parse(aData.Rows[0]["priority"].ToString()))
                        {
                            //То продолжаем предыдущее событие
                            continueAlarm(ref conn, CoordId, EvTime, pr, AlId);
                        }
                        else
                        {
                            //Если события на разных уровнях
                            //закрываем предыдущее событие
                            closeAlarm(ref conn, Int64.Parse(al_dt.Rows[0]["coordid"].ToString()), AlId);
                            //создаем новое
                            beginAndCloseAlarm(ref conn, Speed, CoordId, EvTime, pr);
                            //и открываем предыдущее заново
                            reopenAlarm(ref conn, Speed, Int64.Parse(au_dt.Rows[0]["coordid"].ToString()), aData.Rows[0]["zend"], EvTime,
                                (fmPriorityEnum)Int32.Parse(aData.Rows[0]["priority"].ToString()), aData.Rows[0]["alarmtext"].ToString(), AuId);
                        }
                    }
                    else
                    {
                        // The neighbours belong to different alarms, and each may take the
                        // reading. alBreak and auBreak end up true when the earlier or the later
                        // alarm took it. If both take it, the reading is inserted twice, once for
                        // each alarm; if neither does, a one-point alarm is made.
                        bool alBreak = false, auBreak = false;
                        da.SelectCommand.CommandText = string.Format("select * from fm_alarms where uid={0}", AlId);
                        DataTable AlData = new DataTable();
                        da.Fill(AlData);
                        da.SelectCommand.CommandText = string.Format("select * from fm_alarms where uid={0}", AuId);
                        DataTable AuData = new DataTable();
                        da.Fill(AuData);
                        if ((int)pr == Int32.Parse(AlData.Rows[0]["priority"].ToString()))
                        {
                            // Counts fm_t rows strictly between the previous reading and this one.
                            // A null, empty or zero count lets the earlier alarm be continued,
                            // while any other count leaves it untouched.
                            cmd.CommandText = string.Format("select count(uid) from fm_t{0} where eventtime>'{1}' and eventtime<'{2}'",
                                ObjectIMEI, DateTime.Parse(al_dt.Rows[0]["eventtime"].ToString()).ToString(fmServer.DateTimeFormat),
                                EvTime.ToString(fmServer.DateTimeFormat));
                            object tr = cmd.ExecuteScalar();
                            if (tr != null && !string.IsNullOrEmpty(tr.ToString()) && Int32.Parse(tr.ToString()) != 0)
                                alBreak = false; //Была остановка // обработка далее
                            else
                            {
                                //Не было остановки, продолжаем событие
                                continueAlarm(ref conn, CoordId, EvTime, pr, AlId);
                                Int64 z = 0;
                                // If the earlier alarm already has a non-zero end, that end moves
                                // to this reading's coordinate. A zero, NULL or unparsable end
                                // leaves the alarm as it is, apart from the added reading.
                                if (AlData.Rows[0]["zend"] != null && Int64.TryParse(AlData.Rows[0]["zend"].ToString(), out z))
                                {
                                    if (z != 0)
                                        closeAlarm(ref conn, CoordId, AlId);
                                }
                                alBreak = true;
                            }
                        }
                        if ((int)pr == Int32.Parse(AuData.Rows[0]["priority"].ToString()))
                        {
                            // Same test towards the next reading. On success the reading joins the
                            // later alarm, and that alarm's start (aend) moves back to this
                            // reading's coordinate.
                            cmd.CommandText = string.Format("select count(uid) from fm_t{0} where eventtime>'{1}' and eventtime<'{2}'",
                                ObjectIMEI, EvTime.ToString(fmServer.DateTimeFormat),
                                DateTime.Parse(au_dt.Rows[0]["eventtime"].ToString()).ToString(fmServer.DateTimeFormat));
                            object tr = cmd.ExecuteScalar();
                            if (tr != null && !string.IsNullOrEmpty(tr.ToString()) && Int32.Parse(tr.ToString()) != 0)
                            {
                                auBreak = false;
                            }
                            else
                            {
                                //append to next event
                                continueAlarm(ref conn, CoordId, EvTime, pr, AuId);
                                updateBeginAlarm(ref conn, CoordId, AuId);
                                auBreak = true;
                            }
                        }
                        if (alBreak == false && auBreak == false)
                            beginAndCloseAlarm(ref conn, Speed, CoordId, EvTime, pr);
                    }
                }
                else
                    if (au_dt.Rows.Count == 0 && al_dt.Rows.Count > 0)
                    {

                        // Only an earlier reading exists: the same continue-or-one-point logic as
                        // above, applied to the earlier alarm alone.
                        bool alBreak = false;
                        Int64 AlId = Int64.Parse(al_dt.Rows[0]["alarmid"].ToString());
                        da.SelectCommand.CommandText = string.Format("select * from fm_alarms where uid={0}", AlId);
                        DataTable AlData = new DataTable();
                        da.Fill(AlData);
                        if ((int)pr == Int32.Parse(AlData.Rows[0]["priority"].ToString()))
                        {
                            cmd.CommandText = string.Format("select count(uid) from fm_t{0} where eventtime>'{1}' and eventtime<'{2}'",
                                ObjectIMEI, DateTime.Parse(al_dt.Rows[0]["eventtime"].ToString()).ToString(fmServer.DateTimeFormat),
                                EvTime.ToString(fmServer.DateTimeFormat));
                            object tr = cmd.ExecuteScalar();
                            if (tr != null && !string.IsNullOrEmpty(tr.ToString()) && Int32.Parse(tr.ToString()) != 0)
                                alBreak = false; //Была остановка // обработка далее
                            else
                            {
                                //Не было остановки, продолжаем событие
                                continueAlarm(ref conn, CoordId, EvTime, pr, AlId);
                                Int64 z = 0;
                                if (AlData.Rows[0]["zend"] != null && Int64.TryParse(AlData.Rows[0]["zend"].ToString(), out z))
                                {
                                    if (z != 0)
                                        closeAlarm(ref conn, CoordId, AlId);
                                }
                                alBreak = true;
                            }
                        }
                        if (alBreak == false)
                            beginAndCloseAlarm(ref conn, Speed, CoordId, EvTime, pr);
                    }
                    else
                        if (au_dt.Rows.Count > 0 && al_dt.Rows.Count == 0)
                        {
                            // Only a later reading exists: the later alarm is extended backwards
                            // when the priorities match and no fm_t row lies between; otherwise a
                            // one-point alarm is made.
                            bool auBreak = false;
                            Int64 AuId = Int64.Parse(au_dt.Rows[0]["alarmid"].ToString());
                            da.SelectCommand.CommandText = string.Format("select * from fm_alarms where uid={0}", AuId);
                            DataTable AuData = new DataTable();
                            da.Fill(AuData);
                            if ((int)pr == Int32.Parse(AuData.Rows[0]["priority"].ToString()))
                            {
                                cmd.CommandText = string.Format("select count(uid) from fm_t{0} where eventtime>'{1}' and eventtime<'{2}'",
                                    ObjectIMEI, EvTime.ToString(fmServer.DateTimeFormat),
                                    DateTime.Parse(au_dt.Rows[0]["eventtime"].ToString()).ToString(fmServer.DateTimeFormat));
                                object tr = cmd.ExecuteScalar();
                                if (tr != null && !string.IsNullOrEmpty(tr.ToString()) && Int32.Parse(tr.ToString()) != 0)
                                {
                                    auBreak = false;
                                }
                                else
                                {
                                    //append to next event
                                    continueAlarm(ref conn, CoordId, EvTime, pr, AuId);
                                    updateBeginAlarm(ref conn, CoordId, AuId);
                                    auBreak = true;
                                }
                            }
                            if (auBreak == false)
                                beginAndCloseAlarm(ref conn, Speed, CoordId, EvTime, pr);
                        }
                        else
                            if (au_dt.Rows.Count == 0 && al_dt.Rows.Count == 0)
                            {
                                //Нет предыдущих и следующих событий
                                beginAndCloseAlarm(ref conn, Speed, CoordId, EvTime, pr);
                            }
            }
            catch (Exception ex)
            {
                // Any failure, such as an unparsable alarmid or a missing fm_alarms row, is
                // reported. Statements already run are kept.
                fmServer.OnError(ex);
            }
            finally
            {
                // Only the local references are cleared; the connection stays with the caller.
                cmd = null;
                da = null;
            }
        }

        /// <summary>
        /// Links one reading to an existing alarm by inserting its row into fm_a for this IMEI. The
        /// connection is opened if it was closed, and is left open.
        /// </summary>
        private void continueAlarm(ref MySqlConnection conn, Int64 CoordId, DateTime EvTime,
                fmPriorityEnum pr, Int64 alarm_id)
        {
            //Insert new event to sensor data
            string scmd1 = "insert into fm_a{0} (alarmid,coordid,eventtime,sensorid) values({1},{2},'{3}',{4})";
            string scmd = string.Format(scmd1, new object[] { ObjectIMEI, alarm_id, CoordId,
                            EvTime.ToString(fmServer.DateTimeFormat), SensorId });

            MySqlCommand cmd = new MySqlCommand(scmd, conn);
            if (conn.State == ConnectionState.Closed) conn.Open();
            cmd.ExecuteNonQuery();
        }

        private void closeAlarm(ref MySqlConnection conn, Int64 CoordId, Int64 alarm_id)
        {
            // Sets the alarm's end coordinate (zend) to CoordId.
            string s = string.Format("update fm_alarms set zend={0} where uid={1}", CoordId, alarm_id);
            MySqlCommand cmd = new MySqlCommand(s, conn);
            if (conn.State == ConnectionState.Closed) conn.Open();
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Creates an alarm that starts and ends at the same coordinate, then links the reading to
        /// it. Its text is the message field, so it carries the text worked out by the last
        /// checkAlarm call.
        /// </summary>
        private void beginAndCloseAlarm(ref MySqlConnection conn, double Speed, Int64 CoordId, DateTime EvTime,
            fmPriorityEnum pr)
        {
            //Начинаем и закрываем сразу же
            //Создаем новое событие
            string scmd1 = "insert into fm_alarms (objectid,aend,alarmtext,priority,flag,sensorid,zend) values ({0},{1},@alarmtext,{2},{3},{4},{5})";
            string scmd = string.Format(scmd1, new object[] { fmObjectId, CoordId, (int)pr, (int)fmAlarmTypeEnum.AT_Sensor, SensorId, CoordId });

            MySqlCommand cmd = new MySqlCommand(scmd, conn);
            cmd.Parameters.AddWithValue("@alarmtext", message);
            if (conn.State == ConnectionState.Closed) conn.Open();
            cmd.ExecuteNonQuery();
            // LAST_INSERT_ID is kept per connection, so it must run on this same connection right
            // after the insert to return this alarm's uid.
            cmd.CommandText = "select LAST_INSERT_ID()";
            Int64 AutoId = Convert.ToInt64(cmd.ExecuteScalar());
            //Добавляем событие в данные датчика
            Int64 alarmId = AutoId;
            string sc1 = "insert into fm_a{0} (alarmid,coordid,eventtime,sensorid) values({1},{2},'{3}',{4})";
            string sc = string.Format(sc1, new object[] { ObjectIMEI, alarmId, CoordId,
                            EvTime.ToString(fmServer.DateTimeFormat), SensorId });
            cmd.CommandText = sc;
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Creates the later part of a split alarm with the old text. With no stored end it stays
        /// open. Readings of the old alarm later than the event time are then moved to the new id.
        /// </summary>
        private void reopenAlarm(ref MySqlConnection conn, double Speed, Int64 ACoordId, object ZCoordId, DateTime EvTime,
            fmPriorityEnum pr, string alarmText, Int64 old_uid)
        {
            //Начинаем и продолжаем
            //Создаем новое событие
            string scmd = "";
            // When the split alarm had no stored end (NULL), the new part is created without zend,
            // so it stays open.
            if (ZCoordId != null && ZCoordId != DBNull.Value)
            {
                string scmd1 = "insert into fm_alarms (objectid,aend,alarmtext,priority,flag,sensorid,zend) values ({0},{1},@alarmtext,{2},{3},{4},{5})";
                scmd = string.Format(scmd1, new object[] { fmObjectId, ACoordId, (int)pr, (int)fmAlarmTypeEnum.AT_Sensor, SensorId, ZCoordId });
            }
            else
            {
                string scmd1 = "insert into fm_alarms (objectid,aend,alarmtext,priority,flag,sensorid) values ({0},{1},@alarmtext,{2},{3},{4})";
                scmd = string.Format(scmd1, new object[] { fmObjectId, ACoordId, (int)pr, (int)fmAlarmTypeEnum.AT_Sensor, SensorId });
            }
            MySqlCommand cmd = new MySqlCommand(scmd, conn);
            cmd.Parameters.AddWithValue("@alarmtext", alarmText);
            if (conn.State == ConnectionState.Closed) conn.Open();
            cmd.ExecuteNonQuery();
            cmd.CommandText = "select LAST_INSERT_ID()";
            Int64 AutoId = Convert.ToInt64(cmd.ExecuteScalar());
            //Меняем идентификатор события в данных датчика
            Int64 alarmId = AutoId;
            // Only readings of old_uid strictly after EvTime move to the new id. Earlier readings
            // stay with the old alarm, and the one-point reading at EvTime already has its own
            // alarm.
            string sc1 = "update fm_a{0} set alarmid={1} where alarmid={2} and eventtime>@evtime";
            string sc = string.Format(sc1, new object[] { ObjectIMEI, alarmId, old_uid });
            cmd.CommandText = sc;
            cmd.Parameters.AddWithValue("@evtime", EvTime);
            cmd.ExecuteNonQuery();
        }

        private void updateBeginAlarm(ref MySqlConnection conn, Int64 CoordId, Int64 alarm_id)
        {
            // Moves the alarm's start coordinate (aend) to CoordId; used when a reading extends an
            // alarm backwards.
            string s = string.Format("update fm_alarms set aend={0} where uid={1}", CoordId, alarm_id);
            MySqlCommand cmd = new MySqlCommand(s, conn);
            if (conn.State == ConnectionState.Closed) conn.Open();
            cmd.ExecuteNonQuery();
        }
    }
}
