/*
 * Runs the tracking poll cycle. startPoll opens three MySQL connections, loads the last known
 * points into PollingInfo, arms a one-shot poll timer and a five-minute timer that reloads the
 * IMEIs selected for 1C export, and starts the task and route managers. When 1C export is enabled,
 * it also adjusts the fm_1c_object and fm_1c_history schemas, copies tracked objects into
 * fm_1c_object and loads the selected IMEI file. stopPoll stops the timers and managers that
 * startPoll started. PollingInfo can be written to poll.cfg in the startup folder with
 * BinaryFormatter and read back, with a binder limiting which types may be rebuilt.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using System.Data;
using MySql.Data.MySqlClient;
using System.IO;
using System.Net.Sockets;
using LanviNo;
using System.Threading;
using System.Timers;
using System.Reflection;
namespace FM_Library
{
    [Serializable()]
    public partial class fmPollCoords
    {
        public event updateObjectsDelegate needUpdateObjectsEvent;
        public event sendSMSDelegate sendSMSEvent;
        LanviNo.LanviNo PacketParser = new LanviNo.LanviNo();
        /// <summary>
        /// NonSerialized keeps live timers out of binary serialization of this Serializable class;
        /// pollTimer and pollTimerSelectedImei are created anew by startPoll.
        /// </summary>
        [NonSerializedAttribute]
        System.Timers.Timer pollTimer;
        [NonSerializedAttribute]
        System.Timers.Timer pollTimerBB;
        [NonSerializedAttribute]
        System.Timers.Timer pollTimerSelectedImei;
        public List<string> unrestrictedTerminals = new List<string>();    //Список термилалов с отключенным простоем
        /// <summary>
        /// Filled by LoadSelectedImei, one trimmed line per entry. It is cleared before each read,
        /// so a missing file leaves it empty.
        /// </summary>
        protected List<string> selectedimei = new List<string>(); //Список избранных объектов по которым нужно сделать выгрузку в 1С
        /// <summary>
        /// Also excluded from serialization. startPoll opens onlineConnection, blackConnection and
        /// FluctConn, and opens Connection1C only when Config1C.use1C is true.
        /// </summary>
        [NonSerializedAttribute]
        MySqlConnection onlineConnection, blackConnection, Connection1C, FluctConn;
        /// <summary>
        /// Becomes true only after all three connections open and the last points load; stopPoll
        /// sets it back to false.
        /// </summary>
        bool pollStarted = false;
        public fmPollInfo PollingInfo;//Основной класс с информацией о слежении
        fm1CServerConfiguration Config1C = new fm1CServerConfiguration();  //Конфигурация выгрузки в 1С
        /// <summary>
        /// Period is also passed as the System.Timers.Timer interval, so it is in milliseconds.
        /// </summary>
        int pollPeriod; //Период опроса
        int pollCount;   //Количество точек, сохраняемых при слежении
        public event lastCycleTimeDelegate lastCycleTime;
        /// <summary>
        /// Stays null until startPoll creates it, which is why the forwarding methods below check
        /// for null.
        /// </summary>
        fmTaskWayManager taskWayManager;//Обработчик заданий
        fmRouteManage routeManager; //Обработчик маршрутов
        /// <summary>
        /// Reset to false by startPoll each time polling starts.
        /// </summary>
        private bool inParsing = false;  //Указывает, было ли завершено выполнение последней операции парсинга данных
        private Hashtable melviNorNeoRFIDs = new Hashtable();

        /// <summary>
        /// Only PollingInfo is created here; connections, timers and managers wait for startPoll.
        /// </summary>
        public fmPollCoords()
        {
            PollingInfo = new fmPollInfo();
        }

        //Обновить информацию по заданию
        public void updateTaskWayInfo(long uid, bool delete)
        {
            // Before startPoll the manager is null and the call is silently dropped;
            // addTaskWayInfo, updateRouteInfo and addRouteInfo behave the same way.
            if (taskWayManager != null) taskWayManager.updateTaskWayInfo(uid, delete);
        }

        //Добавить задание
        public void addTaskWayInfo(fmTaskWay task)
        {
            if (taskWayManager != null) taskWayManager.addTaskWay(task);
        }

        //Обновить информацию по плановому маршруту
        public void updateRouteInfo(fmObject obj, fmRouteClass route, bool isDelete)
        {
            if (routeManager != null) routeManager.updateRoute(obj, route, isDelete);
        }

        //Добавить плановый маршрут
        public void addRouteInfo(fmObject obj, fmRouteClass route)
        {
            if (routeManager != null) routeManager.addRoute(obj, route);
        }

        /// <summary>
        /// Запуск слежения
        /// </summary>
        /// <param name="Period">Период слежения</param>
        /// <param name="PointCount">Количество точек, которые будут отображены при слежении</param>
        /// <returns>собственно, сообщение об ошибке в случае чего</returns>
        public string startPoll(int Period, int PointCount)
        {
            // ret stays null on success. The outer catch sets it to the exception text when the
            // main setup fails, while failures inside the 1C block are swallowed and never reach
            // it.
            string ret = null;


            try
            {
                // Three separate connections share one connection string. blackConnection must be
                // open before loadLastPoints uses it a few lines below.
                onlineConnection = new MySqlConnection(fmServer.getConnectionString());
                onlineConnection.Open();
                blackConnection = new MySqlConnection(fmServer.getConnectionString());
                blackConnection.Open();
                FluctConn = new MySqlConnection(fmServer.getConnectionString());
                FluctConn.Open();
                // If an Open or this load throws, control jumps to the outer catch before
                // pollStarted is set, so the flag stays false and no timer is created.
                PollingInfo.loadLastPoints(ref blackConnection);
                pollStarted = true;

                pollPeriod = Period;
                pollCount = PointCount;
                //Создаем таймер, определяющий цикл опроса
                pollTimer = new System.Timers.Timer(Period);
                // With AutoReset false the poll timer raises Elapsed once per Start; with Period
                // 1000 it fires a single time one second after Start.
                pollTimer.AutoReset = false;
                pollTimer.Elapsed += new System.Timers.ElapsedEventHandler(pollTimer_Elapsed);
                pollTimer.Start();
                inParsing = false;

                //Создаем таймер, определяющий цикл опроса выбранных в 1С объектов
                pollTimerSelectedImei = new System.Timers.Timer(300000);
                pollTimerSelectedImei.Elapsed += new System.Timers.ElapsedEventHandler(pollTimerSelectedImei_Elapsed);
                pollTimerSelectedImei.Start();

                // Both managers are created and started on every startPoll; stopPoll calls stop on
                // each.
                taskWayManager = new fmTaskWayManager();
                taskWayManager.start();
                routeManager = new fmRouteManage();
                routeManager.start();

                //Если необходимо, грузим данные в 1С
                Config1C.loadConfig();
                // The whole 1C block is best effort. Any exception, including a failed
                // Connection1C.Open, is absorbed by the empty catch at its end, and startPoll
                // still returns null.
                try
                {
                    if (Config1C.use1C)
                    {
                        Connection1C = new MySqlConnection(Config1C.getConnString());
                        Connection1C.Open();
                        //Корректировка для первоначального создания таблиц (исключение)
                        try
                        {
                            // Each schema statement has its own empty catch, so one failing ALTER
                            // does not stop the ones after it.
                            MySqlCommand cmd = new MySqlCommand("alter table fm_1c_object MODIFY counter1 double", Connection1C);
                            cmd.ExecuteNonQuery();
                        }
                        catch { }
                       

                        try
                        {
                            MySqlCommand cmd = new MySqlCommand("alter table fm_1c_object MODIFY counter2 double", Connection1C);
                            cmd.ExecuteNonQuery();
                        }
                        catch { }

                        try
                        {
                            MySqlCommand cmd = new MySqlCommand("alter table fm_1c_object MODIFY counter3 double", Connection1C);
                            cmd.ExecuteNonQuery();
                        }
                        catch { }

                        try
                        {
                            MySqlCommand cmd = new MySqlCommand("alter table fm_1c_object MODIFY counter4 double", Connection1C);
                            cmd.ExecuteNonQuery();
                        }
                        catch { }

                        try
                        {
                            // Widens imei to varchar(30). Like the counter changes above, it runs
                            // on every start with no prior check.
                            MySqlCommand cmd = new MySqlCommand("alter table fm_1c_object MODIFY imei varchar(30)", Connection1C);
                            cmd.ExecuteNonQuery();
                        }
                        catch { }

                        // Starts as true, so the history ALTERs still run if the
                        // information_schema query throws or finds no counter1 column.
                        bool need_normalization = true;

                        try
                        {
                            //Сравниваем тип поля counter1. Если не совпадают 
                            MySqlCommand cmd = new MySqlCommand("SELECT DATA_TYPE FROM information_schema.COLUMNS WHERE TABLE_SCHEMA=@schema AND TABLE_NAME='fm_1c_history' AND COLUMN_NAME='counter1'", Connection1C);
                            // Config1C.BaseName limits the lookup to the 1C schema, so a table
                            // with the same name in another schema cannot answer.
                            cmd.Parameters.AddWithValue("@schema", Config1C.BaseName);
                           object obj = cmd.ExecuteScalar();
                           if (obj != null)
                           {
                               string type_field = obj.ToString();
                               // The type name is lower-cased and trimmed, so "DOUBLE" counts as
                               // already converted, whereas "int" keeps need_normalization true.
                               if (type_field.ToLower().Trim() != "double") need_normalization = true;
                               else need_normalization = false;
                           }
                        }
                        catch { }

                        // Only the history table's counters are guarded by this check; the
                        // fm_1c_object counters above are altered unconditionally.
                        if (need_normalization)
                        {

                            try
                            {
                                MySqlCommand cmd = new MySqlCommand("alter table fm_1c_history MODIFY counter1 double", Connection1C);
                                // 180 seconds replaces the connector's default command timeout of
                                // 30 seconds for each history ALTER.
                                cmd.CommandTimeout = 180;
                                cmd.ExecuteNonQuery();
                            }
                            catch { }

                            try
                            {
                                MySqlCommand cmd = new MySqlCommand("alter table fm_1c_history MODIFY counter2 double", Connection1C);
                                cmd.CommandTimeout = 180;
                                cmd.ExecuteNonQuery();
                            }
                            catch { }

                            try
                            {
                                MySqlCommand cmd = new MySqlCommand("alter table fm_1c_history MODIFY counter3 double", Connection1C);
                                cmd.CommandTimeout = 180;
                                cmd.ExecuteNonQuery();
                            }
                            catch { }

                            try
                            {
                                MySqlCommand cmd = new MySqlCommand("alter table fm_1c_history MODIFY counter4 double", Connection1C);
                                cmd.CommandTimeout = 180;
                                cmd.ExecuteNonQuery();
                            }
                            catch { }
                        }
                        //Добавление полей (топливные датчика с 2 по 8)
                        try
                        {

                            // Adds fuel sensor columns lls2 to lls8 with default -1. Once a column
                            // exists, MySQL rejects a second ADD COLUMN with a duplicate-column
                            // error, which the empty catch absorbs, so later starts move on to the
                            // next column.
                            MySqlCommand cmd = new MySqlCommand("alter table fm_1c_object add column lls2 double default -1", Connection1C);
                            cmd.CommandTimeout = 180;
                            cmd.ExecuteNonQuery();
                        }
                        catch { }

                       

                        try
                        {
                            MySqlCommand cmd = new MySqlCommand("alter table fm_1c_object add column lls3 double default -1", Connection1C);
                            cmd.CommandTimeout = 180;
                            cmd.ExecuteNonQuery();
                        }
                        catch { }

                        try
                        {
                            MySqlCommand cmd = new MySqlCommand("alter table fm_1c_object add column lls4 double default -1", Connection1C);
                            cmd.CommandTimeout = 180;
                            cmd.ExecuteNonQuery();
                        }
                        catch { }

                        try
                        {
                            MySqlCommand cmd = new MySqlCommand("alter table fm_1c_object add column lls5 double default -1", Connection1C);
                            cmd.CommandTimeout = 180;
                            cmd.ExecuteNonQuery();
                        }
                        catch { }

                        try
                        {
                            MySqlCommand cmd = new MySqlCommand("alter table fm_1c_object add column lls6 double default -1", Connection1C);
                            cmd.CommandTimeout = 180;
                            cmd.ExecuteNonQuery();
                        }
                        catch { }

                        try
                        {
                            MySqlCommand cmd = new MySqlCommand("alter table fm_1c_object add column lls7 double default -1", Connection1C);
                            cmd.CommandTimeout = 180;
                            cmd.ExecuteNonQuery();
                        }
                        catch { }

                        try
                        {
                            MySqlCommand cmd = new MySqlCommand("alter table fm_1c_object add column lls8 double default -1", Connection1C);
                            cmd.CommandTimeout = 180;
                            cmd.ExecuteNonQuery();
                        }
                        catch { }

                        try
                        {

                            // The same seven columns are added to fm_1c_history, with the same -1
                            // default and the same tolerance of columns that already exist.
                            MySqlCommand cmd = new MySqlCommand("alter table fm_1c_history add column lls2 double default -1", Connection1C);
                            cmd.CommandTimeout = 180;
                            cmd.ExecuteNonQuery();
                        }
                        catch { }

                        

                        try
                        {
                            MySqlCommand cmd = new MySqlCommand("alter table fm_1c_history add column lls3 double default -1", Connection1C);
                            cmd.CommandTimeout = 180;
                            cmd.ExecuteNonQuery();
                        }
                        catch { }

                        try
                        {
                            MySqlCommand cmd = new MySqlCommand("alter table fm_1c_history add column lls4 double default -1", Connection1C);
                            cmd.CommandTimeout = 180;
                            cmd.ExecuteNonQuery();
                        }
                        catch { }

                        try
                        {
                            MySqlCommand cmd = new MySqlCommand("alter table fm_1c_history add column lls5 double default -1", Connection1C);
                            cmd.CommandTimeout = 180;
                            cmd.ExecuteNonQuery();
                        }
                        catch { }

                        try
                        {
                            MySqlCommand cmd = new MySqlCommand("alter table fm_1c_history add column lls6 double default -1", Connection1C);
                            cmd.CommandTimeout = 180;
                            cmd.ExecuteNonQuery();
                        }
                        catch { }

                        try
                        {
                            MySqlCommand cmd = new MySqlCommand("alter table fm_1c_history add column lls7 double default -1", Connection1C);
                            cmd.CommandTimeout = 180;
                            cmd.ExecuteNonQuery();
                        }
                        catch { }

                        try
                        {
                            MySqlCommand cmd = new MySqlCommand("alter table fm_1c_history add column lls8 double default -1", Connection1C);
                            cmd.CommandTimeout = 180;
                            cmd.ExecuteNonQuery();
                        }
                        catch { }

                        //Перенос записей из таблицы объектов в таблицу объектов 1С. 
                        //В таблице объектов 1С лежат только объекты, которые есть в слежении, т.е. объекты, отображенные на карте.
                        string select = "select t1.obj_type,t2.imei,t2.uid,t2.name from listener_table as t1, fm_object as t2 where t2.uid=t1.objectid";
                        // Rows are read through onlineConnection from the main database but
                        // written through Connection1C, whose connection string comes from
                        // Config1C.
                        MySqlDataAdapter adapter = new MySqlDataAdapter(select, onlineConnection);
                        DataTable dt = new DataTable();
                        adapter.Fill(dt);
                        // Inserts run row by row. An insert that throws is swallowed and the loop
                        // goes on with the next row.
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            try
                            {

                                string insert = @"insert into fm_1c_object(id,name,imei,obj_type) values(@id,@name,@imei,@obj_type)";
                                MySqlCommand cmd = new MySqlCommand(insert, Connection1C);
                                cmd.Parameters.AddWithValue("@id", dt.Rows[i]["uid"]);
                                cmd.Parameters.AddWithValue("@name", dt.Rows[i]["name"]);
                                cmd.Parameters.AddWithValue("@imei", dt.Rows[i]["imei"]);
                                cmd.Parameters.AddWithValue("@obj_type", dt.Rows[i]["obj_type"]);
                                cmd.ExecuteNonQuery();
                            }
                            catch (Exception ex)
                            {
 
                            }
                        }
                        // The IMEI list is loaded right away only when 1C export is enabled;
                        // otherwise it is first loaded on the first five-minute tick.
                        LoadSelectedImei();
                    }
                    
                }
                catch
                {

                }
            }
            catch (Exception e)
            {
                // The error is reported through fmServer.OnError and also returned, so the caller
                // gets the text without the exception.
                fmServer.OnError(e);
                ret = e.Message;
            }
            return ret;
        }

        //Загрузить список избранных устройств по которым нужно сделать выгрузку в 1С
        protected void LoadSelectedImei()
        {
            // The file name is appended with a backslash to Application.StartupPath, next to the
            // executable.
            string imeifile = System.Windows.Forms.Application.StartupPath + @"\selected_imei.txt";
            // Clearing comes first, so a missing file leaves the list empty, and a read error
            // midway leaves only the lines read before it.
            selectedimei.Clear();
            try
            {
                if (System.IO.File.Exists(imeifile))
                {
                    using (FileStream fsSelectedImei = new FileStream(imeifile,
                    FileMode.Open, FileAccess.Read))
                    using (StreamReader sr = new StreamReader(fsSelectedImei))
                    {
                        while (!sr.EndOfStream)
                        {
                            // Each line is trimmed and added as is, with no filtering of blank
                            // lines or duplicates.
                            string imei = sr.ReadLine().Trim();
                            selectedimei.Add(imei);
                        }
                    }
                }
            }
            catch (Exception err)
            {
                // Read errors are reported but not rethrown, so neither startPoll nor the timer
                // handler stops because of them.
                fmServer.OnError(err);

            }
        }

        //Сериализация информации о слежении на диск
        private void serializePollInfo()
        {

            // Each Hashtable in PollingInfo is flattened into a pair of parallel lists in
            // StoreServerInfo, so the i-th key belongs to the i-th value; deserializePollInfo
            // depends on this pairing.
            try
            {
                StoreServerInfo pi = new StoreServerInfo();
                foreach (DictionaryEntry dictEntry in PollingInfo.AlarmFeatures)
                {
                    // Keys are cast to string and values to the listed types. An entry of another
                    // type throws InvalidCastException, the empty catch absorbs it, and nothing is
                    // written.
                    pi.AlarmFeaturesListKey.Add((string)dictEntry.Key);
                    pi.AlarmFeaturesListValue.Add((List<fmAlarmFeature>)dictEntry.Value);
                }

                foreach (DictionaryEntry dictEntry in PollingInfo.CheckPointFeatures)
                {
                    pi.CheckPointFeaturesListKey.Add((string)dictEntry.Key);
                    pi.CheckPointFeaturesListValue.Add((List<fmCheckPointFeature>)dictEntry.Value);
                }

                foreach (DictionaryEntry dictEntry in PollingInfo.LastInfo)
                {
                    pi.LastInfoListKey.Add((string)dictEntry.Key);
                    pi.LastInfoListValue.Add((fmLastObjectInfo)dictEntry.Value);
                 }

                foreach (DictionaryEntry dictEntry in PollingInfo.Objects)
                {
                    pi.ObjectsListKey.Add((string)dictEntry.Key);
                    pi.ObjectsListValue.Add((fmObject)dictEntry.Value);                   
                }

                


                string pollfile = Application.StartupPath + @"\poll.cfg";

                FileStream fs = new FileStream(pollfile,FileMode.OpenOrCreate);
                BinaryFormatter bf = new BinaryFormatter();
                //Сохраняем информацию
                bf.Serialize(fs, pi);
                fs.Close();
            }
            catch (Exception)
            { 
            }
        }

        //Десериализация информации о слежении
        private void deserializePollInfo()
        {
            try
            {
                string pollfile = Application.StartupPath + @"\poll.cfg";
                StoreServerInfo pi=null;
                // PollingInfo is replaced before anything is read, so every path below either
                // fills this fresh instance or reloads it from the database.
                PollingInfo = new fmPollInfo();

                //Если файл слежения существует
                if (System.IO.File.Exists(pollfile))
                {
                    try
                    {
                        FileStream fs = new FileStream(pollfile, FileMode.Open);
                        BinaryFormatter bf = new BinaryFormatter();
                        // The binder makes Deserialize throw SerializationException for any type
                        // PollInfoBinder rejects; that lands in the catch below and triggers the
                        // database fallback.
                        bf.Binder = new PollInfoBinder();
                        pi = (StoreServerInfo)bf.Deserialize(fs);
                        fs.Close();
                    }
                    catch (Exception err)
                    {
                        // The fallback reads the last points through onlineConnection as it
                        // stands. The return takes effect only after the finally block has run.
                        PollingInfo.loadLastPoints(ref onlineConnection);
                        return;
                    }
                    finally
                    {
                        // The finally runs on success and on failure. After a 500 ms pause
                        // poll.cfg is deleted, so a later call finds no file and takes the else
                        // branch.
                        Thread.Sleep(500);
                        try
                        {
                            System.IO.File.Delete(pollfile);
                        }
                        catch (Exception err)
                        { }
                    }
                }
                else
                {
                    PollingInfo.loadLastPoints(ref onlineConnection);
                    return;
                }

                // pi is null here only if Deserialize itself returned null; PollingInfo then stays
                // the empty new instance.
                if (pi == null) return;

                //Заполняем структуры

                for (int i = 0; i < pi.AlarmFeaturesListKey.Count; i++)
                {
                    // Key i is paired with value i. The Hashtable indexer overwrites a repeated
                    // key instead of throwing, and a shorter value list throws into the outer
                    // catch, leaving PollingInfo partly filled.
                    PollingInfo.AlarmFeatures[pi.AlarmFeaturesListKey[i]] =
                        pi.AlarmFeaturesListValue[i];
                }

                for (int i = 0; i < pi.CheckPointFeaturesListKey.Count; i++)
                {
                    PollingInfo.CheckPointFeatures[pi.CheckPointFeaturesListKey[i]] =
                        pi.CheckPointFeaturesListValue[i];
                }

                for (int i = 0; i < pi.LastInfoListKey.Count; i++)
                {
                    PollingInfo.LastInfo[pi.LastInfoListKey[i]] =
                        pi.LastInfoListValue[i];
                }


                for (int i = 0; i < pi.ObjectsListKey.Count; i++)
                {
                    PollingInfo.Objects[pi.ObjectsListKey[i]] =
                        pi.ObjectsListValue[i];
                }
            }
            catch (Exception e)
            {
                fmServer.OnError(e);

            }
        }

        //Ограничение типов, допустимых при чтении файла слежения
        private sealed class PollInfoBinder : SerializationBinder
        {
            /// <summary>
            /// Resolves the assembly-qualified name with Type.GetType and throws
            /// SerializationException when the type is not found or isAllowed rejects it, so
            /// BinaryFormatter never receives a null type.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type type = Type.GetType(typeName + ", " + assemblyName);
                if (type == null || !isAllowed(type))
                    throw new SerializationException("Недопустимый тип: " + typeName);
                return type;
            }

            /// <summary>
            /// Arrays are judged by their element type, and closed generics by every type argument
            /// and then by their open definition. For List&lt;fmObject&gt;, fmObject passes as a
            /// type of this assembly and List&lt;&gt; passes by its System.Collections.Generic
            /// namespace; for int?, int is primitive and the definition equals Nullable&lt;&gt;.
            /// </summary>
            private static bool isAllowed(Type type)
            {
                if (type.IsArray) return isAllowed(type.GetElementType());
                if (type.IsGenericType && !type.IsGenericTypeDefinition)
                {
                    foreach (Type arg in type.GetGenericArguments())
                        if (!isAllowed(arg)) return false;
                    type = type.GetGenericTypeDefinition();
                }
                // An open definition that was passed in directly, such as a bare List<>, skips the
                // block above and is judged by these same rules.
                if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) ||
                    type == typeof(DateTime) || type == typeof(TimeSpan) || type == typeof(Guid) || type == typeof(Nullable<>))
                    return true;
                // Any type declared in the same assembly as fmPollCoords is accepted.
                if (type.Assembly == typeof(fmPollCoords).Assembly) return true;
                string ns = type.Namespace ?? "";
                // Namespaces are compared exactly, so System.Collections.Generic passes but
                // System.Collections.Concurrent does not. A type with no namespace becomes an
                // empty string and fails.
                return ns == "System.Collections" || ns == "System.Collections.Generic" || ns == "System.Drawing";
            }
        }

        //Остановка слежения
        public string stopPoll()
        {
            // Returns null on success or the exception message. If startPoll never got as far as
            // creating the timers, pollTimer is null, and the NullReferenceException is reported
            // and its message returned.
            string ret = null;
            try
            {
                pollStarted = false;
                pollTimer.Stop();
                // A new delegate over the same method and target compares equal to the one added
                // in startPoll, so -= removes that handler.
                pollTimer.Elapsed -= new System.Timers.ElapsedEventHandler(pollTimer_Elapsed);

                pollTimerSelectedImei.Stop();
                pollTimerSelectedImei.Elapsed -= new System.Timers.ElapsedEventHandler(pollTimerSelectedImei_Elapsed);
                // The managers are stopped after both timers. If stopping a timer throws, the
                // managers are not stopped.
                taskWayManager.stop();
                routeManager.stop();
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
                ret = e.Message;
            }
            return ret;
        }

        #region Таймер обновления списка избранных устройств по которым нужно сделать выгрузку в 1С
        private void pollTimerSelectedImei_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // The timer is stopped while the file is read and started again afterwards, which
            // resets the interval so the next tick comes a full five minutes after the reload.
            pollTimerSelectedImei.Stop();
            LoadSelectedImei();
            pollTimerSelectedImei.Start();
        }
        #endregion
    }
}
