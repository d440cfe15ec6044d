/*
 * Extends the client with report, driver card, unknown packet and KUSP card operations. Each
 * operation opens its own MySQL connection from fmServer.getConnectionString(), hands the work to
 * a report or entity class, and passes any exception to fmServer.OnError instead of throwing it to
 * the caller. Report methods log a start message and the elapsed time through addToLogAction, and
 * they find objects through the shared AllGroups tree and CurrentUser's group. The field
 * lastKUSPUid is shared between getDaysKUSPCards and getNewKUSPCards: each raises it to the
 * largest card uid it sees, and getNewKUSPCards seeds it from the table itself when it is not yet
 * positive. The file also declares the delegate types for the client's events and a serializable
 * route point class.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using System.Windows.Forms;
using System.Drawing.Imaging;
using MySql.Data.MySqlClient;
using System.Security.Cryptography;
using LanviNo;

namespace FM_Library
{
    /// <summary>
    /// Класс объекта слушателя событий
    /// </summary>
    public partial class fmClient
    {
        /// <summary>
        /// Delegate signatures for the client's notification events. In this part only the
        /// check-point update event is raised, from deleteOldSVANCheckPoints, with a feature Uid,
        /// two IMEI lists and a delete flag.
        /// </summary>
        public delegate void onActionDelegate(string Login, string Action);
        public delegate void onCancelCommandDelegate(long ObjUid);
        public delegate void onDisconnectDelegate(string Login);
        public delegate void onNeedAddCheckPointDelegate(List<string> IMEIs, fmCheckPointFeature feat);
        public delegate void onNeedAddFeatureDelegate(List<string> IMEIs, fmAlarmFeature feat);
        public delegate void onNeedAddMultFeatureDelegate(List<string> IMEIs, fmMultipleZone feat);
        public delegate void onNeedAddRouteDelegate(fmObject obj, fmRouteClass task);
        public delegate void onNeedAddTaskWayDelegate(fmTaskWay task);
        public delegate void onNeedReloadListenerDelegate();
        public delegate void onNeedUpdateCheckPointDelegate(long Uid, List<string> IMEIs, List<string> old_IMEIs, bool delete);
        public delegate void onNeedUpdateDelegate(string IMEI);
        public delegate void onNeedUpdateFeatureDelegate(long Uid, List<string> IMEIs, List<string> old_IMEIs, bool delete);
        public delegate void onNeedUpdateMultFeatureDelegate(long Uid, List<string> IMEIs, List<string> old_IMEIs, bool delete);
        public delegate void onNeedUpdateRouteDelegate(fmObject obj, fmRouteClass task, bool isDelete);
        public delegate void onNeedUpdateTaskWayDelegate(long Uid, bool delete);
        public delegate void onPingDelegate(string Login);
        public delegate void onSendCommandDelegate(fmObject Obj, fmCommand Cmd);

        /// <summary>
        /// Отчет по идентификации водителя
        /// </summary>
        /// <param name="driver">Список водителей</param>
        /// <param name="first">Начало периода</param>
        /// <param name="second">Конец периода</param>
        /// <returns>Список данных</returns>
        public List<fmDriverRouteIdentInfo> getRouteDriverReport(List<fmDriver> driver, DateTime first, DateTime second)
        {
            // Result list that is returned even when the outer try fails, so the caller then gets
            // only the drivers finished before the exception.
            List<fmDriverRouteIdentInfo> lst_data = new List<fmDriverRouteIdentInfo>();
            // A private connection for this call only; the finally block closes it whether or not
            // the report succeeds.
            MySqlConnection m_DbConnection = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                onAction("Получение отчета по идентификации сотрудников");
                // The same text is used in the start log entry and in the closing entry with the
                // elapsed time.
                String changeStr = String.Format("Получение отчета по идентификации сотрудников");
                addToLogAction(String.Format("Начало выполнения: {0}.", changeStr));
                DateTime start = DateTime.Now;
                m_DbConnection.Open();
                fmReportsClass rep_class = new fmReportsClass();
                List<fmDriverReportInfo> dr_rep = null;
                // Cache keyed by object Uid, holding each object's List<fmDriverReportInfo> for
                // the whole period. It is filled once for all groups and then shared by every
                // driver in the loop below.
                Hashtable objReports = new Hashtable();
                for (int n = 0; n < AllGroups.Groups.Count; n++)
                {
                    for (int i = 0; i < AllGroups.Groups[n].fmObjects.Count; ++i)
                    {
                        // An object listed in several groups is queried only once, because its Uid
                        // is already a key after the first group.
                        if (!objReports.ContainsKey(AllGroups.Groups[n].fmObjects[i].Uid))
                        {
                            // An empty driver list is passed, so the per-object report is not
                            // narrowed to the requested drivers; the matching by rfid happens
                            // below.
                            dr_rep = rep_class.getDriversReport(AllGroups.Groups[n].fmObjects[i], first, second, ref m_DbConnection, new List<fmDriver>(), CurrentUser.GroupId);
                            objReports[AllGroups.Groups[n].fmObjects[i].Uid] = dr_rep;
                        }
                    }
                }

                for (int i = 0; i < driver.Count; i++)
                {
                    // The route report for one driver receives the shared object cache by
                    // reference, together with the same period and the current user's group.
                    fmDriverRouteIdentInfo rouRep = rep_class.getRouteDriverReport(driver[i], first, second, ref m_DbConnection, CurrentUser.GroupId,ref objReports);
                    // Failures while matching are swallowed here, so the driver's rouRep is still
                    // added to the result with whatever it held when the failure happened.
                    try
                    {
                        List<fmDriverReportInfo> driver_list = new List<fmDriverReportInfo>();
                        // Gathers, from every cached object report, the identification entries
                        // whose rfid equals this driver's rfid.
                        foreach (DictionaryEntry obj in objReports)
                        {
                            List<fmDriverReportInfo> rp = (List<fmDriverReportInfo>)obj.Value;
                            for (int j = 0; j < rp.Count; j++)
                            {
                                if (rp[j].rfid == rouRep.rfid)
                                    driver_list.Add(rp[j]);
                            }
                        }
                        // Drops identifications that also appear on the route, matched by equal
                        // time. For example, entries at 10:00, 10:05 and 11:00 with one route
                        // identification at 10:05 leave 10:00 and 11:00.
                        for (int j = 0; j < rouRep.listRouteIdent.Count; j++)
                        {
                            for (int k = 0; k < driver_list.Count; k++)
                            {
                                if (rouRep.listRouteIdent[j].time == driver_list[k].time)
                                {
                                    // The break lets each route identification cancel at most one
                                    // entry, so two entries with the same time and one route
                                    // identification leave one entry behind.
                                    driver_list.RemoveAt(k);
                                    break;
                                }
                            }
                        }
                        // Each remaining identification is copied into outIdents with its address,
                        // object Uid and time.
                        for (int k = 0; k < driver_list.Count; k++)
                        {
                            fmDriverRouteRfidInfo newRout = new fmDriverRouteRfidInfo();
                            newRout.address = driver_list[k].addr;
                            newRout.objUid = driver_list[k].objUid;
                            newRout.time = driver_list[k].time;
                            rouRep.outIdents.Add(newRout);
                        }
                        // After matching, the route identification list is emptied, so the
                        // returned item carries its identifications through outIdents.
                        rouRep.listRouteIdent.Clear();
                    }
                    catch
                    { }
                    lst_data.Add(rouRep);
                }
                DateTime stop = DateTime.Now;
                addToLogAction(String.Format("{0}. Time: {1}", changeStr, stop - start));
            }
            catch (Exception exc)
            {
                // Errors go to the server's error handler; the method still returns the list built
                // so far.
                fmServer.OnError(exc);
            }
            finally
            {
                // Runs on success and on failure, so the connection opened above is released in
                // both cases.
                m_DbConnection.Close();
                m_DbConnection = null;
            }
            return lst_data;
        }
        /// <summary>
        /// Отчет по идентификации водителя
        /// </summary>
        /// <param name="driver">Список водителей</param>
        /// <param name="first">Начало периода</param>
        /// <param name="second">Конец периода</param>
        /// <returns>Список данных</returns>
        public List<fmDriverRouteIdentInfo> getRouteDriverIdentsReport(List<fmDriver> driver, DateTime first, DateTime second)
        {
            List<fmDriverRouteIdentInfo> lst_data = new List<fmDriverRouteIdentInfo>();
            MySqlConnection m_DbConnection = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                onAction("Получение отчета по идентификации сотрудников");
                String changeStr = String.Format("Получение отчета по идентификации сотрудников");
                addToLogAction(String.Format("Начало выполнения: {0}.", changeStr));
                DateTime start = DateTime.Now;
                m_DbConnection.Open();
                fmReportsClass rep_class = new fmReportsClass();
                // One Hashtable is created for the whole call and passed by reference to every
                // driver's report, so all drivers in the loop work with the same table.
                Hashtable objReports = new Hashtable();
                for (int i = 0; i < driver.Count; i++)
                {
                    // One result item per requested driver, in the order of the input list.
                    fmDriverRouteIdentInfo rouRep = rep_class.getRouteDriverIdentsReport(driver[i], first, second, ref m_DbConnection, CurrentUser.GroupId, ref objReports);
                    lst_data.Add(rouRep);
                }
                DateTime stop = DateTime.Now;
                addToLogAction(String.Format("{0}. Time: {1}", changeStr, stop - start));
            }
            catch (Exception exc)
            {
                fmServer.OnError(exc);
            }
            finally
            {
                m_DbConnection.Close();
                m_DbConnection = null;
            }
            // An empty list is returned when the driver list is empty or when the work fails
            // before the first driver.
            return lst_data;
        }
        /// <summary>
        /// Метод получения отчета по температуре
        /// </summary>
        /// <param name="objs">Список объектов</param>
        /// <param name="start">Начало</param>
        /// <param name="stop">Конец</param>
        /// <param name="timeZone">Часовой пояс</param>
        /// <param name="needAlarms">Учитывать срабатывания датчиков</param>
        /// <param name="onlyWorkTime">Только рабочее время</param>
        /// <returns></returns>
        public List<fmTermoDayReportSensorInfo> getTermoReport(List<fmObject> objs, DateTime start, DateTime stop, double timeZone, bool needAlarms, bool onlyWorkTime)
        {
            // Collects the sensor rows of all objects into one flat list, in the order of objs.
            List<fmTermoDayReportSensorInfo> list = new List<fmTermoDayReportSensorInfo>();
            MySqlConnection m_DbConnection = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                onAction("Получение отчета по температуре");
                String changeStr = String.Format("Получение отчета по температуре");
                addToLogAction(String.Format("Начало выполнения: {0}.", changeStr));
                DateTime startTime = DateTime.Now;
                m_DbConnection.Open();
                fmReportsClass rep = new fmReportsClass();
                List<fmTermoDayReportSensorInfo> temp = null;
                for (int i = 0; i < objs.Count; i++)
                {
                    // Each object is reported over the same period, time zone, alarm and work-time
                    // options and current user group.
                    temp = rep.getTermoReport(objs[i], start, stop, ref m_DbConnection, timeZone, needAlarms, onlyWorkTime,CurrentUser.GroupId);
                    // Objects that produce no rows add nothing to the combined list.
                    if (temp.Count > 0)
                        list.AddRange(temp);
                }
                DateTime stopTime = DateTime.Now;
                addToLogAction(String.Format("{0}. Time: {1}", changeStr, stopTime - startTime));
            }
            catch (Exception exc)
            {
                fmServer.OnError(exc);
            }
            finally
            {
                m_DbConnection.Close();
                m_DbConnection = null;
            }
            return list;
        }
        void addExtendLog(string msg)
        {
        }
        /// <summary>
        /// Метод сохранения карточки работника
        /// </summary>
        /// <param name="crd">Карточка работника</param>
        /// <returns>null - успешно, иначе сообщение об ошибке</returns>
        public string saveDriverCard(ref fmDriverCard crd)
        {
            // Null means success. Otherwise it holds the message returned by save or the text of a
            // caught exception.
            string errMsg = null;
            MySqlConnection m_DbConnection = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                m_DbConnection.Open();
                // The card is stamped with the current user's group before saving. Because crd is
                // passed by reference, the caller's variable is the object that gets changed.
                crd.userGroupId = CurrentUser.GroupId;
                // The card writes itself through the open connection and returns its own error
                // text.
                errMsg = crd.save(ref m_DbConnection);
            }
            catch (Exception exc)
            {
                fmServer.OnError(exc);
                // Exception text is returned to the caller, so a thrown failure and a reported
                // failure look the same to it.
                errMsg = exc.Message;
            }
            finally
            {
                m_DbConnection.Close();
                m_DbConnection = null;
            }
            return errMsg;
        }
        /// <summary>
        /// Метод сохранения карточки работника
        /// </summary>
        /// <param name="crd">Карточка работника</param>
        /// <returns>null - успешно, иначе сообщение об ошибке</returns>
        public string updateDriverCard(fmDriverCard crd)
        {
            string errMsg = null;
            MySqlConnection m_DbConnection = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                m_DbConnection.Open();
                // The group id is not stamped here, unlike saveDriverCard, so the card keeps the
                // userGroupId it already has.
                errMsg = crd.update(ref m_DbConnection);
            }
            catch (Exception exc)
            {
                fmServer.OnError(exc);
                errMsg = exc.Message;
            }
            finally
            {
                m_DbConnection.Close();
                m_DbConnection = null;
            }
            return errMsg;
        }
        /// <summary>
        /// Метод удаления карточки работника
        /// </summary>
        /// <param name="crd">Карточка работника</param>
        /// <returns>null - успешно, иначе сообщение об ошибке</returns>
        public string deleteDriverCard(fmDriverCard crd)
        {
            string errMsg = null;
            MySqlConnection m_DbConnection = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                m_DbConnection.Open();
                // The card removes itself through the open connection; its returned text becomes
                // the result.
                errMsg = crd.delete(ref m_DbConnection);
            }
            catch (Exception exc)
            {
                fmServer.OnError(exc);
                errMsg = exc.Message;
            }
            finally
            {
                m_DbConnection.Close();
                m_DbConnection = null;
            }
            return errMsg;
        }
        /// <summary>
        /// Метод получения всех карточек работников
        /// </summary>
        /// <returns>Список карточек работников</returns>
        public List<fmDriverCard> loadAllDriverCards()
        {
            List<fmDriverCard> lst_data = new List<fmDriverCard>();
            MySqlConnection m_DbConnection = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                m_DbConnection.Open();
                // The cards are selected by the company name of the current user's parent group.
                // On failure the initial empty list is returned.
                lst_data = fmDriverCard.loadAll(ref m_DbConnection,CurrentUser.ParentGroup.companyName);
            }
            catch (Exception exc)
            {
                fmServer.OnError(exc);
            }
            finally
            {
                m_DbConnection.Close();
                m_DbConnection = null;
            }
            return lst_data;
        }

        /// <summary>
        /// Метод получения всех карточек работников
        /// </summary>
        /// <returns>Список карточек работников</returns>
        public List<fmDriverCardShort> loadAllDriverCardsShort()
        {
            List<fmDriverCardShort> lst_data = new List<fmDriverCardShort>();
            MySqlConnection m_DbConnection = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                m_DbConnection.Open();
                // Same selection as loadAllDriverCards, but the result uses the short card form.
                lst_data = fmDriverCard.loadAllShort(ref m_DbConnection, CurrentUser.ParentGroup.companyName);
            }
            catch (Exception exc)
            {
                fmServer.OnError(exc);
            }
            finally
            {
                m_DbConnection.Close();
                m_DbConnection = null;
            }
            return lst_data;
        }
        
        /// <summary>
        /// Метод загрузки карточки работника
        /// </summary>
        /// <param name="cardUid">Идентификатор карточки</param>
        /// <returns>Карточка работника</returns>
        public fmDriverCard loadDriverCard(long cardUid)
        {
            // A fresh card is filled in place by load, which returns null on success.
            fmDriverCard crd = new fmDriverCard();
            MySqlConnection m_DbConnection = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                m_DbConnection.Open();
                // A non-null answer from load is an error, so the caller gets null rather than a
                // partly filled card.
                if (crd.load(ref m_DbConnection, cardUid) != null)
                    crd = null;
            }
            catch (Exception exc)
            {
                fmServer.OnError(exc);
                // Any exception also gives null, so callers only need to test the result for null.
                crd = null;
            }
            finally
            {
                m_DbConnection.Close();
                m_DbConnection = null;
            }
            return crd;
        }
        /// <summary>
        /// Метод получения неизвестных пакетов
        /// </summary>
        /// <returns>Список пакетов</returns>
        public List<lastPacketInfo> getUnknownPackets()
        {
            List<lastPacketInfo> lst_data = new List<lastPacketInfo>();
            // This message is reported before the connection is opened.
            onAction("Получение последних пакетов объекта");
            MySqlConnection m_DbConnection = new MySqlConnection(fmServer.getConnectionString());
            LanviNo.LanviNo razbor = new LanviNo.LanviNo();
            try
            {
                m_DbConnection.Open();
                // Reads at most 100 rows of fm_punknown in ascending uid order, so repeated calls
                // keep returning the same oldest rows until they are deleted.
                MySqlDataAdapter adapter = new MySqlDataAdapter(string.Format("select * from fm_punknown order by uid asc limit 100"), m_DbConnection);
                DataTable packets = new DataTable();
                adapter.Fill(packets);
                for (int i = 0; i < packets.Rows.Count; ++i)
                {
                    // A placeholder instance; Razbor replaces it through its out parameter.
                    Terminal_Paket tempPacket = new Terminal_Paket();
                    // The stored paket bytes are parsed. Rows that fail to parse are skipped, so
                    // the result can hold fewer items than rows read.
                    if (razbor.Razbor((byte[])packets.Rows[i]["paket"], out tempPacket))
                    {
                        lastPacketInfo p = new lastPacketInfo();
                        // The IMEI is taken from the row's objectid column and overwrites whatever
                        // the parsed packet carried.
                        tempPacket.TerminalInfo.IMEI = packets.Rows[i]["objectid"].ToString();
                        p.packet = tempPacket;
                        // The row uid is kept with the packet so it can later be passed to
                        // deleteUnknownPackets.
                        p.packetUid = Convert.ToInt64(packets.Rows[i]["uid"]);
                        lst_data.Add(p);
                    }
                }
            }
            catch (Exception exc)
            {
                fmServer.OnError(exc);
                // On failure the result is null rather than a partial list, unlike most other
                // methods here.
                lst_data = null;
            }
            finally
            {
                m_DbConnection.Close();
                m_DbConnection = null;
            }
            return lst_data;
        }
        /// <summary>
        /// Метод удаления неизвестных пакетов
        /// </summary>
        /// <returns>Список пакетов</returns>
        public List<lastPacketInfo> deleteUnknownPackets(List<long> uids)
        {
            // The returned list is never filled, so callers receive an empty list.
            List<lastPacketInfo> lst_data = new List<lastPacketInfo>();
            onAction("Получение последних пакетов объекта");
            MySqlConnection m_DbConnection = new MySqlConnection(fmServer.getConnectionString());
            LanviNo.LanviNo razbor = new LanviNo.LanviNo();
            try
            {
                m_DbConnection.Open();
                // Joins the uids with commas for the IN clause. For example, 5, 9 and 12 give
                // "5,9,12".
                string uidList = "";
                foreach (long uid in uids)
                {
                    if (uidList == "")
                        uidList = uid.ToString();
                    else uidList += "," + uid.ToString();
                }
                // Deletes the fm_punknown rows whose uid is in that list.
                MySqlCommand cmd = new MySqlCommand(string.Format("delete from fm_punknown where uid in({0})", uidList), m_DbConnection);
                cmd.ExecuteNonQuery();
            }
            catch (Exception exc)
            {
                fmServer.OnError(exc);
            }
            finally
            {
                m_DbConnection.Close();
                m_DbConnection = null;
            }
            return lst_data;
        }
        /// <summary>
        /// Метод получения списка групп каточек
        /// </summary>
        /// <returns>Список групп</returns>
        public List<fmKUSPCardGroup> getAllKUSPCardGroups()
        {
            MySqlConnection connection = new MySqlConnection(fmServer.getConnectionString());
            List<fmKUSPCardGroup> grs = new List<fmKUSPCardGroup>();
            try
            {
                connection.Open();
                // On failure the initial empty list is returned after OnError.
                grs = fmKUSPCardGroup.getAllGroups(ref connection);
                // The connection is closed inside the try block, after the data has been read.
                connection.Close();
                connection = null;
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
            }
            return grs;
        }
        /// <summary>
        /// Метод загрузки свободных типов карточек
        /// </summary>
        /// <returns>Хеш таблица групп, где ключ - идентификатор группы, значение - список типов карточек</returns>
        public Hashtable getFreeKUSPCardTypes()
        {
            MySqlConnection connection = new MySqlConnection(fmServer.getConnectionString());
            Hashtable res = new Hashtable();
            try
            {
                connection.Open();
                // Returns a Hashtable keyed by group id whose values are lists of card types. On
                // failure it stays empty.
                res = fmKUSPCardGroup.getFreeCardTypes(ref connection);
                connection.Close();
                connection = null;
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
            }
            return res;
        }


        /// <summary>
        /// Метод загрузки всех типов карточек
        /// </summary>
        /// <returns>Хеш таблица групп, где ключ - идентификатор группы, значение - список типов карточек</returns>
        public Hashtable getAllKUSPCardTypes()
        {
            Hashtable res = new Hashtable();
            MySqlConnection connection = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                connection.Open();
                fmKUSPConfig conf = new fmKUSPConfig();
                // The catalog setting is read from kusp.cfg in the application's startup folder on
                // every call, before the types are queried.
                conf.loadConfig(Application.StartupPath + "\\kusp.cfg");
                // The type list is loaded from the catalog named in that configuration.
                res = fmKUSPtype.getAllTypes(ref connection, conf.baseCatalog);
                connection.Close();
                connection = null;
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
            }
            return res;
        }

        /// <summary>
        /// Метод получения карточек за указанный период времени
        /// </summary>
        /// <param name="start">Начало</param>
        /// <param name="stop">Конец</param>
        /// <returns>Список карточек</returns>
        public List<fmKUSPCard> getKUSPCards(DateTime start, DateTime stop)
        {
            List<fmKUSPCard> res = new List<fmKUSPCard>();
            MySqlConnection connection = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                connection.Open();
                // Cards for the period from start to stop, with no filter on type.
                res = fmKUSPCard.getCards(ref connection, start, stop);
                connection.Close();
                connection = null;
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
            }
            return res;
        }
        /// <summary>
        /// Метод получения карточек за указанный период времени
        /// </summary>
        /// <param name="start">Начало</param>
        /// <param name="stop">Конец</param>
        /// <returns>Список карточек</returns>
        public List<fmKUSPCard> getKUSPCards(DateTime start, DateTime stop,List<int> types)
        {
            List<fmKUSPCard> res = new List<fmKUSPCard>();
            MySqlConnection connection = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                connection.Open();
                // Same period query, narrowed to the card types listed in types.
                res = fmKUSPCard.getCards(ref connection, start, stop, types);
                connection.Close();
                connection = null;
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
            }
            return res;
        }

        /// <summary>
        /// Метод обновления данных по карточке КУСП
        /// </summary>
        /// <param name="card">Карточка</param>
        /// <param name="saveAddrForAll">Сохранить адрес для всех</param>
        /// <returns>null - успешно, иначе сообщение об ошибке</returns>
        public string updateKUSPCards(fmKUSPCard card, bool saveAddrForAll)
        {
            string res = null;
            MySqlConnection connection = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                connection.Open();
                // The card's own update runs first; its text becomes the result.
                res = card.update(ref connection);
                if (saveAddrForAll)
                {
                    // When requested, the card's district, city, street, house, building and
                    // coordinates are also passed to fmKUSPtype.updateCoords. This call is made
                    // whatever text update returned.
                    fmKUSPtype.updateCoords(ref connection, card.rayon, card.city, card.street, card.house, card.korpus,
                        card.lat, card.lon);
                }
                connection.Close();
                connection = null;
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
            }
            return res;
        }
        /// <summary>
        /// Сохранение группы
        /// </summary>
        /// <param name="group">Группа</param>
        /// <returns>null - успешно, иначе сообщение об ошибке</returns>
        public string saveKUSPGroup(ref fmKUSPCardGroup group)
        {
            string res = null;
            MySqlConnection connection = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                connection.Open();
                res = group.save(ref connection);
                connection.Close();
                connection = null;
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
            }
            return res;
        }
        /// <summary>
        /// Обновление группы
        /// </summary>
        /// <returns>null - успешно, иначе сообщение об ошибке</returns>
        public string updateKUSPGroup(fmKUSPCardGroup group)
        {
            string res = null;
            MySqlConnection connection = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                connection.Open();
                res = group.update(ref connection);
                connection.Close();
                connection = null;
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
            }
            return res;
        }
        /// <summary>
        /// Удаление группы
        /// </summary>
        /// <returns>null - успешно, иначе сообщение об ошибке</returns>
        public string deleteKUSPGroup(fmKUSPCardGroup group)
        {
            string res = null;
            MySqlConnection connection = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                connection.Open();
                res = group.delete(ref connection);
                connection.Close();
                connection = null;
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
            }
            return res;
        }

        /// <summary>
        /// Метод получения новых карч КУСП
        /// </summary>
        /// <returns>список карточек</returns>
        public List<fmKUSPCard> getNewKUSPCards()
        {
            // Returns the cards found after the last remembered uid and advances lastKUSPUid past
            // them.
            List<fmKUSPCard> res = new List<fmKUSPCard>();
            MySqlConnection connection = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                connection.Open();
                try
                {
                    // When no uid has been remembered yet, it is seeded from the largest uid
                    // already in fm_kuspcard.
                    if (lastKUSPUid <= 0)
                    {
                        MySqlCommand command = new MySqlCommand("select max(uid) from fm_kuspcard", connection);
                        // On an empty table MAX returns DBNull. Its text does not parse, so
                        // TryParse leaves lastKUSPUid at 0.
                        Object val = command.ExecuteScalar();
                        if (val != null)
                            long.TryParse(val.ToString(), out lastKUSPUid);
                    }
                }
                catch
                { }
                // The card query receives the remembered uid as its starting point.
                res = fmKUSPCard.getCards(ref connection, lastKUSPUid);
                if (res.Count > 0)
                {
                    foreach (fmKUSPCard card in res)
                    {
                        // Moves the marker to the largest uid seen. For example, with 120
                        // remembered and cards 121 and 125 returned, it becomes 125.
                        lastKUSPUid = Math.Max(lastKUSPUid, card.uid);
                    }
                }
                connection.Close();
                connection = null;
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
            }
            return res;
        }
        /// <summary>
        /// Метод получения данных за последние часы
        /// </summary>
        /// <param name="hoursOld">число часов</param>
        /// <returns>список карточек</returns>
        public List<fmKUSPCard> getDaysKUSPCards(int hoursOld)
        {
            List<fmKUSPCard> res = new List<fmKUSPCard>();
            MySqlConnection connection = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                // The window is measured in UTC. For example, hoursOld 24 covers the last day up
                // to now.
                DateTime stop = DateTime.UtcNow;
                DateTime start = DateTime.UtcNow.AddHours(-hoursOld);
                connection.Open();
                res = fmKUSPCard.getCards(ref connection, start, stop);
                if (res.Count > 0)
                {
                    foreach (fmKUSPCard card in res)
                    {
                        // Each returned card can raise the shared marker, so a later
                        // getNewKUSPCards starts after the newest card loaded here.
                        lastKUSPUid = Math.Max(lastKUSPUid, card.uid);
                    }
                }
                else
                {
                    // With no cards in the window, the marker is set straight to the table's
                    // largest uid, replacing any earlier value.
                    MySqlCommand command = new MySqlCommand("select max(uid) from fm_kuspcard", connection);
                    Object val = command.ExecuteScalar();
                    if (val != null)
                        long.TryParse(val.ToString(), out lastKUSPUid);
                }
                connection.Close();
                connection = null;
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
            }
            return res;
        }

        /// <summary>
        /// Метод удаляет у указанных объектов устаревшие контрольные точки СВАН
        /// </summary>
        /// <param name="obj_uids">Uid объектов</param>
        /// <returns>null - успешно, иначе сообщение об ошибке</returns>
        public string deleteOldSVANCheckPoints(List<long> obj_uids)
        {
            string res = null;
            // An empty list returns at once, before any connection is opened or any SQL is built.
            if (obj_uids.Count == 0)
                return res;
            MySqlConnection connection = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                connection.Open();
                // Comma-joined object uids for the IN clause, built the same way as in
                // deleteUnknownPackets.
                string uidList = "";
                foreach (long uid in obj_uids)
                {
                    if (uidList == "")
                        uidList = uid.ToString();
                    else uidList += "," + uid.ToString();
                }

                // Finds every check-point feature that any of the given objects belongs to;
                // DISTINCT lists each feature once.
                MySqlDataAdapter adapter = new MySqlDataAdapter(string.Format("select distinct featid from fm_checkpointobjects where objectid in({0})",uidList), connection);
                DataTable featureUids = new DataTable();

                adapter.Fill(featureUids);
                List<fmCheckPointFeature> feats = new List<fmCheckPointFeature>();
                // Holds the IMEIs of the detached objects that AllGroups knows. Unknown uids are
                // skipped, and the same list is sent with every feature's event.
                List<string> IMEIs = new List<string>();
                for (int i = 0; i < obj_uids.Count; i++)
                {
                    fmObject obj = AllGroups.getObject(obj_uids[i]);
                    if (obj != null)
                        IMEIs.Add(obj.IMEI);
                }
                for (int i = 0; i < featureUids.Rows.Count; ++i)
                {
                    fmCheckPointFeature feature = new fmCheckPointFeature();
                    feature.Uid = Convert.ToInt64(featureUids.Rows[i]["featid"]);
                    // loadFeature returns null on success. Features that fail to load are left out
                    // and are neither changed nor reported.
                    if (feature.loadFeature(ref connection) == null)
                    {
                        // Removes every given object from this feature's object list, leaving only
                        // the objects that stay attached.
                        for (int j = 0; j < obj_uids.Count; j++)
                        {
                            if (feature.ObjectsId.Contains(obj_uids[j]))
                                feature.ObjectsId.Remove(obj_uids[j]);
                        }
                        feats.Add(feature);
                    }
                }
                for (int i = 0; i < feats.Count; i++)
                {
                    List<string> old_IMEIs = new List<string>();
                    // A feature that still has objects is updated, and the IMEIs of its remaining
                    // objects are gathered for the event.
                    if (feats[i].ObjectsId.Count > 0)
                    {
                        for (int j = 0; j < feats[i].ObjectsId.Count; j++)
                        {
                            fmObject featObj = AllGroups.getObject(feats[i].ObjectsId[j]);
                            if (featObj != null)
                                old_IMEIs.Add(featObj.IMEI);
                        }
                        feats[i].updateFeature(ref connection);
                    }
                    else feats[i].deleteFeature(ref connection);
                    if (OnNeedUpdateCheckPointEvent != null)
                        OnNeedUpdateCheckPointEvent(feats[i].Uid, old_IMEIs, IMEIs, feats[i].ObjectsId.Count == 0);
                }

                connection.Close();
                connection = null;
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
            }
            return res;
        }

        /// <summary>
        /// Отчет по зонам
        /// </summary>
        /// <param name="obj">Список объекторв</param>
        /// <param name="first">Начало</param>
        /// <param name="second">Конец</param>
        /// <param name="data">Данные</param>
        /// <param name="timeZone">Часовой пояс</param>
        /// <returns></returns>
        public string getAvtoNavZonesReport(List<fmObject> obj, DateTime first, DateTime second, out List<fmZonesAndCPReportInfo> data, double timeZone)
        {
            // Marks the client as busy while the report runs. It is set back only after the try
            // block, which catches every exception, so it is restored on failure too.
            CanDisconnect = false;
            String res = null;
            // The out list is created before any work, so the caller gets a list even when the
            // report fails.
            data = new List<fmZonesAndCPReportInfo>();
            onAction("Получение отчета по зонам");
            string strObjs = "";
            for (int i = 0; i < obj.Count; i++)
            {
                // The object names are joined with spaces only for the log text.
                strObjs += obj[i].Name + " ";
            }
            String changeStr = String.Format("Получение отчета по зонам. Since {1} to {2}. Objects: {0}", strObjs, first, second);
            addToLogAction(String.Format("Начало выполнения: {0}.", changeStr));
            DateTime start = DateTime.Now;
            MySqlConnection m_DbConnection = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                m_DbConnection.Open();
                //заполняем фильтр
                fmAlarmFilterClass filter = new fmAlarmFilterClass();
                List<fmFilterObjectClass> filterObjs = new List<fmFilterObjectClass>();
                for (int i = 0; i < obj.Count; i ++)
                {
                    fmFilterObjectClass call = new fmFilterObjectClass();
                    call.Name = obj[i].Name;
                    call.IMEI = obj[i].IMEI;
                    // The group name comes from AllGroups by the object's GroupId, and the same
                    // filter entry goes into both the filter and filterObjs.
                    call.GroupName = AllGroups.getGroup(obj[i].GroupId).Name;
                    call.Uid = obj[i].Uid;
                    filter.Objects.Add(call);
                    filterObjs.Add(call);
                }
                // Feature lists used below to name each zone by the alarm's SensorId: allow-zone
                // features for single zones and multiple zones for the other alarm kind.
                List<fmAlarmFeature> allF = getAllAlarmFeatures(fmAlarmFeatureEnum.AF_AllowZone);
                List<fmCheckPointFeature> allC = new List<fmCheckPointFeature>();
                List<fmMultipleZone> allM = getAllMultFeatures();

                filter.CurrentUser = CurrentUser;
                // Only single-zone and multiple-zone alarms are requested.
                filter.AlarmTypes.Add(fmAlarmTypeEnum.AT_AlarmZone);
                filter.AlarmTypes.Add(fmAlarmTypeEnum.AT_MultAlarmZone);
                fmReportsClass rep = new fmReportsClass();
                Double localDif = (first.ToLocalTime() - first).TotalHours;
                localDif = timeZone - localDif;
                List<fmAlarms> alarms = new List<fmAlarms>();
                // Zone alarms for the chosen objects and period are loaded and then narrowed by
                // filterTypes to the requested alarm types.
                filter.fillAlarmsForZones(out alarms, filterObjs, ref m_DbConnection, first, second, AllGroups);

                filter.filterTypes(alarms, out alarms);
                for (int i = 0; i < alarms.Count; ++i)
                {
                    
                    // Alarms whose object is no longer in AllGroups are skipped.
                    fmObject cur_obj = AllGroups.getObject(alarms[i].ObjectId);
                    if (cur_obj == null)
                        continue;
                    List<fmTrackPoint> coords = new List<fmTrackPoint>();
                    // An alarm with no end time is treated as lasting until the end of the
                    // requested period.
                    if (alarms[i].ZTime == DateTime.MinValue)
                        alarms[i].ZTime = second;
                    DateTime temp_second = alarms[i].ZTime;
                    // The track between the alarm's start and end is loaded; intervals without any
                    // track points are left out of the report.
                    coords = getObjectInfo(cur_obj.IMEI, alarms[i].ATime, temp_second, false);
                    if (coords.Count == 0)
                        continue;
                    
                    fmZonesAndCPReportInfo info = new fmZonesAndCPReportInfo();
                    info.begin = alarms[i].ATime;
                    info.end = alarms[i].ZTime;
                    info.zone_uid = alarms[i].SensorId;
                    // The zone's name and Uid are found by matching SensorId against the list for
                    // the alarm's kind. If no feature matches, info keeps its defaults.
                    if (alarms[i].Flag == fmAlarmTypeEnum.AT_AlarmZone)
                    {
                        for (int j = 0; j < allF.Count; j++)
                        {
                            if (allF[j].Uid == alarms[i].SensorId)
                            {
                                info.Name = allF[j].Name;
                                info.Uid = allF[j].Uid;
                                break;
                            }
                        }
                    }
                    if (alarms[i].Flag == fmAlarmTypeEnum.AT_MultAlarmZone)
                    {
                        for (int j = 0; j < allM.Count; j++)
                        {
                            if (allM[j].Uid == alarms[i].SensorId)
                            {
                                info.Name = allM[j].name;
                                info.Uid = allM[j].Uid;
                                break;
                            }
                        }
                    }
                    if (cur_obj != null)
                    {
                        // The track points are turned into terminal packets, which are then used
                        // to measure extra device work time.
                        List<LanviNo.Terminal_Paket> listPacks = filter.getPaket(cur_obj, coords);
                        // The moto report is run over the alarm interval in the requested time
                        // zone, and its motohours and distance are summed into the interval.
                        List<DistanceDayReportClass> light_res = rep.getObjectMotoReport(cur_obj, alarms[i].ATime, alarms[i].ZTime, timeZone, ref m_DbConnection, 0);
                        for (int j = 0; j < light_res.Count; j++)
                        {
                            info.motohours += light_res[j].MotoHours;
                            info.dist += light_res[j].Distance;
                        }
                        // The summed distance is divided by 1000; for example, day distances 1500
                        // and 2500 give 4.0.
                        info.dist /= 1000.0;
                        info.ObjUid = cur_obj.Uid;
                        // The extra device hours come back as a number of hours and are stored as
                        // a TimeSpan.
                        info.dopDeviceHours = TimeSpan.FromHours(rep.getDopDeviceWorkTime(listPacks, cur_obj, ref m_DbConnection));
                        // The alarm type is mapped to the matching feature type, so the caller can
                        // tell single-zone rows from multiple-zone rows.
                        if (alarms[i].Flag == fmAlarmTypeEnum.AT_AlarmZone)
                            info.type = fmAlarmFeatureEnum.AF_AllowZone;
                        if (alarms[i].Flag == fmAlarmTypeEnum.AT_MultAlarmZone)
                            info.type = fmAlarmFeatureEnum.AF_MultZone;
                        data.Add(info);
                    }
                }
            }
            catch (Exception exc)
            {
                fmServer.OnError(exc);
                // null means success. On failure the exception text is returned, and data keeps
                // the rows built before the exception.
                res = exc.Message;
            }
            finally
            {
                m_DbConnection.Close();
                m_DbConnection = null;
            }
            CanDisconnect = true;
            DateTime stop = DateTime.Now;
            // The elapsed time is logged after the connection has been released, on success and on
            // failure.
            addToLogAction(String.Format("{0}. Time: {1}", changeStr, stop - start));
            return res;
        }
    }
    /// <summary>
    /// Класс точки контроля маршрута
    /// </summary>
    [Serializable]
    public class fmAlarmFeaturePoint
    {
        /// <summary>
        /// Широта точки
        /// </summary>
        public double Lat;
        /// <summary>
        /// Долгота точки
        /// </summary>
        public double Lon;
        /// <summary>
        /// Максимально допустимое время ожидания
        /// </summary>
        public int Time;
        /// <summary>
        /// Время прохождения точки
        /// </summary>
        public DateTime pointTime;
        /// <summary>
        /// Название
        /// </summary>
        public string Name = "";
        /// <summary>
        /// Uid точки внутри зоны
        /// </summary>
        public int Uid = -1;
        /// <summary>
        /// Конструктор
        /// </summary>
        public fmAlarmFeaturePoint()
        {
            // Name is set to an empty string both here and in its initializer, so a new point
            // never has a null name.
            Name = "";
        }
    }
}
