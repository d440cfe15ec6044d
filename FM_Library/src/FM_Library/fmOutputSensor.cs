/*
 * Rates sensor readings by priority and records them as alarms in MySQL. For live packets,
 * checkAlarm drives the inherited beginAlarm, continueAlarm and closeAlarm using the shared
 * WasSend, LastPriority and LastCoordId state. For any other packet type it calls
 * checkBlackBoxAlarm, which places the event in stored history by its time without touching that
 * state. checkBlackBoxAlarm finds the neighbouring rows in fm_a{ObjectIMEI}, their alarms in
 * fm_alarms and the rows between them in fm_t{ObjectIMEI}. It then calls private helpers, each of
 * which opens the connection if it is closed and runs a few statements on it.
 */
using System;
using System.Data;
using MySql.Data.MySqlClient;
using LanviNo;
namespace FM_Library
{
    /// <summary>
    /// Описывает класс датчика выхода
    /// </summary>
    /// 
    [Serializable]
    public class fmOutputSensor : fmSensor
    {        
        /// <summary>
        /// Инициализирует свойства объекта
        /// </summary>
        public fmOutputSensor()
        {
            // Each instance gets its own fmPriority, which checkAlarm queries for every reading.
            Priority = new fmPriority();
            SensorType = fmSensorTypeEnum.ST_Output;
        }

        /// <summary>
        /// Проверяет уровень тревоги
        /// </summary>
        /// <param name="Value">Значения сигнала датчика</param>
        /// <param name="CoordId">CoordID события</param>
        /// <param name="EvTime">Время события</param>
        public fmPriorityEnum checkAlarm(ref MySqlConnection conn, double Value, long CoordId, DateTime EvTime, Terminal_Paket paket, bool power_on, fmObjectClassEnum obj_class)
        {
            // getPriority also fills this.message; only an empty string, not null, is replaced by
            // TextOnAlarm below.
            fmPriorityEnum pr = Priority.getPriority(Value, out this.message);
            if (this.message == "")
                this.message = TextOnAlarm;
            try
            {
                if (pr != fmPriorityEnum.P_Normal)
                {
                    // Only live (PT_current) packets change WasSend, LastPriority and LastCoordId
                    // here; any other packet type is treated as stored history.
                    if (paket.PakType == PaketType.PT_current)
                    {
                        if (!WasSend)
                        {
                            base.beginAlarm(ref conn, Value, CoordId, EvTime,pr);
                            LastPriority = pr;
                        }
                        else
                        {
                            // The same priority extends the open alarm. A change, for example from
                            // one non-normal level to another, closes the open alarm first and
                            // then begins a separate one, so the change leaves two alarm records.
                            if (LastPriority == pr)
                            {
                                base.continueAlarm(ref conn, Value, CoordId, EvTime, pr);
                            }
                            else
                            {
                                base.closeAlarm(ref conn, Value, CoordId, EvTime, pr);
                                base.beginAlarm(ref conn, Value, CoordId, EvTime, pr);
                            }
                            WasSend = true;
                        }
                        LastCoordId = CoordId;
                    }
                    else
                    {
                        // The early return skips the LastPriority update below, so history packets
                        // do not disturb the comparison made at the next live reading.
                        checkBlackBoxAlarm(ref conn, Value, CoordId, EvTime, pr);
                        return pr;
                    }
                }
                else
                {
                    // A normal reading closes the open alarm only for live packets; a normal
                    // history reading writes nothing.
                    if (WasSend && paket.PakType == PaketType.PT_current){
                        base.closeAlarm(ref conn, Value, CoordId, EvTime, pr);
                    }                        
                }
                // Stored for every live packet, normal ones included, so the comparison above sees
                // the priority of the previous live reading.
                if (paket.PakType == PaketType.PT_current)
                    LastPriority = pr;
            }
            catch (Exception ex)
            {
                // Errors are only reported and pr is still returned, so the caller gets the rating
                // even if a database write failed.
                fmServer.OnError(ex);
            }
            return pr;
        }

        /// <summary>
        /// Inserts an event into the alarm history by its time. It finds the nearest later event
        /// and the nearest earlier event within 14 days, then joins, extends or splits alarms. All
        /// errors are reported through fmServer.OnError.
        /// </summary>
        private void checkBlackBoxAlarm(ref MySqlConnection conn, double Speed, long CoordId, System.DateTime EvTime, fmPriorityEnum pr)
        {
            // cmd runs the fm_t counts and da runs the lookups, both on the caller's connection.
            MySqlCommand cmd = new MySqlCommand("", conn);
            MySqlDataAdapter da = new MySqlDataAdapter("", conn);
            try
            {
                // Nearest later history row of this sensor, at any distance.
                da.SelectCommand.CommandText = string.Format("select * from fm_a{0} where eventtime>'{1}' and sensorid={2} order by eventtime asc limit 1", ObjectIMEI, EvTime.ToString(fmServer.DateTimeFormat), SensorId);                
                DataTable dtAfter = new DataTable();
                da.Fill(dtAfter);

                // Nearest earlier row, limited to the 14 days before EvTime. Both bounds are
                // strict, so a row at exactly EvTime counts as neither neighbour. For EvTime at
                // noon on day 20, the earlier row must fall after noon on day 6.
                da.SelectCommand.CommandText = string.Format("select * from fm_a{0} where eventtime<'{1}' and eventtime>'{3}' and sensorid={2} order by eventtime desc limit 1", ObjectIMEI, EvTime.ToString(fmServer.DateTimeFormat), SensorId, EvTime.AddDays(-14).ToString(fmServer.DateTimeFormat));
                DataTable dtBefore = new DataTable();
                da.Fill(dtBefore);

                // The four branches cover later and earlier neighbours present or absent. Each
                // ends with the event attached to an existing alarm or stored as a one-point
                // alarm, unless the fm_alarms row it needs is missing.
                if (dtAfter.Rows.Count > 0 && dtBefore.Rows.Count > 0)
                {
                    long alarm_end_id = long.Parse(dtBefore.Rows[0]["alarmid"].ToString());
                    long alarm_begin_id = long.Parse(dtAfter.Rows[0]["alarmid"].ToString());
                    // Both neighbours belong to one alarm, so the event falls inside it.
                    if (alarm_end_id == alarm_begin_id)
                    {
                        #region Обе тревоги совпадают и имеют одинаковый Id

                        da.SelectCommand.CommandText = string.Format("select * from fm_alarms where uid={0}", alarm_end_id);
                        DataTable dtAlarm_Id = new DataTable();
                        da.Fill(dtAlarm_Id);
                        if (dtAlarm_Id.Rows.Count == 0) // какая то ошибка, либо таблицы не соответсвуют
                        {
                            return;
                        }
                        else
                        {
                            // A matching priority adds the event to that alarm's history; any
                            // other priority splits the alarm around the event.
                            if ((int)pr == int.Parse(dtAlarm_Id.Rows[0]["priority"].ToString()))
                            {
                                //100% продолжаем тревогу
                                this.continueAlarm(ref conn, CoordId, EvTime, pr, alarm_end_id);
                            }
                            else
                            {
                                // Split example: alarm 5 has rows at 10:00 and 10:10, and an event
                                // at 10:05 has another priority. Alarm 5 gets zend set to the
                                // 10:00 row's coordid and the event becomes a one-point alarm.
                                // reopenAlarm then creates a new alarm starting at the 10:10 row's
                                // coordid, which takes alarm 5's former zend, priority and text
                                // and receives the 10:10 row.
                                this.closeAlarm(ref conn, long.Parse(dtBefore.Rows[0]["coordid"].ToString()), alarm_end_id);                                
                                this.beginAndCloseAlarm(ref conn, Speed, CoordId, EvTime, pr);                                
                                // dtAlarm_Id was read before closeAlarm ran, so it still holds the
                                // zend value from before the split.
                                reopenAlarm(ref conn, Speed, long.Parse(dtAfter.Rows[0]["coordid"].ToString()), dtAlarm_Id.Rows[0]["zend"], EvTime, (fmPriorityEnum)int.Parse(dtAlarm_Id.Rows[0]["priority"].ToString()), dtAlarm_Id.Rows[0]["alarmtext"].ToString(), alarm_begin_id);
                            }
                        }
                        #endregion
                    }
                    else
                    {
                        #region Тревоги не совпадают                        
                        // The event may join the earlier alarm, the later one, or both; the two
                        // alarms are not merged. When it joins neither, a new one-point alarm is
                        // made.
                        bool old_alarm_continue = false;
                        bool new_alarm_begin = false;

                        da.SelectCommand.CommandText = string.Format("select * from fm_alarms where uid={0}", alarm_end_id);
                        DataTable dtAlarm_Id_End = new DataTable();
                        da.Fill(dtAlarm_Id_End);

                        da.SelectCommand.CommandText = string.Format("select * from fm_alarms where uid={0}", alarm_begin_id);
                        DataTable dtAlarm_Id_Begin = new DataTable();
                        da.Fill(dtAlarm_Id_Begin);

                        if (dtAlarm_Id_End.Rows.Count == 0 || dtAlarm_Id_Begin.Rows.Count == 0) 
                        {
                            return;
                        }
                        else
                        {

                            #region Продолжение старой тревоги
                            if ((int)pr == int.Parse(dtAlarm_Id_End.Rows[0]["priority"].ToString()))
                            {
                                // Joining requires that no fm_t{ObjectIMEI} row lies strictly
                                // between the earlier neighbour and the event. This count has no
                                // sensor filter, so any row of the object in that gap blocks the
                                // join.
                                cmd.CommandText = string.Format("select count(uid) from fm_t{0} where eventtime>'{1}' and eventtime<'{2}'", ObjectIMEI, DateTime.Parse(dtBefore.Rows[0]["eventtime"].ToString()).ToString(fmServer.DateTimeFormat), EvTime.ToString(fmServer.DateTimeFormat));
                                object cnt = cmd.ExecuteScalar();

                                // A null or empty count is treated like zero and allows the join;
                                // int.Parse on any other non-number throws into the catch.
                                if (cnt != null && !string.IsNullOrEmpty(cnt.ToString()) && int.Parse(cnt.ToString()) != 0)
                                    old_alarm_continue = false;
                                else
                                {
                                    continueAlarm(ref conn, CoordId, EvTime, pr, alarm_end_id);
                                    long zid = 0;
                                    // A DBNull zend prints as an empty string and fails TryParse.
                                    // An alarm without zend, or with zend 0, is therefore extended
                                    // but its zend is not set; otherwise zend moves to this
                                    // event's CoordId.
                                    if (dtAlarm_Id_End.Rows[0]["zend"] != null && long.TryParse(dtAlarm_Id_End.Rows[0]["zend"].ToString(),out zid ))                                    
                                        if (zid != 0)
                                            closeAlarm(ref conn, CoordId, alarm_end_id);
                                    old_alarm_continue = true;
                                }
                            }
                            #endregion
                            #region Новая тревога и все время от начала старой тревоги и до начала новой тревоги есть сообщения
                            // Mirror test against the later alarm, counting fm_t rows strictly
                            // between the event and the later neighbour.
                            if ((int)pr == int.Parse(dtAlarm_Id_Begin.Rows[0]["priority"].ToString()))
                            {
                                cmd.CommandText = string.Format("select count(uid) from fm_t{0} where eventtime>'{1}' and eventtime<'{2}'", ObjectIMEI, EvTime.ToString(fmServer.DateTimeFormat), DateTime.Parse(dtAfter.Rows[0]["eventtime"].ToString()).ToString(fmServer.DateTimeFormat));
                                object cnt = cmd.ExecuteScalar();

                                if (cnt != null && !string.IsNullOrEmpty(cnt.ToString()) && int.Parse(cnt.ToString()) != 0)
                                    new_alarm_begin = false;
                                else
                                {
                                    continueAlarm(ref conn, CoordId, EvTime, pr, alarm_begin_id);
                                    // Joining the later alarm also sets its aend to this event's
                                    // CoordId.
                                    updateBeginAlarm(ref conn, CoordId, alarm_begin_id);
                                    new_alarm_begin = true;
                                }
                            }
                            #endregion

                            if (!old_alarm_continue && !new_alarm_begin)
                            {
                                beginAndCloseAlarm(ref conn, Speed, CoordId, EvTime, pr);
                            }

                        }
                        #endregion
                    }
                }
                else if (dtAfter.Rows.Count == 0 && dtBefore.Rows.Count > 0)
                {
                    #region dtAfter [-] dtBefore [+]                
                    // Only an earlier neighbour: the same join test runs against its alarm,
                    // otherwise the event becomes a one-point alarm.
                    bool old_alarm_continue = false;
                    long alarm_end_id = long.Parse(dtBefore.Rows[0]["alarmid"].ToString());

                    da.SelectCommand.CommandText = string.Format("select * from fm_alarms where uid={0}", alarm_end_id);
                    DataTable dtAlarm_Id_End = new DataTable();
                    da.Fill(dtAlarm_Id_End);
                    if (dtAlarm_Id_End.Rows.Count == 0)
                    {
                        return;
                    }
                    else
                    {
                        #region Продолжение старой тревоги
                        if ((int)pr == int.Parse(dtAlarm_Id_End.Rows[0]["priority"].ToString()))
                        {
                            cmd.CommandText = string.Format("select count(*) from fm_t{0} where eventtime>'{1}' and eventtime<'{2}'", ObjectIMEI, DateTime.Parse(dtBefore.Rows[0]["eventtime"].ToString()).ToString(fmServer.DateTimeFormat), EvTime.ToString(fmServer.DateTimeFormat));
                            object cnt = cmd.ExecuteScalar();
                            if (cnt != null && !string.IsNullOrEmpty(cnt.ToString()) && int.Parse(cnt.ToString()) != 0)
                                old_alarm_continue = false;
                            else
                            {
                                continueAlarm(ref conn, CoordId, EvTime, pr, alarm_end_id);
                                long zid = 0;
                                if (dtAlarm_Id_End.Rows[0]["zend"] != null && long.TryParse(dtAlarm_Id_End.Rows[0]["zend"].ToString(), out zid))
                                    if (zid != 0)
                                        closeAlarm(ref conn, CoordId, alarm_end_id);
                                old_alarm_continue = true;
                            }
                                                       
                        }
                        #endregion
                        #region Начала тревоги нет
                        if (!old_alarm_continue)
                        {
                            beginAndCloseAlarm(ref conn, Speed, CoordId, EvTime, pr); // Очевидно это первое сообщение в настройку - тревоги не было и это нормально.
                        }
                        #endregion
                    }
                    #endregion
                }
                else if (dtAfter.Rows.Count > 0 && dtBefore.Rows.Count == 0)
                {
                    #region dtAfter [+] dtBefore [-]      
                    // Only a later neighbour: the event may extend that alarm backwards, otherwise
                    // it becomes a one-point alarm.
                    bool new_alarm_begin = false;
                    long alarm_begin_id = long.Parse(dtAfter.Rows[0]["alarmid"].ToString());
                   
                    da.SelectCommand.CommandText = string.Format("select * from fm_alarms where uid={0}", alarm_begin_id);
                    DataTable dtAlarm_Id_Begin = new DataTable();
                    da.Fill(dtAlarm_Id_Begin);
                    if (dtAlarm_Id_Begin.Rows.Count == 0)
                    {
                        return;
                    }
                    else
                    {
                        #region Продолжение продолжения тревоги
                        if ((int)pr == int.Parse(dtAlarm_Id_Begin.Rows[0]["priority"].ToString()))
                        {
                            cmd.CommandText = string.Format("select count(*) from fm_t{0} where eventtime>'{1}' and eventtime<'{2}'", ObjectIMEI, EvTime.ToString(fmServer.DateTimeFormat), DateTime.Parse(dtAfter.Rows[0]["eventtime"].ToString()).ToString(fmServer.DateTimeFormat));
                            object cnt = cmd.ExecuteScalar();
                            if (cnt != null && !string.IsNullOrEmpty(cnt.ToString()) && int.Parse(cnt.ToString()) != 0)
                                new_alarm_begin = false;
                            else
                            {
                                continueAlarm(ref conn, CoordId, EvTime, pr, alarm_begin_id);
                                updateBeginAlarm(ref conn, CoordId, alarm_begin_id);
                                new_alarm_begin = true;
                            }
                        }
                        #endregion
                        #region Начала тревоги нет
                        if (!new_alarm_begin)
                        {
                            beginAndCloseAlarm(ref conn, Speed, CoordId, EvTime, pr); // Очевидно это первое сообщение в настройку - тревоги не было и это нормально.
                        }
                        #endregion
                    }
                    #endregion
                }
                else if (dtAfter.Rows.Count == 0 && dtBefore.Rows.Count == 0)
                {
                    // With no later row and no earlier row within 14 days, the event is stored as
                    // a one-point alarm.
                    this.beginAndCloseAlarm(ref conn, Speed, CoordId, EvTime, pr); 
                }                
            }
            catch (Exception ex)
            {
                // Writes made before an exception stay in place, as no transaction wraps them; a
                // split can stop after closeAlarm with the later part not reopened.
                fmServer.OnError(ex);
            }
            finally
            {
                cmd = null;
                da = null;
            }
        }

        /// <summary>
        /// Appends one history row linking alarm_id to this event. This overload, like closeAlarm
        /// below, has different parameters from the inherited methods that checkAlarm calls through
        /// base, and the calls in checkBlackBoxAlarm bind to these private ones.
        /// </summary>
        private void continueAlarm(ref MySqlConnection conn, long CoordId, System.DateTime EvTime, fmPriorityEnum pr,long alarm_id)
        {
            string query = "insert into fm_a{0} (alarmid,coordid,eventtime,sensorid) values({1},{2},'{3}',{4})";
            string q = string.Format(query, this.ObjectIMEI, /*uid*/ alarm_id, /*coordid*/CoordId,/*eventtime*/EvTime.ToString(fmServer.DateTimeFormat), SensorId);
            MySqlCommand cmd = new MySqlCommand(q, conn);
            // Opening here lets a helper run even when the caller passed a closed connection,
            // since Fill leaves a closed connection closed.
            if (conn.State == System.Data.ConnectionState.Closed)
                conn.Open();
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Sets only the alarm's zend to CoordId; history rows are left as they are.
        /// </summary>
        private void closeAlarm(ref MySqlConnection conn, long CoordId, long alarm_id)
        {
            string query = string.Format("update fm_alarms set zend={0} where uid={1}", CoordId, alarm_id);
            MySqlCommand cmd = new MySqlCommand(query, conn);
            if (conn.State == System.Data.ConnectionState.Closed)
                conn.Open();
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Creates an alarm whose aend and zend are both CoordId, with this.message as its text,
        /// then adds its single history row.
        /// </summary>
        private void beginAndCloseAlarm(ref MySqlConnection conn, double Speed, long CoordId, System.DateTime EvTime, fmPriorityEnum pr)
        {
            string query = "insert into fm_alarms (objectid,aend,alarmtext,priority,flag,sensorid,zend) values ({0},{1},@alarmtext,{2},{3},{4},{5})";
            string q = string.Format(query, this.fmObjectId, /*coordid*/ CoordId, (int)pr, (int)fmAlarmTypeEnum.AT_Sensor, SensorId, CoordId);
            MySqlCommand cmd = new MySqlCommand(q, conn);
            cmd.Parameters.AddWithValue("@alarmtext", message ?? "");
            if (conn.State == System.Data.ConnectionState.Closed)
                conn.Open();
            cmd.ExecuteNonQuery();
            // Clearing drops @alarmtext so the following statements run without parameters.
            cmd.Parameters.Clear();
            // LAST_INSERT_ID is per connection in MySQL, so it must run on this same connection,
            // after the insert, to return the new uid.
            cmd.CommandText = "select LAST_INSERT_ID()";
            Int64 _uid = Convert.ToInt64(cmd.ExecuteScalar());
            long uid = _uid;
            string str_query = "insert into fm_a{0} (alarmid,coordid,eventtime,sensorid) values({1},{2},'{3}',{4})";
            q = string.Format(str_query, ObjectIMEI, uid, CoordId, EvTime.ToString(fmServer.DateTimeFormat), SensorId);
            cmd.CommandText = q;
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Creates the alarm that takes over the part of old_uid after EvTime, with aend set to
        /// ACoordId and the given priority and text.
        /// </summary>
        private void reopenAlarm(ref MySqlConnection conn, double Speed, long ACoordId, object ZCoordId, System.DateTime EvTime, fmPriorityEnum pr, string alarmText ,long old_uid)
        {
            string query = "";
            // A null or DBNull ZCoordId means the old alarm had no zend; the insert then leaves
            // that column out, so the new alarm has none either.
            if (ZCoordId != null && ZCoordId != DBNull.Value)
            {
                query = "insert into fm_alarms (objectid,aend,alarmtext,priority,flag,sensorid,zend) values ({0},{1},@alarmtext,{2},{3},{4},{5})";
                query = string.Format(query, this.fmObjectId, /*coordid*/ ACoordId, (int)pr, (int)fmAlarmTypeEnum.AT_Sensor, SensorId, ZCoordId);
            }
            else
            {
                query = "insert into fm_alarms (objectid,aend,alarmtext,priority,flag,sensorid) values ({0},{1},@alarmtext,{2},{3},{4})";
                query = string.Format(query, this.fmObjectId, /*coordid*/ ACoordId, (int)pr, (int)fmAlarmTypeEnum.AT_Sensor, SensorId);
            }
            MySqlCommand cmd = new MySqlCommand(query, conn);
            cmd.Parameters.AddWithValue("@alarmtext", alarmText ?? "");
            if (conn.State == System.Data.ConnectionState.Closed)
                conn.Open();
            cmd.ExecuteNonQuery();
            cmd.Parameters.Clear();
            cmd.CommandText = "select LAST_INSERT_ID()";
            Int64 _uid = Convert.ToInt64(cmd.ExecuteScalar());
            long uid = _uid;
            // History rows of the old alarm after the split event move to the new id.
            cmd.CommandText = string.Format("update fm_a{0} set alarmid={1} where alarmid={2} and eventtime>@evtime", ObjectIMEI, uid, old_uid);
            // EvTime goes in as a typed parameter rather than formatted text; the strict
            // comparison leaves rows at exactly EvTime on old_uid.
            cmd.Parameters.AddWithValue("@evtime", EvTime);
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Sets only the alarm's aend to CoordId; it is used when an event joins an alarm from
        /// before.
        /// </summary>
        private void updateBeginAlarm(ref MySqlConnection conn, long CoordId, long alarm_id)
        {
            string query = string.Format("update fm_alarms set aend={0} where uid={1}", CoordId, alarm_id);
            MySqlCommand cmd = new MySqlCommand(query, conn);
            if (conn.State == System.Data.ConnectionState.Closed)
                conn.Open();
            cmd.ExecuteNonQuery();
        }

    }
}
