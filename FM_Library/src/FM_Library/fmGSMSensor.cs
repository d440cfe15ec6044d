/*
 * Turns readings of a GSM sensor into alarm records in MySQL: when priority levels exist, a value
 * of exactly 0.0 takes the first level's priority, and any other value gives P_Normal. Live
 * packets drive the base class's begin, continue and close alarm calls, tracked by WasSend and
 * LastPriority. Stored packets go to checkBlackBoxAlarm, which merges the point with alarms
 * already recorded around its event time in the per-IMEI fm_a table, and uses the per-IMEI fm_t
 * table to decide whether records separate them. Alarm rows live in fm_alarms, where aend and zend
 * hold the first and last coordinate ids. onDisconnectingTerminal opens one alarm and keeps its id
 * in the private disconn fields, and onConnectTerminal acts only after such an alarm was opened.
 */
using System;
using System.Data;
using FM_Library;
using MySql.Data.MySqlClient;

namespace FM_Library
{
    [Serializable]
    public class fmGSMSensor : fmSensor
    {
        /// <summary>
        /// Uid of the fm_alarms row opened by onDisconnectingTerminal; onConnectTerminal closes
        /// this same row.
        /// </summary>
        private long disconnAlarmId;
        /// <summary>
        /// Coordinate id taken at disconnect; reused on reconnect both as the alarm's zend and as
        /// the closing point's coordid.
        /// </summary>
        private long disconnCoordId;
        /// <summary>
        /// Set only after the disconnect alarm and its point were both inserted; cleared only after
        /// a successful reconnect, so a failed reconnect leaves it set for the next attempt.
        /// </summary>
        private bool disconnWasOpened = false;

        public fmGSMSensor()
        {
            Priority = new fmPriority();
            SensorType = fmSensorTypeEnum.ST_GSM;
            // Written into every alarm and point row created here, and used to filter the A and Z
            // lookups in checkBlackBoxAlarm.
            SensorId = 23;
        }

        /// <summary>
        /// Returns the priority for Value and updates alarms as a side effect. Example: with a
        /// non-normal first level, a live packet with Value 0.0 opens an alarm when none was sent,
        /// continues it when LastPriority matches, or closes and reopens it when the level changed.
        /// A live packet with Value 3.5 gives P_Normal and closes an open alarm. On error the
        /// priority computed so far is still returned.
        /// </summary>
        public fmPriorityEnum checkAlarm(ref MySqlConnection conn, double Value, long CoordId, 
            DateTime EvTime, LanviNo.PaketType pak_type, bool power_on)
        {
            fmPriorityEnum result = fmPriorityEnum.P_Normal;
            // Default alarm text. It is replaced by the level's own message when that is
            // non-empty, and is later read by beginAndCloseAlarm.
            message = TextOnAlarm;

            try
            {
                // Only an exact 0.0 counts as an alarm value, and only the first priority level is
                // consulted; any other reading leaves result at P_Normal.
                if (Value == 0.0D)
                {
                    if (Priority != null && Priority.Priorities.Count > 0)
                    {
                        result = Priority.Priorities[0].Priority;
                        if (!String.IsNullOrEmpty(Priority.Priorities[0].Message))
                            message = Priority.Priorities[0].Message;
                    }
                }

                if (result != fmPriorityEnum.P_Normal)
                {
                    // Stored black-box packets are merged into alarms around their own event time
                    // rather than the live alarm. The early return leaves LastCoordId and
                    // LastPriority unchanged.
                    if (pak_type != LanviNo.PaketType.PT_current)
                    {
                        checkBlackBoxAlarm(ref conn, Value, CoordId, EvTime, result);
                        return result;
                    }

                    //если тревога ещё не отправлялась, открываем новую тревогу
                    if (!WasSend)
                    {
                        //открывает новую тревогу и записывает в неё пакет с координатами
                        base.beginAlarm(ref conn, Value, CoordId, EvTime, result);
                    }
                    else
                    {
                        // LastPriority holds the result of the previous live packet, so this tells
                        // whether the level changed between two live packets.
                        if (LastPriority == result)
                        {
                            //если приоритет нового пакета с координатами не менялся, просто имеет смысл
                            //добавить пакет с координатами к уже созданной тревоге
                            base.continueAlarm(ref conn, Value, CoordId, EvTime, result);
                        }
                        else
                        {
                            //если приоритет параметра поменялся, надо закрыть предыдущую тревогу
                            //и создать новую
                            base.closeAlarm(ref conn, Value, CoordId, EvTime, result);
                            base.beginAlarm(ref conn, Value, CoordId, EvTime, result);
                        }
                    }

                    // Updated only for live packets with a non-normal priority; normal packets
                    // leave it as it was.
                    LastCoordId = CoordId;
                }
                else
                {
                    // Stored packets with a normal value change nothing, not even LastPriority.
                    if (pak_type != LanviNo.PaketType.PT_current)
                        return result;

                    //если значение не находится в диапазоне тревоги, проверяем, была ли начата тревога
                    if (WasSend)
                    {
                        //тревога была начата - закрываем её
                        base.closeAlarm(ref conn, Value, CoordId, EvTime, result);
                    }
                }

                // Recorded for every live packet, so the next packet compares its priority against
                // this one.
                LastPriority = result;
            }
            catch (Exception e)
            {
                // Reported and swallowed; the caller still receives result as computed before the
                // failure.
                fmServer.OnError(e);
            }

            return result;
        }

        /// <summary>
        /// Places a black-box point among stored alarm points. A is the first point after EvTime
        /// and Z is the last point before it. Depending on which exist and on their priorities, it
        /// continues, splits or creates an alarm. Any exception is reported through
        /// fmServer.OnError.
        /// </summary>
        private void checkBlackBoxAlarm(ref MySqlConnection conn, double Speed, long CoordId, DateTime EvTime, fmPriorityEnum pr)
        {
            // Both objects are created with empty text; every use below sets CommandText before
            // executing.
            MySqlCommand cmd = new MySqlCommand(String.Format(""), conn);
            MySqlDataAdapter da = new MySqlDataAdapter(String.Format(""), conn);

            try
            {
                // A is the earliest stored point of this sensor after EvTime, with no upper bound
                // on how far after.
                da.SelectCommand.CommandText = String.Format(
                    "select * from {0} where eventtime>'{1}' and sensorid={2} order by eventtime asc limit 1",
                    imeiTable("fm_a", ObjectIMEI), EvTime.ToString(fmServer.DateTimeFormat), SensorId);
                DataTable dtA = new DataTable();
                da.Fill(dtA);

                // Z is the latest stored point before EvTime, limited to the 14 days before it. A
                // point exactly at EvTime matches neither query.
                da.SelectCommand.CommandText = String.Format(
                    "select * from {0} where eventtime<'{1}' and eventtime>'{3}' and sensorid={2} order by eventtime desc limit 1",
                    imeiTable("fm_a", ObjectIMEI), EvTime.ToString(fmServer.DateTimeFormat), SensorId, EvTime.AddDays(-14d).ToString(fmServer.DateTimeFormat));
                DataTable dtZ = new DataTable();
                da.Fill(dtZ);

                // Four cases follow, chosen by which neighbours exist. Example: EvTime 12:00, with
                // Z at 11:50 and A at 12:10 both in alarm 7, takes the first branch; Z in alarm 7
                // and A in alarm 9 takes the second.
                if (dtA.Rows.Count > 0 && dtZ.Rows.Count > 0)
                {
                    long zAlarmId = Int64.Parse(dtZ.Rows[0]["alarmid"].ToString());
                    long aAlarmId = Int64.Parse(dtA.Rows[0]["alarmid"].ToString());

                    // Equal ids mean the new point falls inside a single stored alarm.
                    if (zAlarmId == aAlarmId)
                    {
                        // продолжаем тревогу
                        // проверяем, если приоритет тревоги не менялся, то просто добавляем пакет с координатами к тревоге
                        da.SelectCommand.CommandText = String.Format("select * from fm_alarms where uid={0}",zAlarmId);
                        DataTable dtAlarm = new DataTable();
                        da.Fill(dtAlarm);

                        // Compares pr with the alarm's priority, stored as the enum's integer
                        // value.
                        if (((int)pr) == Int32.Parse(dtAlarm.Rows[0]["priority"].ToString()))
                        {
                            // продолжаем
                            continueAlarm(ref conn, CoordId, EvTime, pr, zAlarmId);
                        }
                        else
                        {
                            // закрываем старую и открываем новую
                            closeAlarm(ref conn, Int64.Parse(dtZ.Rows[0]["coordid"].ToString()), zAlarmId);
                            // создаём новую
                            beginAndCloseAlarm(ref conn, Speed, CoordId, EvTime, pr);
                            // создаём старую
                            reopenAlarm(ref conn, Speed, Int64.Parse(dtA.Rows[0]["coordid"].ToString()), dtAlarm.Rows[0]["zend"],
                                EvTime, (fmPriorityEnum)Int32.Parse(dtAlarm.Rows[0]["priority"].ToString()), dtAlarm.Rows[0]["alarmtext"].ToString(), aAlarmId);
                        }
                        
                    }
                    else
                    {
                        // These flags record whether Z or A absorbed the point. Both can become
                        // true, and then a point row is inserted under both alarms.
                        bool alarmZwasClosed = false;
                        bool alarmAwasOpend = false;

                        //получаем данные о тревогах
                        da.SelectCommand.CommandText = String.Format("select * from fm_alarms where uid={0}", zAlarmId);
                        DataTable dt_alarmZ = new DataTable();
                        da.Fill(dt_alarmZ);

                        da.SelectCommand.CommandText = String.Format("select * from fm_alarms where uid={0}", aAlarmId);
                        DataTable dt_alarmA = new DataTable();
                        da.Fill(dt_alarmA);
                        
                        // Z absorbs the point only if it has the same priority and fm_t has no
                        // records strictly between Z's event time and EvTime.
                        if (((int)pr) == Int32.Parse(dt_alarmZ.Rows[0]["priority"].ToString()))
                        {
                            // проверяем, было ли что-то отправлено после тревоги Z
                            cmd.CommandText = String.Format(
                                "select count(uid) from {0} where eventtime>'{1}' and eventtime<'{2}'",
                                imeiTable("fm_t", ObjectIMEI), Convert.ToDateTime(dtZ.Rows[0]["eventtime"].ToString()).ToString(fmServer.DateTimeFormat), 
                                EvTime.ToString(fmServer.DateTimeFormat));
                            object valObj = cmd.ExecuteScalar();
                            // A null or empty scalar counts as zero records, so the point joins Z.
                            if (valObj != null && !String.IsNullOrEmpty(valObj.ToString()) && Int32.Parse(valObj.ToString()) != 0)
                            {
                                // были транзакции, пишем в новую тревогу A
                                alarmZwasClosed = false;
                            }
                            else
                            {
                                //тран-ций не было, продолжаем тревогу Z
                                continueAlarm(ref conn, CoordId, EvTime, pr, zAlarmId);

                                long val = 0;
                                // A database NULL in zend gives an empty string, TryParse fails
                                // and Z stays open. A non-zero zend means Z was closed, so its end
                                // moves to the new point.
                                if (dt_alarmZ.Rows[0]["zend"] != null &&
                                    long.TryParse(dt_alarmZ.Rows[0]["zend"].ToString(), out val))
                                {
                                    if (val != 0)
                                        //закрываем так же тревогу
                                        closeAlarm(ref conn, CoordId, zAlarmId);
                                }

                                alarmZwasClosed = true;
                            }
                        }

                        // Mirrors the Z check for A: same priority and no fm_t records between
                        // EvTime and A's event time. If so, the point joins A and A's aend moves
                        // to the new point, which now comes before A's first point.
                        if (((int)pr) == Int32.Parse(dt_alarmA.Rows[0]["priority"].ToString()))
                        {
                            // проверяем, было ли что-то отправлено после тревоги A
                            cmd.CommandText = String.Format(
                                "select count(uid) from {0} where eventtime>'{1}' and eventtime<'{2}'",
                                imeiTable("fm_t", ObjectIMEI), EvTime.ToString(fmServer.DateTimeFormat),
                                Convert.ToDateTime(dtA.Rows[0]["eventtime"].ToString()).ToString(fmServer.DateTimeFormat));
                            object valObj = cmd.ExecuteScalar();
                            if (valObj != null && !String.IsNullOrEmpty(valObj.ToString()) && Int32.Parse(valObj.ToString()) != 0)
                            {
                                // были тран-ции после A, открываем новую тревогу
                                alarmAwasOpend = false;
                            }
                            else
                            {
                                //тран-ций не было, продолжаем тревогу A
                                continueAlarm(ref conn, CoordId, EvTime, pr, aAlarmId);
                                //обновляем начало тревоги и приоритет
                                updateBeginAlarm(ref conn, CoordId, aAlarmId);

                                alarmAwasOpend = true;
                            }
                        }

                        //если тревоги не был продолжены, создаем ещё одну тревогу
                        if (!alarmZwasClosed && !alarmAwasOpend)
                            beginAndCloseAlarm(ref conn, Speed, CoordId, EvTime, pr);
                    }
                }
                else if (dtA.Rows.Count == 0 && dtZ.Rows.Count > 0)
                {
                    //создаем тревогу Z
                    bool alarmZwasClosed = false;
                    // Only a preceding point exists: the point may extend Z; otherwise it becomes
                    // a one-point alarm.
                    long id_Z = Int64.Parse(dtZ.Rows[0]["alarmid"].ToString());

                    //данные о тревоге
                    da.SelectCommand.CommandText = String.Format("select * from fm_alarms where uid={0}", id_Z);
                    DataTable dt_alarmZ = new DataTable();
                    da.Fill(dt_alarmZ);

                    // Same rule as in the two-neighbour case: equal priority and no fm_t records
                    // in the gap.
                    if (((int)pr) == Int32.Parse(dt_alarmZ.Rows[0]["priority"].ToString()))
                    {
                        // проверяем, было ли что-то отправлено после тревоги Z
                        cmd.CommandText = String.Format(
                            "select count(uid) from {0} where eventtime>'{1}' and eventtime<'{2}'",
                            imeiTable("fm_t", ObjectIMEI), Convert.ToDateTime(dtZ.Rows[0]["eventtime"].ToString()).ToString(fmServer.DateTimeFormat), EvTime.ToString(fmServer.DateTimeFormat));
                        object valObj = cmd.ExecuteScalar();
                        if (valObj != null && !String.IsNullOrEmpty(valObj.ToString()) && Int32.Parse(valObj.ToString()) != 0)
                        {
                            // были транзакции, пишем в новую тревогу A
                            alarmZwasClosed = false;
                        }
                        else
                        {
                            //тран-ций не было, продолжаем тревогу Z
                            continueAlarm(ref conn, CoordId, EvTime, pr, id_Z);

                            long val = 0;
                            if (dt_alarmZ.Rows[0]["zend"] != null &&
                                long.TryParse(dt_alarmZ.Rows[0]["zend"].ToString(), out val))
                            {
                                if (val != 0)
                                    //закрываем так же тревогу
                                    closeAlarm(ref conn, CoordId, id_Z);
                            }
                            
                            alarmZwasClosed = true;
                        }
                    }

                    if (!alarmZwasClosed)
                        beginAndCloseAlarm(ref conn, Speed, CoordId, EvTime, pr);
                }
                else if (dtA.Rows.Count > 0 && dtZ.Rows.Count == 0)
                {
                    //создаем тревогу A
                    bool alarmAwasOpend = false;
                    // Only a following point exists: the point may become A's new start; otherwise
                    // it becomes a one-point alarm.
                    long id_A = Int64.Parse(dtA.Rows[0]["alarmid"].ToString());

                    //данные о тревоге
                    da.SelectCommand.CommandText = String.Format("select * from fm_alarms where uid={0}", id_A);
                    DataTable dt_alarmA = new DataTable();
                    da.Fill(dt_alarmA);

                    if (((int)pr) == Int32.Parse(dt_alarmA.Rows[0]["priority"].ToString()))
                    {
                        // проверяем, было ли что-то отправлено после тревоги A
                        cmd.CommandText = String.Format(
                            "select count(uid) from {0} where eventtime>'{1}' and eventtime<'{2}'",
                            imeiTable("fm_t", ObjectIMEI), EvTime.ToString(fmServer.DateTimeFormat), Convert.ToDateTime(dtA.Rows[0]["eventtime"].ToString()).ToString(fmServer.DateTimeFormat));
                        object valObj = cmd.ExecuteScalar();
                        if (valObj != null && !String.IsNullOrEmpty(valObj.ToString()) && Int32.Parse(valObj.ToString()) != 0)
                        {
                            // были тран-ции после A, открываем новую тревогу
                            alarmAwasOpend = false;
                        }
                        else
                        {
                            //тран-ций не было, продолжаем тревогу A
                            continueAlarm(ref conn, CoordId, EvTime, pr, id_A);
                            //обновляем начало тревоги и приоритет
                            updateBeginAlarm(ref conn, CoordId, id_A);

                            alarmAwasOpend = true;
                        }
                    }

                    if (!alarmAwasOpend)
                        beginAndCloseAlarm(ref conn, Speed, CoordId, EvTime, pr);
                }
                else if (dtA.Rows.Count == 0 && dtZ.Rows.Count == 0)
                {
                    // With no stored neighbour in range, the point always becomes its own closed
                    // one-point alarm.
                    beginAndCloseAlarm(ref conn, Speed, CoordId, EvTime, pr);
                }
            }
            catch (Exception e)
            {
                // Reported and swallowed; checkAlarm then returns its result as usual.
                fmServer.OnError(e);
            }
            finally
            {
                cmd = null;
                da = null;
            }
        }

        /// <summary>
        /// Adds one point row linking CoordId to alarm_id in the per-IMEI fm_a table. Opens conn
        /// when it is closed and leaves it open for the caller.
        /// </summary>
        private void continueAlarm(ref MySqlConnection conn, long CoordId, DateTime EvTime, fmPriorityEnum pr, long alarm_id)
        {
            string sql = String.Format("insert into {0} (alarmid,coordid,eventtime,sensorid) values({1},{2},'{3}',{4})",
                            imeiTable("fm_a", ObjectIMEI), alarm_id, CoordId, EvTime.ToString(fmServer.DateTimeFormat), SensorId);

            MySqlCommand cmd = new MySqlCommand(sql, conn);
            if (conn.State == System.Data.ConnectionState.Closed)
                conn.Open();

            cmd.ExecuteNonQuery();
        }

        private void closeAlarm(ref MySqlConnection conn, long CoordId, long alarm_id)
        {
            // zend is the coordinate id where the alarm ends, and it is the only column changed
            // here.
            string sql = String.Format("update fm_alarms set zend={0} where uid={1}", CoordId, alarm_id);
            MySqlCommand cmd = new MySqlCommand(sql, conn);
            if (conn.State == System.Data.ConnectionState.Closed)
                conn.Open();

            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Creates an alarm whose aend and zend are both CoordId, so it is already closed, then
        /// adds its single point row.
        /// </summary>
        private void beginAndCloseAlarm(ref MySqlConnection conn, double Speed, long CoordId, DateTime EvTime, fmPriorityEnum pr)
        {
            if (string.IsNullOrEmpty(message))
                message = TextOnAlarm;

            String sql = String.Format("insert into fm_alarms (objectid,aend,alarmtext,priority,flag,sensorid,zend) values ({0},{1},@alarmtext,{2},{3},{4},{5})",
                fmObjectId, CoordId, (int)pr, (int)fmAlarmTypeEnum.AT_Sensor, SensorId, CoordId);

            MySqlCommand cmd = new MySqlCommand(sql, conn);
            cmd.Parameters.AddWithValue("@alarmtext", message ?? "");
            if (conn.State == System.Data.ConnectionState.Closed)
                conn.Open();

            cmd.ExecuteNonQuery();

            // MySQL keeps LAST_INSERT_ID per connection, so this must run on the same connection
            // right after the insert to return the new alarm's uid.
            cmd.CommandText = "select LAST_INSERT_ID()";
            object obj = cmd.ExecuteScalar();
            long val = Convert.ToInt64(obj);
            long alarmId = val;

            sql = String.Format("insert into {0} (alarmid,coordid,eventtime,sensorid) values({1},{2},'{3}',{4})",
                imeiTable("fm_a", ObjectIMEI), alarmId, CoordId, EvTime.ToString(fmServer.DateTimeFormat), SensorId);

            cmd.CommandText = sql;
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Creates an alarm that starts at ACoordId with the given priority and text. ZCoordId is
        /// the old alarm's raw zend: when present the new alarm ends there, and when null or DBNull
        /// the zend column is left out so the alarm stays open. old_uid is the alarm whose later
        /// points move to the new one.
        /// </summary>
        private void reopenAlarm(ref MySqlConnection conn, double Speed, long ACoordId, 
            object ZCoordId, DateTime EvTime, fmPriorityEnum pr, string alarmText, long old_uid)
        {
            String sql = "";

            if (ZCoordId != null && ZCoordId != DBNull.Value)
            {
                sql = String.Format("insert into fm_alarms (objectid,aend,alarmtext,priority,flag,sensorid,zend) values ({0},{1},@alarmtext,{2},{3},{4},{5})",
                    fmObjectId, ACoordId, (int)pr, (int)fmAlarmTypeEnum.AT_Sensor, SensorId, ZCoordId);
            }
            else
            {
                sql = String.Format("insert into fm_alarms (objectid,aend,alarmtext,priority,flag,sensorid) values ({0},{1},@alarmtext,{2},{3},{4})",
                    fmObjectId, ACoordId, (int)pr, (int)fmAlarmTypeEnum.AT_Sensor, SensorId);
            }

            MySqlCommand cmd = new MySqlCommand(sql, conn);
            cmd.Parameters.AddWithValue("@alarmtext", alarmText ?? "");
            if (conn.State == System.Data.ConnectionState.Closed)
                conn.Open();

            cmd.ExecuteNonQuery();

            cmd.CommandText = "select LAST_INSERT_ID()";
            object obj = cmd.ExecuteScalar();
            long val = Convert.ToInt64(obj);
            long alarmId = val;


            // Moves the points of the old alarm that come after EvTime onto the new id.
            cmd.CommandText = String.Format("update {0} set alarmid={1} where alarmid={2} and eventtime>@evtime",
                imeiTable("fm_a", ObjectIMEI), alarmId, old_uid);
            // Bound as a DateTime parameter, unlike the formatted strings used elsewhere. The
            // comparison is strict, so a point exactly at EvTime stays with old_uid.
            cmd.Parameters.AddWithValue("@evtime", EvTime);
            cmd.ExecuteNonQuery();
        }

        private void updateBeginAlarm(ref MySqlConnection conn, long CoordId, long alarm_id)
        {
            // aend holds the coordinate id where the alarm starts.
            string sql = String.Format("update fm_alarms set aend={0} where uid={1}", CoordId, alarm_id);
            MySqlCommand cmd = new MySqlCommand(sql, conn);
            if (conn.State == System.Data.ConnectionState.Closed)
                conn.Open();

            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Builds a backtick-quoted MySQL identifier from prefix plus the text of imei, doubling
        /// any backtick inside. Example: prefix fm_a and IMEI 12345 give `fm_a12345`.
        /// </summary>
        private static string imeiTable(string prefix, object imei)
        {
            return "`" + (prefix + imei).Replace("`", "``") + "`";
        }

        /// <summary>
        /// Opens an alarm at the last known coordinate when the first priority level is non-normal.
        /// Otherwise it returns without touching the database.
        /// </summary>
        public void onDisconnectingTerminal(fmObject obj)
        {
            fmPriorityEnum result = fmPriorityEnum.P_Normal;

            if (Priority != null && Priority.Priorities.Count > 0)
                result = Priority.Priorities[0].Priority;

            if (result == fmPriorityEnum.P_Normal) return;

            // Uses its own connection, which the finally block closes in every case.
            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                conn.Open();

                //получаем время последней транзакции
                string sql = String.Format("select uid from {0} order by eventtime desc limit 1", imeiTable("fm_t", obj.IMEI));
                MySqlCommand cmd = new MySqlCommand(sql, conn);

                // ExecuteScalar returns null when fm_t has no rows; coordID then stays 0, and 0 is
                // written as aend and as coordid.
                object mCoord = cmd.ExecuteScalar();
                Int64 coordID = 0;
                if (mCoord != null) coordID = Convert.ToInt64(mCoord);

                string alarmMessage = TextOnAlarm;
                // The out argument overwrites the TextOnAlarm value assigned just before. Priority
                // is non-null here, because a null Priority leaves result at P_Normal and the
                // method has already returned.
                fmPriorityEnum pr = Priority.getPriority(0.0, out alarmMessage);

                //создаем новую тревогу
                sql = String.Format("insert into fm_alarms (objectid,aend,alarmtext,priority,flag,sensorid) values ({0},{1},@alarmtext,{2},{3},{4})",
                obj.Uid, coordID, (int)pr, (int)fmAlarmTypeEnum.AT_Sensor, SensorId);
                
                // No zend is written, so this alarm stays open until onConnectTerminal sets it.
                cmd.CommandText = sql;
                cmd.Parameters.AddWithValue("@alarmtext", alarmMessage ?? "");
                cmd.ExecuteNonQuery();

                cmd.CommandText = "select LAST_INSERT_ID()";
                object idObj = cmd.ExecuteScalar();
                Int64 idVal = Convert.ToInt64(idObj);
                Int64 alarmId = idVal;

                // The point's time is the current UTC time, not a packet time.
                sql = String.Format("insert into {0} (alarmid,coordid,eventtime,sensorid) values({1},{2},'{3}',{4})",
                    imeiTable("fm_a", obj.IMEI), alarmId, coordID, DateTime.Now.ToUniversalTime().ToString(fmServer.DateTimeFormat), SensorId);
                cmd.CommandText = sql;
                cmd.ExecuteNonQuery();

                // Kept only in memory; onConnectTerminal reads these three fields to close the
                // same alarm.
                disconnAlarmId = alarmId;
                disconnWasOpened = true;
                disconnCoordId = coordID;

            }
            catch (Exception e)
            {
                fmServer.OnError(e);
            }
            finally
            {
                conn.Close();
            }
        }

        /// <summary>
        /// Closes the alarm opened by the last onDisconnectingTerminal and adds a closing point at
        /// the current UTC time. Does nothing when no such alarm is open. If the first level is now
        /// P_Normal it also returns, and disconnWasOpened stays true.
        /// </summary>
        public void onConnectTerminal(fmObject obj)
        {
            fmPriorityEnum result = fmPriorityEnum.P_Normal;

            if (Priority != null && Priority.Priorities.Count > 0)
                result = Priority.Priorities[0].Priority;

            if (!disconnWasOpened)
                return;

            if (result == fmPriorityEnum.P_Normal) return;

            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                conn.Open();

                // zend is set to the coordinate stored at disconnect, so the alarm starts and ends
                // at the same coordinate.
                string sql = string.Format("update fm_alarms set zend={0} where uid={1}",
                    disconnCoordId, disconnAlarmId);
                MySqlCommand cmd = new MySqlCommand(sql, conn);
                cmd.ExecuteNonQuery();

                sql = String.Format("insert into {0} (alarmid,coordid,eventtime,sensorid) values({1},{2},'{3}',{4})",
                    imeiTable("fm_a", obj.IMEI), disconnAlarmId, disconnCoordId,
                    DateTime.Now.ToUniversalTime().ToString(fmServer.DateTimeFormat), SensorId);

                cmd.CommandText = sql;
                cmd.ExecuteNonQuery();

                // Cleared only after both statements succeed; an exception leaves the flag set so
                // a later connect tries again.
                disconnWasOpened = false;
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
            }
            finally
            {
                conn.Close();
            }
        }
    }
}
