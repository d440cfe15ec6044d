/*
 * Builds alarm reports for tracked objects from a filter that is stored as XML and applied against
 * a MySQL database. The public fields hold the filter, and saveFilter and loadFilter move them to
 * and from a file, reducing CurrentUser to its Uid. getFilterTable runs the report over one open
 * connection: fillAlarms gathers alarms per object, filterTypes narrows them, fillColumns builds
 * the full schema, fillTable computes one row per alarm from its track packets, and filterFields
 * drops the columns that were not selected. The column names set in fillColumns are the keys that
 * fillTable and filterFields use, so the three must change together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Xml.Serialization;
using MySql.Data.MySqlClient;
using LanviNo;

namespace FM_Library
{
    /// <summary>
    /// The public fields below, apart from CurrentUser, make up the XML form, and XmlSerializer
    /// needs the public parameterless constructor declared below.
    /// </summary>
    [Serializable]
    [XmlRoot]
    public class fmAlarmFilterClass
    {
        /// <summary>
        /// Объекты, по которым фильтруем
        /// </summary>
        public List<fmFilterObjectClass> Objects = new List<fmFilterObjectClass>();
        /// <summary>
        /// Начало интервала фильтра
        /// </summary>
        public DateTime SinceTime;
        /// <summary>
        /// Конец интервала фильтра
        /// </summary>
        public DateTime ToTime;
        /// <summary>
        /// Период фильтра
        /// </summary>
        public fmFilterPeriodEnum Period;
        /// <summary>
        /// Типы тревог, которые выводим
        /// </summary>
        public List<fmAlarmTypeEnum> AlarmTypes = new List<fmAlarmTypeEnum>();
        /// <summary>
        /// Поля, которые выводим в отчет
        /// </summary>
        public List<fmFilterFieldEnum> ReportFields = new List<fmFilterFieldEnum>();
        /// <summary>
        /// Kept out of the XML. saveFilter copies its Uid into CurrentUserUid, and loadFilter
        /// restores only that number, so the caller must set CurrentUser again before saving or
        /// before fillObjectsList runs.
        /// </summary>
        [XmlIgnore]
        public fmUser CurrentUser;

        /// <summary>
        /// Serialized owner id, written from CurrentUser on every save and read back on load.
        /// </summary>
        public long CurrentUserUid;

        #region classFunction

        /// <summary>
        /// Конструктор класса
        /// </summary>
        public fmAlarmFilterClass()
        {
        }

        /// <summary>
        /// Сохранение фильтра
        /// </summary>
        /// <param name="file">Текущий файл фильтра</param>
        public void saveFilter(string file)
        {
            // AppendAllText adds to an existing file, so the old file is removed first. Without
            // this, a second save would leave two XML documents back to back in one file.
            if (System.IO.File.Exists(file))
                System.IO.File.Delete(file);
            // CurrentUser must be non-null here, and the old file has already been deleted by this
            // point.
            CurrentUserUid = CurrentUser.Uid;
            XmlSerializer serializer = new XmlSerializer(this.GetType());
            StringBuilder _builder = new StringBuilder();
            // The XML is built in memory and written in a single call only after Serialize has
            // finished, so an error while serializing writes no new file.
            System.IO.StringWriter writer = new System.IO.StringWriter(_builder, System.Globalization.CultureInfo.InvariantCulture);
            serializer.Serialize(writer, this);
            System.IO.File.AppendAllText(file, _builder.ToString());
        }

        /// <summary>
        /// Загрузка фильтра
        /// </summary>
        /// <param name="file">Текущий файл фильтра</param>
        /// <returns>true - удачно, иначе false</returns>
        public bool loadFilter(string file)
        {
            // A missing file returns false and leaves every field as it was.
            if (!System.IO.File.Exists(file))
                return false;
            bool ret = false;
            // Deserialize runs before any field is assigned, so a read or parse error is caught
            // with this instance unchanged, and the method returns false.
            try
            {
                string text = System.IO.File.ReadAllText(file);
                System.IO.StringReader reader = new System.IO.StringReader(text);
                
                XmlSerializer serializer = new XmlSerializer(this.GetType());
                // Deserializes into a separate instance and copies the fields across, so callers
                // keep their reference to this object. CurrentUser is not copied and keeps
                // whatever value it had.
                fmAlarmFilterClass filt = (fmAlarmFilterClass)serializer.Deserialize(reader);
                this.AlarmTypes = filt.AlarmTypes;
                this.Objects = filt.Objects;
                this.Period = filt.Period;
                this.ReportFields = filt.ReportFields;
                this.SinceTime = filt.SinceTime;
                this.ToTime = filt.ToTime;
                this.CurrentUserUid = filt.CurrentUserUid;
                serializer = null;
                reader = null;
                ret = true;
            }
            catch
            {
                ret = false;
            }
            return ret;
        }
        #endregion

        /// <summary>
        /// Собираем таблицу тревог соответственно фильтру
        /// </summary>
        /// <param name="AllGroups">Все группы объектов</param>
        /// <param name="period">Период отчёта</param>
        /// <param name="range_max">RANGE операции RemoveShortChanges</param>
        /// <param name="epsilon">EPSILON операции RemoveShortChanges</param>
        /// <param name="al_features">Тревожные зоны</param>
        /// <param name="check_points">Контрольные точки</param>
        /// <param name="mult_zones">Комплексные зоны</param>
        /// <returns>Таблица тревог с необходимой информацией</returns>
        public DataTable getFilterTable(double timeZone, fmObjectGroupsGroup AllGroups, int period, int range_max, int epsilon, List<fmAlarmFeature> al_features, 
            List<fmCheckPointFeature> check_points, List<fmMultipleZone> mult_zones, long userGroupID, ref fmReportsClass report)
        {
            // This table is returned on every path. After a stop request or an error it may have
            // no columns, the full column set, or only some rows.
            DataTable table = new DataTable();
            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            MySqlDataAdapter ad = new MySqlDataAdapter("", conn);

            DataTable dt = new DataTable();
            
            try
            {
                // Opened before the empty check so that the finally block always has a connection
                // to close. Every helper below shares this one connection.
                conn.Open();

                // With no objects the table comes back with no columns at all, because fillColumns
                // has not run yet.
                if (Objects.Count == 0)
                    return table;
                List<fmAlarms> allAlarms = new List<fmAlarms>();

                // Alarms for all objects end up in one list. fillAlarms also reads AlarmTypes to
                // decide whether computed zone alarms are added.
                fillAlarms(out allAlarms, this.Objects, ref conn, this.SinceTime, this.ToTime, AllGroups, al_features, check_points);

                // needStopReport is checked only between stages, so a stage that is already
                // running completes before the stop takes effect.
                if (report.needStopReport)
                    return table;
                // An empty AlarmTypes list means no filtering by type, so everything fillAlarms
                // returned is kept.
                if (AlarmTypes.Count!=0)
                    filterTypes(allAlarms, out allAlarms);

                if (report.needStopReport)
                    return table;

                // Must come before fillTable, which writes cells by these column names.
                fillColumns(ref table);

                if (report.needStopReport)
                    return table;

                // ToTime is passed as the fallback end for alarms whose end time was never
                // resolved.
                fillTable(allAlarms, ref table, ref conn, timeZone, AllGroups, period, range_max, epsilon, al_features, check_points, mult_zones, this.ToTime, userGroupID);

                if (report.needStopReport)
                    return table;

                // Runs last so that fillTable can write every column before the unselected ones
                // go. A stop before this point returns the table with all columns.
                filterFields(table, out table);
            } 
            catch (Exception ex)
            {
                // Errors are reported through fmServer.OnError rather than thrown, and the caller
                // gets whatever rows were added before the failure.
                fmServer.OnError(ex);
            }
            finally
            {
                // Closes the connection on every path, including the early returns inside try.
                conn.Close();
            }
            return table;
        }

        /// <summary>
        /// Joins the user's group ids into one OR condition, loads each object in those groups, and
        /// appends a fmFilterObjectClass for it to the Objects field. For example, ids 3 and 7 give
        /// "groupid=3 or groupid=7". CurrentUser and its ParentGroup must be set.
        /// </summary>
        private void fillObjectsList(ref List<fmFilterObjectClass> objects, ref MySqlConnection conn)
        {
            MySqlDataAdapter ad = new MySqlDataAdapter("", conn);
            DataTable dt = new DataTable();
            string filter = "";
            for (int i = 0; i < CurrentUser.ParentGroup.GroupsId.Count; i++)
            {
                if (i == 0)
                    filter = string.Format("groupid={0}", CurrentUser.ParentGroup.GroupsId[i]);
                else
                    filter += string.Format(" or groupid={0}", CurrentUser.ParentGroup.GroupsId[i]);
            }
            string sel = string.Format("select uid from fm_object where {0}", filter);
            ad.SelectCommand.CommandText = sel;
            ad.Fill(dt);
            // When no object matches, Objects is left untouched and the group load is skipped.
            if (dt.Rows.Count == 0)
                return;
            fmObjectGroupsGroup allGroups = new fmObjectGroupsGroup();
            // All groups are loaded once, so each object's group name is looked up in memory
            // rather than with a query per object.
            allGroups.loadAllGroups(ref conn, false);
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                fmObject obj = new fmObject();
                // The uid column must come back as a boxed long for this cast to succeed.
                obj.Uid = (long)dt.Rows[i]["uid"];
                obj.loadObject(ref conn);
                fmFilterObjectClass filterObject = new fmFilterObjectClass();
                filterObject.Name = obj.Name;
                filterObject.IMEI = obj.IMEI;
                filterObject.GroupName = allGroups.getGroup(obj.GroupId).Name;
                filterObject.Uid = obj.Uid;
                // Appends to the Objects field, so entries already there stay, and a second call
                // adds them again.
                Objects.Add(filterObject);
            }
        }

        /// <summary>
        /// Collects only the computed zone alarms of each object, without reading stored alarms.
        /// Each object runs in its own try, so an object that throws is skipped while the others
        /// still run. Objects missing from AllGroups are skipped as well.
        /// </summary>
        public void fillAlarmsForZones(out List<fmAlarms> alarms, List<fmFilterObjectClass> objects, ref MySqlConnection conn, DateTime SinceDate, DateTime ToDate, fmObjectGroupsGroup AllGroups)
        {
            alarms = new List<fmAlarms>();
            fmReportsClass rep = new fmReportsClass();
            List<fmAlarms> tmpAlarms = new List<fmAlarms>();
            for (int j = 0; j < objects.Count; j++)
            {
                try
                {
                    fmObject Object = AllGroups.getObject(objects[j].Uid);

                    if (Object == null)
                        continue;
                    // tmpAlarms carries over from one object to the next, so sorting runs on
                    // everything gathered so far; sensor filtering only judges this object's alarms.
                    tmpAlarms.AddRange(getFeaturesPostAlarm(Object, ref conn, SinceDate, ToDate));
                    tmpAlarms = rep.sortAlarmByTime(tmpAlarms);
                    filterSensors(tmpAlarms, out tmpAlarms, objects[j]);
                }
                catch
                {
                }
            }
            // alarms is a new list, so the out parameter never shares an instance with tmpAlarms.
            alarms.AddRange(tmpAlarms);
        }

        /// <summary>
        /// For each object, reads stored alarm ids from that object's own fm_a table, named by its
        /// IMEI. It loads each alarm from fm_alarms, resolves its start and end times and point
        /// ids, may add computed zone alarms, and filters by the object's chosen sensors. tmpAlarms
        /// spans all objects. A failure inside one object stops that object's remaining work, but
        /// alarms it already added stay in tmpAlarms.
        /// </summary>
        public void fillAlarms(out List<fmAlarms> alarms, List<fmFilterObjectClass> objects, ref MySqlConnection conn, DateTime SinceDate, DateTime ToDate, fmObjectGroupsGroup AllGroups, List<fmAlarmFeature> af, List<fmCheckPointFeature> check)
        {
            alarms = new List<fmAlarms>();
            List<fmAlarms> tmpAlarms = new List<fmAlarms>();
            MySqlDataAdapter ad = new MySqlDataAdapter("", conn);
            MySqlCommand cmd = new MySqlCommand("", conn);
            for (int j = 0; j < objects.Count; j++)
            {
                try
                {
                    fmObject Object = AllGroups.getObject(objects[j].Uid);

                    if (Object == null)
                        continue;

                    string imei = Object.IMEI;

                    // Both ends of the interval are inclusive. Dates are written with
                    // fmServer.DateTimeFormat so that the string compares against the stored
                    // eventtime.
                    ad.SelectCommand.CommandText = string.Format("select distinct alarmid from fm_a{0} where eventtime >='{1}' and eventtime <= '{2}'",
                        imei, SinceDate.ToString(fmServer.DateTimeFormat), ToDate.ToString(fmServer.DateTimeFormat));
                    DataTable uids = new DataTable();
                    ad.Fill(uids);
                    for (int i = 0; i < uids.Rows.Count; i++)
                    {
                        long uid = (long)uids.Rows[i]["alarmid"];

                        fmAlarms alarm = new fmAlarms();
                        alarm.Uid = uid;

                        // Loads the alarm's own row. An id with no row in fm_alarms is dropped.
                        ad.SelectCommand.CommandText = string.Format("select * from fm_alarms where uid = '{0}'", alarm.Uid);

                        DataTable dt = new DataTable();
                        ad.Fill(dt);

                        if (dt.Rows.Count == 0)
                            continue;

                        // Важные параметры тревоги

                        long.TryParse(dt.Rows[0]["aend"].ToString(), out alarm.AEnd);
                        // TryParse leaves 0 when the value is empty or not a number. A 0 end means
                        // the matching time lookup below is skipped.
                        long.TryParse(dt.Rows[0]["zend"].ToString(), out alarm.ZEnd);
                        alarm.AlarmText = dt.Rows[0]["alarmtext"].ToString();
                        // Unlike the TryParse calls, a flag that is not an integer throws and ends
                        // this object's loop.
                        alarm.Flag = (fmAlarmTypeEnum)int.Parse(dt.Rows[0]["flag"].ToString());

                        // Stored alarms of these kinds, and those with flag 0, are dropped here.
                        // Such kinds reach the list only through getFeaturesPostAlarm below.
                        // AT_AlarmZone is not in this test, so stored zone alarms are kept and
                        // computed ones may be added beside them.
                        if (alarm.Flag == fmAlarmTypeEnum.AT_Trace || (int)alarm.Flag == 0 || alarm.Flag == fmAlarmTypeEnum.AT_ForbiddenZone ||
                            alarm.Flag == fmAlarmTypeEnum.AT_Graphic || alarm.Flag == fmAlarmTypeEnum.AT_MultAlarmZone)
                            continue;

                        int.TryParse(dt.Rows[0]["isfixed"].ToString(), out alarm.IsFixed);
                        // objectid must be a boxed long. fillTable later finds the object through
                        // this value, not through objects[j].
                        alarm.ObjectId = (long)dt.Rows[0]["objectid"];
                        alarm.Priority = (fmPriorityEnum)int.Parse(dt.Rows[0]["priority"].ToString());
                        long.TryParse(dt.Rows[0]["sensorid"].ToString(), out alarm.SensorId);

                        // ATime is the earliest event time of the start coordinate under this
                        // alarm. When no row matches, ATime keeps its previous value.
                        if (alarm.AEnd != 0)
                        {
                            cmd.CommandText = string.Format("select eventtime from fm_a{0} where coordid={1} and alarmid={2} order by eventtime asc limit 1", imei, alarm.AEnd, alarm.Uid);
                            
                            object o = cmd.ExecuteScalar();
                            if (o != null)
                                alarm.ATime = (DateTime)o;
                        }

                        // ZTime is found the same way in descending order, so it is the latest
                        // event time of the end coordinate.
                        if (alarm.ZEnd != 0)
                        {
                            cmd.CommandText = string.Format("select eventtime from fm_a{0} where coordid={1} and alarmid={2} order by eventtime desc limit 1", imei, alarm.ZEnd, alarm.Uid);
                            object o = cmd.ExecuteScalar();
                            if (o != null)
                                alarm.ZTime = (DateTime)o;
                        }

                        DataTable tmp = new DataTable();
                        // Point ids from ATime to ZTime inclusive are appended to PointsUids in
                        // time order.
                        ad.SelectCommand.CommandText = string.Format("select coordid from fm_a{0} where alarmid={1} and eventtime between '{2}' and '{3}' order by eventtime asc", imei, alarm.Uid, alarm.ATime.ToString(fmServer.DateTimeFormat), alarm.ZTime.ToString(fmServer.DateTimeFormat));
                        ad.Fill(tmp);
                        for (int k = 0; k < tmp.Rows.Count; k++)
                        {
                            alarm.PointsUids.Add((long)tmp.Rows[k]["coordid"]);
                        }

                        tmpAlarms.Add(alarm);
                    }


                    // Computed alarms are fetched only when one of these zone-related types is
                    // selected, so with AlarmTypes empty none are added. After they are added, the
                    // whole accumulated list is sorted by time again.
                    if (AlarmTypes.Contains(fmAlarmTypeEnum.AT_AlarmZone) || AlarmTypes.Contains(fmAlarmTypeEnum.AT_ForbiddenZone) ||
                        AlarmTypes.Contains(fmAlarmTypeEnum.AT_Graphic) || AlarmTypes.Contains(fmAlarmTypeEnum.AT_Trace) || AlarmTypes.Contains(fmAlarmTypeEnum.AT_MultAlarmZone))
                    {
                        if (Object != null)
                        {
                            tmpAlarms.AddRange(getFeaturesPostAlarm(Object, ref conn, SinceDate, ToDate));
                            fmReportsClass rep = new fmReportsClass();
                            tmpAlarms = rep.sortAlarmByTime(tmpAlarms);
                        }
                    }

                    // Filters with the current object's sensors. As filterSensors shows, alarms of
                    // other objects in the accumulated list pass through.
                    filterSensors(tmpAlarms, out tmpAlarms, objects[j]);
                }
                catch
                {
                }
            }
            // Everything gathered is copied into the fresh out list once all objects are
            // processed.
            alarms.AddRange(tmpAlarms);
        }
        
        /// <summary>
        /// Фильтрация по типам тревог
        /// </summary>
        /// <param name="alarms">Входная выборка</param>
        /// <param name="outAlarms">Выходная выборка</param>
        public void filterTypes(List<fmAlarms> alarms, out List<fmAlarms> outAlarms)
        {
            outAlarms = new List<fmAlarms>();
            for (int i = 0; i < alarms.Count;i++)
            {
                if(alarms[i].Flag == fmAlarmTypeEnum.AT_CheckPoint)
                {
                    if (AlarmTypes.Contains(fmAlarmTypeEnum.AT_CheckPoint))
                        if (alarms[i].AlarmText.Contains("Выполнение задания"))
                            outAlarms.Add(alarms[i]);
                    if (AlarmTypes.Contains(fmAlarmTypeEnum.AT_CheckPointInfo))
                        if (alarms[i].AlarmText.Contains("Посещение точки"))
                            outAlarms.Add(alarms[i]);
                    if (AlarmTypes.Contains(fmAlarmTypeEnum.AT_AlarmCheckPoint))
                        if (!alarms[i].AlarmText.Contains("Выполнение задания") && !alarms[i].AlarmText.Contains("Посещение точки"))
                            outAlarms.Add(alarms[i]);
                }
                else if (this.AlarmTypes.Contains(alarms[i].Flag))
                {
                    // The order of the input is preserved.
                    outAlarms.Add(alarms[i]);
                }
            }
            return;
        }
        
        /// <summary>
        /// Фильтр тревог по датчикам
        /// </summary>
        /// <param name="alarms">Входная выборка</param>
        /// <param name="outAlarms">Отфильтрованная выборка</param>
        /// <param name="obj">Объект фильтра с выбранными датчиками</param>
        private void filterSensors( List<fmAlarms> alarms, out List<fmAlarms> outAlarms, fmFilterObjectClass obj)
        {
            // With no sensors selected, the input list instance itself is returned. Later changes
            // to either variable therefore act on the same list.
            outAlarms = new List<fmAlarms>();
            if (obj.Sensors.Count == 0)
            {
                outAlarms = alarms;
                return;
            }
            for (int i = 0; i < alarms.Count; i++)
            {
                bool matchesSensor = alarms[i].ObjectId != obj.Uid;
                for (int j = 0; j < obj.Sensors.Count; j++)
                {
                    // An alarm of another object passes; one of this object passes when its
                    // SensorId matches any selected sensor. Duplicate sensor entries change nothing.
                    if (alarms[i].SensorId == obj.Sensors[j].SensorId)
                    {
                        matchesSensor = true;
                        break;
                    }
                }
                if(matchesSensor)
                    outAlarms.Add(alarms[i]);
            }
        }

        /// <summary>
        /// Создаем колонки выходной таблицы
        /// </summary>
        /// <param name="table">Создаваемая таблица</param>
        private void fillColumns(ref DataTable table)
        {
            // Columns given no DataType hold strings. NumColumn gets its type after it is added,
            // which DataTable allows while the table still has no rows.
            DataColumn col = new DataColumn("NumColumn");
            col.Caption = "№";
            table.Columns.Add(col);
            col.DataType = typeof(int);
            col = new DataColumn("ObjectNameColumn");
            col.Caption = "Объект";
            table.Columns.Add(col);
            col = new DataColumn("GroupNameColumn");
            col.Caption = "Группа";
            table.Columns.Add(col);
            col = new DataColumn("SensorColumn");
            col.Caption = "Датчик";
            table.Columns.Add(col);
            col = new DataColumn("StartDateColumn");
            col.Caption = "Начало";
            col.DataType = typeof(DateTime);
            table.Columns.Add(col);
            col = new DataColumn("StopDateColumn");
            col.Caption = "Конец";
            col.DataType = typeof(DateTime);
            table.Columns.Add(col);
            col = new DataColumn("MessageColumn");
            col.Caption = "Сообщение";
            table.Columns.Add(col);
            col = new DataColumn("DistanceColumn");
            col.Caption = "Расстояние (км)";
            col.DataType = typeof(double);
            table.Columns.Add(col);
            col = new DataColumn("MaxSpeedColumn");
            col.Caption = "Макс. скорость (км/ч)";
            col.DataType = typeof(double);
            table.Columns.Add(col);
            col = new DataColumn("MinSpeedColumn");
            col.Caption = "Мин. скорость (км/ч)";
            col.DataType = typeof(double);
            table.Columns.Add(col);
            col = new DataColumn("AvgSpeedColumn");
            col.Caption = "Сред. скорость (км/ч)";
            col.DataType = typeof(double);
            table.Columns.Add(col);
            col = new DataColumn("FuelColumn");
            col.Caption = "Расход (л)";
            col.DataType = typeof(double);
            table.Columns.Add(col);
            col = new DataColumn("NormFuelColumn");
            col.Caption = "Норморасход (л)";
            col.DataType = typeof(double);
            table.Columns.Add(col);
            col = new DataColumn("DistFuelColumn");
            col.Caption = "Расход на 100км (л)";
            col.DataType = typeof(double);
            table.Columns.Add(col);
            col = new DataColumn("RunTimeColumn");
            col.Caption = "Движение";
            col.DataType = typeof(TimeSpan);
            table.Columns.Add(col);
            col = new DataColumn("ParkingTimeColumn");
            col.Caption = "Стоянка";
            col.DataType = typeof(TimeSpan);
            table.Columns.Add(col);
            col = new DataColumn("MotoHoursColumn");
            col.Caption = "Моточасы";
            col.DataType = typeof(TimeSpan);
            table.Columns.Add(col);
            col = new DataColumn("MaxDistanceColumn");
            col.Caption = "Макс. расстояние (км)";
            col.DataType = typeof(double);
            table.Columns.Add(col);
            col = new DataColumn("HoursColumn");
            col.Caption = "Длительность";
            col.DataType = typeof(TimeSpan);
            table.Columns.Add(col);
            col = new DataColumn("MaxParamColumn");
            col.Caption = "Макс. знач. параметра";
            col.DataType = typeof(double);
            table.Columns.Add(col);
            col = new DataColumn("MinParamColumn");
            col.Caption = "Мин. знач. параметра";
            col.DataType = typeof(double);
            table.Columns.Add(col);
            col = new DataColumn("AvgParamColumn");
            col.Caption = "Сред. знач. параметра";
            col.DataType = typeof(double);
            table.Columns.Add(col);
            col = new DataColumn("StartParamColumn");
            col.Caption = "Знач. параметра в начале";
            col.DataType = typeof(double);
            table.Columns.Add(col);
            col = new DataColumn("StopParamColumn");
            col.Caption = "Знач. параметра в конце";
            col.DataType = typeof(double);
            table.Columns.Add(col);
            col = new DataColumn("StartAddressColumn");
            col.Caption = "Адрес начала события";
            col.DataType = typeof(string);
            table.Columns.Add(col);
            col = new DataColumn("StopAddressColumn");
            col.Caption = "Адрес конца события";
            col.DataType = typeof(string);
            table.Columns.Add(col);
            // filterFields never removes UidColumn or ObjectUidColumn, so both are present in
            // every finished table. They are string columns that receive the alarm and object ids.
            col = new DataColumn("UidColumn");
            col.Caption = "Uid";
            table.Columns.Add(col);
            col = new DataColumn("ObjectUidColumn");
            col.Caption = "ObjectUid";
            table.Columns.Add(col);
            
        }

        /// <summary>
        /// Заполнение таблицы строками
        /// </summary>
        /// <param name="table">Выходная таблица</param>
        /// <param name="conn">Текущее подключение к БД</param>
        private void fillTable(List<fmAlarms> alarms, ref DataTable table, ref MySqlConnection conn, double timeZone, fmObjectGroupsGroup AllGroups, int period, int range_max, int epsilon,
            List<fmAlarmFeature> af, List<fmCheckPointFeature> check, List<fmMultipleZone> mult, DateTime end_time, long userGroupID)
        {
            // For each alarm, loads its track points and packets and fills one row with names,
            // addresses, time range, distance, speeds, zone or track distance, parking and run
            // time, and fuel. Sensor alarms also get value statistics and engine hours. Alarms
            // with no object or no points produce no row.
            MySqlDataAdapter ad = new MySqlDataAdapter("", conn);
            MySqlCommand cmd = new MySqlCommand("", conn);
            FM_Address addr = new FM_Address();
            DateTime now = DateTime.Now;
            // h is the hour shift from this machine's local time to timeZone. For example,
            // timeZone 5 on a machine at UTC+3 gives h = 2, so a packet at 10:00 UTC shows as
            // 13:00 local plus 2, which is 15:00. The machine offset is taken once, at the current
            // moment, and applied to every packet.
            double h = (now - now.ToUniversalTime()).TotalHours;
            h = timeZone - h;

            // Holds the alarm uids already written. The same alarm can arrive more than once, for
            // example from filterTypes, and only its first occurrence becomes a row.
            List<long> used = new List<long>();
            for (int i = 0; i < alarms.Count;i++)
            {
                List<fmTrackPoint> points = new List<fmTrackPoint>();
                fmObject obj = AllGroups.getObject(alarms[i].ObjectId);
                if (obj == null)
                    continue;
                // With no points the alarm is skipped and never appears in the report.
                getAlarmsPoint(obj, alarms[i], out points, ref conn, end_time);
                if(points.Count==0)
                    continue;
                DataRow row = table.NewRow();
                // Numbering uses the current row count, so skipped alarms leave no gaps. A
                // duplicate is still computed in full before the check at the end discards it.
                row["NumColumn"] = table.Rows.Count+1;
                row["ObjectNameColumn"] = obj.Name;
                // Expects the object's group to be present in AllGroups.
                row["GroupNameColumn"] = AllGroups.getGroup(obj.GroupId).Name;
                row["MessageColumn"] = alarms[i].AlarmText;
                row["UidColumn"] = alarms[i].Uid;
                row["ObjectUidColumn"] = alarms[i].ObjectId;
                // The addresses come from the first and last track points, after getAlarmsPoint
                // has filtered and thinned them.
                row["StartAddressColumn"] = addr.GetAddress(ref conn, points[0].Lon, points[0].Lat, obj.GroupId, true, userGroupID);
                row["StopAddressColumn"] = addr.GetAddress(ref conn, points[points.Count - 1].Lon, points[points.Count - 1].Lat, obj.GroupId, true, userGroupID);
                

                // SensorColumn takes the name of whatever SensorId refers to for this flag. Here
                // it is an object sensor; below it is an alarm feature, a check point or a
                // multiple zone. When nothing matches, the name is an empty string.
                if(alarms[i].Flag == fmAlarmTypeEnum.AT_Sensor)
                {
                    string name = "";
                    for(int j = 0; j < obj.Sensors.Count; j++)
                    {
                        if (alarms[i].SensorId == obj.Sensors[j].SensorId)
                        {
                            name = obj.Sensors[j].Name;
                            break;
                        }
                    }
                    row["SensorColumn"] = name;
                }
                // For these flags, including flag 0, SensorId holds an alarm feature uid and is
                // matched against af.
                if (alarms[i].Flag == fmAlarmTypeEnum.AT_Trace || (int)alarms[i].Flag == 0 || alarms[i].Flag == fmAlarmTypeEnum.AT_ForbiddenZone ||
                    alarms[i].Flag == fmAlarmTypeEnum.AT_Graphic)
                {
                    string name = "";
                    for (int j = 0; j < af.Count; j++)
                    {
                        if (alarms[i].SensorId == af[j].Uid)
                        {
                            name = af[j].Name;
                            break;
                        }
                    }
                    row["SensorColumn"] = name;
                }
                // For check point alarms, SensorId is matched against the check point uids.
                if(alarms[i].Flag == fmAlarmTypeEnum.AT_CheckPoint)
                {
                    string name = "";
                    for (int j = 0; j < check.Count; j++)
                    {
                        if (alarms[i].SensorId == check[j].Uid)
                        {
                            name = check[j].Name;
                            break;
                        }
                    }
                    row["SensorColumn"] = name;
                }
                // For multiple-zone alarms, SensorId is matched against the uids in mult.
                if (alarms[i].Flag == fmAlarmTypeEnum.AT_MultAlarmZone)
                {
                    string name = "";
                    for (int j = 0; j < mult.Count; j++)
                    {
                        if (alarms[i].SensorId == mult[j].Uid)
                        {
                            name = mult[j].name;
                            break;
                        }
                    }
                    row["SensorColumn"] = name;
                }


                // Decodes the packets behind the points. Only packets that decode with GPS data
                // are kept.
                List<LanviNo.Terminal_Paket> pakets = getPaket(obj, points);
                long tmpTelt = 0;
                // With summTeltCount set, counter 1 becomes a running total. Readings 2, 3 and 1
                // become 2, 5 and 6. Packets without ExtendedData are skipped.
                if (obj.summTeltCount)
                {
                    for (int k = 0; k < pakets.Count; k++)
                    {

                        if (pakets[k].ExtendedData != null)
                        {
                            pakets[k].ExtendedData.setCounter(1, tmpTelt + pakets[k].ExtendedData.getCounter(1));
                            tmpTelt = pakets[k].ExtendedData.getCounter(1);
                        }
                    }
                }
                // When no track packet decodes, falls back to the two stored packets whose uid
                // equals AEnd and ZEnd, so the row can still get a start and an end. These
                // fallback packets miss the counter summing above.
                if (pakets.Count == 0)
                {
                    string tmpStr = string.Format("select * from fm_t{0} where uid={1}", obj.IMEI, alarms[i].AEnd);
                    MySqlDataAdapter tmpAd = new MySqlDataAdapter(tmpStr, conn);
                    DataTable tmpDT = new DataTable();
                    tmpAd.Fill(tmpDT);
                    if (tmpDT.Rows.Count > 0)
                    {
                        byte[] pack = (byte[])tmpDT.Rows[0]["paket"];
                        LanviNo.LanviNo tmpScr = new LanviNo.LanviNo();
                        LanviNo.Terminal_Paket tmpP = new LanviNo.Terminal_Paket();
                        if (tmpScr.Razbor(pack, out tmpP))
                            if (tmpP.GPSData != null)
                            {
                                pakets.Add(tmpP);
                            }
                    }

                    tmpStr = string.Format("select * from fm_t{0} where uid={1}", obj.IMEI, alarms[i].ZEnd);
                    tmpAd = new MySqlDataAdapter(tmpStr, conn);
                    tmpDT = new DataTable();
                    tmpAd.Fill(tmpDT);
                    if (tmpDT.Rows.Count > 0)
                    {
                        byte[] pack = (byte[])tmpDT.Rows[0]["paket"];
                        LanviNo.LanviNo tmpScr = new LanviNo.LanviNo();
                        LanviNo.Terminal_Paket tmpP = new LanviNo.Terminal_Paket();
                        if (tmpScr.Razbor(pack, out tmpP))
                            if (tmpP.GPSData != null)
                            {
                                pakets.Add(tmpP);
                            }
                    }
                }

                // Everything below needs at least one packet. An alarm left with none gets no row.
                if (pakets != null && pakets.Count > 0)
                {
                    pakets = obj.ExcludeGPSFluctuation(pakets);
                    // Start and stop dates come from the first and last packet after fluctuation
                    // filtering, converted to local time and shifted by h.
                    row["StartDateColumn"] = pakets[0].Time.ToLocalTime().AddHours(h);
                    row["StopDateColumn"] = pakets[pakets.Count - 1].Time.ToLocalTime().AddHours(h);
                    double maxSpeed = 0;
                    double minSpeed = 0;
                    double avgSpeed = 0;
                    double startSpeed = 0;
                    double stopSpeed = 0;
                    // getDistance sums metre-scale steps between valid fixes, and dividing by 1000
                    // gives the km the column holds.
                    double dist = getDistance(pakets) / 1000;
                    getSpeedValues(pakets, out maxSpeed, out minSpeed, out avgSpeed, out startSpeed, out stopSpeed);

                    // doubleToStr rounds each value to at most two decimals before it is stored.
                    row["MaxSpeedColumn"] = doubleToStr(maxSpeed);
                    row["MinSpeedColumn"] = doubleToStr(minSpeed);
                    row["AvgSpeedColumn"] = doubleToStr(avgSpeed);
                    row["DistanceColumn"] = doubleToStr(dist);

                    // Zone alarms get the largest distance of any fix from the nearest zone
                    // vertex. Graphic and Trace alarms get the largest distance from the polyline.
                    // Both helpers return a value that is divided by 1000 for storage.
                    if (alarms[i].Flag == fmAlarmTypeEnum.AT_AlarmZone)
                    {
                        double distOnZone = 0;
                        getMaxDistanceOnZone(alarms[i], pakets, ref conn, out distOnZone);
                        row["MaxDistanceColumn"] = doubleToStr(distOnZone / 1000);
                    }

                    if (alarms[i].Flag == fmAlarmTypeEnum.AT_Graphic || alarms[i].Flag == fmAlarmTypeEnum.AT_Trace)
                    {
                        double distOnTrack = 0;
                        getMaxDistanceOnTrack(alarms[i], pakets, ref conn, out distOnTrack);
                        row["MaxDistanceColumn"] = doubleToStr(distOnTrack / 1000);
                    }

                    // The duration is the last packet time minus the first, using raw packet times
                    // without the h shift. With a single packet it stays zero.
                    TimeSpan hours = new TimeSpan();
                    if (pakets.Count > 1)
                        hours = pakets[pakets.Count - 1].Time - pakets[0].Time;
                    row["HoursColumn"] = hours;

                    // The object's correctSpeed serves as the parking speed threshold.
                    double minM = obj.correctSpeed;
                    double dist_s = obj.correctDist;
                    fmParkingClass tmpParking = new fmParkingClass();
                    // Parking is searched between the first and last packet times of this alarm.
                    getParking(obj, pakets, minM, out tmpParking, ref conn, true, ref addr, pakets[0].Time, pakets[pakets.Count - 1].Time, userGroupID);
                    TimeSpan parkingTime = new TimeSpan();
                    for (int j = 0; j < tmpParking.Parking.Count; j++)
                    {
                        // For example, a 60-minute span with parkings of 15 and 5 minutes gives
                        // 0:20 of parking and 0:40 of run time.
                        parkingTime += tmpParking.Parking[j].StopTime - tmpParking.Parking[j].StartTime;
                    }
                    row["ParkingTimeColumn"] = parkingTime;
                    row["RunTimeColumn"] = hours - parkingTime;
                    // Fuel is the sum over the sensors that getFuelValue selects. It is zero when
                    // the object has no matching sensor or fewer than two packets.
                    double fuel = getFuelValue(pakets, obj, period, range_max, epsilon, userGroupID,ref conn);


                    row["FuelColumn"] = doubleToStr(fuel);
                    // Written only when the distance is non-zero. For example, 12 l over 80 km
                    // stores 15.
                    if (dist != 0)
                        row["DistFuelColumn"] = doubleToStr((fuel*100) / dist);
                    row["NormFuelColumn"] = doubleToStr(getNormFuel(obj, pakets));

                    // Sensor alarms reuse the speed variables for the sensor's max, min, average,
                    // start and stop values. getSensorControlledParamValues can rewrite packets in
                    // the list, which happens after the fuel figures but before getMotoHours.
                    if (alarms[i].Flag == fmAlarmTypeEnum.AT_Sensor)
                    {
                        maxSpeed = 0;
                        minSpeed = 0;
                        avgSpeed = 0;
                        getSensorControlledParamValues(alarms[i], obj, pakets, out maxSpeed, out minSpeed, out avgSpeed, out startSpeed, out stopSpeed);

                        row["MaxParamColumn"] = doubleToStr(maxSpeed);
                        row["MinParamColumn"] = doubleToStr(minSpeed);
                        row["AvgParamColumn"] = doubleToStr(avgSpeed);
                        row["StartParamColumn"] = doubleToStr(startSpeed);
                        row["StopParamColumn"] = doubleToStr(stopSpeed);
                        row["MotoHoursColumn"] = getMotoHours(obj, pakets); 

                    }
                    // The row is added only the first time its alarm uid is seen.
                    if (!used.Contains(alarms[i].Uid))
                    {   
                        table.Rows.Add(row);
                        used.Add(alarms[i].Uid);
                    }
                }
            }
        }

        /// <summary>
        /// Computes norm fuel from distance split by season. Valid GPS packets whose month lies in
        /// BeginSummer..EndSummer inclusive count as summer, and the rest as winter. If BeginSummer
        /// is greater than EndSummer, no month qualifies and all distance counts as winter. Fewer
        /// than two packets, or any error, gives 0.
        /// </summary>
        private double getNormFuel(fmObject obj, List<Terminal_Paket> pakets)
        {
            double ret = 0;
            if (pakets.Count <= 1)
                return ret;
            double winter = 0;
            double summer = 0;

            List<Terminal_Paket> summerList = new List<Terminal_Paket>();
            List<Terminal_Paket> winterList = new List<Terminal_Paket>();
            CountDistanceClass dst = new CountDistanceClass();
            try
            {
                for (int i = 0; i < pakets.Count; i++)
                {
                    if (pakets[i].GPSData == null)
                        continue;
                    if (pakets[i].GPSData.State != GPSstate.GPS_valid)
                        continue;
                    if (pakets[i].Time.Month >= obj.BeginSummer && pakets[i].Time.Month <= obj.EndSummer)
                    {
                        summerList.Add(pakets[i]);
                    }
                    else
                    {
                        winterList.Add(pakets[i]);
                    }
                }
                for (int i = 0; i < winterList.Count - 1; i++)
                {
                    winter += dst.Distance(winterList[i].GPSData.Latitude, winterList[i].GPSData.Longitude, winterList[i + 1].GPSData.Latitude, winterList[i + 1].GPSData.Longitude, winterList[i].GPSData.Altitude, winterList[i + 1].GPSData.Altitude);
                }
                for (int i = 0; i < summerList.Count - 1; i++)
                {
                    summer += dst.Distance(summerList[i].GPSData.Latitude, summerList[i].GPSData.Longitude, summerList[i + 1].GPSData.Latitude, summerList[i + 1].GPSData.Longitude, summerList[i].GPSData.Altitude, summerList[i + 1].GPSData.Altitude);
                }
                // Winter distance carries WinterFuelCost as a percentage surcharge, while summer
                // distance carries none.
                ret = getNormFuelObjType(obj, (winter / 1000), obj.WinterFuelCost) + getNormFuelObjType(obj, summer / 1000, 0);
            }
            catch(Exception ex)
            {
                fmServer.OnError(ex);
                ret = 0;
            }
            return ret;
        }

        /// <summary>
        /// SummerFuelCost acts as a rate per 100 km, and proc as a percentage added on top. For
        /// example, rate 10 over 50 km with proc 20 gives 0.01 × 10 × 50 × 1.2 = 6. Zero distance
        /// returns 0.
        /// </summary>
        private double getNormFuelObjType(fmObject obj, double dist, double proc)
        {
            double ret = 0;
            if (dist == 0)
                return 0;
            ret = 0.01 * obj.SummerFuelCost * dist * (1 + 0.01*proc);
            return ret;
        }

        /// <summary>
        /// Расчёт моточасов
        /// </summary>
        /// <param name="obj">Объект расчёта</param>
        /// <param name="pakets">Пакеты с данными об объекте за период расчёта</param>
        /// <returns>Моточасы</returns>
        private TimeSpan getMotoHours(fmObject obj, List<LanviNo.Terminal_Paket> pakets)
        {
            TimeSpan ret = new TimeSpan();
            try
            {
                fmMotoSensorClass tmp = null;
                int delta = obj.getDelta;
                for (int i = 0; i < obj.Sensors.Count; i++)
                {
                    if (obj.Sensors[i].SensorType == fmSensorTypeEnum.ST_MotorWatch)
                    {
                        tmp = (fmMotoSensorClass)obj.Sensors[i];
                        break;
                    }
                }
                if (tmp == null)
                {
                    return ret;
                }
                // No such sensor, no packets, or an error each give a zero span.
                if (pakets.Count == 0)
                    return ret;

                DateTime startTime = new DateTime();
                bool intervalOpen = false;
                for (int i = 0; i < pakets.Count; i++)
                {
                    if (pakets[i].IOData == null)
                        continue;

                    bool hasMot = false;
                    hasMot = pakets[i].IOData.getDigitInputValue(tmp.SensorId - delta);

                    if (hasMot)
                    {
                        if (!intervalOpen)
                        {
                            intervalOpen = true;
                            startTime = pakets[i].Time;
                        }
                    }
                    else
                    {
                        if (intervalOpen)
                        {
                            ret += pakets[i].Time - startTime;
                            intervalOpen = false;

                        }
                    }
                }
                if (intervalOpen)
                    ret += pakets[pakets.Count - 1].Time - startTime;
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                ret = new TimeSpan();
            }
            return ret;
        }

        /// <summary>
        /// Sums fuel used over the packets for one group of sensors, chosen by priority. First come
        /// counter sensors whose realSensorType is ST_Fuel with SensorId 26, 27, 47 or 48. Failing
        /// those, all CAN fuel sensors, then StrelaD232 sensors, then LLS sensors, then analog fuel
        /// sensors. Only the first non-empty group is used. Fewer than two packets, or no matching
        /// sensor, gives 0.
        /// </summary>
        public double getFuelValue(List<LanviNo.Terminal_Paket> pakets, fmObject obj, int period, int range_max, int epsilon, long userGroupID, ref MySqlConnection conn)
        {
            double ret = 0;
            if (pakets.Count <= 1)
                return ret;
            List<fmSensor> tmpSens = new List<fmSensor>();
            fmCounterSensorClass cnt = null;
            for (int z = 0; z < obj.Sensors.Count; z++)
            {
                // The cast is reached only for ST_Counter sensors, because && stops at the first
                // false test.
                if (obj.Sensors[z].SensorType == fmSensorTypeEnum.ST_Counter && ((fmCounterSensorClass)(obj.Sensors[z])).realSensorType == fmSensorTypeEnum.ST_Fuel)
                {
                    if (obj.Sensors[z].SensorId == 26)
                        tmpSens.Add(obj.Sensors[z]);
                    // The SensorId 27 counter is kept in cnt and passed to every fuel call below,
                    // even when useSub keeps it out of the list.
                    if (obj.Sensors[z].SensorId == 27)
                    {
                        cnt = (fmCounterSensorClass)obj.Sensors[z];
                        if(!((fmCounterSensorClass)(obj.Sensors[z])).useSub)
                            tmpSens.Add(obj.Sensors[z]);
                    }
                    if (obj.Sensors[z].SensorId == 47) 
                        tmpSens.Add(obj.Sensors[z]);
                    if (obj.Sensors[z].SensorId == 48) 
                        tmpSens.Add(obj.Sensors[z]);
                }
            }
            if(tmpSens.Count == 0)
            {
                for (int z = 0; z < obj.Sensors.Count; z++)
                {
                    if (obj.Sensors[z].SensorType == fmSensorTypeEnum.ST_CANFuel)
                    {
                        tmpSens.Add(obj.Sensors[z]);
                    }
                }
            }
            if (tmpSens.Count == 0)
            {
                for (int z = 0; z < obj.Sensors.Count; z++)
                {
                    if (obj.Sensors[z].SensorType == fmSensorTypeEnum.ST_StrelaD232)
                    {
                        tmpSens.Add(obj.Sensors[z]);
                    }
                }
            }
            if (tmpSens.Count == 0)
            {
                for (int z = 0; z < obj.Sensors.Count; z++)
                {
                    // With summLLS set, the loop stops at the first matching LLS sensor, so only
                    // one is counted. Without it, every matching sensor is added. The analog group
                    // below follows the same rule with summAnalogFuel.
                    if (obj.Sensors[z].SensorType == fmSensorTypeEnum.ST_LLS && ((fmLLSSensor)obj.Sensors[z]).realSensorType == fmSensorTypeEnum.ST_LLS)
                    {
                        tmpSens.Add(obj.Sensors[z]);
                        if (obj.summLLS)
                        {
                            break;
                        }
                    }
                }
            }
            if (tmpSens.Count == 0)
            {
                for (int z = 0; z < obj.Sensors.Count; z++)
                {
                    if (obj.Sensors[z].SensorType == fmSensorTypeEnum.ST_Fuel)
                    {
                        tmpSens.Add(obj.Sensors[z]);
                        if (obj.summAnalogFuel)
                        {
                            break;
                        }
                    }
                }
            }
            
            if (tmpSens.Count == 0)
                return ret;

            fmReportsClass rp = new fmReportsClass();
            fmGraphInfoClass gr = new fmGraphInfoClass();
            double u = 0, mot = 0;

            for (int z = 0; z < tmpSens.Count; z++)
            {
                // fmServer.useNewFuelCount selects getFuelNew, which also takes the user group and
                // the connection. Both variants receive DateTime.Now, and each sensor's result is
                // added to the total.
                if (!fmServer.useNewFuelCount)
                    ret += rp.getFuel(obj, tmpSens[z], pakets, DateTime.Now, period, range_max, epsilon, false, out u, out mot, cnt, out gr, false);
                else
                    ret += rp.getFuelNew(obj, tmpSens[z], pakets, DateTime.Now, period, range_max, epsilon, false, out u, out mot, cnt, out gr, false, userGroupID, ref conn);
                if (u < 0)
                    u = 0;
            }

            return ret;
        }

        /// <summary>
        /// Loads the alarm's track points from the object's fm_t table between ATime and ZTime.
        /// When ZTime is DateTime.MinValue, end_time is used instead. It then filters GPS
        /// fluctuation and thins the route. Returns null on success, or the exception message on
        /// failure.
        /// </summary>
        public string getAlarmsPoint(fmObject obj, fmAlarms alarm, out List<fmTrackPoint> points, ref MySqlConnection cn, DateTime end_time)
        {
            string ret = null;
            points = new List<fmTrackPoint>();
            try
            {
                MySqlDataAdapter ad = new MySqlDataAdapter("", cn);
                DataTable dt = new DataTable();
                DataTable pointsDT = new DataTable();

                string info = "";
                for (int i = 0; i < alarm.PointsUids.Count; i++)
                {
                    if (i != alarm.PointsUids.Count - 1)
                        info += alarm.PointsUids[i].ToString() + ",";
                    else
                        info += alarm.PointsUids[i].ToString();
                }
                DateTime endDate = alarm.ZTime;
                if (endDate == DateTime.MinValue)
                    endDate = end_time;
                // The rows are selected by time range only and ordered by eventtime, so every
                // point of the object in that window is included.
                ad.SelectCommand.CommandText = string.Format("select * from fm_t{0} where eventtime>='{1}' and eventtime<='{2}' order by eventtime asc", obj.IMEI, alarm.ATime.ToString(fmServer.DateTimeFormat), endDate.ToString(fmServer.DateTimeFormat));

                ad.Fill(dt);
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    fmTrackPoint tp = new fmTrackPoint();
                    tp.Lat = (double)dt.Rows[i]["lat"];
                    tp.Lon = (double)dt.Rows[i]["lon"];
                    tp.Uid = (long)dt.Rows[i]["uid"];
                    tp.Packet = (byte[])dt.Rows[i]["paket"];
                    string tmpStr = dt.Rows[i]["coordtype"].ToString();
                    // The reason is the single digit at index 2 of coordtype. A shorter string, or
                    // a non-digit at that spot, throws and ends the main load.
                    tp.Reason = (fmBindReasonsEnum)int.Parse(tmpStr[2].ToString());
                    
                    // Each point carries the alarm's priority as its status.
                    tp.Status = alarm.Priority;
                    points.Add(tp);
                }
                points = obj.ExcludeGPSFluctuation(points);
                fmReportsClass r = new fmReportsClass();
                // Route thinning runs on the time-ordered list that remains after fluctuation
                // filtering.
                points = r.smallingRoute(points, obj);
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                ret = ex.Message;
            }
            finally
            {
                // Runs after both success and failure, so an empty range and an exception both
                // lead here. It tries the two single points whose uid equals AEnd and ZEnd and
                // ignores any error while doing so.
                if (points.Count == 0)
                {
                    try
                    {
                        MySqlDataAdapter ad = new MySqlDataAdapter("", cn);
                        DataTable dt = new DataTable();
                        ad.SelectCommand.CommandText = string.Format("select * from fm_t{0} where uid ={1}", obj.IMEI, alarm.AEnd);
                        ad.Fill(dt);
                        if (dt.Rows.Count > 0)
                        {
                            fmTrackPoint tp = new fmTrackPoint();
                            tp.Lat = (double)dt.Rows[0]["lat"];
                            tp.Lon = (double)dt.Rows[0]["lon"];
                            tp.Uid = (long)dt.Rows[0]["uid"];
                            tp.Packet = (byte[])dt.Rows[0]["paket"];
                            string tmpStr = dt.Rows[0]["coordtype"].ToString();
                            tp.Reason = (fmBindReasonsEnum)int.Parse(tmpStr[2].ToString());
                                
                            tp.Status = alarm.Priority;
                            points.Add(tp);
                        }
                        ad = new MySqlDataAdapter("", cn);
                        dt = new DataTable();
                        ad.SelectCommand.CommandText = string.Format("select * from fm_t{0} where uid ={1}", obj.IMEI, alarm.ZEnd);
                        ad.Fill(dt);
                        if (dt.Rows.Count > 0)
                        {
                            fmTrackPoint tp = new fmTrackPoint();
                            tp.Lat = (double)dt.Rows[0]["lat"];
                            tp.Lon = (double)dt.Rows[0]["lon"];
                            tp.Uid = (long)dt.Rows[0]["uid"];
                            tp.Packet = (byte[])dt.Rows[0]["paket"];
                            string tmpStr = dt.Rows[0]["coordtype"].ToString();
                            tp.Reason = (fmBindReasonsEnum)int.Parse(tmpStr[2].ToString());
                            tp.Status = alarm.Priority;
                            points.Add(tp);
                        }
                        // The fallback points also pass fluctuation filtering, but they skip route
                        // thinning.
                        points = obj.ExcludeGPSFluctuation(points);
                    }
                    catch
                    { }
                }
            }
            return ret;
        }

        /// <summary>
        /// Decodes each point's stored packet and keeps those with GPS data, replacing their
        /// coordinates with the point's lat and lon. Points that fail to decode are dropped, so the
        /// result can be shorter than the input.
        /// </summary>
        public List<LanviNo.Terminal_Paket> getPaket(fmObject obj, List<fmTrackPoint> points)
        {
            LanviNo.LanviNo scrutiny = new LanviNo.LanviNo();
            List<LanviNo.Terminal_Paket> ret = new List<Terminal_Paket>();
            LanviNo.Terminal_Paket pak = new Terminal_Paket();
            for (int i = 0; i < points.Count; i++)
            {
                if (scrutiny.Razbor(points[i].Packet, out pak))
                    if (pak.GPSData != null)
                    {
                        pak.GPSData.Latitude = points[i].Lat;
                        pak.GPSData.Longitude = points[i].Lon;
                        ret.Add(pak);
                    }
            }
            return ret;
        }

        /// <summary>
        /// Speed statistics over valid GPS packets only. s starts at the last index and drops to
        /// the first valid one, so start and the initial min come from the first valid packet. e
        /// only rises, so stop ends as the last valid speed, and max starts at 0. avg divides the
        /// sum of valid speeds by pakets.Count. For example, speeds 40 and 60 plus one invalid
        /// packet give start 40, stop 60, min 40, max 60 and avg 100 / 3.
        /// </summary>
        private void getSpeedValues(List<LanviNo.Terminal_Paket> pakets, out double max, out double min, out double avg, out double start, out double stop)
        {
            max = 0; min = 0; avg = 0; start = 0; stop = 0;
            double summ = 0;
            int e = 0;
            int s = pakets.Count - 1;
            for (int i = 0; i < pakets.Count; i++)
            {
                if (pakets[i].GPSData == null || pakets[i].GPSData.State != GPSstate.GPS_valid)
                    continue;
                if (i <= s)
                {
                    start = pakets[i].GPSData.Speed;
                    min = pakets[i].GPSData.Speed;
                    s = i;
                }
                if (i >= e)
                {
                    stop = pakets[i].GPSData.Speed;
                    e = i;
                }
                max = Math.Max(max, pakets[i].GPSData.Speed);
                min = Math.Min(min, pakets[i].GPSData.Speed);
                summ += pakets[i].GPSData.Speed;
            }
            avg = summ / pakets.Count;
        }

        /// <summary>
        /// Sums distances between consecutive valid GPS fixes, altitude included. Invalid packets
        /// are skipped, so the step joins the valid fixes on either side of them.
        /// </summary>
        public double getDistance(List<LanviNo.Terminal_Paket> pakets)
        {
            double ret = 0;
            CountDistanceClass dist = new CountDistanceClass();
            List<Terminal_Paket> tmp = new List<Terminal_Paket>();
            
            for (int i = 0; i < pakets.Count; i++)
                if (pakets[i].GPSData != null && pakets[i].GPSData.State == GPSstate.GPS_valid)
                        tmp.Add(pakets[i]);
            
            for (int i = 0; i < tmp.Count - 1; i++)
                ret += dist.Distance(tmp[i].GPSData.Latitude, tmp[i].GPSData.Longitude, tmp[i + 1].GPSData.Latitude, tmp[i + 1].GPSData.Longitude, tmp[i].GPSData.Altitude, tmp[i + 1].GPSData.Altitude);

            return ret;
        }

        /// <summary>
        /// Перевод double в стринг и обратно (для избежания падений из-за разрыва между мачинными и человеческими настройками в MySQL и VS)
        /// </summary>
        /// <param name="val">Число</param>
        /// <returns>Стринг</returns>
        private double doubleToStr(double val)
        {
            string ret = val.ToString("#########.##");
            if (val == 0)
                ret = "0";
            if (val > 0 && val < 1)
                ret = "0" + ret;
            ret = ret.Trim();
            if (string.IsNullOrEmpty(ret))
                return 0;
            double tmp = 0;
            try
            {
                // Parsing uses the current culture. If it fails, the decimal separator is swapped
                // between comma and dot and the string is parsed again.
                tmp = double.Parse(ret);
            }
            catch
            {
                if (ret.Contains(","))
                    ret = ret.Replace(',', '.');
                else if (ret.Contains("."))
                    ret = ret.Replace('.', ',');
                tmp = double.Parse(ret);
            }
            return tmp;
        }

        /// <summary>
        /// Отсеиваем поля, не выбранные в фильтре
        /// </summary>
        /// <param name="data">Входная таблица</param>
        /// <param name="outdata">Выходная таблица</param>
        private void filterFields(DataTable data, out DataTable outdata)
        {
            outdata = data;
            if (!ReportFields.Contains(fmFilterFieldEnum.FF_CountNum))
                outdata.Columns.Remove("NumColumn");
            if (!ReportFields.Contains(fmFilterFieldEnum.FF_AvgSpeed))
                outdata.Columns.Remove("AvgSpeedColumn");
            if (!ReportFields.Contains(fmFilterFieldEnum.FF_Distance))
                outdata.Columns.Remove("DistanceColumn");
            if (!ReportFields.Contains(fmFilterFieldEnum.FF_Fuel))
                outdata.Columns.Remove("FuelColumn");
            if (!ReportFields.Contains(fmFilterFieldEnum.FF_NormFuel))
                outdata.Columns.Remove("NormFuelColumn");
            if (!ReportFields.Contains(fmFilterFieldEnum.FF_DistFuel))
                outdata.Columns.Remove("DistFuelColumn");
            if (!ReportFields.Contains(fmFilterFieldEnum.FF_MaxSpeed))
                outdata.Columns.Remove("MaxSpeedColumn");
            if (!ReportFields.Contains(fmFilterFieldEnum.FF_Message))
                outdata.Columns.Remove("MessageColumn");
            if (!ReportFields.Contains(fmFilterFieldEnum.FF_MinSpeed))
                outdata.Columns.Remove("MinSpeedColumn");
            if (!ReportFields.Contains(fmFilterFieldEnum.FF_MotoHours))
                outdata.Columns.Remove("MotoHoursColumn");
            if (!ReportFields.Contains(fmFilterFieldEnum.FF_ObjectGroupName))
                outdata.Columns.Remove("GroupNameColumn");
            if (!ReportFields.Contains(fmFilterFieldEnum.FF_ObjectName))
                outdata.Columns.Remove("ObjectNameColumn");
            if (!ReportFields.Contains(fmFilterFieldEnum.FF_SensorName))
                outdata.Columns.Remove("SensorColumn");
            if (!ReportFields.Contains(fmFilterFieldEnum.FF_StartDate))
                outdata.Columns.Remove("StartDateColumn");
            if (!ReportFields.Contains(fmFilterFieldEnum.FF_StopDate))
                outdata.Columns.Remove("StopDateColumn");
            if (!ReportFields.Contains(fmFilterFieldEnum.FF_RunTime))
                outdata.Columns.Remove("RunTimeColumn");
            if (!ReportFields.Contains(fmFilterFieldEnum.FF_ParkingTime))
                outdata.Columns.Remove("ParkingTimeColumn");
            if (!ReportFields.Contains(fmFilterFieldEnum.FF_MaxDistance))
                outdata.Columns.Remove("MaxDistanceColumn");
            if (!ReportFields.Contains(fmFilterFieldEnum.FF_Hours))
                outdata.Columns.Remove("HoursColumn");
            if (!ReportFields.Contains(fmFilterFieldEnum.FF_AvgParamValue))
                outdata.Columns.Remove("AvgParamColumn");
            if (!ReportFields.Contains(fmFilterFieldEnum.FF_MaxParamValue))
                outdata.Columns.Remove("MaxParamColumn");
            if (!ReportFields.Contains(fmFilterFieldEnum.FF_MinParamValue))
                outdata.Columns.Remove("MinParamColumn");
            if (!ReportFields.Contains(fmFilterFieldEnum.FF_StartParamValue))
                outdata.Columns.Remove("StartParamColumn");
            if (!ReportFields.Contains(fmFilterFieldEnum.FF_StopParamValue))
                outdata.Columns.Remove("StopParamColumn");
            if (!ReportFields.Contains(fmFilterFieldEnum.FF_StartAddress))
                outdata.Columns.Remove("StartAddressColumn");
            if (!ReportFields.Contains(fmFilterFieldEnum.FF_StopAddress))
                outdata.Columns.Remove("StopAddressColumn");
        }

        /// <summary>
        /// Вычисление максимального расстояния внутри области
        /// </summary>
        /// <param name="alarm">Тревога</param>
        /// <param name="pakets">Пакеты</param>
        /// <param name="dist">Расстояние</param>
        private void getMaxDistanceOnZone(fmAlarms alarm, List<LanviNo.Terminal_Paket> pakets, ref MySqlConnection conn, out double dist)
        {
            dist = 0;
            fmAlarmFeature feature = new fmAlarmFeature();
            feature.Uid = alarm.SensorId;
            string loadError = feature.loadFeature(ref conn);
            if (loadError != null)
                return;
            if (feature.FeatureType != fmAlarmFeatureEnum.AF_AllowZone)
                return;
            CountDistanceClass countCl = new CountDistanceClass();
            List<Terminal_Paket> filtr = new List<Terminal_Paket>();
            for (int i = 0; i < pakets.Count; i++)
                if (pakets[i].GPSData != null && pakets[i].GPSData.State == GPSstate.GPS_valid)
                    filtr.Add(pakets[i]);

            for (int i = 0; i < filtr.Count; i++)
            {
                double step_distanceCalc = 50000000;
                for (int j = 0; j < feature.Points.Count; j++)
                {
                    step_distanceCalc = Math.Min(step_distanceCalc, countCl.Distance(filtr[i].GPSData.Latitude,
                                                            filtr[i].GPSData.Longitude,
                                                            feature.Points[j].Lat, feature.Points[j].Lon, 0, 0));
                }
                dist = Math.Max(dist, step_distanceCalc);
            }
        }

        /// <summary>
        /// Вычисление максимального удаления от маршрута
        /// </summary>
        /// <param name="alarm">Тревога</param>
        /// <param name="pakets">Пакеты</param>
        /// <param name="dist">Расстояние</param>
        private void getMaxDistanceOnTrack(fmAlarms alarm, List<LanviNo.Terminal_Paket> pakets, ref MySqlConnection conn, out double dist)
        {
            dist = 0;
            fmAlarmFeature feature = new fmAlarmFeature();
            feature.Uid = alarm.SensorId;
            string loadError = feature.loadFeature(ref conn);
            if (loadError != null)
                return;
            List<Terminal_Paket> filtr = new List<Terminal_Paket>();
            for (int i = 0; i < pakets.Count; i++)
                if (pakets[i].GPSData != null && pakets[i].GPSData.State == GPSstate.GPS_valid)
                    filtr.Add(pakets[i]);

            for (int i = 0; i < filtr.Count; i++)
            {


                double tmpDist = feature.GetDistFromPointToPolyline(filtr[i].GPSData.Latitude,
                    filtr[i].GPSData.Longitude, true);
                if(tmpDist == 1000000)
                    tmpDist = 0;
                dist = Math.Max(dist, tmpDist);
            }
        }

        /// <summary>
        /// Данные о параметрах контрольного датчика
        /// </summary>
        /// <param name="alarm">Тревога, в которой этот датчик упоминется</param>
        private void getSensorControlledParamValues(fmAlarms alarm, fmObject obj, List<LanviNo.Terminal_Paket> pakets, out double max, out double min, out double avg, out double start, out double stop)
        {
            max = 0;
            min = 0;
            avg = 0;
            stop = 0;
            start = 0;
            fmSensor tmpSens = null;
            for (int i = 0; i < obj.Sensors.Count; i++)
            {
                if (obj.Sensors[i].SensorId == alarm.SensorId)
                {
                    tmpSens = obj.Sensors[i];
                    break;
                }
            }
            if (tmpSens == null)
                return;
            
            if (alarm.SensorId == 20)
            {
                getSpeedValues(pakets, out max, out min, out avg, out start, out stop);
            }
            else
            {
                List<double> vals = new List<double>();


                // These three object values decide which id range is read as an analog, digital or
                // other input.
                int analogCount = obj.getAnalogCount;
                int digitStartCount = obj.getDigitalStartNum;
                int delta = obj.getDelta;
                for (int i = 0; i < pakets.Count; i++)
                {
                    if (pakets[i].IOData == null)
                        continue;

                    // The element is passed by ref through a local and stored back. Whatever
                    // editTPExtPowerDepence sets ends up in the caller's list and is seen by
                    // getMotoHours afterwards.
                    LanviNo.Terminal_Paket tmppak = pakets[i];
                    fmUtils.editTPExtPowerDepence(ref tmppak, obj);
                    pakets[i] = tmppak;
                    
                    double val = 0;
                    // Ids from 1 to analogCount are read as analog or extended values and
                    // calibrated by the sensor's own type. The branches are independent ifs, so
                    // the last matching one sets val.
                    if (alarm.SensorId >= 1 && alarm.SensorId <= analogCount)
                    {
                        if (tmpSens.SensorType == fmSensorTypeEnum.ST_Fuel)
                        {
                            val = pakets[i].IOData.getAnalogInputValue((int)alarm.SensorId);
                            val = ((fmFuelSensor)tmpSens).getCalibrValue(val);
                        }
                        if (tmpSens.SensorType == fmSensorTypeEnum.ST_Weight)
                        {
                            val = pakets[i].IOData.getAnalogInputValue((int)alarm.SensorId);
                            val = ((fmWeightSensor)tmpSens).getCalibrValue(val);
                        }
                        if (tmpSens.SensorType == fmSensorTypeEnum.ST_TankFuel)
                        {
                            val = pakets[i].IOData.getAnalogInputValue((int)alarm.SensorId);
                            val = ((fmTankFuelSensor)tmpSens).getCalibrValue(val);
                        }
                        if (tmpSens.SensorType == fmSensorTypeEnum.ST_StrelaD232)
                        {
                            if (pakets[i].ExtendedData != null)
                            {
                                val = pakets[i].ExtendedData.getDUTstrelaD232();
                                // A reading of -1 drops the packet from the statistics entirely
                                // instead of adding 0.
                                if(val == -1)
                                    continue;
                                val = ((fmRS232Sensor)tmpSens).getCalibrValue(val);
                            }
                        }
                        if(tmpSens.SensorType == fmSensorTypeEnum.ST_LLS)
                        {
                            if(pakets[i].ExtendedData != null)
                            {
                                val = pakets[i].ExtendedData.getDUTstrelaD232(((fmLLSSensor)tmpSens).lls_number);
                                if (val == -1)
                                    continue;
                                val = ((fmLLSSensor)tmpSens).getCalibrValue(val);
                            }
                        }
                        if (tmpSens.SensorType == fmSensorTypeEnum.ST_Analog)
                        {
                            val = pakets[i].IOData.getAnalogInputValue((int)alarm.SensorId);
                            val = ((fmAnalogSensor)tmpSens).getCalibrValue(val);
                        }
                        if (tmpSens.SensorType == fmSensorTypeEnum.ST_Term)
                        {
                            val = pakets[i].IOData.getAnalogInputValue((int)alarm.SensorId);
                            val = ((fmTermoSensor)tmpSens).getCalibrValue(val);
                        }
                        if (tmpSens.SensorType == fmSensorTypeEnum.ST_Frequency)
                        {
                            if (pakets[i].ExtendedData != null)
                            {
                                val = pakets[i].ExtendedData.getCounter(1);
                                val = ((fmFrequencySensor)tmpSens).getCalibrValue(val);
                            }
                        }
                        if (tmpSens.SensorType == fmSensorTypeEnum.ST_Counter)
                        {
                            if (pakets[i].ExtendedData != null)
                            {
                                val = pakets[i].ExtendedData.getCounter(tmpSens.getCounterNum());
                                val = ((fmCounterSensorClass)tmpSens).getCalibrValue(val);
                            }
                        }
                    }
                    // Ids strictly between analogCount and digitStartCount are digital inputs at
                    // index SensorId minus delta, counted as 1 or 0.
                    if (alarm.SensorId > analogCount && alarm.SensorId < digitStartCount)
                    {
                        if (pakets[i].IOData.getDigitInputValue((int)alarm.SensorId - delta))
                            val = 1;
                        else
                            val = 0;
                    }
                    // Ids 21 and 22 take the terminal's ExtPower and IntPower readings.
                    if (alarm.SensorId == 21)
                    {
                        val = pakets[i].TerminalInfo.ExtPower;
                    }
                    if (alarm.SensorId == 22)
                    {
                        val = pakets[i].TerminalInfo.IntPower;
                    }
                    // Chosen by sensor type rather than by id range, so it can overwrite a value
                    // set above. The thermo input index is SensorId minus 56, and a NaN reading
                    // drops the packet.
                    if (tmpSens.SensorType == fmSensorTypeEnum.ST_1WireTerm)
                    {
                        if (pakets[i].IOData != null)
                        {
                            double termVal = pakets[i].IOData.getThermoInputValue(tmpSens.SensorId - 56);
                            if (Double.IsNaN(termVal))
                                continue;
                            val = ((fm1WireTermoSensor)tmpSens).getCalibrValue(termVal);
                        }
                    }
                    // A packet for which no branch applied still adds 0.
                    vals.Add(val);
                }
                getMaxMinAvgValues(vals, out max, out min, out avg);
                if (vals.Count>0)
                {
                    start = vals[0];
                    stop = vals[vals.Count - 1];
                }
            }
        }

        
        
        /// <summary>
        /// Получение максимального, минимального и среднего значений списка
        /// </summary>
        /// <param name="list">Список</param>
        /// <param name="max">Максимальное значение</param>
        /// <param name="min">Минимальное значение</param>
        /// <param name="avg">Среднее значение</param>
        private void getMaxMinAvgValues(List<double> list, out double max, out double min, out double avg)
        {
            // An empty list gives three zeros. For example, 2, 5 and 8 give max 8, min 2 and avg
            // 5.
            max = 0;
            min = 0;
            avg = 0;
            if (list.Count == 0)
                return;
            max = list[0];
            min = list[0];
            avg = list[0];
            double tmpAvg = 0;
            for (int i = 0; i < list.Count; i++)
            {
                max = Math.Max(max, list[i]);
                min = Math.Min(min, list[i]);
                tmpAvg += list[i];
            }
            avg = tmpAvg / list.Count;
        }

        
        /// <summary>
        /// Функция получения информации о стоянках по пакетам
        /// </summary>
        /// <param name="pakets">Пакеты</param>
        /// <param name="minSpeed">Стоянки рассчитываются по скорости меньше указанной</param>
        /// <param name="conn">Текущее подключение к БД</param>
        /// <param name="Object">Объект расчёта</param>
        /// <param name="parking">Информация о всех стоянках</param>
        public void getParking(fmObject Object, List<LanviNo.Terminal_Paket> pakets, double minSpeed, out fmParkingClass parking, ref MySqlConnection conn, bool needAddress, ref FM_Address addr, DateTime start_time, DateTime end_time, long userGroupID)
        {
            // Same as the full overload, with countDistance set to true.
            parking = new fmParkingClass();
            getParking(Object, pakets, minSpeed, out parking, ref conn, needAddress, ref addr, start_time, end_time, userGroupID, true);
        }


        /// <summary>
        /// Функция получения информации о стоянках по пакетам
        /// </summary>
        /// <param name="pakets">Пакеты</param>
        /// <param name="minSpeed">Стоянки рассчитываются по скорости меньше указанной</param>
        /// <param name="conn">Текущее подключение к БД</param>
        /// <param name="Object">Объект расчёта</param>
        /// <param name="parking">Информация о всех стоянках</param>
        public void getParking(fmObject Object, List<LanviNo.Terminal_Paket> pakets, double minSpeed, out fmParkingClass parking, ref MySqlConnection conn, bool needAddress, ref FM_Address addr, DateTime start_time, DateTime end_time, long userGroupID, bool countDistance)
        {
            // Finds parking periods: runs of valid fixes with speed at or below minSpeed. The list
            // is padded with points at start_time and end_time that carry the first and last fix's
            // position. When the first or last fix is faster than correctSpeed, an extra
            // zero-speed point one second outside it is added, so the period starts or ends
            // stopped. A second pass adds addresses and cumulative distance. Errors are reported,
            // and the list built so far is returned.
            List<LanviNo.Terminal_Paket> valid = new List<Terminal_Paket>();
            parking = new fmParkingClass();
            try
            {
                for (int i = 0; i < pakets.Count; i++)
                    if (pakets[i].GPSData != null && pakets[i].GPSData.State == GPSstate.GPS_valid)
                        valid.Add(pakets[i]);

                parking.Parking = new List<fmParkingInfoClass>();
                parking.ObjectId = Object.Uid;
                // Fewer than two valid fixes return an empty parking list that still carries the
                // object id.
                if (valid.Count < 2)
                {
                    return;
                }

                Terminal_Paket tmpFirst = new Terminal_Paket();
                // tmpPaket and tmpFirst share the GPSData object returned by cloneShallow, so
                // zeroing Speed on one zeroes both.
                tmpFirst.GPSData = fmReportsClass.cloneShallow(valid[0].GPSData);
                tmpFirst.Time = valid[0].Time;
                if (tmpFirst.GPSData.Speed > Object.correctSpeed)
                {
                    Terminal_Paket tmpPaket = new Terminal_Paket();
                    tmpPaket.GPSData = tmpFirst.GPSData;
                    tmpPaket.Time = tmpFirst.Time.AddSeconds(-1);
                    tmpPaket.GPSData.Speed = 0;
                    valid.Insert(0, tmpPaket);
                    tmpFirst.GPSData.Speed = 0;
                }
                tmpFirst.Time = start_time;
                valid.Insert(0, tmpFirst);

                Terminal_Paket tmpLast = new Terminal_Paket();
                tmpLast.GPSData = fmReportsClass.cloneShallow(valid[valid.Count - 1].GPSData);
                tmpLast.Time = valid[valid.Count - 1].Time;
                if (tmpLast.GPSData.Speed > Object.correctSpeed)
                {
                    Terminal_Paket tmpPaket = new Terminal_Paket();
                    tmpPaket.GPSData = tmpLast.GPSData;
                    tmpPaket.Time = tmpLast.Time.AddSeconds(1);
                    tmpPaket.GPSData.Speed = 0;
                    valid.Add(tmpPaket);
                    tmpLast.GPSData.Speed = 0;
                }
                tmpLast.Time = end_time;
                valid.Add(tmpLast);

                // A slow first point opens a parking at once, because the loop below opens one
                // only on a change from fast to slow.
                if (valid[0].GPSData.Speed <= minSpeed)
                {
                    fmParkingInfoClass inf = new fmParkingInfoClass();
                    inf.StartTime = valid[0].Time;
                    inf.StopTime = inf.StartTime;
                    inf.lat = valid[0].GPSData.Latitude;
                    inf.lon = valid[0].GPSData.Longitude;
                    parking.Parking.Add(inf);
                }

                CountDistanceClass dist = new CountDistanceClass();
                double distance = 0;
                List<Terminal_Paket> withoutMistakes = new List<Terminal_Paket>();
                withoutMistakes.Add(valid[0]);
                fmReportsClass rep = new fmReportsClass();

                // Each slow point extends the latest parking's StopTime, and the first fast point
                // after a stop closes it at the previous point. For example, with minSpeed 3,
                // speeds 0, 0, 20, 2 and 1 at 10:00, 10:05, 10:10, 10:15 and 10:20 give parkings
                // 10:00–10:05 and 10:15–10:20.
                for (int i = 1; i < valid.Count; i++)
                {
                    
                    withoutMistakes.Add(valid[i]);
                    if (valid[i].GPSData.Speed <= minSpeed)
                    {
                        if (valid[i - 1].GPSData.Speed > minSpeed)
                        {
                            fmParkingInfoClass inf = new fmParkingInfoClass();
                            inf.StartTime = valid[i].Time;
                            inf.StopTime = inf.StartTime;

                            inf.Distance = distance;
                            inf.lat = valid[i].GPSData.Latitude;
                            inf.lon = valid[i].GPSData.Longitude;
                            parking.Parking.Add(inf);
                        }
                        if (valid[i - 1].GPSData.Speed <= minSpeed)
                        {
                            parking.Parking[parking.Parking.Count - 1].StopTime = valid[i].Time;
                            parking.Parking[parking.Parking.Count - 1].Distance = distance;
                        }
                    }
                    else
                    {
                        if (valid[i - 1].GPSData.Speed <= minSpeed)
                        {
                            parking.Parking[parking.Parking.Count - 1].StopTime = valid[i - 1].Time;
                            parking.Parking[parking.Parking.Count - 1].Distance = distance;
                        }
                    }
                }
                distance = 0;
                int startIndex = 0;

                for (int i = 0; i < parking.Parking.Count; i++)
                {
                    TimeSpan tmpSpan = parking.Parking[i].StopTime - parking.Parking[i].StartTime;
                    parking.Parking[i].Address = "";
                    // Parkings of one minute or less get no address and add no distance. For
                    // parkings over two minutes, an address is looked up when needAddress is set,
                    // and lookup errors are ignored.
                    if (tmpSpan.TotalMinutes > 1)
                    {
                        if (tmpSpan.TotalMinutes > 2)
                        {
                            if (needAddress)
                            {
                                try
                                {
                                    parking.Parking[i].Address = addr.GetAddress(ref conn, parking.Parking[i].lon, parking.Parking[i].lat, Object.GroupId, true, userGroupID);
                                }
                                catch
                                {
                                }
                            }
                        }
                        // Distance is cumulative from the start. Packets from startIndex up to the
                        // one whose time equals this parking's StartTime are measured and added in
                        // km. startIndex then moves to that packet, so the next segment starts
                        // there.
                        if (countDistance)
                        {
                            withoutMistakes = new List<Terminal_Paket>();
                            for (int j = startIndex; j < valid.Count; j++)
                            {
                                withoutMistakes.Add(valid[j]);
                                if (valid[j].Time == parking.Parking[i].StartTime)
                                {
                                    startIndex = j;
                                    break;
                                }
                            }
                            DateTime s, e;
                            if (withoutMistakes.Count>0)
                                distance += rep.getDistance(withoutMistakes, out s, out e, Object, true) / 1000;
                        }
                    }
                    // Every parking, short or not, gets the running total reached so far,
                    // replacing the value set in the first loop.
                    parking.Parking[i].Distance = distance;
                }
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
            }
        }

        /// <summary>
        /// Computes zone alarms from the track instead of reading stored ones. It loads features
        /// linked to the object in fm_alarmobject and multiple zones linked in fm_multalarmobject,
        /// skipping any that fail to load. Each one gets the same packet list for first..second,
        /// fetched once. The result is sorted by time. Any exception is reported and returns an
        /// empty list, even if some alarms were already computed.
        /// </summary>
        public List<fmAlarms> getFeaturesPostAlarm(fmObject obj, ref MySqlConnection conn, DateTime first, DateTime second)
        {
            List<fmAlarms> ret = new List<fmAlarms>();
            try
            {
                DataTable dt = new DataTable();
                MySqlDataAdapter ad = new MySqlDataAdapter("", conn);
                string sel;
                // using disposes the adapter, so a new one is created for the second query.
                using (ad)
                {
                    sel = string.Format("select distinct alarmfid from fm_alarmobject where objid={0}", obj.Uid);
                    ad.SelectCommand.CommandText = sel;
                    ad.Fill(dt);
                }
                List<fmAlarmFeature> features = new List<fmAlarmFeature>();
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    long tmpUid = Convert.ToInt64(dt.Rows[i]["alarmfid"]);
                    fmAlarmFeature af = new fmAlarmFeature();
                    af.Uid = tmpUid;
                    string ln = af.loadFeature(ref conn);
                    if (ln == null)
                        features.Add(af);
                }
                List<fmAlarms> alarms = new List<fmAlarms>();
                fmReportsClass rep = new fmReportsClass();
                List<LanviNo.Terminal_Paket> tmpPakets = rep.getGPSPackets(obj, first, second, ref conn);
                for (int i = 0; i < features.Count; i++)
                {
                    alarms.AddRange(features[i].getPostAlarms(obj, tmpPakets, ref conn));
                }
                dt = new DataTable();
                ad = new MySqlDataAdapter("", conn);
                using (ad)
                {
                    sel = string.Format("select distinct alarmfid from fm_multalarmobject where objid={0}", obj.Uid);
                    ad.SelectCommand.CommandText = sel;
                    dt = new DataTable();
                    ad.Fill(dt);
                }
                List<fmMultipleZone> multFeatures = new List<fmMultipleZone>();
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    long tmpUid = Convert.ToInt64(dt.Rows[i]["alarmfid"]);
                    fmMultipleZone af = new fmMultipleZone();
                    af.Uid = tmpUid;
                    string ln = af.loadFeature(ref conn);
                    if (ln == null)
                        multFeatures.Add(af);
                }
                for (int i = 0; i < multFeatures.Count; i++)
                {
                    alarms.AddRange(multFeatures[i].getPostAlarms(obj, tmpPakets, ref conn));
                }
                if (alarms.Count > 0)
                    ret = rep.sortAlarmByTime(alarms);
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
            }
            return ret;
        }
    }
}
