/*
 * Tracks alarms for an external power sensor and writes them to the database. checkAlarm turns a
 * reading into a priority. For live packets it opens, continues, restarts or closes an alarm using
 * the state WasSend, LastPriority and LastCoordId. For other packets it calls checkBlackBoxAlarm,
 * which fits the late reading into the alarm history already stored. That history lives in
 * fm_alarms, where each alarm has aend and zend coordinate ids, and in a per-object table named
 * fm_a followed by ObjectIMEI, which holds one row per reading with its alarm id, coordinate and
 * time. The private helpers each run one insert or update on that history.
 */
using System;

using MySql.Data.MySqlClient;

namespace FM_Library
{
    /// <summary>
    /// Датчик внешнего напряжения
    /// </summary>
    [Serializable]
    public class fmExtPowerSensor : fmSensor
    {
        /// <summary>
        /// Конструктор по умолчанию
        /// </summary>
        public fmExtPowerSensor()
        {
            // Sensor type and SensorId are fixed here, so every instance writes its rows under the
            // same sensor id.
            Priority = new fmPriority();
            SensorType = fmSensorTypeEnum.ST_ExtPower;
            SensorId = 21;
        }

        /// <summary>
        /// Установка тревоги по датчику
        /// </summary>
        /// <param name="conn">Соединение к базе данных</param>
        /// <param name="Value">Значение датчика</param>
        /// <param name="CoordId">Идентификатор координаты</param>
        /// <param name="EvTime">Время события</param>
        /// <param name="pak_type">Тип пакета</param>
        /// <param name="power_on">Признак включенного зажигания</param>
        /// <returns>Приоритет тревоги</returns>
        public fmPriorityEnum checkAlarm(ref MySqlConnection conn, double Value, long CoordId, DateTime EvTime, 
            LanviNo.PaketType pak_type, bool power_on)
        {
            // getPriority also returns the message for that priority through the message field. An
            // empty message is replaced by TextOnAlarm, and message later becomes the alarm text
            // in beginAndCloseAlarm.
            fmPriorityEnum pr = Priority.getPriority(Value, out message);

            if (message == "")
                message = TextOnAlarm;

            try
            {
                // Only a non-normal priority opens or extends an alarm; a normal live reading can
                // only close one that was already sent.
                if (pr != fmPriorityEnum.P_Normal)
                {
                    // Packets other than PT_current are handled only against stored history.
                    // Returning here leaves LastPriority, WasSend and LastCoordId untouched, so
                    // late data does not disturb the live alarm state.
                    if (pak_type != LanviNo.PaketType.PT_current)
                    {
                        checkBlackBoxAlarm(ref conn, Value, CoordId, EvTime, pr);
                        return pr;
                    }

                    // When no alarm has been sent yet, one is started and its priority is
                    // remembered for the comparison below.
                    if (!WasSend)
                    {
                        beginAlarm(ref conn, Value, CoordId, EvTime, pr);
                        LastPriority = pr;
                    }
                    else
                    {
                        // A change of priority while an alarm is sent ends the old alarm and
                        // starts a new one at the same coordinate, for example when readings move
                        // from one non-normal priority to another.
                        if (LastPriority == pr)
                        {
                            continueAlarm(ref conn, Value, CoordId, EvTime, pr);
                        }
                        else
                        {
                            closeAlarm(ref conn, Value, CoordId, EvTime, pr);
                            beginAlarm(ref conn, Value, CoordId, EvTime, pr);
                        }

                        WasSend = true;
                    }

                    LastCoordId = CoordId;
                }
                else
                {
                    // A normal reading closes a sent alarm only when it comes from a live packet.
                    // A normal stored reading never changes anything.
                    if (WasSend && pak_type == LanviNo.PaketType.PT_current)
                    {
                        closeAlarm(ref conn, Value, CoordId, EvTime, pr);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged, and the computed priority is still returned.
                fmServer.OnError(ex);
            }

            return pr;
        }

        /// <summary>
        /// Проверка наличия записи о тревоге в таблице для углубленного анализа датчика с записью
        /// traces в "черном ящике". Прим. - в программе, отсылающей тревоги на сервер, отсутствует запись
        /// о начале/завершении тревоги по сенсору в таблице confirm_alarm
        /// </summary>
        /// <param name="conn">Соединение к базе данных</param>
        /// <param name="Speed">Скорость</param>
        /// <param name="CoordId">Координата</param>
        /// <param name="EvTime">Время события</param>
        /// <param name="pr">Приоритет</param>
        private void checkBlackBoxAlarm(ref MySqlConnection conn, double Speed, long CoordId, DateTime EvTime, 
            fmPriorityEnum pr)
        {
            // adap and cmd are reused for every query in this method. Each query is written into
            // the same command text before it runs.
            MySqlCommand cmd = new MySqlCommand("", conn);
            MySqlDataAdapter adap = new MySqlDataAdapter("", conn);

            try
            {
                // lastAlarm gets the earliest stored row of this sensor after EvTime, that is, the
                // next reading that belongs to some alarm.
                adap.SelectCommand.CommandText = string.Format("select * from fm_a{0} where eventtime>'{1}' and " +
                    "sensorid={2} order by eventtime asc limit 1",
                    this.ObjectIMEI, EvTime.ToString(fmServer.DateTimeFormat), this.SensorId);
                System.Data.DataTable lastAlarm = new System.Data.DataTable();
                adap.Fill(lastAlarm);

                // previousAlarm gets the latest row of this sensor before EvTime that is no older
                // than 14 days. An older alarm row is treated as absent.
                adap.SelectCommand.CommandText = string.Format("select * from fm_a{0} where eventtime<'{1}' and " +
                    "eventtime>'{3}' and sensorid={2} order by eventtime desc limit 1",
                    this.ObjectIMEI, EvTime.ToString(fmServer.DateTimeFormat), this.SensorId, 
                    EvTime.AddDays(-14).ToString(fmServer.DateTimeFormat));
                System.Data.DataTable previousAlarm = new System.Data.DataTable();
                adap.Fill(previousAlarm);

                //есть последующие и предыдущие тревоги
                if (lastAlarm.Rows.Count > 0 && previousAlarm.Rows.Count > 0)
                {
                    long uidPrevious = long.Parse(previousAlarm.Rows[0]["alarmid"].ToString());
                    long uidLast = long.Parse(lastAlarm.Rows[0]["alarmid"].ToString());

                    // Both neighbouring rows belong to one alarm, so EvTime falls inside that
                    // alarm's span.
                    if (uidPrevious == uidLast)
                    {
                        adap.SelectCommand.CommandText = string.Format("select * from fm_alarms where uid={0}",
                            uidPrevious);
                        System.Data.DataTable alarms = new System.Data.DataTable();
                        adap.Fill(alarms);

                        if (alarms.Rows.Count == 0)
                        {
                            return;
                        }

                        // With the same priority, the reading simply joins the alarm as one more
                        // fm_a row.
                        if ((int)pr == int.Parse(alarms.Rows[0]["priority"].ToString()))
                        {
                            continueAlarm(ref conn, CoordId, EvTime, pr, uidPrevious); //продолжаем
                        }
                        else
                        {
                            // A different priority splits the alarm in three. The old alarm is
                            // closed at the previous row's coordinate, and a one-point alarm holds
                            // this reading. reopenAlarm then creates a copy of the old alarm that
                            // starts at the next row's coordinate and keeps the old end, priority
                            // and text, and it moves the later rows to that copy. Example: alarm 5
                            // has rows at 09:00, 09:30, 10:30 and 11:00, and a reading arrives at
                            // 10:00. Alarm 5 then ends at the 09:30 coordinate, a new alarm covers
                            // 10:00, and another new alarm owns the 10:30 and 11:00 rows.
                            closeAlarm(ref conn, long.Parse(previousAlarm.Rows[0]["coordid"].ToString()), uidPrevious); //закрываем тревогу
                            beginAndCloseAlarm(ref conn, Speed, CoordId, EvTime, pr); //создаем новую тревогу с записью начала и конца
                            reopenAlarm(ref conn, Speed, long.Parse(lastAlarm.Rows[0]["coordid"].ToString()), alarms.Rows[0]["zend"], EvTime, 
                                (fmPriorityEnum)int.Parse(alarms.Rows[0]["priority"].ToString()), alarms.Rows[0]["alarmtext"].ToString(), uidLast); //создаем новую тревогу для последующих записей
                        }
                    }
                    else
                    {
                        // The neighbours belong to different alarms, and the reading may be
                        // attached to either, both or neither. leftLast records attaching to the
                        // earlier alarm and leftPrevious to the later one.
                        bool leftLast = false; //признак продолжения предыдущей тревоги
                        bool leftPrevious = false; //признак продолжения последующей тревоги

                        adap.SelectCommand.CommandText = string.Format("select * from fm_alarms where uid={0}",
                            uidPrevious);
                        System.Data.DataTable alarmsPrevious = new System.Data.DataTable();
                        adap.Fill(alarmsPrevious);

                        adap.SelectCommand.CommandText = string.Format("select * from fm_alarms where uid={0}",
                            uidLast);
                        System.Data.DataTable alarmsLast = new System.Data.DataTable();
                        adap.Fill(alarmsLast);

                        // If either alarm record is missing, nothing is written for this reading.
                        if (alarmsPrevious.Rows.Count == 0 || alarmsLast.Rows.Count == 0)
                        {
                            return;
                        }

                        if ((int)pr == int.Parse(alarmsPrevious.Rows[0]["priority"].ToString()))
                        {
                            // Counts rows in the per-object table named fm_t followed by
                            // ObjectIMEI that lie strictly between the earlier alarm row and
                            // EvTime. Any such row breaks continuity, so the reading is attached
                            // only when the count is zero or the result is empty.
                            cmd.CommandText = string.Format("select count(uid) from fm_t{0} where eventtime>'{1}' and " +
                            "eventtime<'{2}'", ObjectIMEI, DateTime.Parse(previousAlarm.Rows[0]["eventtime"].ToString()).
                            ToString(fmServer.DateTimeFormat), EvTime.ToString(fmServer.DateTimeFormat));
                            object res = cmd.ExecuteScalar();
                            if(res != null && !string.IsNullOrEmpty(res.ToString()) && int.Parse(res.ToString()) != 0)
                            {
                                leftLast = false;
                            }
                            else
                            {
                                continueAlarm(ref conn, CoordId, EvTime, pr, uidPrevious);

                                // A zend that is empty or DBNull fails to parse and leaves the
                                // alarm open. A nonzero zend is moved to this coordinate, so the
                                // earlier alarm now ends at the reading.
                                long aend = 0;
                                if (alarmsPrevious.Rows[0]["zend"] != null && 
                                    long.TryParse(alarmsPrevious.Rows[0]["zend"].ToString(), out aend))
                                {
                                    if (aend != 0)
                                        closeAlarm(ref conn, CoordId, uidPrevious);
                                }

                                leftLast = true;
                            }
                        }

                        if ((int)pr == int.Parse(alarmsLast.Rows[0]["priority"].ToString()))
                        {
                            // Runs the same gap check toward the later alarm, between EvTime and
                            // that alarm's first stored row. When there is no gap, the reading is
                            // added and the later alarm's start aend is moved back to this
                            // coordinate.
                            cmd.CommandText = string.Format("select count(uid) from fm_t{0} where eventtime>'{1}' and " +
                            "eventtime<'{2}'", ObjectIMEI, EvTime.ToString(fmServer.DateTimeFormat),
                            DateTime.Parse(lastAlarm.Rows[0]["eventtime"].ToString()).ToString(fmServer.DateTimeFormat));
                            object res = cmd.ExecuteScalar();
                            if (res != null && !string.IsNullOrEmpty(res.ToString()) && int.Parse(res.ToString()) != 0)
                            {
                                leftPrevious = false;
                            }
                            else
                            {
                                continueAlarm(ref conn, CoordId, EvTime, pr, uidLast);
                                updateBeginAlarm(ref conn, CoordId, uidLast);
                                leftPrevious = true;
                            }
                        }
                        
                        // A reading joined to neither neighbour becomes an alarm of its own, with
                        // start and end at CoordId.
                        if (!leftLast && !leftPrevious)
                        {
                            beginAndCloseAlarm(ref conn, Speed, CoordId, EvTime, pr);
                        }
                    }
                }
                //последующих тревог нет
                else if (lastAlarm.Rows.Count == 0 && previousAlarm.Rows.Count > 0)
                {
                    // Only an earlier alarm exists. The same priority and gap checks as for the
                    // earlier side above decide whether the reading joins it; otherwise a
                    // one-point alarm is created.
                    bool left = false;

                    long uidPrevious = long.Parse(previousAlarm.Rows[0]["alarmid"].ToString());
                    adap.SelectCommand.CommandText = string.Format("select * from fm_alarms where uid={0}",
                        uidPrevious);
                    System.Data.DataTable alarms = new System.Data.DataTable();
                    adap.Fill(alarms);

                    if (alarms.Rows.Count == 0)
                    {
                        return;
                    }

                    if ((int)pr == int.Parse(alarms.Rows[0]["priority"].ToString()))
                    {
                        cmd.CommandText = string.Format("select count(uid) from fm_t{0} where eventtime>'{1}' and " +
                            "eventtime<'{2}'", ObjectIMEI, DateTime.Parse(previousAlarm.Rows[0]["eventtime"].ToString()).
                            ToString(fmServer.DateTimeFormat), EvTime.ToString(fmServer.DateTimeFormat));
                        object res = cmd.ExecuteScalar();
                        if (res != null && !string.IsNullOrEmpty(res.ToString()) && int.Parse(res.ToString()) != 0)
                        {
                            left = false;
                        }
                        else
                        {
                            continueAlarm(ref conn, CoordId, EvTime, pr, uidPrevious);

                            long aend = 0;
                            if (alarms.Rows[0]["zend"] != null &&
                                long.TryParse(alarms.Rows[0]["zend"].ToString(), out aend))
                            {
                                if (aend != 0)
                                    closeAlarm(ref conn, CoordId, uidPrevious);
                            }

                            left = true;
                        }
                    }

                    if (!left)
                    {
                        beginAndCloseAlarm(ref conn, Speed, CoordId, EvTime, pr);
                    }
                }
                //только последующие тревоги
                else if (lastAlarm.Rows.Count > 0 && previousAlarm.Rows.Count == 0)
                {
                    // Only a later alarm exists. The reading is added in front of it when the
                    // priority matches and no fm_t row lies between them; otherwise a one-point
                    // alarm is created.
                    bool left = false;

                    long uidLast = long.Parse(lastAlarm.Rows[0]["alarmid"].ToString());
                    adap.SelectCommand.CommandText = string.Format("select * from fm_alarms where uid={0}",
                        uidLast);
                    System.Data.DataTable alarms = new System.Data.DataTable();
                    adap.Fill(alarms);

                    if (alarms.Rows.Count == 0)
                    {
                        return;
                    }

                    if ((int)pr == int.Parse(alarms.Rows[0]["priority"].ToString()))
                    {
                        cmd.CommandText = string.Format("select count(uid) from fm_t{0} where eventtime>'{1}' and " +
                            "eventtime<'{2}'", ObjectIMEI, EvTime.ToString(fmServer.DateTimeFormat),
                            DateTime.Parse(lastAlarm.Rows[0]["eventtime"].ToString()).ToString(fmServer.DateTimeFormat));
                        object res = cmd.ExecuteScalar();
                        if (res != null && !string.IsNullOrEmpty(res.ToString()) && int.Parse(res.ToString()) != 0)
                        {
                            left = false;
                        }
                        else
                        {
                            continueAlarm(ref conn, CoordId, EvTime, pr, uidLast);
                            updateBeginAlarm(ref conn, CoordId, uidLast);
                            left = true;
                        }
                    }

                    if (!left)
                    {
                        beginAndCloseAlarm(ref conn, Speed, CoordId, EvTime, pr);
                    }
                }
                //предыдущих и последующих тревог нет
                else if (lastAlarm.Rows.Count == 0 && previousAlarm.Rows.Count == 0)
                {
                    // With no stored neighbours in range, the reading becomes a one-point alarm.
                    beginAndCloseAlarm(ref conn, Speed, CoordId, EvTime, pr);
                }
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
            }
            finally
            {
                cmd = null;
                adap = null;
            }
        }

        /// <summary>
        /// Констатация тревоги
        /// </summary>
        /// <param name="conn">Соединение</param>
        /// <param name="CoordId">Координата</param>
        /// <param name="EvTime">Время события</param>
        /// <param name="pr">Приоритет</param>
        /// <param name="alarm_id">Идентификатор тревоги</param>
        private void continueAlarm(ref MySqlConnection conn, long CoordId, DateTime EvTime, fmPriorityEnum pr, 
            long alarm_id)
        {
            // Adds one reading row to this object's fm_a table under an existing alarm id, opening
            // the connection if it is closed. The five-argument continueAlarm called from
            // checkAlarm is a different method.
            string cmd_text = @"insert into fm_a{0} (alarmid,coordid,eventtime,sensorid) values({1},{2},'{3}',{4})";
            string sql_ins = string.Format(cmd_text, ObjectIMEI, alarm_id, CoordId,
                EvTime.ToString(fmServer.DateTimeFormat), SensorId);

            MySqlCommand mcInsert = new MySqlCommand(sql_ins, conn);
            if (conn.State == System.Data.ConnectionState.Closed) conn.Open();
            mcInsert.ExecuteNonQuery();
        }

        /// <summary>
        /// Закрытие тревоги
        /// </summary>
        /// <param name="conn">Соединение</param>
        /// <param name="CoordId">Координата</param>
        /// <param name="alarm_id">Идентификатор тревоги</param>
        private void closeAlarm(ref MySqlConnection conn, long CoordId, long alarm_id)
        {
            // Sets only zend, the end coordinate id, of the given alarm. The fm_a rows are not
            // touched.
            string sql = string.Format("update fm_alarms set zend={0} where uid={1}", CoordId, alarm_id);
            MySqlCommand mc = new MySqlCommand(sql, conn);
            if (conn.State == System.Data.ConnectionState.Closed) conn.Open();
            mc.ExecuteNonQuery();
        }

        /// <summary>
        /// Начал и закончил тревогу
        /// </summary>
        /// <param name="conn">Соединение</param>
        /// <param name="Speed">Скорость</param>
        /// <param name="CoordId">Координата</param>
        /// <param name="EvTime">Время события</param>
        /// <param name="pr">Приоритет</param>
        private void beginAndCloseAlarm(ref MySqlConnection conn, double Speed, long CoordId, DateTime EvTime, 
            fmPriorityEnum pr)
        {
            // aend and zend are both CoordId, so the alarm starts and ends at this reading. Its
            // flag is AT_Sensor and its text is the current message.
            string sql = @"insert into fm_alarms (objectid,aend,alarmtext,priority,flag,sensorid,zend) values " +
                "({0},{1},@alarmtext,{2},{3},{4},{5})";
            string sql_ins = string.Format(sql, this.fmObjectId, CoordId, (int)pr,
                (int)fmAlarmTypeEnum.AT_Sensor, this.SensorId, CoordId);

            MySqlCommand mcInsert = new MySqlCommand(sql_ins, conn);
            mcInsert.Parameters.AddWithValue("@alarmtext", message);
            if (conn.State == System.Data.ConnectionState.Closed) conn.Open();
            mcInsert.ExecuteNonQuery();
            // LAST_INSERT_ID on the same connection returns the uid of the alarm just inserted,
            // which the fm_a row below references.
            mcInsert.CommandText = "select LAST_INSERT_ID()";
            long lastUid = Convert.ToInt64(mcInsert.ExecuteScalar());

            string cmd_text = @"insert into fm_a{0} (alarmid,coordid,eventtime,sensorid) values({1},{2},'{3}',{4})";
            sql_ins = string.Format(cmd_text, ObjectIMEI, lastUid, CoordId, EvTime.ToString(fmServer.DateTimeFormat),
                this.SensorId);

            mcInsert.CommandText = sql_ins;
            mcInsert.ExecuteNonQuery();
        }

        /// <summary>
        /// Переоткрытие тревоги
        /// </summary>
        /// <param name="conn"></param>
        /// <param name="Speed"></param>
        /// <param name="ACoordId"></param>
        /// <param name="ZCoordId"></param>
        /// <param name="EvTime"></param>
        /// <param name="pr"></param>
        /// <param name="alarmText"></param>
        /// <param name="old_uid"></param>
        private void reopenAlarm(ref MySqlConnection conn, double Speed, long ACoordId, object ZCoordId, DateTime EvTime, 
            fmPriorityEnum pr, string alarmText, long old_uid)
        {
            string sql = "";

            // A non-empty ZCoordId carries over the old alarm's end. A null or DBNull value, whose
            // text is empty, leaves zend out, so the new alarm stays open.
            if (ZCoordId != null && ZCoordId.ToString().Length > 0)
            {
                sql = @"insert into fm_alarms (objectid,aend,alarmtext,priority,flag,sensorid,zend) values " +
                "({0},{1},@alarmtext,{2},{3},{4},{5})";

                sql = string.Format(sql, this.fmObjectId, ACoordId, (int)pr,
                    (int)fmAlarmTypeEnum.AT_Sensor, this.SensorId, ZCoordId);
            }
            else
            {
                sql = @"insert into fm_alarms (objectid,aend,alarmtext,priority,flag,sensorid) values " +
                "({0},{1},@alarmtext,{2},{3},{4})";

                sql = string.Format(sql, this.fmObjectId, ACoordId, (int)pr,
                    (int)fmAlarmTypeEnum.AT_Sensor, this.SensorId);
            }

            MySqlCommand mcInsert = new MySqlCommand(sql, conn);
            mcInsert.Parameters.AddWithValue("@alarmtext", alarmText);
            if (conn.State == System.Data.ConnectionState.Closed) conn.Open();
            mcInsert.ExecuteNonQuery();
            mcInsert.CommandText = "select LAST_INSERT_ID()";
            long lastUid = Convert.ToInt64(mcInsert.ExecuteScalar());

            // Rows of the old alarm strictly after EvTime are moved to the new uid. Rows at or
            // before EvTime stay with the old alarm, and the one-point alarm's own row already has
            // a different id.
            string cmd_text = @"update fm_a{0} set alarmid={1} where alarmid={2} and eventtime>@evtime";
            mcInsert.CommandText = string.Format(cmd_text, ObjectIMEI, lastUid, old_uid);
            mcInsert.Parameters.AddWithValue("@evtime", EvTime);
            mcInsert.ExecuteNonQuery();
        }

        /// <summary>
        /// Обновление начала тревоги
        /// </summary>
        /// <param name="conn">Соединение</param>
        /// <param name="CoordId">Координата</param>
        /// <param name="alarm_id">Идентификатор</param>
        private void updateBeginAlarm(ref MySqlConnection conn, long CoordId, long alarm_id)
        {
            // Moves the alarm's start coordinate aend. This is used when a reading is attached in
            // front of a later alarm.
            string sql = string.Format("update fm_alarms set aend={0} where uid={1}", CoordId, alarm_id);
            MySqlCommand mc = new MySqlCommand(sql, conn);
            if (conn.State == System.Data.ConnectionState.Closed) conn.Open();
            mc.ExecuteNonQuery();
        }   
    }
}
