/*
 * Holds one user's server session. The constructor opens three MySQL connections, builds AllGroups
 * and starts an action log. Later calls use those connections, with Connection probed and reopened
 * when it fails. Group creation and deletion check the user's permissions, work through a
 * short-lived connection, reload the user's parent group, and change AllGroups only on success.
 * disconnect logs the exit, raises its event and closes the three connections. Listeners learn of
 * pings, actions and disconnects through events that carry the user's login.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections;
using System.Net.Sockets;
using MySql.Data.MySqlClient;

namespace FM_Library
{
    [Serializable]
    public partial class fmClient
    {
        /// <summary>
        /// Raised by ping with the user's login. actionEvent is raised by onAction and
        /// onDisconnectEvent by disconnect, in each case only when a handler is attached.
        /// </summary>
        public event onPingDelegate pingEvent;
        public event onActionDelegate actionEvent;
        public event onDisconnectDelegate onDisconnectEvent;

        public event onNeedUpdateDelegate OnNeedUpdateEvent;
        public event onNeedUpdateFeatureDelegate OnNeedUpdateFeatureEvent;
        public event onNeedUpdateMultFeatureDelegate OnNeedUpdateMultFeatureEvent;
        public event onNeedUpdateCheckPointDelegate OnNeedUpdateCheckPointEvent;
        public event onNeedUpdateTaskWayDelegate OnNeedUpdateTaskWayEvent;

        public event onNeedAddFeatureDelegate OnNeedAddFeatureEvent;
        public event onNeedAddMultFeatureDelegate OnNeedAddMultFeatureEvent;
        public event onNeedAddCheckPointDelegate OnNeedAddCheckPointEvent;
        public event onNeedAddTaskWayDelegate OnNeedAddTaskWayEvent;

        public event onNeedAddRouteDelegate OnNeedAddRouteEvent;

        public event onNeedUpdateRouteDelegate OnNeedUpdateRouteEvent;

        public event onNeedReloadListenerDelegate OnNeedReloadListenerEvent;

        public event onSendCommandDelegate OnSendCommandEvent;
        public event onCancelCommandDelegate OnCancelCommandEvent;

        public long LastAlarmId = 0;

        /// <summary>
        /// NonSerialized fields are left out when an instance is serialized, so a deserialized
        /// client does not get them back.
        /// </summary>
        [NonSerialized]
        List<fmUpdatedObjectsInfoClass> updatedObjectList = new List<fmUpdatedObjectsInfoClass>();
        [NonSerialized]
        List<string> serverMessages = new List<string>();

        public bool CanDisconnect = true;


        [NonSerialized]
        fmAlarmFeature operatorZone = null;

        Hashtable LastCoordTime = new Hashtable();
        [NonSerialized]
        List<fmObject> currentCerberObject = new List<fmObject>();

        /// <summary>
        /// Set to false by the constructor and to true as the last step of disconnect.
        /// </summary>
        bool disconnected = false;
        public fmUser CurrentUser;
        public MySqlConnection Connection;
        public MySqlConnection pollConnection;
        public MySqlConnection pollConnection2;
        public MySqlConnection lastInfoConnection;
        public MySqlConnection lastAlarmsConnection;

        public fmObjectGroupsGroup AllGroups;





        [NonSerialized]
        Hashtable lastObjectPakets;

        bool alreadyInUpdateInfo = false;
        List<fmAlarmFeature> pollAlarmFeatures = null;
        List<fmMultipleZone> pollAlarmMultFeatures = null;
        List<fmCheckPointFeature> pollCheckPointFeatures = null;

        bool alreadyInUpdateAlarms = false;
        long lastKUSPUid = 0;

        public fmUserActionLogClass ActionLog;

        public fmClient(fmUser User, fmObjectGroupsGroup allObjects)
        {
            // Any failure is reported through fmServer.OnError and then rethrown, so the caller
            // never receives a client from a failed construction.
            try
            {
                disconnected = false;

                DateTime t = DateTime.Now;

                CurrentUser = User;

                lastObjectPakets = new Hashtable();

                Connection = new MySqlConnection(fmServer.getConnectionString());
                Connection.Open();

                lastAlarmsConnection = new MySqlConnection(fmServer.getConnectionString());
                lastAlarmsConnection.Open();

                lastInfoConnection = new MySqlConnection(fmServer.getConnectionString());
                lastInfoConnection.Open();

                t = DateTime.Now;
                t = DateTime.Now;

                AllGroups = new fmObjectGroupsGroup();

                // With isCerber the groups are loaded from the database through Connection.
                // Otherwise AllGroups gets its own list holding the entries of allObjects.Groups.
                if (fmServer.isCerber)
                {
                    AllGroups.loadAllGroups(ref Connection, true);
                }
                else
                {
                    for (int i = 0; i < allObjects.Groups.Count; i++)
                    {
                        AllGroups.Groups.Add(allObjects.Groups[i]);
                    }
                    
                }
                t = DateTime.Now;

                ActionLog = new fmUserActionLogClass(User.Uid);


                


                operatorZone = getOperatorZone();

            }
            catch (Exception e)
            {
                fmServer.OnError(e);
                throw;
            }
        }


        #region Ping

        /// <summary>
        /// The connection is checked before listeners are told, so a dropped Connection is replaced
        /// first. A failed reopen throws out of ping. Otherwise the result is always true.
        /// </summary>
        public bool ping()
        {
            checkConnect();
            if (pingEvent != null)
            {
                pingEvent(CurrentUser.Login);
            }
            return true;
        }

        /// <summary>
        /// A trivial query probes Connection. Any failure, including a null Connection after
        /// disconnect, replaces it with a newly opened one. If that Open fails, the exception
        /// reaches the caller. Only Connection is checked, not the other connections.
        /// </summary>
        private void checkConnect()
        {
            try
            {
                using (MySqlCommand checkCommand = new MySqlCommand("select version()", Connection))
                {
                    checkCommand.ExecuteScalar();
                }
            }
            catch
            {
                Connection = null;
                Connection = new MySqlConnection(fmServer.getConnectionString());
                Connection.Open();
            }
        }
        #endregion






        private void onAction(string action)
        {
            if (actionEvent != null) actionEvent(CurrentUser.Login, action);
        }




        /// <summary>
        /// Each Close sits in its own empty catch, so a failure on one connection does not stop the
        /// others from being released and nulled. A later ping would open Connection again through
        /// checkConnect's catch.
        /// </summary>
        public void disconnect()
        {
            string str_debug = "Отключение пользователя ";
            fmServer.AddToLog(str_debug + CurrentUser.Login);
            addToLogAction(str_debug);

            if (onDisconnectEvent != null)
            {
                // The action log is written through Connection, so it is probed here, before it is
                // closed below. This only happens when a disconnect listener is attached.
                checkConnect();
                ActionLog.addToLog(-1, fmUserActionObjectTypeEnum.OT_None, fmUserActionTypeEnum.UA_Disconnect, "Отключение пользователя", ref Connection);
                onDisconnectEvent(CurrentUser.Login);
            }

            try
            {
                Connection.Close();
            }
            catch
            {
            }
            Connection = null;

            try
            {
                lastInfoConnection.Close();
            }
            catch
            {
            }
            lastInfoConnection = null;



            try
            {
                lastAlarmsConnection.Close();
            }
            catch
            {
            }
            lastAlarmsConnection = null;

            disconnected = true;
        }

        #region ObjectGroup

        /// <summary>
        /// Returns null on success and an error text otherwise. Without the create right it returns
        /// at once, before anything is opened or logged. The action log entry uses Group.Uid and
        /// Connection and is written even when saving failed.
        /// </summary>
        public string createObjectGroup(ref fmObjectGroup Group)
        {
            string result = null;
            string debug_str = "Создание группы объектов";

            DateTime t = DateTime.Now;

            if (!CurrentUser.ParentGroup.Permissions.GroupObject.CanCreate) return "Отсутствуют права для создания группы объектов";

            MySqlConnection myConn = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                myConn.Open();



                result = Group.saveGroup(CurrentUser.GroupId, ref myConn);

                CurrentUser.ParentGroup.loadGroup(ref myConn);

                // Only a group whose save returned no error joins AllGroups.
                if (result == null) AllGroups.Groups.Add(Group);
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
                result = e.Message;
            }
            finally
            {
                myConn.Close();
                myConn = null;
            }


            DateTime t2 = DateTime.Now;


            onAction(debug_str);
            // The elapsed time is a TimeSpan, so an operation of 125 ms logs "Создание группы
            // объектов. Time: 00:00:00.1250000".
            addToLogAction(string.Format("{0}. Time: {1}", debug_str, t2 - t));

            ActionLog.addToLog(Group.Uid, fmUserActionObjectTypeEnum.OT_TerminalGroup, fmUserActionTypeEnum.UA_Create, "Создание группы объектов", ref Connection);

            return result;
        }
        /// <summary>
        /// Returns null on success or an error text. The permission check returns before any
        /// connection is opened or anything is logged.
        /// </summary>
        public string deleteObjectGroup(long GroupId)
        {

            string result = null;
            if (!CurrentUser.ParentGroup.Permissions.GroupObject.CanDelete) return "Отсутствуют права для удаления группы объектов";

            string debug_str = "Удаление группы объектов";

            DateTime t = DateTime.Now;


            MySqlConnection myConn = new MySqlConnection(fmServer.getConnectionString());
            // Open is outside the try, so a failure here propagates to the caller instead of
            // becoming the returned message.
            myConn.Open();

            string objName = "";
            try
            {
                fmObjectGroup gr = AllGroups.getGroup(GroupId);
                // The name is taken before deletion so the action log can still show it after the
                // group is gone.
                objName = gr.Name;
                result = gr.deleteGroup();

                CurrentUser.ParentGroup.loadGroup(ref myConn);

                // AllGroups loses the group only when deleteGroup reported no error.
                if (result == null) AllGroups.removeGroup(GroupId);
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
                result = e.Message;
            }
            finally
            {
                myConn.Close();
                myConn = null;
            }


            onAction(debug_str);

            DateTime t2 = DateTime.Now;

            addToLogAction(string.Format("{0}. Time: {1}", debug_str, t2 - t));

            ActionLog.addToLog(GroupId, fmUserActionObjectTypeEnum.OT_TerminalGroup, fmUserActionTypeEnum.UA_Delete, "Удаление группы объектов " + objName, ref myConn);

            return result;
        }



        #endregion






        #region LicenceFunctions

        /// <summary>
        /// Returns null on success or an error text. imeis always ends up non-null. On failure it
        /// holds whatever entries were added before the error.
        /// </summary>
        private string checkLicence(out List<string> imeis)
        {
            string result = null;
            imeis = new List<string>();


            try
            {


                // The licence file is looked up next to the running executable. If it is missing,
                // a message is returned without raising an error report.
                if (!System.IO.File.Exists(System.Windows.Forms.Application.StartupPath + "\\lic.flc"))
                {
                    return "Не найден файл лицензии!";
                }


                byte[] data = System.IO.File.ReadAllBytes(System.Windows.Forms.Application.StartupPath + "\\lic.flc");

                using (var des = new System.Security.Cryptography.DESCryptoServiceProvider())
                {
                    var key = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
                    var iv = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

                    // TransformFinalBlock throws when the data length or padding does not fit DES.
                    // The catch below turns that into the returned message.
                    var decryptedValue = des.CreateDecryptor(key, iv).TransformFinalBlock(data, 0, data.Length);

                    // Decrypted bytes are read as UTF-16 text.
                    string imei_string = System.Text.Encoding.Unicode.GetString(decryptedValue);


                    // Entries are separated by '|' and trimmed, so "A | B" yields "A" and "B".
                    // Empty text yields a single empty entry.
                    string[] ims = imei_string.Split('|');
                    for (int i = 0; i < ims.Length; i++)
                    {
                        imeis.Add(ims[i].Trim());
                    }
                }

            }
            catch (Exception e)
            {
                fmServer.OnError(e);
                result = e.Message;
            }


            return result;
        }


        #endregion

    }
}
