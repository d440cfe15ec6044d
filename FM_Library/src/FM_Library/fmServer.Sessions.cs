/*
 * Manages client sessions of a remoting server and routes their requests. connect retries
 * connect_internal up to three times; connect_internal checks the client version, refuses a login
 * already held from another address, looks the user up in fm_user, and registers an fmClient in
 * Clients and an fmClientListItem in ClientCollection, both keyed by login. Handlers wired on each
 * fmClient pass zone, checkpoint, route and task-way changes on to PollCoord, and send device
 * commands by SMS or GPRS, recording each one in fm_alarms and fm_a<IMEI>. Most public request
 * methods first check that Login is in Clients, then delegate to that client, returning an error
 * string, an empty list or a sentinel when it is not.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;
using MySql.Data.MySqlClient;
using System.Data;
using System.Security.Cryptography.X509Certificates;
using System.Net.Mail;
using System.Reflection;

namespace FM_Library
{
	public partial class fmServer:MarshalByRefObject
	{
		//Логин клиента
		//Пароль клиента
		//Описание версии клиента.
		//ip клиента.
		public fmConnectionStatusEnum connect(ref string Login, string Password, string version, string ip)
		{
            // Only CS_CanNotConnect, the status connect_internal returns after an exception,
            // causes a retry, with a 500 ms pause between tries. A definite answer such as bad
            // login, old version, blocked user or already connected returns at once. Login is
            // passed by ref so that a demo or system rename made inside reaches the caller.
            fmConnectionStatusEnum ret = fmConnectionStatusEnum.CS_CanNotConnect;
            int count = 3;
            for (int i = 0; i < count; i++)
            {
                // ";vendor" is removed only from the logged text; the raw version string still
                // goes to connect_internal and its version check.
                AddToLog(string.Format("Попытка подключения № {0}. Пользователь {1}. Версия: {2}", i + 1, Login, version.Replace(";vendor", "")));
                ret = this.connect_internal(ref Login, Password, version, ip);
                if (ret != fmConnectionStatusEnum.CS_CanNotConnect) break;
                Thread.Sleep(500);
            }
            return ret;
		}

        /// <summary>
        /// One authentication attempt, in this order: version check, duplicate-session check,
        /// credential query, demo/system renaming, blocked check, group load, client creation and
        /// event wiring, registration in both dictionaries, then a user action log entry. The
        /// finally block closes dbcon on every path, including the early returns.
        /// </summary>
        private fmConnectionStatusEnum connect_internal(ref string Login, string Password, string version, string ip)
        {
            Random rnd = new Random(DateTime.Now.Second + DateTime.Now.Millisecond);
            fmConnectionStatusEnum ret = fmConnectionStatusEnum.CS_CanNotConnect;
            MySqlConnection dbcon = new MySqlConnection(getConnectionString());
            fmClient cl = null;
            DateTime t = DateTime.Now;
            bool vendor = false;
            // The version check comes before the database connection is opened, so an outdated
            // client gets CS_OldVersion without any database work. The vendor flag is not used
            // further in this method.
            if (!this.checkClientVersion(version, out vendor))
            {
                AddToLog("Старая версия клиента.");
                return fmConnectionStatusEnum.CS_OldVersion;
            }
            try
            {
                // A login already in ClientCollection is refused when its stored item is null or
                // the caller gave no ip. Otherwise a new session is allowed only when getIP yields
                // the same address for the stored RemotePoint and the new ip. In that case control
                // falls through, and the entry is overwritten when the new session is stored
                // below.
                if (ClientCollection.ContainsKey(Login))
                {
                    if ((ClientCollection[Login] == null) || (string.IsNullOrEmpty(ip)))
                    {
                        ret = fmConnectionStatusEnum.CS_AlreadyConnected;
                        AddToLog("Пользователь уже подключен");
                        return ret;
                    }
                    else
                    {
                        fmClientListItem tmp = (fmClientListItem)ClientCollection[Login];
                        string CurIP = this.getIP(tmp.RemotePoint);
                        string NewIP = this.getIP(ip);
                        if (!NewIP.Equals(CurIP))
                        {
                            ret = fmConnectionStatusEnum.CS_AlreadyConnected;
                            AddToLog("Пользователь уже подключен");
                            return ret;
                        }
                    }
                }
                // Login and password are bound as parameters, so their text is never spliced into
                // the SQL. When several rows match, only the first is used.
                string query = "select * from fm_user where login=@login and password=@password";
                DataTable dt = new DataTable();
                dbcon.Open();
                t = DateTime.Now;
                MySqlDataAdapter da = null;
                using (da = new MySqlDataAdapter(query, dbcon))
                {
                    da.SelectCommand.Parameters.AddWithValue("@login", Login);
                    da.SelectCommand.Parameters.AddWithValue("@password", Password);
                    da.Fill(dt);
                }
                if (dt != null)
                {
                    // Zero matching rows gives CS_BadLogin; this status is not retried by connect.
                    if (dt.Rows.Count > 0)
                    {
                        // Shared accounts get a unique session key by appending the lowest number
                        // not yet in Clients. For example, with demo0 and demo1 connected, the
                        // next demo login becomes demo2. The caller must use the returned name in
                        // every later call, because all request methods look the login up in
                        // Clients.
                        if (Login == "demo")
                        {
                            bool e = false;
                            int T = 0;
                            while (!e)
                            {
                                if (Clients.ContainsKey("demo" + T.ToString()))
                                {
                                    T++;
                                }
                                else
                                {
                                    Login = "demo" + T.ToString();
                                    e = true;
                                }
                            }
                        }
                        // Same numbering for the system account, counted independently of the demo
                        // numbers.
                        if (Login == "system")
                        {
                            bool e = false;
                            int T = 0;
                            while (!e)
                            {
                                if (Clients.ContainsKey("system" + T.ToString()))
                                {
                                    T++;
                                }
                                else
                                {
                                    Login = "system" + T.ToString();
                                    e = true;
                                }
                            }
                        }
                        //Подключились, заносим данные.
                        fmUser User = new fmUser(Login, Password, dt.Rows[0]["description"].ToString(),
                             long.Parse(dt.Rows[0]["groupid"].ToString()));

                        // uid is cast straight to long, so this column must come back as a 64-bit
                        // integer. description and groupid are converted from their text form
                        // instead.
                        User.Uid = (long)dt.Rows[0]["uid"];
                        // Only the value 1 counts as blocked; any other integer lets the user in.
                        // A non-numeric value throws, which ends as CS_CanNotConnect and so is
                        // retried by connect.
                        int i = int.Parse(dt.Rows[0]["blocked"].ToString());
                        if (i == 1) User.Blocked = true;
                        else User.Blocked = false;
                        if (User.Blocked)
                        {
                            ret = fmConnectionStatusEnum.CS_UserBlocked;
                            AddToLog("Пользователь заблокирован.");
                            return ret;
                        }
                        // The group is loaded over the same open connection before the client is
                        // built, so fmClient receives a User whose ParentGroup is already filled.
                        t = DateTime.Now;
                            fmUserGroup group = new fmUserGroup();
                            group.Uid = User.GroupId;
                            group.loadGroup(ref dbcon);
                            User.ParentGroup = group;

                        // Every client shares the server-wide allObjectgroups. The handlers
                        // subscribed below send the client's requests back into this server,
                        // mostly to PollCoord.
                        cl = new fmClient(User, allObjectgroups);

                            cl.pingEvent += new fmClient.onPingDelegate(this.onClientPing);
                            cl.actionEvent += new fmClient.onActionDelegate(this.onClientAction);
                            cl.onDisconnectEvent += new fmClient.onDisconnectDelegate(this.client_onDisconnectEvent);
                            cl.OnNeedUpdateEvent += new fmClient.onNeedUpdateDelegate(this.client_OnNeedUpdateEvent);
                            cl.OnNeedReloadListenerEvent += new fmClient.onNeedReloadListenerDelegate(this.client_OnNeedReloadListenerEvent);
                            cl.OnSendCommandEvent += new fmClient.onSendCommandDelegate(this.client_OnSendCommandEvent);
                            cl.OnCancelCommandEvent += new fmClient.onCancelCommandDelegate(this.client_OnCancelCommandEvent);

                            //Зоны
                            cl.OnNeedUpdateFeatureEvent += new fmClient.onNeedUpdateFeatureDelegate(this.client_OnNeedUpdateFeatureEvent);
                            cl.OnNeedAddFeatureEvent += new fmClient.onNeedAddFeatureDelegate(this.client_OnNeedAddFeatureEvent);

                            //Точки контроля
                            cl.OnNeedAddCheckPointEvent += new fmClient.onNeedAddCheckPointDelegate(this.client_OnNeedAddCheckPointEvent);
                            cl.OnNeedUpdateCheckPointEvent += new fmClient.onNeedUpdateCheckPointDelegate(this.client_OnNeedUpdateCheckPointEvent);

                            //Заеезды
                            cl.OnNeedUpdateTaskWayEvent += new fmClient.onNeedUpdateTaskWayDelegate(client_OnNeedUpdateTaskWayEvent);
                            cl.OnNeedAddTaskWayEvent += new fmClient.onNeedAddTaskWayDelegate(client_OnNeedAddTaskWayEvent);

                            cl.OnNeedAddMultFeatureEvent += new fmClient.onNeedAddMultFeatureDelegate(this.client_OnNeedAddMultFeatureEvent);
                            cl.OnNeedUpdateMultFeatureEvent += new fmClient.onNeedUpdateMultFeatureDelegate(this.client_OnNeedUpdateMultFeatureEvent);

                            cl.OnNeedAddRouteEvent += new fmClient.onNeedAddRouteDelegate(this.client_OnNeedAddRouteEvent);
                            cl.OnNeedUpdateRouteEvent += new fmClient.onNeedUpdateRouteDelegate(this.client_OnNeedUpdateRouteEvent);

                        fmClientListItem cli = new fmClientListItem(Login);
                        cli.ConnectionTime = DateTime.Now;
                        cli.LastAction = "Подключение к серверу";
                        cli.LastActionTime = DateTime.Now;
                        cli.RemotePoint = ip;

                        //Запоминаем последний uAlarm
                        try
                        {
                            // Stores the highest fm_alarms uid at login time as the client's
                            // LastAlarmId. Errors are caught and dropped so a failed alarm query
                            // does not block login. When the table is empty, ExecuteScalar returns
                            // null and LastAlarmId keeps its default.
                            using (MySqlCommand cmd = new MySqlCommand(string.Format("select uid from fm_alarms order by uid desc limit 1"), dbcon))
                            {
                                object o = cmd.ExecuteScalar();
                                if (o != null)
                                    cl.LastAlarmId = (long)o;
                            }
                        }
                        catch (Exception ex)
                        {
                            Exception err = ex;
                        }
                        ret = fmConnectionStatusEnum.CS_AllOk;
                        // Both dictionaries are written under the final Login, so a renamed
                        // session is stored as demo2 rather than demo. Writing through the indexer
                        // replaces any earlier entry for the same key, which is how a same-address
                        // reconnect takes over.
                        ClientCollection[Login] = cli;
                        Clients[Login] = cl;
                        AddToLog("Авторизация пройдена.");

                        // Logs an AU_Connect action with object id -1 and OT_None, since the event
                        // concerns no object. This runs after the client is registered in both
                        // dictionaries.
                        fmUserActionLogClass Log = new fmUserActionLogClass(User.Uid);
                        Log.addToLog(-1, fmUserActionObjectTypeEnum.OT_None, fmUserActionTypeEnum.AU_Connect,
                            "Подключение пользователя", ref dbcon);
                        return ret;
                    }
                    else
                    {
                        ret = fmConnectionStatusEnum.CS_BadLogin;
                        AddToLog("Ошибка авторизации.");
                        return ret;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception becomes CS_CanNotConnect, the one status connect retries. The
                // exception is also passed to the static OnError.
                Exception  err = ex;
                fmServer.OnError(err);
                ret = fmConnectionStatusEnum.CS_CanNotConnect;
            }
            finally
            {
                // Errors from Close are swallowed so that cleanup never replaces the status
                // already chosen.
                try
                {
                    try
                    {
                        dbcon.Close();
                    }
                    catch { }
                    dbcon = null;
                }
                catch { }
            }
            // Reached only when control leaves the try without returning, that is after the catch
            // above.
            return ret;
        }

        //Маршруты//
        private void client_OnNeedUpdateRouteEvent(fmObject obj, fmRouteClass task, bool isDelete)
        {
            // Route handlers call PollCoord directly, while the zone and checkpoint handlers below
            // go through PollCoord.PollingInfo.
            this.PollCoord.updateRouteInfo(obj, task, isDelete);
        }

        private void client_OnNeedAddRouteEvent(fmObject obj, fmRouteClass task)
        {
            this.PollCoord.addRouteInfo(obj, task);
        }
        //Маршруты//

        private void client_OnNeedUpdateMultFeatureEvent(long Uid, List<string> IMEIs, List<string> old_IMEIs, bool delete)
        {
            // Passes both the new and the previous IMEI lists plus the delete flag unchanged; this
            // handler does nothing else.
            this.PollCoord.PollingInfo.updateMultAlarmFeatureInfo(Uid, IMEIs, old_IMEIs, delete);
        }

        private void client_OnNeedAddMultFeatureEvent(List<string> IMEIs, fmMultipleZone feat)
        {
            this.PollCoord.PollingInfo.addMultZone(IMEIs, feat);
        }

        private void client_OnNeedAddTaskWayEvent(fmTaskWay task)
        {
            // Task-way additions and updates are handed to PollCoord as they arrive from any
            // connected client.
            this.PollCoord.addTaskWayInfo(task);
        }

        private void client_OnNeedUpdateTaskWayEvent(long Uid, bool delete)
        {
            // Task-way updates carry only the uid and the delete flag, not the task itself.
            this.PollCoord.updateTaskWayInfo(Uid, delete);
        }

        private void client_OnNeedUpdateCheckPointEvent(long Uid, List<string> IMEIs, List<string> old_IMEIs, bool delete)
        {
            // Mirrors the multi-zone handler above, but for checkpoint features.
            this.PollCoord.PollingInfo.updateCheckPointFeatureInfo(Uid, IMEIs, old_IMEIs, delete);
        }

        private void client_OnNeedAddCheckPointEvent(List<string> IMEIs, fmCheckPointFeature feat)
        {
            // New checkpoints are registered in PollingInfo for the given devices.
            this.PollCoord.PollingInfo.addCheckPoint(IMEIs, feat);
        }

        private void client_OnNeedAddFeatureEvent(List<string> IMEIs, fmAlarmFeature feat)
        {
            // New alarm zones are registered in PollingInfo for the given devices.
            this.PollCoord.PollingInfo.addZone(IMEIs, feat);
        }

        private void client_OnNeedUpdateFeatureEvent(long Uid, List<string> IMEIs, List<string> old_IMEIs, bool delete)
        {
            // Same argument pattern as the checkpoint and multi-zone updates.
            this.PollCoord.PollingInfo.updateAlarmFeatureInfo(Uid, IMEIs, old_IMEIs, delete);
        }

        private void client_OnCancelCommandEvent(long ObjUid)
        {
            // Calls the server's own cancelCommand that takes only the object uid, not the public
            // overload that takes a Login.
            this.cancelCommand(ObjUid);
        }

        /// <summary>
        /// For SMS, SMPP is tried first when Config.useSmpp is set, and the GSM server is used
        /// whenever SMPP did not succeed. ok records the final send result and sets the alarm
        /// priority. Two alarm rows are then written, and for GPRS the command is registered and
        /// passed to PacketParser. Exceptions go to OnError. The log line at the end is written in
        /// every case, because it sits outside the try.
        /// </summary>
        private void client_OnSendCommandEvent(fmObject Obj, fmCommand Cmd)
		{
		    MySqlConnection dbcon = new MySqlConnection(getConnectionString());
			try
			{
				bool ok = true;
				if (Cmd.ChannelType==fmCommandChannelEnum.CC_SMS)
				{
                    // sendBySMPP stays false when SMPP is off, throws, or reports failure, and
                    // each of these leads to the GSM fallback below. The fallback's result then
                    // overwrites ok.
                    bool sendBySMPP = false;                       

                    if (Config.useSmpp)
                    {
                        try
                        {
                            string command = Cmd.Code;
                            // For Fort300 and Fort200 devices, a purely numeric code is wrapped
                            // with the device password. For example, password "1234" and code "5"
                            // give "1234#5#". A non-numeric code is sent unchanged.
                            if ((Obj.ClassType == fmObjectClassEnum.OC_Fort300) || Obj.ClassType == fmObjectClassEnum.OC_Fort200)
                            {
                                string devPasswd = "";
                                if (Obj.ClassType == fmObjectClassEnum.OC_Fort300) devPasswd = ((fmFort300)Obj).DevicePassword;
                                if (Obj.ClassType == fmObjectClassEnum.OC_Fort200) devPasswd = ((fmFort200)Obj).DevicePassword;
                                int intCmd = 0;
                                if (int.TryParse(Cmd.Code, out intCmd))
                                {
                                    command = devPasswd + "#" + Cmd.Code + "#";
                                }
                            }

                            EasySMPP.SmsClient sc = new EasySMPP.SmsClient();
                            sendBySMPP = sc.SingleSms(Obj.Phone, command);
                            if (!sendBySMPP)
                            {
                                // The SMPP status is turned into readable text by the client
                                // itself before logging.
                                fmServer.AddToLogGSM(@"Ошибка посылки SMS по SMPP: " + sc.GetMessage(sc.Status));
                                ok = false;
                            }
                        }
                        catch (Exception ex)
                        {
                            // SMPP exceptions go to OnGSMError, not OnError. ok is left as it was,
                            // and the GSM fallback below then decides it.
                            Exception err = ex;
                            OnGSMError(err);
                        }
                    }

                    if (!sendBySMPP)
                    {
                        // The fallback sender depends on the device class. Fort300 and Fort200
                        // both use SendFORT300Command with their own DevicePassword and the raw
                        // code; any other class gets a plain SendSMS. Each branch sets ok to false
                        // and logs when GSMServer is null or not started.
                        if (Obj.ClassType == fmObjectClassEnum.OC_Fort300)
                        {
                            if (this.GSMServer != null && this.GSMServer.Started)
                            {
                                ok = this.GSMServer.SendFORT300Command(Obj.Phone, ((fmFort300)Obj).DevicePassword, Cmd.Code);
                            }
                            else
                            {
                                ok = false;
                                AddToLogGSM("GSM-сервер не запущен!");
                            }
                        }
                        else
                            if (Obj.ClassType == fmObjectClassEnum.OC_Fort200)
                            {
                                if (this.GSMServer != null && this.GSMServer.Started)
                                {
                                    ok = this.GSMServer.SendFORT300Command(Obj.Phone, ((fmFort200)Obj).DevicePassword, Cmd.Code);
                                }
                                else
                                {
                                    ok = false;
                                    AddToLogGSM("GSM-сервер не запущен!");
                                }
                            }
                            else
                            {
                                if (this.GSMServer != null && this.GSMServer.Started)
                                {
                                    ok = this.GSMServer.SendSMS(Obj.Phone, Cmd.Code);
                                }
                                else
                                {
                                    ok = false;
                                    AddToLogGSM("GSM-сервер не запущен!");
                                }
                            }
                    }
				}

                // The connection is opened only after an SMS has been sent, so an SMS can go out
                // even if the database is unreachable. The resulting exception then skips both
                // alarm rows and any GPRS send.
                dbcon.Open();
				//Записываем команду для дальнейшего сообщения об отрабатывании или нет.
				MySqlCommand cmd1 = new MySqlCommand("", dbcon);
				//Узнаем последний id сообщения
                fmLastObjectInfo lInfo = new fmLastObjectInfo();
                long lastCoordId = 0;
                // The last coordinate id comes from PollingInfo when it holds the device.
                // Otherwise it is the newest uid by eventtime from that device's own fm_t<IMEI>
                // table.
                if (this.PollCoord.PollingInfo.getLastInfo(Obj.IMEI, out lInfo))
                {
                    lastCoordId = lInfo.LastCoordId;
                }
                else
                {
                    // Table names cannot be SQL parameters, so the per-device table name is built
                    // from the IMEI with string formatting.
                    cmd1.CommandText = string.Format("select uid from fm_t{0} order by eventtime desc limit 1", Obj.IMEI);
                    object id = cmd1.ExecuteScalar();
                    lastCoordId = (long)id;
                }
                // This default statement is kept only for non-SMS channels. It uses Normal
                // priority, the AT_Command flag, the command uid in sensorid and the last
                // coordinate in aend.
                cmd1.CommandText = string.Format("insert into fm_alarms (objectid,aend,alarmtext,priority,flag,sensorid) values ({0},{1},@alarmtext,{2},{3},{4})",
                     Obj.Uid, lastCoordId, (int)fmPriorityEnum.P_Normal, (int)fmAlarmTypeEnum.AT_Command, Cmd.Uid);
                // For SMS the statement is replaced: priority becomes Critical when sending
                // failed, and zend is also set to lastCoordId. Only the alarm text is passed as a
                // parameter; the other values are formatted in.
                if (Cmd.ChannelType == fmCommandChannelEnum.CC_SMS)
                {
                    fmPriorityEnum pr = fmPriorityEnum.P_Normal;
                    if (!ok) pr = fmPriorityEnum.P_Critical;
                    cmd1.CommandText = string.Format("insert into fm_alarms (objectid,aend,alarmtext,priority,flag,sensorid,zend) values ({0},{1},@alarmtext,{2},{3},{4},{1})",
                        Obj.Uid, lastCoordId, (int)pr, (int)fmAlarmTypeEnum.AT_Command, Cmd.Uid);
                }
                cmd1.Parameters.AddWithValue("@alarmtext", "Посылка команды " + Cmd.Description);
                cmd1.ExecuteNonQuery();
                // Clears the parameters because cmd1 is reused for the statements that follow.
                cmd1.Parameters.Clear();

				// MySQL's LAST_INSERT_ID is tracked per connection, so it must run on the same
				// dbcon right after the insert to return this alarm's uid.
				cmd1.CommandText = "select LAST_INSERT_ID()";
				long lastAl = Convert.ToInt64(cmd1.ExecuteScalar());
				long AlarmId = lastAl;

				DateTime T = DateTime.Now.ToUniversalTime();
                // Links the alarm to the coordinate in the per-device fm_a<IMEI> table, with a UTC
                // time in fmServer.DateTimeFormat.
                cmd1.CommandText = string.Format("insert into fm_a{0} (alarmid,coordid,eventtime) values({1},{2},'{3}')", Obj.IMEI, AlarmId, lastCoordId,
					T.ToString(fmServer.DateTimeFormat));
				cmd1.ExecuteNonQuery();
				
				// CommandCollection is keyed by object uid, so a new GPRS command for the same
				// object replaces the pending entry. IntelliTracX8 and Fort111 devices get the
				// code as a string. Other devices get it parsed as a byte, so a non-numeric code
				// or one outside 0–255 throws after the alarm rows are already written.
				if (Cmd.ChannelType == fmCommandChannelEnum.CC_GPRS)
				{
					SendCommandInfoClass SInfo = new SendCommandInfoClass(Obj, Cmd, AlarmId);
					CommandCollection[Obj.Uid] = SInfo;
                    if (Obj.ClassType == fmObjectClassEnum.OC_IntelliTracX8 || Obj.ClassType == fmObjectClassEnum.OC_Fort111)
                    {
                        this.PacketParser.SendKom(Obj.Uid, Cmd.Code);
                    }
                    else
                        this.PacketParser.SendKom(Obj.Uid, byte.Parse(Cmd.Code));
				}
			}
			catch (Exception err)
			{
				OnError(err);
			}
			finally
			{
				try
				{
					try
					{
						dbcon.Close();
					}
					catch { }
					dbcon = null;
				}
				catch { }
			}
            AddToLog(string.Format("Посылка команды '{0}' для объекта {1}", Cmd.Description, Obj.Name));
		}

		private void client_OnNeedReloadListenerEvent()
		{
            // Asks PacketParser to reload its listener; no state is kept here.
            this.PacketParser.ReloadListener();
		}

		private void client_OnNeedUpdateEvent( string IMEI)
		{
            // Removes the device from PollingInfo. After this, getLastInfo at the command send
            // falls back to querying fm_t<IMEI>.
            this.PollCoord.PollingInfo.deleteInfo(IMEI);
        }

		#region	методы работы с событиями
		/// <summary>
		/// Exceptions thrown by handlers are swallowed, so reporting an error never throws back
		/// into the caller. Nothing happens when no handler is attached.
		/// </summary>
		public static void OnError(Exception Err)
		{
			try
			{
                if (onErrorEvent != null) onErrorEvent(Err);
			}
			catch  {}
		}

        /// <summary>
        /// Same pattern as OnError, but raises the separate GSM error event.
        /// </summary>
        public static void OnGSMError(Exception Err)
        {
            try
            {
                if (onGSMErrorEvent != null) onGSMErrorEvent(Err);
            }
            catch { }
        }

		/// <summary>
		/// Unlike OnError, this does not catch exceptions thrown by the handler.
		/// </summary>
		private void onErrorDeleg(Exception Err)
		{
            if (onErrorEvent != null) onErrorEvent(Err);
		}

		/// <summary>
		/// Without a handler the message is dropped; exceptions thrown by a handler reach the
		/// caller.
		/// </summary>
		public  static void AddToLog(string msg)
		{
            if (addToLogEvent != null) addToLogEvent(msg);
		}

        public static void debugLog(string msg)
        {

        }

        public static void AddToLogGSM(string msg)
        {
            // GSM messages use their own event, separate from AddToLog.
            if (addToLogGSMEvent != null) addToLogGSMEvent(msg);
        }

        private void addLog(string msg)
        {

        }
		#endregion

        public System.DateTime getStartTime()
        {
            // Returns the StartTime field as it is stored, without conversion.
            return this.StartTime;
        }

        /// <summary>
        /// Uses reflection to reach the internal SettingsSectionInternal type in the System.Net
        /// assembly and read its static Section instance. It then sets that instance's private
        /// useUnsafeHeaderParsing field to true, which affects the whole process. It returns false
        /// when the assembly, the type, the instance or the field cannot be found, and true only
        /// after the field has been set.
        /// </summary>
        public static bool SetAllowUnsafeHeaderParsing20()
        {
            //Get the assembly that contains the internal class
            Assembly aNetAssembly = Assembly.GetAssembly(typeof(System.Net.Configuration.SettingsSection));
            if (aNetAssembly != null)
            {
                //Use the assembly in order to get the internal type for the internal class
                Type aSettingsType = aNetAssembly.GetType("System.Net.Configuration.SettingsSectionInternal");
                if (aSettingsType != null)
                {
                    //Use the internal static property to get an instance of the internal settings class.
                    //If the static instance isn't created allready the property will create it for us.
                    object anInstance = aSettingsType.InvokeMember("Section",
                      BindingFlags.Static | BindingFlags.GetProperty | BindingFlags.NonPublic, null, null, new object[] { });

                    if (anInstance != null)
                    {
                        //Locate the private bool field that tells the framework is unsafe header parsing should be allowed or not
                        FieldInfo aUseUnsafeHeaderParsing = aSettingsType.GetField("useUnsafeHeaderParsing", BindingFlags.NonPublic | BindingFlags.Instance);
                        if (aUseUnsafeHeaderParsing != null)
                        {
                            aUseUnsafeHeaderParsing.SetValue(anInstance, true);
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        private bool checkContainsClient(string Login)
		{
			// This is the session check used by every request method below. A login that connect
			// did not register, such as the unrenamed "demo", gets each method's fallback value.
			return Clients.ContainsKey(Login);
		}

        public string getAllObjectGroup(string Login, out fmObjectGroupsGroup AllGroups)
        {
            string er = null;
            AllGroups = null;
            // This overload returns an error message where most list methods return an empty list.
            // AllGroups is set to null first, so it is null on that path.
            if (!checkContainsClient(Login)) return "Нет подключения к серверу";
            er = ((fmClient)Clients[Login]).getAllObjectGroup(out AllGroups);
            return er;
        }


		//Клиент выслал пинг
		public bool ping(string Login)
		{
			// Returns false for an unknown login, so the caller can tell that its session no
			// longer exists.
			if (!checkContainsClient(Login)) return false;
			onClientPing(Login);
			return true;
		}

		//Клиент отключился
		public void disconnect(string Login)
		{
			// The client's own disconnect runs only when the login is registered, but
			// client_onDisconnectEvent is called in every case.
			if (checkContainsClient(Login)) ((fmClient)Clients[Login]).disconnect();
			client_onDisconnectEvent(Login);
		}

        public string createObjectGroup(string Login, ref fmObjectGroup Group)
        {
            if (!checkContainsClient(Login)) return "Нет подключения к серверу";
            // The name is checked against the shared allObjectgroups first; a non-null result is
            // returned as the error and nothing is created. When the client succeeds, the group it
            // returns by ref is added to the shared set.
            string ret = allObjectgroups.checkGroup(Group.Name);
            if (ret != null) return ret;
            ret = ((fmClient)Clients[Login]).createObjectGroup(ref Group);
            if (ret == null) //Всё произошло нормально.
            {
                if (allObjectgroups != null)
                {
                    allObjectgroups.addGroup(Group);
                }
            }
            return ret;
        }

        public string deleteObjectGroup(string Login, long GroupId)
        {
            if (!checkContainsClient(Login)) return "Нет подключения к серверу";
            // The group leaves the shared set only when the client reports success with a null
            // result.
            string ret = ((fmClient)Clients[Login]).deleteObjectGroup(GroupId);
            //Всё произошло нормально.
            if (ret == null) 
            {
                if (allObjectgroups != null)
                {
                    allObjectgroups.removeGroup(GroupId);
                }
            }
            return ret;
        }

        public string createObject(string Login, ref object Object, fmObjectClassEnum ObjClassType)
		{
			if (!checkContainsClient(Login)) return "Нет подключения к серверу";
            string ret = null;
            // The object is checked against the shared set before the client creates it. On
            // success, a UA_Create record for a terminal is queued through addUpdatedObject for
            // this login.
            ret = allObjectgroups.checkObject((fmObject)Object);
            if (ret != null) return ret;
            ret = ((fmClient)Clients[Login]).createObject(ref Object, ObjClassType);
			if (ret == null)//Всё произошло нормально.
			{
                fmUpdatedObjectsInfoClass UInfo = new fmUpdatedObjectsInfoClass();
                UInfo.ActionType=fmUserActionTypeEnum.UA_Create;
                UInfo.Object=Object;
                UInfo.ObjectType=fmUserActionObjectTypeEnum.OT_Terminal;
                addUpdatedObject(Login, UInfo);
			}
			return ret;
		}

        public string deleteObject(string Login, long ObjectId)
        {
		if (!checkContainsClient(Login)) return "Нет подключения к серверу";
            string ret = null;
            // The object is fetched before deletion so that the update record can carry it. If
            // getAllObjectGroup returns an error, the client still deletes, but no update record
            // is queued and the shared set is left unchanged.
            fmObjectGroupsGroup grp = new fmObjectGroupsGroup();
            string wer = ((fmClient)Clients[Login]).getAllObjectGroup(out grp);
            fmObject obj = grp.getObject(ObjectId);
            ret = ((fmClient)Clients[Login]).deleteObject(ObjectId);
            if (ret == null)//Всё произошло нормально.
            {
                fmUpdatedObjectsInfoClass UInfo = new fmUpdatedObjectsInfoClass();
                if (wer == null)
                {
                    UInfo.ActionType = fmUserActionTypeEnum.UA_Delete;
                    UInfo.Object = obj;
                    UInfo.ObjectType = fmUserActionObjectTypeEnum.OT_Terminal;
				addUpdatedObject(Login, UInfo);

                    if (allObjectgroups != null)
                    {
                        allObjectgroups.deleteObject(ObjectId);
                    }
                }
            }
            return ret;
        }

        public string updateObject(string Login, ref object obj)
		{
			if (!checkContainsClient(Login)) return "Нет подключения к серверу";
			string ret = null;
			// On success, a UA_Edit record is queued and the shared set receives the updated
			// object.
			ret=((fmClient)Clients[Login]).updateObject(ref obj);
			if (ret==null)//Всё произошло нормально.
			{
                fmUpdatedObjectsInfoClass UInfo = new fmUpdatedObjectsInfoClass();
                UInfo.ActionType = fmUserActionTypeEnum.UA_Edit;
                UInfo.Object = obj;
                UInfo.ObjectType = fmUserActionObjectTypeEnum.OT_Terminal;
                addUpdatedObject(Login, UInfo);
                if (allObjectgroups != null)
                {
                    allObjectgroups.updateObject((fmObject)obj);
                }
			}
			return ret;
		}

        public string updateObjectGroup(string Login, fmObjectGroup Group)
        {
            if (!checkContainsClient(Login)) return "Нет подключения к серверу";
            string ret = null;
            // The shared set is updated only after the client reports success.
            ret = ((fmClient)Clients[Login]).updateObjectGroup(Group);
            //Всё произошло нормально.
            if (ret == null)
            {
                if (allObjectgroups != null)
                {
                    allObjectgroups.updateGroup(Group);
                }
            }
            return ret;
        }

		[Obsolete]
		public List<fmGPSInfo> getLastInfo(string Login, List<string> IMEIs)
		{
			if (!checkContainsClient(Login)) return new List<fmGPSInfo>();
			// This older overload passes true as the client's second argument, together with the
			// IMEI list.
			return ((fmClient)Clients[Login]).getLastInfo(IMEIs, true);
		}

		[Obsolete]
		public List<fmGPSInfo> getLastInfo(string Login)
		{
			if (!checkContainsClient(Login)) return new List<fmGPSInfo>();
			List<fmUpdatedObjectsInfoClass> DelObj = new List<fmUpdatedObjectsInfoClass>();
			List<string> NewObj = new List<string>();
            return ((fmClient)Clients[Login]).getLastInfo();
		}

        public fmUpdateInfoToClientClass getLastInfo(string Login, List<long> openAlarms)
        {
            // Current form of getLastInfo; an unknown login gets an empty
            // fmUpdateInfoToClientClass rather than null.
            if (!checkContainsClient(Login)) return new fmUpdateInfoToClientClass();
            return ((fmClient)Clients[Login]).getLastInfo(openAlarms);
        }

        public List<fmTrackPoint> getObjectInfo(string Login, string IMEI, DateTime LastTime)
		{
			if (!checkContainsClient(Login)) return new List<fmTrackPoint>();
			// Returns track points for one device after LastTime, or an empty list for an unknown
			// login.
			return ((fmClient)Clients[Login]).getObjectInfo(IMEI, LastTime);
		}

        public long getDaysAlarmCount(string Login, DateTime Time)
		{
			// An unknown login returns 0, the same value as a day with no alarms.
			if (!checkContainsClient(Login)) return 0;
			return ((fmClient)Clients[Login]).getDaysAlarmCount(Time);
		}

        public List<fmAlarms> getDaysAlarms(string Login, DateTime Time)
		{
			// Unknown logins get an empty list, the same as a day with no alarms.
			if (!checkContainsClient(Login)) return new List<fmAlarms>();
			return ((fmClient)Clients[Login]).getDaysAlarms(Time);
		}

        public List<fmAlarms> getFilterAlarms(string Login, fmEventGridFilterClass filter)
        {
            if (!checkContainsClient(Login)) return new List<fmAlarms>();
            return ((fmClient)Clients[Login]).getFilterAlarms(filter);
        }

		public void getLastAlarms(string Login, List<long>	oldAlarmsId, out List<fmAlarms> newAlarms, out List<fmAlarms> editedAlarms)
		{
			// Both out lists are created before the check, so an unknown login still receives two
			// empty lists.
			newAlarms=new List<fmAlarms>();
			editedAlarms=new List<fmAlarms>();
			if (!checkContainsClient(Login)) return ;
			((fmClient)Clients[Login]).getLastAlarms(oldAlarmsId,out newAlarms, out editedAlarms);
		}

        public List<fmAlarms> getAlarmsAtPoint(string Login, long PointUid, fmObject obj)
		{
			if (!checkContainsClient(Login)) return new List<fmAlarms>();
			// Unknown logins get an empty list, the same as a point with no alarms.
			return ((fmClient)Clients[Login]).getAlarmsAtPoint(PointUid, obj);
		}

		//Получение информации для отображения трека
        public List<fmTrackPoint> getObjectInfo(string Login, string IMEI, DateTime FirstTime, DateTime SecondTime, bool NeedMinimize)
		{
			if (!checkContainsClient(Login)) return new List<fmTrackPoint>();
			// The NeedMinimize flag is passed unchanged to the client.
			return ((fmClient)Clients[Login]).getObjectInfo(IMEI, FirstTime, SecondTime, NeedMinimize);
		}

        public long getObjectInfoPointCount(string Login, string IMEI, DateTime FirstTime, DateTime SecondTime)
        {
            // -1 marks an unknown login, so it cannot be confused with a range that holds zero
            // points.
            if (!checkContainsClient(Login)) return -1;
            return ((fmClient)Clients[Login]).getObjectInfoPointCount(IMEI, FirstTime, SecondTime);
        }

        public List<fmAlarmFeature> getAllAlarmFeatures(string Login, fmAlarmFeatureEnum FeatureType)
        {
            if (!checkContainsClient(Login)) return new List<fmAlarmFeature>();
            // The feature type is passed on unchanged; unknown logins get an empty list.
            return ((fmClient)Clients[Login]).getAllAlarmFeatures(FeatureType);
        }

        public List<fmMultipleZone> getAllMultAlarmFeatures(string Login)
        {
            if (!checkContainsClient(Login)) return new List<fmMultipleZone>();
            return ((fmClient)Clients[Login]).getAllMultFeatures();
        }

        public List<fmCheckPointFeature> getAllCheckPointFeatures(string Login)
        {
            if (!checkContainsClient(Login)) return new List<fmCheckPointFeature>();
            return ((fmClient)Clients[Login]).getAllCheckPointFeatures();
        }

        public string deleteAlarmFeature(string Login, fmAlarmFeature Feature)
        {
            if (!checkContainsClient(Login)) return "Нет подключения к серверу";
            // The feature methods only delegate and touch neither allObjectgroups nor PollCoord.
            // Polling state changes only through the client events wired in connect_internal.
            return ((fmClient)Clients[Login]).deleteAlarmFeature(Feature);
        }

        public string deleteMultAlarmFeature(string Login, fmMultipleZone Feature)
        {
            if (!checkContainsClient(Login)) return "Нет подключения к серверу";
            return ((fmClient)Clients[Login]).deleteMultAlarmFeature(Feature);
        }

        public string deleteCheckPointFeature(string Login, fmCheckPointFeature Feature)
        {
            if (!checkContainsClient(Login)) return "Нет подключения к серверу";
            return ((fmClient)Clients[Login]).deleteCheckPointFeature(Feature);
        }

        public string createAlarmFeature(string Login, ref fmAlarmFeature Feature)
        {
            if (!checkContainsClient(Login)) return "Нет подключения к серверу";
            // Feature is passed by ref, so the client's changes to it reach the caller.
            return ((fmClient)Clients[Login]).createAlarmFeature(ref Feature);
        }

        public string createMultAlarmFeature(string Login, ref fmMultipleZone Feature)
        {
            if (!checkContainsClient(Login)) return "Нет подключения к серверу";
            return ((fmClient)Clients[Login]).createMultiAlarmFeature(ref Feature);
        }

        public string createCheckPointFeature(string Login, ref fmCheckPointFeature Feature)
        {
            if (!checkContainsClient(Login)) return "Нет подключения к серверу";
            return ((fmClient)Clients[Login]).createCheckPointFeature(ref Feature);
        }

        public string updateAlarmFeature(string Login, fmAlarmFeature Feature)
        {
            if (!checkContainsClient(Login)) return "Нет подключения к серверу";
            // Returns the client's result string unchanged.
            return ((fmClient)Clients[Login]).updateAlarmFeature(Feature);
        }

        public string updateMultAlarmFeature(string Login, fmMultipleZone Feature)
        {
            if (!checkContainsClient(Login)) return "Нет подключения к серверу";
            return ((fmClient)Clients[Login]).updateMultAlarmFeature(Feature);
        }

        public string updateCheckPointFeature(string Login, fmCheckPointFeature Feature)
        {
            if (!checkContainsClient(Login)) return "Нет подключения к серверу";
            return ((fmClient)Clients[Login]).updateCheckPointFeature(Feature);
        }



        public string sendCommand(string Login, fmObject obj, fmCommand command)
        {
            if (!checkContainsClient(Login)) return "Нет подключения к серверу";
            // Delegates to the client. The actual send happens in client_OnSendCommandEvent when
            // the client raises OnSendCommandEvent.
            return ((fmClient)Clients[Login]).sendCommand(obj, command);
        }

        public string cancelCommand(string Login, long ObjUid)
        {
            if (!checkContainsClient(Login)) return "Нет подключения к серверу";
            // This public overload needs a session. The internal cancelCommand(long) is reached
            // through the client's cancel event.
            return ((fmClient)Clients[Login]).cancelCommand(ObjUid);
        }

        public string sendAlarmsToArchive(string Login, List<long> AlarmsUids)
        {
            if (!checkContainsClient(Login)) return "Нет подключения к серверу";
            // Passes the alarm uid list unchanged to the client.
            return ((fmClient)Clients[Login]).sendAlarmsToArchive(AlarmsUids);
        }
	}
}
