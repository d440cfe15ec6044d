using System;
using System.Runtime.Remoting.Lifetime;
using System.Data;
using System.Collections;
using MySql.Data.MySqlClient;
using System.Collections.Generic;
using FM_Library;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using LanviNo;
using System.Management;
using System.Net.Mail;
using System.Windows.Forms;
using System.Web;

namespace FM_Library
{
    public partial class fmServer : MarshalByRefObject
    {
        /// <summary>
        /// метод, который возвращает точки трека, удовлетворяющие условию алярма "ТС за заданное время прошло в радиусе 250м"
        /// </summary>
        /// <param name="Login">Логин</param>
        /// <param name="IMEI">ИМЕИ объекта</param>
        /// <param name="FirstTime">начало отрезка времени</param>
        /// <param name="SecondTime">конец отрезка времени</param>
        /// <param name="pointDistance">Дистанция между точками</param>
        /// <param name="lineDistance">Дистанция между отдельными сегментами трека</param>
        /// <returns></returns>
        public List<fmAlarmFeaturePoint> getPointsForAlarmFeature(string Login, string IMEI, DateTime FirstTime, DateTime SecondTime, double pointDistance, double lineDistance)
        {
            if (!checkContainsClient(Login)) return null;
            return ((fmClient)Clients[Login]).getPointsForAlarmFeature(IMEI, FirstTime, SecondTime, pointDistance, lineDistance, false);
        }

        /// <summary>
        /// получить статистику по итогам вчерашнего дня
        /// </summary>
        public void getStatistics()
        {
            if (!getTCPInfo().Contains("192.168.1.101")) return;

            string filename = Application.StartupPath + "\\"+"Errors.txt";
            MySqlConnection conn = null;
            try
            {
                DateTime start = DateTime.Now;
                start = new DateTime(start.Year, start.Month, start.Day, 0, 0, 0);
                start = start.AddDays(-1);
                DateTime end = start.AddHours(23).AddMinutes(59).AddSeconds(59);

                string commandStr = string.Format("select * from fm_useraction where eventtime between '{0}' and '{1}' and actiontype={2}", start.ToString(DateTimeFormat), end.ToString(DateTimeFormat), 4);
                conn = new MySqlConnection(getConnectionString());
                conn.Open();
                MySqlDataAdapter da = new MySqlDataAdapter(commandStr, conn);
                DataTable table = new DataTable();
                da.Fill(table);
                int rowsCount = table.Rows.Count;

                commandStr = string.Format("select distinct userid from fm_useraction where eventtime between '{0}' and '{1}' and actiontype={2}", start.ToString(DateTimeFormat), end.ToString(DateTimeFormat), 4);
                da = new MySqlDataAdapter(commandStr, conn);
                table = new DataTable();
                da.Fill(table);
                int usersCount = table.Rows.Count;

                commandStr = "select imei from fm_object";
                da = new MySqlDataAdapter(commandStr, conn);
                table = new DataTable();
                da.Fill(table);
                int packetsCount = 0;
                int TerminalCount = 0;
                try
                {
                    for (int i = 0; i < table.Rows.Count; i++)
                    {
                        string PacketCountCmd = string.Format("select count(uid) from fm_t{0} where eventtime between '{1}' and '{2}'", table.Rows[i]["imei"], start.ToString(DateTimeFormat), end.ToString(DateTimeFormat));
                        MySqlCommand cmd = new MySqlCommand(PacketCountCmd, conn);
                        object obj = cmd.ExecuteScalar();
                        if (obj != null)
                        {
                            int cnt = 0;
                            if (int.TryParse(obj.ToString(), out cnt))
                            {
                                packetsCount += cnt;
                                if (cnt > 0) TerminalCount++;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    OnError(ex);
                }

                List<string> logs = new List<string>();
                int errorsCount = 0;
                try
                {
                    if (File.Exists(Application.StartupPath + "\\"+"Logs\\Error.log"))
                    {
                        string[] alllogs = File.ReadAllLines(Application.StartupPath + "\\" + "Logs\\Error.log", Encoding.Default);
                        string day = string.Format("[{0}.{1}.{2}", start.Day.ToString("d2"), start.Month.ToString("d2"), start.Year);
                        for (int i = 0; i < alllogs.Length; i++)
                        {
                            if (alllogs[i].Contains(day))
                            {
                                logs.Add(alllogs[i]);
                                errorsCount++;
                                for (int j = (i + 1); j < alllogs.Length; j++)
                                {
                                    if (alllogs[j].Length == 0 || alllogs[j][0] != '[')
                                    {//это строка последней ошибки
                                        logs.Add(alllogs[j]);
                                    }
                                    else
                                    {//следующая ошибка поэтому останавливаем построчное чтение лога
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    OnError(ex);
                }

                string subject = "За " + start.ToString("dddd, dd MMMM yyyy");
                string body = subject + string.Format("\r\nConnections: {0}\r\nUnique clients: {1}\r\nTerminals: {2}\r\nPackets: {3}\r\nErrors:{4}", rowsCount, usersCount, TerminalCount, packetsCount, errorsCount);
                MailMessage message = new MailMessage("stats@mail.example", "stats@mail.example", "ZenlaTor statistics", body);
                message.ReplyTo = new MailAddress("stats@mail.example");
                if (logs.Count > 0)
                {
                    string[] data = new string[logs.Count];
                    for (int i = 0; i < logs.Count; i++) data[i] = logs[i];
                    File.WriteAllLines(filename, data);

                    Attachment attchh = new Attachment(filename);
                    message.Attachments.Add(attchh);
                }
                SmtpClient client = new SmtpClient("203.0.113.24", 25);
                client.Credentials = new NetworkCredential("stats@mail.example", "<smtp-password>");
                client.Send(message);
            }
            catch (Exception ex)
            {
                OnError(ex);
            }
            finally
            {
                if (conn != null) conn.Close();
                if (File.Exists(filename))
                {
                    try
                    {
                        File.Delete(filename);
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// узнает ip машины
        /// </summary>
        /// <returns></returns>
        private string getTCPInfo()
        {
            string adr = string.Empty;
            try
            {
                IPHostEntry IPHost = Dns.GetHostByName(Dns.GetHostName());
                IPAddress[] addr = IPHost.AddressList;
                string locHost = "";
                foreach (IPAddress address in addr)
                {
                    if ((address.ToString() != "127.0.0.1") && (address.ToString().ToLower() != "localhost"))
                    {
                        locHost += " " + address.ToString();
                        break;
                    }
                }
                if (addr.Length > 0) adr = locHost;
            }
            catch (Exception)
            {
                adr = string.Empty;
            }
            return adr;
        }

        /// <summary>
        /// метод добавляет водителя
        /// </summary>
        /// <param name="Login">Логин</param>
        /// <param name="Driver">Добавляемый объект</param>
        /// <returns>Ошибку или Null</returns>
        public string createDriver(string Login, ref fmDriver Driver)
        {
            if (!checkContainsClient(Login)) return "Нет подключения к серверу";
            return ((fmClient)Clients[Login]).createDriver(ref Driver);
        }

        /// <summary>
        /// метод обновляет водителя
        /// </summary>
        /// <param name="Login">Логин</param>
        /// <param name="Driver">Обновляемый объект</param>
        /// <returns>Ошибку или Null</returns>
        public string updateDriver(string Login, fmDriver Driver)
        {
            if (!checkContainsClient(Login)) return "Нет подключения к серверу";
            return ((fmClient)Clients[Login]).updateDriver(Driver);
        }

        /// <summary>
        /// метод удаляет водителя
        /// </summary>
        /// <param name="Login">Логин</param>
        /// <param name="Driver">Удаляемый объект</param>
        /// <returns>Ошибку или Null</returns>
        public string deleteDriver(string Login, fmDriver Driver)
        {
            if (!checkContainsClient(Login)) return "Нет подключения к серверу";
            return ((fmClient)Clients[Login]).deleteDriver(Driver);
        }
        /// <summary>
        /// метод создает новый объект задание в БД
        /// </summary>
        /// <param name="Login">логин клиента</param>
        /// <param name="task">создаваемый объект</param>
        /// <returns></returns>
        public string createTaskWay(string Login, ref fmTaskWay task)
        {
            if (!checkContainsClient(Login)) return "Нет подключения к серверу";
            return ((fmClient)Clients[Login]).createTaskWay(ref task);
        }

        /// <summary>
        /// метод обновляет в БД запись об объекте задание
        /// </summary>
        /// <param name="Login">логин клиента</param>
        /// <param name="task">обновляемый объект</param>
        /// <returns></returns>
        public string updateTaskWay(string Login, fmTaskWay task)
        {
            if (!checkContainsClient(Login)) return "Нет подключения к серверу";
            return ((fmClient)Clients[Login]).updateTaskWay(task);
        }

        /// <summary>
        /// метод удаляет в БД запись об объекте задание
        /// </summary>
        /// <param name="Login">логин клиента</param>
        /// <param name="task">удаляемый объект</param>
        /// <returns></returns>
        public string deleteTaskWay(string Login, fmTaskWay task)
        {
            if (!checkContainsClient(Login)) return "Нет подключения к серверу";
            return ((fmClient)Clients[Login]).deleteTaskWay(task);
        }

        /// <summary>
        /// метод возвращает трек задания
        /// </summary>
        /// <param name="Login">логин клиента</param>
        /// <param name="task">объект, в котором хранится маршрут</param>
        /// <param name="optimize">0 - расчет по выбарнному порядку 1 - расчет с оптимизацией</param>
        /// <returns></returns>
        public string getTaskWayTrack(string Login, ref fmTaskWay task, int optimize)
        {
            if (!checkContainsClient(Login)) return "Нет подключения к серверу";
            string result = null;
            double garage_lat = 0;
            double garage_lon = 0;
            try
            {
                if (tbo_int != null)
                {
                    garage_lat = tbo_int.garage_lat;
                    garage_lon = tbo_int.garage_lon;
                }
                result = task.getAutoTrack(optimize, garage_lat, garage_lon);
            }
            catch (Exception ex)
            {
                OnError(ex);
                result = ex.Message;
            }

            return result;
        }

        /// <summary>
        /// Метод возвращает список всех водителей
        /// </summary>
        /// <param name="Login">логин клиента</param>
        /// <returns>список</returns>
        public List<fmDriver> getAllDrivers(string Login, bool useRestricts)
        {
            if (!checkContainsClient(Login)) return null;
            return ((fmClient)Clients[Login]).getAllDrivers(useRestricts);
        }

        /// <summary>
        /// метод возвращает все объекты задания
        /// </summary>
        /// <param name="Login">логин клиента</param>
        /// <returns></returns>
        public List<fmTaskWay> getAllTaskWay(string Login)
        {
            if (!checkContainsClient(Login)) return null;
            return ((fmClient)Clients[Login]).getAllTaskWay();
        }

        /// <summary>
        /// метод формирующий RFID отчет
        /// </summary>
        /// <param name="Login">логин клиента</param>
        /// <param name="objects">история объектов</param>
        /// <param name="first">начало отрезка времени</param>
        /// <param name="second">конец отрезка времени</param>
        /// <param name="timeZone">часовой пояс клиента в минутах</param>
        /// <returns></returns>
        public string getRFIDReport(string Login, List<fmObject> objects, DateTime first, DateTime second,out Hashtable dist, double timeZone)
        {
            dist = new Hashtable();
            if (!checkContainsClient(Login)) return "Нет подключения к серверу";
            return ((fmClient)Clients[Login]).getRFIDReport(objects, first, second,out dist,timeZone);
        }

        /// <summary>
        /// Возвращает зону управления оператора
        /// </summary>
        /// <param name="Login">логин клиента</param>
        /// <returns>зона оператора</returns>
        public fmAlarmFeature getOperatorZone(string Login)
        {
            if (!checkContainsClient(Login)) return null;
            return ((fmClient)Clients[Login]).getOperatorZone();
        }

        /// <summary>
        /// подтвердить сообщения о тревоге
        /// </summary>
        /// <param name="Login">логин клиента</param>
        /// <param name="alarmUid">уникальный идентификатор сообщения</param>
        public string applyCerberAlarm(string Login, long alarmUid)
        {
            if (!checkContainsClient(Login)) return "Нет подключения к серверу";
            return ((fmClient)Clients[Login]).applyCerberAlarm(alarmUid);
        }

        /// <summary>
        /// Установить группу для сообщения о тревоге
        /// </summary>
        /// <param name="Login">логин клиента</param>
        /// <param name="alarmUid">уникальный идентификатор сообщения</param>
        /// <param name="objUid">идентификатор объекта</param>
        public string setCerberAlarmGroup(string Login, long alarmUid, long objUid)
        {
            if (!checkContainsClient(Login)) return "Нет подключения к серверу";
            return ((fmClient)Clients[Login]).setCerberAlarmGroup(alarmUid, objUid);
        }

        /// <summary>
        /// метод, возвращающий список всех операторов
        /// </summary>
        /// <returns>список всех операторов</returns>
        public Hashtable getCerberOperators(string Login)
        {
            if (!checkContainsClient(Login)) return null;
            return ((fmClient)Clients[Login]).getCerberOperators();
        }

        /// <summary>
        /// метод, возвращающий отчет по действиям операторов
        /// </summary>
        /// <param name="Login">Идентификатор пользователя</param>
        /// <param name="obj">Список объектов</param>
        /// <param name="first">Начальная дата и время</param>
        /// <param name="second">Конечная дата и время</param>
        /// <param name="data">Список с данными по отчету</param>
        /// <returns></returns>
        public string getCerberGroupActionsReport(string Login, List<fmObject> obj, DateTime first, DateTime second, out List<fmCerberGroupsReportInfo> data)
        {
            data = new List<fmCerberGroupsReportInfo>();
            if (!checkContainsClient(Login)) return "Нет подключения к серверу";
            return ((fmClient)Clients[Login]).getCerberGroupActionsReport(obj, first, second, out data);
        }

        /// <summary>
        /// Метод, возвращающий список с земледельческими культурами
        /// </summary>
        /// <param name="Login">Идентификатор пользователя</param>
        /// <returns>список с земледельческими культурами</returns>
        public List<fmAgroCulture> getAllCultures(string Login)
        {
            if (!checkContainsClient(Login)) return new List<fmAgroCulture>();
            return ((fmClient)Clients[Login]).getAllCultures();
        }

        /// <summary>
        /// Метод, сохраняющий добавляемую культуру
        /// </summary>
        /// <param name="Login">Идентификатор пользователя</param>
        /// <param name="cult">добавляемая земледельческая культура</param>
        /// <returns></returns>
        public string saveCulture(string Login, ref fmAgroCulture cult)
        {
            if (!checkContainsClient(Login)) return "Нет подключения к серверу";
            return ((fmClient)Clients[Login]).saveCulture(ref cult);
        }

        /// <summary>
        /// Метод, обновляющий земледельческую культуру в БД
        /// </summary>
        /// <param name="Login">Идентификатор пользователя</param>
        /// <param name="cult">Обновляемая культура</param>
        /// <returns></returns>
        public string updateCulture(string Login, fmAgroCulture cult)
        {
            if (!checkContainsClient(Login)) return "Нет подключения к серверу";
            return ((fmClient)Clients[Login]).updateCulture(cult);
        }

        /// <summary>
        /// Метод, удаляющий земледельческую культуру из БД
        /// </summary>
        /// <param name="Login">Идентификатор пользователя</param>
        /// <param name="cult">Удаляемая культура</param>
        /// <returns></returns>
        public string deleteCulture(string Login, fmAgroCulture cult)
        {
            if (!checkContainsClient(Login)) return "Нет подключения к серверу";
            return ((fmClient)Clients[Login]).deleteCulture(cult);
        }
        /// <summary>
        /// Метод, добавляющий группу зон в БД
        /// </summary>
        /// <param name="Login">Идентификатор пользователя</param>
        /// <param name="group">Добавляемая группа зон</param>
        /// <returns></returns>
        public string saveAgroGroup(string Login, ref fmAgroZoneGroupClass group)
        {
            if (!checkContainsClient(Login)) return "Нет подключения к серверу";
            return ((fmClient)Clients[Login]).saveAgroGroup(ref group);
        }
        /// <summary>
        /// Метод, обновляющий группу зон в БД
        /// </summary>
        /// <param name="Login">Идентификатор пользователя</param>
        /// <param name="group">Обновляемая группа зон</param>
        /// <returns></returns>
        public string updateAgroGroup(string Login, fmAgroZoneGroupClass group)
        {
            if (!checkContainsClient(Login)) return "Нет подключения к серверу";
            return ((fmClient)Clients[Login]).updateAgroGroup(group);
        }

        /// <summary>
        /// Метод, удадляющий группу зон из БД
        /// </summary>
        /// <param name="Login">Идентификатор пользователя</param>
        /// <param name="group">Удаляемая группа зон</param>
        /// <returns></returns>
        public string deleteAgroGroup(string Login, fmAgroZoneGroupClass group)
        {
            if (!checkContainsClient(Login)) return "Нет подключения к серверу";
            return ((fmClient)Clients[Login]).deleteAgroGroup(group);
        }

        /// <summary>
        /// Метод, возвращающий список с группами агро зон
        /// </summary>
        /// <param name="Login">Идентификатор пользователя</param>
        /// <returns>список с группами агро зон</returns>
        public List<fmAgroZoneGroupClass> getAllAgroGroups(string Login)
        {
            if (!checkContainsClient(Login)) return new List<fmAgroZoneGroupClass>();
            return ((fmClient)Clients[Login]).getAllAgroGroups();
        }

        /// <summary>
        /// Метод, сохраняющий добавляемую зону
        /// </summary>
        /// <param name="Login">Идентификатор пользователя</param>
        /// <param name="zone">Добавляемая зона</param>
        /// <returns></returns>
        public string saveAgroZone(string Login, ref fmAgroZone zone)
        {
            if (!checkContainsClient(Login)) return "Нет подключения к серверу";
            return ((fmClient)Clients[Login]).saveAgroZone(ref zone);
        }

        /// <summary>
        /// Метод, обновляющий зону в БД
        /// </summary>
        /// <param name="Login">Идентификатор пользователя</param>
        /// <param name="zone">обновляемая зона</param>
        /// <returns></returns>
        public string updateAgroZone(string Login, fmAgroZone zone)
        {
            if (!checkContainsClient(Login)) return "Нет подключения к серверу";
            return ((fmClient)Clients[Login]).updateAgroZone(zone);
        }

        /// <summary>
        /// Метод, удаляющий зону из БД
        /// </summary>
        /// <param name="Login">Идентификатор пользователя</param>
        /// <param name="zone">удаляемая зона</param>
        /// <returns></returns>
        public string deleteAgroZone(string Login, fmAgroZone zone)
        {
            if (!checkContainsClient(Login)) return "Нет подключения к серверу";
            return ((fmClient)Clients[Login]).deleteAgroZone(zone);
        }

        /// <summary>
        /// метод получения пользовательского объекта по адресу
        /// </summary>
        /// <param name="Login">Идентификатор пользователя</param>
        /// <param name="address">адресс отмеченной точки в пути</param>
        /// <param name="nominatim_address">адресс отмеченной точки в пути полученный от nominatim</param>
        /// <param name="okParse">удачно был разобран полученный адрес или нет</param>
        /// <param name="taskUid">Идентификатор задачи на перевозку</param>
        /// <param name="pointNum">Номер точки в задаче на перевозку</param>
        /// <param name="radius">Радиус геозоны создаваемой по точке</param>
        /// <returns></returns>
        public UserObjectClass getUserObject(string Login, string address, string nominatim_address, out bool okParse, long taskUid, int pointNum, int radius)
        {
            okParse = false;
            UserObjectClass result = new UserObjectClass();
            if (!checkContainsClient(Login)) return result;
            return ((fmClient)Clients[Login]).getUserObject(address, nominatim_address, out okParse, taskUid, pointNum, radius);
        }

        /// <summary>
        /// метод получения пользовательского объекта по адресу
        /// </summary>
        /// <param name="Login">Идентификатор пользователя</param>
        /// <param name="address">адресс отмеченной точки в пути</param>
        /// <param name="nominatim_address">адресс отмеченной точки в пути полученный от nominatim</param>
        /// <param name="okParse">удачно был разобран полученный адрес или нет</param>
        /// <param name="taskUid">Идентификатор задачи на перевозку</param>
        /// <param name="pointNum">Номер точки в задаче на перевозку</param>
        /// <param name="radius">Радиус геозоны создаваемой по точке</param>
        /// <param name="needCreateNew">Необходимо ли создать пользовательский объект если его не существует</param>
        /// <returns></returns>
        public UserObjectClass getUserObject(string Login, string address, string nominatim_address, out bool okParse, long taskUid,int pointNum,int radius,bool needCreateNew)
        {
            okParse = false;
            UserObjectClass result = new UserObjectClass();
            if (!checkContainsClient(Login)) return result;
            return ((fmClient)Clients[Login]).getUserObject(address, nominatim_address, out okParse, taskUid, pointNum, radius, needCreateNew);
        }

        /// <summary>
        /// Метод, ищущий задачу на перевозку по идентификатору
        /// </summary>
        /// <param name="Login">Идентификатор пользователя</param>
        /// <param name="taskUid2B">Идентификатор задачи на перевозку</param>
        /// <returns></returns>
        public fmTaskWay getTaskWay(string Login, long taskUid2B)
        {
            fmTaskWay result = null;
            if (!checkContainsClient(Login)) return result;
            return ((fmClient)Clients[Login]).getTaskWay(taskUid2B);
        }

        /// <summary>
        /// поиск объекта по IMEI номеру
        /// </summary>
        /// <param name="Login">Идентификатор пользователя</param>
        /// <param name="IMEI">IMEI номер терминала</param>
        /// <returns></returns>
        public fmObject getObjectByIMEI(string Login, string IMEI)
        {
            fmObject result = null;
            if (!checkContainsClient(Login)) return result;
            return ((fmClient)Clients[Login]).getObjectByIMEI(IMEI);
        }

        //ищет объект по гос. номеру
        public fmObject getObjectByStateNumber(string Login, string number)
        {
            fmObject result = null;
            if (!checkContainsClient(Login)) return result;
            for (int i = 0; i < allObjectgroups.Groups.Count; i++)
            {
                for (int j = 0; j < allObjectgroups.Groups[i].fmObjects.Count; j++)
                {
                    if (allObjectgroups.Groups[i].fmObjects[j].StateNumber.ToUpper().Trim() == number.ToUpper().Trim())
                    {
                        result = allObjectgroups.Groups[i].fmObjects[j];
                        break;
                    }
                }
                if (result != null)
                {
                    break;
                }
            }
            return result;
        }
        /// <summary>
        /// Метод, ищущий последнйи пакет от объекта по IMEI номеру терминала
        /// </summary>
        /// <param name="Login">Идентификатор клиента</param>
        /// <param name="IMEI">IMEI номер терминала</param>
        /// <param name="obj">Объект</param>
        /// <returns></returns>
        public lastPacketInfo getLastPacket(string Login, string IMEI, out fmObject obj)
        {
            lastPacketInfo result = null;
            obj = null;
            if (!checkContainsClient(Login)) return result;
            return ((fmClient)Clients[Login]).getLastPacket(IMEI, out obj);
        }

        /// <summary>
        /// Метод, ищуший последние пакеты
        /// </summary>
        /// <param name="Login">Идентификатор пользователя</param>
        /// <param name="IMEI">Терминал по которому выполняется поиск</param>
        /// <param name="packetUid">Идентификатор последнего пакета</param>
        /// <param name="obj">Объект</param>
        /// <returns></returns>
        public List<lastPacketInfo> getLastPacket(string Login, string IMEI, long packetUid, out fmObject obj)
        {
            List<lastPacketInfo> result = new List<lastPacketInfo>();
            obj = null;
            if (!checkContainsClient(Login)) return result;
            return ((fmClient)Clients[Login]).getLastPacket(IMEI, packetUid, out obj);
        }

        /// <summary>
        /// Получить пробег и время в пути по задачу на перевозку.
        /// </summary>
        /// <param name="Login">Идентификатор пользователя</param>
        /// <param name="taskUid2B">Идентификатор задачи на перевозку</param>
        /// <param name="dist">Пробег</param>
        /// <param name="runTime">Время в пути</param>
        /// <returns></returns>
        public bool getTaskWayDistAndRun(string Login, long taskUid2B, out double dist, out TimeSpan runTime)
        {
            dist = 0;
            runTime = new TimeSpan();
            if (!checkContainsClient(Login)) return false;
            return ((fmClient)Clients[Login]).getTaskWayDistAndRun(taskUid2B, out dist, out runTime);
        }

        /// <summary>
        /// Скорректировать время задачи на перевозку
        /// </summary>
        /// <param name="Login">Идентификатор пользователя</param>
        /// <param name="taskUid2B">Идентификатор задачи на перевозку</param>
        /// <param name="newDurationHours">Новое значение времени</param>
        /// <returns></returns>
        public bool correctTaskWayTime(string Login, long taskUid2B, double newDurationHours)
        {
            if (!checkContainsClient(Login)) return false;
            return ((fmClient)Clients[Login]).correctTaskWayTime(taskUid2B, newDurationHours);
        }

        /// <summary>
        /// Получить пробег и время в пути по объекту.
        /// </summary>
        /// <param name="Login">Идентификатор пользователя</param>
        /// <param name="objIMEI">IMEI номер объекта</param>
        /// <param name="start">Дата и время начала перевозки</param>
        /// <param name="stop">Дата и время окончания перевозки</param>
        /// <param name="dist">Пробег</param>
        /// <param name="runTime">Время в пути</param>
        /// <returns></returns>
        public bool getTaskWayDistAndRun(string Login, string objIMEI, DateTime start, DateTime stop, out double dist, out TimeSpan runTime)
        {
            dist = 0;
            runTime = new TimeSpan();
            if (!checkContainsClient(Login)) return false;
            return ((fmClient)Clients[Login]).getTaskWayDistAndRun(objIMEI, start, stop, out dist, out runTime);
        }

        /// <summary>
        /// Метод, возвразающий отчет по задачам
        /// </summary>
        /// <param name="Login">Идентификатор пользователя</param>
        /// <param name="obj">Список объектов</param>
        /// <param name="first">Начальная дата и время</param>
        /// <param name="second">Конечная дата и время</param>
        /// <param name="data">Информация по отчету</param>
        /// <param name="controlDopDevice">Контроль оборудования работоспособности</param>
        /// <returns></returns>
        public string getTaskWayReport(string Login, List<fmObject> obj, DateTime first, DateTime second, out List<fmTaskWayReportInfo> data, bool controlDopDevice)
        {
            data = new List<fmTaskWayReportInfo>();
            if (!checkContainsClient(Login)) return "Нет подключения к серверу";
            return ((fmClient)Clients[Login]).getTaskWayReport(obj, first, second, out data, controlDopDevice);
        }

        /// <summary>
        /// Метод, возвразающий отчет по задачам
        /// </summary>
        /// <param name="Login">Идентификатор пользователя</param>
        /// <param name="obj">Список объектов</param>
        /// <param name="first">Начальная дата и время</param>
        /// <param name="second">Конечная дата и время</param>
        /// <param name="data">Информация по отчету</param>
        /// <param name="controlDopDevice">Контроль оборудования работоспособности</param>
        /// <param name="minTrackAlarmDist">Минмальная дистанция трека для отоборажения в отчете</param>
        /// <returns></returns>
        public string getTaskWayReportMoz(string Login, List<fmObject> obj, DateTime first, DateTime second, out List<fmTaskWayReportInfo> data, bool controlDopDevice, double minTrackAlarmDist)
        {
            data = new List<fmTaskWayReportInfo>();
            if (!checkContainsClient(Login)) return "Нет подключения к серверу";
            return ((fmClient)Clients[Login]).getTaskWayReportMoz(obj, first, second, out data, controlDopDevice, minTrackAlarmDist);
        }

        /// <summary>
        /// Метод, возвразающий отчет по задачам
        /// </summary>
        /// <param name="Login">Идентификатор пользователя</param>
        /// <param name="taskName">Имя задачи по которой построить отчет</param>
        /// <param name="data">Информация по отчету</param>
        /// <returns></returns>
        public string getTaskWayReport(string Login, string taskName, out fmTaskWayReportInfo data)
        {
            data = new fmTaskWayReportInfo();
            if (!checkContainsClient(Login)) return "Нет подключения к серверу";
            return ((fmClient)Clients[Login]).getTaskWayReport(taskName, out data);
        }

        /// <summary>
        /// Метод, возвращающий список информации о времени доставки
        /// </summary>
        /// <param name="Login">Идентификатор пользователя</param>
        /// <param name="start">Начальная дата и время</param>
        /// <param name="stop">Конечная дата и время</param>
        /// <returns></returns>
        public List<fmTaskWayTrimInfo> getAllTaskWayTrimInfo(string Login, DateTime start, DateTime stop)
        {
            List<fmTaskWayTrimInfo> result = new List<fmTaskWayTrimInfo>();
            if (!checkContainsClient(Login)) return result;
            return ((fmClient)Clients[Login]).getAllTaskWayTrimInfo(start, stop);
        }

        /// <summary>
        /// Метод, возвращающий список всех задач
        /// </summary>
        /// <param name="Login">Идентификатор пользователя</param>
        /// <param name="start">Начальная дата и время</param>
        /// <param name="stop">Конечная дата и время</param>
        /// <returns></returns>
        public List<fmTaskWay> getAllTaskWay(string Login, DateTime start, DateTime stop)
        {
            List<fmTaskWay> result = new List<fmTaskWay>();
            if (!checkContainsClient(Login)) return result;
            return ((fmClient)Clients[Login]).getAllTaskWay(start, stop);
        }

        /// <summary>
        /// Метод, возвращающий задачу по идентификатору
        /// </summary>
        /// <param name="Login">Идентификатор пользователя</param>
        /// <param name="uid">Идентификатор задачи</param>
        /// <returns></returns>
        public fmTaskWay getTaskWayByUId(string Login, long uid)
        {
            fmTaskWay result = null;
            if (!checkContainsClient(Login)) return result;
            return ((fmClient)Clients[Login]).getTaskWayByUId(uid);
        }

        /// <summary>
        /// метод, возвращающий отчет по пользовательским объектам
        /// </summary>
        /// <param name="Login">Идентификатор пользователя</param>
        /// <param name="obj">список объектов</param>
        /// <param name="userObj">Список пользовательских объектов</param>
        /// <param name="first">Начальная дата и время</param>
        /// <param name="second">Конечная дата и время</param>
        /// <returns></returns>
        public List<fmUserObjectReportInfo> getUserObjectReport(string Login, List<fmObject> obj, List<UserObjectClass> userObj, DateTime first, DateTime second)
        {
            List<fmUserObjectReportInfo> result = new List<fmUserObjectReportInfo>();
            if (!checkContainsClient(Login)) return result;
            return ((fmClient)Clients[Login]).getUserObjectReport(obj, userObj, first, second);
        }

        /// <summary>
        /// метод, возвращающий отчет по сменам
        /// </summary>
        /// <param name="Login">Идентификатор пользователя</param>
        /// <param name="obj">список объектов</param>
        /// <param name="first">Начальная дата и время</param>
        /// <param name="second">Конечная дата и время</param>
        /// <param name="timeZone">Часовой пояс клиента в минутах</param>
        /// <returns></returns>
        public List<fmShiftDaysReportInfo> getShiftsReport(string Login, List<fmObject> obj, DateTime first, DateTime second,double timeZone)
        {
            List<fmShiftDaysReportInfo> result = new List<fmShiftDaysReportInfo>();
            if (!checkContainsClient(Login)) return result;
            return ((fmClient)Clients[Login]).getShiftsReport(obj, first, second, timeZone);
        }

        /// <summary>
        /// метод удаляет пакеты(точки трека) из БД
        /// </summary>
        /// <param name="Login">Логин</param>
        /// <param name="obj">Объект с к которому относятся точки</param>
        /// <param name="points">Список точек трека</param>
        /// <returns>Ошибку или NULL</returns>
        public string deletePoint(string Login, fmObject obj, List<fmTrackPoint> points)
        {
            string result = null;
            if (!checkContainsClient(Login)) return "Нет подключения к серверу";
            return result = ((fmClient)Clients[Login]).deletePoint(obj, points);
        }

        /// <summary>
        /// метод, возвращающий активности датчики (скорость, ключ зажигания) на объекте
        /// </summary>
        /// <param name="Login">Идентификатор клиента</param>
        /// <param name="start">Дата начала</param>
        /// <param name="stop">Дата окончания</param>
        /// <param name="obj">Объект</param>
        /// <param name="sens">Сенсор-параметр (скорость, состояние двигателя, и.т.д)</param>
        /// <returns></returns>
        public List<List<fmTrackPoint>> getSensorActivityList(string Login, DateTime start, DateTime stop, fmObject obj, fmSensor sens)
        {
            List<List<fmTrackPoint>> result = new List<List<fmTrackPoint>>();
            if (!checkContainsClient(Login)) return result;
            return ((fmClient)Clients[Login]).getSensorActivityList(start, stop, obj, sens);
        }

        /// <summary>
        /// метод, возвращающий  список групп пользовательских объектов
        /// </summary>
        /// <param name="Login">Идентификатор пользователя</param>
        /// <param name="loadUserObject">Загружать пользовательские объекты (false только группы, true - группы и объекты)</param>
        /// <returns></returns>
        public List<fmUserObjectGroupClass> getAllUserObjectsGroups(string Login,bool loadUserObject)
        {
            List<fmUserObjectGroupClass> result = new List<fmUserObjectGroupClass>();
            if (!checkContainsClient(Login)) return result;
            return ((fmClient)Clients[Login]).getAllUserObjectsGroups(loadUserObject);
        }

        /// <summary>
        /// метод сохраняет группу пользовательских объектов
        /// </summary>
        /// <param name="Login">Идентификатор пользователя</param>
        /// <param name="group">Группа пользовательских объектов</param>
        /// <returns></returns>
        public string saveUserObjectGroup(string Login, ref fmUserObjectGroupClass group)
        {
            if (!checkContainsClient(Login)) return "Нет подключения к серверу";
            return ((fmClient)Clients[Login]).saveUserObjectGroup(ref group);
        }

        /// <summary>
        /// метод обновляет группу пользовательских объектов
        /// </summary>
        /// <param name="Login">Идентификатор пользователя</param>
        /// <param name="group">Группа пользовательских объектов</param>
        /// <returns></returns>
        public string updateUserObjectGroup(string Login, fmUserObjectGroupClass group)
        {
            if (!checkContainsClient(Login)) return "Нет подключения к серверу";
            return ((fmClient)Clients[Login]).updateUserObjectGroup(group);
        }

        /// <summary>
        /// метод обновляет пользователя
        /// </summary>
        /// <param name="Login">Идентификатор пользователя</param>
        /// <param name="user">Обновляемый пользователь</param>
        /// <returns></returns>
        public string updateUser(string Login, fmUser user)
        {
            if (!checkContainsClient(Login)) return "Нет подключения к серверу";
            return ((fmClient)Clients[Login]).updateUser(user);
        }

        /// <summary>
        /// метод удаляет пользователя
        /// </summary>
        /// <param name="Login">Идентификатор пользователя</param>
        /// <param name="user">удаляемый пользователь</param>
        /// <returns></returns>
        public string deleteUser(string Login, fmUser user)
        {
            if (!checkContainsClient(Login)) return "Нет подключения к серверу";
            return ((fmClient)Clients[Login]).deleteUser(user);
        }

        /// <summary>
        /// метод получает пользователя
        /// </summary>
        /// <param name="Login">Идентификатор пользователя</param>
        /// <param name="Uid">Идентификатор пользователя</param>
        /// <returns></returns>
        public fmUser getUser(string Login, Int64 Uid)
        {
            if (!checkContainsClient(Login)) return null;
            return ((fmClient)Clients[Login]).loadUser(Uid);
        }

        /// <summary>
        /// метод добавляет пользователя
        /// </summary>
        /// <param name="Login">Идентификатор пользователя</param>
        /// <param name="user">Добавляемый пользователь</param>
        /// <returns></returns>
        public string insertUser(string Login, fmUser user)
        {
            if (!checkContainsClient(Login)) return null;
            return ((fmClient)Clients[Login]).insertUser(user);
        }

        /// <summary>
        /// метод выбирает все группы пользователей
        /// </summary>
        /// <param name="Login">Идентификатор пользователя</param>
        /// <returns></returns>
        public List<fmUserGroup> loadAllUserGroups(string Login)
        {
            if (!checkContainsClient(Login))
            {
                List<fmUserGroup> temp = new List<fmUserGroup>();
                return temp;
            }
             return ((fmClient)Clients[Login]).loadAllUserGroups();
        }

        /// <summary>
        /// метод выбирает определенную группу
        /// </summary>
        /// <param name="Login">Идентификатор пользователя</param>
        /// <param name="uid">Идентификатор группы</param>
        /// <returns></returns>
        public fmUserGroup getUserGroup(string Login, Int64 uid)
        {
            if (!checkContainsClient(Login)) return null;
            return ((fmClient)Clients[Login]).loadUserGroup(uid);
        }

        /// <summary>
        /// метод обновляет группу
        /// </summary>
        /// <param name="Login">Идентификатор пользователя</param>
        /// <param name="group">обновляемая группа</param>
        /// <returns></returns>
        public string updateUserGroup(string Login, fmUserGroup group)
        {
            if (!checkContainsClient(Login)) return "Нет подключения к серверу";
            return ((fmClient)Clients[Login]).updateUserGroup(group);
        }

        /// <summary>
        /// метод добавляет группу
        /// </summary>
        /// <param name="Login">Идентификатор пользователя</param>
        /// <param name="group">добавляемая группа</param>
        /// <returns></returns>
        public string insertUserGroup(string Login, fmUserGroup group)
        {
            if (!checkContainsClient(Login)) return "Нет подключения к серверу";
            return ((fmClient)Clients[Login]).insertUserGroup(group);
        }

        /// <summary>
        /// метод удаляет группу пользовательских объектов
        /// </summary>
        /// <param name="Login">Идентификатор пользователя</param>
        /// <param name="group">группа пользовательских объектов</param>
        /// <param name="deleteAll">удалить объекты в группе и саму группу</param>
        /// <returns></returns>
        public string deleteUserObjectGroup(string Login, fmUserObjectGroupClass group, bool deleteAll)
        {
            if (!checkContainsClient(Login)) return "Нет подключения к серверу";
            return ((fmClient)Clients[Login]).deleteUserObjectGroup(group, deleteAll);
        }

        /// <summary>
        /// Получить последний принятый пакет от объекта
        /// </summary>
        /// <param name="phoneNumber">Номер телефона SIM-карты</param>
        public Terminal_Paket getLastGPSPaket(string phoneNumber)
        {
            Terminal_Paket packet = null;
            try
            { 
                MySqlCommand cmd = new MySqlCommand("select imei from fm_object where phone=@phone", Connection);
                cmd.Parameters.AddWithValue("@phone", phoneNumber);
                object res = cmd.ExecuteScalar();
                if (res == null) return packet;
                if (string.IsNullOrEmpty(res.ToString())) return packet;
                cmd.CommandText = string.Format("select paket from fm_t{0} where coordtype like '1__' order by eventtime desc limit 1", res.ToString());
                object gpsPaket = cmd.ExecuteScalar();
                if (gpsPaket == null) return packet;
                byte[] gpsPaket1 = (byte[])gpsPaket;
                LanviNo.LanviNo scrut = new LanviNo.LanviNo();
                if (!scrut.Razbor(gpsPaket1, out packet)) packet = null;
            }
            catch (Exception ex)
            {
                OnError(ex);
                packet = null;
            }
            return packet;        
        }

        #region маршруты, перевозки и перевозчики

        /// <summary>
        /// метод возвращает все маршруты
        /// </summary>
        /// <param name="Login">логин клиента</param>
        /// <returns></returns>
        public DataTable getAllRoutes(string Login)
        {
            DataTable der_ins = new DataTable();
            if (!checkContainsClient(Login)) return der_ins;
            return ((fmClient)Clients[Login]).getAllRoutes();
        }


        /// <summary>
        /// метод создает новый объект маршрут в БД
        /// </summary>
        /// <param name="Login">логин клиента</param>
        /// <param name="route">создаваемый объект</param>
        /// <returns></returns>
        public string saveRoute(string Login, fmRouteClass route)
        {
            if (!checkContainsClient(Login)) return "Нет подключения к серверу!";
            return ((fmClient)Clients[Login]).saveRoute(route);            
        }

        /// <summary>
        /// метод возвращает объект маршрут из БД
        /// </summary>
        /// <param name="Login">логин клиента</param>
        /// <param name="uid">uid необходимого маршрута</param>
        /// <returns></returns>
        public fmRouteClass getRoute(string Login, long uid)
        {
            fmRouteClass route = new fmRouteClass();
            if (!checkContainsClient(Login)) return route;
            return ((fmClient)Clients[Login]).getRoute(uid);
        }

        /// <summary>
        /// метод обновляет в БД запись об объекте маршрут
        /// </summary>
        /// <param name="Login">логин клиента</param>
        /// <param name="route">обновляемый объект</param>
        /// <returns></returns>
        public string updateRoute(string Login, fmRouteClass route)
        {
            string result = "Нет подключения к серверу!";
            if (!checkContainsClient(Login)) return result;
            return ((fmClient)Clients[Login]).updateRoute(route);            
        }

        /// <summary>
        /// метод удаляет в БД запись об объекте маршрут
        /// </summary>
        /// <param name="Login">логин клиента</param>
        /// <param name="uid">uid удаляемого объета</param>
        /// <returns></returns>
        public string delRoute(string Login, long uid)
        {
            string result = "Нет подключения к серверу!";
            if (!checkContainsClient(Login)) return result;
            return ((fmClient)Clients[Login]).delRoute(uid);
        }

        /// <summary>
        /// метод возвращает все перевозчиков(транспортных компаний)
        /// </summary>
        /// <param name="Login">логин клиента</param>
        /// <returns></returns>
        public DataTable getAllCarrier(string Login)
        {
            DataTable der_ins = new DataTable();
            if (!checkContainsClient(Login)) return der_ins;
            return ((fmClient)Clients[Login]).getAllCarrier();
        }

        /// <summary>
        /// метод создает новый объект транспортная компания в БД
        /// </summary>
        /// <param name="Login">логин клиента</param>
        /// <param name="carrier">создаваемый объект</param>
        /// <returns></returns>
        public string saveCarrier(string Login, fmCarrierClass carrier)
        {
            if (!checkContainsClient(Login)) return "Нет подключения к серверу!";
            return ((fmClient)Clients[Login]).saveCarrier(carrier);               
        }

        /// <summary>
        /// метод возвращает объект транспортная компания из БД
        /// </summary>
        /// <param name="Login">логин клиента</param>
        /// <param name="uid">uid необходимого объекта</param>
        /// <returns></returns>
        public fmCarrierClass getCarrier(string Login, long uid)
        {
            fmCarrierClass Carrier = new fmCarrierClass();
            if (!checkContainsClient(Login)) return Carrier;
            return ((fmClient)Clients[Login]).getCarrier(uid);                
        }

        /// <summary>
        /// метод обновляет в БД запись об объекте транспортная компания
        /// </summary>
        /// <param name="Login">логин клиента</param>
        /// <param name="carrier">обновляемый объект</param>
        /// <returns></returns>
        public string updateCarrier(string Login, fmCarrierClass carrier)
        {
            string result = "Нет подключения к серверу!";
            if (!checkContainsClient(Login)) return result;
            return ((fmClient)Clients[Login]).updateCarrier(carrier);            
        }

        /// <summary>
        /// метод удаляет в БД запись об объекте транспортная компания
        /// </summary>
        /// <param name="Login">логин клиента</param>
        /// <param name="uid">uid удаляемого объета</param>
        /// <returns></returns>
        public string delCarrier(string Login, long uid)
        {
            string result = "Нет подключения к серверу!";
            if (!checkContainsClient(Login)) return result;
            return ((fmClient)Clients[Login]).delCarrier(uid);
        }

        /// <summary>
        /// метод возвращает свободные объекты данного перевозчика(транспортной компании)
        /// </summary>
        /// <param name="Login">логин клиента</param>
        /// <param name="id_carrier">uid перевозчика (транспортной компании)</param>
        /// <returns></returns>
        public List<long> getFreeObjects(string Login, long id_carrier)
        {
            List<long> Objects = new List<long>();
            if (!checkContainsClient(Login)) return Objects;
            return ((fmClient)Clients[Login]).getFreeObjects(id_carrier);            
        }

        /// <summary>
        /// метод возвращает все свободные(не привязанные к объектам) или занятые маршруты данного перевозчика(транспортной компании) 
        /// </summary>
        /// <param name="Login">логин клиента</param>
        /// <param name="carrier">перевозчик (транспортная компании)</param>
        /// <param name="free">необходимо вернуть свободные(true) или занятые(false) маршруты</param>
        /// <returns></returns>
        public DataTable getFreeBusyRoutes(string Login, fmCarrierClass carrier, bool free)
        {
            DataTable Routes = new DataTable();
            if (!checkContainsClient(Login)) return Routes;
            return ((fmClient)Clients[Login]).getFreeBusyRoutes(carrier, free);
        }

        /// <summary>
        /// метод возвращает uid занятых маршрутов данного перевозчика(транспортной компании)
        /// </summary>
        /// <param name="Login">логин клиента</param>
        /// <param name="carrier">перевозчик (транспортная компании)</param>
        /// <returns></returns>
        public List<long> getBusyRoutesId(string Login, fmCarrierClass carrier)
        {
            List<long> Routes = new List<long>();
            if (!checkContainsClient(Login)) return Routes;
            return ((fmClient)Clients[Login]).getBusyRoutesId(carrier);
        }

        /// <summary>
        /// метод возвращает все перевозки
        /// </summary>
        /// <param name="Login">логин клиента</param>
        /// <param name="objects">id обьектов по перевозкам</param>
        /// <param name="times">даты перевозок</param>
        /// <param name="sub">разница во времени клиента от времени сервера</param>
        /// <returns></returns>
        public DataTable getAllTransportations(string Login, out Dictionary<string, string> objects, out Dictionary<string, string> times, TimeSpan sub)
        {
            DataTable transp = new DataTable();
            objects = new Dictionary<string, string>();
            times = new Dictionary<string, string>();
            if (!checkContainsClient(Login)) return transp;
            return ((fmClient)Clients[Login]).getAllTransportations(out objects, out times, sub);
        }

        /// <summary>
        /// метод возвращает перевозчика(транспортную компанию) по id маршрута
        /// </summary>
        /// <param name="Login">логин клиента</param>
        /// <param name="id_route">uid маршрута</param>
        /// <returns></returns>
        public fmCarrierClass getRoutesCarrier(string Login, long id_route)
        {
            fmCarrierClass carrier = new fmCarrierClass();
            if (!checkContainsClient(Login)) return carrier;
            return ((fmClient)Clients[Login]).getRoutesCarrier(id_route);            
        }

        /// <summary>
        /// метод создает новый объект перевозка в БД
        /// </summary>
        /// <param name="Login">логин клиента</param>
        /// <param name="transp">создаваемый объект</param>
        /// <returns></returns>
        public string saveTransp(string Login, fmTransportationsClass transp)
        {
            if (!checkContainsClient(Login)) return "Нет подключения к серверу!";
            return ((fmClient)Clients[Login]).saveTransp(transp);               
        }

        /// <summary>
        /// метод возвращает объект перевозка из БД
        /// </summary>
        /// <param name="Login">логин клиента</param>
        /// <param name="uid">uid необходимого объекта</param>
        /// <returns></returns>
        public fmTransportationsClass getTransp(string Login, long uid)
        {
            fmTransportationsClass transportations = new fmTransportationsClass();
            if (!checkContainsClient(Login)) return transportations;
            return ((fmClient)Clients[Login]).getTransp(uid);               
        }

        /// <summary>
        /// метод обновляет в БД запись об объекте перевозка
        /// </summary>
        /// <param name="Login">логин клиента</param>
        /// <param name="transp">обновляемый объект</param>
        /// <returns></returns>
        public string updateTransp(string Login, fmTransportationsClass transp)
        {
            string result = "Нет подключения к серверу!";
            if (!checkContainsClient(Login)) return result;
            return ((fmClient)Clients[Login]).updateTransp(transp);
        }

        /// <summary>
        /// метод удаляет в БД запись об объекте перевозка
        /// </summary>
        /// <param name="Login">логин клиента</param>
        /// <param name="uid">uid удаляемого объета</param>
        /// <returns></returns>
        public string delTransp(string Login, long uid)
        {
            string result = "Нет подключения к серверу!";
            if (!checkContainsClient(Login)) return result;
            return ((fmClient)Clients[Login]).delTransp(uid);
        }

        /// <summary>
        /// метод возвращает объекты у данной перевозки которые используются в тот же период что и данная перевозка
        /// </summary>
        /// <param name="Login">логин клиента</param>
        /// <param name="transp">перевозка</param>
        /// <returns></returns>
        public List<long> getTranspObjDate(string Login, fmTransportationsClass transp)
        {
            List<long> Objects = new List<long>();
            if (!checkContainsClient(Login)) return Objects;
            return ((fmClient)Clients[Login]).getTranspObjDate(transp);            
        }

        /// <summary>
        /// метод, возвращающий информацию по маршрутам
        /// </summary>
        /// <param name="Login">Идентификатор клиента</param>
        /// <returns></returns>
        public Dictionary<long, string> getRoutesInfo(string Login)
        {
            Dictionary<long, string> result = new Dictionary<long,string>();
            if (!checkContainsClient(Login)) return result;
            return ((fmClient)Clients[Login]).getRoutesInfo();
        }

        /// <summary>
        /// метод, получающий список маршрутов
        /// </summary>
        /// <param name="Login">Идентификатор клиента</param>
        /// <returns></returns>
        public List<fmRouteClass> getRoutes(string Login)
        {
            List<fmRouteClass> result = new List<fmRouteClass>();
            if (!checkContainsClient(Login)) return result;
            return ((fmClient)Clients[Login]).getRoutes();
        }
        #endregion
    }
}
