/*
 * Serves per-user report and data requests on the server: each method taking a Login looks up that
 * session in Clients through checkContainsClient and hands the work to the session's fmClient. Out
 * parameters are filled with empty values before that check, so a refused caller still gets a
 * usable empty result next to the Russian "no connection to server" text. When a user object is
 * created, edited or deleted successfully, a notification is queued for every other session.
 * Client update files are listed from the ClientUpdate folder and sent back as one-entry zip
 * archives built in TempZip. sendToYandex, driven by yandexTimer, collects recent packets of
 * flagged objects, builds an XML track document and POSTs it to Yandex.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections;
using System.IO;
using System.Data;
using System.Diagnostics;
using System.Xml;
using System.Net;
using MySql.Data.MySqlClient;
using System.Windows.Forms;
using System.Globalization;
using System.Timers;
using ICSharpCode.SharpZipLib.Zip;
using LanviNo;
using System.Management;
using System.Runtime.CompilerServices;

namespace FM_Library
{
    /// <summary>
    /// Основной класс сервера
    /// </summary>
    public partial class fmServer : MarshalByRefObject
    {
        /// <summary>
        /// Расчет отчета по расходу топлива
        /// </summary>
        /// <param name="Login">Login пользователя</param>
        /// <param name="objects">Список объектов</param>
        /// <param name="first">Начало отчетного периода</param>
        /// <param name="second">Конец отчетного периода</param>
        /// <param name="timeZone">Часовой пояс</param>
        /// <param name="needGraph">Нужно ли строить график расхода топлива</param>
        public List<fmFuelObjectInfo> getFuelReport(string Login, List<fmObject> objects, DateTime first, DateTime second, double timeZone,
                                                        Boolean needGraph = true)
        {
            // Without a registered session this returns null rather than an error text, unlike the
            // string-returning report methods below. needGraph is true unless the caller passes
            // false.
            if (!checkContainsClient(Login)) return null;
            return ((fmClient)Clients[Login]).getFuelReport(objects, first, second, timeZone, needGraph);
        }
        /// <summary>
        /// Расчет отчета по пробегу
        /// </summary>
        /// <param name="Login">Login пользователя</param>
        /// <param name="objects">Список объектов</param>
        /// <param name="first">Начало отчетного периода</param>
        /// <param name="second">Конец отчетного периода</param>
        /// <param name="dist">данные отчета</param>
        /// <param name="timeZone">Часовой пояс</param>
        public string getDistanceReport(string Login, List<fmObject> objects, DateTime first, DateTime second, out Hashtable dist, double timeZone, int period, int range_max, int epsilon)
        {
            // The out table is assigned before the session check because C# requires an out
            // parameter to be set on every return path. On refusal the caller gets an empty
            // Hashtable plus the Russian "no connection" text; otherwise the client's call assigns
            // dist and supplies the returned string.
            dist = new Hashtable();
            if (!checkContainsClient(Login)) return "Нет подключения к серверу";
            return ((fmClient)Clients[Login]).getDistanceReport(objects, first, second, out dist, timeZone, period, range_max, epsilon);
        }

        /// <summary>
        /// Overload that also forwards thread_uid by reference, a graph flag and a report type. Any
        /// value the client writes into thread_uid is seen by the caller. Refusal behaves as in the
        /// shorter overload.
        /// </summary>
        public string getDistanceReport(string Login, List<fmObject> objects, DateTime first, DateTime second, out Hashtable dist, double timeZone, int period, int range_max, int epsilon, ref int thread_uid, bool needGraph, fmReportTypeEnum repType)
        {
            dist = new Hashtable();
            if (!checkContainsClient(Login)) return "Нет подключения к серверу";
            return ((fmClient)Clients[Login]).getDistanceReport(objects, first, second, out dist, timeZone, period, range_max, epsilon, ref thread_uid, needGraph, repType);
        }

        /// <summary>
        /// Расчет полного отчета по топливу
        /// </summary>
        /// <param name="Login">Login Оператора</param>
        /// <param name="objects">Список объектов</param>
        /// <param name="first">Начало отчетного периода</param>
        /// <param name="second">Конец отчетного периода</param>
        /// <param name="dist">Результат отчета</param>
        /// <param name="timeZone">Часовой пояс</param>
        /// <returns>null - при удачном формировании, текст с ошибкой иначе</returns>
        public string getFullFuelReport(string Login, List<fmObject> objects, DateTime first, DateTime second, out Hashtable dist, double timeZone, int period, int range_max, int epsilon, Boolean needGraph = true)
        {
            // Same guard-and-forward pattern. period, range_max and epsilon go through unchanged;
            // this layer does not check their ranges. needGraph defaults to true.
            dist = new Hashtable();
            if (!checkContainsClient(Login)) return "Нет подключения к серверу";
            return ((fmClient)Clients[Login]).getFullFuelReport(objects, first, second, out dist, timeZone, period, range_max, epsilon, needGraph);
        }
        /// <summary>
        /// Расчет отчета о моточасах
        /// </summary>
        /// <param name="Login">Login пользователя</param>
        /// <param name="objects">Список объектов</param>
        /// <param name="first">Начало отчетного периода</param>
        /// <param name="second">Конец отчетного периода</param>
        /// <param name="moto">данные отчета</param>
        /// <param name="timeZone">Часовой пояс</param>
        public string getMotoReport(string Login, List<fmObject> objects, DateTime first, DateTime second, out Hashtable moto, double timeZone)
        {
            // On refusal moto stays an empty Hashtable.
            moto = new Hashtable();
            if (!checkContainsClient(Login)) return "Нет подключения к серверу";
            return ((fmClient)Clients[Login]).getMotoReport(objects, first, second, out moto, timeZone);
        }
        /// <summary>
        /// Расчет отчета о счетчике
        /// </summary>
        /// <param name="Login">Login пользователя</param>
        /// <param name="objects">Список объектов</param>
        /// <param name="first">Начало отчетного периода</param>
        /// <param name="second">Конец отчетного периода</param>
        /// <param name="dist">данные отчета</param>
        /// <param name="timeZone">Часовой пояс</param>
        public string getCounterReport(string Login, List<fmObject> objects, DateTime first, DateTime second, out Hashtable dist, double timeZone)
        {
            dist = new Hashtable();
            if (!checkContainsClient(Login)) return "Нет подключения к серверу";
            // This overload calls the client without a graph flag; the one below forwards the
            // caller's flag.
            return ((fmClient)Clients[Login]).getCounterReport(objects, first, second, out dist, timeZone);
        }

        public string getCounterReport(string Login, List<fmObject> objects, DateTime first, DateTime second, out Hashtable dist, double timeZone, bool needGraph)
        {
            dist = new Hashtable();
            if (!checkContainsClient(Login)) return "Нет подключения к серверу";
            // Same as the overload above, but needGraph is forwarded explicitly.
            return ((fmClient)Clients[Login]).getCounterReport(objects, first, second, out dist, timeZone, needGraph);
        }

        /// <summary>
        /// Расчет отчета "Обзорный отчет"
        /// </summary>
        /// <param name="Login">Login пользователя</param>
        /// <param name="objects">Список объектов</param>
        /// <param name="first">Начало отчетного периода</param>
        /// <param name="second">Конец отчетного периода</param>
        /// <param name="dist">данные отчета</param>
        /// <param name="timeZone">Часовой пояс</param>
        public string getOverviewReport(string Login, List<fmObject> objects, DateTime first, DateTime second, out Hashtable dist, double timeZone, int period, int range_max, int epsilon)
        {
            dist = new Hashtable();
            if (!checkContainsClient(Login)) return "Нет подключения к серверу";
            // Delegates with the same period, range_max and epsilon triple that the distance and
            // fuel reports take.
            return ((fmClient)Clients[Login]).getOverviewReport(objects, first, second, out dist, timeZone, period, range_max, epsilon);
        }

        /// <summary>
        /// Расчет отчета "Заправки-сливы" - основного отчета по контролю топлива
        /// </summary>
        /// <param name="Login">Login пользователя</param>
        /// <param name="objects">Список объектов</param>
        /// <param name="first">Начало отчетного периода</param>
        /// <param name="second">Конец отчетного периода</param>
        /// <param name="dist">данные отчета</param>
        /// <param name="timeZone">Часовой пояс</param>
        public string getFuelingReport(string Login, List<fmObject> objects, DateTime first, DateTime second, out Hashtable dist, double timeZone, int period, int range_max, int epsilon)
        {
            dist = new Hashtable();
            if (!checkContainsClient(Login)) return "Нет подключения к серверу";
            // Values are forwarded unchanged to the client's fueling report.
            return ((fmClient)Clients[Login]).getFuelingReport(objects, first, second, out dist, timeZone, period, range_max, epsilon);
        }

        /// <summary>
        /// Расчет отчета "Страповые взвешивания"
        /// </summary>
        /// <param name="Login">Login пользователя</param>
        /// <param name="objects">Список объектов</param>
        /// <param name="first">Начало отчетного периода</param>
        /// <param name="second">Конец отчетного периода</param>
        /// <param name="dist">данные отчета</param>
        /// <param name="timeZone">Часовой пояс</param>
        public string getWeightReport(string Login, List<fmObject> objects, DateTime first, DateTime second, out Hashtable dist, double timeZone, int period, int range_max, int epsilon)
        {
            dist = new Hashtable();
            if (!checkContainsClient(Login)) return "Нет подключения к серверу";
            // Same forwarding shape as the fueling report.
            return ((fmClient)Clients[Login]).getWeightReport(objects, first, second, out dist, timeZone, period, range_max, epsilon);
        }
        /// <summary>
        /// Расчет отчета о парковках
        /// </summary>
        /// <param name="Login">Login пользователя</param>
        /// <param name="objects">Список объектов</param>
        /// <param name="first">Начало отчетного периода</param>
        /// <param name="second">Конец отчетного периода</param>
        /// <param name="dist">данные отчета</param>
        /// <param name="timeZone">Часовой пояс</param>
        public string getParkingReport(string Login, List<fmObject> objects, DateTime first, DateTime second, out Hashtable dist, double timeZone)
        {
            dist = new Hashtable();
            if (!checkContainsClient(Login)) return "Нет подключения к серверу";
            // Unlike the distance and fueling reports, no period, range_max or epsilon is passed.
            return ((fmClient)Clients[Login]).getParkingReport(objects, first, second, out dist, timeZone);
        }
        /// <summary>
        /// Получить точку превышения по превышению
        /// </summary>
        /// <param name="Login">Login Оператора</param>
        /// <param name="alarmId">Id Превышения</param>
        /// <param name="points">Результат</param>
        /// <returns>null - при удачном формировании, текст с ошибкой иначе</returns>
        public string getAlarmsPoint(string Login, long alarmId, out List<fmTrackPoint> points)
        {
            // On refusal points is an empty list, never null.
            points = new List<fmTrackPoint>();
            if (!checkContainsClient(Login)) return "Нет подключения к серверу";
            return ((fmClient)Clients[Login]).getAlarmsPoint(alarmId, out points);
        }
        /// <summary>
        /// Получить точку превышения по превышению
        /// </summary>
        /// <param name="Login">Login Оператора</param>
        /// <param name="alarmId">Id Превышения</param>
        /// <param name="points">Результат</param>
        /// <param name="alarm">Информация по превышению</param>
        /// <returns>null - при удачном формировании, текст с ошибкой иначе</returns>
        public string getAlarmsPoint(string Login, long alarmId, out List<fmTrackPoint> points, out fmAlarms alarm)
        {
            points = new List<fmTrackPoint>();
            // On refusal alarm is null while points is an empty list, so callers must check alarm
            // before using it.
            alarm = null;
            if (!checkContainsClient(Login)) return "Нет подключения к серверу";
            return ((fmClient)Clients[Login]).getAlarmsPoint(alarmId, out points, out alarm);
        }
        /// <summary>
        /// Получить точку событый по объекту и событию(используется при пакетах)
        /// </summary>
        /// <param name="Login">Login Оператора</param>
        /// <param name="obj">Объект события</param>
        /// <param name="alarm">Событие</param>
        /// <param name="points">Результат</param>
        /// <returns>null - при удачном формировании, текст с ошибкой иначе</returns>
        public string getAlarmsPoint(string Login, fmObject obj, fmAlarms alarm, out List<fmTrackPoint> points)
        {
            points = new List<fmTrackPoint>();
            if (!checkContainsClient(Login)) return "Нет подключения к серверу";
            // This overload identifies the event by object and alarm instance instead of by alarm
            // id.
            return ((fmClient)Clients[Login]).getAlarmsPoint(obj, alarm, out points);
        }
        /// <summary>
        /// Получить семейство событий по фильтру
        /// </summary>
        /// <param name="Login">Логин</param>
        /// <param name="filter">Фильтр</param>
        /// <param name="data">результат</param>
        public string getFilterData(string Login, fmAlarmFilterClass filter, double timeZone, int period, int range_max, int epsilon, out DataTable data)
        {
            // A refused caller receives a fresh empty DataTable with no columns.
            data = new DataTable();
            if (!checkContainsClient(Login)) return "Нет подключения к серверу";
            return ((fmClient)Clients[Login]).getFilterData(filter, timeZone, period, range_max, epsilon, out data);
        }
        /// <summary>
        /// Получить инофрмацию о пользователе
        /// </summary>
        /// <param name="Login">Login Пользователя</param>
        /// <returns>fmUser</returns>
        public fmUser getUser(string Login)
        {
            // Returns the session's CurrentUser reference as held by the client, or null when the
            // login has no session.
            if (!checkContainsClient(Login)) return null;
            return ((fmClient)Clients[Login]).CurrentUser;
        }
        /// <summary>
        /// Установка TCPID подключения
        /// </summary>
        /// <param name="Login">логин опреатора</param>
        public void setUserTCPInfo(string Login, string info)
        {
            // An unknown login is ignored silently; nothing is logged and the client list is not
            // touched.
            if (!checkContainsClient(Login)) return;
            try
            {
                // A null info becomes an empty string, so the log text and RemotePoint never hold
                // null.
                if (info == null) info = "";
                // Writes a connect action under the current user's Uid, with object id -1 and no
                // object type, through the shared Connection passed by reference.
                fmUserActionLogClass log = new fmUserActionLogClass(((fmClient)Clients[Login]).CurrentUser.Uid);
                log.addToLog(-1, fmUserActionObjectTypeEnum.OT_None, fmUserActionTypeEnum.AU_Connect, "Подключение пользователя (" + info + ")", ref Connection);
                // For a known entry only the remote endpoint is replaced; its connection time and
                // last action stay as they were.
                if (ClientCollection.ContainsKey(Login))
                {
                    fmClientListItem fm_client = (fmClientListItem)ClientCollection[Login];
                    fm_client.RemotePoint = info;
                    ClientCollection[Login] = fm_client; 
                }
                else
                {
                    // A new entry gets the current time as both its connection time and its
                    // last-action time.
                    fmClientListItem fm_client = new fmClientListItem(Login);
                    fm_client.ConnectionTime = DateTime.Now;
                    fm_client.LastAction = "Подключение к серверу_";
                    fm_client.LastActionTime = DateTime.Now;
                    fm_client.RemotePoint = info;
                    ClientCollection[Login] = fm_client;
                }
            }
            catch (Exception ex)
            {
                // If writing the log fails, the client list is never reached; the exception is
                // passed to OnError and not rethrown.
                OnError(ex);
            }
        }
        /// <summary>
        /// Cоздать объекта пользователя
        /// </summary>
        /// <param name="Login">Логин</param>
        /// <param name="Feature">Объект</param>
        /// <returns>null - при удачном формировании, текст с ошибкой иначе</returns>
        public string createUserObject(string Login, ref UserObjectClass Feature)
        {
            // On refusal nothing is created and nothing is broadcast.
            if (!checkContainsClient(Login)) return "Нет подключения к серверу";
            string res = null;
            res = ((fmClient)Clients[Login]).createUserObject(ref Feature);
            // A null result means success; only then are other sessions notified. Because Feature
            // is passed by ref, the notification carries the object as the client left it after
            // creation.
            if (res == null)
            {
                fmUpdatedObjectsInfoClass updObj = new fmUpdatedObjectsInfoClass();
                updObj.ActionType = fmUserActionTypeEnum.UA_Create;
                updObj.Object = Feature;
                updObj.ObjectType = fmUserActionObjectTypeEnum.OT_UserObject;
                addUpdatedObject(Login, updObj);
            }
            return res;
        }
        /// <summary>
        /// Обновить информацию по объекту пользователя
        /// </summary>
        /// <param name="Login">Логин</param>
        /// <param name="Feature">Объект</param>
        /// <returns>null - при удачном формировании, текст с ошибкой иначе</returns>
        public string updateUserObject(string Login, UserObjectClass Feature)
        {
            if (!checkContainsClient(Login)) return "Нет подключения к серверу";
            string res = null;
            res = ((fmClient)Clients[Login]).updateUserObject(Feature);
            // An error text from the client skips the broadcast, so other sessions never hear of
            // edits that failed.
            if (res == null)
            {
                fmUpdatedObjectsInfoClass updObj = new fmUpdatedObjectsInfoClass();
                updObj.ActionType = fmUserActionTypeEnum.UA_Edit;
                updObj.Object = Feature;
                updObj.ObjectType = fmUserActionObjectTypeEnum.OT_UserObject;
                addUpdatedObject(Login, updObj);
            }
            return res;
        }
        /// <summary>
        /// Удалить объект пользователя
        /// </summary>
        /// <param name="Login">Логин</param>
        /// <param name="Feature">Объект</param>
        /// <returns>null - при удачном формировании, текст с ошибкой иначе</returns>
        public string deleteUserObject(string Login, UserObjectClass Feature)
        {
            if (!checkContainsClient(Login)) return "Нет подключения к серверу";
            string res = null;
            res = ((fmClient)Clients[Login]).deleteUserObject(Feature);
            // The deletion notification carries the same Feature instance the caller passed in.
            if (res == null)
            {
                fmUpdatedObjectsInfoClass updObj = new fmUpdatedObjectsInfoClass();
                updObj.ActionType = fmUserActionTypeEnum.UA_Delete;
                updObj.Object = Feature;
                updObj.ObjectType = fmUserActionObjectTypeEnum.OT_UserObject;
                addUpdatedObject(Login, updObj);
            }
            return res;
        }
        /// <summary>
        /// Сохранить конфигурацию
        /// </summary>
        /// <param name="Login">Логин</param>
        /// <param name="config">Конфигурация</param>
        /// <returns>null - при удачном формировании, текст с ошибкой иначе</returns>
        public string saveConfiguration(string Login, fmServerConfiguration config)
        {
            if (!checkContainsClient(Login)) return "Нет подключения к серверу";
            string res = null;
            // Unlike the user-object methods, a saved configuration is not broadcast to other
            // sessions.
            res = ((fmClient)Clients[Login]).saveConfiguration(config);
            return res;
        }
        /// <summary>
        /// Получить список всех объектов пользователя
        /// </summary>
        /// <param name="Login">Логин</param>
        /// <param name="ObjList">Список объектов</param>
        /// <returns>null - при удачном формировании, текст с ошибкой иначе</returns>
        public string getAllUserObjects(string Login, out List<UserObjectClass> ObjList, bool needInvisible)
        {
            // needInvisible is forwarded so the client decides whether hidden objects are
            // included.
            ObjList = new List<UserObjectClass>();
            if (!checkContainsClient(Login)) return "Нет подключения к серверу";
            return ((fmClient)Clients[Login]).getAllUserObjects(out ObjList, needInvisible);
        }
        /// <summary>
        /// Получить всех пользователей
        /// </summary>
        /// <param name="Login">логин пользователя</param>
        /// <returns>коллекция результатов</returns>
        public List<fmUser> getAllUser(string Login)
        {
            List<fmUser> users = new List<fmUser>();
            // A refused caller gets an empty list rather than null.
            if (!checkContainsClient(Login)) return users;
            return ((fmClient)Clients[Login]).getAllUser();
        }
        /// <summary>
        /// Определить регион по координатам
        /// </summary>
        /// <returns>null - при удачном формировании, текст с ошибкой иначе</returns>
        public string getRegionName(string Login, List<double> Lats, List<double> Lons, out List<string> Addresses)
        {
            // Lats and Lons are forwarded as given; any pairing of the two lists is left to the
            // client.
            Addresses = new List<string>();
            if (!checkContainsClient(Login)) return "Нет подключения к серверу";
            return ((fmClient)Clients[Login]).getRegionName(Lats, Lons, out Addresses);
        }
        /// <summary>
        /// Получить адрес по координата(Geocod)
        /// </summary>
        /// <param name="Login">Логин</param>
        /// <param name="lat">широта</param>
        /// <param name="lon">долгота</param>
        /// <returns>Адрес</returns>
        public string getAddress(string Login, double lat, double lon, long GroupId)
        {
            // Both the address and the "no connection" text come back in the same string, so a
            // caller cannot tell them apart by a null check.
            if (!checkContainsClient(Login)) return "Нет подключения к серверу";
            return ((fmClient)Clients[Login]).getAddress(lat, lon, GroupId);
        }
        /// <summary>
        /// Получить адрес по координата(Geocod)
        /// </summary>
        /// <param name="Login">Логин</param>
        /// <param name="lat">широта</param>
        /// <param name="lon">долгота</param>
        /// <returns>Адрес</returns>
        public string getAddress(string Login, double lat, double lon)
        {
            if (!checkContainsClient(Login)) return "Нет подключения к серверу";
            // This overload passes group id 0 to the client.
            return ((fmClient)Clients[Login]).getAddress(lat, lon, 0);
        }
        /// <summary>
        /// Получить адрес по координата(Geocod) с инфраструктурой
        /// </summary>
        /// <param name="Login">Логин</param>
        /// <param name="lat">широта</param>
        /// <param name="lon">долгота</param>
        /// <returns>Адрес</returns>
        public string getAddressWithServices(string Login, double lat, double lon)
        {
            if (!checkContainsClient(Login)) return "Нет подключения к серверу";
            // Same guard as getAddress; the client builds the address with nearby services.
            return ((fmClient)Clients[Login]).getAddressWithServices(lat, lon);
        }
        /// <summary>
        /// Метод добавления обновления в очередь.
        /// </summary>
        /// <param name="Login">Инициатор обновления</param>
        /// <param name="obj">Объект обновления</param>
        private void addUpdatedObject(string Login, fmUpdatedObjectsInfoClass obj)
        {
            // Walks every session in Clients and skips the initiator by comparing the key's string
            // form with Login, so the user who made the change is never queued their own
            // notification.
            foreach (DictionaryEntry de in Clients)
            {
                try
                {
                    if (de.Key.ToString() != Login)
                    {
                        ((fmClient)de.Value).addUpdateObject(obj);
                    }
                }
                catch (Exception ex)
                {
                    // A failure while queueing for one session is reported and the loop goes on to
                    // the rest.
                    OnError(ex);
                }
            }
        }
        /// <summary>
        /// Отправить сообщение оператору
        /// </summary>
        /// <param name="Login">Логин оператора</param>
        /// <param name="message">Текст</param>
        public void sendMessage(string Login, string message)
        {
            // Nothing is returned: a message for an unknown login is dropped without notice.
            if (!checkContainsClient(Login)) return;
            ((fmClient)Clients[Login]).addMessage(message);
        }

        /// <summary>
        /// Сохранить e-mail отчет
        /// </summary>
        /// <param name="Login">Логин пользователя</param>
        /// <param name="report">E-Mail отчет</param>
        /// <returns>null - при удачном формировании, текст с ошибкой иначе</returns>
        public string saveEMailReport(string Login, ref fmEMailReport report)
        {
            if (!checkContainsClient(Login)) return "Нет подключения к серверу";
            // report is passed by ref, so whatever the client writes into it while saving reaches
            // the caller.
            return ((fmClient)Clients[Login]).saveEMailReport(ref report);
        }
        /// <summary>
        /// Обновить e-mail отчет
        /// </summary>
        /// <param name="Login">Логин пользователя</param>
        /// <param name="report">E-Mail отчет</param>
        /// <returns>null - при удачном формировании, текст с ошибкой иначе</returns>
        public string updateEMailReport(string Login, ref fmEMailReport report)
        {
            if (!checkContainsClient(Login)) return "Нет подключения к серверу";
            // As with saving, the client may update the passed report in place.
            return ((fmClient)Clients[Login]).updateEMailReport(ref report);
        }
        /// <summary>
        /// Удалить e-mail отчет
        /// </summary>
        /// <param name="Login">Логин пользователя</param>
        /// <param name="report">E-Mail отчет</param>
        /// <returns>null - при удачном формировании, текст с ошибкой иначе</returns>
        public string deleteEMailReport(string Login, fmEMailReport report)
        {
            if (!checkContainsClient(Login)) return "Нет подключения к серверу";
            return ((fmClient)Clients[Login]).deleteEMailReport(report);
        }
        /// <summary>
        /// Получить все зарегистрированные отчеты
        /// </summary>
        /// <param name="Login">Логин</param>
        /// <returns>список отчетов</returns>
        public List<fmEMailReport> loadAllEMailReports(string Login)
        {
            // Returns null when the login has no session, unlike getAllUser, which returns an
            // empty list.
            if (!checkContainsClient(Login)) return null;
            return ((fmClient)Clients[Login]).loadAllEMailReports();
        }
        /// <summary>
        /// Получение информации об последних версиях файлов
        /// </summary>
        public List<fmFileInfoClass> getFileList()
        {
            // If an error occurs part-way, the list still holds the files handled before it, and
            // those are returned.
            List<fmFileInfoClass> res = new List<fmFileInfoClass>();
            try
            {
                string path = Application.StartupPath + "\\ClientUpdate";
                if (!Directory.Exists(path))
                {
                    // A missing folder is logged and gives an empty list, not an error.
                    AddToLog("Не найдены файлы обновлений.");
                    return res;
                }
                // Only the top level of ClientUpdate is listed; subfolders are not searched.
                string[] files = Directory.GetFiles(path, "*.*");
                foreach (string file in files)
                {
                    FileInfo fi = new FileInfo(file);
                    FileVersionInfo ver = FileVersionInfo.GetVersionInfo(file);
                    fmFileInfoClass info = new fmFileInfoClass();
                    // Write times are taken in UTC so they do not depend on the server's time
                    // zone.
                    info.LastWriteTime = fi.LastWriteTimeUtc;
                    info.Name = fi.Name;
                    info.Size = fi.Length;
                    info.Version = ver.FileVersion;
                    info.filePath = file;
                    // Files with no version resource get "0", so the version string is never null
                    // or empty.
                    if (String.IsNullOrEmpty(info.Version)) info.Version = "0";
                    res.Add(info);
                }
            }
            catch (Exception ex)
            {
                OnError(ex);
            }
            return res;
        }
        /// <summary>
        /// Получение файла обновления
        /// </summary>
        /// <param name="path">Путь к файлу</param>
        /// <returns>Файл в массиве байт</returns>
        public Byte[] getUpdateFile(string path)
        {
            // Every failure path returns this empty array, never null.
            Byte[] res = new Byte[0];
            try
            {
                // The TempZip folder is created on demand on the first request.
                if (!Directory.Exists(Application.StartupPath + "\\TempZip")) Directory.CreateDirectory(Application.StartupPath + "\\TempZip");
                string baseDir = Application.StartupPath + "\\ClientUpdate";
                // The requested name is joined to the base folder and normalised with GetFullPath,
                // so ".." segments are resolved before the containment check; for example
                // "..\x.dll" resolves to the startup folder itself and is refused.
                string file = Path.GetFullPath(baseDir + "\\" + path);
                if (!isInsideFolder(baseDir, file))
                    return res;
                // The archive name is the file name, the current tick count and ".zip", so two
                // concurrent requests for the same file write different archives.
                string zip = Application.StartupPath + "\\TempZip\\" + Path.GetFileName(file) + DateTime.Now.Ticks.ToString() + ".zip";
                if (!createArchive(zip, file))
                    return res;
                // The whole archive is read into memory and returned as one byte array.
                res = File.ReadAllBytes(zip);
                try
                {
                    // Removing the temporary archive is best-effort; a failure here does not
                    // change the returned bytes.
                    File.Delete(zip);
                }
                catch { }
            }
            catch (Exception ex)
            {
                OnError(ex);
            }
            return res;
        }

        /// <summary>
        /// Appends one separator to the normalised base so the match is on whole folder names: for
        /// base "C:\App\ClientUpdate", root becomes "C:\App\ClientUpdate\",
        /// "C:\App\ClientUpdateX\a.dll" fails the prefix test, and "C:\App\ClientUpdate\" itself
        /// fails the length test. The comparison ignores case.
        /// </summary>
        private static bool isInsideFolder(string baseDir, string fullPath)
        {
            string root = Path.GetFullPath(baseDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return fullPath.StartsWith(root, StringComparison.OrdinalIgnoreCase) && fullPath.Length > root.Length;
        }

        /// <summary>
        /// Writes one file as the only entry of a new zip at arch_path, using the file's bare name
        /// as the entry name. Returns false after reporting through OnError if anything throws.
        /// </summary>
        private bool createArchive(string arch_path, string file)
        {
            bool res = true;
            try
            {
                using (ZipOutputStream current = new ZipOutputStream(File.Create(arch_path)))
                {
                    // Level 9 asks SharpZipLib for its strongest compression.
                    current.SetLevel(9);
                    byte[] buffer = new byte[4096];
                    ZipEntry entry = new ZipEntry(Path.GetFileName(file));
                    // The entry is stamped with the time of packing, not the source file's write
                    // time.
                    entry.DateTime = DateTime.Now;
                    current.PutNextEntry(entry);
                    using (FileStream fs = File.OpenRead(file))
                    {
                        int sourceBytes;
                        // Copies in 4096-byte chunks until Read returns 0; the last pass writes
                        // zero bytes. An empty source file gives an entry with no data.
                        do
                        {
                            sourceBytes = fs.Read(buffer, 0, buffer.Length);
                            current.Write(buffer, 0, sourceBytes);
                        } while (sourceBytes > 0);
                    }
                    // Finish writes the zip's closing directory, without which the archive cannot
                    // be opened.
                    current.Finish();
                    current.Close();
                }
            }
            catch (Exception ex)
            {
                OnError(ex);
                res = false;
            }
            return res;
        }
        /// <summary>
        /// Получение отчета по времени стоянки объектов в геозонах
        /// </summary>
        /// <param name="Login">логин пользователы</param>
        /// <param name="obj">объекты</param>
        /// <param name="first">первоначальная дата</param>
        /// <param name="second">конечная дата</param>
        /// <param name="data">результат</param>
        public string getZonesAndCPReport(string Login, List<fmObject> obj, DateTime first, DateTime second, out List<fmZonesAndCPReportInfo> data)
        {
            data = new List<fmZonesAndCPReportInfo>();
            if (!checkContainsClient(Login)) return "Нет подключения к серверу";
            // On refusal data is an empty list.
            return ((fmClient)Clients[Login]).getZonesAndCPReport(obj, first, second, out data);
        }
        public string getObjectsOperatorZonesReport(string Login,
            ref List<fmObject> obj, DateTime first,
            DateTime second, out Hashtable data, List<fmAlarmFeature> zones)
        {
            // obj is passed by ref, so the client may change which objects the caller holds
            // afterwards; zones is forwarded as given.
            data = new System.Collections.Hashtable();
            if (!checkContainsClient(Login)) return "Нет подключения к серверу";
            return ((fmClient)Clients[Login]).getObjectsOperatorZonesReport(ref obj, first, second, out data, zones);
        }
        /// <summary>
        /// Получить все геозоны по оператору
        /// </summary>
        /// <param name="Login">логин опреатора</param>
        /// <returns>список зон</returns>
        public List<fmAlarmFeature> getAllOperatorZones(string Login)
        {
            // A refused caller gets an empty list rather than null.
            if (!checkContainsClient(Login)) return new List<fmAlarmFeature>();
            return ((fmClient)Clients[Login]).getAllOperatorZones();
        }
        /// <summary>
        /// Получение отчета по времени стоянки объектов в чекпойнтах
        /// </summary>
        /// <param name="Login">логин пользователы</param>
        /// <param name="obj">объекты</param>
        /// <param name="first">первоначальная дата</param>
        /// <param name="second">конечная дата</param>
        /// <param name="data">результат</param>
        public string getCheckPointsReport(string Login, List<fmObject> obj, DateTime first, DateTime second, out List<fmZonesAndCPReportInfo> data)
        {
            data = new List<fmZonesAndCPReportInfo>();
            if (!checkContainsClient(Login)) return "Нет подключения к серверу";
            // Same result type and guard as the zones report, but the client computes check-point
            // stays.
            return ((fmClient)Clients[Login]).getCheckPointsReport(obj, first, second, out data);
        }
        /// <summary>
        /// Получение отчета по превышениям
        /// </summary>
        public string getActionReport(string Login, List<fmObject> objects, DateTime first, DateTime second, out List<fmActionReportInfoClass> report, double timeZone)
        {
            report = new List<fmActionReportInfoClass>();
            if (!checkContainsClient(Login)) return "Нет подключения к серверу";
            // report starts as an empty list on refusal.
            return ((fmClient)Clients[Login]).getActionReport(objects, first, second, out report, timeZone);
        }

        private void addToLogAction(string text)
        {
            try
            {
                string logText = String.Format("[{0}] Action: {1}\n", DateTime.Now, text);
            }
            catch { }
        }

        /// <summary>
        /// Runs one upload cycle: reads objects flagged for sending, loads their recent packets,
        /// turns them into a "tracks" XML document with one "track" per object and one "point" per
        /// packet, posts it, and logs the response with the elapsed time. The timer is paused while
        /// this runs.
        /// </summary>
        private void sendToYandex()
        {
            MySqlConnection conn = null;
            DateTime start = DateTime.Now;
            // The timer interval is read in seconds before stopping; for example 60000 ms gives
            // 60.
            int interval = (int)(yandexTimer.Interval / 1000);
            // Stopping here means a slow run is never overlapped by the next tick; the finally
            // block restarts the timer on every exit, including the early returns inside the try.
            yandexTimer.Stop();
            try
            {
                fmYandexConfigClass cfg;
                string query;
                MySqlDataAdapter adapter;
                DataTable dt;
                XmlDocument doc;
                XmlElement root;
                int trackCount;
                DateTime start_time;
                DateTime stop_time;
                string softver;
                string[] parts;
                try
                {
                    // These early returns still pass through finally, so the connection is closed
                    // and the timer restarted.
                    if (!Config.useYandex) return;
                    cfg = new fmYandexConfigClass();
                    if (!cfg.loadConfig()) return;
                    conn = new MySqlConnection(getConnString());
                    conn.Open();
                    // Only objects with the sendtoyandex flag set take part.
                    query = "select * from fm_object where sendtoyandex=1";
                    adapter = new MySqlDataAdapter(query, conn);
                    dt = new DataTable();
                    adapter.Fill(dt);
                    // With no flagged objects nothing is built or sent.
                    if (dt.Rows.Count == 0) return;
                    doc = new XmlDocument();
                    root = doc.CreateElement("tracks");
                    // clid comes from the loaded Yandex configuration.
                    root.SetAttribute("clid", cfg.clid);
                    trackCount = 0;
                    // The load window reaches interval+60 seconds back in UTC: with a 60-second
                    // interval it covers the last 120 seconds. The extra minute supplies history
                    // for speed averaging.
                    start_time = DateTime.Now.AddSeconds(-1 * (interval + 60)).ToUniversalTime();
                    stop_time = DateTime.Now.ToUniversalTime();
                    // "2.8" is kept if the product version has fewer than three parts, because the
                    // index error is caught below.
                    softver = "2.8";
                    try
                    {
                        parts = Application.ProductVersion.Split('.');
                        softver = String.Format("{0}.{1}.{2}", parts[0], parts[1], parts[2]);
                    }
                    catch { }
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        try
                        {
                            XmlElement track = doc.CreateElement("track");
                            // The object's imei serves as the track uuid and also names the
                            // per-object packet table queried below.
                            track.SetAttribute("uuid", dt.Rows[i]["imei"].ToString());
                            fmObjectClassEnum t = (fmObjectClassEnum)int.Parse(dt.Rows[i]["classtype"].ToString());
                            // classtype is parsed as an integer, cast to the enum and mapped to a
                            // device name; a parse failure drops only this object.
                            track.SetAttribute("deviceid", getStringClassType(t));
                            track.SetAttribute("softid", "ZenlaTor");
                            track.SetAttribute("softver", softver);
                            track.SetAttribute("category", "n");
                            // Only points newer than window start plus one minute are emitted;
                            // with a 60-second interval that is the last 60 seconds, matching the
                            // gap between runs.
                            DateTime start_for_load = start_time.AddMinutes(1);
                            // Rows are ordered by eventtime ascending; getAvgMinuteSpeed depends
                            // on that order to stop early.
                            query = String.Format("select * from fm_t{0} where eventtime between '{1}' and '{2}' and coordtype like '1__' order by eventtime asc",
                                              dt.Rows[i]["imei"], start_time.ToString(DateTimeFormat), stop_time.ToString(DateTimeFormat));
                            MySqlDataAdapter adapter2 = new MySqlDataAdapter(query, conn);
                            DataTable dt2 = new DataTable();
                            adapter2.Fill(dt2);
                            // The track element already created is simply not appended when there
                            // are no rows or no parsed packets, and trackCount is not raised.
                            if (dt2.Rows.Count == 0) continue;
                            List<Terminal_Paket> pkts = getPackets(dt2);
                            if (pkts.Count == 0) continue;
                            for (int p = 0; p < pkts.Count; p++)
                            {
                                // Packets in the first minute of the window are skipped here but
                                // stay in pkts so averaging can use them.
                                if (pkts[p].Time < start_for_load) continue;
                                XmlElement point = doc.CreateElement("point");
                                // en-US culture forces a point as the decimal separator whatever
                                // the server locale; at most nine fractional digits, at least one
                                // integer digit.
                                point.SetAttribute("latitude", pkts[p].GPSData.Latitude.ToString("##0.#########", new CultureInfo("en-US")));
                                point.SetAttribute("longitude", pkts[p].GPSData.Longitude.ToString("##0.#########", new CultureInfo("en-US")));
                                // The average comes from packets in the minute before this one;
                                // see getAvgMinuteSpeed.
                                double speed = getAvgMinuteSpeed(pkts, pkts[p]);
                                point.SetAttribute("avg_speed", speed.ToString("##0.##", new CultureInfo("en-US")));
                                point.SetAttribute("direction", ((int)pkts[p].GPSData.Direction).ToString());
                                // Time is written as day, month, four-digit year, a colon, then
                                // hours, minutes and seconds.
                                point.SetAttribute("time", pkts[p].Time.ToString("ddMMyyyy:HHmmss"));
                                track.AppendChild(point);
                            }
                            // A track is appended only after all its points are built, so an
                            // exception leaves no partial track in the document.
                            root.AppendChild(track);
                            trackCount++;
                        }
                        catch (Exception ex)
                        {
                            // One object's failure is reported and the loop moves on to the next
                            // object.
                            OnError(ex);
                        }
                    }
                    // If every object was skipped or failed, nothing is posted.
                    if (trackCount == 0)
                    {
                        return;
                    }
                    // The declaration is appended before the root so it comes first in the saved
                    // document.
                    XmlDeclaration xmldecl = doc.CreateXmlDeclaration("1.0", "utf-8", null);
                    doc.AppendChild(xmldecl);
                    doc.AppendChild(root);
                    try
                    {
                        // The old file is removed on a best-effort basis; errors are ignored.
                        if (File.Exists(Application.StartupPath + "\\yandex.xml")) File.Delete(Application.StartupPath + "\\yandex.xml");
                    }
                    catch { }
                    // The document is saved to disk and read back, so the posted text is exactly
                    // the saved XML, declaration included.
                    doc.Save(Application.StartupPath + "\\yandex.xml");
                    string xml = File.ReadAllText(Application.StartupPath + "\\yandex.xml");
                    string url = "http://tst.extjams.maps.yandex.net/extjams_collect/";
                    // cfg.testSend chooses the test collector; otherwise the production collector
                    // is used.
                    if (!cfg.testSend)
                        url = "http://extjams.maps.yandex.net/extjams_collect/";
                    HttpWebRequest wr = (HttpWebRequest)WebRequest.Create(url);
                    // Expect100Continue is off so the body goes out without waiting for an interim
                    // reply, and a null Proxy bypasses the system proxy.
                    wr.ServicePoint.Expect100Continue = false;
                    wr.Proxy = null;
                    wr.Method = "POST";
                    // The body is the form field data holding the XML text, followed by
                    // compressed=0.
                    string info = "data=" + xml + "&compressed=0";
                    System.Text.ASCIIEncoding encoding = new System.Text.ASCIIEncoding();
                    byte[] postData = encoding.GetBytes(info);
                    // ContentLength is set from the encoded byte count before the request stream
                    // is opened.
                    wr.ContentLength = postData.Length;
                    Stream stream = wr.GetRequestStream();
                    stream.Write(postData, 0, postData.Length);
                    string res = "";

                    // The whole response body is read as text and written to the log below.
                    using (HttpWebResponse response = (HttpWebResponse)wr.GetResponse())
                    {
                        using (Stream responseStream = response.GetResponseStream())
                        {
                            using (TextReader txt = new StreamReader(responseStream))
                            {
                                res = txt.ReadToEnd();
                            }
                        }
                    }
                    stream.Close();
                    // The log line holds the service's reply and the time since the method
                    // started.
                    AddToLog("Посылка на Яндекс.Пробки: " + res + " (" + (DateTime.Now - start).ToString() + ")");
                }
                catch (Exception ex)
                {
                    // Failures are written to the log as text and also passed to OnError.
                    AddToLog("Ошибка посылки на Яндекс.Пробки: " + ex.Message);
                    OnError(ex);
                }
            }
            finally
            {
                // The connection is closed on every path, whether the run returned early,
                // succeeded or threw.
                if (conn != null) conn.Close();
                yandexTimer.Start();
            }
        }

        /// <summary>
        /// Returns the mean speed of packets strictly earlier than tp and at most one minute before
        /// it; tp's own speed is not part of the mean. Example: tp at 12:00:30 with speed 40,
        /// earlier packets at 11:59:40 (20) and 12:00:10 (30); both fall inside the minute, so the
        /// result is 25.
        /// </summary>
        private double getAvgMinuteSpeed(List<Terminal_Paket> pkts, Terminal_Paket tp)
        {
            double res = tp.GPSData.Speed;
            double sp = 0;
            int cnt = 0;
            try
            {
                for (int i = 0; i < pkts.Count; i++)
                {
                    // The strict less-than keeps tp and any packet with the same time out of the
                    // mean.
                    if ((pkts[i].Time < tp.Time) && ((tp.Time - pkts[i].Time).TotalMinutes <= 1))
                    {
                        sp += pkts[i].GPSData.Speed;
                        cnt++;
                    }
                    // Stops at the first later packet; this is correct only because pkts is in
                    // ascending time order.
                    if (pkts[i].Time > tp.Time)
                    {
                        break;
                    }
                }
                // With no earlier packet inside the minute, tp's own speed is returned.
                if (cnt != 0) res = sp / cnt;
            }
            catch (Exception ex)
            {
                // On an error the value is whichever res held when it occurred, usually tp's own
                // speed.
                OnError(ex);
            }
            return res;
        }

        /// <summary>
        /// Parses each row's "paket" bytes with LanviNo.Razbor into Terminal_Paket objects, keeping
        /// row order.
        /// </summary>
        private List<Terminal_Paket> getPackets(DataTable dt)
        {
            List<Terminal_Paket> res = new List<Terminal_Paket>();
            try
            {
                LanviNo.LanviNo fs = new LanviNo.LanviNo();
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    Terminal_Paket tp = new Terminal_Paket();
                    // Rows that Razbor rejects are skipped, so the result can be shorter than the
                    // table.
                    if (fs.Razbor((byte[])dt.Rows[i]["paket"], out tp)) res.Add(tp);
                }
            }
            catch (Exception ex)
            {
                OnError(ex);
                // Any exception throws away packets already parsed and returns an empty list,
                // which makes the caller skip the object.
                res = new List<Terminal_Paket>();
            }
            return res;
        }

        /// <summary>
        /// Maps an object class to the device name sent as deviceid. Any value not listed keeps the
        /// initial "Fort300".
        /// </summary>
        private string getStringClassType(fmObjectClassEnum type)
        {
            string res = "Fort300";
            switch (type)
            {
                case fmObjectClassEnum.OC_AT200:
                    {
                        res = "AT200";
                        break;
                    }
                case fmObjectClassEnum.OC_AT300:
                    {
                        res = "AT300";
                        break;
                    }
                case fmObjectClassEnum.OC_BM:
                    {
                        res = "BM";
                        break;
                    }
                case fmObjectClassEnum.OC_Locarus:
                    {
                        res = "Locarus";
                        break;
                    }
                case fmObjectClassEnum.OC_IntelliTracX8:
                    {
                        res = "IntelliTrac-X8";
                        break;
                    }
                case fmObjectClassEnum.OC_Fort100:
                    {
                        res = "Fort100";
                        break;
                    }
                case fmObjectClassEnum.OC_Fort200:
                    {
                        res = "Fort200";
                        break;
                    }
                // OC_Fort300 gives the same name as the default.
                case fmObjectClassEnum.OC_Fort300:
                    {
                        res = "Fort300";
                        break;
                    }
                case fmObjectClassEnum.OC_ASC6:
                    {
                        res = "ASC";
                        break;
                    }
                case fmObjectClassEnum.OC_Fort111:
                    {
                        res = "Fort111";
                        break;
                    }
                case fmObjectClassEnum.OC_GalileoSky:
                    {
                        res = "GalileoSky";
                        break;
                    }
                case fmObjectClassEnum.OC_STATT:
                    {
                        res = "ОРБИТА.Навигатор";
                        break;
                    }
                case fmObjectClassEnum.OC_WebTerminal:
                    {
                        res = "WebTerminal";
                        break;
                    }
                case fmObjectClassEnum.OC_Hiton:
                    {
                        res = "Hiton";
                        break;
                    }
                case fmObjectClassEnum.OC_NUC051:
                    {
                        res = "NUC-51";
                        break;
                    }
                case fmObjectClassEnum.OC_Autopeleng:
                    {
                        res = "Autopeleng";
                        break;
                    }
                case fmObjectClassEnum.OC_SkyAndroid:
                    {
                        res = "SkyAndroid";
                        break;
                    }
                case fmObjectClassEnum.OC_IntelliTracA1:
                    {
                        res = "IntelliTrac-A1";
                        break;
                    }
                case fmObjectClassEnum.OC_AutografV7:
                    {
                        res = "AutoGrafV7";
                        break;
                    }
                case fmObjectClassEnum.OC_VT310:
                    {
                        res = "VT310";
                        break;
                    }
                case fmObjectClassEnum.OC_NaviTechB2:
                    {
                        res = "NaviTech2B";
                        break;
                    }
                case fmObjectClassEnum.OC_Granit:
                    {
                        res = "Granit";
                        break;
                    }
                case fmObjectClassEnum.OC_TR102:
                    {
                        res = "TR102";
                        break;
                    }
                case fmObjectClassEnum.OC_TeltonikaGH12:
                    {
                        res = "Teltonika-GH12";
                        break;
                    }
                case fmObjectClassEnum.OC_TK102:
                    {
                        res = "TK102";
                        break;
                    }
                case fmObjectClassEnum.OC_TR203:
                    {
                        res = "TR203";
                        break;
                    }
                case fmObjectClassEnum.OC_RosNavi:
                    {
                        res = "РОСНАВИ";
                        break;
                    }
                case fmObjectClassEnum.OC_TR151:
                    {
                        res = "TR151";
                        break;
                    }
                case fmObjectClassEnum.OC_TeltonikaFM4:
                    {
                        res = "Teltonika-FM4";
                        break;
                    }
                case fmObjectClassEnum.OC_PriteZoV7:
                    {
                        res = "Melvinor V7";
                        break;
                    }
                case fmObjectClassEnum.OC_MelviNorNeo:
                    {
                        res = "Melvinor Neo";
                        break;
                    }
                case fmObjectClassEnum.OC_AVL:
                    {
                        res = "AVL";
                        break;
                    }
                // UNKNOWN is sent as "Unknown" and does not fall back to the default.
                case fmObjectClassEnum.UNKNOWN:
                    {
                        res = "Unknown";
                        break;
                    }
            }
            return res;
        }
    }
}
