namespace FM_Library
{
    using System;
    using System.Data;
    using MySql.Data.MySqlClient;
    using System.Xml.Serialization;
    using System.Collections.Generic;

    /* --------------   Класс "Navitech" устройства   -------------- */
    [Serializable]
    public class fmNaviTechB2 : fmObject
    {
        public fmNaviTechB2()
            : base()
        {
            ClassType = fmObjectClassEnum.OC_NaviTechB2;
            Commands = new List<fmCommand>();
            Sensors = new List<fmSensor>();
        }
        ///////////////////////////////////////////
        public override bool loadObject(ref MySqlConnection conn) { return base.loadObject(ref conn); }
        ///////////////////////////////////////////
        public override string saveObject()
        {
            string sRet = null;

            MySqlConnection Connection = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                sRet = base.saveObject();
                if (!string.IsNullOrEmpty(sRet))
                {
                    return sRet;
                }

                Connection.Open();
                string sSQL = "";
                MySqlCommand myCommand = new MySqlCommand(sSQL, Connection);

                myCommand.CommandText = string.Format("insert into listener_table (objectid,imei,password,obj_type,obj_name) values({0},@imei,'{1}','{2}',@obj_name)",
                    Uid, "", "NaviTech2B");
                myCommand.Parameters.AddWithValue("@imei", IMEI);
                myCommand.Parameters.AddWithValue("@obj_name", fmTranslitter.getTranslit(Name));
                myCommand.ExecuteNonQuery();

                fm1CServerConfiguration oCfg = new fm1CServerConfiguration();
                if (oCfg.loadConfig() && oCfg.use1C)
                {
                    // The 1C row is written over its own connection, made from the 1C settings.
                    using (MySqlConnection conn1C = new MySqlConnection(oCfg.getConnString()))
                    {
                        conn1C.Open();
                        myCommand.Connection = conn1C;

                        myCommand.Parameters.Clear();
                        myCommand.CommandText = string.Format("insert into fm_1c_object (id,imei,obj_type,name) values({1},@imei,'{0}',@name)", "NaviTech2B", Uid);
                        myCommand.Parameters.AddWithValue("@imei", IMEI);
                        myCommand.Parameters.AddWithValue("@name", Name);
                        myCommand.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
                sRet = e.Message;
            }
            finally
            {
                Connection.Close();
            }

            return sRet;
        }
        ///////////////////////////////////////////
        public override string updateObject(ref MySqlConnection conn) { return base.updateObject(ref conn); }
        ///////////////////////////////////////////
        public override string deleteObject()
        {
            return base.deleteObject();
        }
    }

    /*------------   класс для работы с датчиком целостности мотора   ----------*/
    [Serializable]
    public class fmMotoSensorClass : fmSensor
    {
        public fmMotoSensorClass() : base() 
        { 
            Priority = new fmPriority();

            SensorType = fmSensorTypeEnum.ST_MotorWatch;
        }
        ///////////////////////////////////////
        public fmPriorityEnum checkAlarm(ref MySqlConnection conn, double Value, long CoordId, DateTime EvTime, LanviNo.PaketType pak_type, bool power_on)
        {
            fmPriorityEnum p = Priority.getPriority(Value,out message);
            // An empty message from the priority check falls back to TextOnAlarm, and this text is
            // what a black-box alarm gets as its alarmtext.
            if (message == "") message = TextOnAlarm;

            try 
            {
                // если необходимо сформировать "оповещение" тревоги
                if (p != fmPriorityEnum.P_Normal)
                {
                    if (pak_type != LanviNo.PaketType.PT_current)
                    {
                        //передача данный из "чёрного ящика" - оповещения отдельно обрабатываем
                        checkBlackBoxAlarm(ref conn, Value, CoordId, EvTime, p);

                        return p;
                    }

                    // First non-normal reading while no alarm is open starts a new alarm; WasSend
                    // is not set here, so the next reading still takes this branch unless
                    // beginAlarm sets it.
                    if(!WasSend)
                    {
                        base.beginAlarm(ref conn, Value, CoordId, EvTime, p);
                        LastPriority = p;
                    }
                    else
                    {
                        // Same priority as before extends the open alarm; a change of priority
                        // closes it and opens a new one, so each alarm row keeps a single
                        // priority.
                        if (LastPriority == p)
                        {
                            base.continueAlarm(ref conn, Value, CoordId, EvTime, p);
                        }
                        else
                        {
                            base.closeAlarm(ref conn, Value, CoordId, EvTime, p);
                            base.beginAlarm(ref conn, Value, CoordId, EvTime, p);
                        }

                        WasSend = true;
                    }
                    LastCoordId = CoordId;
                }
                // если необходимо закрыть тревогу
                else if (WasSend && pak_type == LanviNo.PaketType.PT_current)
                    base.closeAlarm(ref conn, Value, CoordId, EvTime, p);

                // LastPriority is updated even when the alarm calls throw, because the catch sits
                // outside this assignment's path only for the failing call.
                if (pak_type == LanviNo.PaketType.PT_current)
                    LastPriority = p;
            }
            catch (Exception ex) { fmServer.OnError(ex); }
            
            return p;
        }
        ///////////////////////////////////////
        private void checkBlackBoxAlarm(ref MySqlConnection conn, double Speed, long CoordId, DateTime EvTime, fmPriorityEnum pr)
        {
            MySqlCommand myCommand = new MySqlCommand("", conn);
            MySqlDataAdapter Mda = new MySqlDataAdapter("", conn);
            try
            {
                //получаем первое оповещение, которое произошло после переданного события
                string strSQL = string.Format("select * from fm_a{0} where eventtime>'{1}' and sensorid={2} order by eventtime asc limit 1",
                    ObjectIMEI, EvTime.ToString(fmServer.DateTimeFormat), SensorId);
                //А в том случае, если событие правое к этому оповещению надо перезаписать тревогу в соответствии со временем события
                Mda.SelectCommand.CommandText = strSQL;
                DataTable t_next = new DataTable();
                Mda.Fill(t_next);

                //получаем последнее оповещение, которое произошло до переданного события
                Mda.SelectCommand.CommandText = string.Format("select * from fm_a{0} where eventtime<'{1}' and eventtime>'{3}' and sensorid={2} order by eventtime desc limit 1",
                    ObjectIMEI, EvTime.ToString(fmServer.DateTimeFormat), SensorId, EvTime.AddDays(-14).ToString(fmServer.DateTimeFormat));
                DataTable t_prev = new DataTable();
                Mda.Fill(t_prev);

                //если обнаружены и левые и правые тревоги
                if (t_next.Rows.Count > 0 && t_prev.Rows.Count > 0)
                {
                    //исходим из того, что убираем дату из общего подтекста и ищем если на момент оповещения уже был ТРУ или ФОЛС
                    //1. если идентификаторы тревоги правого и левого события одинаковы
                    long alarm_id_prev = long.Parse(t_prev.Rows[0]["alarmid"].ToString());
                    long alarm_id_next = long.Parse(t_next.Rows[0]["alarmid"].ToString());
                    if(alarm_id_prev == alarm_id_next)
                    {
                        //1.1 если приоритет события совпадает с приоритетом тревоги
                        Mda.SelectCommand.CommandText = string.Format("select * from fm_alarms where uid={0}", alarm_id_prev);
                        DataTable d = new DataTable();
                        Mda.Fill(d);
                        if (d.Rows.Count == 0)
                            return;

                        // Same priority as the enclosing alarm: the event simply joins it.
                        if ((int)pr == int.Parse(d.Rows[0]["priority"].ToString()))
                        {
                            //добавляем к массиву оповещений оповещение с тем же идентификатором тревоги
                            continueAlarm(ref conn, CoordId, EvTime, pr, alarm_id_prev);
                        }
                        //1.2 если отличаются
                        else
                        {
                            //закрываем тревогу по левому событию
                            closeAlarm(ref conn, long.Parse(t_prev.Rows[0]["coordid"].ToString()), alarm_id_prev);
                            //создаём и закрываем тревогу по текущему события
                            beginAndCloseAlarm(ref conn, Speed, CoordId, EvTime,pr);
                            //исправляем начало тревоги по правому событию на текущее с сохранением всех остальных полей
                            reopenAlarm(ref conn, Speed, long.Parse(t_next.Rows[0]["coordid"].ToString()), 
                                d.Rows[0]["zend"], EvTime, (fmPriorityEnum)int.Parse(d.Rows[0]["priority"].ToString()), d.Rows[0]["alarmtext"].ToString(),
                                alarm_id_next);
                        }
                    }
                    //2. в противном случае
                    else
                    {
                        bool right_alr = false;
                        bool left_alr = false;
                        //2.1 если приоритет события совпадает с приоритетом тревоги левого события
                        Mda.SelectCommand.CommandText = string.Format("select * from fm_alarms where uid={0}", alarm_id_prev);
                        DataTable left_a = new DataTable();
                        Mda.Fill(left_a);

                        Mda.SelectCommand.CommandText = string.Format("select * from fm_alarms where uid={0}", alarm_id_next);
                        DataTable right_a = new DataTable();
                        Mda.Fill(right_a);

                        if (left_a.Rows.Count == 0 || right_a.Rows.Count == 0)
                            return;

                        if ((int)pr == int.Parse(left_a.Rows[0]["priority"].ToString()))
                        {
                            //1.1.1 проверяем, были ли оповещения с соответствующим приоритетом в периоде между оповещением и текущим событием
                            myCommand.CommandText = string.Format("select count(uid) from fm_t{0} where eventtime>'{1}' and eventtime<'{2}'", 
                                ObjectIMEI, DateTime.Parse(t_prev.Rows[0]["eventtime"].ToString()).ToString(fmServer.DateTimeFormat), EvTime.ToString(fmServer.DateTimeFormat));
                            object ret = myCommand.ExecuteScalar();
                            if (ret != null && !string.IsNullOrEmpty(ret.ToString()) && int.Parse(ret.ToString()) != 0)
                                left_alr = false;
                            else
                            {
                                //1.1.1.1 если да - добавляем к предыдущей тревоге текущее событие
                                //если ещё и левая тревога не была изначально закрыта, то делаем это
                                continueAlarm(ref conn, CoordId, EvTime, pr, alarm_id_prev);
                                long zend = 0;
                                // A zend that parses to a non-zero value marks the earlier alarm
                                // as already closed, so its end is moved to this event.
                                if (left_a.Rows[0]["zend"] != null && long.TryParse(left_a.Rows[0]["zend"].ToString(), out zend))
                                {
                                    if (zend != 0)
                                        closeAlarm(ref conn, CoordId, alarm_id_prev);
                                }

                                left_alr = true;
                            }                                
                        }

                        //2.2 если приоритет события совпадает с приоритетом тревоги правого события
                        if ((int)pr == int.Parse(right_a.Rows[0]["priority"].ToString()))
                        {
                            //1.1.2 проверяем, были ли оповещения с соответствующим приоритетом в периоде между текущим событием и правым
                            myCommand.CommandText = string.Format("select count(uid) from fm_t{0} where eventtime>'{1}' and eventtime<'{2}'",
                                ObjectIMEI, EvTime.ToString(fmServer.DateTimeFormat), DateTime.Parse(t_next.Rows[0]["eventtime"].ToString()).ToString(fmServer.DateTimeFormat));
                            object ret = myCommand.ExecuteScalar();
                            if (ret != null && !string.IsNullOrEmpty(ret.ToString()) && int.Parse(ret.ToString()) != 0)
                                right_alr = false;
                            else
                            {
                                //1.1.2.1 если да - добавляем к будущей тревоге текущее событие
                                continueAlarm(ref conn, CoordId, EvTime, pr, alarm_id_next);
                                //сдвиг левой границы тревоги
                                updateBeginAlarm(ref conn, CoordId, alarm_id_next);

                                right_alr = true;
                            }
                        }

                        // If the event joined neither neighbour, it becomes a one-point alarm that
                        // opens and closes at the same coordinate.
                        if (!left_alr && !right_alr)
                        {
                            beginAndCloseAlarm(ref conn, Speed, CoordId, EvTime, pr);
                        }                          
                    }
                }
                //если обнаружены только левые тревоги
                else if (t_next.Rows.Count == 0 && t_prev.Rows.Count > 0)
                {
                    //исходим из того, что убираем дату из общего подтекста и ищем если на момент оповещения уже был ТРУ или ФОЛС
                    bool left_alr = false;
                    //1.1 если приоритет события совпадает с приоритетом тревоги левого события
                    long alarm_id_prev = long.Parse(t_prev.Rows[0]["alarmid"].ToString());
                    Mda.SelectCommand.CommandText = string.Format("select * from fm_alarms where uid={0}", alarm_id_prev);
                    DataTable left_a = new DataTable();
                    Mda.Fill(left_a);
                    if (left_a.Rows.Count == 0)
                        return;

                    if ((int)pr == int.Parse(left_a.Rows[0]["priority"].ToString()))
                    {
                        //1.1.1 проверяем, были ли оповещения с соответствующим приоритетом в периоде между оповещением и текущим событием
                        myCommand.CommandText = string.Format("select count(uid) from fm_t{0} where eventtime>'{1}' and eventtime<'{2}'",
                            ObjectIMEI, DateTime.Parse(t_prev.Rows[0]["eventtime"].ToString()).ToString(fmServer.DateTimeFormat), EvTime.ToString(fmServer.DateTimeFormat));
                        object ret = myCommand.ExecuteScalar();
                        if (ret != null && !string.IsNullOrEmpty(ret.ToString()) && int.Parse(ret.ToString()) != 0)
                            left_alr = false;
                        else
                        {
                            //1.1.1.1 если да - добавляем к предыдущей тревоге текущее событие
                            //если ещё и левая тревога не была изначально закрыта, то делаем это
                            continueAlarm(ref conn, CoordId, EvTime, pr, alarm_id_prev);
                            long zend = 0;
                            if (left_a.Rows[0]["zend"] != null && long.TryParse(left_a.Rows[0]["zend"].ToString(), out zend))
                            {
                                if (zend != 0)
                                    closeAlarm(ref conn, CoordId, alarm_id_prev);
                            }

                            left_alr = true;
                        }
                    }

                    if (!left_alr)
                    {
                        beginAndCloseAlarm(ref conn, Speed, CoordId, EvTime, pr);
                    }  
                }
                //если обнаружены только правые тревоги
                else if (t_next.Rows.Count > 0 && t_prev.Rows.Count == 0)
                {
                    //исходим из того, что убираем дату из общего подтекста и ищем если на момент оповещения уже был ТРУ или ФОЛС
                    bool right_alr = false;
                    long alarm_id_next = long.Parse(t_next.Rows[0]["alarmid"].ToString());
                    Mda.SelectCommand.CommandText = string.Format("select * from fm_alarms where uid={0}", alarm_id_next);
                    DataTable right_a = new DataTable();
                    Mda.Fill(right_a);
                    if (right_a.Rows.Count == 0)
                        return;

                    //2.2 если приоритет события совпадает с приоритетом тревоги правого события
                    if ((int)pr == int.Parse(right_a.Rows[0]["priority"].ToString()))
                    {
                        //1.1.2 проверяем, были ли оповещения с соответствующим приоритетом в периоде между текущим событием и правым
                        myCommand.CommandText = string.Format("select count(uid) from fm_t{0} where eventtime>'{1}' and eventtime<'{2}'",
                            ObjectIMEI, EvTime.ToString(fmServer.DateTimeFormat), DateTime.Parse(t_next.Rows[0]["eventtime"].ToString()).ToString(fmServer.DateTimeFormat));
                        object ret = myCommand.ExecuteScalar();
                        if (ret != null && !string.IsNullOrEmpty(ret.ToString()) && int.Parse(ret.ToString()) != 0)
                            right_alr = false;
                        else
                        {
                            //1.1.2.1 если да - добавляем к будущей тревоге текущее событие
                            continueAlarm(ref conn, CoordId, EvTime, pr, alarm_id_next);
                            //сдвиг левой границы тревоги
                            updateBeginAlarm(ref conn, CoordId, alarm_id_next);

                            right_alr = true;
                        }
                    }

                    if (!right_alr)
                    {
                        beginAndCloseAlarm(ref conn, Speed, CoordId, EvTime, pr);
                    }  
                }
                //если обнаружены только текущее "событие" не существует последующих или предыдущих тревог
                else if (t_next.Rows.Count == 0 && t_prev.Rows.Count == 0)
                {
                    beginAndCloseAlarm(ref conn, Speed, CoordId, EvTime, pr);
                }
            }
            catch (Exception ex)
            { 
                fmServer.OnError(ex);
            }
            finally
            {
                myCommand = null;
                Mda = null;
            }
        }
        #region вспомогательные функции для оповещений из чёрного ящика
        ///////////////////////////////////////
        /// <summary>
        /// продолжение тревоги синхронно или асинхронно по времени относительно записанного ранее идентификатора тревоги.
        /// использовать только для данных из "чёрного ящика"
        /// В том случае, если альтернативных оповещений не обнаружено
        /// </summary>
        /// <param name="conn"></param>
        /// <param name="CoordId"></param>
        /// <param name="EvTime"></param>
        private void continueAlarm(ref MySqlConnection conn, long CoordId, DateTime EvTime, fmPriorityEnum pr, long alarm_id)
        {
            string sqlstr = "insert into fm_a{0} (alarmid,coordid,eventtime,sensorid) values({1},{2},'{3}',{4})";
            string s = string.Format(sqlstr, ObjectIMEI, alarm_id, CoordId, EvTime.ToString(fmServer.DateTimeFormat), SensorId);
            MySqlCommand comm = new MySqlCommand(s, conn);
            if (conn.State == ConnectionState.Closed)
                conn.Open();
            comm.ExecuteNonQuery();
        }
        ///////////////////////////////////////
        /// <summary>
        /// закрытие тревоги
        /// </summary>
        /// <param name="conn"></param>
        /// <param name="CoordId"></param>
        /// <param name="alarm_id"></param>
        private void closeAlarm(ref MySqlConnection conn, long CoordId, long alarm_id)
        {
            string st = string.Format("update fm_alarms set zend={0} where uid={1}", CoordId, alarm_id);
            MySqlCommand comm = new MySqlCommand(st, conn);
            if (conn.State == ConnectionState.Closed)
                conn.Open();
            comm.ExecuteNonQuery();
        }
        ///////////////////////////////////////
        /// <summary>
        /// создание и закрытие тревоги 
        /// использовать только для данных из "чёрного ящика"
        /// В том случае, если альтернативных оповещений не обнаружено
        /// </summary>
        /// <param name="conn"></param>
        /// <param name="Speed"></param>
        /// <param name="CoordId"></param>
        /// <param name="EvTime"></param>
        /// <param name="pr"></param>
        private void beginAndCloseAlarm(ref MySqlConnection conn, double Speed, long CoordId, DateTime EvTime, fmPriorityEnum pr)
        {
            string stx = "insert into fm_alarms (objectid,aend,alarmtext,priority,flag,sensorid,zend) values ({0},{1},@alarmtext,{2},{3},{4},{5})";
            string st = string.Format(stx,
                                fmObjectId,
                                CoordId,
                                (int)pr,
                                (int)fmAlarmTypeEnum.AT_Sensor,
                                SensorId,
                                CoordId);

            MySqlCommand comm = new MySqlCommand(st, conn);
            comm.Parameters.AddWithValue("@alarmtext", message);
            if (conn.State == ConnectionState.Closed)
                conn.Open();
            comm.ExecuteNonQuery();

            comm.CommandText = "select LAST_INSERT_ID()";

            long unique_id = Convert.ToInt64(comm.ExecuteScalar());

            string sqlstr = "insert into fm_a{0} (alarmid,coordid,eventtime,sensorid) values({1},{2},'{3}',{4})";
            string s = string.Format(sqlstr, ObjectIMEI, unique_id, CoordId, EvTime.ToString(fmServer.DateTimeFormat), SensorId);
            comm.CommandText = s;
            comm.ExecuteNonQuery();
        }
        ///////////////////////////////////////
        /// <summary>
        /// вынуждено пересоздаём тревогу при неправильном следовании событий анализируемого датчика
        /// </summary>
        /// <param name="conn"></param>
        /// <param name="Speed"></param>
        /// <param name="ACoordId"></param>
        /// <param name="ZCoordId"></param>
        /// <param name="EvTime"></param>
        /// <param name="pr"></param>
        private void reopenAlarm(ref MySqlConnection conn, 
            double Speed, long ACoordId,object ZCoordId,
            DateTime EvTime, fmPriorityEnum pr,string alarmText,
            long old_uid)
        {
            //создаём новую тревогу
            string st = "";
            if (ZCoordId != null && ZCoordId.ToString() != "")
            {
                string stx = "insert into fm_alarms (objectid,aend,alarmtext,priority,flag,sensorid,zend) values ({0},{1},@alarmtext,{2},{3},{4},{5})";
                st = string.Format(stx,
                                    fmObjectId,
                                    ACoordId,
                                    (int)pr,
                                    (int)fmAlarmTypeEnum.AT_Sensor,
                                    SensorId,
                                    ZCoordId);
            }
            else
            {
                string stx = "insert into fm_alarms (objectid,aend,alarmtext,priority,flag,sensorid) values ({0},{1},@alarmtext,{2},{3},{4})";
                st = string.Format(stx,
                                   fmObjectId,
                                   ACoordId,
                                   (int)pr,
                                   (int)fmAlarmTypeEnum.AT_Sensor,
                                   SensorId);
            }

            MySqlCommand comm = new MySqlCommand(st, conn);
            comm.Parameters.AddWithValue("@alarmtext", alarmText);
            if (conn.State == ConnectionState.Closed)
                conn.Open();
            comm.ExecuteNonQuery();

            //получаем использованный идентификатор тревоги
            comm.CommandText = "select LAST_INSERT_ID()";
            long unique_id = Convert.ToInt64(comm.ExecuteScalar());

            // Rows of the old alarm after EvTime get the id of the new alarm.
            comm.CommandText = string.Format("update fm_a{0} set alarmid={1} where alarmid={2} and eventtime>@evtime",
                ObjectIMEI, unique_id, old_uid);
            comm.Parameters.AddWithValue("@evtime", EvTime);
            comm.ExecuteNonQuery();
        }
        ///////////////////////////////////////
        /// <summary>
        /// сдвигаем начало тревоги на полтекущего события. Использовать только для данных из чёрного ящика
        /// </summary>
        /// <param name="conn"></param>
        /// <param name="CoordId"></param>
        /// <param name="alarm_id"></param>
        private void updateBeginAlarm(ref MySqlConnection conn, long CoordId, long alarm_id)
        {
            string st = string.Format("update fm_alarms set aend={0} where uid={1}", CoordId, alarm_id);
            MySqlCommand comm = new MySqlCommand(st, conn);
            if (conn.State == ConnectionState.Closed)
                conn.Open();
            comm.ExecuteNonQuery();
        }
        #endregion
    }

    [Serializable]
    [XmlRoot]
    public class fmFileInfoClass
    {
        [XmlAttribute]
        public string Name;
        [XmlAttribute]
        public string Version; 
        [XmlAttribute]
        public DateTime LastWriteTime;
        [XmlAttribute]
        public Int64 Size;
        [XmlIgnore]
        public string filePath;
        ///////////////////////////
        public override string ToString()
        {
            double sz = Size;
            FileSizeEnum enum_sz = FileSizeEnum.Bytes;
            // Divides by 1024 while above 1024 and stops at GBytes, so the result is at most one
            // unit past Bytes per step. For example, 1536 becomes 1.5 KBytes; an exact 1024 stays
            // as 1024 Bytes.
            while (sz > 1024)
            {
                if (enum_sz == FileSizeEnum.GBytes)
                    break;
                sz /= 1024;
                enum_sz = (FileSizeEnum)((int)enum_sz + 1);
            }

            return string.Format("Name: {0}\tLastWriteTime: {1}\tVersion: {2}\tSize: {3} {4}",
                Name, LastWriteTime, Version, sz.ToString("##########.##"), enum_sz);
        }
        ///////////////////////////
        public string getSizeString(double sz)
        {
            string ret = sz.ToString();
            FileSizeEnum enum_sz = FileSizeEnum.Bytes;
            while (sz > 1024)
            {
                if (enum_sz == FileSizeEnum.GBytes)
                    break;
                sz /= 1024;
                enum_sz = (FileSizeEnum)((int)enum_sz + 1);
            }

            ret = sz.ToString("##########.##") + " " + enum_sz.ToString();
            return ret;
        }
    }
}
