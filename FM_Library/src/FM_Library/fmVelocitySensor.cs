/*
 * Turns the speed readings of one object into alarm records. fm_alarms holds one row per alarm:
 * aend is the start coordinate id and zend the end coordinate id once the alarm is closed. The
 * per-object fm_a{ObjectIMEI} table holds one row per reading, linked to its alarm by alarmid.
 * checkAlarm handles each reading. A live packet updates the open-alarm state and the parking
 * timer kept in this instance's fields. A late packet goes to checkBlackBoxAlarm, which places it
 * among stored neighbours using the small insert and update helpers. getPostAlarms builds the same
 * kind of intervals in memory from a packet list, without database access.
 */
using System;
using System.Collections.Generic;
using System.Data;
using LanviNo;

namespace FM_Library
{
    [Serializable]
    [System.Xml.Serialization.XmlRoot]
    public class fmVelocitySensor: fmSensor
    {
        /// <summary>
        /// True while a parking alarm opened by begAlarm is still open; parkAlarmId then holds its
        /// fm_alarms uid for contAlarm and closeAlarm.
        /// </summary>
        private bool parkWasSend = false;
        private long parkAlarmId = -1;
        /// <summary>
        /// DateTime.MinValue means no stop is being timed. It is set by the first zero-speed live
        /// reading and reset by any moving one.
        /// </summary>
        private DateTime startParkTime = DateTime.MinValue; //время начала стоянки

        public fmVelocitySensor() : base()
        {
            Priority = new fmPriority();
            SensorType = fmSensorTypeEnum.ST_Velocity;
            SensorId = 20;
        }

        /// <summary>
        /// Only PT_current packets drive the live alarm state (WasSend, LastPriority, LastCoordId)
        /// and parking; other packet types are late black-box data merged into existing history.
        /// Errors are reported and the computed priority is still returned.
        /// </summary>
        public fmPriorityEnum checkAlarm(ref MySql.Data.MySqlClient.MySqlConnection conn, double Speed, long CoordId,
                                         DateTime EvTime, PaketType pak_type, Boolean power_on)
        {
            // getPriority also fills the shared message field; when it leaves the text empty,
            // TextOnAlarm is used.
            fmPriorityEnum pr = Priority.getPriority(Speed, out message);
            if (message == "")
                message = TextOnAlarm;
            //при парковке формируем сообщение текст - длительность стоянки
            try
            {
                // Parking is checked before the speed logic. If checkPark opens a parking alarm,
                // begAlarm overwrites message with the parking text for the rest of this call.
                if (pak_type == PaketType.PT_current)
                    checkPark(ref conn, Speed, CoordId, EvTime);

                if (pr != fmPriorityEnum.P_Normal)
                {
                    //только если это основной пакет 
                    if (pak_type != PaketType.PT_current)
                    {
                        // A late packet must not touch the open live alarm, so it goes to the
                        // history merge; LastPriority is left as it is.
                        checkBlackBoxAlarm(ref conn, Speed, CoordId, EvTime, pr);
                        return pr;
                    }
                    // Example with live readings rated A, A, B, then P_Normal: the first calls
                    // beginAlarm, the second continueAlarm, the third closeAlarm and then
                    // beginAlarm with B, and the P_Normal reading calls closeAlarm.
                    if (!WasSend)
                    {
                        beginAlarm(ref conn, Speed, CoordId, EvTime, pr);
                    }
                    else
                    {
                        //если приоритет тревоги уже есть, то просто добавляем продолжение
                        //если приоритет ниже, то закрываем текущую тревогу
                        //и открываем новую с новым приоритетом
                        if (LastPriority == pr)
                            continueAlarm(ref conn, Speed, CoordId, EvTime, pr);
                        else
                        {
                            closeAlarm(ref conn, Speed, CoordId, EvTime, pr);
                            beginAlarm(ref conn, Speed, CoordId, EvTime, pr);
                        }
                        WasSend = true;
                    }
                    // Only non-normal live readings reach here, because late ones returned above,
                    // so LastCoordId tracks the live alarm alone.
                    LastCoordId = CoordId;
                }
                else if (WasSend && pak_type == PaketType.PT_current)
                {
                    //закрываем тревогу
                    closeAlarm(ref conn, Speed, CoordId, EvTime, pr);
                }
                // Also set on normal live speed, so the next non-normal reading is compared with
                // the latest priority and not an older one.
                if (pak_type == PaketType.PT_current)
                    LastPriority = pr;
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
                return pr;
            }
            return pr;
        }
        /// <summary>
        /// Places a late non-normal reading in history by looking at the nearest speed-alarm rows
        /// after it and before it (within 14 days). It joins a neighbouring alarm of the same
        /// priority unless a row in fm_t with coordtype 1xx falls between them, and otherwise
        /// writes a one-point alarm. Any exception is reported through fmServer.OnError, and a
        /// failed merge only loses this one reading.
        /// </summary>
        private void checkBlackBoxAlarm(ref MySql.Data.MySqlClient.MySqlConnection conn, double Speed, long CoordId, DateTime EvTime, fmPriorityEnum pr)
        {
            // cmd runs the count queries and da the row lookups, both on the caller's connection,
            // which must already be open.
            MySql.Data.MySqlClient.MySqlCommand cmd = new MySql.Data.MySqlClient.MySqlCommand("", conn);
            MySql.Data.MySqlClient.MySqlDataAdapter da = new MySql.Data.MySqlClient.MySqlDataAdapter("", conn);
            try
            {
                //ищем продолжение тревоги в следующем событии
                da.SelectCommand.CommandText = string.Format(
                    "select * from fm_a{0} where eventtime>'{1}' and sensorid={2} "+
                    "order by eventtime asc limit 1", ObjectIMEI, EvTime.ToString(fmServer.DateTimeFormat), SensorId);
                // The lookup for the next row has no time bound, while the lookup for the previous
                // row below reaches back only 14 days. Each takes the single nearest fm_a row for
                // this SensorId.
                DataTable dt_next = new DataTable();
                da.Fill(dt_next);

                //ищем продолжение тревоги в предыдущем событии
                da.SelectCommand.CommandText = string.Format(
                    "select * from fm_a{0} where eventtime<'{1}' and eventtime>'{3}' "+
                    "and sensorid={2} order by eventtime desc limit 1",
                                                             ObjectIMEI,EvTime.ToString(fmServer.DateTimeFormat), 
                                                             SensorId,EvTime.AddDays(-14).ToString(fmServer.DateTimeFormat));
                DataTable dt_prev = new DataTable();
                da.Fill(dt_prev);

                // Four cases follow, depending on which neighbours exist: both, only previous,
                // only next, or neither. The last case always writes a one-point alarm.
                if ((dt_next.Rows.Count > 0) && (dt_prev.Rows.Count > 0))
                {
                    //в следующей и остальных есть
                    long al_prev = long.Parse(dt_prev.Rows[0]["alarmid"].ToString());
                    long al_next = long.Parse(dt_next.Rows[0]["alarmid"].ToString());
                    //проверим совпадает ли тревога в следующем с предыдущим
                    if (al_prev == al_next)
                    {
                        //продолжается предыдущую тревогу в следующем событии

                        //проверем соответствие приоритетов
                        da.SelectCommand.CommandText = string.Format("select * from fm_alarms where uid={0}", al_prev);
                        DataTable dtal = new DataTable();
                        da.Fill(dtal);
                        // A missing fm_alarms row ends the method here, and this reading is not
                        // stored at all; the branches below return in the same way.
                        if (dtal.Rows.Count == 0)
                            return;
                        // A late reading of a different priority inside one running alarm splits
                        // it. The old alarm is closed at the previous row's coordinate, and this
                        // reading becomes a one-point alarm. reopenAlarm then starts a new alarm
                        // at the next row, copying the old priority, text and zend. Example: alarm
                        // 5 has rows at 10:00 and 10:10, and a reading arrives for 10:05. Alarm 5
                        // now ends at the 10:00 point, 10:05 is its own alarm, and the 10:10 row
                        // moves to the new alarm.
                        if ((int)pr != int.Parse(dtal.Rows[0]["priority"].ToString()))
                        {
                            //если приоритет отличается
                            //то закроем тревогу в предыдущем и
                            closeAlarm(ref conn, long.Parse(dt_prev.Rows[0]["coordid"].ToString()), al_prev);
                            //откроем и закроем в следующем новую тревогу но с таким же номером тревоги
                            beginAndCloseAlarm(ref conn, Speed, CoordId, EvTime, pr);
                            //и создадим и продолжим новую тревогу с тем же номером тревоги
                            reopenAlarm(ref conn, Speed, long.Parse(dt_next.Rows[0]["coordid"].ToString()), dtal.Rows[0]["zend"], EvTime, (fmPriorityEnum)int.Parse(dtal.Rows[0]["priority"].ToString()),
                                        dtal.Rows[0]["alarmtext"].ToString(), al_next);
                        }
                        else
                        {
                            //если приоритет одинаковый, то продолжаем предыдущую тревогу
                            continueAlarm(ref conn, CoordId, EvTime, pr, al_prev);
                        }
                    }
                    else
                    {
                        //тревоги теперь разные

                        bool was_next_alarm = false;
                        bool was_prev_alarm = false;
                        da.SelectCommand.CommandText = string.Format("select * from fm_alarms where uid={0}", al_prev);
                        DataTable dt_prev_a = new DataTable();
                        da.Fill(dt_prev_a);
                        da.SelectCommand.CommandText = string.Format("select * from fm_alarms where uid={0}", al_next);
                        DataTable dt_next_a = new DataTable();
                        da.Fill(dt_next_a);
                        if ((dt_prev_a.Rows.Count == 0) || (dt_next_a.Rows.Count == 0))
                            return;
                        // When the neighbours belong to different alarms, each side is tested on
                        // its own. The reading can join the previous alarm, the next one or both,
                        // and the one-point alarm is written only if neither accepts it.
                        if ((int)pr == int.Parse(dt_prev_a.Rows[0]["priority"].ToString()))
                        {
                            //продолжаем тревогу в предыдущем событии
                            //и проверим между эти два событиями было ли событие
                            //приостановки тревоги ACOORDID
                            cmd.CommandText = string.Format(
                                "select count(uid) from fm_t{0} where eventtime>'{1}' "+
                                "and eventtime<'{2}' and coordtype like '1__'",
                                                            ObjectIMEI,DateTime.Parse(dt_prev.Rows[0]["eventtime"].ToString()).ToString(fmServer.DateTimeFormat),
                                                            EvTime.ToString(fmServer.DateTimeFormat));
                            // A non-zero count of fm_t rows whose three-character coordtype starts
                            // with 1, strictly between the two times, means the alarm was broken
                            // there, so the reading does not join that side.
                            object res = cmd.ExecuteScalar();

                            if ((res != null) && (!string.IsNullOrEmpty(res.ToString())) && (int.Parse(res.ToString()) != 0))
                                was_prev_alarm = false;
                            else
                            {

                                continueAlarm(ref conn, CoordId, EvTime, pr, al_prev);
                                //проверим есть ли закрытие тревоги на участке между этими двумя тревогами
                                //нужно удалять закрытие тревоги если было или добавлять тревогу
                                long zz = 0;
                                // A DBNull zend turns into an empty string, so TryParse fails and
                                // an open alarm stays open. A closed alarm, with a non-zero zend,
                                // has its end moved to this reading's coordinate. Example: alarm 5
                                // was closed at its 10:00 point and a reading of the same priority
                                // arrives for 10:05 with no break rows between. The reading is
                                // appended and zend becomes its CoordId.
                                if (dt_prev_a.Rows[0]["zend"] != null)
                                    if (long.TryParse(dt_prev_a.Rows[0]["zend"].ToString(), out zz))
                                        if (zz != 0)
                                            closeAlarm(ref conn, CoordId, al_prev);

                                was_prev_alarm = true;
                            }

                        }

                        //в следующем
                        if ((int)pr == int.Parse(dt_next_a.Rows[0]["priority"].ToString()))
                        {
                            //добавляем начало тревоги в следущий пакет
                            //и проверим была ли возобновлена тревога между этими событиями
                            cmd.CommandText = string.Format(
                                "select count(uid) from fm_t{0} where eventtime>'{1}' "+
                                "and eventtime<'{2}' and coordtype like '1__'", ObjectIMEI, EvTime.ToString(fmServer.DateTimeFormat),
                                                    DateTime.Parse(dt_next.Rows[0]["eventtime"].ToString()).ToString(fmServer.DateTimeFormat));
                            object res = cmd.ExecuteScalar();

                            if ((res != null) && (!string.IsNullOrEmpty(res.ToString())) && (int.Parse(res.ToString()) != 0))
                                was_next_alarm = false;
                            else
                            {
                                // The reading is added to the next alarm, which now begins
                                // earlier, so its start coordinate is moved back to this reading.
                                continueAlarm(ref conn, CoordId, EvTime, pr, al_next);
                                //обновим начало тревоги в fm_alarms
                                updateBeginAlarm(ref conn, CoordId, al_next);
                                was_next_alarm = true;
                            }
                        }

                        // This is reached when the priority matches neither neighbour or a break
                        // row separates each matching side.
                        if ((!was_prev_alarm) && (!was_next_alarm))
                            beginAndCloseAlarm(ref conn, Speed, CoordId, EvTime, pr);
                    }
                }
                //если тревог след нет, но тревога предыдущая есть
                else if ((dt_next.Rows.Count == 0) && (dt_prev.Rows.Count > 0))
                {

                    // With only a previous row, the same test as the previous side above applies,
                    // with the same zend adjustment.
                    bool was_prev_alarm = false;
                    long al_prev = long.Parse(dt_prev.Rows[0]["alarmid"].ToString());
                    da.SelectCommand.CommandText = string.Format("select * from fm_alarms where uid={0}", al_prev);
                    DataTable dt_prev_a = new DataTable();
                    da.Fill(dt_prev_a);
                    if (dt_prev_a.Rows.Count == 0)
                        return;
                    if ((int)pr == int.Parse(dt_prev_a.Rows[0]["priority"].ToString()))
                    {
                        //продолжаем тревогу в предыдущем событии
                        //и проверим между эти два событиями было ли событие
                        //приостановки тревоги ACOORDID
                        cmd.CommandText = string.Format(
                            "select count(uid) from fm_t{0} where eventtime>'{1}' and eventtime<'{2}' "+
                            "and coordtype like '1__'", ObjectIMEI,
                                                DateTime.Parse(dt_prev.Rows[0]["eventtime"].ToString()).ToString(fmServer.DateTimeFormat),
                                                EvTime.ToString(fmServer.DateTimeFormat));
                        object res = cmd.ExecuteScalar();

                        if ((res != null) && (!string.IsNullOrEmpty(res.ToString())) && (int.Parse(res.ToString()) != 0))
                            was_prev_alarm = false;
                        else
                        {

                            continueAlarm(ref conn, CoordId, EvTime, pr, al_prev);
                            long zz = 0;
                            if (dt_prev_a.Rows[0]["zend"] != null)
                                if (long.TryParse(dt_prev_a.Rows[0]["zend"].ToString(), out zz))
                                    if (zz != 0)
                                        closeAlarm(ref conn, CoordId, al_prev);
                            was_prev_alarm = true;
                        }
                    }

                    if (!was_prev_alarm)
                        beginAndCloseAlarm(ref conn, Speed, CoordId, EvTime, pr);

                }
                //если тревоги предыдущей нет, но тревога в следующем пакете есть
                else if ((dt_next.Rows.Count > 0) && (dt_prev.Rows.Count == 0))
                {
                    // With only a next row, the same test as the next side above applies; on a
                    // match the alarm's start moves back to this reading.
                    bool was_next_alarm = false;
                    long al_next = long.Parse(dt_next.Rows[0]["alarmid"].ToString());

                    da.SelectCommand.CommandText = string.Format("select * from fm_alarms where uid={0}", al_next);
                    DataTable dt_next_a = new DataTable();
                    da.Fill(dt_next_a);

                    if (dt_next_a.Rows.Count == 0)
                        return;

                    if ((int)pr == int.Parse(dt_next_a.Rows[0]["priority"].ToString()))
                    {
                        //добавляем начало тревоги в следущий пакет
                        //и проверим была ли возобновлена тревога между этими событиями
                        cmd.CommandText = string.Format(
                            "select count(uid) from fm_t{0} where eventtime>'{1}' "+
                            "and eventtime<'{2}' and coordtype like '1__'", ObjectIMEI,
                                                EvTime.ToString(fmServer.DateTimeFormat),
                                                DateTime.Parse(dt_next.Rows[0]["eventtime"].ToString()).ToString(fmServer.DateTimeFormat));
                        object res = cmd.ExecuteScalar();

                        if ((res != null) && (!string.IsNullOrEmpty(res.ToString())) && (int.Parse(res.ToString()) != 0))
                            was_next_alarm = false;
                        else
                        {

                            continueAlarm(ref conn, CoordId, EvTime, pr, al_next);
                            //обновим начало тревоги в fm_alarms
                            updateBeginAlarm(ref conn, CoordId, al_next);
                            was_next_alarm = true;
                        }
                    }

                    if (!was_next_alarm)
                        beginAndCloseAlarm(ref conn, Speed, CoordId, EvTime, pr);
                }
                else if ((dt_next.Rows.Count == 0) && (dt_prev.Rows.Count == 0))
                {
                    ///тревог нет ни в следующем ни в предыдущем
                    ///начинаем и заканчиваем тревогу
                    beginAndCloseAlarm(ref conn, Speed, CoordId, EvTime,pr);
                }

            }
            catch (Exception e)
            {
                fmServer.OnError(e);
            }
            finally
            {
                cmd = null;
                da = null;
            }

        }

        /// <summary>
        /// Appends one fm_a row that links a reading to an existing alarm id; fm_alarms itself is
        /// not touched.
        /// </summary>
        private void continueAlarm(ref MySql.Data.MySqlClient.MySqlConnection conn, long CoordId, DateTime EvTime, fmPriorityEnum pr, long alarm_id)
        {

            string query = "insert into fm_a{0} (alarmid,coordid,eventtime,sensorid) values({1},{2},'{3}',{4})";
            query = string.Format(query, ObjectIMEI, alarm_id, CoordId, EvTime.ToString(fmServer.DateTimeFormat), SensorId);
            MySql.Data.MySqlClient.MySqlCommand cmd = new MySql.Data.MySqlClient.MySqlCommand(query, conn);
            cmd.ExecuteNonQuery();

        }

        //Закрытие тревоги
        private void closeAlarm(ref MySql.Data.MySqlClient.MySqlConnection conn, long CoordId, long alarm_id)
        {
            // Sets the end coordinate (zend) of an alarm. It is used for split speed alarms and,
            // with parkAlarmId, for the parking alarm.
            string query = string.Format("update fm_alarms set zend={0} where uid={1}", CoordId, alarm_id);
            MySql.Data.MySqlClient.MySqlCommand cmd = new MySql.Data.MySqlClient.MySqlCommand(query, conn);
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Writes an alarm that starts and ends at CoordId, using TextOnAlarm rather than the text
        /// from getPriority, plus its single fm_a row.
        /// </summary>
        private void beginAndCloseAlarm(ref MySql.Data.MySqlClient.MySqlConnection conn, double Speed, long CoordId, DateTime EvTime, fmPriorityEnum pr)
        {

            string query = "insert into fm_alarms (objectid,aend,alarmtext,priority,flag,sensorid,zend) " +
                                   " values ({0},{1},@alarmtext,{2},{3},{4},{5})";
            query = string.Format(query, fmObjectId, CoordId, (int)pr, (int)fmAlarmTypeEnum.AT_Sensor, SensorId,CoordId);

            MySql.Data.MySqlClient.MySqlCommand cmd = new MySql.Data.MySqlClient.MySqlCommand(query, conn);
            cmd.Parameters.AddWithValue("@alarmtext", TextOnAlarm);
            cmd.ExecuteNonQuery();

            // LAST_INSERT_ID is tracked per connection in MySQL, so it runs on the same command
            // and connection right after the insert to get this alarm's uid.
            cmd.CommandText = "select LAST_INSERT_ID()";
            long alarm_id = Convert.ToInt64(cmd.ExecuteScalar());

            
            long sqlUid = alarm_id;
            
            query = "insert into fm_a{0} (alarmid,coordid,eventtime,sensorid) values({1},{2},'{3}',{4})";
            query = string.Format(query, ObjectIMEI, sqlUid, CoordId, EvTime.ToString(fmServer.DateTimeFormat), SensorId);
            cmd.CommandText = query;
            cmd.ExecuteNonQuery();
        }


        //создание тревоги и добавление в fm_a
        private void reopenAlarm(ref MySql.Data.MySqlClient.MySqlConnection conn, double Speed, long ACoordId, object ZCoordId,
                                 DateTime EvTime, fmPriorityEnum pr, string alarmText,long old_uid)
        {

            // Creates the alarm that takes over the later part of a split alarm. aend is ACoordId,
            // zend is copied only when ZCoordId parses as a number, and fm_a rows of old_uid after
            // EvTime are relinked to the new uid.
            string query = "";
            long zvalue = -1;
            bool int_ok = false;
            
            // The empty catch covers a null ZCoordId, whose ToString call throws. A DBNull becomes
            // an empty string and fails TryParse. In both cases the insert leaves out zend and the
            // new alarm is open.
            try
            {
                int_ok = long.TryParse(ZCoordId.ToString(), out zvalue);
            }
            catch
            {}
            
            if (int_ok)
            {
                query = "insert into fm_alarms (objectid,aend,alarmtext,priority,flag,sensorid,zend) " +
                                   " values ({0},{1},@alarmtext,{2},{3},{4},{5})";
                query = string.Format(query, fmObjectId, ACoordId, (int)pr, (int)fmAlarmTypeEnum.AT_Sensor, SensorId,zvalue);
            }
            else
            {
                query = "insert into fm_alarms (objectid,aend,alarmtext,priority,flag,sensorid) " +
                        " values ({0},{1},@alarmtext,{2},{3},{4})";
                query = string.Format(query, fmObjectId, ACoordId, (int)pr, (int)fmAlarmTypeEnum.AT_Sensor, SensorId);
            
            }

            MySql.Data.MySqlClient.MySqlCommand cmd = new MySql.Data.MySqlClient.MySqlCommand(query, conn);
            cmd.Parameters.AddWithValue("@alarmtext", alarmText);
            cmd.ExecuteNonQuery();

            cmd.CommandText = "select LAST_INSERT_ID()";
            long alarm_id = Convert.ToInt64(cmd.ExecuteScalar());
            long sqlUid = alarm_id;

            // Because the comparison is strict, rows at EvTime or earlier stay on the old alarm,
            // and only the later ones move.
            cmd.CommandText = string.Format("update fm_a{0} set alarmid={1} where alarmid={2} and eventtime>@evtime", ObjectIMEI, sqlUid, old_uid);
            cmd.Parameters.AddWithValue("@evtime", EvTime);
            cmd.ExecuteNonQuery();

        }

        //обновление тревоги начала - конец тревоги
        private void updateBeginAlarm(ref MySql.Data.MySqlClient.MySqlConnection conn, long CoordId, long alarm_id)
        {
                // Moves an alarm's start coordinate (aend) when a late reading joins the front of
                // the next alarm.
                string query = string.Format("update fm_alarms set aend={0} where uid={1}", CoordId, alarm_id);
                MySql.Data.MySqlClient.MySqlCommand cmd = new MySql.Data.MySqlClient.MySqlCommand(query, conn);
                cmd.ExecuteNonQuery();
        }
     

        /// <summary>
        /// Times stops in the readings it is given and keeps at most one parking alarm open.
        /// checkAlarm calls it only for live packets. Example: maxParkMinutes is 15 and the object
        /// stops at 12:00. A reading at 12:10 does nothing, 12:16 opens the alarm, and 12:20
        /// appends a point. A moving reading at 12:25 appends its point and closes the alarm at
        /// that coordinate.
        /// </summary>
        public void checkPark(ref MySql.Data.MySqlClient.MySqlConnection conn, double Speed, long CoordId, DateTime EvTime)
        {
            // A zero limit turns parking tracking off; the timer and flag are left untouched.
            if (maxParkMinutes == 0) return;

            if (Speed == 0)
            {
                // Later zero-speed readings keep the first start time, so the duration counts from
                // the beginning of the stop.
                if (startParkTime == DateTime.MinValue)
                    startParkTime = EvTime;
            }
            else
            {
                if (parkWasSend)
                {
                    contAlarm(ref conn, CoordId, EvTime);
                    closeAlarm(ref conn, CoordId, parkAlarmId);
                }
                    

                startParkTime = DateTime.MinValue;
                parkWasSend = false;
            }

            if (startParkTime == DateTime.MinValue) return;


            // The test is strict: a stop of exactly maxParkMinutes does not open the alarm.
            if ((EvTime - startParkTime).TotalMinutes > maxParkMinutes)
            {
                if (!parkWasSend)
                {
                    // The priority defaults to P_Information. If prior.cfg exists in the
                    // application startup folder, the integer on its first line replaces it. Any
                    // read or conversion error keeps the default.
                    fmPriorityEnum pr = fmPriorityEnum.P_Information;
                    try
                    {
                        if (System.IO.File.Exists(System.Windows.Forms.Application.StartupPath + "\\prior.cfg"))
                        {
                            string[] s = System.IO.File.ReadAllLines(System.Windows.Forms.Application.StartupPath + "\\prior.cfg");
                            if (s.Length>0)
                            {
                                int st = Convert.ToInt32(s[0]);
                                pr = (fmPriorityEnum)st;                            
                            }
                        }
                    }
                    catch
                    {}

                    begAlarm(ref conn, CoordId, EvTime, pr);
                    parkWasSend = true;
                }
                else
                {
                    contAlarm(ref conn, CoordId, EvTime);
                }
                
            }
            else
            {
                // Reached only while an alarm is open and the elapsed time is at or below the
                // limit. The alarm gets a point and is closed, but startParkTime is kept.
                if (parkWasSend)
                {
                    contAlarm(ref conn, CoordId, EvTime);
                    closeAlarm(ref conn, CoordId, parkAlarmId);
                    parkWasSend = false;
                }
            }


        }

        //Добавление тревоги
        private void begAlarm(ref MySql.Data.MySqlClient.MySqlConnection conn, long CoordId, DateTime EvTime, fmPriorityEnum pr)
        {

           // Opens the parking alarm without zend, which closeAlarm sets later. It stores the
           // parking text, built from maxParkMinutes, in the shared message field and uses it as
           // the alarm text.
           message = "Стоянка более " + maxParkMinutes.ToString() + " минут";
           //добавляем в fm_alarms пока без aend
           string query = "insert into fm_alarms (objectid,aend,alarmtext,priority,flag,sensorid) " +
                  " values ({0},{1},@alarmtext,{2},{3},{4})";
           query = string.Format(query, fmObjectId, CoordId, (int)pr, (int)fmAlarmTypeEnum.AT_Sensor, SensorId);
           MySql.Data.MySqlClient.MySqlCommand cmd = new MySql.Data.MySqlClient.MySqlCommand(query, conn);
           cmd.Parameters.AddWithValue("@alarmtext", message);
           cmd.ExecuteNonQuery();
           //запоминаем AlarmId вставленной записи
           cmd.CommandText = "select LAST_INSERT_ID()";
           long alarm_id = Convert.ToInt64(cmd.ExecuteScalar());
           //передаем в fm_a{imei} tablename - ссылку записи в fm_alarms для построения истории тревог
           query = "insert into fm_a{0} (alarmid,coordid,eventtime,sensorid) values({1},{2},'{3}',{4})";
           query = string.Format(query, ObjectIMEI, alarm_id, CoordId, EvTime.ToString(fmServer.DateTimeFormat), SensorId);
           cmd.CommandText = query;
           cmd.ExecuteNonQuery();

           // contAlarm and closeAlarm depend on this id. It keeps its last value after the alarm
           // closes, but checkPark only uses it while parkWasSend is true.
           parkAlarmId = alarm_id;
        }

        /// <summary>
        /// Appends a parking point to the alarm whose uid is in parkAlarmId.
        /// </summary>
        private void contAlarm(ref MySql.Data.MySqlClient.MySqlConnection conn, long CoordId, DateTime EvTime)
        {
            
            //добавляем в fm_a{imei} tablename - ссылку записи в fm_alarms для построения истории тревог
            string query = "insert into fm_a{0} (alarmid,coordid,eventtime,sensorid) values({1},{2},'{3}',{4})";
            query = string.Format(query, ObjectIMEI, parkAlarmId, CoordId, EvTime.ToString(fmServer.DateTimeFormat), SensorId);
            MySql.Data.MySqlClient.MySqlCommand cmd = new MySql.Data.MySqlClient.MySqlCommand(query, conn);
            cmd.ExecuteNonQuery();

        }


        /// <summary>
        /// Rebuilds speed alarm intervals in memory from a packet list, taking ATime and ZTime from
        /// packet times. Packets without GPS data or without GPS_valid state are skipped and do not
        /// change last_pr.
        /// </summary>
        public List<fmAlarms> getPostAlarms(List<Terminal_Paket> packets)
        {
            List<fmAlarms> alarms = new List<fmAlarms>();
            bool StartTripWasSend = false;
            fmAlarms ta = null;

            // last_pr is compared only while an interval is open, and by then a processed reading
            // has already set it, so this start value never decides a case.
            fmPriorityEnum last_pr = fmPriorityEnum.P_NotConnect;

            for (int i = 0; i < packets.Count; i++)
            {
                if (packets[i].GPSData == null) continue;

                if (packets[i].GPSData.State == GPSstate.GPS_valid)
                {

                    string msg = "";
                    fmPriorityEnum pr = Priority.getPriority(packets[i].GPSData.Speed, out msg);

                    if (msg == "")
                        msg = TextOnAlarm;


                    try
                    {

                        if (pr != fmPriorityEnum.P_Normal)
                        {

                            if (!StartTripWasSend)
                            {
                                ta = new fmAlarms();
                                ta.AlarmText = msg;
                                ta.ATime = packets[i].Time;
                                ta.Flag = fmAlarmTypeEnum.AT_Sensor;
                                ta.Priority = pr;
                                ta.SensorId = SensorId;
                                StartTripWasSend = true;
                            }
                            else
                            {
                                // A change of priority closes the current interval at this
                                // packet's time and opens the next one at the same time. Example:
                                // readings A at t1, A at t2, B at t3 and P_Normal at t4 give A
                                // from t1 to t3 and B from t3 to t4.
                                if (last_pr != pr)
                                {
                                    ta.ZTime = packets[i].Time;
                                    alarms.Add(ta);

                                    ta = new fmAlarms();
                                    ta.AlarmText = msg;
                                    ta.ATime = packets[i].Time;
                                    ta.Flag = fmAlarmTypeEnum.AT_Sensor;
                                    ta.Priority = pr;
                                    ta.SensorId = SensorId;
                                }
                                StartTripWasSend = true;

                            }

                        }
                        else if (StartTripWasSend)
                        {
                            ta.ZTime = packets[i].Time;
                            alarms.Add(ta);
                            StartTripWasSend = false;
                        }

                        last_pr = pr;
                    }
                    catch (Exception e)
                    {
                        // A packet whose processing throws is reported and skipped without
                        // updating last_pr.
                        fmServer.OnError(e);
                        continue;
                    }
                }

            } //for

            if (StartTripWasSend)
            {
                // An interval still open at the end is closed at the time of the last packet in
                // the list, even if that packet was skipped. An empty list returns no intervals.
                ta.ZTime = packets[packets.Count - 1].Time;

                alarms.Add(ta);
            }
            return alarms;
        }

    }
}
