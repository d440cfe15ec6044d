/*
 * Handles a CAN digital sensor: it stores the sensor's real type in its own table, and turns each
 * reading into entries in the alarm history. saveSensor, loadSensor and updateSensor each run the
 * fmSensor version first and stop on its error. They return null on success or an error message.
 * checkAlarm maps a reading to a priority through Priority. For live packets it opens, extends or
 * closes alarms through the base class, tracking WasSend and LastPriority between calls. Other
 * packets go to checkBlackBoxAlarm, which fits the reading in among existing events in fm_a{IMEI}
 * and fm_alarms using the private helpers below.
 */
using System;
using System.Linq;
using MySql.Data.MySqlClient;
using System.Data;
 

namespace FM_Library
{
    [Serializable]
    public class fmCANDigitalSensor : fmSensor 
    {
                     
        /// <summary>
        /// Written to and read from the real_type column; loadSensor replaces this default with the
        /// stored value.
        /// </summary>
        private fmSensorTypeEnum realType = fmSensorTypeEnum.ST_CANDigital;

        public fmCANDigitalSensor()
        {
            // checkAlarm calls Priority.getPriority, so a priority object must exist from
            // construction on.
            Priority = new fmPriority();
            SensorType = fmSensorTypeEnum.ST_CANDigital;
        }

        // сохраняем данные на сервере  
        public override string saveSensor(ref MySqlConnection conn)
        {
            // Stays null on success; otherwise it carries the base error or the exception message.
            string ret = null;
            try
            {
                 
                try
                {
                    // A cheap probe of the connection; if it throws, conn is replaced by a newly
                    // opened connection, and because conn is passed by ref the caller gets the
                    // replacement too.
                    MySqlCommand commandtst = new MySqlCommand("select version()", conn);
                    commandtst.ExecuteNonQuery();
                }
                catch
                {
                    conn = new MySqlConnection(fmServer.getConnectionString());
                    conn.Open();
                }

                 

                // The common sensor record is saved first; a non-null result returns before any
                // fm_candigitsensor row is written.
                ret = base.saveSensor(ref conn);
                if (ret != null)
                    return ret;
                // запись в таблицу команд

                MySqlCommand commandz0 = new MySqlCommand("", conn);
                // The table is created on first use; uid is only indexed, not unique.
                commandz0.CommandText =
                    String.Format("create table if not exists fm_candigitsensor(uid bigint, real_type int(4) default 30, index uid_idx(uid)) CHARACTER SET=utf8");
                commandz0.ExecuteNonQuery();


                // Each call adds one row for Uid; loadSensor reads whichever row comes first.
                commandz0.CommandText =
                    String.Format("insert into fm_candigitsensor(uid,real_type) values({0},{1})", Uid, (int)realType);
                commandz0.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                fmServer.OnError(e); 
                ret = e.Message;
            }

            return ret;
        }

       /// <summary>
       /// Loads the base sensor first, then reads real_type for Uid; a missing row returns a fixed
       /// error text, and exceptions are reported and returned as their message.
       /// </summary>
       public override  string loadSensor(ref MySqlConnection conn)
        {
            string ret = null;
            try
            {
                   ret = base.loadSensor(ref conn);
                   if (ret != null)
                       return ret;

                   string sql = String.Format("select * from fm_candigitsensor where uid={0}", Uid);
                   MySqlDataAdapter da = new MySqlDataAdapter(sql, conn);
                   DataTable dt = new DataTable();
                   da.Fill(dt);

                   if (dt.Rows.Count == 0)
                       return "Ошибка при загрузке датчика";

                      // A NULL real_type reaches Convert.ToInt32 as DBNull, which throws; the
                      // catch below turns that into the returned message.
                      realType = (fmSensorTypeEnum)Convert.ToInt32 (dt .Rows [0]["real_type"]);
                    
            }
            catch (Exception e)
            {
                fmServer.OnError(e); 
                ret = e.Message;
            }
            return ret;
        }

       /// <summary>
       /// The base update runs outside the try, so only this method's own SQL errors are caught
       /// here; an absent fm_candigitsensor row just updates zero rows without error.
       /// </summary>
       public override string updateSensor(ref MySqlConnection conn)
       {
           string ret = base.updateSensor(ref conn);

           if (ret != null)
               return ret;

           try
           {
               string sql1 = String.Format("update fm_candigitsensor set real_type={1} where uid={0}",
                  Uid, (int)realType);
               MySqlCommand command1 = new MySqlCommand(sql1, conn);
               command1.ExecuteNonQuery();
           }
              
           catch (Exception e)
           {
               fmServer.OnError(e); 
               ret = e.Message;
           }

           return ret;

        }
        // проверка тревоги (уже полученные данные, и по ним триггер)
        public fmPriorityEnum checkAlarm(ref MySqlConnection conn, long CoordId, LanviNo.Terminal_Paket tp, fmObject obj)
        {
            // When no value can be read, nothing is written and the previous priority is returned
            // unchanged.
            string svalue = "";
            if (!getSensorValue(tp, out svalue, obj,true))
                return  LastPriority ;
                   
            // The conversion and getPriority run before the try, so their exceptions reach the
            // caller rather than fmServer.OnError.
            double value = Convert.ToDouble(svalue);
            // getPriority fills the message field; that text later becomes alarmtext in
            // beginAndCloseAlarm, and TextOnAlarm stands in when it is empty.
            fmPriorityEnum pr = Priority.getPriority(value, out message);

            if (message == "")
                message = TextOnAlarm;

            //------ теперь когда приоритет определен записываем в базу---------
            try
            {
                if (pr != fmPriorityEnum.P_Normal)
                {
                    // Log packets return early without touching WasSend, LastPriority or
                    // LastCoordId, so they do not disturb the live alarm sequence.
                    if (tp.PakType != LanviNo.PaketType.PT_current)
                    {
                        checkBlackBoxAlarm(ref conn, value, CoordId, tp.Time, pr);
                        return  pr ;
                    }

                    if (!WasSend)  // если мы еще ничего не записывали в базу - начало тревоги
                    {
                        // запись (начало тревоги) в таблицу сообщений 
                        // сохраняем начало тревоги, соответствующие точки координат и состояния 
                        // в таблицы сообщений, тревог и состояний соответственно
                        base.beginAlarm(ref conn, value, CoordId, tp.Time, pr);
                        LastPriority = pr;
                    }
                    else // если что-то уже записывали в базу
                    {
                        // Same priority adds an event to the open alarm; a changed priority closes
                        // it and opens a new one with pr.
                        if (LastPriority == pr)
                        {  // если приоритет не поменялся
                            base.continueAlarm(ref conn, value, CoordId, tp.Time, pr);
                        }
                        else // если приоритет поменялся
                        {
                            // завершаем прошлое начало(конец) и создаем новое начало(конец)
                            base.closeAlarm(ref conn, value, CoordId, tp.Time, pr);
                            base.beginAlarm(ref conn, value, CoordId, tp.Time, pr);
                        }
                        WasSend = true;
                    }
                    // Recorded only for abnormal live readings.
                    LastCoordId = CoordId;
                }
                else // если приоритет нормальный
                {
                    // A normal live reading ends an open alarm. WasSend is not reset here.
                    if (WasSend && tp.PakType == LanviNo.PaketType.PT_current) // если была тревога
                    {
                        base.closeAlarm(ref conn, value, CoordId, tp.Time, pr);
                    }
                }
                // Runs for live packets on every path except the early return, so the next reading
                // compares against this one.
                if (tp.PakType == LanviNo.PaketType.PT_current)
                    LastPriority = pr;
            }
            catch (Exception e)
            {
                // запись ошибок в журнал или лог
                fmServer.OnError(e);
            }

            // The computed priority is returned even when the database writes above failed.
            return (pr);
        }

        /// <summary>
        /// Fits a late reading with priority pr, at time EvTime, into the alarm history. It finds
        /// the nearest event after EvTime and the nearest event before it within 14 days, then
        /// decides whether to extend one of those alarms or write a separate one-point alarm. Every
        /// exception is reported through fmServer.OnError.
        /// </summary>
        private void checkBlackBoxAlarm(ref MySqlConnection conn, double Speed, 
            long CoordId, DateTime EvTime, fmPriorityEnum pr)
        {
            // comGetData runs the count queries and da runs the selects; both use conn, and
            // neither is disposed.
            MySqlCommand comGetData = new MySqlCommand("", conn);
            MySqlDataAdapter da = new MySqlDataAdapter("", conn);

            try
            {
                // dtBegin gets the first event of this sensor strictly after EvTime, with no time
                // limit.
                da.SelectCommand.CommandText = String.Format(
                    "select * from fm_a{0} where eventtime>'{1}' and sensorid={2} order by eventtime asc limit 1",
                    ObjectIMEI, EvTime.ToString(fmServer.DateTimeFormat), SensorId);
                DataTable dtBegin = new DataTable();
                da.Fill(dtBegin);

                // cmd is the same object as da.SelectCommand, so changing its text changes the
                // next Fill.
                MySqlCommand cmd = da.SelectCommand;
                // dtEnd gets the latest event strictly before EvTime, but only within 14 days; for
                // EvTime at 10:00 on day 20 the window is day 6 10:00 to day 20 10:00, exclusive
                // at both ends.
                cmd.CommandText = String.Format(
                    "select * from fm_a{0} where eventtime<'{1}' and eventtime>'{3}' and sensorid={2} order by eventtime desc limit 1",
                    ObjectIMEI, EvTime.ToString(fmServer.DateTimeFormat), SensorId, EvTime.AddDays(-14).ToString(fmServer.DateTimeFormat));
                DataTable dtEnd = new DataTable();
                da.Fill(dtEnd);
                // The branches cover the four combinations of a later and an earlier neighbour
                // existing.
                if (dtBegin.Rows.Count > 0 && dtEnd.Rows.Count > 0)
                {
                    long prevAlarm_uid = Int64.Parse(dtEnd.Rows[0]["alarmid"].ToString());
                    long nextAlarm_uid = Int64.Parse(dtBegin.Rows[0]["alarmid"].ToString());

                    // Both neighbours belong to one alarm, so the reading falls inside it.
                    if (prevAlarm_uid == nextAlarm_uid)
                    {
                        da.SelectCommand.CommandText = String.Format("select * from fm_alarms where uid={0}",
                            prevAlarm_uid);
                        DataTable alarmDt = new DataTable();
                        da.Fill(alarmDt);

                        // A missing alarm row writes nothing.
                        if (alarmDt.Rows.Count == 0)
                            return;

                        // If the priority differs, the alarm is split. The old alarm is closed at
                        // the earlier event's coordinate, the reading becomes a one-point alarm,
                        // and the rest continues as a new alarm with the old priority and text,
                        // starting at the later event's coordinate and keeping the old zend.
                        if ((int)pr == Int32.Parse(alarmDt.Rows[0]["priority"].ToString()))
                        {
                            continueAlarm(ref conn, CoordId, EvTime, pr, prevAlarm_uid);
                        }
                        else
                        {
                            // тревога кончается и начинается в интервале в 14 дней
                            // закроем тревогу по предыдущему приоритету
                            closeAlarm(ref conn, Int64.Parse(dtEnd.Rows[0]["coordid"].ToString()), prevAlarm_uid);
                            // откроем и сразу закроем новую тревогу
                            beginAndCloseAlarm(ref conn, Speed, CoordId, EvTime, pr);
                            // продолжим старую тревогу
                            reopenAlarm(ref conn, Speed, Int64.Parse(dtBegin.Rows[0]["coordid"].ToString()), alarmDt.Rows[0]["zend"], EvTime,
                                (fmPriorityEnum)Int32.Parse(alarmDt.Rows[0]["priority"].ToString()),
                                alarmDt.Rows[0]["alarmtext"].ToString(), nextAlarm_uid);
                        }
                    }
                    else
                    {
                        // The neighbours belong to different alarms. The reading may join the
                        // earlier one (endContinue), the later one (beginContinue), both, or
                        // neither.
                        bool endContinue = false;
                        bool beginContinue = false;
                        da.SelectCommand.CommandText = String.Format("select * from fm_alarms where uid={0}",
                            prevAlarm_uid);
                        DataTable prevAlarmDt = new DataTable();
                        da.Fill(prevAlarmDt);
                        da.SelectCommand.CommandText = String.Format("select * from fm_alarms where uid={0}",
                            nextAlarm_uid);
                        DataTable nextAlarmDt = new DataTable();
                        da.Fill(nextAlarmDt);
                        if (prevAlarmDt.Rows.Count == 0 || nextAlarmDt.Rows.Count == 0)
                            return;

                        // Joining needs a matching priority and a zero count from fm_t{IMEI}
                        // between the neighbour's time and EvTime; that count is not filtered by
                        // sensor.
                        if ((int)pr == Int32.Parse(prevAlarmDt.Rows[0]["priority"].ToString()))
                        {
                            comGetData.CommandText = String.Format(
                                "select count(uid) from fm_t{0} where eventtime>'{1}' and eventtime<'{2}'",
                                ObjectIMEI, DateTime.Parse(dtEnd.Rows[0]["eventtime"].ToString()).ToString(fmServer.DateTimeFormat),
                                EvTime.ToString(fmServer.DateTimeFormat));
                            Object obj = comGetData.ExecuteScalar();
                            // A null, empty or zero count means nothing lies between, so the join
                            // goes ahead; any other count leaves the flag false.
                            if (obj != null && !String.IsNullOrEmpty(obj.ToString()) && int.Parse(obj.ToString()) != 0) endContinue = false;
                            else
                            {
                                continueAlarm(ref conn, CoordId, EvTime, pr, prevAlarm_uid);
                                long endCoordId = 0;
                                // zend that is DBNull gives an empty string, and TryParse fails.
                                // So only an alarm already closed with a nonzero zend has its end
                                // moved to CoordId; an open one stays open.
                                if (prevAlarmDt.Rows[0]["zend"] != null && Int64.TryParse(prevAlarmDt.Rows[0]["zend"].ToString(), out endCoordId))
                                {
                                    if (endCoordId != 0)
                                        closeAlarm(ref conn, CoordId, prevAlarm_uid);
                                }

                                endContinue = true;
                            }
                        }

                        // Joining the later alarm also moves its aend to this reading's
                        // coordinate, since the reading now comes first.
                        if ((int)pr == Int32.Parse(nextAlarmDt.Rows[0]["priority"].ToString()))
                        {
                            comGetData.CommandText = String.Format(
                                "select count(uid) from fm_t{0} where eventtime>'{1}' and eventtime<'{2}'",
                                ObjectIMEI, EvTime.ToString(fmServer.DateTimeFormat),
                                DateTime.Parse(dtBegin.Rows[0]["eventtime"].ToString()).ToString(fmServer.DateTimeFormat));
                            Object obj = comGetData.ExecuteScalar();
                            if (obj != null && !String.IsNullOrEmpty(obj.ToString()) && int.Parse(obj.ToString()) != 0) beginContinue = false;
                            else
                            {
                                continueAlarm(ref conn, CoordId, EvTime, pr, nextAlarm_uid);
                                updateBeginAlarm(ref conn, CoordId, nextAlarm_uid);
                                beginContinue = true;
                            }
                        }

                        // Only when neither join happened is the reading written as a separate
                        // one-point alarm; if both happened, the reading has an event in each
                        // alarm.
                        if (!endContinue && !beginContinue)
                            beginAndCloseAlarm(ref conn, Speed, CoordId, EvTime, pr);
                    }
                }
                else if (dtBegin.Rows.Count == 0 && dtEnd.Rows.Count > 0)
                {
                    bool endContinue = false;
                    // Only an earlier neighbour exists; the same join test as above applies to it
                    // alone.
                    long prevAlarm_uid = Int64.Parse(dtEnd.Rows[0]["alarmid"].ToString());
                    da.SelectCommand.CommandText = String.Format("select * from fm_alarms where uid={0}",
                        prevAlarm_uid);
                    DataTable prevAlarmDt = new DataTable();
                    da.Fill(prevAlarmDt);
                    if (prevAlarmDt.Rows.Count == 0)
                        return;

                    if ((int)pr == Int32.Parse(prevAlarmDt.Rows[0]["priority"].ToString()))
                    {
                        comGetData.CommandText = String.Format(
                            "select count(uid) from fm_t{0} where eventtime>'{1}' and eventtime<'{2}'",
                            ObjectIMEI, DateTime.Parse(dtEnd.Rows[0]["eventtime"].ToString()).ToString(fmServer.DateTimeFormat),
                            EvTime.ToString(fmServer.DateTimeFormat));
                        Object obj = comGetData.ExecuteScalar();
                        if (obj != null && !String.IsNullOrEmpty(obj.ToString()) && int.Parse(obj.ToString()) != 0) endContinue = false;
                        else
                        {
                            continueAlarm(ref conn, CoordId, EvTime, pr, prevAlarm_uid);
                            long endCoordId = 0;
                            if (prevAlarmDt.Rows[0]["zend"] != null && Int64.TryParse(prevAlarmDt.Rows[0]["zend"].ToString(), out endCoordId))
                            {
                                if (endCoordId != 0)
                                    closeAlarm(ref conn, CoordId, prevAlarm_uid);
                            }

                            endContinue = true;
                        }
                    }

                    if (!endContinue)
                        beginAndCloseAlarm(ref conn, Speed, CoordId, EvTime, pr);
                }
                else if (dtBegin.Rows.Count > 0 && dtEnd.Rows.Count == 0)
                {
                    bool beginContinue = false;
                    // Only a later neighbour exists, so only the later-alarm join is tried.
                    long nextAlarm_uid = Int64.Parse(dtBegin.Rows[0]["alarmid"].ToString());
                    da.SelectCommand.CommandText = String.Format("select * from fm_alarms where uid={0}",
                        nextAlarm_uid);
                    DataTable nextAlarmDt = new DataTable();
                    da.Fill(nextAlarmDt);
                    if (nextAlarmDt.Rows.Count == 0)
                        return;

                    if ((int)pr == Int32.Parse(nextAlarmDt.Rows[0]["priority"].ToString()))
                    {
                        comGetData.CommandText = String.Format(
                            "select count(uid) from fm_t{0} where eventtime>'{1}' and eventtime<'{2}'",
                            ObjectIMEI, EvTime.ToString(fmServer.DateTimeFormat),
                            DateTime.Parse(dtBegin.Rows[0]["eventtime"].ToString()).ToString(fmServer.DateTimeFormat));
                        Object obj = comGetData.ExecuteScalar();
                        if (obj != null && !String.IsNullOrEmpty(obj.ToString()) && int.Parse(obj.ToString()) != 0) beginContinue = false;
                        else
                        {
                            continueAlarm(ref conn, CoordId, EvTime, pr, nextAlarm_uid);
                            updateBeginAlarm(ref conn, CoordId, nextAlarm_uid);
                            beginContinue = true;
                        }
                    }

                    if (!beginContinue)
                        beginAndCloseAlarm(ref conn, Speed, CoordId, EvTime, pr);
                }
                else if (dtBegin.Rows.Count == 0 && dtEnd.Rows.Count == 0)
                {
                    // No neighbouring event exists, so the reading becomes a one-point alarm.
                    beginAndCloseAlarm(ref conn, Speed, CoordId, EvTime, pr);
                }
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
            }
            finally
            {
                comGetData = null;
                da = null;
            }
        }

        /// <summary>
        /// Adds one event row that links the alarm, coordinate, time and sensor; a closed
        /// connection is reopened first.
        /// </summary>
        private void continueAlarm(ref MySqlConnection conn,
            long CoordId, DateTime EvTime, fmPriorityEnum pr, long alarm_id)
        {
            // запись (продолжение тревоги) в таблицу сообщений 
            string sql =
                String.Format(
                "insert into fm_a{0} (alarmid,coordid,eventtime,sensorid) values({1},{2},'{3}',{4})", ObjectIMEI,
                 alarm_id,
                CoordId,
                EvTime.ToString(fmServer.DateTimeFormat),
                SensorId);

            MySqlCommand command = new MySqlCommand(sql, conn);
            if (conn.State == ConnectionState.Closed)
                conn.Open();
            command.ExecuteNonQuery();
        }

        private void closeAlarm(ref MySqlConnection conn,
            long CoordId, long alarm_id)
        {
            // A nonzero zend marks the alarm as closed; checkBlackBoxAlarm reads it that way.
            string sql = String.Format("update fm_alarms set zend={0} where uid={1}", CoordId, alarm_id);

            MySqlCommand command = new MySqlCommand(sql, conn);
            if (conn.State == ConnectionState.Closed)
                conn.Open();
            command.ExecuteNonQuery();
        }


        /// <summary>
        /// Inserts an alarm whose aend and zend are both CoordId, with alarmtext taken from the
        /// message field set by the latest checkAlarm. It then adds the matching event row.
        /// </summary>
        private void beginAndCloseAlarm(ref MySqlConnection conn, double Speed,
            long CoordId, DateTime EvTime, fmPriorityEnum pr)
        {

            string sql = String.Format("insert into fm_alarms " +
                "(objectid,aend,alarmtext,priority,flag,sensorid,zend) values " +
                "({0},{1},@alarmtext,{2},{3},{4},{5})",
                fmObjectId,
                CoordId,
                (int)pr,
                4,
                SensorId,
                CoordId
                );

            MySqlCommand command = new MySqlCommand(sql, conn);
            command.Parameters.AddWithValue("@alarmtext", message);
            if (conn.State == ConnectionState.Closed)
                conn.Open();
            command.ExecuteNonQuery();

            command.Parameters.Clear();
            // LAST_INSERT_ID is per connection in MySQL, so it must run on this connection right
            // after the insert.
            command.CommandText = "select LAST_INSERT_ID()";

            long alarm_id = Convert.ToInt64(command.ExecuteScalar());  

            // The event row ties the new one-point alarm to this reading's time, so later
            // black-box readings can find it as a neighbour.
            sql = String.Format(
                "insert into fm_a{0} (alarmid,coordid,eventtime,sensorid) values({1},{2},'{3}',{4})", ObjectIMEI,
                alarm_id,
                CoordId,
                EvTime.ToString(fmServer.DateTimeFormat),
                SensorId);

            command.CommandText = sql;
            command.ExecuteNonQuery();  
        }

        /// <summary>
        /// Inserts a new alarm with the given text and end (left open if ZCoordId is not numeric).
        /// Events of old_uid later than EvTime are then moved to it.
        /// </summary>
        private void reopenAlarm(ref MySqlConnection conn, double Speed, long ACoordId, object ZCoordId, DateTime EvTime, fmPriorityEnum pr, string alarmText, long old_uid)
        {
            string sql = "";
            long zCoordId = 0;
            // Holds the statement last attempted, so the catch logs which one failed.
            string debStr = "";
            try
            {
                // A DBNull zend turns into an empty string, which fails TryParse, so the new alarm
                // is inserted without zend and stays open.
                if (ZCoordId != null && Int64.TryParse(ZCoordId.ToString(), out zCoordId))
                {
                    sql = String.Format("insert into fm_alarms " +
                        "(objectid,aend,alarmtext,priority,flag,sensorid,zend) values " +
                        "({0},{1},@alarmtext,{2},{3},{4},{5})",
                        fmObjectId,
                        ACoordId,
                        (int)pr,
                        4,
                        SensorId,
                        zCoordId
                        );
                }
                else
                {
                    sql = String.Format("insert into fm_alarms " +
                        "(objectid,aend,alarmtext,priority,flag,sensorid) values " +
                        "({0},{1},@alarmtext,{2},{3},{4})",
                        fmObjectId,
                        ACoordId,
                        (int)pr,
                        4,
                        SensorId
                        );
                }

                MySqlCommand command = new MySqlCommand(sql, conn);
                command.Parameters.AddWithValue("@alarmtext", alarmText);
                if (conn.State == ConnectionState.Closed)
                    conn.Open();
                debStr = sql;
                command.ExecuteNonQuery();

                command.Parameters.Clear();
                command.CommandText = "select LAST_INSERT_ID()";
                debStr = command.CommandText;
                long alarm_id = Convert.ToInt64(command.ExecuteScalar());
                long new_uid = alarm_id;

                // Only events strictly after EvTime move. For old events at 9:00, 10:30 and 11:00
                // with EvTime 10:00, the 10:30 and 11:00 events go to new_uid and 9:00 stays with
                // the closed old alarm.
                command.CommandText = String.Format("update fm_a{0} set alarmid={1} where alarmid={2} and eventtime>@evtime",
                    ObjectIMEI, new_uid, old_uid);
                command.Parameters.AddWithValue("@evtime", EvTime);
                debStr = command.CommandText;
                command.ExecuteNonQuery();
            }
            catch (System.Exception ex)
            {
                // Errors are logged and swallowed here, so checkBlackBoxAlarm carries on without
                // knowing the split failed part-way.
                fmServer.AddToLog(debStr);
                fmServer.OnError(ex);
            }
        }

        private void updateBeginAlarm(ref MySqlConnection conn, long CoordId, long alarm_id)
        {
            // Moves the alarm's aend to CoordId, so the alarm now starts at the earlier late
            // reading.
            string sql = String.Format("update fm_alarms set aend={0} where uid={1}", CoordId, alarm_id);

            MySqlCommand command = new MySqlCommand(sql, conn);
            if (conn.State == ConnectionState.Closed)
                conn.Open();
            command.ExecuteNonQuery();
        }
    }
}
